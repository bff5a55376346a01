/*
 * Drives the round player body: the constructor tunes its Physics2D body, builds a body sprite
 * with a head sprite child, and registers itself as the game node's hero. Each frame, Update maps
 * the physics position and rotation onto the sprites, smooths a head tilt from angular velocity,
 * and calls checkCollisions. That method scans screen children for PlatfromNode contacts to
 * restart on spikes, play impact sounds, squash sprites and spawn surface particles. Flags such as
 * blockSound, block, canBounce and playSoundLocked are set on an event and cleared by delayed
 * CallFunc actions, so they work as cooldowns. Eye animations on head_ come from faceChangeTimer,
 * which reschedules itself, while the changeFace methods replace them with a one-off expression.
 */
using System;
using Math = System.Math;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.Physics2D;


namespace RollInTheHole_Vita
{
	/// <summary>
	/// A BodyNode whose body index is published in the static HEROROUND_BODY_ID so that
	/// checkCollisions can query contacts against it.
	/// </summary>
	public class Heroround : BodyNode
	{
		private static float kPhysicsHeroForceInterval = 0.3f;
		private actualEyesState actualState;
		private bool playSoundLocked;
		public SpriteUV head_;
		private float rotationOld;
		List<SpriteUV> anims = new List<SpriteUV>(10);
		List<SpriteUV> frameSmile1 = new List<SpriteUV>();
		List<SpriteUV> frameSmile2 = new List<SpriteUV>();
		List<SpriteUV> frameFear = new List<SpriteUV>();
		List<SpriteUV> framePain = new List<SpriteUV>();
		List<SpriteUV> frameAll = new List<SpriteUV>();
		private bool canBounce;
		private bool blockSound;
		private string soundId_;
		private bool running;
		/// <summary>
		/// Static, so the last tracked vertical speed is shared by and outlives every Heroround
		/// instance instead of resetting per hero.
		/// </summary>
		private static float oldVelocityY = 0f;

		/// <summary>
		/// Set in the constructor from the physics node's current body index, so it holds the id of
		/// the most recently constructed hero.
		/// </summary>
		public static uint HEROROUND_BODY_ID;
		public List<PlatfromNode> contactList;

		private bool block;
		private int animIndex;
		private int debugChangeAnim;

		public Heroround (PhysicsBody body, GameNode gameNode) : base (body, gameNode)
		{
			// scaleHero sets this back to 0 when the hero is being removed.
			reportContacts = 15;
			
			// The body and its collision shape are both resized to 3x3 physics units; Width is
			// reused below to size the sprite and in Update to place the node.
			Body.Width = new Vector2(3, 3);
			_gameNode._physicNode.changeShapeSize(new Vector2 (3, 3), Body.shapeIndex);
			
			Body.PenetrationRepulse = 0.0f;
			Body.PenetLimit = 0f;
			Body.TangentFriction = 0.9f;
			Body.RestitutionCoeff = 0.09f;
			Body.WakeUpDynamic();
			
			Body.Mass = 3f;
			
			
			_bodyID = _gameNode._physicNode._bodyIndex;
			HEROROUND_BODY_ID = _bodyID;
			
			canBounce = true;

			
			//world anim
			_sprite = SpriteLoader.Create("panda-ship-01");
			Vector2 sizeSprite = new Vector2 ();
			// Pixel size of the sprite box: width times OPENGLSCALE_TRANSLATE, doubled in X. With
			// a scale of 10, the 3x3 body gives a 60x30 box, and the sprite is placed at its half,
			// (30, 15).
			sizeSprite.X = Body.Width.X * OPENGLSCALE_TRANSLATE * 2f;
			sizeSprite.Y = Body.Width.Y * OPENGLSCALE_TRANSLATE; 
			
			_sprite.CenterSprite();
			_sprite.Position = new Vector2(sizeSprite.X / 2f, sizeSprite.Y / 2f);
			
			
			AddChild(_sprite);
			
			// The head is a child of the body sprite, so it inherits the body rotation; Update
			// counter-rotates it.
			head_ = SpriteLoader.Create("panda-ship-02");
			head_.CenterSprite();
			head_.Position = new Vector2(0f, 0f);
			_sprite.AddChild(head_);
			
			// In world 3 an extra sprite is attached to the head, so it turns with the head.
			if(gameNode.worldNumber == 3)
			{
				SpriteUV klosz = SpriteLoader.Create("klosz");
				klosz.CenterSprite();
				head_.AddChild(klosz);
			}
			
			
			
			
			// Update runs every frame from here on, but it only keeps the body awake until OnEnter
			// sets running.
			ScheduleUpdate(0);
			
			gameNode.hero = this;
			prepareAnims();
			// The first eye animation starts after 15 seconds; faceChangeTimer then keeps
			// scheduling itself.
			ActionManager.Instance.AddAction(
				new Sequence(
					new DelayTime(15f),
					new CallFunc(faceChangeTimer)), 
				head_);
			
			contactList = new List<PlatfromNode>(5);
			
		}
		
