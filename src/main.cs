/*
 * Builds two scenes: a settings screen and an intro screen. The settings buttons open web pages
 * from a string cache, toggle and save music and control preferences, and lead to credits or back
 * to the menu. The intro scrolls a wide image to looping music and then moves on to the game node.
 * Both constructors read the viewport size before laying anything out, and call ScheduleUpdate so
 * that Update polls input every frame. Music state is shared through SoundSystem: the old
 * BGMPlayer is stopped and disposed before a new player replaces it, and isMute picks volume 0 or
 * 1. Each scene change is a half-second linear fade, skipped while a transition scene is current
 * so that repeated input does not stack fades.
 */
#define DEBUG
#define TRACE 

using System.Xml.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using System.Collections.Generic;
using System;
using Math = Sce.PlayStation.HighLevel.GameEngine2D.Base.Math;



namespace RollInTheHole_Vita
{
    public class SettingsScene : Scene
    {	
	
		/// <summary>
		/// Both values are set from the viewport in the constructor; every button position below is
		/// an offset from their halves.
		/// </summary>
		public static float WIDTH 	= 0;
		public static float HEIGHT	= 0;
		
        /// <summary>
        /// Both sound sprites sit on the sound button, and exactly one of them is visible, matching
        /// Common.IsMusicOn.
        /// </summary>
        private SpriteUV 	soundSpr;
		private SpriteUV 	soundSprOff;
		
		private SpriteUV 	touchSprite;
		private SpriteUV 	tiltSprite;
		
        public override void OnEnter() 
    	{
        	base.OnEnter();
        	// Registers this scene and its children for disposal on exit, so the sprites, labels
        	// and font map built below are released when the director replaces the scene.
        	RegisterDisposeOnExitRecursive();
    	}

