/*
 * Spawns bursts of star particles and animates them each frame. The constructor schedules
 * MyUpdate. LoadContent builds the sprite batch and the shared texture from one image.
 * InitializeParticle gives each particle random motion and parents it to the batch. MyUpdate then
 * shrinks, turns and fades the live ones.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace RollInTheHole_Vita
{
	/// <summary>
	/// Same behaviour as BRINENEXStarParticle with a different texture and a larger start scale of 2.5
	/// to 3.
	/// </summary>
	public class BRINENEXParticleStarHard : BRINENEXParticleSystem
	{
		public BRINENEXParticleStarHard (int howManyEffects) : base(howManyEffects)
		{
			this.Schedule(new DSchedulerFunc(this.MyUpdate));
		}			
		
		protected override void InitializeConstants()
		{
			textureFilename			= "Particles/partiklstar-hd";
			minInitialSpeed			= 40.0f;
			maxInitialSpeed 		= 80.0f;
			minAcceleration			= 0.00f;
			maxAcceleration			= 0.00f;
			minLifetime				= 0.5f;
			maxLifetime				= 1.0f;
			minScale				= 0.5f;
			maxScale				= 0.7f;
			minNumParticles			= 5;
			maxNumParticles			= 7;
			minRotationSpeed		= (float)-System.Math.PI/2;
			maxRotationSpeed		= (float)+System.Math.PI/2;
			blendState				= BlendMode.Normal;
		}
		
		protected override void LoadContent()
		{
			particleBatch = new SpriteList(new TextureInfo("/Application/data/Particles/partiklstar-hd.png"));
			AddChild(particleBatch);
			
			texture					= Support.SpriteFromFile("/Application/data/Particles/partiklstar-hd.png");
			origin.X				= texture.Quad.S.X/2;
			origin.Y				= texture.Quad.S.Y/2;
		}

		
		protected override void InitializeParticle(BRINENEXParticle p, Vector2 where)
		{
			
			//direction
			Vector2 m_direction		= new Vector2(Common.RandomBetween(-10,+10), Common.RandomBetween(-1,-4));
			// Speed comes from a hard-coded 3 to 6 rather than the speed fields, and it multiplies
			// the direction, so velocity x spans -60 to +60 and y -3 to -24.
			float initialSpeed  	= Common.RandomBetween(3, 6);
			
			float lifetime			= Common.RandomBetween(1.5f, 1.5f);
			
			float scale				= Common.RandomBetween(2.5f, 3);
			
			float rotationSpeed		= Common.RandomBetween(minRotationSpeed, maxRotationSpeed);
			
			// With minAcceleration 0 both bounds are 0, so the acceleration vector passed on is
			// zero.
			float acceleration		= Common.RandomBetween(minAcceleration, 0.0f);
			
			p.Initialize(where, initialSpeed*m_direction, acceleration*m_direction, lifetime, scale, rotationSpeed, ref texture);
			particleBatch.AddChild(p);
            p.BlendMode = blendState;
		}
		
		public void MyUpdate(float dt)
		{
			Update(dt);
			foreach(BRINENEXParticle i in particles)
			{
				if(i.Active==true)
				{
					//time fraction between 0 and 1
					float timeFraction	= i.TimeSinceStart / i.Lifetime;
					
					//(4ab(1-b)) fade in/fade out low/high/low
					float fadeInOut		= 4*timeFraction * (1-timeFraction);
					
					//scale
					float scale			= i.Scale * (1 + (-0.75f)*timeFraction);
					
					//rotation
					float rotation		= i.Rotation * (1 + (-0.75f)*timeFraction);
					
					((Node)i).Scale		= new Vector2(scale*10, scale*10);
					// Example: 0.75 s into a 1.5 s life gives fraction 0.5, fade 4*0.5*0.5 = 1 at
					// its peak, and scale 0.625 of the start value, drawn at ten times that.
					i.Angle				= rotation;
					// Alpha goes on the whole batch's Color, so the last active particle in the
					// list sets opacity for every particle.
					particleBatch.Color.A = 1.0f * fadeInOut;
				}
			}
		}
	}
}
