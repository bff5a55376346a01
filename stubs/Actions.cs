// Stand-in for the handheld SDK's engine actions, written from how the game calls them. They run
// on the node given to Node.RunAction, stepped by the Director in real seconds. Nothing else of
// the engine's action library is here.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Sce.PlayStation.HighLevel.GameEngine2D
{
	public abstract class ActionBase
	{
		internal bool Started;
		internal bool Stopped;

		public Node Target { get; internal set; }

		/// <summary>Runs once, on the first step after the node has entered.</summary>
		internal virtual void Begin() { }

		/// <summary>Advances by dt seconds; true when finished.</summary>
		internal abstract bool Advance(float dt);

		internal bool Step(Node target, float dt)
		{
			if (!Started)
			{
				Started = true;
				Target = target;
				Begin();
			}
			return Advance(dt);
		}
	}

	public delegate Vector2 DGetVector2();
	public delegate void DSetVector2(Vector2 value);

	/// <summary>Moves a value from where it is to TargetValue (or by it, when relative) over Duration, eased by Tween.</summary>
	public abstract class ActionTweenVector2 : ActionBase
	{
		private Vector2 from;
		private float elapsed;

		public Vector2 TargetValue { get; set; }
		public float Duration { get; set; }
		public bool IsRelative { get; set; }
		public DTween Tween { get; set; }
		public DGetVector2 Get { get; set; }
		public DSetVector2 Set { get; set; }

		protected ActionTweenVector2(Vector2 target, float duration)
		{
			TargetValue = target;
			Duration = duration;
			Tween = t => Base.Math.PowEaseOut(t, 2);
		}

		internal override void Begin()
		{
			elapsed = 0;
			from = Get();
		}

		internal override bool Advance(float dt)
		{
			elapsed += dt;
			float t = Duration > 0 ? Math.Min(1, elapsed / Duration) : 1;
			float eased = Tween == null ? t : Tween(t);
			Vector2 to = IsRelative ? RelativeEnd(from) : TargetValue;
			Set(Interpolate(from, to, eased));
			return t >= 1;
		}

		/// <summary>Where a relative tween ends: by default the target is added to the start.</summary>
		protected virtual Vector2 RelativeEnd(Vector2 start) { return start + TargetValue; }

		protected virtual Vector2 Interpolate(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }
	}

	public class MoveTo : ActionTweenVector2
	{
		public MoveTo(Vector2 target, float duration) : base(target, duration)
		{
			Get = () => Target.Position;
			Set = value => Target.Position = value;
		}
	}

	public class ScaleTo : ActionTweenVector2
	{
		public ScaleTo(Vector2 target, float duration) : base(target, duration)
		{
			Get = () => Target.Scale;
			Set = value => Target.Scale = value;
		}

		/// <summary>A relative scale is a factor of the start scale.</summary>
		protected override Vector2 RelativeEnd(Vector2 start) { return start * TargetValue; }
	}

	/// <summary>Turns to the direction given as a vector.</summary>
	public class RotateTo : ActionTweenVector2
	{
		public RotateTo(Vector2 target, float duration) : base(target, duration)
		{
			Get = () => Target.Rotation;
			Set = value => Target.Rotation = value;
		}

		protected override Vector2 Interpolate(Vector2 a, Vector2 b, float t) { return Base.Math.LerpUnitVectors(a, b, t); }
	}

	/// <summary>Turns by the angle in the target's X, in radians.</summary>
	public class RotateBy : ActionTweenVector2
	{
		public RotateBy(Vector2 target, float duration) : base(target, duration)
		{
			IsRelative = true;
			Get = () => new Vector2(Target.Angle, 0);
			Set = value => Target.Angle = value.X;
		}
	}

	public class DelayTime : ActionBase
	{
		private float elapsed;

		public float Duration { get; set; }

		public DelayTime(float duration) { Duration = duration; }

		internal override void Begin() { elapsed = 0; }

		internal override bool Advance(float dt)
		{
			elapsed += dt;
			return elapsed >= Duration;
		}
	}

	public class CallFunc : ActionBase
	{
		private readonly System.Action func;

		public CallFunc(System.Action func) { this.func = func; }

		internal override bool Advance(float dt)
		{
			func();
			return true;
		}
	}

	/// <summary>Runs its actions one after another; an action that takes no time ends in the same frame.</summary>
	public class Sequence : ActionBase
	{
		private readonly List<ActionBase> actions = new List<ActionBase>();
		private int index;

		public Sequence() { }

		public void Add(ActionBase action) { actions.Add(action); }

		internal override void Begin() { index = 0; }

		internal override bool Advance(float dt)
		{
			while (index < actions.Count)
			{
				ActionBase current = actions[index];
				if (!current.Step(Target, dt) || Stopped)
					return Stopped;
				current.Started = false;
				index++;
				dt = 0;
			}
			return true;
		}
	}

	public class RepeatForever : ActionBase
	{
		public ActionBase InnerAction { get; set; }

		public RepeatForever() { }
		public RepeatForever(ActionBase inner) { InnerAction = inner; }

		internal override bool Advance(float dt)
		{
			if (InnerAction.Step(Target, dt))
				InnerAction.Started = false;
			return false;
		}
	}
}