		/// <summary>
		/// Delayed callback that ends the impact-sound cooldown started in checkCollisions or
		/// OnEnter.
		/// </summary>
		private void unlockSound()
		{
			blockSound = false;
		}
		
		/// <summary>
		/// Walks every child of gameNodeScreen in index order and reacts to each PlatfromNode the
		/// physics node reports as touching the hero, by platform type and by impulse size. The
		/// impulse is read from solverPair[0] rather than looked up per platform.
		/// </summary>
		public void checkCollisions(float dt)
		{
		    for(int i=0;i<_gameNode.gameNodeScreen.Children.Count;i++)
			{
				Node nodetemp = _gameNode.gameNodeScreen.Children[i];
				if(nodetemp is PlatfromNode)
				{
					if(_gameNode._physicNode.QueryContact(HEROROUND_BODY_ID, 
															
					                                      (nodetemp as PlatfromNode)._bodyID))
					{
						
						// Any type containing "spikes" plays the injury sound and restarts the
						// level.
						if((nodetemp as PlatfromNode).type.Contains("spikes") == true)
						{
							SoundSystem.PlaySound("player_injury_04");
							_gameNode.restartLevel();
						}
						
						
						float impulse = _gameNode._physicNode.solverPair[0].GetImpulseNormal();
						
						// Sound bands, each gated by blockSound for 8 seconds: above 30 and below
						// 40, above 100, or above 50 up to 100. The >100 test must come before
						// >50. An impulse of 45 falls in no band and plays nothing.
						if (impulse < 40.0 && impulse > 30.0 
														  && blockSound == false) {
							
							System.Console.WriteLine("IMPULSE: " + impulse);
							
							
							blockSound = true;
							SoundSystem.PlaySound("bez_odbicia");
							// The unlock is attached to the platform's baseSprite, so it runs on
							// that sprite's action timeline.
							ActionManager.Instance.AddAction(
								Sequence.Construct(new DelayTime(8), new CallFunc(unlockSound)),
								(nodetemp as PlatfromNode).baseSprite);
							
							
						}
						else if (impulse > 100.0 && blockSound == false) {
							
							System.Console.WriteLine("IMPULSE: " + impulse);
							
							blockSound = true;
							SoundSystem.PlaySound("duze_odbicie");
							ActionManager.Instance.AddAction(
								Sequence.Construct(new DelayTime(8), new CallFunc(unlockSound)),
								(nodetemp as PlatfromNode).baseSprite);
							
						}						
						else if(blockSound == false && impulse > 50.0)
						{
							
							System.Console.WriteLine("IMPULSE: " + impulse);
							
							blockSound = true;
							SoundSystem.PlaySound("zwykle_odbicie");
							ActionManager.Instance.AddAction(
								Sequence.Construct(new DelayTime(8), new CallFunc(unlockSound)),
								(nodetemp as PlatfromNode).baseSprite);
						}
						
						
						// The squash ignores the sound cooldown; bounceBody has its own canBounce
						// lock.
						if (impulse > 50.0)
						{
							bounceBody();
						}
			
						// Surface effects start above 45, so an impulse between 45 and 50 can
						// spawn particles without a squash.
						if(impulse > 45f)
						{
											
							// Types are compared exactly here, unlike the Contains checks for
							// spikes and bubble. The block flag stops further bursts until unBlock
							// runs, 2 seconds later, or 6 for sand.
							if((nodetemp as PlatfromNode).type.Equals("grass") == true && block == false)
							{
								//ADD PARTICLES
								block = true;
								BRINENEXGrassParticle particle = new BRINENEXGrassParticle(1);
								// The burst sits at the hero node's X plus half the body width in
								// pixels, at the node's Y, and is added at z 1000.
								particle.Position = new Vector2(this.Position.X + Body.width.X/2 * OPENGLSCALE_TRANSLATE, Position.Y);
			
								_gameNode.gameNodeScreen.AddChild (particle, 1000);
								particle.AddParticles(Vector2.Zero);
								ActionManager.Instance.AddAction(
									Sequence.Construct(new DelayTime(2), new CallFunc(unBlock)),
									(nodetemp as PlatfromNode).baseSprite);
							}
							else if((nodetemp as PlatfromNode).type.Equals("sand") == true && block == false)
							{
								//ADD PARTICLES
								block = true;
								BRINENEXSandParticle particle = new BRINENEXSandParticle(1);
								particle.Position = new Vector2(this.Position.X + Body.width.X/2 * OPENGLSCALE_TRANSLATE, Position.Y);
			
								_gameNode.gameNodeScreen.AddChild (particle, 1000);
								particle.AddParticles(Vector2.Zero);
								ActionManager.Instance.AddAction(
									Sequence.Construct(new DelayTime(6), new CallFunc(unBlock)),
									(nodetemp as PlatfromNode).baseSprite);
							}
							else if((nodetemp as PlatfromNode).type.Equals("snow") == true && block == false)
							{
								//ADD PARTICLES
								block = true;
								BRINENEXSnowParticle particle = new BRINENEXSnowParticle(1);
								particle.Position = new Vector2(this.Position.X + Body.width.X/2 * OPENGLSCALE_TRANSLATE, Position.Y);
			
								_gameNode.gameNodeScreen.AddChild (particle, 1000);
								particle.AddParticles(Vector2.Zero);
								ActionManager.Instance.AddAction(
									Sequence.Construct(new DelayTime(2), new CallFunc(unBlock)),
									(nodetemp as PlatfromNode).baseSprite);
							}
							else if((nodetemp as PlatfromNode).type.Equals("star_normal") == true && block == false)
							{
								//ADD PARTICLES
								block = true;
								BRINENEXStarParticle particle = new BRINENEXStarParticle(1);
								particle.Position = new Vector2(this.Position.X + Body.width.X/2 * OPENGLSCALE_TRANSLATE, Position.Y);
			
								_gameNode.gameNodeScreen.AddChild (particle, 1000);
								particle.AddParticles(Vector2.Zero);
								ActionManager.Instance.AddAction(
									Sequence.Construct(new DelayTime(2), new CallFunc(unBlock)),
									(nodetemp as PlatfromNode).baseSprite);
							}
							else if((nodetemp as PlatfromNode).type.Equals("star_hard") == true && block == false)
							{
								//ADD PARTICLES
								block = true;
								BRINENEXParticleStarHard particle = new BRINENEXParticleStarHard(1);
								particle.Position = new Vector2(this.Position.X + Body.width.X/2 * OPENGLSCALE_TRANSLATE, Position.Y);
			
								_gameNode.gameNodeScreen.AddChild (particle, 1000);
								particle.AddParticles(Vector2.Zero);
								ActionManager.Instance.AddAction(
									Sequence.Construct(new DelayTime(2), new CallFunc(unBlock)),
									(nodetemp as PlatfromNode).baseSprite);
							}
							
							
							
							// Tested outside the particle chain and without the block flag, so a
							// bubble platform wobbles on every contact above 45.
							if((nodetemp as PlatfromNode).type.Contains("bubble") == true)
							{
								//changebubble
								Vector2 startScale = new Vector2 (1, 1);
							    // Squash and stretch: 10% wider and flatter, then overshoot the
							    // other way, then settle back to 1. It lasts 0.06+0.07+0.08+0.09 =
							    // 0.30 seconds times period.
							    float period = 1f;
								(nodetemp as PlatfromNode).baseSprite.RunAction(
								    BRINENEXSequence.Construct (
								        new BRINENEXScaleTo (new Vector2 (startScale.X * 1.10f, startScale.Y * 0.90f), 0.06f * period),
								        new BRINENEXScaleTo (new Vector2 (startScale.X * 0.95f, startScale.Y * 1.05f), 0.07f * period),
								        new BRINENEXScaleTo (new Vector2 (startScale.X * 1.05f, startScale.Y * 0.95f), 0.08f * period),
								        new BRINENEXScaleTo (new Vector2 (startScale.X * 1.00f, startScale.Y * 1.00f), 0.09f * period)));
								
							}
						}

						
					}
					
				}
				
				
			}
			
		}
		
		
		/// <summary>
		/// Plays the same 0.30 second squash on the body sprite, then waits 5 seconds before
		/// bounceUnlock allows it again, so squashes are at least about 5.3 seconds apart.
		/// </summary>
		public void bounceBody()
		{
			if(canBounce == true)
			{
				canBounce = false;
				Vector2 startScale = new Vector2 (1, 1);
				int period = 1;
				
				_sprite.RunAction(
								    BRINENEXSequence.Construct (
								        new BRINENEXScaleTo (new Vector2 (startScale.X * 1.10f, startScale.Y * 0.90f), 0.06f * period),
								        new BRINENEXScaleTo (new Vector2 (startScale.X * 0.95f, startScale.Y * 1.05f), 0.07f * period),
								        new BRINENEXScaleTo (new Vector2 (startScale.X * 1.05f, startScale.Y * 0.95f), 0.08f * period),
								        new BRINENEXScaleTo (new Vector2 (startScale.X, startScale.Y), 0.09f * period),
										new BRINENEXDelayTime(5f), 
										new Sce.PlayStation.HighLevel.GameEngine2D.CallFunc(bounceUnlock)));
				
			}
		}
		
