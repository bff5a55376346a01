/*
 * Moves a platform back and forth along one axis, reading its setup from a string dictionary and
 * then stepping it every frame. setParameters picks the axis, distance and duration. It makes the
 * body static for horizontal travel, or kinematic with a fixed mass for vertical travel. Update
 * then moves a horizontal platform by writing its position directly and a vertical one by setting
 * its velocity. A shared timer and a direction sign flip every two durations, and a one-way
 * platform locks itself after its first full leg. Updates also wait until OnEnter has set start.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.Physics2D;

namespace RollInTheHole_Vita
{
	public class Movingplatform : PlatfromNode
	{
		const float timeScale = 2.0f;
		public enum direction {
			kPlatformDirectionHorizontal,
			kPlatformDirectionVertical
		};

		//paremters to Setup
		private direction direction_;
		private float duration_;
		private float translationInPixels_;
		private Vector2 origPosition_;
		private Vector2 finalPosition_;
		private Vector2 velocity_;
		private bool goingForward_;
		private bool oneWay_;
		public bool locked_ {get;set;}
		private bool running;
		private float timePast;
		private bool start;
		
		public override void OnEnter() {
			base.OnEnter();
			start = true;
		}
		
		/// <summary>
		/// Divides pixel amounts into body units, so 250 pixels become 2.5.
		/// </summary>
		private float kPhysicsPTMRatio = 100.0f;
		/// <summary>
		/// Travel sign, +1 or -1, flipped on each reversal in Update.
		/// </summary>
		int dir = 1;

		public Movingplatform(PhysicsBody body, GameNode game) : base(body,game) 
		{
			this.Body.SetBodyKinematic();
			// Starts far past any leg length, so the first Update reverses at once and sets the
			// direction.
			this.timePast = 1000000.0f;
			ScheduleUpdate();
		}

		public void setParameters(Dictionary<string,string>parameters) 
		{
			base.setParameters(parameters);
			
			string direction;
			parameters.TryGetValue("direction",out direction);
			// Any value other than horizontal, including a missing key, gives vertical travel.
			if (direction=="horizontal")
				direction_ = Movingplatform.direction.kPlatformDirectionHorizontal;
			else
				direction_ = Movingplatform.direction.kPlatformDirectionVertical;
				
			duration_ = (direction_==Movingplatform.direction.kPlatformDirectionHorizontal)?4:1.5f;
			translationInPixels_ = (direction_==Movingplatform.direction.kPlatformDirectionHorizontal)? 250 : 150;
			
			String elem;			
			// TryParse writes 0 when the text does not parse, which replaces the default set
			// above.
			if (parameters.TryGetValue("duration", out elem)) {
				float.TryParse(elem, NumberStyles.AllowExponent | NumberStyles.Float, CultureInfo.InvariantCulture, out duration_);
			}
			if (parameters.TryGetValue("translation", out elem)) {
				float.TryParse(elem, NumberStyles.AllowExponent | NumberStyles.Float, CultureInfo.InvariantCulture, out translationInPixels_);
			}		
			
			if (parameters.TryGetValue("locked", out elem)) {
				locked_ = Convert.ToBoolean(elem);
			}
			if (parameters.TryGetValue("one_way", out elem)) {
				oneWay_ = Convert.ToBoolean(elem);
			}

			
			goingForward_ = true;
			
			// Body units per second: the vertical default 150 / 1.5 / 100 gives 1.
			float speed = (((translationInPixels_ / (duration_)) / kPhysicsPTMRatio));

			if(direction_==Movingplatform.direction.kPlatformDirectionHorizontal)
			{
				this.Body.SetBodyStatic();
				this.velocity_ = new Vector2(speed, 0);
				this.finalPosition_ = this.origPosition_ +  new Vector2(translationInPixels_ / kPhysicsPTMRatio, 0);
			}
			else
			{
				
				this.Body.SetBodyKinematic();
				this.Body.Mass= 20;
				this.velocity_ = new Vector2(0, speed);
				this.finalPosition_ = this.origPosition_ +  new Vector2(0, translationInPixels_/kPhysicsPTMRatio);
			}
			// A huge timer and a flipped goingForward_ make the first Update reset the timer, set
			// goingForward_ back to true and set dir to 1, so travel starts forward.
			this.timePast=duration_*10000000;
			goingForward_ = !goingForward_;
			
			
		}

		public override void Update (float dt)
		{
			if (!start||Director.Instance.CurrentScene.IsTransitionScene())
				return;
			base.Update(dt);
			
			// Screen position follows the body even while paused or locked. It maps body units
			// with the viewport centre as origin.
			Position = new Vector2(Body.Position.X*OPENGLSCALE_TRANSLATE+Director.Instance.GL.Context.GetViewport().Width/2,Body.Position.Y*OPENGLSCALE_TRANSLATE+Director.Instance.GL.Context.GetViewport().Height/2);
			
			if (this._gameNode._state == GameNode.GameState.PAUSED)
				return;
			
			if (locked_) {
				running = false;
				this.Body.Sleep=true;
			 	this.Body.Velocity = new Vector2(0,0);
			 	return;
			}
			
			this.timePast+=dt;
			
			
			//Reverse when arrived:
			if (timePast>=duration_*2) {
				timePast=0;
				if (goingForward_==true) {
					goingForward_=false;
					dir=-1;
				}
				else {
					goingForward_ = true;
					dir=1;
				}
				
				//Set fixed: arrived final position
				if (oneWay_ && running) 
				{
					// Reached only on the second reversal, after one full forward leg, because
					// running stays false until the first reversal sets it.
					this.Body.Velocity = new Vector2(0,0);
					locked_ = true;
					running = false;
					this.timePast = duration_*10000000;
				}else {
					running = true;
				}
			}
		
			// Horizontal step per Update call, not scaled by dt: the default 250 / 4 / 1200 moves
			// about 0.052 body units each frame.
			float velocity_x_=((translationInPixels_ / (duration_))/ 1200);
			
			if(direction_==Movingplatform.direction.kPlatformDirectionVertical)
			{
				this.Body.Sleep=false;
				// Vertical speed is ten times velocity_.Y, so the default gives 10 units per
				// second, with dir giving the sign.
				this.Body.Velocity = new Vector2(0, this.velocity_.Y*dir*10.0f);	
			}	
			else if(direction_==Movingplatform.direction.kPlatformDirectionHorizontal)
			{
				this.Body.position = new Vector2(this.Body.Position.X + velocity_x_*dir, this.Body.Position.Y);
			}
		}
		
		
	}
}
