/*
 * A physics-driven enemy made of a body sprite with head and bag sprites attached as children. The
 * constructor stores the physics body index in a static id, builds the sprites and schedules
 * updates. OnEnter shifts the body and sets the flag that lets Update run. Update caps the spin,
 * applies torque, maps the body to screen coordinates and tilts the head and bag. scaleEnemy
 * pushes the body toward a point, then runs a scale action that ends by hiding the enemy through
 * removeEnemy.
 */
using System;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.Physics2D;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

namespace RollInTheHole_Vita{
	public class Enemy : BadGuy{
		/// <summary>
		/// Static, so it holds the body index of the most recently constructed enemy until
		/// scaleEnemy overwrites it.
		/// </summary>
		public static int MALPA_BODY_ID = -1;
		public Sce.PlayStation.HighLevel.GameEngine2D.SpriteUV head_;
		public Sce.PlayStation.HighLevel.GameEngine2D.SpriteUV bag_;
		static float kPhysicsHeroForceInterval = 0.003f;   
		float lastTimeForceApplied_ = 0;
		public float rotationOld = 0.0f;
		bool sound = false;
		bool start;
		public override void OnEnter(){
			base.OnEnter();
			start = true;
			// Offsets the body by a twentieth of the viewport size; for example, a 960x544
			// viewport moves it by 48 and 27.2.
			Body.Position = new Sce.PlayStation.Core.Vector2(Body.Position.X-Director.Instance.GL.Context.GetViewport().Width/20.0f,Body.Position.Y-Director.Instance.GL.Context.GetViewport().Height/20.0f);
			SoundSystem.PlaySound("new_malpa_escape -");
		}

		public Enemy(PhysicsBody body, GameNode game) : base(body, game){
			
			reportContacts = 15;
			_bodyID = game._physicNode._bodyIndex;
			MALPA_BODY_ID = (int)_bodyID;
			Body.Mass = 1;
			
			
			_sprite = SpriteLoader.Create("monkey01");
			_sprite.CenterSprite();
			head_ = SpriteLoader.Create("monkey02");
			head_.CenterSprite(new Sce.PlayStation.Core.Vector2(0.55f,0.45f));
			bag_ = SpriteLoader.Create("monkey03");
			bag_.FlipU = true;
			bag_.CenterSprite(new Sce.PlayStation.Core.Vector2(0.40f,0.30f));
			bag_.Rotation = new Sce.PlayStation.Core.Vector2((float)System.Math.Cos(Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Deg2Rad(90)),(float)System.Math.Sin(Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Deg2Rad(90)));
			AddChild(_sprite);
			_sprite.AddChild(bag_);
			_sprite.AddChild(head_);
			
			
			base.ScheduleUpdate();
		}
		public override void touchedByHero(){

		}
		public override void Update (float dt)
		{
			if(start){
				base.Update (dt);
				if(Body == null) {
					return;
				}
				float angleVel = Body.AngularVelocity;
				// Spin is capped at ±6 using the value read before either check.
				if(angleVel > 6.0f){
				     Body.AngularVelocity = 6.0f;
				}
				if(angleVel < -6.0f){
				     Body.AngularVelocity = -6.0f;				
				}
				
				lastTimeForceApplied_ += dt;
				Sce.PlayStation.Core.Vector2 vel;
				// With an interval of 0.003, any frame longer than 3 ms passes the check, which
				// resets the timer and sets a torque of 300.
				if (lastTimeForceApplied_ > kPhysicsHeroForceInterval)
				{
					lastTimeForceApplied_ = 0;
					vel = new Sce.PlayStation.Core.Vector2(1.0f,0.0f);
				   	Body.Torque = vel.X*300;   
				}
				// Converts physics coordinates to screen coordinates by scaling them and
				// offsetting to the viewport centre.
				Position = new Sce.PlayStation.Core.Vector2 ((((Body.Position).X*(OPENGLSCALE_TRANSLATE))+Director.Instance.GL.Context.GetViewport().Width/2), (((Body.Position).Y*(OPENGLSCALE_TRANSLATE))+Director.Instance.GL.Context.GetViewport().Height/2));
				_sprite.Rotation = (new Sce.PlayStation.Core.Vector2((float)System.Math.Cos(Body.Rotation),(float)System.Math.Sin(Body.Rotation)));
				float angularVelocityCopy = Body.AngularVelocity;
				{
			    	// The lean is 0.05 times the spin, capped at ±π/4; a spin of 6 gives 0.3 rad.
			    	float targetRotation = 0.05f*angularVelocityCopy;
			  		if(targetRotation > System.Math.PI/4){
						targetRotation = (float)(System.Math.PI/4);
					}else if(targetRotation < -System.Math.PI/4){
						targetRotation = -(float)(System.Math.PI/4);
					}
			 		float amount = (1.0f/20.0f);
			  		// Eases toward the target by 1/20 each frame; starting from 0 with a target of
			  		// 0.3, it moves to 0.015.
			  		rotationOld = targetRotation * amount + rotationOld*(1.0f-amount);
				}
			
				// Undoes the body's rotation except for the smoothed lean, so the head and bag
				// stay near upright.
				head_.Rotation = new Sce.PlayStation.Core.Vector2((float)System.Math.Cos(-((Body.rotation)-rotationOld)),(float)System.Math.Sin(-((Body.rotation)-rotationOld)));
				bag_.Rotation = head_.Rotation;
			}
		}
		public void scaleEnemy(Sce.PlayStation.Core.Vector2 pos){
			Sce.PlayStation.Core.Vector2 enemyPos = Body.Position;
			// Chosen so the body would cover the distance to pos in 0.5 seconds.
			Sce.PlayStation.Core.Vector2 velocity = new Sce.PlayStation.Core.Vector2((pos.X-enemyPos.X)/0.5f,(pos.Y-enemyPos.Y)/0.5f);
			this.reportContacts = 0;
			Body.Velocity = velocity;
	    	ScaleTo scale = new ScaleTo(5.0f, 0.01f);
	    	CallFunc call = new CallFunc(this.removeEnemy);
	    	Sequence sequence = new Sequence(scale, call);
			ActionManager.Instance.AddAction(sequence, _sprite);
			Body.Sleep = true;
			MALPA_BODY_ID = 999;
			
		}
		private void removeEnemy(){
			Visible = false;
			Body.Sleep = true;
		}
		
	}
}