		public void bounceUnlock()
		{
			canBounce = true;
		}
		
		private void removeParticles ()
		{
		}
		
		private void unBlock()
		{
			block = false;
		}
		
		
		
		
		public override void Update(float dt)
		{
			
			// The body is forced awake every frame, even before running is set, so it stays
			// simulated.
			Body.Sleep = false;
			Body.WakeUpDynamic();
			
			if(running == true)
			{
				base.Update(dt);
				// Converts physics units to pixels and shifts the origin to the viewport centre,
				// subtracting the full scaled width in X and half the scaled height in Y. These
				// match the sprite offset from the constructor, so the sprite centre lands on the
				// scaled body centre.
				Position = new Vector2(Body.Position.X * OPENGLSCALE_TRANSLATE + (Director.Instance.GL.Context.GetViewport().Width / 2) - Body.Width.X *OPENGLSCALE_TRANSLATE, 
			                       Body.Position.Y * OPENGLSCALE_TRANSLATE + (Director.Instance.GL.Context.GetViewport().Height / 2) - (Body.Width.Y * OPENGLSCALE_TRANSLATE) /2);
				
				// GameEngine2D rotations are unit vectors (cos, sin) rather than angles.
				_sprite.Rotation = new Vector2((float)Math.Cos(Body.Rotation), (float)Math.Sin(Body.Rotation));
				
				
				//head rotation
				float targetRotation = 0.05f * Body.AngularVelocity;
				
				// The tilt target is 0.05 times angular velocity, clamped to ±π/4. For example, an
				// angular velocity of 20 gives 1.0, which is clamped to about 0.785.
				if (targetRotation > Math.PI*0.25f)
				{
					targetRotation = (float)Math.PI*0.25f;
				}
				else if(targetRotation < -(float)Math.PI*0.25f)
				{
					targetRotation = -(float)Math.PI*0.25f;
				}
				
				float smoother = 0.05f;
				// Exponential smoothing that moves 5% toward the target each frame: from 0 toward
				// 0.785, the first frame gives about 0.039.
				rotationOld = targetRotation * smoother + rotationOld * (1 - smoother);
				
				// The parent sprite is already rotated by Body.rotation, so the head's world angle
				// becomes rotationOld, a small smoothed tilt instead of a full spin.
				head_.Rotation = new Vector2((float)Math.Cos(-(Body.rotation-rotationOld)), 
				                             (float)Math.Sin(-(Body.rotation-rotationOld)));
				
				if(Body.sleep == true)
					System.Console.WriteLine("ERROR:1 BODY IS SLEEPING");
				
				
				//changeface fear
				Vector2 velocity = Body.velocity;
				Vector2 gravity = _gameNode._physicNode.gravity;
				// The fear face triggers when moving in the direction of gravity at a speed above
				// 30.
				if((gravity.Y > 0 && velocity.Y > 0) || (gravity.Y < 0 && velocity.Y < 0))
				{
					if(Math.Sqrt(Math.Pow(velocity.X, 2) + Math.Pow(velocity.Y, 2)) > 30)
					{
						changeFaceFear();
					}
				}
				
				//changeeye pain
				float velocityY = Body.velocity.Y;

				
				// Runs after the fear check; velocityY was sampled before collisions could change
				// the body.
				checkCollisions(dt);
				
				
				//pain based on velocity
				if(velocityY < -0.1)
				{
					// oldVelocityY only changes while velocityY is below -0.1; when velocityY
					// drops below the stored value, 0 is stored instead of the sample.
					if(velocityY < oldVelocityY)
					{//acceleration
						
						if(velocityY > 10f)
						{
							changeFacePain();
						}
						
						velocityY = 0f;
					}
					oldVelocityY = velocityY;
				}
				
			}
		}
		
