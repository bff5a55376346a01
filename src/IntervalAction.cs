using System;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace RollInTheHole_Vita
{
	/// <summary>
	/// Base of the game's own actions. The ActionManager sets Target and calls Start, then Step
	/// each tick until IsDone, then Stop. Stop keeps Target, so an action can be started again.
	/// </summary>
	public abstract class Action
	{
		public SpriteUV Target { get; set; }

		protected Action()
		{
		}

		public virtual bool IsDone
		{
			get { return true; }
		}

		public virtual void Start()
		{
		}

		public virtual void Stop()
		{
		}

		public virtual void Step(float dt)
		{
		}

		/// <summary>
		/// t is the progress from 0 to 1.
		/// </summary>
		public virtual void Update(float t)
		{
		}

		public abstract Action Clone();

		public virtual Action Reverse()
		{
			throw new InvalidOperationException("Can't reverse a " + this.ToString());
		}
	}

	/// <summary>
	/// An action that lasts Duration. Step turns the elapsed time into Update(t) with t from 0 to
	/// 1; a duration of 0 or less finishes on the first step.
	/// </summary>
	public abstract class IntervalAction : FiniteTimeAction
	{
		private float _elapsed;

		public IntervalAction(float duration)
			: base()
		{
			Duration = Math.Max(0, duration);
		}

		public float Elapsed { get { return _elapsed; } }

		public override bool IsDone
		{
			get { return _elapsed >= Duration; }
		}

		public override void Start()
		{
			_elapsed = 0.0f;
		}

		public override void Step(float dt)
		{
			_elapsed += dt;
			this.Update(Duration > 0 ? Math.Min(1, _elapsed / Duration) : 1);
		}
	}

	/// <summary>
	/// Waits for its duration and does nothing else.
	/// </summary>
	public class DelayTime : IntervalAction
	{
		public DelayTime(float duration)
			: base(duration)
		{
		}

		public override Action Clone()
		{
			return new DelayTime(Duration);
		}
	}

	/// <summary>
	/// Scales the target from its scale at Start to the given scale over the duration.
	/// </summary>
	public class ScaleTo : IntervalAction
	{
		private Sce.PlayStation.Core.Vector2 _startScale;
		private Sce.PlayStation.Core.Vector2 _endScale;

		public ScaleTo(float duration, float scale)
			: this(duration, scale, scale)
		{
		}

		public ScaleTo(float duration, float scaleX, float scaleY)
			: base(duration)
		{
			_endScale = new Sce.PlayStation.Core.Vector2(scaleX, scaleY);
		}

		public override Action Clone()
		{
			return new ScaleTo(Duration, _endScale.X, _endScale.Y);
		}

		public override void Start()
		{
			base.Start();
			_startScale = Target.Scale;
		}

		public override void Update(float t)
		{
			Target.Scale = _startScale + (_endScale - _startScale) * t;
		}
	}
}
