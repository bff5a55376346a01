using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace RollInTheHole_Vita
{
	/// <summary>
	/// Grass burst that loads its own texture through LoadContent. Per-frame styling matches the
	/// ice effect.
	/// </summary>
	public class BRINENEXGrassParticle : BRINENEXParticleSystem
	{
		public BRINENEXGrassParticle (int howManyEffects)
			:
		base(howManyEffects) {Schedule(new Sce.PlayStation.HighLevel.GameEngine2D.DSchedulerFunc(this.MyUpdate), 0);}

		protected override void InitializeConstants()
		{
			textureFilename = "Particles/listek";

			// programmer can adjust these...
			minInitialSpeed = 40f;
			maxInitialSpeed = 60f;
			minAcceleration = 0.0f;
			maxAcceleration = 0.0f;
			minLifetime = 0.50f;
			maxLifetime = 1.00f;
			minScale = 1.00f;
			maxScale = 1.50f;
			minNumParticles = 5;
			maxNumParticles = 6;
			minRotationSpeed = -(float)Math.PI/2f;
			maxRotationSpeed = (float)Math.PI/2f;
            blendState = Sce.PlayStation.HighLevel.GameEngine2D.Base.BlendMode.Normal;
		}

        protected override void LoadContent()
        {
            // A SpriteList draws every child with its own texture, so the batch and the prototype
            // sprite must load the same file.
            particleBatch = new SpriteList(new Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo("/Application/data/Particles/listek.png"));
            base.AddChild(particleBatch);

            texture = Support.SpriteFromFile("/Application/data/Particles/listek.png");
			// Origin is half the sprite size; for example, a 64×64 sprite gives (32, 32).
			origin.X = texture.Quad.S.X / 2;
			origin.Y = texture.Quad.S.Y / 2;
        }

        protected override void InitializeParticle(BRINENEXParticle p, Vector2 where)
        {
            // The Y direction is always negative (-1 to -4). Speed 3–6 is used instead of the
            // 40–60 set above, and life is fixed at 1.25 s.
            Vector2 direction = new Vector2(Common.RandomBetween(-10f, 10f), Common.RandomBetween(-1f, -4f));
            float speed = Common.RandomBetween(3f, 6f);
            float accel = Common.RandomBetween(minAcceleration, 0.0f);

            float life = Common.RandomBetween(1.25f, 1.25f);
            float scale = Common.RandomBetween(1.5f, 2f);
            float rotationSpeed = Common.RandomBetween(minRotationSpeed, maxRotationSpeed);

            p.Initialize(where, speed * direction, accel * direction, life, scale, rotationSpeed, ref texture);

            // Order -10 places these particles before any children added with the default order.
            particleBatch.AddChild(p, -10);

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

                    // At end of life the size is 25% of p.Scale. For example, Scale 2 ends at 0.5,
                    // drawn ×10 = 5.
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