		/// <summary>
		/// Before entering, moves the body by a twentieth of the viewport and up by one body
		/// height. A 960x544 viewport shifts X by -48 and Y by -27.2+3.
		/// </summary>
		public override void OnEnter ()
		{
			Body.Position = new Vector2(Body.Position.X - Director.Instance.GL.Context.GetViewport().Width / 20f,
			                            Body.Position.Y - Director.Instance.GL.Context.GetViewport().Height / 20f + Body.Width.Y);
			
			base.OnEnter ();
			
			// Set after base.OnEnter, so Update only starts syncing sprites once the node is in
			// the scene.
			running = true;
			
			
			
			// Impact sounds stay muted for 8 seconds and particles for 2 seconds, so contacts
			// right after entering stay quiet.
			blockSound = true;
			ActionManager.Instance.AddAction(
				Sequence.Construct(new DelayTime(8), new CallFunc(unlockSound)),
				_sprite);
			
			block = true;
			ActionManager.Instance.AddAction(
				Sequence.Construct(new DelayTime(2), new CallFunc(unBlock)),
				_sprite);
		}
		
		/// <summary>
		/// Takes the hero out of play at pos. Contact reporting and velocity are zeroed, and the
		/// body is made kinematic so physics stops moving it. The node then moves to pos over 1.5
		/// seconds while a scale action runs, followed by removeHero.
		/// </summary>
		public void scaleHero(Vector2 pos)
		{
			reportContacts = 0;
			Body.Velocity = new Vector2(0, 0);
			Body.SetBodyKinematic();
			
			RunAction(new Sce.PlayStation.HighLevel.GameEngine2D.MoveTo (pos, 1.5f));
			
			//Pivot
			Pivot = new Vector2(30, 15);
			
			BRINENEXScaleTo scale = new BRINENEXScaleTo (0.01f, 0.75f, true);
			
			Sce.PlayStation.HighLevel.GameEngine2D.CallFunc removeHeroCall = new Sce.PlayStation.HighLevel.GameEngine2D.CallFunc (removeHero);
			
			Sce.PlayStation.HighLevel.GameEngine2D.Sequence seqScale = new Sce.PlayStation.HighLevel.GameEngine2D.Sequence();
			seqScale.Add(scale);
			seqScale.Add(removeHeroCall);
	
			RunAction (seqScale);
			
		}

