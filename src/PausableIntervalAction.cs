/*
 * A timed action whose progress only advances while the game is not paused. Start resets the
 * elapsed time and arms a first tick, and each unpaused Step adds dt and hands Update the fraction
 * elapsed/Duration, clamped to 1.
 */
using System;
using System.Linq;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace RollInTheHole_Vita
{
    /// <summary>
    /// Interval action that does not advance while the game is paused.
    /// </summary>
    public abstract class PausableIntervalAction : FiniteTimeAction
    {
        private float _elapsed;
        private bool _firstTick;
        public PausableIntervalAction(float duration)
            : base()
        {
            if (duration == 0)
            {
                // This prevents divide by 0
                duration = 0.00000001f;
            }

            this.Duration = duration;
        }

        public override bool IsDone
        {
            get { return _elapsed >= Duration; }
        }


        /** get the Elapsed.
         *
         * @return The Elapsed in seconds.
         */
        public float Elapsed { get { return _elapsed; } }

        //
        // Overrides
        //
        public override void Step(float dt)
        {
            if (Common.GameNodeState != Common.GameState.Paused)
            {
                // The first unpaused Step after Start counts as time zero and ignores its dt, so
                // Update first sees 0.
                if (_firstTick)
                {
                    _firstTick = false;
                    _elapsed = 0.0f;
                }
                else
                {
                    _elapsed += dt;
                }
                // Example: with Duration 2 and ticks of 0.5, Update gets 0, then 0.25, 0.5 and so
                // on, and stays at 1 once elapsed passes 2.
                this.Update((float)System.Math.Min(1, this.Elapsed / Duration));
            }
             
        }

        public override void Start()
        {
            _elapsed = 0.0f;
            _firstTick = true;
        }
    }
    
}
