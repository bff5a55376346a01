/*
 * Builds a platform that swings on a joint below a pole body and keeps it rocking between two
 * tilts. setParameters reads the angle limit, swing speed, joint height and lock state from a
 * string dictionary, then calls createChain. That method makes the platform body dynamic and adds
 * a very heavy pole body above it. It hangs two eight-link chain sprites from a cog sprite and
 * joins the two bodies with an angle-limited rotating joint. Update, scheduled only at the end of
 * createChain, reverses the joint's motor impulse whenever the platform tilts past 5 degrees. It
 * also keeps the platform and cog in step with the body's position and rotation.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.Physics2D;


namespace RollInTheHole_Vita
{
	public class Swingingplatform : PlatfromNode
	{
		private SpriteUV baseSprite;
		public SpriteUV chainCog_;
		private SpriteUV sprCog_;
		
		//paremters to Setup
		private float jointPosition_;
		private float maxAngle_;
		private float velocity_;
		public bool  locked_ {get;set;}
		
		
		private PhysicsJoint joint_;
		private PhysicsJoint joint;
		
		private bool goingForward_;
		private float lastTimeForce_;
		
		public Swingingplatform(PhysicsBody body, GameNode gameNode) : base(body,gameNode)
		{
			this.Body.SetBodyKinematic();
			this._bodyID=gameNode._physicNode._bodyIndex;
			
			
		}
		public override void setParameters(Dictionary<string,string>parameters) {
			base.setParameters(parameters);
			
			//Set default values
			maxAngle_ = 0.7f;
			velocity_ = 0.3f; 
			jointPosition_ = 2.5f;
			
			this.Body.TangentFriction=1.5f;
			
			
			//Setting parameters
			String elem;
			// A value that fails to parse becomes 0 instead of keeping its default.
			if (parameters.TryGetValue("max_angle", out elem)) 
				float.TryParse(elem, NumberStyles.AllowExponent | NumberStyles.Float, CultureInfo.InvariantCulture, out maxAngle_);
			
			if (parameters.TryGetValue("velocity", out elem)) 
				float.TryParse(elem, NumberStyles.AllowExponent | NumberStyles.Float, CultureInfo.InvariantCulture, out velocity_);
			
			if (parameters.TryGetValue("joint_position", out elem)) 
				float.TryParse(elem, NumberStyles.AllowExponent | NumberStyles.Float, CultureInfo.InvariantCulture, out jointPosition_);
			
			if (parameters.TryGetValue("locked", out elem)) 
				locked_ = Convert.ToBoolean(elem);
			
			goingForward_ = true;
			// The sign of velocity picks the first swing direction and only the magnitude is kept,
			// so -0.3 becomes 0.3 with goingForward_ false.
			if (velocity_<0) {
				velocity_ = -velocity_;
				goingForward_ = false;
			}
			
			lastTimeForce_ = 0;
			
			createChain();
		}
		public void createChain(){
			System.Console.WriteLine("===createChain()===");
			//Set PhysicBody
			Vector2 size;
			size.X=Body.Width.X;
			size.Y=Body.Width.Y;

			//create Platform - PhysicBody
			Body.BackToDynamic();
			
			Body.mass=5;
			
			//move body up a bit
			Vector2 pointBA=new Vector2(Body.position.X+Body.width.X/2,Body.position.Y+jointPosition_+10);
				
			PhysicsShape SHpole = new PhysicsShape (1);
			_gameNode._physicNode.addShape(SHpole);			
			
			//createing a physic sharp + body
			PhysicsBody BDpole = new PhysicsBody(SHpole,1e+37f);
			// The pole's shape was added just before, so its index is the shape counter minus one.
			// Its mass of 1e+37 is vastly larger than the platform's 5.
			BDpole.shapeIndex=_gameNode._physicNode._shapeIndex-1;
			BDpole.position=pointBA;
			_gameNode._physicNode.addBody(BDpole);
			BDpole.CollisionFilter=2;
			
			
			//create the chains
			this.chainCog_ = SpriteLoader.Create("chain_cog");
			this.chainCog_.CenterSprite();
		  // The cog sits at the pole's screen position, using the same body-to-screen mapping as
		  // Update.
		  this.chainCog_.Position = new Vector2(BDpole.Position.X*OPENGLSCALE_TRANSLATE+Director.Instance.GL.Context.GetViewport().Width/2,BDpole.Position.Y*OPENGLSCALE_TRANSLATE+Director.Instance.GL.Context.GetViewport().Height/2);
		  

			SpriteList leftChain = new SpriteList(SpriteLoader.TextureInfoCache["/Application/data/Sprites/platforms.png"]);
			leftChain.Position = new Vector2(0,0);			
			this.chainCog_.AddChild(leftChain, -1);
			
			// Each chain list is turned to a unit vector, (-half width, jointPosition_) for the
			// left and (half width, jointPosition_) for the right, before normalizing.
			leftChain.Rotation = new Vector2(-size.X/2,jointPosition_);
			leftChain.Rotation = leftChain.Rotation.Normalize();
			
			
			SpriteList rightChain = new SpriteList(SpriteLoader.TextureInfoCache["/Application/data/Sprites/platforms.png"]);
			rightChain.Position = new Vector2(0,0);
			this.chainCog_.AddChild(rightChain, -1);
			
			rightChain.Rotation = new Vector2(size.X/2,jointPosition_);
			rightChain.Rotation = rightChain.Rotation.Normalize();
						
			// Eight links per side, one link height apart: the left chain's links step along +Y
			// from the cog, and the right chain's along -Y starting one link out.
			for (int i=0; i<8; i++) {
				SpriteUV sprChain = SpriteLoader.Create("chain");
				sprChain.Position = new Vector2(0,sprChain.Quad.S.Y*i);
				leftChain.AddChild(sprChain);
				
				SpriteUV sprChain2 = SpriteLoader.Create("chain");
				sprChain2.Position = new Vector2(0,-sprChain2.Quad.S.Y*(i+1));
				rightChain.AddChild(sprChain2);
				
			}
			
			_gameNode.gameNodeScreen.AddChild(chainCog_,10);
			
			//Joint
			//caculate anchors
			joint = new PhysicsJoint(Body,BDpole,new Vector2(Body.Position.X+Body.Width.X*5/10,BDpole.position.Y),_bodyID,_gameNode._physicNode._bodyIndex-1);

			//set contraints
			joint.axis1Lim = new Vector2(1, 0);
			joint.axis2Lim = new Vector2(0, 1);
			joint.angleLim = 1;
			
			//cc_degrees_to_radians
			joint.angleLower= -maxAngle_;
			joint.angleUpper= maxAngle_;
			
			//ImpulseRotMotor
			joint.ImpulseRotMotor = Body.Inertia * (goingForward_ ? velocity_ : -velocity_); 
			
			// The joint anchors at the platform's horizontal middle at the pole's height. It links
			// the platform (_bodyID) to the pole, whose index is the body counter minus one
			// because it was added last.
			_gameNode._physicNode.addJoint(joint);
			
			// Update is scheduled only here, after joint and chainCog_ exist, since Update
			// dereferences both.
			ScheduleUpdate(0);
		}
		public override void Update (float dt)
		{
			base.Update(dt);
			
			
			// While paused the motor keeps its last impulse, but the sprite positions below still
			// follow the body.
			if (this._gameNode._state != GameNode.GameState.PAUSED) {
			
				lastTimeForce_+=dt;

				if (locked_) {
						// Locking zeroes both motor impulses on every unpaused frame.
						joint.ImpulseRotMotor = 0;
						joint.ImpulseLinearMotor = Vector2.Zero;					
						}
				else {
					
					// Converts radians to degrees. Between -5 and 5 degrees the motor keeps its
					// previous impulse; past either side it pushes back the other way.
					float angle = Body.Rotation*57.295776f;
					// Example: a rotation of 0.1 radians is about 5.7 degrees, so the impulse
					// becomes -Inertia * velocity_.
					if (angle>5) {
						joint.ImpulseRotMotor = -Body.Inertia * velocity_; 
					}
					if (angle<-5) { 
						joint.ImpulseRotMotor = Body.Inertia * velocity_; 
					}
					
				}
			}
			base.Position=new Vector2(Body.Position.X*OPENGLSCALE_TRANSLATE+Director.Instance.GL.Context.GetViewport().Width/2,Body.Position.Y*OPENGLSCALE_TRANSLATE+Director.Instance.GL.Context.GetViewport().Height/2);
			Angle=Body.rotation;
			// The cog, and with it both chains, turns with the platform body.
			chainCog_.Angle = 1*Angle;	
		}
	}
}
