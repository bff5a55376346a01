/*
 * Drives a saucer enemy that shuttles sideways on its physics body, turns around on a timer and
 * pulses a ray beneath it that is deadly while lit. The constructor builds the body and sprites.
 * setParameters then reads the level's settings, derives the speed and creates the SpaceshipRay
 * trigger, so it must run before play. Each Update steers the body, turns it through updateShip
 * and copies the body's position into the node in screen pixels. showRay's repeating action calls
 * switchRay to arm and disarm the SpaceshipRay, which can set locked_ to freeze the ship.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.Physics2D;
using Action=System.Action;
using Math=Sce.PlayStation.HighLevel.GameEngine2D.Base.Math;

namespace RollInTheHole_Vita
{
	public class Spaceship : BodyNode
	{
		SpriteUV lights_;
		SpriteUV head_;
		SpriteUV ray_;
		bool rayVisible_ = false;
		bool rayOpacity_ = false;
		float opacityDT_ = 0.0f;
		int direction_ = 0;
		float duration_;
		float translationInPixels_;
		Vector2 origPosition_;
		Vector2 finalPosition_;
		Vector2 velocity_;
		Boolean goingForward_;
		
		public Boolean locked_;
		Boolean oneWay_;
		Boolean running = false;
		
		PhysicsBody body2;
		
		float rayFrequency_;
		float rayDuration_;
		
		
		Boolean updatingSpeed_ = false;
		Vector2 oldVelocity_;
		
		Vector2 teleportPosition_;
		
		SpaceshipRay rayBody_;
		
		SpriteUV spaceShip;
		
		public override void OnEnter()
		{
		    base.OnEnter();
			
			// Shifts the body left and down by a twentieth of the viewport width and height; body2
			// in setParameters gets the same shift, and Update adds half the viewport back when
			// mapping to the screen.
			Body.Position = new Vector2(Body.Position.X - Director.Instance.GL.Context.GetViewport().Width / 20f,
											Body.Position.Y - Director.Instance.GL.Context.GetViewport().Height / 20f);
		}
		float durMultip = 1.0f;
		/// <summary>
		/// The passed body supplies only a start position: the ship gets its own shape and body,
		/// placed 2 units higher, and registers them with the physics node.
		/// </summary>
		public Spaceship(PhysicsBody body, GameNode gameNode) : base(body, gameNode)
		{
			PhysicsShape shape = new PhysicsShape(4);
			_gameNode._physicNode.addShape(shape);
			
			Body = new PhysicsBody(shape, 0.1f);
			// Must come after addShape so that the index read from _shapeIndex matches the shape
			// just added.
			Body.shapeIndex = _gameNode._physicNode._shapeIndex - 1;
			Body.Position = new Vector2(body.Position.X, body.Position.Y+2);
			
			_gameNode._physicNode.addBody(Body);
            
			Body.Mass = 2.5f;
			Body.WakeUpDynamic();
			reportContacts = 0;
			
			_sprite = SpriteLoader.Create("spodek");
			_sprite.CenterSprite();
			AddChild(_sprite);


			// Captured before OnEnter moves the body, so origPosition_ is the unshifted start.
			origPosition_ = Body.Position;
			
			lights_ = SpriteLoader.Create("swiatelka_0001");
			lights_.CenterSprite();
			_sprite.AddChild(lights_);
			
			prepareAnims();

			head_ = SpriteLoader.Create("alien_0005");
			head_.CenterSprite(new Vector2(0.5f, 0.0f));
			head_.Position = new Vector2(0, 8.5f);
			_sprite.AddChild(head_, -1);
			
			SpriteUV glow = SpriteLoader.Create("spodek_glow");
			glow.CenterSprite(new Vector2(0.5f, 1.0f));
			glow.Position = new Vector2(0, -glow.Quad.S.Y + 3);
			_sprite.AddChild(glow, -2);
			
			ray_ = SpriteLoader.Create("snop");
			ray_.CenterSprite(new Vector2(0.5f, 0.0f));
			ray_.Position = new Vector2(0, -ray_.Quad.S.Y - 15);
			_sprite.AddChild(ray_, -2);
			// Starts fully transparent; the fade-in in showRay makes it visible.
			ray_.Color = new Vector4(0, 0, 0, 0);
			
			gwint = SpriteLoader.Create("gwint_0001");
			gwint.CenterSprite(new Vector2(0.5f, 1.0f));
			gwint.Position = new Vector2(0, -gwint.Quad.S.Y - 4);
			_sprite.AddChild(gwint, 1);
			
			prepareAnims2();
			
			ScheduleUpdate(0);
		}
		
		SpriteUV gwint;
		
		
		void prepareAnims2()
		{
			List<SpriteUV> diffFrames = new List<SpriteUV>{};
			for(int i = 1; i <= 4; i++)
			{
				// Builds gwint_0001 to gwint_0004, which loop forever on gwint.
				string frameName = string.Format("gwint_000{0}", i);
				SpriteUV frame = SpriteLoader.Create(frameName);
				frame.CenterSprite();
				frame.Visible = false;
				diffFrames.Add(frame);
			}
				
			BRINENEXAnim animation = new BRINENEXAnim(4, diffFrames);	
			ActionManager.Instance.AddAction(new RepeatForever(animation), gwint);

		}
		
		void prepareAnims()
		{
			List<SpriteUV> diffFrames = new List<SpriteUV>{};
			for(int i = 1; i <= 13; i++)
			{
				string frameName;
				// Keeps the number four digits wide: i = 7 gives swiatelka_0007 and i = 12 gives
				// swiatelka_0012.
				if (i < 10) {
					frameName = string.Format("swiatelka_000{0}", i);
				} else {
					frameName = string.Format("swiatelka_00{0}", i);
				}
					
				SpriteUV frame = SpriteLoader.Create(frameName);
				frame.CenterSprite();
				frame.Visible = false;
				diffFrames.Add(frame);
			}
				
			// Thirteen frames are loaded while 14 is passed to BRINENEXAnim.
			BRINENEXAnim animation = new BRINENEXAnim(14, diffFrames);	
			ActionManager.Instance.AddAction(new RepeatForever(animation), lights_);
			
			// Filled here so that frames1 and frames2 exist before animFrames is first called.
			prepareAlienAnims();
		}
		
		void prepareAlienAnims()
		{
			string frameName;
			
			// frames1 runs from alien_0024 up to alien_0031, and frames2 holds the same eight
			// frames in reverse.
			for(int i = 24; i <= 31; i++)
			{
				frameName = string.Format("alien_00{0}", i);
				
				SpriteUV frame = SpriteLoader.Create(frameName);
				frame.CenterSprite();
				frame.Visible = false;
				frames1.Add(frame);
			}
			
			for(int i = 31; i >= 24; i--)
			{
				frameName = string.Format("alien_00{0}", i);
				
				SpriteUV frame = SpriteLoader.Create(frameName);
				frame.CenterSprite();
				frame.Visible = false;
				frames2.Add(frame);
			}
				
		}
		
		List<SpriteUV> frames1 = new List<SpriteUV>{};
		
		int dur1 = 7;
		
		List<SpriteUV> frames2 = new List<SpriteUV>{};
		
		int dur2 = 7;
		
		/// <summary>
		/// Only the order of start and end matters. If start is below end, frames1 plays once;
		/// otherwise frames2 plays once. The numbers are not used as frame indices.
		/// </summary>
		public void animFrames(int start, int end)
		{
			if (start < end) {
				BRINENEXAnim animation = new BRINENEXAnim(dur1, frames1);
				ActionManager.Instance.AddAction(animation, head_);
			} else {
				BRINENEXAnim animation = new BRINENEXAnim(dur2, frames2);
				ActionManager.Instance.AddAction(animation, head_);
			}
		}
		
		/// <summary>
		/// Missing keys keep their earlier values, except ray_frequency and ray_duration, which
		/// reset to 1 and 2. duration must be present and nonzero, because float division by zero
		/// yields infinity instead of throwing.
		/// </summary>
		public void setParameters(Dictionary<string, string> parameters)
		{			
			string durationValue;
			parameters.TryGetValue("duration", out durationValue);
			if (durationValue != null) {
				duration_ = float.Parse(durationValue);
			}
					
			string translationValue;
			parameters.TryGetValue("translation", out translationValue);
			if (translationValue != null) {
				translationInPixels_ = float.Parse(translationValue);
			}
			// Zero counts as not positive. For example, translation 200 becomes 170, -200 becomes
			// -180 and 0 becomes 20.
			if (translationInPixels_ > 0) {
				//skorygowanie o polowke od srodka do scianki
				translationInPixels_ -= 30;
			} else {
				//skorygowanie o polowke od srodka do scianki
				translationInPixels_ += 20;
			}
			
			string lockedValue;
			parameters.TryGetValue("locked", out lockedValue);
			if (lockedValue != null) {
				locked_ = Boolean.Parse(lockedValue);
			}
			
			string onewayValue;
			parameters.TryGetValue("one_way", out onewayValue);
			if (onewayValue != null) {
				oneWay_ = Boolean.Parse(onewayValue);
			}
			
			rayFrequency_ = 1.0f;
			string rayFreqValue;
			parameters.TryGetValue("ray_frequency", out rayFreqValue);
			if (rayFreqValue != null) {
				rayFrequency_ = float.Parse(rayFreqValue);
			}
			
			rayDuration_ = 2.0f;
			string rayDurValue;
			parameters.TryGetValue("ray_duration", out rayDurValue);
			if (rayDurValue != null) {
				rayDuration_ = float.Parse(rayDurValue);
			}
			
			float offsetX = 0;
			float offsetY = 0;
			string moveToXValue;
			parameters.TryGetValue("moveToX", out moveToXValue);
			if (moveToXValue != null) {
				offsetX = float.Parse(moveToXValue);
			}
			string moveToYValue;
			parameters.TryGetValue("moveToY", out moveToYValue);
			if (moveToYValue != null) {
				offsetY = float.Parse(moveToYValue);
			}
			// teleportPosition_ is set only when both offsets are nonzero; a value on one axis
			// alone is ignored.
			if (offsetX != 0 && offsetY != 0) {
				teleportPosition_ = new Vector2(offsetX, offsetY);
			}
			
			
			
			goingForward_ = true;
			// Example: translation 200 and duration 2 give 170 / 2 = 85 pixels per second, which
			// is then divided by OPENGLSCALE_TRANSLATE to get body units.
			float vel = ((translationInPixels_ / duration_) / OPENGLSCALE_TRANSLATE);
			velocity_ = new Vector2(vel, 0);
			
			finalPosition_ = origPosition_ + new Vector2(translationInPixels_/OPENGLSCALE_TRANSLATE, 0);
			
			// A leftward path is stored as a positive speed with goingForward_ false, and the
			// endpoints are swapped so that origPosition_ is the left end.
			if (velocity_.X < 0) {
				velocity_ = -velocity_;
				goingForward_ = false;
				Vector2 tmpPos = origPosition_;
				origPosition_ = finalPosition_;
				finalPosition_ = tmpPos;
			}
			
			running = false;
			
			//LASER RAY
			PhysicsShape shape2 = new PhysicsShape(new Vector2(1,6));
			_gameNode._physicNode.addShape(shape2);
			
			
			// The ray's body starts at the ship's shifted position, 7 units lower;
			// SpaceshipRay.Update then keeps it there every frame.
			PhysicsBody body2 = new PhysicsBody(shape2, 0.2f);
			body2.shapeIndex = _gameNode._physicNode._shapeIndex - 1;
			body2.position = new Vector2(Body.Position.X - Director.Instance.GL.Context.GetViewport().Width / 20f,
											Body.Position.Y - Director.Instance.GL.Context.GetViewport().Height / 20f - 7);
			
			_gameNode._physicNode.addBody(body2);
			
			
			// SpaceshipRay's constructor takes numBody - 1 as its id, so it has to be built right
			// after addBody.
			rayBody_ = new SpaceshipRay(body2, _gameNode, this);
			_gameNode.AddChild(rayBody_);
		}
		
		public override void Update (float dt)
		{
			base.Update (dt);
			
			// The ship moves only during play and outside scene transitions; in any other state
			// the else branch resets running.
			if ((_gameNode._state == GameNode.GameState.PLAYING) && 
				(!Director.Instance.CurrentScene.IsTransitionScene()))
			{
				Body.Sleep = false;
				
				updateShipInterval += dt;
				
				if (locked_) {
					Body.Velocity = Vector2.Zero;
					
					running = false;
				} else {
					// Example: duration 2 and durMultip 1 turn the ship once the interval passes 3
					// seconds, so each leg lasts about 3 seconds.
					if (updateShipInterval > ((duration_/durMultip)*1.5f))
					{
						updateShip();
						updateShipInterval = 0.0f;
					}
				
					// running is false on the first playing frame and after each lock or pause.
					// This block then sets the heading frame and tilt once and starts another ray
					// cycle.
					if (!running) {
						Body.Velocity = goingForward_? velocity_ : -velocity_;
						
						if (goingForward_) {
							SpriteUV frame = SpriteLoader.Create("alien_0031");
							head_.UV = frame.UV;
							// Rotation is a unit direction vector (cos, sin): going forward tilts
							// the saucer by -7 degrees, going back by +7.
							_sprite.Rotation = new Vector2 ((float)System.Math.Cos (Math.Deg2Rad (-7.0f)), (float)System.Math.Sin (Math.Deg2Rad (-7.0f)));
						} else {
							SpriteUV frame = SpriteLoader.Create("alien_0024");
							head_.UV = frame.UV;
							_sprite.Rotation = new Vector2 ((float)System.Math.Cos (Math.Deg2Rad (7.0f)), (float)System.Math.Sin (Math.Deg2Rad (7.0f)));
						}
						
						if (!updatingSpeed_) {
							oldVelocity_ = velocity_;
							
							if ((goingForward_) && (updateShipInterval > ((duration_/durMultip)*1.5f)))
							{
								var rotateTo = new RotateTo(new Vector2 ((float)System.Math.Cos (Math.Deg2Rad (7.0f)), (float)System.Math.Sin (Math.Deg2Rad (7.0f))), 1);
								rotateTo.Tween = (t)=>Math.Linear(t);
								_sprite.RunAction(rotateTo);
								
								
								animFrames(31, 24);
								
								goingForward_ = false;
								updateShipInterval = 0;
								updateSpeed();
							}
							else if ((!goingForward_) && (updateShipInterval > ((duration_/durMultip)*1.5f)))
							{
								var rotateTo = new RotateTo(new Vector2 ((float)System.Math.Cos (Math.Deg2Rad (-7)), (float)System.Math.Sin (Math.Deg2Rad (-7))), 1);
								rotateTo.Tween = (t)=>Math.Linear(t);
								_sprite.RunAction(rotateTo);
								
								animFrames(24, 31);
								
								
								goingForward_ = true;
								updateShipInterval = 0;
								updateSpeed();
							}
							if (oneWay_) {
								Body.Velocity = Vector2.Zero;
							}
						}
						
						running = true;
						
						showRay();
					}
					// Applied every frame, so it overwrites the eased velocity from updateSpeed;
					// a one-way ship's speed is zero once it has turned.
					Body.Velocity = goingForward_? velocity_ : -velocity_;
				}
			}
			else
			{
				running = false;
				// Stops the ray cycle; showRay starts a fresh one when play resumes and running is
				// reset.
				ActionManager.Instance.RemoveAllActionsForTarget(ray_);
			}
			
			// Runs in every state so the sprite keeps tracking the body, scaling body units to
			// pixels around the viewport centre.
			Position = new Vector2(Body.Position.X*OPENGLSCALE_TRANSLATE + Director.Instance.GL.Context.GetViewport().Width / 2,
										Body.Position.Y*OPENGLSCALE_TRANSLATE + Director.Instance.GL.Context.GetViewport().Height / 2);
		}

		float updateShipInterval;

		/// <summary>
		/// Reverses direction: tilts over one second to the opposite angle, plays the head turn,
		/// flips goingForward_ and resets the turn timer.
		/// </summary>
		void updateShip() {
			oldVelocity_ = velocity_;
			
			if (goingForward_)
			{
				var rotateTo = new RotateTo(new Vector2 ((float)System.Math.Cos (Math.Deg2Rad (7.0f)), (float)System.Math.Sin (Math.Deg2Rad (7.0f))), 1);
				rotateTo.Tween = (t)=>Math.Linear(t);
				_sprite.RunAction(rotateTo);
								
				animFrames(31, 24);
								
				goingForward_ = false;
				updateShipInterval = 0;
				updateSpeed();
			}
			else if (!goingForward_)
			{
				var rotateTo = new RotateTo(new Vector2 ((float)System.Math.Cos (Math.Deg2Rad (-7)), (float)System.Math.Sin (Math.Deg2Rad (-7))), 1);
				rotateTo.Tween = (t)=>Math.Linear(t);
				_sprite.RunAction(rotateTo);
				
				animFrames(24, 31);
				
				goingForward_ = true;
				updateShipInterval = 0;
				updateSpeed();
			}
			if (oneWay_) {
				Body.Velocity = Vector2.Zero;
				// A one-way ship stays where its first trip ends.
				velocity_ = Vector2.Zero;
			}
		}
		
		/// <summary>
		/// Takes one easing step from oldVelocity_, which updateShip set to velocity_. With speed 5
		/// it yields 5 - 0.5 = 4.5, signed by the new direction. updatingSpeed_ clears only once
		/// the eased value reaches -velocity_.X.
		/// </summary>
		void updateSpeed()
		{
			if (_gameNode._state == GameNode.GameState.PLAYING)
			{
				updatingSpeed_ = true;
				Vector2 newVelocity = Vector2.Zero;
				
				newVelocity.X = oldVelocity_.X - (velocity_.X * 0.1f);
				oldVelocity_ = newVelocity;
				if (newVelocity.X <= -velocity_.X)
				{					
					updatingSpeed_ = false;
				}
			
				if (!goingForward_) {
					Body.Velocity = -newVelocity;
				} else {
					Body.Velocity = newVelocity;
				}
			}
		}
		
		public void showRay()
		{
			// Timeline with the default settings: fade and scale in, arming 5.5 seconds in; hold
			// for 5 × rayDuration_ seconds (10); scale and fade out, disarming 2.5 seconds in;
			// wait 5 × rayFrequency_ seconds (5); then repeat.
			float period = 10.0f;
			
			var fadein = new FadeIn(period*0.5f);
			var fadeout = new FadeOut(period*0.5f);
			var scaleIn = new ScaleTo (period*0.5f, 1, ray_.Scale.Y);
			var scaleOut = new ScaleTo (period*0.5f, 0, ray_.Scale.Y);
			
			var delay1 = new DelayTime(period/2 * rayFrequency_);
			var delay2 = new DelayTime(period/2 * rayDuration_);
			
			var armRay = new CallFuncND(switchRay, 1);
			var disarmRay = new CallFuncND(switchRay, 0);
			var seqScaleIn = Sequence.Construct(fadein, scaleIn);
			var spaIn = new Spawn(seqScaleIn, Sequence.Construct(new DelayTime(period*0.55f), armRay));
			var seqScaleOut = Sequence.Construct(scaleOut, fadeout);
			var spaOut = new Spawn(seqScaleOut, Sequence.Construct(new DelayTime(period*0.25f), disarmRay));
			ActionManager.Instance.AddAction(new RepeatForever(new Sequence(spaIn, new Sequence(delay2, new Sequence(spaOut, delay1)))), ray_);
		}
		
		/// <summary>
		/// data is the boxed int from the CallFuncND: a value above zero arms the ray's hit test,
		/// and zero disarms it.
		/// </summary>
		public void switchRay(Object sender, Object data)
        {
			int rayVis = (int)data;
			rayVisible_ = rayVis>0;
			if (rayVisible_) {
				createRay();
			} else {
				destroyRay();
			}
        }
		
		void createRay()
		{
			rayBody_.createRay();
		}
		
		void destroyRay()
		{
			rayBody_.destroyRay();
		}
	}
}