        public SettingsScene()
        {	
			System.GC.Collect();
			WIDTH = Director.Instance.GL.Context.GetViewport().Width;
            HEIGHT = Director.Instance.GL.Context.GetViewport().Height;
			Camera.SetViewFromViewport();
			SpriteTile background = Support.SpriteFromFile(@"Application/data/Backgrounds/main_menu_bg.png");
            background.Position = new Vector2(WIDTH / 2, HEIGHT / 2);
            background.CenterSprite();
            // The larger axis ratio makes the background cover the whole viewport, cropping the
            // other axis. For a 960x544 viewport and an 800x480 image, max(1.2, 1.133) gives 1.2.
            float scaleX = FMath.Max((float)(WIDTH / background.Quad.X.X), (float)(HEIGHT / background.Quad.Y.Y));
            background.Scale = new Vector2(scaleX, scaleX);
            AddChild(background);
			
			Font fontCasual = new Font("/Application/data/Fonts/Dion.ttf", 30, FontStyle.Italic);
            // All the labels below share this one font map.
            FontMap fontMap = new FontMap(fontCasual, 512);
			
			Label verLabel = new Label();
			verLabel.FontMap = fontMap;
			verLabel.Position = Vector2.Zero;
			verLabel.Text = "ver. 1.0";
			// The bounds are measured from the text, so Text must be set before this offset is
			// applied.
			verLabel.Position += new Vector2(verLabel.GetlContentLocalBounds().Size.X/2,10);
			
			AddChild(verLabel, 100);
			
			//TOS
			BRINENEXButton tos = new BRINENEXButton("small_button");
			tos.Clicked += delegate(object sender, EventArgs e) 
			{
				// The link is looked up at click time, so the cache must hold the key by then, not
				// when the scene is built.
				Shell.Action action = Shell.Action.BrowserAction(Strings.StringsCache["TOS_LINK"]);
				Shell.Execute(ref action);
   			};
			Label tosLabel = new Label();
			tosLabel.FontMap = fontMap;
			tosLabel.Text = Strings.StringsCache["TOS_TEXT"];
			// Offsetting by minus half the text bounds centers the label on the button's origin.
			tosLabel.Position = new Vector2(-tosLabel.GetlContentLocalBounds().Size.X/2, -tosLabel.GetlContentLocalBounds().Size.Y/2);
			tos.AddChild(tosLabel);
			AddChild(tos);
			
			//EULA
			BRINENEXButton eula = new BRINENEXButton("small_button");
			eula.Clicked += delegate(object sender, EventArgs e) 
			{
				Shell.Action action = Shell.Action.BrowserAction(Strings.StringsCache["EULA_LINK"]);
				Shell.Execute(ref action);
   			};
			Label eulaLabel = new Label();
			eulaLabel.FontMap = fontMap;
			eulaLabel.Text = Strings.StringsCache["EULA_TEXT"];
			eulaLabel.Position = new Vector2(-eulaLabel.GetlContentLocalBounds().Size.X/2, -eulaLabel.GetlContentLocalBounds().Size.Y/2);
			eula.AddChild(eulaLabel);
			AddChild(eula);
			
			//PRIVACY POLICY
			BRINENEXButton privacy = new BRINENEXButton("small_button");
			privacy.Clicked += delegate(object sender, EventArgs e) 
			{
				Shell.Action action = Shell.Action.BrowserAction(Strings.StringsCache["PRIVACY_LINK"]);
				Shell.Execute(ref action);
   			};
			Label priLabel = new Label();
			priLabel.FontMap = fontMap;
			priLabel.Text = Strings.StringsCache["PRIVACY_TEXT"];
			priLabel.Position = new Vector2(-priLabel.GetlContentLocalBounds().Size.X/2, -priLabel.GetlContentLocalBounds().Size.Y/2);
			privacy.AddChild(priLabel);
			AddChild(privacy);
			
			// SOUNDS
			BRINENEXButton sound = new BRINENEXButton("small_button");
			sound.Clicked += delegate(object sender, EventArgs e) 
			{
				// The saved flag decides which way the toggle goes; the sprites only follow it.
				if (Common.IsMusicOn()) 
				{
					soundSprOff.Visible = true;
					soundSpr.Visible	= false;
				
					Common.SaveMusic(false);
					SoundSystem.isMute = true;
					SoundSystem.BGMPlayer.Stop();
				} else
				{
					soundSpr.	Visible	= true;
					soundSprOff.Visible = false;
				
					Common.SaveMusic(true);
					SoundSystem.isMute = false;
				
					// The existing player is stopped and disposed before it is replaced, so two
					// players do not overlap.
					if(SoundSystem.BGMPlayer != null){
						SoundSystem.BGMPlayer.Stop();
                		SoundSystem.BGMPlayer.Dispose();
				}
				// A new looping player is created every time music is switched back on.
				Bgm bgm = new Bgm(@"/Application/data/sounds/lost_lollipop_03.mp3");
                SoundSystem.BGMPlayer = bgm.CreatePlayer();
                SoundSystem.BGMPlayer.Loop = true;
				if(SoundSystem.isMute){
					SoundSystem.BGMPlayer.Volume = 0;
				}else{
					SoundSystem.BGMPlayer.Volume = 1;	
				}
                SoundSystem.BGMPlayer.Play();
				}
   			};
					
			AddChild(sound);
			// The handler above reads these fields only when clicked, which is after they are
			// assigned here.
			soundSpr 	= SpriteLoader.Create("sound_on");
			soundSpr.CenterSprite();
			sound.AddChild(soundSpr);
			soundSprOff = SpriteLoader.Create("sound_off");
			soundSprOff.CenterSprite();
			sound.AddChild(soundSprOff);
			
			// The starting visibility mirrors the saved flag, in the same way as the click
			// handler.
			if (Common.IsMusicOn()) {
				soundSprOff.Visible = false;
				soundSpr.Visible	= true;
			}
			else 
			{
				soundSpr.Visible	= false;
				soundSprOff.Visible = true;
			}
		
			// SENSORS CONTROLLER		
			BRINENEXButton controllerSensor = new BRINENEXButton("small_button");
			controllerSensor.Clicked += delegate(object sender, EventArgs e) 
			{
				// Toggles between the two control types, saves the choice, and gives white to the
				// selected icon and the fixed tint vector to the other.
				if (Common.ControlsType() == Hud.ControlType.TOUCH) 
				{
					Common.SaveControls(Hud.ControlType.TILT);
					touchSprite.Color = new Vector4(0.47058824f, 0.47058824f, 0.47058824f, 0.78431374f);
					tiltSprite.Color = Colors.White;
				} else
				{
					Common.SaveControls(Hud.ControlType.TOUCH);
					tiltSprite.Color  = new Vector4(0.47058824f, 0.47058824f, 0.47058824f, 0.78431374f);
					touchSprite.Color = Colors.White;
		
				}
   			};
			
			AddChild(controllerSensor, 5);
			touchSprite = SpriteLoader.Create("touch");
			// A pivot x of 1.3 places the touch icon left of the button's origin; the -0.1 pivot
			// below places the tilt icon to its right.
			touchSprite.CenterSprite(new Vector2(1.3f, 0.5f));
			controllerSensor.AddChild(touchSprite);
			tiltSprite = SpriteLoader.Create("tilt");
			tiltSprite.CenterSprite(new Vector2(-0.1f, 0.5f));
			controllerSensor.AddChild(tiltSprite);
			
			// The initial tint follows the saved control type, with the same colors the click
			// handler uses.
			if (Common.ControlsType() == Hud.ControlType.TOUCH)
			{
				tiltSprite.Color = new Vector4(0.47058824f, 0.47058824f, 0.47058824f, 0.78431374f);
				touchSprite.Color = Colors.White;
			}
			else
			{
				touchSprite.Color  = new Vector4(0.47058824f, 0.47058824f, 0.47058824f, 0.78431374f);
				tiltSprite.Color = Colors.White;
			}
			
			// CREDITS					
			BRINENEXButton credits = new BRINENEXButton("small_button");
			credits.Clicked += delegate(object sender, EventArgs e) 
			{
				// Ignores clicks while a fade is already running, so only one replacement is
				// queued.
				if (!Director.Instance.CurrentScene.IsTransitionScene())
				{	
					
            		Director.Instance.ReplaceScene(new TransitionSolidFade(new GameNode(1, 0)) 
                        { Duration = 0.5f, Tween = x => Math.Linear(x) });
				}
   			};
			AddChild(credits);
			SpriteUV creditsSprite = SpriteLoader.Create("credits");
			creditsSprite.CenterSprite();
			credits.AddChild(creditsSprite);
			
			// VISIT US					
			BRINENEXButton visitUs = new BRINENEXButton("small_button");
			visitUs.Clicked += delegate(object sender, EventArgs e) 
			{
				Shell.Action action = Shell.Action.BrowserAction("http://www.studio.example");
				Shell.Execute(ref action);
   			};
			AddChild(visitUs);
			SpriteUV visitSprite = SpriteLoader.Create("www");
			visitSprite.CenterSprite();
			visitUs.AddChild(visitSprite);
			
			// BACK TO MAINMENU
    		BRINENEXButton backBtn = new BRINENEXButton("back");
			// Placed 30 units in from the left edge and 30 below the top.
			backBtn.Position = new Vector2(30, HEIGHT - 30);
			backBtn.Clicked += delegate(object sender, EventArgs e) 
			{
				if (!Director.Instance.CurrentScene.IsTransitionScene())
				{
            		Director.Instance.ReplaceScene(new TransitionSolidFade(new MenuScene()) 
                        { Duration = 0.5f, Tween = x => Math.Linear(x) });
				}
   			};
			
			
			// The buttons form columns at x = W/2-260, W/2-180 and W/2-100, with rows 80 apart. On
			// a 960x544 viewport, the sound button lands at (220, 292).
			sound.Position 			= new Vector2(WIDTH / 2 - 260, HEIGHT / 2 + 20);
			controllerSensor.Position = new Vector2(WIDTH / 2 - 260, HEIGHT / 2 - 60);
			
			credits.Position		= new Vector2(WIDTH / 2 - 100, HEIGHT / 2 + 20);
			visitUs.Position		= new Vector2(WIDTH / 2 - 100, HEIGHT / 2 - 60);
			
			tos.Position			= new Vector2(WIDTH / 2 - 100, HEIGHT / 2 - 140);
			eula.Position			= new Vector2(WIDTH / 2 - 260, HEIGHT / 2 - 140);
			privacy.Position		= new Vector2(WIDTH / 2 - 180, HEIGHT / 2 - 220);
			
			AddChild(backBtn);
            // Interval 0 runs Update every frame.
            ScheduleUpdate(0);
		}
		
