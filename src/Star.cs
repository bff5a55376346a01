/*
 * Collectible star that bobs up and down and scores when the hero touches it. The constructor
 * builds the sprite, makes the body a trigger and picks a random starting bob direction. OnEnter
 * shifts the body and enables Update, which moves the node and polls trigger contacts each frame.
 * A hero contact stops polling and runs the one-time pickup: score, sleeping body, hidden sprite,
 * smile, particles and sounds. An enemy contact instead makes the node visible and plays a delayed
 * scale-in animation, once.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.Physics2D;
using System.Collections.Generic;

namespace RollInTheHole_Vita
{
	
	public class Star : BonusNode
	{
		private bool start = false;
		private float delta;
		private int bobDirection;
		private bool triggered = false;
		private bool enemyTriggered = false;
		
		public override void OnEnter ()
		{
			base.OnEnter ();

			this.start = true;
			// X gets the usual half-viewport shift plus one body width; Y uses its own offset.
			this.Body.Position = new Vector2 (this.Body.Position.X -  Director.Instance.GL.Context.GetViewport().Width/ (OPENGLSCALE_TRANSLATE*2)+this.Body.Width.X,this.Body.Position.Y - Director.Instance.GL.Context.GetViewport().Height/ 21.0f+ 0);
		}
		
		public Star (PhysicsBody body, GameNode gameNode) : base (body, gameNode)
		{
			this._sprite = SpriteLoader.Create("Star");

			this.Body.SetBodyTrigger();
			this._bodyID = gameNode._physicNode._bodyIndex;
			
			Vector2 size = new Vector2(0,0);
			// The width is doubled here, so the sprite sits one full body width in rather than at
			// half.
			size.X = this.Body.Width.X * OPENGLSCALE_TRANSLATE*2;
			size.Y = this.Body.Width.Y * OPENGLSCALE_TRANSLATE;
			
			
			this._sprite.Position = new Vector2 (size.X / 2.0f, size.Y / 2.0f);
			this.AddChild (this._sprite);

			this._sprite.CenterSprite();
			
			this.ScheduleUpdate();

			Random r = Common.Random;
			// Values 0 to 4 start the star moving with direction 1 and 5 to 9 with -1, an even
			// chance.
			int d = r.Next(10);
			if(d%10 < 5)
				this.bobDirection = 1;
			else
				this.bobDirection = -1;
		}
		
		public override void Update(float dt)
		{
			if (start) {
				base.Update (dt);
			
				// After more than 2 seconds of accumulated time, the timer resets and the bob
				// direction flips.
				delta += dt;
				if(delta > 2.0f)
				{
					delta = 0.0f;
					this.bobDirection *= -1;
				}
								
				// For small dt, cos is near 1, so the step is about -0.25 * direction * (1 -
				// delta); at delta 0.5 with direction 1, the node moves about -0.125 per frame,
				// and past delta 1 the step changes sign.
				base.Position = new Vector2(base.Position.X, base.Position.Y + this.bobDirection * (1.0f-delta) * (-0.5f * (float)Math.Cos(Math.PI * dt) - 1) / 6);
				uint[] queryContactTriggerResults = new uint[_gameNode._physicNode.numBody];
				int numContacts = _gameNode._physicNode.QueryContactTrigger (this._bodyID, queryContactTriggerResults);
				if (numContacts >= 1) {
					for (int i = 0; i < _gameNode._physicNode.numBody; i++) {
						// Clearing start first stops any further polling once the pickup begins.
						if (queryContactTriggerResults [i] == Heroround.HEROROUND_BODY_ID) {
							start = false;
							touchedByHero ();
						} else if (queryContactTriggerResults [i] == Enemy.MALPA_BODY_ID) {
							// enemyTriggered lets the enemy animation start only once.
							if (!enemyTriggered) {
								touchedByEnemy();
							}
						}
					}
				}
			}
		}
		
		public override void touchedByHero ()
		{
			// The triggered flag keeps the pickup from running more than once.
			if (triggered == false) {
				triggered = true;
				
				_gameNode.increaseScore();
				
				// Puts this star's body to sleep through its id in the scene body list, and
				// UnscheduleAll then stops Update.
				this._gameNode._physicNode.SceneBodies[this._bodyID].Sleep = true;
				
				this.UnscheduleAll();
				
				this._sprite.Visible = false;
				this._gameNode.hero.changeFaceSmile();
				
				Vector2 heroObjectPosition = new Vector2 (this._gameNode.hero.Position.X, this._gameNode.hero.Position.Y);
				Vector2 selfObjectPosition = new Vector2 (this.Position.X, this.Position.Y);
				// The pickup particles appear halfway between the hero and the star.
				Vector2 midPosition = new Vector2 ((selfObjectPosition.X + heroObjectPosition.X) / 2, (selfObjectPosition.Y + heroObjectPosition.Y)/ 2);
			
				BRINENEXIceParticle starObtainParticel = new BRINENEXIceParticle (10);
				starObtainParticel.Position = midPosition;

				this._gameNode.gameNodeScreen.AddChild (starObtainParticel,10000);
				starObtainParticel.AddParticles (Sce.PlayStation.Core.Vector2.Zero); 

				SoundSystem.PlaySound("star", 1.0f, false);
				this._gameNode.hero.playSound(sounds.StarPickup);
			}
		}

		public override void touchedByEnemy ()
		{
			enemyTriggered = true;
			this.Visible = true;
			float animScale = this._sprite.Scale.X;
			// The sprite is shrunk to zero and grows back toward its previous scale after a
			// 3-second delay.
			this._sprite.Scale = new Vector2 (0, 0);
			float animTime = 3.0f;
			Sequence sequenceStarAppear = Sequence.Construct(new DelayTime(animTime), new ScaleTo(10.0f,animScale));
			ActionManager.Instance.AddAction (sequenceStarAppear, this._sprite);
		}

		public override void setParameters (Dictionary<string, string> parameters)
		{
			base.setParameters (parameters);
			string boolVisible;
			// A visible value of "0" hides the star at load; an enemy touch later makes it
			// visible.
			if (parameters.TryGetValue ("visible", out boolVisible) && boolVisible.Equals ("0")) {
				this.Visible = false;
			}
		}
	}
}
