/*
 * Makes the ship's ray a trigger hazard that follows the ship 7 units below and looks for the hero
 * only while the ship's ray cycle has armed it. A hit plays a sound, locks the ship and shrinks
 * the hero toward a point 25 pixels left of and below the saucer. One second later it hands over
 * to BadGuy's handling.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.Physics2D;
using Sce.PlayStation.Core.Graphics;

namespace RollInTheHole_Vita
{
	public class SpaceshipRay : BadGuy
	{
		float elapsedTime_;
		Boolean dead_;
		Spaceship parentShip_;
		
		public SpaceshipRay (PhysicsBody body, GameNode gameNode, Spaceship spaceship) : base(body, gameNode)
		{
			parentShip_ = spaceship;
			// Takes the id of the most recently added body, which is body2 when Spaceship builds
			// this.
			_bodyID = (uint)(gameNode._physicNode.numBody - 1);
			Body.SetBodyTrigger();
            Body.CollisionFilter = (ushort)CollisionFilterID.DEATH_ID;
			ScheduleUpdate(0);
			dead_ = false;
		}
		
		Boolean collisionCheck = false;
		
		public override void Update (float dt)
		{
			Body.Position = new Vector2(parentShip_.Body.Position.X, parentShip_.Body.Position.Y - 7);
			Body.rotation = 0;
			
			if (collisionCheck) {
				uint[] collData = new uint[_gameNode._physicNode.numBody];
				int count = _gameNode._physicNode.QueryContactTrigger(_bodyID, collData);
				if (count >= 1) {

					Console.WriteLine ("collCOLL");
					for (int i = 0; i < _gameNode._physicNode.numBody; i++) {
						if (collData [i] == Heroround.HEROROUND_BODY_ID) {
							touchedByHero ();
							Console.WriteLine ("HERO: Collision found with <Spaceship Ray>");
						}
					}
				}
			}
		}
		
		public void createRay()
		{
			//set the collision detecion for the ray
			collisionCheck = true;
		}
		
		public void destroyRay()
		{
			//dont check for collision with the ray
			collisionCheck = false;
		}
		
		public void touchedByHero()
		{
			// dead_ makes the hit act only once, although contacts are reported every frame while
			// the ray stays armed.
			if (!dead_)
			{
				//scale the hero for sure!
				SoundSystem.PlaySound("ufo_beam_suck");
				parentShip_.locked_ = true;
				Vector2 pos = parentShip_.Position;
				pos.Y -= 25;
				pos.X -= 25;
				_gameNode.hero.scaleHero(pos);
				var call = new Sce.PlayStation.HighLevel.GameEngine2D.CallFunc(restart);
				var seq = BRINENEXSequence.Construct(new BRINENEXDelayTime(1.0f), call);
    			RunAction(seq);
				
				dead_ = true;
			}
		}
		
		public void restart()
		{
			// Calls BadGuy's version rather than this class's touchedByHero, so the delayed call
			// does not start the capture again.
			base.touchedByHero();
		}
	
	}
}
