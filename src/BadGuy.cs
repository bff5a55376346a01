/*
 * Base for hazards: touching the hero plays an injury sound and then restarts the level through
 * the shared game node.
 */
using Sce.PlayStation.HighLevel.Physics2D;

namespace RollInTheHole_Vita
{
	//Super klasa dla wszystkich elementow ujemnych kulki
	public class BadGuy : BodyNode
	{
		
		public BadGuy (PhysicsBody body, GameNode gameNode) : base (body, gameNode)
		{

		}

		public override void touchedByHero ()
		{
			SoundSystem.PlaySound("player_injury_04", 1.0f, false);
			this._gameNode.restartLevel();
		}
	}
}
