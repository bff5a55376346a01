using System;
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace RollInTheHole_Vita
{
	/// <summary>
	/// Runs the game's own actions. AddAction starts an action on its target; each tick steps
	/// every action and stops and drops the finished ones. Actions may be added or removed from
	/// inside a running action.
	/// </summary>
	public class ActionManager
	{
		private static ActionManager _instance = new ActionManager();

		private List<Action> _actions = new List<Action>();

		public static ActionManager Instance
		{
			get { return _instance; }
		}

		public void AddAction(Action action, SpriteUV target)
		{
			action.Target = target;
			_actions.Add(action);
			action.Start();
		}

		public void RemoveAction(Action action)
		{
			_actions.Remove(action);
		}

		public void RemoveAllActionsForTarget(SpriteUV target)
		{
			_actions.RemoveAll(a => a.Target == target);
		}

		public void Clear()
		{
			_actions.Clear();
		}

		public void Update(float dt)
		{
			foreach (Action action in _actions.ToArray())
			{
				if (!_actions.Contains(action))
					continue;
				action.Step(dt);
				if (action.IsDone && _actions.Remove(action))
					action.Stop();
			}
		}
	}

	/// <summary>
	/// The game's action clock: OnTick advances the ActionManager by dt.
	/// </summary>
	public class Scheduler
	{
		private static Scheduler _instance = new Scheduler();

		public static Scheduler Instance
		{
			get { return _instance; }
		}

		public void OnTick(float dt)
		{
			ActionManager.Instance.Update(dt);
		}
	}
}
