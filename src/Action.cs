/*
 * Timed actions for GameEngine2D nodes: relative rotation, bouncing jumps, blinking, fades and
 * easing wrappers. Each IntervalAction subclass gets a normalized time t from 0 to 1 in Update and
 * writes straight to its Target's rotation, position, visibility or color. Actions that offset
 * from the node's starting state capture it in Start, so Start must run before the first Update.
 * The easing classes wrap another IntervalAction, forward Start and Stop to it, and remap t
 * through a curve before calling its Update; they throw on Clone and Reverse.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;



namespace RollInTheHole_Vita
{
	/// <summary>
	/// Rotation is a Vector2 direction here, so the turn is given as a vector offset added to the
	/// starting direction rather than as an angle.
	/// </summary>
	public class RotateBy : IntervalAction
	{
		
		private Vector2 _angle;
		private Vector2 _startAngle;
		private Vector2 _tempAngle;
		
		public RotateBy (float duration, Vector2 angle): base(duration)
		{
			_angle = angle;
		}
		
		public override Action Clone(){
			return new RotateBy (Duration, _angle);
		}
		
		public override Action Reverse ()
		{
			return new RotateBy(Duration, -_angle);
		}
		
		public override void Start ()
		{
			base.Start ();
			_startAngle = Target.Rotation;	
		}
		
		public override void Update (float t)
		{
			// The goal is the start plus the offset, normalized. For a start of (1,0) and _angle
			// (0,1), the sum (1,1) normalizes to about (0.707, 0.707), a 45 degree turn reached at
			// t = 1.
			_tempAngle = _startAngle + _angle;
			Target.Rotation = Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.LerpUnitVectors(_startAngle, _tempAngle.Normalize(), t);
		}
	}
	public class JumpBy : IntervalAction
	{
		protected Vector2 _startPosition;
		protected Vector2 _delta;		
		private float _height;
		private int _jumps;
		
		public JumpBy (float duration, Vector2 position, float height, int jumps): base(duration)
		{
			_delta = position;
			_height = height;
			_jumps = jumps;
		}
		
		public override Action Clone(){
			return new JumpBy (Duration, _delta, _height, _jumps);
		}
		
		public override void Start ()
		{
			base.Start ();
			// Captured once per run so that each Update offsets from the same origin instead of
			// accumulating.
			_startPosition = Target.Position;
		}
		
		public override void Update (float t)
		{
		    //Jump to time by specified height
			float y = _height * (float)System.Math.Abs(System.Math.Sin(t * (float)System.Math.PI * _jumps));
			
			//Nx position to jump to time
			y += _delta.Y * t;
			
			// Example with 2 jumps: at t = 0.25 the sine term is 1, so the node is a full _height
			// above the straight path. At t = 0.5 it is back on the path, and at t = 1 it lands at
			// the start plus _delta.
			float x = _delta.X * t;
			Target.Position = new Vector2(_startPosition.X + x, _startPosition.Y + y);
			
		}
		
		public override Action Reverse ()
		{
			return new JumpBy(Duration, new Vector2(-_delta.X, -_delta.Y), _height, _jumps);
		}
	}
	public class Blink : IntervalAction
	{
		
		private uint _times;
		
		public Blink (float duration, uint times): base (duration)
		{
			_times = times;
		}
		
		public override Action Clone(){
			return new Blink(Duration, _times);
		}
		
		public override void Update (float t)
		{	
			// Each of the _times slices is hidden for its first half and shown for its second.
			// With 4 blinks the slice is 0.25, so t = 0.1 hides the target and t = 0.2 (m = 0.2 >
			// 0.125) shows it.
			float slice = 1.0f / _times;
			//Find time of current "blink"
			float m = t % slice;
			Target.Visible = m > slice / 2;
		}
		
		public override Action Reverse ()
		{
			// A blink pattern looks the same played backwards, so a copy serves as the reverse.
			return Clone() as Blink;
		}
	}
	public class FadeIn : IntervalAction
	{
		
		public FadeIn (float duration): base(duration)
		{
		}
		
		/// <summary>
		/// All four channels, alpha included, equal t, since the 255s cancel.
		/// </summary>
		public override void Update (float t)
		{
			Target.Color = new Vector4(255*t/255,255*t/255,255*t/255,255*t/255);
		}
		
		public override Action Reverse ()
		{
			return new FadeOut(Duration);
		}
		
		public override Action Clone(){
			return new FadeIn(Duration);
		}
	}
	public class FadeOut : IntervalAction
	{
		
		public FadeOut (float duration): base(duration)
		{
		}
		
		public override void Update (float t)
		{
			// All four channels fall from 1 at t = 0 to 0 at t = 1, mirroring FadeIn.
			Target.Color = new Vector4(1*(1-t),1*(1-t),1*(1-t),1*(1-t));
		}
		
		public override Action Reverse ()
		{
			return new FadeIn(Duration);
		}
		
		public override Action Clone(){
			return new FadeOut(Duration);
		}
	}
	/// <summary>
	/// Takes the wrapped action's duration and passes t through unchanged, so the pair runs as one
	/// action; subclasses override Update to bend t first.
	/// </summary>
	public class EaseAction : IntervalAction
	{
		public static float M_PI_X_2 = FMath.PI * 2;
		
		protected IntervalAction other;
		
		public override Action Clone(){
			throw new System.InvalidOperationException("Can't clone a " + this.ToString());
		}
		
		public static EaseAction action(IntervalAction action)  
		{  
			return new EaseAction(action);
		}
		
		protected EaseAction(IntervalAction action) : base(action.Duration)
		{
			other = action;
			Target = action.Target;
		}
		
		public override void  Start()
		{
			base.Start();
			// The action manager assigns Target to the wrapper, so it is copied to the inner
			// action before that action starts and reads the node's initial state.
			other.Target = this.Target;
			other.Start();
		}
		
		public override void Stop()
		{
			other.Stop();
			base.Stop();
		}
		
		public override void Update(float t)
		{
			other.Update(t);
		}
		
		public override Action Reverse()
		{
			throw new System.InvalidOperationException("Can't reverse a " + this.ToString());
		}
	}
	
	public class EaseExponentialIn : EaseAction
	{
		public static EaseExponentialIn action(IntervalAction action)  
		{  
			return new EaseExponentialIn(action);
		}
		
		public EaseExponentialIn(IntervalAction action) : base(action)
		{
		}
		
		public override Action Clone(){
			throw new System.InvalidOperationException("Can't reverse a " + this.ToString());
		}
		
		public override void Update(float t)
		{
		    // Gives 0 at t = 0. Elsewhere it is 2^(10(t-1)) minus 0.001, so t = 0.5 gives about
		    // 0.0303 and t = 1 gives 0.999.
		    other.Update((float)(t == 0 ? 0 : System.Math.Pow(2, 10 * (t / 1 - 1)) - 1 * 0.001f));
		}
		
		public IntervalAction reverse()
		{
			throw new System.InvalidOperationException("Can't reverse a " + this.ToString());
		}
	}
	public class EaseExponentialOut : EaseAction
	{
		public static EaseExponentialOut action(IntervalAction action)  
		{  
			return new EaseExponentialOut(action);
		}
			
		public EaseExponentialOut(IntervalAction action) : base(action)
		{
		}
		
		public override Action Clone(){
			throw new System.InvalidOperationException("Can't reverse a " + this.ToString());
		}
		
		public override void Update(float t)
		{
		    // t = 1 is pinned to exactly 1. t = 0.5 gives 1 - 2^-5 = 0.96875 and t = 0 gives 0, so
		    // most of the progress happens early.
		    other.Update((float)(t == 1 ? 1 : -System.Math.Pow(2, -10 * t) + 1));
		}
		
		public IntervalAction reverse()
		{
			throw new System.InvalidOperationException("Can't reverse a " + this.ToString());
		}
	}
	public class EaseSineIn : EaseAction
	{
		public static EaseSineIn action(IntervalAction action)  
		{  
			return new EaseSineIn(action);
		}
		
		public EaseSineIn(IntervalAction action) : base(action)
		{
		}
		
		public override Action Clone(){
			throw new System.InvalidOperationException("Can't reverse a " + this.ToString());
		}
		
		public override void Update( float t)
		{
			// 1 - cos(t·π/2): t = 0.5 gives about 0.293, starting slowly and reaching 1 at t = 1.
			other.Update(-1 * (float)System.Math.Cos(t * (float)System.Math.PI / 2.0f) + 1);
		}
		
		public IntervalAction reverse()
		{
			throw new System.InvalidOperationException("Can't reverse a " + ToString());
		}
	}
	public class EaseSineInOut : EaseAction
	{
		
		public  EaseSineInOut action(IntervalAction action)  
		{  
			return new EaseSineInOut(action);
		}
		
		public EaseSineInOut(IntervalAction action) : base(action)
		{
			// Besides the base constructor's work, also hands the target to the inner action at
			// construction time.
			this.other = action;
			this.Target = action.Target;
			this.other.Target = action.Target;
		}
		
		public override Action Clone(){
			throw new System.InvalidOperationException("Can't reverse a " + ToString());
		}
		
		public override void Update(float t)
		{
			// Half-cosine from 0 to 1: t = 0.25 gives about 0.146 and t = 0.5 gives exactly 0.5,
			// symmetric about the midpoint.
			other.Update(-0.5f * ((float)System.Math.Cos(System.Math.PI * t) - 1));
		}
		
		public IntervalAction reverse()
		{
			throw new System.InvalidOperationException("Can't reverse a " + this.ToString());
		}
	}
	public class EaseSineOut : EaseAction
	{
		public  EaseSineOut action(IntervalAction action)  
		{  
			return new EaseSineOut(action);
		}
		
		public EaseSineOut(IntervalAction action) : base(action)
		{
			this.other = action;
			this.Target = action.Target;
			this.other.Target = action.Target;
		}
		
		public override Action Clone(){
			throw new System.InvalidOperationException("Can't reverse a " + this.ToString());
		}
		
		public override void Update(float t)
		{
			// sin(t·π/2): t = 0.5 gives about 0.707, fast at first and flattening as t nears 1.
			other.Update((float)System.Math.Sin(t * (float)System.Math.PI / 2));
		}
		
		public IntervalAction reverse()
		{
			throw new System.InvalidOperationException("Can't reverse a " + this.ToString());
		}
	}
}
