/*
 * A level switch that the hero ball triggers by rolling through it. setParameters reads the level
 * data to pick one of two kinds, a gravity button or a lever for platforms and objects. It builds
 * the matching sprites and shifts the physics body. Each frame while enabled, Update asks the
 * physics node which bodies touch this trigger body, and a hit by the hero calls touchedByHero.
 * That either scales the world gravity or unlocks linked platform nodes and starts the lever and
 * cog animations, then clears enabled so later frames skip the contact check.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.Physics2D;

namespace RollInTheHole_Vita
{
	public class Button : BodyNode
	{
		/// <summary>
		/// Cleared after the first hero contact; while false, Update skips the contact query, so
		/// the switch cannot be pressed again.
		/// </summary>
		public bool enabled;
		/// <summary>
		/// Target gravity for a gravity button, read in setParameters with the Y sign flipped;
		/// touchedByHero applies it scaled by 1.5.
		/// </summary>
		private Vector2 gravity;
		/// <summary>
		/// objectId_ of the Movingplatform or Spinner this lever unlocks; stays 0 if the level data
		/// value read is null.
		/// </summary>
		private int foreginObjectId;
		/// <summary>
		/// Cog sprites turned forever once a lever is pulled; both are created only for
		/// move_platform and object buttons.
		/// </summary>
		private SpriteUV spiner1;
		private SpriteUV spiner2;
		/// <summary>
		/// Pressed part of the switch: moved down for a gravity button, rotated for a lever.
		/// </summary>
		private SpriteUV lever_;
		/// <summary>
		/// Pulsing highlight on a gravity button, stopped and made transparent once pressed.
		/// </summary>
		private SpriteUV glow;

		/// <summary>
		/// Kind of switch from the button_type parameter: gravity, move_platform or object. Any
		/// other value builds no sprites and makes touchedByHero do nothing but clear enabled.
		/// </summary>
		public string buttonType_ {
			get;
			set;
		}

		/// <summary>
		/// Makes the body a trigger and keeps its index for the contact query in Update; the
		/// per-frame update starts here, before setParameters runs.
		/// </summary>
		public Button (PhysicsBody body , GameNode gameNode)
			: base (body, gameNode)
		{
			reportContacts = 0; //nie dostajemy informacji o kontaktach z innymi obiektami, dla cial kinematycznych
			enabled = true;
			Body.CollisionFilter = 4u;
			Body.SetBodyTrigger();	
			// QueryContactTrigger in Update is called with this index, so it has to be the physics
			// node's index for this body.
			_bodyID = gameNode._physicNode._bodyIndex;
			ScheduleUpdate (0);
		}

		public override void Update (float dt)
		{
			base.Update (dt);
				if (enabled) {
				// One slot per body in the physics node is enough for any count the query reports;
				// the loop below scans every slot for the hero's id, not only the first
				// contactCount.
				uint[] contacts = new uint[_gameNode._physicNode.numBody];//Zatrzymujemy stan wszystkiego w danym momencie
				int contactCount = _gameNode._physicNode.QueryContactTrigger (_bodyID, contacts);
				if (contactCount >= 1) {
					for (int i = 0; i < _gameNode._physicNode.numBody; i++) {
						if (contacts [i] == Heroround.HEROROUND_BODY_ID) {
							touchedByHero ();
							enabled = false;
							Console.WriteLine ("HERO: Collision found with <Button>");//Sprawdzamy czy kuleczka zderzyla sie z czyms (boolean)
						}
					}
				}
			}
			}
		/// <summary>
		/// Runs the effect for the button's kind; both branches rely on setParameters having built
		/// the sprites for that kind, since glow, lever_ and the cogs are only set there.
		/// </summary>
		public override void touchedByHero ()
		{
			if (buttonType_.Equals("gravity")) {
				SoundSystem.PlaySound ("gravity_change", 1.0f, false);
				// Example: gravity_x 0 and gravity_y 10 in the level data give a stored gravity of
				// (0, -10), so the world gravity becomes (0, -15).
				_gameNode._physicNode.gravity = new Vector2 (1.5f * gravity.X, 1.5f * gravity.Y);
				// Stopping the fade loop first keeps it from bringing the glow back after its
				// colour is zeroed.
				ActionManager.Instance.RemoveAllActionsForTarget(glow);
				glow.Color = new Vector4(0f, 0f, 0f, 0f);
				lever_.Position = lever_.Position - new Vector2(0f, 20f);
			}
			if (buttonType_.Equals("move_platform") || buttonType_.Equals("object")) {
				SoundSystem.PlaySound ("switch", 1.0f, false);
				// Scans every child of the screen node. Platforms and spinners unlock only when
				// their objectId_ equals foreginObjectId, while any Swingingplatform unlocks
				// whatever its id.
				for (int i = 0; i < _gameNode.gameNodeScreen.Children.Count;i++) { 
					if(_gameNode.gameNodeScreen.Children [i] is BodyNode) {
						if(_gameNode.gameNodeScreen.Children [i] is Movingplatform && ((Movingplatform)_gameNode.gameNodeScreen.Children [i]).objectId_ == foreginObjectId) { 
							((Movingplatform)_gameNode.gameNodeScreen.Children [i]).locked_ = false;
						}else if(_gameNode.gameNodeScreen.Children [i] is Spinner && ((Spinner)_gameNode.gameNodeScreen.Children [i]).objectId_ == foreginObjectId) {
							((Spinner)_gameNode.gameNodeScreen.Children [i]).locked_ = false;
						}
						else if (_gameNode.gameNodeScreen.Children [i] is Swingingplatform) 
						{
							((Swingingplatform)_gameNode.gameNodeScreen.Children [i]).locked_ = false;
						}
					
					}
				}
 
				// The lever eases out to its down position over one second and runs once, unlike
				// the cog rotations below.
				RotateTo rotateTo = new RotateTo(new Vector2(global::Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Deg2Rad(25.0f)), 1.0f);
				rotateTo.Tween += new DTween ((float t) => {
					return global::Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut (t, 1f);
				});
				//Schodzenie
				lever_.RunAction(rotateTo);
 
				Sce.PlayStation.HighLevel.GameEngine2D.RotateBy rotateBy = new Sce.PlayStation.HighLevel.GameEngine2D.RotateBy(new Vector2(global::Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Deg2Rad(90.0f)), 2.0f);
				rotateBy.Tween += new DTween ((float t) => {
					return global::Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear (t);
				});
				// The first cog turns steadily forever, each pass of the inner rotation lasting
				// two seconds.
				Sce.PlayStation.HighLevel.GameEngine2D.RepeatForever repeatForever = new Sce.PlayStation.HighLevel.GameEngine2D.RepeatForever();
				repeatForever.InnerAction = rotateBy;
				//Krecenie
				spiner1.RunAction(repeatForever);
				Sce.PlayStation.HighLevel.GameEngine2D.RepeatForever repeatForever1 = new Sce.PlayStation.HighLevel.GameEngine2D.RepeatForever();

				// World 3 uses its own cog layout, so the second cog turns the opposite way with a
				// different step per five-second pass than in other worlds.
				if (_gameNode.worldNumber == 3) 
				{
				Sce.PlayStation.HighLevel.GameEngine2D.RotateBy rotateBy1 = new Sce.PlayStation.HighLevel.GameEngine2D.RotateBy(new Vector2(global::Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Deg2Rad(-90.0f)), 5.0f);
				rotateBy1.Tween += new DTween ((float t) => {
					return global::Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear (t);
				});
				repeatForever1.InnerAction = rotateBy1;				
				spiner2.RunAction(repeatForever1);


				} 
				else 
				{
				Sce.PlayStation.HighLevel.GameEngine2D.RotateBy rotateBy2 = new Sce.PlayStation.HighLevel.GameEngine2D.RotateBy(new Vector2(global::Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Deg2Rad(-60.0f)), 5.0f);
				rotateBy2.Tween += new DTween ((float t) => {
					return global::Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear (t);
				});
				repeatForever1.InnerAction = rotateBy2;			
				spiner2.RunAction(repeatForever1);
				}

				}
				// Set for every kind, including an unknown type, so Update stops querying
				// contacts.
				enabled = false;
		}

		/// <summary>
		/// Must run after construction with the level's key-value data. button_type is always read,
		/// and a gravity button also needs gravity_x and gravity_y, parsed with the current
		/// culture; a missing key throws.
		/// </summary>
		public void setParameters (Dictionary <string, string> parameters)
		{
			base.setParameters (parameters);
			buttonType_ = parameters ["button_type"];
			if (buttonType_.Equals ("gravity")) {
				string gravity_x = parameters ["gravity_x"];
				string gravity_y = parameters ["gravity_y"];
				gravity = new Vector2 (Single.Parse (gravity_x),-Single.Parse(gravity_y));
				_sprite = SpriteLoader.Create ("empty");
				_sprite.CenterSprite (new Vector2 (0.5f, 1f));
				lever_ = SpriteLoader.Create ("button_press2");
				lever_.CenterSprite (new Vector2 (0.5f, 0.1f));
				lever_.Position = new Vector2 (0f, 0f);
				glow = SpriteLoader.Create ("button_press_glow");
				glow.CenterSprite (new Vector2 (0.5f, 0.4f));
				glow.Position = new Vector2 (0f, 0f);
				// The glow hangs under the lever so it moves down with it when pressed, and the
				// cap sprite added last sits on top of both.
				_sprite.AddChild (lever_);
				lever_.AddChild (glow);
				// Fade loop repeats until touchedByHero removes all actions for the glow.
				ActionManager.Instance.AddAction(new RepeatForever(new Sequence(new FadeOut(10f), new FadeIn(10f))), glow);
 				SpriteUV _top = SpriteLoader.Create ("button_press");
				_top.CenterSprite (new Vector2 (0.5f, 0.9f));
				_top.Position = new Vector2 (0f, 0f);
				_sprite.AddChild (_top);
				AddChild (_sprite);
				// Turns the sprite tree to the body's angle so a tilted button draws at the same
				// tilt.
				Rotate (Body.Rotation);
			} else {
				if (buttonType_.Equals ("move_platform") || buttonType_.Equals ("object")) {
					// The key must be present for this lookup; only a null value is skipped,
					// leaving the id at 0.
					string foregin_object_id = parameters ["foregin_object_id"];
					if (foregin_object_id != null) {
						foreginObjectId = Int32.Parse(foregin_object_id);	
					}
 					// World 3 gets a block base with cogs and lever offset differently from the
 					// other worlds. In both layouts the lever is added at order -1 so it draws
 					// behind the cogs.
 					if (_gameNode.worldNumber == 3) {
					_sprite = SpriteLoader.Create ("kloc");
					_sprite.CenterSprite ();
					_sprite.Position = new Vector2 (0f, -7f);
					AddChild (_sprite);

					spiner1 = SpriteLoader.Create ("zebatka-01");
					// Cogs sit about a third of their own width either side of centre.
					spiner1.Position = new Vector2 (-spiner1.Quad.S.X / 3f + 5, 5f); 
					spiner1.CenterSprite ();
					_sprite.AddChild (spiner1);

					spiner2 = SpriteLoader.Create ("zebatka-02");
					spiner2.Position = new Vector2 (spiner2.Quad.S.X / 3f + 10f, -2f);
					spiner2.CenterSprite ();
					_sprite.AddChild (spiner2);
				 
					lever_ = SpriteLoader.Create ("dzwignia");
					lever_.CenterSprite (new Vector2 (0.5f, 0f));
					lever_.Position = new Vector2 ( 0f,5f);
					lever_.Rotate (50.0f);
					_sprite.AddChild (lever_, -1);
					}
 					else 
					{
					_sprite = SpriteLoader.Create ("empty");
					_sprite.CenterSprite ();
					_sprite.Position = new Vector2 (10f, 5f);
					AddChild (_sprite);

					spiner1 = SpriteLoader.Create ("zebata-02");
					spiner1.Position = new Vector2 (-spiner1.Quad.S.X / 3f , 0f); 
					spiner1.CenterSprite ();
					_sprite.AddChild (spiner1);

					spiner2 = SpriteLoader.Create ("zebata-01");
					spiner2.Position = new Vector2 ( spiner2.Quad.S.X / 3f,0f);
					spiner2.CenterSprite ();
					_sprite.AddChild (spiner2);

					lever_ = SpriteLoader.Create ("dzwignia");
					lever_.CenterSprite (new Vector2 (0.5f, 0f));
					lever_.Position = new Vector2 (lever_.Quad.S.X/2,5f);
					lever_.Rotate (50.0f);
					_sprite.AddChild (lever_, -1);
					}
				}
			}
			// Applied to every button type, subtracting a twentieth of the viewport width from X
			// and a twenty-first of its height from Y; on a 960x544 viewport that is 48 and about
			// 25.9.
			Body.Position = new Vector2 (Body.Position.X - Director.Instance.GL.Context.GetViewport ().Width / 20.0f,Body.Position.Y - Director.Instance.GL.Context.GetViewport ().Height / 21.0f);
 				
		}
	}
}
