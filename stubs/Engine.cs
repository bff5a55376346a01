// Stand-in for the handheld SDK's 2D engine (GameEngine2D): the scene graph, sprites, labels,
// scheduling and scenes, written from how the game calls them. Nothing is rendered: Draw methods
// are never called and do nothing. Particles keep their settings and simulate nothing. The
// program loop and the devices are in Director.cs; the engine's actions in Actions.cs.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Sce.PlayStation.HighLevel.GameEngine2D
{
	public delegate void DSchedulerFunc(float dt);
	public delegate float DTween(float t);

	[Flags]
	public enum DebugFlags { None = 0, DrawTransform = 1, DrawPivot = 2, DrawContentLocalBounds = 4 }

	public class Node
	{
		internal class ScheduleEntry
		{
			public DSchedulerFunc Func;
			public float Interval;
			public float Elapsed;
			public int Priority;
			public bool IsUpdate;
			public bool Removed;
		}

		protected Node m_parent;
		private readonly List<Node> children = new List<Node>();
		internal readonly List<ScheduleEntry> Schedules = new List<ScheduleEntry>();
		internal readonly List<ActionBase> Actions = new List<ActionBase>();
		private float angle;

		public Vector2 Position { get; set; }
		public Vector2 Scale { get; set; }
		public Vector2 Pivot { get; set; }
		public bool Visible { get; set; }
		public string Name { get; set; }
		public float VertexZ { get; set; }
		public int Order { get; private set; }
		public Camera2D Camera { get; set; }
		internal bool IsRunning { get; private set; }

		public Node()
		{
			Scale = Vector2.One;
			Visible = true;
		}

		public List<Node> Children { get { return children; } }
		public Node Parent { get { return m_parent; } }

		/// <summary>The rotation in radians; Rotation is the same as a unit direction.</summary>
		public float Angle { get { return angle; } set { angle = value; } }

		public Vector2 Rotation
		{
			get { return new Vector2((float)System.Math.Cos(angle), (float)System.Math.Sin(angle)); }
			set { angle = value.Angle(); }
		}

		public void Rotate(float radians) { angle += radians; }

		public void AddChild(Node child) { AddChild(child, 0); }

		/// <summary>Children stay sorted by order; equal orders keep their insertion order.</summary>
		public void AddChild(Node child, int order)
		{
			child.Order = order;
			int i = children.Count;
			while (i > 0 && children[i - 1].Order > order)
				i--;
			children.Insert(i, child);
			child.m_parent = this;
			if (IsRunning && !child.IsRunning)
				child.OnEnter();
		}

		public void RemoveChild(Node child, bool cleanup)
		{
			if (child == null || child.m_parent != this)
				return;
			children.Remove(child);
			child.m_parent = null;
			if (child.IsRunning)
				child.OnExit();
		}

		public void RemoveAllChildren(bool cleanup)
		{
			foreach (Node child in children.ToArray())
				RemoveChild(child, cleanup);
		}

		public virtual void OnEnter()
		{
			IsRunning = true;
			foreach (Node child in children.ToArray())
				if (!child.IsRunning && child.m_parent == this)
					child.OnEnter();
		}

		public virtual void OnExit()
		{
			IsRunning = false;
			foreach (Node child in children.ToArray())
				if (child.IsRunning)
					child.OnExit();
		}

		public virtual void Update(float dt) { }
		public virtual void Draw() { }
		public virtual void DrawHierarchy() { }
		public void RegisterDisposeOnExitRecursive() { }

		protected void PushTransform() { }
		protected void PopTransform() { }
		protected void DebugDrawTransform() { }
		protected void DebugDrawPivot() { }
		protected void DebugDrawContentLocalBounds() { }

		private Matrix3 GetTransform()
		{
			float c = (float)System.Math.Cos(angle), s = (float)System.Math.Sin(angle);
			return new Matrix3(new Vector3(c * Scale.X, s * Scale.X, 0), new Vector3(-s * Scale.Y, c * Scale.Y, 0), new Vector3(Position.X, Position.Y, 1));
		}

		public Matrix3 GetWorldTransform()
		{
			return m_parent == null ? GetTransform() : m_parent.GetWorldTransform() * GetTransform();
		}

		// Scheduling: run by the Director each frame while the node is in the running scene.

		public void Schedule(DSchedulerFunc func) { Schedule(func, 0); }
		public void Schedule(DSchedulerFunc func, int priority) { AddSchedule(func, 0, priority, false); }

		public void ScheduleInterval(DSchedulerFunc func, float interval, int priority)
		{
			AddSchedule(func, interval, priority, false);
		}

		public void ScheduleUpdate() { ScheduleUpdate(0); }
		public void ScheduleUpdate(int priority) { AddSchedule(Update, 0, priority, true); }

		private void AddSchedule(DSchedulerFunc func, float interval, int priority, bool isUpdate)
		{
			Schedules.Add(new ScheduleEntry { Func = func, Interval = interval, Priority = priority, IsUpdate = isUpdate });
		}

		public void Unschedule(DSchedulerFunc func) { RemoveSchedules(e => e.Func.Equals(func)); }
		public void UnscheduleAll() { RemoveSchedules(e => true); }
		public void UnscheduleUpdate() { RemoveSchedules(e => e.IsUpdate); }

		private void RemoveSchedules(Predicate<ScheduleEntry> match)
		{
			foreach (ScheduleEntry e in Schedules)
				if (match(e))
					e.Removed = true;
			Schedules.RemoveAll(match);
		}

		// The engine's actions, stepped in real seconds by the Director.

		public void RunAction(ActionBase action)
		{
			action.Target = this;
			action.Started = false;
			action.Stopped = false;
			Actions.Add(action);
		}

		public void StopAllActions()
		{
			foreach (ActionBase a in Actions)
				a.Stopped = true;
			Actions.Clear();
		}
	}

	public class Camera2D
	{
		public Camera2D(GraphicsContextAlpha context, object drawHelpers) { }

		/// <summary>World units become pixels, origin bottom-left, y up.</summary>
		public void SetViewFromViewport() { }
	}

	public class Scene : Node
	{
		public Scene() { Camera = new Camera2D(null, null); }

		public virtual bool IsTransitionScene() { return false; }
	}

	/// <summary>Fades to NextScene over Duration seconds; while it runs it is the current scene.</summary>
	public class TransitionSolidFade : Scene
	{
		internal Scene NextScene;
		internal float Elapsed;

		public float Duration { get; set; }
		public DTween Tween { get; set; }

		public TransitionSolidFade(Scene next) { NextScene = next; Duration = 0.5f; }

		public override bool IsTransitionScene() { return true; }
	}

	public class SpriteBase : Node
	{
		public Vector4 Color = Colors.White;
		public TRS Quad = new TRS(new Bounds2(Vector2.Zero, Vector2.One));

		public BlendMode BlendMode { get; set; }
		public bool FlipU { get; set; }
		public bool FlipV { get; set; }

		public TextureInfo TextureInfo { get; set; }

		public SpriteBase() { }

		public SpriteBase(TextureInfo info) { TextureInfo = info; }

		public void CenterSprite() { CenterSprite(new Vector2(0.5f, 0.5f)); }

		/// <summary>Places the anchor, a point of the sprite given in fractions of its size, on the node's origin.</summary>
		public void CenterSprite(Vector2 anchor) { Quad.T = -(Quad.S * anchor); }

		/// <summary>Would draw this one sprite into the open batch; nothing is drawn.</summary>
		protected virtual void internal_draw() { }
	}

	public class SpriteUV : SpriteBase
	{
		public TRS UV { get; set; }

		public SpriteUV() { UV = new TRS(new Bounds2(Vector2.Zero, Vector2.One)); }
		public SpriteUV(TextureInfo info) : base(info) { UV = new TRS(new Bounds2(Vector2.Zero, Vector2.One)); }
	}

	public class SpriteTile : SpriteBase
	{
		public SpriteTile() { }
		public SpriteTile(TextureInfo info) : base(info) { }
	}

	public class SpriteShader
	{
		public void SetColor(ref Vector4 color) { }
		public void SetUVTransform(ref Vector4 transform) { }
	}

	/// <summary>A batch of sprites drawn with one texture.</summary>
	public class SpriteList : Node
	{
		public Vector4 Color = Colors.White;

		public TextureInfo TextureInfo { get; set; }
		public BlendMode BlendMode { get; set; }
		public bool EnableLocalTransform { get; set; }
		public SpriteShader Shader { get; private set; }

		public SpriteList(TextureInfo info)
		{
			TextureInfo = info;
			Shader = new SpriteShader();
		}
	}

	public class SpriteRenderer
	{
		public void BeginSprites(TextureInfo info, SpriteShader shader, int count) { }
		public void EndSprites() { }
	}

	/// <summary>Text; its bounds are measured from the font size, half a size per character.</summary>
	public class Label : Node
	{
		public Vector4 Color = Colors.White;

		public string Text { get; set; }
		public FontMap FontMap { get; set; }

		public Label() { Text = ""; }
		public Label(string text, FontMap map) { Text = text; FontMap = map; }

		public Bounds2 GetlContentLocalBounds()
		{
			float size = FontMap == null ? 20 : FontMap.CharPixelHeight;
			return new Bounds2(Vector2.Zero, new Vector2((Text ?? "").Length * size * 0.5f, size));
		}
	}

	/// <summary>Keeps its particle settings; nothing is simulated.</summary>
	public class Particles : Node
	{
		public ParticleSystem ParticleSystem { get; private set; }

		public Particles(int maxParticles) { ParticleSystem = new ParticleSystem(); }
	}

	public static class Support
	{
		public static SpriteTile SpriteFromFile(string path)
		{
			SpriteTile sprite = new SpriteTile(new TextureInfo(path));
			sprite.Quad.S = sprite.TextureInfo.TextureSizef;
			return sprite;
		}

		public static SpriteUV SpriteUVFromFile(string path)
		{
			SpriteUV sprite = new SpriteUV(new TextureInfo(path));
			sprite.Quad.S = sprite.TextureInfo.TextureSizef;
			return sprite;
		}
	}
}
