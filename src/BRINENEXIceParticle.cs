using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace RollInTheHole_Vita
{
	/// <summary>
	/// Ice burst. MyUpdate is scheduled in the constructor to run the base update and then restyle
	/// the live particles.
	/// </summary>
	public class BRINENEXIceParticle : BRINENEXParticleSystem
	{
		public BRINENEXIceParticle (int howManyEffects)
            :
		base(howManyEffects) {
            Schedule(new Sce.PlayStation.HighLevel.GameEngine2D.DSchedulerFunc(this.MyUpdate), 0);
        }

		protected override void InitializeConstants()
		{
			textureFilename = "Particles/listek";

			// programmer can adjust these...
			minInitialSpeed = 4.0f;
			maxInitialSpeed = 5.0f;
			minAcceleration = 0.0f;
			maxAcceleration = 0.0f;
			minLifetime = 1.50f;
			maxLifetime = 2.25f;
			minScale = 1.00f;
			maxScale = 1.50f;
			minNumParticles = 5;
			maxNumParticles = 6;
			minRotationSpeed = -(float)Math.PI/2f;
			maxRotationSpeed = (float)Math.PI/2f;
            blendState = Sce.PlayStation.HighLevel.GameEngine2D.Base.BlendMode.Normal;
		}

        protected override void InitializeParticle(BRINENEXParticle p, Vector2 where)
        {
            // Speed is fixed at maxInitialSpeed (5), so X velocity reaches ±50. Life is fixed at
            // 1.75 s instead of the min/max lifetime, and accel is 0.
            Vector2 direction = new Vector2(Common.RandomBetween(-10f, 10f), Common.RandomBetween(-1f, 4f));
            float speed = Common.RandomBetween(maxInitialSpeed, maxInitialSpeed);
            float accel = Common.RandomBetween(minAcceleration, 0.0f);

            float life = Common.RandomBetween(1.75f, 1.75f);
            float scale = Common.RandomBetween(1.5f, 2f);
            float rotationSpeed = Common.RandomBetween(minRotationSpeed, maxRotationSpeed);

            p.Initialize(where, speed * direction, accel * direction, life, scale, rotationSpeed, ref texture);

            particleBatch.AddChild(p);

            p.BlendMode = blendState;
        }

		public void MyUpdate (float dt)
        {
            // The base update runs first, and only then are the particles restyled.
            base.Update(dt);

			float normLife, alpha, scale, rotation;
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
					alpha = 4 * normLife * (1 - normLife);

                    // Size shrinks linearly to 25% at end of life. For example, Scale 2 at
                    // normLife 0.5 gives 2 × 0.625 = 1.25, drawn ×10 = 12.5.
                    scale = p.Scale * (1 + (-0.75f) * normLife);
                    rotation = p.Rotation * (1 + (-0.75f) * normLife);

					((Node)p).Scale = new Vector2(scale * 10);
                    p.Angle = rotation;
                    // Alpha is written to the whole batch, so the last active particle in the loop
                    // sets the transparency for all of them.
                    particleBatch.Color.A = 1.0f * alpha;
				}
			}
		}
    }
}