		/// <summary>
		/// Final step of scaleHero: hides the node and makes the body static.
		/// </summary>
		private void removeHero()
		{
			Visible = false;
			Body.SetBodyStatic();
		}
		
		
		
		
		//Changing eyes, assume that all actions destroyed
		private void faceChangeTimer()
		{
			// A new Random is created on every call.
			Random rnd = new Random();
			
			anims.Clear();
			
			//use GC to free memory or Update ActionManager.Instance.Update (dt) to free memory
			//call before change as was some weird dependacy with anims
			System.GC.Collect();
			// While paused, nothing is queued, so the self-rescheduling chain stops; it restarts
			// only through a changeFace method's delayed call.
			if(_gameNode._state != GameNode.GameState.PAUSED)
			{
				
				if(actualState == actualEyesState.eye_normal)
				{
					ActionManager.Instance.RemoveAllActionsForTarget(head_);

					// Picks one of two frame groups: indices 2, 3, then 4-7 with 1 as fallback, or
					// 9, 10, then 11-14 with 8. The second frame is sometimes repeated.
					// randomFrame 0 maps to 4/11, 1-2 to 5/12, 3-5 to 6/13, 6 to 7/14, and 7-9 to
					// 1/8.
					if(rnd.Next()%2 == 0)
					{
						anims.Add(frameAll[2]);
						anims.Add(frameAll[3]);
						if(rnd.Next()%2 == 0)
							anims.Add(frameAll[3]);
						
						int randomFrame = rnd.Next()%10;
						if(randomFrame < 1)
							anims.Add(frameAll[4]);
						else if(randomFrame < 3)
							anims.Add(frameAll[5]);
						else if(randomFrame < 6)
							anims.Add(frameAll[6]);
						else if(randomFrame < 7)
							anims.Add(frameAll[7]);
						else anims.Add(frameAll[1]);
					}
					else
					{
						anims.Add(frameAll[9]);
						anims.Add(frameAll[10]);
						if(rnd.Next()%2 == 0)
							anims.Add(frameAll[10]);
						
						int randomFrame = rnd.Next()%10;
						if(randomFrame < 1)
							anims.Add(frameAll[11]);
						else if(randomFrame < 3)
							anims.Add(frameAll[12]);
						else if(randomFrame < 6)
							anims.Add(frameAll[13]);
						else if(randomFrame < 7)
							anims.Add(frameAll[14]);
						else anims.Add(frameAll[8]);
					}
					
					
					BRINENEXAnim anim = new BRINENEXAnim(2.0f, anims);
					ActionManager.Instance.AddAction(anim, head_);
				}
				// Any smile, fear or pain face ends here, so the next tick plays a normal eye
				// animation.
				actualState = actualEyesState.eye_normal;
				
				// Reschedules itself 5 to 24 seconds later, since rnd.Next()%20 yields 0-19; after
				// game over the chain ends.
				if(_gameNode._state != GameNode.GameState.GAMEOVER)
				{
					ActionManager.Instance.AddAction(
						new Sequence(
							new DelayTime(5f+(rnd.Next()%20)),
							new CallFunc(faceChangeTimer)), 
						head_);
				}
			}
		}
		
