/*
 * Frame-by-frame animations driven as interval actions. BRINENEXAnim copies each frame's UV onto a
 * single target sprite, while Animation switches visibility among separate sprites and never
 * touches Target. Both split the duration evenly among the frames.
 */
using System;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core.Environment;
using System.Collections.Generic;

namespace RollInTheHole_Vita
{
	class BRINENEXAnim :IntervalAction
	{
		public List<SpriteUV> frames;
		public float frameStep;
		public int actualFrame;
		
		public BRINENEXAnim (float duration, List<SpriteUV> frames_) :
			base(duration)
		{
			frames = frames_;
			frameStep = 1.0f / frames.Count;
			actualFrame = 0;
		}
		
		public override void Start ()
		{
			base.Start ();
			// Recomputed so a frame list that changed size after construction still divides the
			// time evenly.
			frameStep = 1.0f / frames.Count;
			actualFrame = 0;
			Target.UV = frames[actualFrame].UV;
		}
		
		public override void Update (float t)
		{
			// With 4 frames, frameStep is 0.25, so t = 0.3 advances from frame 0 to 1. At most one
			// frame advances per call, and the index stops at the last frame.
			if(t > frameStep * (actualFrame + 1) && actualFrame < frames.Count - 1) {
			    	actualFrame++;
					Target.UV = frames[actualFrame].UV;
			}
		}
		
		public override Action Clone ()
		{
			return new BRINENEXAnim(Duration, frames);
		}
	}
	
	class Animation : IntervalAction
	{
		public List<SpriteUV> frames;
		public float frameStep;
		public int actualFrame;
		
		public Animation (float duration, List<SpriteUV> frames_) :
			base(duration)
		{
			frames = frames_;
			frameStep = 1.0f / frames.Count;
			actualFrame = 0;
		}

		public override void Stop ()
		{
			foreach(SpriteUV frame in frames ) {
			    frame.Visible = false;
			}
			base.Stop ();
		}
		
		public override void Start ()
		{
			base.Start ();
			frameStep = 1.0f / frames.Count;
			actualFrame = 0;
			// A previous run leaves the last frame visible, so it is hidden before frame 0 is
			// shown on restart.
			frames[frames.Count - 1].Visible = false;
			frames[actualFrame].Visible = true;
		}
		
		public override void Update (float t)
		{
			if(t > frameStep * (actualFrame + 1) && actualFrame < frames.Count - 1) {
			    frames[actualFrame].Visible = false;
			    	actualFrame++;
			    frames[actualFrame].Visible = true;
			}
		}
		
		public override Action Clone ()
		{
			// The clone receives the same list reference, so both actions toggle the same sprites.
			return new Animation(Duration, frames);
		}
	
	}
}
