/*
 * Three rotation actions for a node. RotateTo2 works on rotation direction vectors,
 * UltimateRotateTo turns to an absolute Angle the shorter way round, and UltimateRotateBy turns by
 * a fixed Angle offset. Each Start reads the target's current rotation, and each Update sets the
 * rotation to that start plus the offset times t, so progress never accumulates across calls.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace RollInTheHole_Vita
{
    /// <summary>
    /// Angles are direction vectors. Start turns the constructor angle back by the start angle,
    /// and each Update rotates by that difference's angle times t from the start rotation.
    /// </summary>
    public class RotateTo2 : IntervalAction
    {
        #region Properties and Member Variables

        private Vector2 _originalAngle;
        private Vector2 _startAngle;
        private Vector2 _angle;

        #endregion Properties and Member Variables

        #region Constructors

        public RotateTo2(float duration, Vector2 angle)
            : base(duration)
        {
            _originalAngle = _angle = angle;
        }

        #endregion Constructors

        #region IAction Members

        public override Action Clone()
        {
            // Rebuilt from _originalAngle because Start replaces _angle with an offset.
            return new RotateTo2(Duration, _originalAngle);
        }

        public override void Start()
        {
            base.Start();
            _startAngle = Target.Rotation;
            // Example: start (1,0) and target (0,1) give _angle (0,1), a quarter turn; Update(0.5)
            // then rotates by an eighth of a turn.
            _angle = new Vector2(_originalAngle.X * _startAngle.X + _originalAngle.Y * _startAngle.Y, _originalAngle.Y * _startAngle.X - _originalAngle.X * _startAngle.Y);
        }

        #endregion

        #region IntervalAction Members

        public override void Update(float t)
        {
            // Resetting to the start first makes Rotate act from the same base on each call
            // instead of compounding.
            Target.Rotation = _startAngle;
            Target.Rotate(_angle.Angle() * t);
        }

        #endregion
    }


    public class UltimateRotateTo : IntervalAction
    {
        #region Properties and Member Variables

        private float _originalAngle;
        private float _startAngle;
        private float _angle;
        
        #endregion Properties and Member Variables

        #region Constructors

        public UltimateRotateTo(float duration, float angle)
            : base(duration)
        {
            _originalAngle = _angle = angle;
        }
        #endregion Constructors

        #region ICloneable Members

        public override Action Clone()
        {
            // Reconstructed from _originalAngle because Start turns _angle into a relative offset.
            return new UltimateRotateTo(Duration, _originalAngle);
        }

        #endregion

        #region IAction Members

        public override void Start()
        {
            base.Start();
            _startAngle = Target.Angle;
            _angle -= _startAngle;

            // Calculation - so the hero rotaes only in the shortest dirrection
            if (_angle > 180)
            {
                // Example: start 350 and target 10 give -340, which becomes 20, so the turn goes
                // forward through 360 instead of back.
                _angle = -360 + _angle;
            }
            if (_angle < -180)
            {
                _angle += 360;
            }
        }

        #endregion

        #region IntervalAction Members
        
        public override void Update(float t)
        {
            // Example: start 170, offset 20 and t 0.5 give 180.
            Target.Angle = _startAngle + _angle * t;
        }

        #endregion
    
    }

    
     public class UltimateRotateBy : IntervalAction
    {
        #region Properties and Member Variables

        private float _angle;
        private float _startAngle;

        #endregion Properties and Member Variables

        #region Constructors

        public UltimateRotateBy(float duration, float angle)
            : base(duration)
        {
            _angle = angle;
        }

        #endregion Constructors

        #region ICloneable Members

        public override Action Clone()
        {
            return new UltimateRotateBy(Duration, _angle);
        }

        #endregion

        #region IAction Members

        public override Action Reverse()
        {
            // Negating the offset gives the opposite turn over the same duration.
            return new UltimateRotateBy(Duration, -_angle);
        }

        public override void Start()
        {
            base.Start();
            _startAngle = Target.Angle;
        }

        #endregion

        #region IntervalAction Members

        public override void Update(float t)
        {
            // Unlike UltimateRotateTo, no wrapping happens here: start 30 and angle 400 at t=1
            // give 430.
            Target.Angle = _startAngle + _angle * t;
        }

        #endregion
    }
}