		/// <summary>
		/// Builds two-frame lists for the smile, fear and pain faces, and frameAll, which holds the
		/// frames numbered 1 to 15 at indices 0 to 14, all hidden.
		/// </summary>
		public void prepareAnims()
		{
			SpriteUV temp;
			
			
			//smile1
			temp = SpriteLoader.Create("panda-ship-17");
			temp.CenterSprite();
			frameSmile1.Add(temp);
			temp = SpriteLoader.Create("panda-ship-09");
			temp.CenterSprite();
			frameSmile1.Add(temp);
			
			//smile2
			temp = SpriteLoader.Create("panda-ship-18");
			temp.CenterSprite();
			frameSmile2.Add(temp);
			temp = SpriteLoader.Create("panda-ship-09");
			temp.CenterSprite();
			frameSmile2.Add(temp);
			
			//fear
			temp = SpriteLoader.Create("panda-ship-16");
			temp.CenterSprite();
			frameFear.Add(temp);
			temp = SpriteLoader.Create("panda-ship-02");
			temp.CenterSprite();
			frameFear.Add(temp);
			
			//pain
			temp = SpriteLoader.Create("panda-ship-19");
			temp.CenterSprite();
			framePain.Add(temp);
			temp = SpriteLoader.Create("panda-ship-02");
			temp.CenterSprite();
			framePain.Add(temp);
			

			
			string textName;
			for(int i=1;i<16; i++)
			{
				// Single digits get a leading zero: i=7 gives "panda-ship-07" and i=12 gives
				// "panda-ship-12", stored at index i-1.
				if(i<10)
				{ textName = String.Format("panda-ship-0{0}", i); } else {textName = String.Format("panda-ship-{0}", i); }
				temp = SpriteLoader.Create(textName);
				temp.CenterSprite();
				temp.Visible = false;
				frameAll.Add(temp);
			}

			
			// anims starts as four copies of the first frame; faceChangeTimer clears it before
			// reuse.
			anims.Add(frameAll[0]);
			anims.Add(frameAll[0]);
			anims.Add(frameAll[0]);
			anims.Add(frameAll[0]);
		}
		
