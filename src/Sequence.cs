/*
 * Composite actions that drive child actions through the same Target, Start, Update and Stop calls
 * the ActionManager makes on its own actions. Sequence turns its overall progress into a cursor
 * over children that finish one after another. Spawn scales the shared progress into each child's
 * own progress. RepeatForever restarts its child through Step whenever that child is done. Each
 * composite hands its Target to a child just before starting it, and Sequence and Spawn stop in
 * Stop only a child that has not yet finished.
 */
using System;
using System.Collections.Generic;

namespace RollInTheHole_Vita
{
	/// <summary>
	/// Runs its actions one after another on its target. Each action is started when it is
	/// reached and finished with Update(1) and Stop, so actions that take no time (CallFunc,
	/// DelayTime(0)) still run.
	/// </summary>
	public class Sequence : IntervalAction
	{
		/// <summary>
		/// _finished counts the completed children and so is also the index of the current one;
		/// _currentStarted tells whether that child has had Start.
		/// </summary>
		private List<FiniteTimeAction> _actions = new List<FiniteTimeAction>();
		private int _finished;
		private bool _currentStarted;

		public Sequence(FiniteTimeAction one, FiniteTimeAction two)
			: this(new FiniteTimeAction[] { one, two })
		{
		}

		/// <summary>
		/// The base starts at duration 0 and Add adds each child's duration, so DelayTime(0.5)
		/// followed by ScaleTo(1, ...) gives a Sequence of 1.5.
		/// </summary>
		private Sequence(FiniteTimeAction[] actions)
			: base(0)
		{
			foreach (FiniteTimeAction action in actions)
				Add(action);
		}

		/// <summary>
		/// Fewer than two actions is rejected.
		/// </summary>
		public static Sequence Construct(params FiniteTimeAction[] actions)
		{
			if (actions == null)
				throw new ArgumentNullException("actions");
			if (actions.Length < 2)
				throw new ArgumentException("Must construct sequence with at least 2 actions", "actions");
			return new Sequence(actions);
		}

		public void Add(FiniteTimeAction action)
		{
			if (action == null)
				throw new ArgumentNullException("action");
			_actions.Add(action);
			Duration += action.Duration;
		}

		public override Action Clone()
		{
			List<FiniteTimeAction> copies = new List<FiniteTimeAction>();
			foreach (FiniteTimeAction action in _actions)
				copies.Add((FiniteTimeAction)action.Clone());
			// Each child is cloned, so the copy and this sequence never share a child's elapsed
			// time or cursor.
			return new Sequence(copies.ToArray());
		}

		public override void Start()
		{
			base.Start();
			_finished = 0;
			_currentStarted = false;
		}

		public override void Stop()
		{
			// Children already completed got their Stop in Update, so only a started, unfinished
			// current child is stopped here.
			if (_finished < _actions.Count && _currentStarted)
				_actions[_finished].Stop();
			base.Stop();
		}

		public override void Update(float t)
		{
			// Progress is turned back into seconds, and the durations of the finished children
			// give where the current one begins.
			float time = t * Duration;
			float start = 0;
			for (int i = 0; i < _finished; i++)
				start += _actions[i].Duration;

			// One call can finish several children when time has passed them all; a child of
			// duration 0 has end equal to start, so it is started, given Update(1) and stopped in
			// the same call.
			while (_finished < _actions.Count && time >= start)
			{
				FiniteTimeAction current = _actions[_finished];
				if (!_currentStarted)
				{
					_currentStarted = true;
					current.Target = Target;
					current.Start();
				}
				float end = start + current.Duration;
				// With durations 0.5 and 1 and t = 0.6, time is 0.9: the first child ends at 0.5
				// and is finished, then the second gets Update(0.4). Division happens only here,
				// where start <= time < end, so the duration is above 0.
				if (time < end)
				{
					current.Update((time - start) / current.Duration);
					return;
				}
				current.Update(1);
				current.Stop();
				_finished++;
				_currentStarted = false;
				start = end;
			}
		}
	}

	/// <summary>
	/// Runs two actions on the same target at once; it lasts as long as the longer one.
	/// </summary>
	public class Spawn : IntervalAction
	{
		private FiniteTimeAction _one;
		private FiniteTimeAction _two;
		private bool _oneDone;
		private bool _twoDone;

		public Spawn(FiniteTimeAction one, FiniteTimeAction two)
			: base(Math.Max(one.Duration, two.Duration))
		{
			_one = one;
			_two = two;
		}

		public override Action Clone()
		{
			return new Spawn((FiniteTimeAction)_one.Clone(), (FiniteTimeAction)_two.Clone());
		}

		public override void Start()
		{
			base.Start();
			_oneDone = false;
			_twoDone = false;
			_one.Target = Target;
			_one.Start();
			_two.Target = Target;
			_two.Start();
		}

		public override void Stop()
		{
			if (!_oneDone)
				_one.Stop();
			if (!_twoDone)
				_two.Stop();
			base.Stop();
		}

		public override void Update(float t)
		{
			_oneDone = Run(_one, t, _oneDone);
			_twoDone = Run(_two, t, _twoDone);
		}

		private bool Run(FiniteTimeAction action, float t, bool done)
		{
			if (done)
				return true;
			// With durations 2 and 1, t = 0.25 is 0.5 s, so the shorter child gets 0.5; from t =
			// 0.5 it gets 1, is stopped and is then skipped.
			float local = action.Duration > 0 ? Math.Min(1, t * Duration / action.Duration) : 1;
			action.Update(local);
			if (local < 1)
				return false;
			action.Stop();
			return true;
		}
	}

	/// <summary>
	/// Runs its action again each time it finishes; it is never done.
	/// </summary>
	public class RepeatForever : Action
	{
		private FiniteTimeAction _other;

		public RepeatForever(FiniteTimeAction other)
		{
			if (other == null)
				throw new ArgumentNullException("other");
			_other = other;
		}

		/// <summary>
		/// The ActionManager never drops this on its own; only RemoveAction,
		/// RemoveAllActionsForTarget or Clear take it out, and these do not call Stop.
		/// </summary>
		public override bool IsDone
		{
			get { return false; }
		}

		public override Action Clone()
		{
			return new RepeatForever((FiniteTimeAction)_other.Clone());
		}

		public override void Start()
		{
			_other.Target = Target;
			_other.Start();
		}

		public override void Stop()
		{
			_other.Stop();
		}

		/// <summary>
		/// Restarting through Start sets an IntervalAction child's elapsed time back to 0, so time
		/// past its end is not carried over: for a 1 s child at 0.98 s, a step of 0.05 finishes it,
		/// and the 0.03 left over is lost.
		/// </summary>
		public override void Step(float dt)
		{
			_other.Step(dt);
			if (_other.IsDone)
			{
				_other.Stop();
				_other.Start();
			}
		}
	}
}
