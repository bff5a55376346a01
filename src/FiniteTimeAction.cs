using System;

namespace RollInTheHole_Vita
{
    /// <summary>
    /// Base class actions that do have a finite time duration.
    /// Possible actions:
    /// - An action with a duration of 0 seconds
    /// - An action with a duration of 35.5 seconds
    /// </summary>
    public abstract class FiniteTimeAction : Action
    {
        /// <summary>
        /// Set by subclasses: InstantAction uses 0, and PausableIntervalAction never keeps 0.
        /// </summary>
        public float Duration { get; set; }

        protected FiniteTimeAction() : base() { }
        
        
    }
}
