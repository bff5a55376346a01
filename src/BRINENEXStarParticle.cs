/*
 * Star burst particle system: MyUpdate is scheduled from the constructor. The batch and texture
 * are loaded from the same image, and new particles get an upward spread with a random spin. Each
 * frame, active particles shrink, slow their angle and fade in and out.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace RollInTheHole_Vita
{
	public class BRINENEXStarParticle : BRINENEXParticleSystem
	{
		public BRINENEXStarParticle (int howManyEffects) : base(howManyEffects)
		{
			this.Schedule(new DSchedulerFunc(this.MyUpdate));
		}			
		
		protected override void InitializeConstants()
		{
			textureFilename			= "Particles/particleStarHard";
			minInitialSpeed			= 40.0f;
			maxInitialSpeed 		= 60.0f;
			minAcceleration			= 0.00f;
			maxAcceleration			= 0.00f;
			minLifetime				= 0.5f;
			maxLifetime				= 1.0f;
			minScale				= 1.0f;
			maxScale				= 1.5f;
			minNumParticles			= 5;
			maxNumParticles			= 7;
			minRotationSpeed		= (float)-System.Math.PI/2;
			maxRotationSpeed		= (float)+System.Math.PI/2;
			blendState				= BlendMode.Normal;
		}
		
		protected override void LoadContent()
		{
			particleBatch = new SpriteList(new TextureInfo("/Application/data/Particles/particleStarHard.png"));
			AddChild(particleBatch);
			
			texture					= Support.SpriteFromFile("/Application/data/Particles/particleStarHard.png");
			origin.X				= texture.Quad.S.X/2;
			origin.Y				= texture.Quad.S.Y/2;
		}

		
		protected override void InitializeParticle(BRINENEXParticle p, Vector2 where)
		{
			
			//direction
			Vector2 m_direction		= new Vector2(Common.RandomBetween(-10,+10), Common.RandomBetween(-1,-4));
			// The speed of 3 to 6 is hard-coded and the fields are ignored. Direction y runs -1 to
			// -4, so every particle starts with a non-positive vertical velocity.
			float initialSpeed  	= Common.RandomBetween(3, 6);
			
			// Both bounds are 1.5, so each star lives 1.5 seconds.
			float lifetime			= Common.RandomBetween(1.5f, 1.5f);
			
			float scale				= Common.RandomBetween(1.5f, 2);
			
			float rotationSpeed		= Common.RandomBetween(minRotationSpeed, maxRotationSpeed);
			
			// Both bounds are 0 with these constants, giving zero acceleration.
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
					// Angle is the particle's Rotation scaled from 1 down to 0.25 across its life,
					// e.g. 0.5 at the halfway point.
					i.Angle				= rotation;
					// The fade peaks at 1 halfway through and is 0 at start and end, applied to
					// the whole batch.
					particleBatch.Color.A = 1.0f * fadeInOut;
				}
			}
		}
	}
}
