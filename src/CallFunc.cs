using System;

namespace RollInTheHole_Vita
{
	/// <summary>
	/// Calls a method with no argument when it starts.
	/// </summary>
	public class CallFunc : InstantAction
	{
		private CallFuncNoArgs _func;

		public CallFunc(CallFuncNoArgs func)
		{
			_func = func;
		}

		public override Action Clone()
		{
			return new CallFunc(_func);
		}

		public override void Start()
		{
			_func();
		}
	}

	/// <summary>
	/// Calls a method with the target sprite as the sender when it starts.
	/// </summary>
	public class CallFuncN : InstantAction
	{
		private CallFuncSender _func;

		public CallFuncN(CallFuncSender func)
		{
			_func = func;
		}

		public override Action Clone()
		{
			return new CallFuncN(_func);
		}

		public override void Start()
		{
			_func(Target);
		}
	}

	/// <summary>
	/// Calls a method with the target sprite and the given data when it starts.
	/// </summary>
	public class CallFuncND : InstantAction
	{
		private CallFuncSenderData _func;
		private object _data;

		public CallFuncND(CallFuncSenderData func, object data)
		{
			_func = func;
			_data = data;
		}

		public override Action Clone()
		{
			return new CallFuncND(_func, _data);
		}

		public override void Start()
		{
			_func(Target, _data);
		}
	}
}
