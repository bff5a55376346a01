// Stand-in for the handheld SDK's core math types (Sce.PlayStation.Core), written from how the
// game calls them. Only the members the game uses are here.
using System;

namespace Sce.PlayStation.Core
{
	public static class FMath
	{
		public const float PI = (float)Math.PI;

		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Clamp(float value, float min, float max) { return Math.Min(Math.Max(value, min), max); }
	}

	public struct Vector2
	{
		public float X;
		public float Y;

		public Vector2(float x, float y) { X = x; Y = y; }
		public Vector2(float v) { X = v; Y = v; }

		public static readonly Vector2 Zero = new Vector2(0, 0);
		public static readonly Vector2 One = new Vector2(1, 1);

		public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
		public float LengthSquared() { return X * X + Y * Y; }

		public Vector2 Normalize()
		{
			float l = Length();
			return l > 0 ? new Vector2(X / l, Y / l) : this;
		}

		public Vector2 Clamp(float min, float max)
		{
			return new Vector2(FMath.Clamp(X, min, max), FMath.Clamp(Y, min, max));
		}

		/// <summary>Angle of the vector in radians.</summary>
		public float Angle() { return (float)Math.Atan2(Y, X); }

		public float Dot(Vector2 o) { return X * o.X + Y * o.Y; }

		public static float Distance(Vector2 a, Vector2 b) { return (a - b).Length(); }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.X, -a.Y); }
		public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
		public static Vector2 operator *(float s, Vector2 a) { return new Vector2(a.X * s, a.Y * s); }
		public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
		public static Vector2 operator /(Vector2 a, float s) { return new Vector2(a.X / s, a.Y / s); }

		public override string ToString() { return string.Format("({0:0.##}, {1:0.##})", X, Y); }
	}

	public struct Vector2i
	{
		public int X;
		public int Y;

		public Vector2i(int x, int y) { X = x; Y = y; }
	}

	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
	}

	public struct Vector4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

		/// <summary>The alpha of a colour: the fourth component.</summary>
		public float A { get { return W; } set { W = value; } }
	}

	/// <summary>A 2D affine transform: X and Y are the axes, Z the translation.</summary>
	public struct Matrix3
	{
		public Vector3 X;
		public Vector3 Y;
		public Vector3 Z;

		public Matrix3(Vector3 x, Vector3 y, Vector3 z) { X = x; Y = y; Z = z; }

		public static readonly Matrix3 Identity = new Matrix3(new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1));

		public static Matrix3 operator *(Matrix3 a, Matrix3 b)
		{
			return new Matrix3(a.Apply(b.X, 0), a.Apply(b.Y, 0), a.Apply(b.Z, 1));
		}

		private Vector3 Apply(Vector3 v, float w)
		{
			return new Vector3(X.X * v.X + Y.X * v.Y + Z.X * w, X.Y * v.X + Y.Y * v.Y + Z.Y * w, w);
		}

		public Vector2 TransformPoint(Vector2 p)
		{
			return new Vector2(X.X * p.X + Y.X * p.Y + Z.X, X.Y * p.X + Y.Y * p.Y + Z.Y);
		}

		public Vector2 TransformVector(Vector2 p)
		{
			return new Vector2(X.X * p.X + Y.X * p.Y, X.Y * p.X + Y.Y * p.Y);
		}
	}

	/// <summary>Kept only for the game's debug drawing, which never runs: no arithmetic is done.</summary>
	public struct Matrix4
	{
		/// <summary>
		/// RotationZ and Translation give a default matrix and * returns its left operand here. The
		/// SDK builds and multiplies real matrices.
		/// </summary>
		public static Matrix4 RotationZ(float radians) { return new Matrix4(); }
		public static Matrix4 Translation(Vector3 v) { return new Matrix4(); }
		public static Matrix4 operator *(Matrix4 a, Matrix4 b) { return a; }
	}
}
