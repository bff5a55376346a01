using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace RollInTheHole_Vita
{
	/// <summary>
	/// A pool of particles for bursts. Subclasses set the constants, load the texture and set up
	/// each particle; AddParticles starts a burst and Update ages the live particles, taking the
	/// dead ones off the batch so they can be used again. Update is not scheduled here: each
	/// subclass schedules its own update, which calls it.
	/// </summary>
	public abstract class BRINENEXParticleSystem : Node
	{
		protected string textureFilename;
		protected float minInitialSpeed, maxInitialSpeed;
		protected float minAcceleration, maxAcceleration;
		protected float minLifetime, maxLifetime;
		protected float minScale, maxScale;
		protected float minRotationSpeed, maxRotationSpeed;
		protected int minNumParticles, maxNumParticles;
		protected BlendMode blendState;

		protected SpriteList particleBatch;
		protected SpriteTile texture;
		protected Vector2 origin;

		protected BRINENEXParticle[] particles;
		private Queue<BRINENEXParticle> freeParticles = new Queue<BRINENEXParticle>();
		private List<BRINENEXParticle> liveParticles = new List<BRINENEXParticle>();

		/// <summary>
		/// Room is made for howManyEffects bursts of the largest size at once.
		/// </summary>
		protected BRINENEXParticleSystem(int howManyEffects)
		{
			InitializeConstants();

			particles = new BRINENEXParticle[howManyEffects * maxNumParticles];
			for (int i = 0; i < particles.Length; i++)
			{
				particles[i] = new BRINENEXParticle();
				freeParticles.Enqueue(particles[i]);
			}

			LoadContent();
		}

		protected virtual void InitializeConstants()
		{
		}

		/// <summary>
		/// Loads "/Application/data/" + textureFilename + ".png" into the batch and the prototype
		/// sprite.
		/// </summary>
		protected virtual void LoadContent()
		{
			string path = "/Application/data/" + textureFilename + ".png";
			particleBatch = new SpriteList(new TextureInfo(path));
			AddChild(particleBatch);

			texture = Support.SpriteFromFile(path);
			origin.X = texture.Quad.S.X / 2;
			origin.Y = texture.Quad.S.Y / 2;
		}

		protected abstract void InitializeParticle(BRINENEXParticle p, Vector2 where);

		/// <summary>
		/// Starts between minNumParticles and maxNumParticles particles at where, as many as the
		/// pool has free.
		/// </summary>
		public void AddParticles(Vector2 where)
		{
			int count = Common.Random.Next(minNumParticles, maxNumParticles + 1);
			for (int i = 0; i < count && freeParticles.Count > 0; i++)
			{
				BRINENEXParticle p = freeParticles.Dequeue();
				InitializeParticle(p, where);
				liveParticles.Add(p);
			}
		}

		public override void Update(float dt)
		{
			foreach (BRINENEXParticle p in liveParticles.ToArray())
			{
				p.Update(dt, Vector2.Zero);
				if (!p.Active)
				{
					if (p.Parent != null)
						p.Parent.RemoveChild(p, false);
					liveParticles.Remove(p);
					freeParticles.Enqueue(p);
				}
			}
		}
	}
}
