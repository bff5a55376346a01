/*
 * Represents one sprite particle that keeps its own position, velocity, acceleration, spin and
 * age. Initialize readies a particle for reuse and gives it a random starting angle. The
 * one-argument Update advances every value, Rotation included, but leaves the node where it is.
 * Only the two-argument Update copies Position into the node, so only it shows motion on screen.
 */
using System;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace RollInTheHole_Vita
{
	public class BRINENEXParticle : SpriteTile
	{
		public Vector2 Position;
		public Vector2 Velocity;
		public Vector2 Acceleration;

		private float lifetime;
		private float timeSinceStart;
		private float scale;
		private float rotation;
		private float rotationSpeed;

		public float Lifetime
		{
			get {return lifetime;}
			set {lifetime = value;}
		}
		public float TimeSinceStart
		{
			get {return timeSinceStart;}
			set {timeSinceStart = value;}
		}
		public float Scale
		{
			get {return scale;}
			set {scale = value;}
		}
		public float Rotation
		{
			get {return rotation;}
			set {rotation = value;}
		}
		public float RotationSpeed
		{
			get {return rotationSpeed;}
			set {rotationSpeed = value;}
		}
		public bool Active
		{
			// A particle stays active while its age is below its lifetime, so one given a lifetime
			// of zero is never active.
			get {return (TimeSinceStart < Lifetime);}
		}

		public void
		Initialize (Vector2 position,
                    Vector2 velocity,
                    Vector2 acceleration,
                    float lifetime,
                    float scale,
                    float rotationSpeed,
		            ref SpriteTile sprite)
		{
			Position = position;
			Velocity = velocity;
			Acceleration = acceleration;
			Lifetime = lifetime;
			Scale = scale;
			RotationSpeed = rotationSpeed;

			TimeSinceStart = 0.0f;

			Rotation = Common.RandomBetween(0, 2f * (float)System.Math.PI);

            TextureInfo = sprite.TextureInfo;
		}

		public void Update(float dt)
		{
			Velocity += (Acceleration * dt);
			Position += (Velocity * dt);
			Rotation += (RotationSpeed * dt);
			TimeSinceStart += dt;
		}

        public void Update(float dt, Vector2 gravity)
        {
            Velocity += (Acceleration * dt);

            Position.X += (Velocity.X * dt);
            // Y moves against Velocity.Y at twice the rate: with Velocity.Y = 4 and dt = 0.5,
            // Position.Y drops by 4. Rotation is not advanced in this overload.
            Position.Y -= (Velocity.Y * (dt*2));

            TimeSinceStart += dt;

            base.Position = Position;
        }
	}
}
