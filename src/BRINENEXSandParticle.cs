using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace RollInTheHole_Vita
{
	/// <summary>
	/// Sand burst that loads piasek-hd for both the batch and the prototype sprite, and centres
	/// each particle.
	/// </summary>
	public class BRINENEXSandParticle : BRINENEXParticleSystem
	{
		public BRINENEXSandParticle (int howManyEffects)
			:
		base(howManyEffects) {Schedule(new Sce.PlayStation.HighLevel.GameEngine2D.DSchedulerFunc(this.MyUpdate), 0);}

		protected override void InitializeConstants()
		{
			textureFilename = "Particles/piasek-hd";

			// programmer can adjust these...
			minInitialSpeed = 0f;
			maxInitialSpeed = 5f;
			minAcceleration = 0.0f;
			maxAcceleration = 0.0f;
			minLifetime = 0.50f;
			maxLifetime = 1.50f;
			minScale = 1.00f;
			maxScale = 3.00f;
			minNumParticles = 8;
			// Each burst spawns between 8 and 10 particles.
			maxNumParticles = (int)10f;
			// Both bounds are 0, so the grains never spin. The angle shrink below still scales the
			// random starting angle toward 25%.
			minRotationSpeed = (float)Math.PI - (float)Math.PI;
			maxRotationSpeed = (float)Math.PI - (float)Math.PI;
            blendState = Sce.PlayStation.HighLevel.GameEngine2D.Base.BlendMode.Normal;
		}

        protected override void LoadContent()
        {
            particleBatch = new SpriteList(new Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo("/Application/data/Particles/piasek-hd.png"));
            base.AddChild(particleBatch);

            texture = Support.SpriteFromFile("/Application/data/Particles/piasek-hd.png");
			// Origin is half the sprite size; for example, 32×32 gives (16, 16).
			origin.X = texture.Quad.S.X / 2;
			origin.Y = texture.Quad.S.Y / 2;
        }

        protected override void InitializeParticle(BRINENEXParticle p, Vector2 @where)
        {
            //direction
            Vector2 direction = new Vector2(Common.RandomBetween(-6f, 6f), Common.RandomBetween(-1f, 1f));
            // Speed may be negative, which flips direction, so grains spread both ways. Life is
            // fixed at 1 s, and scale 3.5–7 replaces the 1–3 range set above.
            float speed = Common.RandomBetween(-6f, 6f);
            float accel = Common.RandomBetween(minAcceleration, 0.0f);

            float life = Common.RandomBetween(1f, 1f);
            float scale = Common.RandomBetween(3.5f, 7f);

            float rotationSpeed = Common.RandomBetween(minRotationSpeed, maxRotationSpeed);

            p.Initialize(where, speed * direction, accel * direction, life, scale, rotationSpeed, ref texture);

            particleBatch.AddChild(p);
            // Called after the particle is added, so it scales and rotates around its own centre.
            p.CenterSprite();

            p.BlendMode = blendState;
        }

		public void MyUpdate (float dt)
        {
            base.Update(dt);

			float normLife, scale, rotation;
			foreach (BRINENEXParticle p in particles)
			{
				if (p.Active)
				{
					// normalized lifetime: 0 is beginning, 1 is ending.
					normLife = p.TimeSinceStart / p.Lifetime;

					// We want particles to fade-in and fade-out, so we'll make particles
					// transparent when they are very young and when they are very old.
					// In the middle of their lifetime, they will be opaque.
					// Using the quadratic x * (1-x) ...
					// F(0) = 0, F(1/2) = 1, F(1) = 0, hence this reaches 1 in the middle,
					// but falls to zero at the beginning and end.
					float alpha = 4 * normLife * (1 - normLife);

                    // For example, Scale 7 ends at 7 × 0.25 = 1.75, drawn ×10 = 17.5.
                    scale = p.Scale * (1 + (-0.75f) * normLife);
                    rotation = p.Rotation * (1 + (-0.75f) * normLife);

					((Node)p).Scale = new Vector2(scale * 10);
                    p.Angle = rotation;
                    particleBatch.Color.A = 1.0f * alpha;
				}
			}
		}
	}
}
