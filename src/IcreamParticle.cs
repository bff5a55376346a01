/*
 * Creates a one-shot particle burst. The constructor configures the inherited ParticleSystem's
 * texture, velocity spread, growth, fade and gravity. It schedules a per-frame refresh of the
 * emitter and render transforms from this node's and the current scene's world transforms, and
 * arms stopIt to end the burst after the lifespan.
 */
using System;
using Math = System.Math;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.Physics2D;

namespace RollInTheHole_Vita
{
	public class IcreamParticle : Particles
	{
		private static Matrix3 worldTransform = Matrix3.Identity;
		
		public IcreamParticle (int maxParticles) : base(maxParticles)
		{
			{
				ParticleSystem ice = ParticleSystem;
				
				
				ice.TextureInfo = new TextureInfo (new Texture2D ("/Application/data/Particles/star_plask.png", false));
				// Runs every frame, so the emitter follows the node and rendering follows the
				// current scene.
				Schedule (delegate (float dt) {
					ice.Emit.Transform = GetWorldTransform ();
					ice.Emit.TransformForVelocityEstimate = GetWorldTransform();
					ice.RenderTransform = Director.Instance.CurrentScene.GetWorldTransform (); 
				}, -1);

				ice.Emit.Velocity = new Vector2 ( 5, 5);
				ice.Emit.VelocityVar = new Vector2 (-20, 20);
				ice.Emit.LifeSpan = 2.5f;
				ice.Emit.WaitTime = 0f;
				ice.Emit.PositionVar = new Vector2 (-5.5f, 5.5f);

				ice.Emit.ScaleStart = 1.0f;
				ice.Emit.ScaleStartRelVar = 1.0f;
				ice.Emit.ScaleEnd = 5.0f;
				ice.Emit.ScaleEndRelVar = 5f;
				ice.Simulation.Fade = 0.3f;
				
				ice.Emit.Angle = (float)Math.PI/2.0f;
				ice.Emit.AngleVar = (float)Math.PI/2.0f;
				ice.Simulation.GravityDirection = new Vector2 (0.0f, -9.8f);
				
				// The timer fires once after 2.5 seconds (the lifespan), unschedules
				// everything, including the transform refresh, and hides the burst.
				ScheduleInterval(stopIt, ice.Emit.LifeSpan, 0);
				
			}
			
			// Registers disposal of this node and its children on exit, which covers the texture
			// loaded above.
			RegisterDisposeOnExitRecursive ();
			
		}
		
		/// <summary>
		/// Only stops scheduling and hides the node; it stays attached to its parent.
		/// </summary>
		public void stopIt (float dt)
		{
			UnscheduleAll();
			UnscheduleUpdate();
			Visible = false;
			
		}
		
		public override void Draw ()
		{
			base.Draw ();
		}
		
		/// <summary>
		/// Only forwards to the base update.
		/// </summary>
		public override void Update (float dt)
		{
			
			base.Update (dt);
		}
		
		
	}
}
