/*
 * Sets up a round physics body with two stacked sprites and keeps those sprites drawn where the
 * body is. The constructor resizes the body and its shape to 1.9 units, gives it a light mass with
 * no bounce, and adds the ball and light sprites at the same offset. OnEnter then sets the
 * collision filters and shifts the body, and only after that does Update run, waking the body and
 * copying its position to screen space each frame.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.Physics2D;

namespace RollInTheHole_Vita
{
	public class Snowball : BodyNode
	{
		private SpriteUV lights_;
		
		
		private bool start;
		
		public override void OnEnter() {
			base.OnEnter();
			
			start = true;
			Body.CollisionFilter = 0;
			Body.GroupFilter = 4+2+1;
			// Shifts the body left by viewport width / 20 and down by viewport height / 20, then
			// raises it by 1 unit.
			Body.Position = new Vector2(Body.Position.X-Director.Instance.GL.Context.GetViewport().Width/20f,Body.Position.Y-Director.Instance.GL.Context.GetViewport().Height/20f+1.0f);

		}
		
		public Snowball(PhysicsBody body, GameNode gameNode) : base (body, gameNode)
		{
			this._sprite = SpriteLoader.Create("kula-01");
			this._sprite.CenterSprite();
			
			body.Width=new Vector2(1.9f, 1.9f);
			gameNode._physicNode.changeShapeSize(new Vector2(1.9f, 1.9f),body.shapeIndex);
		  // Sprites sit Width.X * 5 = 9.5 to the right of the node origin.
		  this._sprite.Position = new Vector2(this.Body.Width.X*5, 0);
		  
		  this._bodyID=gameNode._physicNode._bodyIndex;
		 
		  this.Body.Mass=0.2f;
		  
		  Vector2 size;
		  size.X=this.Body.Width.X*OPENGLSCALE_TRANSLATE*2;
			size.Y=this.Body.Width.Y*OPENGLSCALE_TRANSLATE;
		  
		  this.Position=new Vector2(size.X/2,size.Y/2);
		  
		  this.AddChild(this._sprite);
		  
		  this.Body.RestitutionCoeff=0.0f;
		  this.Body.PenetrationRepulse=0.0f;
		  
		  this.lights_ = SpriteLoader.Create("kula-02");
		  this.lights_.Position = this._sprite.Position;
		  this.lights_.CenterSprite();
		  this.AddChild(this.lights_);
		  
		  ScheduleUpdate(0);
		}
		
		public override void Update (float dt)
		{
			if (!start)
				return;
			base.Update(dt);
			Body.Sleep=false;
			// Subtracting half the scaled width places the node 0.95 * OPENGLSCALE_TRANSLATE left
			// of the mapped body centre when the width is 1.9.
			this.Position = new Vector2(this.Body.Position.X*OPENGLSCALE_TRANSLATE+Director.Instance.GL.Context.GetViewport().Width/2-(this.Body.Width.X*OPENGLSCALE_TRANSLATE)/2,this.Body.Position.Y*OPENGLSCALE_TRANSLATE+Director.Instance.GL.Context.GetViewport().Height/2);
		}
	}
}
