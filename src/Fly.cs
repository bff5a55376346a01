/*
 * A physics-driven butterfly that chases the hero. Once per second Update aims the body's velocity
 * at the hero's body position plus a small random offset, clamps each component to ±5, and flips
 * the wing frames to face the direction of travel. Every frame it reapplies that velocity and
 * converts the physics position to screen coordinates. The constructor builds a repeating
 * four-frame wing animation, and OnEnter enables updates and shifts the body's starting position.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using System.IO;
using Sce.PlayStation.Core.Environment;
using System.Xml.Linq;
using Sce.PlayStation.HighLevel.Physics2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;


namespace RollInTheHole_Vita
{
	public class Fly : BodyNode
	{
		
		private bool start;
	    private SpriteUV[] _sprites;
		private List<SpriteUV> frames;
		private float timePast;
		private Vector2 Velocity= new Vector2(0.0f,0.0f);
		public override void OnEnter ()
		{
			base.OnEnter();
		    start = true;
			// Starting at 1 makes the first Update choose a velocity immediately instead of
			// waiting a second.
			timePast = 1f;
			Body.Position = new Vector2(Body.Position.X - (Director.Instance.GL.Context.GetViewport().Width/20f) + Body.Width.X, Body.Position.Y - (Director.Instance.GL.Context.GetViewport().Height/21f) + 0.0f);
		}
		
		public Fly (PhysicsBody body, GameNode gameNode) :
			base(body,gameNode)
		{
			Body.Mass = 2.2f;
			Body.CollisionFilter = 2;
			// This sprite stays hidden. It only serves as the node the action manager runs the
			// animation on, since Animation toggles the frame sprites itself.
			_sprite = SpriteLoader.Create("motylek_01");
			_sprite.Visible = false;
			_bodyID=gameNode._physicNode._bodyIndex;
			
			
			Vector2 size;
			size.X = Body.Width.X * OPENGLSCALE_TRANSLATE * 2.0f;
			size.Y = Body.Width.Y * OPENGLSCALE_TRANSLATE;
			
			Position = new Vector2( size.X /2, size.Y /2);
			
			AddChild ( _sprite);
			_sprite.CenterSprite();
			
			_sprites = new SpriteUV[4];
			
			_sprites[0] = SpriteLoader.Create("motylek_01");
			_sprites[0].Visible = false;
			_sprites[0].CenterSprite();
			_sprites[1]= SpriteLoader.Create("motylek_02");
			_sprites[1].Visible = false;
			_sprites[1].CenterSprite();
			_sprites[2]= SpriteLoader.Create("motylek_03");
			_sprites[2].Visible = false;
			_sprites[2].CenterSprite();
			// Frames run 01, 02, 03, 02, so the repeating cycle flows back to the first wing pose.
			_sprites[3]= SpriteLoader.Create("motylek_02");
			_sprites[3].Visible = false;
			_sprites[3].CenterSprite();
			
			
			AddChild(_sprites[0]);
			AddChild(_sprites[1]);
			AddChild(_sprites[2]);
			AddChild(_sprites[3]);

		    
		    frames = new List<SpriteUV>();
		    frames.Add(_sprites[0]);
		    frames.Add(_sprites[1]);
		    frames.Add(_sprites[2]);
		    frames.Add(_sprites[3]);
		    
		    // Three seconds over four frames gives 0.75 seconds per frame.
		    Animation anim = new Animation(3.0f, frames);
		
			RepeatForever act = new RepeatForever(anim);
			ActionManager.Instance.AddAction( act, _sprite);
			this.ScheduleUpdate (0);
			this.RegisterDisposeOnExitRecursive();
		}
		
		~Fly() {
			for(int i = 0; i < frames.Count; i++) {
				_sprites[i]= null;
				frames.RemoveAt(i);
			}
			frames = null;
			_sprites = null;
		}
		
		public override void Update (float dt)
		{
			if (start) {
				base.Update (dt);
				timePast += dt;
				if (timePast >= 1.0f) {
					timePast = 0;
					PhysicsBody hero = _gameNode.hero.Body;
					Vector2 aims = hero.Position;
					Vector2 posFly = Body.Position;
					Random random = new Random();
				    double randomNumber = random.NextDouble();
				    // Random.Next(-2, 2) excludes its upper bound, so each axis gets an offset of
				    // -2.2, -1.1, 0 or 1.1.
				    aims.X += 1.1f*random.Next(-2,2);
				    aims.Y += 1.1f*random.Next(-2,2);
				    
					Vector2 newVel = new Vector2(aims.X - posFly.X, aims.Y - posFly.Y);
					// Clamping each component to [-5, 5] caps the speed when the hero is far away.
					newVel = newVel.Clamp (-5.0f, 5.0f);
					if(newVel.X < 0.0f) {
						foreach(SpriteUV frame in frames) {
						frame.FlipU = false;
				    }
					}
				    else {
				    	 foreach(SpriteUV frame in frames) {
						 frame.FlipU = true;
				        }
				    }
					Velocity = newVel;
			   }
			   Body.Velocity = Velocity;
			   // Body coordinates are scaled to pixels and offset by half the viewport, which puts
			   // the physics origin at the screen centre. X also shifts back by the scaled body
			   // width.
			   Position = new Vector2((Body.Position.X * OPENGLSCALE_TRANSLATE) + (Director.Instance.GL.Context.GetViewport().Width/2) - Body.Width.X* OPENGLSCALE_TRANSLATE, (Body.Position.Y * OPENGLSCALE_TRANSLATE) + (Director.Instance.GL.Context.GetViewport().Height/2));
			}
		}
		

		public override void setParameters (Dictionary<string, string> parameters)
		{
			base.setParameters (parameters);
		}
	}
}