		public override void Update(float dt) 
    	{
        	base.Update(dt);
			BRINENEXButton.handleInput();
			
			// The comparison takes the whole button mask, so this matches only when Back is the
			// sole button held; Back pressed with any other button does nothing.
			if (GamePad.GetData(0).Buttons == GamePadButtons.Back)
			{
   				if (!Director.Instance.CurrentScene.IsTransitionScene())
				{
            		Director.Instance.ReplaceScene(new TransitionSolidFade(new MenuScene()) 
                        { Duration = 0.5f, Tween = x => Math.Linear(x) });
				}
			}
		}
		
	}
	
/// <summary>
/// Plays intro music and scrolls a strip for 15 seconds, then changes scene. Any touch, or Back
/// alone, changes scene early.
/// </summary>
public class VideoScene : Scene
    {	
		private static float WIDTH 	= 0;
		private static float HEIGHT	= 0;
		
        private SpriteUV intro;
		/// <summary>
		/// Refreshed on entry and on every Update; only the latest frame's touches are held.
		/// </summary>
		public static List<TouchData> _touchData  = new List<TouchData>();
		
        public override void OnEnter() 
    	{
        	base.OnEnter();
        	RegisterDisposeOnExitRecursive();
			_touchData	  = Touch.GetData(0);
    	}
        public VideoScene()
        {
			// Stops and frees any player left by the previous scene before this scene's music is
			// created.
			if (SoundSystem.BGMPlayer != null)
			{
				SoundSystem.BGMPlayer.Stop();
				SoundSystem.BGMPlayer.Dispose();
			}
			System.GC.Collect();
						
			Bgm bgm = new Bgm(@"/Application/data/sounds/intro -.mp3");
       		SoundSystem.BGMPlayer = bgm.CreatePlayer();
        	SoundSystem.BGMPlayer.Loop = true;
			if(SoundSystem.isMute){
				SoundSystem.BGMPlayer.Volume = 0;
			}else{
				SoundSystem.BGMPlayer.Volume = 1;
				}
        	SoundSystem.BGMPlayer.Play();
			
			WIDTH = Director.Instance.GL.Context.GetViewport().Width;
            HEIGHT = Director.Instance.GL.Context.GetViewport().Height;
			Camera.SetViewFromViewport();
			intro = Support.SpriteUVFromFile(@"Application/data/Backgrounds/intro_pasek.png");
			// With the left-middle pivot set below, the strip's left edge sits at x = 0, centered
			// vertically.
			intro.Position = new Vector2(0, HEIGHT / 2);
            intro.CenterSprite(new Vector2(0, 0.5f));
            // Uses the same cover scaling as the settings background.
            float scaleX = FMath.Max((float)(WIDTH / intro.Quad.X.X), (float)(HEIGHT / intro.Quad.Y.Y));
            intro.Scale = new Vector2(scaleX, scaleX);
            AddChild(intro);
			
			// Linearly moves the strip to x = -Quad.S.X/2 over 15 seconds, keeping y. A 2000-wide
			// quad ends at x = -1000.
			Sce.PlayStation.HighLevel.GameEngine2D.MoveTo movie = new Sce.PlayStation.HighLevel.GameEngine2D.MoveTo(new Vector2(intro.Position.X - intro.Quad.S.X / 2, intro.Position.Y), 15f);
            movie.Tween = t => Math.Linear(t);
			intro.RunAction(movie);
			// Runs at the same time as the move, with a matching 15-second delay, so the scene
			// changes when the scroll ends.
			intro.RunAction(BRINENEXSequence.Construct(new Sce.PlayStation.HighLevel.GameEngine2D.DelayTime(15f), new Sce.PlayStation.HighLevel.GameEngine2D.CallFunc(callSceneChange)));
			
            ScheduleUpdate(0);
		}
		
