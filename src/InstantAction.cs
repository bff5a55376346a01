/*
 * Base for zero-length actions: IsDone is always true and Step jumps straight to Update(1), so
 * subclasses do their work in Start.
 */
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace RollInTheHole_Vita
{
    public abstract class InstantAction : FiniteTimeAction
    {
        public InstantAction()
        {
            Duration = 0;
        }

        public override bool IsDone
        {
            get { return true; }
        }

        public override void Step(float t)
        {
            Update(1.0f);
        }

        public override void Update(float t)
        {
            // nothing
        }
    }
}
