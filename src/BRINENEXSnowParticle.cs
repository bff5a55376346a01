/*
 * Snow-flake particle system on the same pattern as the star systems. Its particles drift slowly
 * in any direction, are recentred on their sprite, and shrink and fade over a fixed life.
 * LoadContent must set particleBatch and texture before InitializeParticle uses them.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace RollInTheHole_Vita
{
	public class BRINENEXSnowParticle : BRINENEXParticleSystem
	{
		public BRINENEXSnowParticle (int howManyEffects) : base(howManyEffects)
		{
			this.Schedule(new DSchedulerFunc(this.MyUpdate));
		}			
		
		protected override void InitializeConstants()
		{
			textureFilename			= "Particles/snieg-hd";
			minInitialSpeed			= 5.0f;
			maxInitialSpeed 		= 5.0f;
			minAcceleration			= 0.00f;
			maxAcceleration			= 0.00f;
			minLifetime				= 1.5f;
			maxLifetime				= 2.5f;
			minScale				= 2.0f;
			maxScale				= 3.0f;
			minNumParticles			= 8;
			maxNumParticles			= 10;
			minRotationSpeed		= 0.0f;
			maxRotationSpeed		= 0.0f;
			blendState				= BlendMode.Normal;
		}
		
		protected override void LoadContent()
		{
			particleBatch = new SpriteList(new TextureInfo("/Application/data/Particles/snieg-hd.png"));
			AddChild(particleBatch);
			
			texture					= Support.SpriteFromFile("/Application/data/Particles/snieg-hd.png");
			origin.X				= texture.Quad.S.X/2;
			origin.Y				= texture.Quad.S.Y/2;
		}

		
		protected override void InitializeParticle(BRINENEXParticle p, Vector2 where)
		{
			
			//direction
			Vector2 m_direction		= new Vector2(Common.RandomBetween(-6,+6), Common.RandomBetween(-1,+1));
			float initialSpeed  	= Common.RandomBetween(minInitialSpeed, maxInitialSpeed);
			
			float acceleration		= Common.RandomBetween(minAcceleration, 0.0f);
			
			// Both bounds are 2, so every flake lives 2 seconds, and scale is drawn from 3 to 5
			// rather than from the scale fields.
			float lifetime			= Common.RandomBetween(2, 2);
			
			float scale				= Common.RandomBetween(3, 5);
			
			float rotationSpeed		= Common.RandomBetween(minRotationSpeed, maxRotationSpeed);
			
			p.Initialize(where, initialSpeed*m_direction, acceleration*m_direction, lifetime, scale, rotationSpeed, ref texture);
			particleBatch.AddChild(p);
            // CenterSprite runs after Initialize and AddChild, so the flake pivots about its
            // middle.
            p.CenterSprite();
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
					// Rotation speed bounds are both 0 here. With a 2 s life at 1 s elapsed, fade
					// is 1 and scale 0.625 of its start value.
					i.Angle				= rotation;
					// This alpha belongs to the shared batch, not the flake, so each active flake
					// overwrites the previous value.
					particleBatch.Color.A = 1.0f * fadeInOut;
				}
			}
		}
	}
}
