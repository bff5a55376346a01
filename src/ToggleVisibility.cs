/*
 * Instant action that flips its target's Visible flag on Start; its reverse is another toggle,
 * since flipping twice restores the original state.
 */
using System;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace RollInTheHole_Vita
{
    public class ToggleVisibility : InstantAction
    {

        public override void Start()
        {
            this.Target.Visible = !this.Target.Visible;
        }

        public override Action Clone()
        {
            return new ToggleVisibility();
        }

        public override Action Reverse()
        {
            return new ToggleVisibility();
        }
    }
}
