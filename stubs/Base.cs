// Stand-in for the handheld SDK's 2D engine base types (GameEngine2D.Base), written from how the
// game calls them. Nothing here draws; ParticleSystem keeps its settings and simulates nothing.
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
	public static class Math
	{
		/// <summary>Offset and scale of the UV transform that flips V.</summary>
		public static Vector4 UV_TransformFlipV = new Vector4(0, 1, 1, -1);

		public static float Linear(float t) { return t; }
		public static float PowEaseIn(float t, float power) { return (float)System.Math.Pow(t, power); }
		public static float PowEaseOut(float t, float power) { return 1 - (float)System.Math.Pow(1 - t, power); }

		public static float PowEaseInOut(float t, float power)
		{
			if (t < 0.5f)
				return 0.5f * (float)System.Math.Pow(2 * t, power);
			return 1 - 0.5f * (float)System.Math.Pow(2 - 2 * t, power);
		}

		public static float Deg2Rad(float degrees) { return degrees * (float)System.Math.PI / 180f; }

		/// <summary>Turns from direction a to direction b by the fraction t of the angle between them.</summary>
		public static Vector2 LerpUnitVectors(Vector2 a, Vector2 b, float t)
		{
			float from = a.Angle();
			float diff = b.Angle() - from;
			while (diff > System.Math.PI) diff -= 2 * (float)System.Math.PI;
			while (diff < -System.Math.PI) diff += 2 * (float)System.Math.PI;
			float angle = from + diff * t;
			return new Vector2((float)System.Math.Cos(angle), (float)System.Math.Sin(angle));
		}
	}

	public struct Bounds2
	{
		public Vector2 Min;
		public Vector2 Max;

		public Bounds2(Vector2 min, Vector2 max) { Min = min; Max = max; }

		public Vector2 Size { get { return Max - Min; } }
	}

	/// <summary>A rectangle: T is its corner, X and Y its sides, S its size.</summary>
	public struct TRS
	{
		public Vector2 T;
		public Vector2 X;
		public Vector2 Y;

		public TRS(Bounds2 bounds)
		{
			T = bounds.Min;
			X = new Vector2(bounds.Size.X, 0);
			Y = new Vector2(0, bounds.Size.Y);
		}

		public Vector2 S
		{
			get { return new Vector2(X.Length(), Y.Length()); }
			set { X = new Vector2(value.X, 0); Y = new Vector2(0, value.Y); }
		}
	}

	public struct BlendFunc
	{
		public BlendFuncMode Mode;
	}

	public struct BlendMode
	{
		public BlendFunc BlendFunc;

		public static BlendMode Normal { get { return new BlendMode(); } }
	}

	public static class Colors
	{
		public static readonly Vector4 White = new Vector4(1, 1, 1, 1);
		public static readonly Vector4 Black = new Vector4(0, 0, 0, 1);
	}

	public class GraphicsContextAlpha
	{
		public GraphicsContext Context { get; private set; }

		public GraphicsContextAlpha(GraphicsContext context) { Context = context; }

		public void SetBlendMode(BlendMode mode) { }
	}

	/// <summary>Glyphs are never rasterized; only the font size is kept, for measuring labels.</summary>
	public class FontMap : IDisposable
	{
		public Font Font { get; private set; }
		public int CharPixelHeight { get; private set; }

		public FontMap(Font font, string charset, int size) { Font = font; CharPixelHeight = font.Size; }
		public FontMap(Font font, int size) { Font = font; CharPixelHeight = font.Size; }

		/// <summary>No glyph texture is held, so nothing is released.</summary>
		public void Dispose() { }
	}

	public class TextureInfo : IDisposable
	{
		public Texture2D Texture { get; set; }

		public TextureInfo() { }
		public TextureInfo(Texture2D texture) { Texture = texture; }
		public TextureInfo(string path) { Texture = new Texture2D(path, false); }

		public Vector2 TextureSizef
		{
			get { return Texture == null ? Vector2.Zero : new Vector2(Texture.Width, Texture.Height); }
		}

		/// <summary>No pixels are held, so nothing is released.</summary>
		public void Dispose() { }
	}

	/// <summary>Keeps the emitter and simulation settings; no particle is simulated or drawn.</summary>
	public class ParticleSystem
	{
		public class EmitterParams
		{
			public Matrix3 Transform, TransformForVelocityEstimate;
			public Vector2 Velocity, VelocityVar, PositionVar;
			public float LifeSpan, LifeSpanRelVar, WaitTime;
			public float ScaleStart, ScaleStartRelVar, ScaleEnd, ScaleEndRelVar;
			public float Angle, AngleVar, AngularMomentun, AngularVelocity;
		}

		public class SimulationParams
		{
			public float Fade, Wind;
			public Vector2 GravityDirection, WindDirection;
		}

		public EmitterParams Emit = new EmitterParams();
		public SimulationParams Simulation = new SimulationParams();
		public BlendMode BlendMode;
		public TextureInfo TextureInfo { get; set; }
		public Matrix3 RenderTransform { get; set; }
	}
}
