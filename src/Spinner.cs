/*
 * A rotating cross platform built from two bar sprites and two kinematic physics bodies placed
 * over the node's own static body. The constructor creates the sprites and both bodies;
 * setParameters reads speed and locked, fixes the position and, when unlocked, starts turning.
 * Once scheduled, rotateBodies advances both bodies each frame and Update copies their angles onto
 * the bar sprites, so physics drives the visuals. A locked spinner waits until another node clears
 * locked_, after which Update starts the same rotation on its next frame.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.Physics2D;
using Sce.PlayStation.HighLevel.GameEngine2D;
using System.Globalization;

namespace RollInTheHole_Vita
{
	public class Spinner : BodyNode
	{
		/// <summary>
		/// Two copies of the bar sprite, the second turned a quarter turn, forming the cross.
		/// </summary>
		private SpriteUV platform1; 
		private SpriteUV platform2; 
		private SpriteUV screw_; 
		private SpriteUV cog_; 
		private SpriteUV glow_; 
		/// <summary>
		/// Stays true until rotation has been started, so rotateBodies is scheduled at most once.
		/// </summary>
		private bool first = true;
		private bool running_;
		/// <summary>
		/// Rotation rate from the speed parameter; rotateBodies adds half of it times dt to each
		/// body's angle.
		/// </summary>
		private float speed_;
		/// <summary>
		/// Kinematic bodies that carry the bars' collision shapes; both share the node body's
		/// centre.
		/// </summary>
		private PhysicsBody body1;
		private PhysicsBody body2;

		/// <summary>
		/// While true the bars stay still; clearing it later lets Update start the spin.
		/// </summary>
		public bool locked_ {
			get;
			set;
		}

		public Spinner (PhysicsBody body, GameNode gameNode)
			: base (body, gameNode)
		{
 			//Platform
			Body.Mass = 1e+37f;
			// The node's own body is static with a huge mass and serves as the anchor; the bars
			// collide through body1 and body2.
			Body.SetBodyStatic ();
 			_sprite = SpriteLoader.Create ("empty");
			_sprite.CenterSprite ();
			AddChild (_sprite);
			platform1 = SpriteLoader.Create ("platforma-krzyzowa");
			platform1.CenterSprite ();
			_sprite.AddChild (platform1);

			platform2 = SpriteLoader.Create ("platforma-krzyzowa");
			platform2.CenterSprite ();
			// Update keeps this quarter-turn offset when it copies body2's angle.
			platform2.Rotate (global::Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Deg2Rad (90.0f));
			_sprite.AddChild (platform2);
			//Podporka
			screw_ = SpriteLoader.Create ("srubka");
			screw_.CenterSprite ();
			cog_ = SpriteLoader.Create ("zebatka");
			cog_.CenterSprite ();
			glow_ = SpriteLoader.Create ("blysk");
			glow_.CenterSprite (new Vector2 (0.5f, -0.2f));
 			_sprite.AddChild (cog_);
			_sprite.AddChild (screw_);
			_sprite.AddChild (glow_);
 			//Cialo Spinner			
			PhysicsShape platform1_shape = new PhysicsShape(new Vector2(platform1.Quad.S.X / 20 * 0.9f, platform1.Quad.S.Y / 20 * 0.7f));
			// Shape size is the sprite size divided by 20, narrowed to 90% along the bar and 70%
			// across; a 200x40 sprite gives a 9 by 1.4 box.
			gameNode._physicNode.addShape(platform1_shape);
 			body1 = new PhysicsBody(platform1_shape, 1e+37f);
			body1.Position = Body.Position;
			// Kinematic, so the body turns only by the angle rotateBodies sets.
			body1.SetBodyKinematic();
			// Index taken from the node's shape counter right after addShape, so this order must
			// be kept.
			body1.shapeIndex = gameNode._physicNode._shapeIndex - 1;
			gameNode._physicNode.addBody(body1);
			body1.TangentFriction = 0.6f;
			body1.RestitutionCoeff = 0.09f;
 			//Cialo Spinner 2
			PhysicsShape platform2_shape = new PhysicsShape(new Vector2(platform2.Quad.S.Y / 20 * 0.7f, platform2.Quad.S.X / 20  * 0.9f));
			// The second shape swaps the sprite's axes, making a box across the first bar to match
			// the turned sprite.
			gameNode._physicNode.addShape(platform2_shape);
 			body2 = new PhysicsBody(platform2_shape, 1e+37f);
			body2.Position = Body.Position;
			body2.SetBodyKinematic();
			body2.shapeIndex = gameNode._physicNode._shapeIndex - 1;
			body2.TangentFriction = 0.6f;
			body2.RestitutionCoeff = 0.09f;
			gameNode._physicNode.addBody(body2);

			ScheduleUpdate (0);
		}

		/// <summary>
		/// Runs every frame from the constructor's ScheduleUpdate, even while locked, so the
		/// sprites always follow the bodies.
		/// </summary>
		public override void Update (float dt)
		{
			base.Update (dt);
			//Rotacja skrzydel platformy
			platform1.Rotation = new Vector2 ((float)System.Math.Cos (body1.Rotation), (float)System.Math.Sin (body1.Rotation));
			// Adds 90 degrees to body2's angle because platform2 is drawn turned by that amount.
			platform2.Rotation = new Vector2 ((float)System.Math.Cos (body2.Rotation + global::Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Deg2Rad (90)), (float)System.Math.Sin (body2.Rotation + global::Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Deg2Rad (90)));
			// Reached only by spinners that start locked and are unlocked later; the cog and screw
			// steps here are half those in setParameters.
			if (!locked_ && first) {
				first = false;
 				//Krec obracaj nos
				Schedule(new DSchedulerFunc(rotateBodies), 0);
				
				Sce.PlayStation.HighLevel.GameEngine2D.RotateBy rotateBy = new Sce.PlayStation.HighLevel.GameEngine2D.RotateBy (new Vector2(-45.0f), 1.0f);
				rotateBy.Tween = new DTween ((float t) => {
					return global::Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear (t);							
				}); 
				Sce.PlayStation.HighLevel.GameEngine2D.RepeatForever repeatForever = new Sce.PlayStation.HighLevel.GameEngine2D.RepeatForever();
				repeatForever.InnerAction = rotateBy;
				cog_.RunAction (repeatForever);
		
				Sce.PlayStation.HighLevel.GameEngine2D.RotateBy rotateBy1 = new Sce.PlayStation.HighLevel.GameEngine2D.RotateBy(new Vector2(+45.0f), 1.0f);
				rotateBy1.Tween = new DTween ((float t) => {
					return global::Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear (t);							
				}); 
				Sce.PlayStation.HighLevel.GameEngine2D.RepeatForever repeatForever1 = new Sce.PlayStation.HighLevel.GameEngine2D.RepeatForever();
				repeatForever1.InnerAction = rotateBy1;
				screw_.RunAction (repeatForever1);
			}
		}	
 

		/// <summary>
		/// Example: speed -1 and a 1/60 second frame turn each body by about -0.0083 per frame,
		/// -0.5 per second.
		/// </summary>
		public void rotateBodies(float dt)
		{
 			body1.Rotation += speed_ * dt / 2; 
			body2.Rotation += speed_ * dt / 2; 
 		}


    	/// <summary>
    	/// Must run after the constructor, which creates the sprites and bodies it flips and moves.
    	/// Speed defaults to -1 and locked to false; an unparsable speed sets speed_ to 0, and a
    	/// locked value that is not a boolean string throws.
    	/// </summary>
    	public void setParameters (Dictionary <string, string> parameters)
		{ 
			base.setParameters (parameters);
			speed_ = -1;
			locked_ = false;
			string rot;
			if (parameters.TryGetValue ("speed", out rot)) {
 				Single.TryParse (rot, NumberStyles.Float, CultureInfo.InvariantCulture, out speed_);
 			}
			// A negative speed, the default included, turns the bars the other way, so the
			// sprites are mirrored to match.
			if(speed_ < 0)
			{
				platform1.FlipU = true;
				platform2.FlipU = true;
			}
			string locked;
			if (parameters.TryGetValue("locked", out locked))
			{
 				locked_ = Convert.ToBoolean(locked);
			}
			// Level data that is unlocked starts spinning at once; clearing first keeps Update
			// from scheduling rotateBodies a second time.
			if (!locked_) {
				first = false;
				//Krec obracaj nos
				Schedule(new DSchedulerFunc(rotateBodies), 0);
				
				Sce.PlayStation.HighLevel.GameEngine2D.RotateBy rotateBy = new Sce.PlayStation.HighLevel.GameEngine2D.RotateBy (new Vector2(-90.0f), 1.0f);
				rotateBy.Tween = new DTween ((float t) => {
					return global::Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear (t);							
				}); 
				Sce.PlayStation.HighLevel.GameEngine2D.RepeatForever repeatForever = new Sce.PlayStation.HighLevel.GameEngine2D.RepeatForever();
				repeatForever.InnerAction = rotateBy;
				cog_.RunAction (repeatForever);
		
				Sce.PlayStation.HighLevel.GameEngine2D.RotateBy rotateBy1 = new Sce.PlayStation.HighLevel.GameEngine2D.RotateBy(new Vector2(+90.0f), 1.0f);
				rotateBy1.Tween = new DTween ((float t) => {
					return global::Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear (t);							
				}); 
				Sce.PlayStation.HighLevel.GameEngine2D.RepeatForever repeatForever1 = new Sce.PlayStation.HighLevel.GameEngine2D.RepeatForever();
				repeatForever1.InnerAction = rotateBy1;
				screw_.RunAction (repeatForever1);
			} else {
				// Ensures rotateBodies is not running for a locked spinner.
				Unschedule(new DSchedulerFunc(rotateBodies));

			}
   			// Subtracts a twentieth of the viewport width and height from the body position; a
   			// 960x544 viewport gives 48 and 27.2.
   			Body.Position = new Vector2 (Body.Position.X - Director.Instance.GL.Context.GetViewport ().Width / 20.0f,Body.Position.Y - Director.Instance.GL.Context.GetViewport ().Height / 20.0f  + 0.0f);
			// The bar bodies were placed at the old position in the constructor, so they are moved
			// too or they would stay at the unshifted spot.
			body1.Position = Body.Position;
			body2.Position = Body.Position;
		}
	}
}
