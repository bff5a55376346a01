/*
 * Base for collectible bodies: makes the body a low-bounce trigger with collision filter 4, and
 * does nothing when the hero touches it unless a subclass overrides that.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.Physics2D;

namespace RollInTheHole_Vita
{
	public class BonusNode : BodyNode
	{
		private bool triggered = false;

		public BonusNode (PhysicsBody body, GameNode gameNode) : base (body, gameNode)
		{
			this.Body.RestitutionCoeff = 0.2f;
			this.Body.SetBodyTrigger ();
			this.Body.CollisionFilter = 4;		
		}

		public override void touchedByHero ()
		{
		}
	}
}