		/// <summary>
		/// Only acts when not already smiling. It removes every head action, including the pending
		/// faceChangeTimer, plays one of two smile animations at random, and queues faceChangeTimer
		/// 10 seconds later to return to normal eyes.
		/// </summary>
		internal void changeFaceSmile()
		{
			Random rnd = new Random();
			if(actualState != actualEyesState.eye_smile)
			{
				ActionManager.Instance.RemoveAllActionsForTarget(head_);
				
				actualState = actualEyesState.eye_smile;
				
				BRINENEXAnim anim;
				if(rnd.Next()%2 == 0)
				{
					anim = new BRINENEXAnim(10f, frameSmile1);
					ActionManager.Instance.AddAction(anim, head_);
				}
				else
				{
					anim = new BRINENEXAnim(10f, frameSmile2);
					ActionManager.Instance.AddAction(anim, head_);
				}
				
				ActionManager.Instance.AddAction(
					new Sequence(
						new DelayTime(10f),
						new CallFunc(faceChangeTimer)), 
					head_);
			}
		}
		
		/// <summary>
		/// Same pattern as changeFaceSmile with the fear frames; repeated calls while already
		/// afraid do nothing, so Update can call it every frame.
		/// </summary>
		internal void changeFaceFear()
		{
			if(actualState != actualEyesState.eye_fear)
			{
				ActionManager.Instance.RemoveAllActionsForTarget(head_);
				
				actualState = actualEyesState.eye_fear;
				BRINENEXAnim anim = new BRINENEXAnim(10f, frameFear);
				ActionManager.Instance.AddAction(anim, head_);
				
				ActionManager.Instance.AddAction(
					new Sequence(
						new DelayTime(10f),
						new CallFunc(faceChangeTimer)), 
					head_);
			}
		}
		
		/// <summary>
		/// Same pattern with the pain frames, guarded so a repeated call keeps the running
		/// animation.
		/// </summary>
		internal void changeFacePain()
		{
			if(actualState != actualEyesState.eye_pain)
			{
				ActionManager.Instance.RemoveAllActionsForTarget(head_);
				
				actualState = actualEyesState.eye_pain;
				BRINENEXAnim anim = new BRINENEXAnim(10f, framePain);
				ActionManager.Instance.AddAction(anim, head_);
				
				ActionManager.Instance.AddAction(
					new Sequence(
						new DelayTime(10f),
						new CallFunc(faceChangeTimer)), 
					head_);
			}
		}
		
		/// <summary>
		/// Exit is handled before the lock check, so it always stops the current soundId_ and plays
		/// the end sound. A bounce plays a sound two times in three (Next()%3 &gt; 0) and then
		/// locks for 3 seconds.
		/// </summary>
		public void playSound(sounds sound)
		{
			if(sound == sounds.Exit)
			{
				SoundSystem.Stop(soundId_);
				SoundSystem.PlaySound("yuhu_end");
			}
			
			
			if(playSoundLocked)
				return;
			
			if(sound == sounds.Bounce)
			{
				Random rnd = new Random();
				if(rnd.Next()%3 > 0)
				{
					playSoundLocked = true;
					
					// randSound 0-2 picks the first clip, 3-5 the second, and 6 the third.
					int randSound = rnd.Next()%7;
					if(randSound < 3)
						soundId_ = "yuhu_02";
					else if(randSound < 6)
						soundId_ = "yuhu_03";
					else if(randSound < 7)
						soundId_ = "yuhu_09";
					
					SoundSystem.PlaySound(soundId_);
				}	
			}
			
			
			
			// Reached while locked only right after a new bounce sound, because a call that finds
			// the lock already set returns early, so one unlock is queued per sound.
			if(playSoundLocked)
			{
				ActionManager.Instance.AddAction(
					Sequence.Construct(new DelayTime(3), new CallFunc(ulockPlaySound)),
				_sprite );
			}
			
		}
		
		public void ulockPlaySound()
		{
			playSoundLocked = false;
		}
	}
}
