// Stand-in for the handheld SDK's 2D physics (HighLevel.Physics2D), written from how the game
// calls it: plain, but enough to play a level. Dynamic bodies move under gravity, velocity and
// torque; kinematic bodies and triggers move only by their velocity; static bodies (and mass
// 1e37) never move. A dynamic circle is pushed out of the circles and convex polygons it may
// collide with, bounces by restitution, and friction turns its spin into rolling. A jointed body
// stays at its anchor and only turns. Triggers report overlaps and push nothing. Polygons do not
// collide with each other, and there is no sleeping, no debug drawing and no joint other than
// that pin.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Sce.PlayStation.HighLevel.Physics2D
{
	public static class PhysicsUtility
	{
		public static float GetRadian(float degrees) { return degrees * (float)Math.PI / 180f; }
		public static uint UnpackIdx1(uint packed) { return packed & 0xffff; }
		public static uint UnpackIdx2(uint packed) { return packed >> 16; }
	}

	/// <summary>A circle (numVert 0, radius in vertList[0].X) or a convex polygon in body coordinates.</summary>
	public class PhysicsShape
	{
		public int numVert;
		public Vector2[] vertList;

		public PhysicsShape(float radius)
		{
			numVert = 0;
			vertList = new Vector2[] { new Vector2(radius, radius) };
		}

		/// <summary>A box centred on the body, given by its half size.</summary>
		public PhysicsShape(Vector2 halfSize)
		{
			numVert = 4;
			vertList = new Vector2[] { new Vector2(-halfSize.X, -halfSize.Y), new Vector2(halfSize.X, -halfSize.Y), halfSize, new Vector2(-halfSize.X, halfSize.Y) };
		}

		public PhysicsShape(Vector2[] vertices, int count)
		{
			numVert = count;
			vertList = new Vector2[count];
			Array.Copy(vertices, vertList, count);
		}

		internal bool IsCircle { get { return numVert == 0; } }
		internal float Radius { get { return vertList[0].X; } }
	}

	public class PhysicsBody
	{
		internal enum Kind { Dynamic, Static, Kinematic, Trigger }

		internal Kind kind = Kind.Dynamic;
		internal PhysicsShape shape;
		internal bool pinned;

		public Vector2 position;
		public float rotation;
		public Vector2 velocity;
		public Vector2 width;
		public float mass;
		public bool sleep;
		public int sleepCount;
		public float tangentFriction = -1;
		public uint shapeIndex;

		public float AngularVelocity;
		public float Torque;
		public float RestitutionCoeff = -1;
		public float PenetrationRepulse;
		public float PenetLimit;
		public uint CollisionFilter;
		public uint GroupFilter;

		public PhysicsBody(PhysicsShape shape, float mass)
		{
			this.shape = shape;
			this.mass = mass;
			if (shape.IsCircle)
				width = new Vector2(shape.Radius, shape.Radius);
			else
			{
				Vector2 min = shape.vertList[0], max = shape.vertList[0];
				foreach (Vector2 v in shape.vertList)
				{
					min = new Vector2(Math.Min(min.X, v.X), Math.Min(min.Y, v.Y));
					max = new Vector2(Math.Max(max.X, v.X), Math.Max(max.Y, v.Y));
				}
				width = max - min;
			}
		}

		public Vector2 Position { get { return position; } set { position = value; } }
		public float Rotation { get { return rotation; } set { rotation = value; } }
		public Vector2 Velocity { get { return velocity; } set { velocity = value; } }
		public Vector2 Width { get { return width; } set { width = value; } }
		public float Mass { get { return mass; } set { mass = value; } }
		public bool Sleep { get { return sleep; } set { sleep = value; } }
		public int SleepCount { get { return sleepCount; } set { sleepCount = value; } }
		public float TangentFriction { get { return tangentFriction; } set { tangentFriction = value; } }
		public uint ShapeIndex { get { return shapeIndex; } set { shapeIndex = value; } }
		public Vector2 localPosition { get { return position; } }
		public float localRotation { get { return rotation; } }

		public float Inertia
		{
			get
			{
				if (shape.IsCircle)
					return 0.5f * mass * shape.Radius * shape.Radius;
				return mass * (width.X * width.X + width.Y * width.Y) / 12f;
			}
		}

		public void SetBodyStatic() { kind = Kind.Static; velocity = Vector2.Zero; AngularVelocity = 0; }
		public void SetBodyKinematic() { kind = Kind.Kinematic; }
		public void SetBodyTrigger() { kind = Kind.Trigger; }
		public void WakeUpDynamic() { kind = Kind.Dynamic; }
		public void BackToDynamic() { kind = Kind.Dynamic; }

		internal bool Moves { get { return kind == Kind.Dynamic && mass < 1e30f; } }
	}

	public class PhysicsJoint
	{
		public Vector2 axis1Lim, axis2Lim;
		public int angleLim;
		public float angleLower, angleUpper;
		public float ImpulseRotMotor;
		public Vector2 ImpulseLinearMotor;
		public Vector2 localAnchor1, localAnchor2;
		public uint totalIndex;
		internal PhysicsBody body1, body2;

		public PhysicsJoint(PhysicsBody body1, PhysicsBody body2, Vector2 anchor, uint bodyIndex1, uint bodyIndex2)
		{
			this.body1 = body1;
			this.body2 = body2;
			localAnchor1 = anchor - body1.position;
			localAnchor2 = anchor - body2.position;
			totalIndex = bodyIndex1 | (bodyIndex2 << 16);
		}
	}

	/// <summary>A contact resolved in the last step.</summary>
	public class SolverPair
	{
		internal float impulse;

		public float GetImpulseNormal() { return impulse; }
	}

	public class PhysicsScene
	{
		private const int Substeps = 4;

		protected PhysicsBody[] sceneBodies;
		protected PhysicsShape[] sceneShapes;
		protected PhysicsJoint[] sceneJoints;
		protected string sceneName;
		public int numBody;
		public int numJoint;

		public Vector2 gravity = new Vector2(0, -9.8f);
		public float restitutionCoeff = 0.8f;
		public float tangentFriction = 0.75f;
		public SolverPair[] solverPair = { new SolverPair() };

		private float dt = 1f / 60f;
		private readonly Dictionary<ulong, SolverPair> contacts = new Dictionary<ulong, SolverPair>();

		public PhysicsScene() { }

		public PhysicsBody[] SceneBodies { get { return sceneBodies; } }
		public PhysicsShape[] SceneShapes { get { return sceneShapes; } }
		public Vector2 Gravity { get { return gravity; } set { gravity = value; } }
		public float RestitutionCoeff { get { return restitutionCoeff; } set { restitutionCoeff = value; } }
		public float TangentFriction { get { return tangentFriction; } set { tangentFriction = value; } }
		public bool UniqueProperty { get; set; }
		public float SimDt { get { return dt; } set { dt = value; } }

		public virtual void InitScene()
		{
			sceneBodies = new PhysicsBody[1000];
			sceneShapes = new PhysicsShape[1000];
			sceneJoints = new PhysicsJoint[100];
			numBody = 0;
			numJoint = 0;
		}

		public virtual void UpdateFuncAfterSim() { }
		public virtual void DrawAllBody(ref GraphicsContext graphics, ref ShaderProgram program, Matrix4 renderMatrix, int clickIndex) { }
		public virtual void DrawAdditionalInfo(ref GraphicsContext graphics, ref ShaderProgram program, Matrix4 renderMatrix) { }

		private PhysicsShape ShapeOf(PhysicsBody body)
		{
			if (body.shapeIndex < sceneShapes.Length && sceneShapes[body.shapeIndex] != null)
				return sceneShapes[body.shapeIndex];
			return body.shape;
		}

		/// <summary>Bodies that share a collision filter bit pass through each other.</summary>
		private static bool MayCollide(PhysicsBody a, PhysicsBody b)
		{
			return (a.CollisionFilter & b.CollisionFilter) == 0;
		}

		public void Simulate(int clickIndex, Vector2 clickPos, Vector2 clickAction)
		{
			contacts.Clear();
			for (int j = 0; j < numJoint; j++)
			{
				PhysicsJoint joint = sceneJoints[j];
				if (joint != null)
					(joint.body1.Moves ? joint.body1 : joint.body2).pinned = true;
			}
			float h = dt / Substeps;
			for (int s = 0; s < Substeps; s++)
			{
				Integrate(h);
				for (int i = 0; i < numBody; i++)
					for (int k = 0; k < numBody; k++)
						Collide(i, k);
			}
			for (int i = 0; i < numBody; i++)
				if (sceneBodies[i] != null)
					sceneBodies[i].Torque = 0;
			List<SolverPair> pairs = new List<SolverPair>(contacts.Values);
			pairs.Sort((a, b) => b.impulse.CompareTo(a.impulse));
			solverPair = pairs.Count > 0 ? pairs.ToArray() : new SolverPair[] { new SolverPair() };
			UpdateFuncAfterSim();
		}

		private void Integrate(float h)
		{
			for (int i = 0; i < numBody; i++)
			{
				PhysicsBody b = sceneBodies[i];
				if (b == null || b.kind == PhysicsBody.Kind.Static || b.mass >= 1e30f && b.kind != PhysicsBody.Kind.Kinematic)
					continue;
				if (b.Moves)
				{
					float inertia = b.Inertia;
					PhysicsJoint joint = b.pinned ? FindJoint(b) : null;
					if (joint != null)
					{
						// A hanging body turns back towards level; its motor pushes it.
						b.AngularVelocity += (joint.ImpulseRotMotor / inertia - 4 * b.rotation - b.AngularVelocity) * h;
					}
					else
					{
						b.velocity += gravity * h;
						if (inertia > 0)
							b.AngularVelocity += b.Torque / inertia * h;
						b.AngularVelocity *= 1 - 0.3f * h;
						b.position += b.velocity * h;
					}
					b.rotation += b.AngularVelocity * h;
					if (joint != null && joint.angleLim != 0)
						b.rotation = Math.Min(Math.Max(b.rotation, joint.angleLower), joint.angleUpper);
				}
				else
				{
					b.position += b.velocity * h;
					b.rotation += b.AngularVelocity * h;
				}
			}
		}

		private PhysicsJoint FindJoint(PhysicsBody b)
		{
			for (int j = 0; j < numJoint; j++)
				if (sceneJoints[j] != null && (sceneJoints[j].body1 == b || sceneJoints[j].body2 == b))
					return sceneJoints[j];
			return null;
		}

		/// <summary>Pushes the dynamic circle i out of body k and resolves the contact.</summary>
		private void Collide(int i, int k)
		{
			PhysicsBody c = sceneBodies[i], o = sceneBodies[k];
			if (i == k || c == null || o == null || !c.Moves || c.pinned || o.kind == PhysicsBody.Kind.Trigger)
				return;
			PhysicsShape cs = ShapeOf(c);
			if (!cs.IsCircle || !MayCollide(c, o))
				return;
			bool otherMoves = o.Moves && !o.pinned;
			PhysicsShape os = ShapeOf(o);
			if (otherMoves && (!os.IsCircle || k < i))
				return;
			Vector2 normal;
			float depth;
			if (!Penetration(c.position, cs.Radius, o, os, 0, out normal, out depth))
				return;
			float invC = 1 / c.mass, invO = otherMoves ? 1 / o.mass : 0;
			float share = invC / (invC + invO);
			c.position += normal * (depth * share);
			if (otherMoves)
				o.position -= normal * (depth * (1 - share));

			float r = cs.Radius;
			Vector2 arm = normal * -r;
			Vector2 vc = c.velocity + Cross(c.AngularVelocity, arm);
			Vector2 vo = o.velocity;
			if (!o.Moves || o.pinned || os.IsCircle)
				vo += Cross(o.AngularVelocity, (c.position + arm) - o.position);
			Vector2 rel = vc - vo;
			float vn = rel.Dot(normal);
			float jn = 0;
			if (vn < 0)
			{
				float e = -vn > 2 ? (Restitution(c) + Restitution(o)) / 2 : 0;
				jn = -(1 + e) * vn / (invC + invO);
				c.velocity += normal * (jn * invC);
				if (otherMoves)
					o.velocity -= normal * (jn * invO);
			}
			// Friction works against the slip of the contact point, within mu times the normal impulse.
			Vector2 tangent = new Vector2(-normal.Y, normal.X);
			float vt = rel.Dot(tangent);
			float armCross = arm.X * tangent.Y - arm.Y * tangent.X;
			float k2 = invC + invO + armCross * armCross / c.Inertia;
			float jt = -vt / k2;
			float mu = Friction(c) * Friction(o);
			float limit = mu * Math.Max(jn, c.mass * gravity.Length() * dt / Substeps);
			jt = Math.Min(Math.Max(jt, -limit), limit);
			c.velocity += tangent * (jt * invC);
			c.AngularVelocity += armCross * jt / c.Inertia;
			if (otherMoves)
				o.velocity -= tangent * (jt * invO);

			ulong key = ((ulong)Math.Min(i, k) << 32) | (uint)Math.Max(i, k);
			SolverPair pair;
			if (!contacts.TryGetValue(key, out pair))
				contacts[key] = pair = new SolverPair();
			pair.impulse += jn;
		}

		private float Restitution(PhysicsBody b) { return b.RestitutionCoeff >= 0 ? b.RestitutionCoeff : restitutionCoeff; }
		private float Friction(PhysicsBody b) { return b.tangentFriction >= 0 ? b.tangentFriction : tangentFriction; }

		private static Vector2 Cross(float w, Vector2 r) { return new Vector2(-w * r.Y, w * r.X); }

		private static Vector2 Rotate(Vector2 v, float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			return new Vector2(c * v.X - s * v.Y, s * v.X + c * v.Y);
		}

		/// <summary>How deep a circle reaches into a body (plus slop), and the way out.</summary>
		private static bool Penetration(Vector2 center, float radius, PhysicsBody o, PhysicsShape os, float slop, out Vector2 normal, out float depth)
		{
			normal = new Vector2(0, 1);
			depth = 0;
			if (os.IsCircle)
			{
				Vector2 d = center - o.position;
				float dist = d.Length();
				depth = radius + os.Radius - dist;
				if (depth <= -slop)
					return false;
				normal = dist > 1e-6f ? d / dist : new Vector2(0, 1);
				return true;
			}
			Vector2 p = Rotate(center - o.position, -o.rotation);
			Vector2 closest = p;
			float best = float.MaxValue;
			bool inside = false;
			int n = os.numVert;
			for (int a = 0, b = n - 1; a < n; b = a++)
			{
				Vector2 va = os.vertList[a], vb = os.vertList[b];
				if ((va.Y > p.Y) != (vb.Y > p.Y) && p.X < (vb.X - va.X) * (p.Y - va.Y) / (vb.Y - va.Y) + va.X)
					inside = !inside;
				Vector2 edge = vb - va;
				float t = edge.LengthSquared() > 0 ? Math.Min(1, Math.Max(0, (p - va).Dot(edge) / edge.LengthSquared())) : 0;
				Vector2 q = va + edge * t;
				float dist = (p - q).LengthSquared();
				if (dist < best)
				{
					best = dist;
					closest = q;
				}
			}
			float gap = (float)Math.Sqrt(best);
			Vector2 local = gap > 1e-6f ? (inside ? closest - p : p - closest) / gap : new Vector2(0, 1);
			depth = inside ? radius + gap : radius - gap;
			if (depth <= -slop)
				return false;
			normal = Rotate(local, o.rotation);
			return true;
		}

		/// <summary>Whether two bodies overlap; only pairs with a circle are checked.</summary>
		private bool Touching(PhysicsBody a, PhysicsBody b, float slop)
		{
			PhysicsShape sa = ShapeOf(a), sb = ShapeOf(b);
			Vector2 n;
			float d;
			if (sa.IsCircle)
				return Penetration(a.position, sa.Radius, b, sb, slop, out n, out d);
			if (sb.IsCircle)
				return Penetration(b.position, sb.Radius, a, sa, slop, out n, out d);
			return false;
		}

		public bool QueryContact(uint bodyA, uint bodyB)
		{
			PhysicsBody a = sceneBodies[bodyA], b = sceneBodies[bodyB];
			return a != null && b != null && bodyA != bodyB && MayCollide(a, b) && Touching(a, b, 0.05f);
		}

		/// <summary>Writes the indices of the bodies overlapping body index into results; returns their count.</summary>
		public int QueryContactTrigger(uint index, uint[] results)
		{
			PhysicsBody trigger = sceneBodies[index];
			int count = 0;
			for (int i = 0; i < numBody && count < results.Length; i++)
			{
				if (i == index || sceneBodies[i] == null || trigger == null)
					continue;
				if (Touching(trigger, sceneBodies[i], 0))
					results[count++] = (uint)i;
			}
			return count;
		}
	}
}
