/*
 * Wraps three GameEngine2D actions with fixed behaviour: a scale tween with linear easing that by
 * default multiplies the node's scale, a delay whose duration is set again after the base
 * constructor, and a sequence builder whose result keeps the derived type. Each scale constructor
 * attaches its own getter and setter to the target node's Scale, so the tween reads and writes
 * that property directly.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace RollInTheHole_Vita
{
  public class BRINENEXScaleTo : Sce.PlayStation.HighLevel.GameEngine2D.ScaleTo {
    public BRINENEXScaleTo(Vector2 target,float duration, bool isRelative=true) : base(target,duration) {
      // Linear easing replaces the base tween curve, so at half the duration the scale is half way
      // to its goal.
      Tween = t => { return Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear(t);};
      this.TargetValue = target; 
      this.Duration = duration;
      
      // When relative, the target multiplies the current scale (a factor) rather than replacing it.
      IsRelative = isRelative;
      Get = () => Target.Scale;
      Set = value => Target.Scale = value;
      
    }

    /// <summary>
    /// Uniform form: a target of 2 becomes (2,2), which doubles both axes when relative.
    /// </summary>
    public BRINENEXScaleTo (float target, float duration, bool isRelative=true) : base(new Vector2(target,target),duration) {
      Tween = t => { return Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear(t);};
      this.TargetValue = new Vector2(target,target); 
      this.Duration = duration;

      IsRelative = isRelative;
      Get = () => Target.Scale;
      Set = value => Target.Scale = value;

     } 
  }
  public class BRINENEXDelayTime : Sce.PlayStation.HighLevel.GameEngine2D.DelayTime {
    public BRINENEXDelayTime(float duration) : base(duration) {
	    this.Duration = duration;
	  }
  }
  
  public class BRINENEXSequence : Sce.PlayStation.HighLevel.GameEngine2D.Sequence {
    public BRINENEXSequence() : base() {}
    
    /// <summary>
    /// Hides Sequence.Construct so the result is typed as BRINENEXSequence. Fewer than two actions is
    /// rejected, the same as the base rule.
    /// </summary>
    public static new BRINENEXSequence Construct(params ActionBase[] actions)  {
      if (actions == null)
        throw new ArgumentNullException("actions");
      if (actions.Length < 2)
        throw new ArgumentException("Must construct sequence with at least 2 actions", "actions");

      BRINENEXSequence sequence = new BRINENEXSequence();

      // Actions are added in array order.
      for (int i = 0; i < actions.Length; i++)
         sequence.Add(actions[i]);
      return sequence;
    }
  }
  
}
