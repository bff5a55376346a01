using System;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace RollInTheHole_Vita
{
    /** @brief Repeats an action a number of times.
     * To repeat an action forever use the RepeatForever action.
     */
    public class Repeat : IntervalAction
    {
        //! Inner action
        private FiniteTimeAction _other;

        /// <summary>
        /// Total duration is the inner duration times _times.
        /// </summary>
        private int _times;

        //! How many times the animation was performed
        private int _total;


        #region Constructor

        //! initializes a Repeat action.
        public Repeat(FiniteTimeAction other, int times)
            : base((other == null) ? 0.0f : other.Duration * times)
        {
            // The base constructor already ran with a duration of 0 before this check throws.
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            _times = times;
            _other = other;
            _total = 0;
        }

        #endregion

        #region IAction overrides

        public override Action Clone()
        {
            return new Repeat((_other.Clone() as FiniteTimeAction), _times);
        }

        public override void Start()
        {
            _total = 0;
            base.Start();
            _other.Target = Target;
            _other.Start();
        }

        #endregion

        #region IntervalAction overrides

        public override void Update(float dt)
        {
            // dt is overall progress from 0 to 1. With _times = 3 and dt = 0.5, newDT = 1.5, so
            // the inner action is halfway through its second pass.
            float newDT = dt*_times;
            float totalT = newDT % 1.0f; //The remainer!

            //When the ticks reach onto another total, start the single animation over at 0.
            if (newDT > _total+1)
            {
                _other.Update(1.0f);
                _total++;

                //All of the _other actions will have ticked by 1f, do a reset
                _other.Stop();
                _other.Start();
                _other.Update(0.0f);
                return;
            }

            //We want to ensure that the very last frame is set to 1.
            //otherwise the last tick will be < 1 and skip an action.
            if(dt == 1.0f)
            {
                totalT = 1.0f;
                _total++;
            }

            //Perform the single action
            _other.Update(Math.Min(totalT, 1.0f));
        }

        #endregion
    }
}
