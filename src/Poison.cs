/*
 * Hazard trigger that restarts the level when the hero overlaps it. OnEnter shifts the body into
 * centered physics coordinates and sets the start flag. Only after that does Update keep the body
 * awake and query the physics node's trigger contacts each frame, scanning the result for the
 * hero's body id.
 */
using Sce.PlayStation.HighLevel.Physics2D;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core;

namespace RollInTheHole_Vita
{
	public class Poison : BadGuy
	{
		private bool start = false;
		
		public Poison (PhysicsBody body, GameNode gameNode) : base (body, gameNode)
		{
			this.Body.CollisionFilter = 4;
			this.Body.SetBodyTrigger();
			this._bodyID = gameNode._physicNode._bodyIndex;
			
			this.ScheduleUpdate();
		}
		
		public override void Update(float dt)
		{
			if (start) {
				base.Update (dt);
				this.Body.Sleep = false;
				// The array is sized to the body count so the query has room for a contact with
				// every body.
				uint[] queryContactTriggerResults = new uint[_gameNode._physicNode.numBody];

				int numContacts = _gameNode._physicNode.QueryContactTrigger (this._bodyID, queryContactTriggerResults);

				if (numContacts >= 1) {
					for (int i = 0; i < _gameNode._physicNode.numBody; i++) {
						// Each hero entry calls the override below, which restarts the level
						// without the base class's injury sound.
						if (queryContactTriggerResults [i] == Heroround.HEROROUND_BODY_ID) {
							this.touchedByHero ();
							System.Console.WriteLine ("POISON POISON POISON");
						}
					}
				}
			}
		}

		public override void OnEnter ()
		{
			base.OnEnter ();

			start = true;

			this.Body.Position = new Vector2 (this.Body.Position.X -  Director.Instance.GL.Context.GetViewport().Width/ (OPENGLSCALE_TRANSLATE*2),this.Body.Position.Y - Director.Instance.GL.Context.GetViewport().Height/ (OPENGLSCALE_TRANSLATE*2)+ 0);
		}

		public override void touchedByHero ()
		{
			this._gameNode.restartLevel();
		}
	}
}