		public void callSceneChange()
		{
			// Guards against starting a second fade if a touch already began one.
			if (!Director.Instance.CurrentScene.IsTransitionScene())
				{
            		Director.Instance.ReplaceScene(new TransitionSolidFade(new GameNode(1, 1)) 
                        { Duration = 0.5f, Tween = x => Math.Linear(x) });
				}
		}
		
		public override void Update(float dt) 
    	{
        	base.Update(dt);
			_touchData = Touch.GetData(0);
			foreach(TouchData data in _touchData)
			{
				// Any finger that is down or moving skips the intro; touches in other states are
				// ignored.
				if(data.Status == TouchStatus.Down || data.Status == TouchStatus.Move)
				{	
					if (!Director.Instance.CurrentScene.IsTransitionScene())
					{
						// Stopping the actions keeps the pending delayed callSceneChange from
						// running after this early exit.
						intro.StopAllActions();
            			Director.Instance.ReplaceScene(new TransitionSolidFade(new GameNode(1, 1)) 
                       		{ Duration = 0.5f, Tween = x => Math.Linear(x) });
					}
				}
				
			}
			// Matches the whole button mask, as in the settings scene, so Back held together with
			// other buttons does not skip.
			if (GamePad.GetData(0).Buttons == GamePadButtons.Back)
			{
   				if (!Director.Instance.CurrentScene.IsTransitionScene())
				{
					intro.StopAllActions();
            		Director.Instance.ReplaceScene(new TransitionSolidFade(new GameNode(1, 1)) 
                        { Duration = 0.5f, Tween = x => Math.Linear(x) });
				}
			}
		}
	}
}
