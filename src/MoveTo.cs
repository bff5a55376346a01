/*
 * Moves an action's target in a straight line over an interval. Start captures the target's
 * position and the offset to travel, and Update places the target at the start plus that offset
 * times progress t. MoveBy keeps a fixed offset instead of a destination, and MoveBy2 adds its
 * scaled offset to wherever the target currently is.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace RollInTheHole_Vita
{
    public class MoveTo : IntervalAction
    {
        #region Properties and Member Variables

        protected Vector2 _endPosition;
        protected Vector2 _startPosition;
        protected Vector2 _delta;

        #endregion Properties and Member Variables

        public MoveTo(float duration, Vector2 position)
            : base(duration)
        {
            _endPosition = position;
            _delta = Vector2.Zero;
        }

        #region IAction Members

        public override void Start()
        {
            base.Start();
            _startPosition = Target.Position;
            // The offset is taken here rather than in the constructor because the start position
            // is only known once a target is attached.
            _delta = new Vector2(_endPosition.X - _startPosition.X, _endPosition.Y - _startPosition.Y);
        }

        #endregion

        #region IntervalAction Members

        public override void Update(float t)
        {
            Vector2 position = Target.Position;
            // Example: start (0,0), end (100,50) and t=0.25 give (25,12.5), and t=1 lands exactly
            // on the end point.
            position.X = _startPosition.X + _delta.X * t;
            position.Y = _startPosition.Y + _delta.Y * t;
            Target.Position = new Vector2(position.X , position.Y);
        }

        #endregion

        #region ICloneable Members

        public override Action Clone()
        {
            MoveTo a = new MoveTo(Duration, _endPosition);
            a._delta = _delta;
            return a;
        }

        public override Action Reverse()
        {
            return new MoveTo(Duration, _startPosition) {_endPosition = _startPosition};
        }
        #endregion
    }

    public class MoveBy : MoveTo
    {
        public MoveBy(float duration, Vector2 moveByAmount)
            : base(duration, Vector2.Zero)
        {
            _delta = moveByAmount;
        }

        #region IAction Members

        public override void Start()
        {
            // base.Start would overwrite _delta with zero minus the start position, since
            // _endPosition is zero here, so the fixed offset is saved and restored around it.
            Vector2 deltaCopy = _delta;
            base.Start();
            _delta = deltaCopy;
        }

        #endregion

        #region ICloneable Members

        public override Action Clone()
        {
            MoveBy a = new MoveBy(Duration, _delta);
            return a;
        }

        public override Action Reverse()
        {
            return new MoveBy(Duration, new Vector2(-_delta.X, -_delta.Y));
        }
        #endregion
    }

    public class MoveBy2 : MoveTo
    {
        public MoveBy2(float duration, Vector2 moveByAmount)
            : base(duration, Vector2.Zero)
        {
            _delta = moveByAmount;
        }

        #region IAction Members

        public override void Start()
        {
            Vector2 deltaCopy = _delta;
            base.Start();
            _delta = deltaCopy;
        }

        #endregion

        #region ICloneable Members

        public override Action Clone()
        {
            MoveBy2 a = new MoveBy2(Duration, _delta);
            return a;
        }

        public override Action Reverse()
        {
            return new MoveBy2(Duration, new Vector2(-_delta.X, -_delta.Y));
        }
        #endregion

        #region IntervalAction Members

        public override void Update(float t)
        {
            Vector2 position = Target.Position;
            // Adds to the current position, not the captured start, so each call shifts the target
            // by _delta times t from where the previous call left it.
            position.X = position.X + _delta.X * t;
            position.Y = position.Y + _delta.Y * t;
            Target.Position = new Vector2(position.X, position.Y);
        }

        #endregion
    }

    
}
