/*
 * Builds and runs the on-screen layer of a level, including the world-level and score labels that
 * fade out, a row of three stars, pause and restart buttons, a pause menu over a dimmed screen, a
 * first-level tutorial, a credits page when the level number is 0, and the end-of-level summary
 * that counts up the score. The constructor sets everything up in order: preloadSprites makes the
 * hidden summary panel and its font, initLabels adds the labels, and then the buttons are chosen
 * by level number. The menu, the tutorial and the summary share the flags showedInGameMenu and
 * summaryShowed and switch gameNode._state between PAUSED and PLAYING, and the button handlers
 * check these before acting. The summary runs as chained engine actions: one showPopup per star,
 * then summaryTime steps every 0.5 until the time bonus is used up, then the medal popup. Update
 * passes input to BRINENEXButton every frame.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using PVector2  = Sce.PlayStation.Core.Vector2;
using PVector4  = Sce.PlayStation.Core.Vector4;

namespace RollInTheHole_Vita
{
    /// <summary>
    /// A Node placed over the game scene; most layout is in screen pixels taken from the viewport,
    /// with the panels placed at the screen centre.
    /// </summary>
    public class Hud : Node
    {
		/// <summary>
		/// Only one group exists at a time: pause and restart for normal levels, or back for level
		/// 0.
		/// </summary>
		private BRINENEXButton pauseButton;
		private BRINENEXButton restartButton;
		private BRINENEXButton back;
		
		private GameNode gameNode;
		
		/// <summary>
		/// Static, so every new Hud overwrites them from the current viewport in its constructor.
		/// </summary>
		private static float WIDTH;
		private static float HEIGHT;
		
		/// <summary>
		/// Holds the star sprites; it is created on the first onUpdateScore and then emptied and
		/// refilled on each later call.
		/// </summary>
		private Node scoreNode;
		public Label levelLabel;
		public Label scoreLabel;
        public enum ControlType
        {
            TOUCH,
            TILT
        }
        /// <summary>
        /// Defaults to TOUCH, the first enum value, until a toggle or the saved preference sets it.
        /// </summary>
        public ControlType _controlType;
		
		/// <summary>
		/// False until unlockRes runs two seconds after OnEnter, and set back to false after each
		/// restart from the HUD button.
		/// </summary>
		private bool unlockrestart;
		
        private SpriteUV _tutorialNode;
		private SpriteUV backgroundNode1, backgroundNode2;
        private SpriteUV pandaBodySprite, pandaHeadSprite;
        private SpriteUV leftFingerSprite, rightFingerSprite;
        private SpriteUV tut;
		
        private SpriteUV tiltSprite, touchSprite;
        private Label tutorialText;
        /// <summary>
        /// Kept so startTutorialTiltControl can remove these exact action instances from the
        /// ActionManager.
        /// </summary>
        private RepeatForever rightFingerSeq, leftFingerSeq;
        /// <summary>
        /// While true, the pause and restart handlers ignore clicks; the pause menu and the
        /// tutorial set it.
        /// </summary>
        public bool showedInGameMenu = false;
        private SpriteUV backgroundNode;
        private SpriteUV sprite, bg2;
        /// <summary>
        /// Star count from the previous onUpdateScore call; only stars at an index from oldScore up
        /// to newScore - 1 get the pop animation.
        /// </summary>
        private int oldScore;
		
        /// <summary>
        /// Set while the level summary is on screen; it blocks pause and restart and stops
        /// showLevelSummary from building a second summary.
        /// </summary>
        public bool summaryShowed = false;
        private SpriteUV summaryBackground;
        /// <summary>
        /// time is the level time, and timeCounter/timeCounterStep drive the time-bonus count
        /// shared by levelSummary and summaryTime.
        /// </summary>
        private float time;
        private float timeCounter;
        private float timeCounterStep;
        private Label summaryText;
		private Label summaryValue;
		/// <summary>
		/// Running value shown by the summary: showPopup sets it to 700 per star, and summaryTime
		/// adds the time bonus to it.
		/// </summary>
		private int levelScore;
		
        private SpriteUV medal;
        /// <summary>
        /// Fade counter for the level and score labels: it falls from 2 to 0, and the label alpha
        /// is labelDelta / 2.
        /// </summary>
        private float labelDelta = 2;
        private Sce.PlayStation.Core.Imaging.Font summaryFont;
        private Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap summaryFontMap;


        public override void Draw()
        {
            // Always call base method to run the rendering goodness internal to the engine.
            // If not required, then disable the draw cycle on this Node (SetDraw(false))
            base.Draw();
        }

        /// <summary>
        /// Runs when the node enters the scene; it starts the two-second lock on the restart
        /// button.
        /// </summary>
        public override void OnEnter ()
        {
            base.OnEnter ();
            // Asks the engine to dispose this node's subtree when it leaves the scene.
            this.RegisterDisposeOnExitRecursive ();
            
            // Every 2 seconds with no delay; unlockRes unschedules itself on its first tick, so
            // this acts as a one-shot timer.
            this.ScheduleInterval(unlockRes, 2.0f, 0);
        }
		
		/// <summary>
		/// Runs once per OnEnter; after a restart clears unlockrestart, it stays false until
		/// OnEnter runs again.
		/// </summary>
		private void unlockRes(float dt) {
			Unschedule(unlockRes);
			unlockrestart = true;
		}
		
		/// <summary>
		/// Order matters: gameNode, WIDTH and HEIGHT must be set before onUpdateScore and
		/// initLabels, because both read them.
		/// </summary>
		public Hud (GameNode node)
		{
            // Creates the hidden summary panel and summary font before anything else is added.
            preloadSprites();
            gameNode = node;
            WIDTH = Director.Instance.GL.Context.GetViewport().Width;
			HEIGHT = Director.Instance.GL.Context.GetViewport().Height;
            // With a score of 0 this draws three dimmed stars; world 1 level 0 returns early and
            // draws none.
            onUpdateScore(0);
			
            
            initLabels();
            // Level 0 is the credits page: a back button and the credits text, with no
            // pause/restart and no score labels.
            if (gameNode.levelNumber == 0)
            {
				back = new BRINENEXButton("back");
				back._sprite.CenterSprite();
				back.Clicked += delegate {
					// Skips the click while a transition is already running, so a second fade is
					// not stacked on the first.
					if(Director.Instance.CurrentScene.IsTransitionScene() == false)
					{
						// A linear solid fade of 0.5 to the settings scene.
						Director.Instance.ReplaceScene(new TransitionSolidFade(new SettingsScene()) { Duration = .5f, Tween = x => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear(x) });
					}
				};
				// Top-left corner, 30 pixels in from each edge; the pause button uses the same
				// spot on normal levels.
				back.Position = new PVector2 (30,HEIGHT-30);
				AddChild(back);
				createCreditsLabels();
            }
            else
            {
                pauseButton = new BRINENEXButton("menu_hud");
                pauseButton._sprite.CenterSprite();
                pauseButton.Position = new PVector2(30, HEIGHT - 30);
                // Opens the pause menu only while the game is PLAYING and neither the menu nor the
                // summary is showing.
                pauseButton.Clicked += delegate
                {
						if (gameNode._state == GameNode.GameState.PLAYING && showedInGameMenu == false && !summaryShowed) {
							showedInGameMenu = true;
						
							Console.WriteLine("A");
							showInGameMenu();
						}
                };
                AddChild(pauseButton);

                restartButton = new BRINENEXButton("reset");
                restartButton._sprite.CenterSprite();
                restartButton.Position = new PVector2(WIDTH-30, HEIGHT - 30);
                // Restarts only after the two-second lock has lifted, and only while playing with
                // no menu or summary showing; it then locks again.
                restartButton.Clicked += delegate
                {
				
                        if (unlockrestart && gameNode._state == GameNode.GameState.PLAYING && showedInGameMenu == false && !summaryShowed) {
							gameNode.restartLevel();
							unlockrestart = false;
						}
                };
                AddChild(restartButton);
            }
			
			// The first level of the first world opens the tutorial, which sets the state to
			// PAUSED.
			if (gameNode.worldNumber == 1 && gameNode.levelNumber == 1) {
				showedInGameMenu = true;
				showTutorial();
			}
            // Calls Update every frame so button input is handled.
            ScheduleUpdate(0);
			
            // Builds the pause menu once without fading music and hides it straight away, so
            // backgroundNode and sprite exist before hideInGameMenu or a later pause uses them.
            // hideInGameMenu sets the state back to PLAYING only for world 1 levels other than 1,
            // so on world 1 level 1 the tutorial keeps the game paused until its continue button.
            if (gameNode.levelNumber != 0)
            {
				showInGameMenu(false);
				hideInGameMenu();
			}

        }
		
		/// <summary>
		/// Adds the world-level and score labels to gameNode at z 120, not to the HUD, and starts
		/// their fade-out; level 0 gets no labels.
		/// </summary>
		public void initLabels() {
			Sce.PlayStation.Core.Imaging.Font fontDion;
            Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap fontMap;
            // Japanese, Korean and Chinese use the system font; other languages use the bundled
            // TTF. Both are 37 px, with a glyph map of Strings.charset in a 512 texture.
            if (Strings.JA_KO_ZH)
            {
                fontDion = new Sce.PlayStation.Core.Imaging.Font(FontAlias.System, 37, FontStyle.Regular);
                fontMap = new Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap(fontDion, Strings.charset, 512);
            }
            else
            {
                fontDion = new Sce.PlayStation.Core.Imaging.Font("/Application/data/Fonts/Dion.ttf", 37, FontStyle.Regular);
                fontMap = new Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap(fontDion, Strings.charset, 512);
            }
			if (gameNode.levelNumber != 0) {
				// A leading space and then world-level, e.g. world 2 level 3 shows " 2-3".
				levelLabel = new Label(" " + gameNode.worldNumber + "-" + gameNode.levelNumber, fontMap);
				levelLabel.Position = new Sce.PlayStation.Core.Vector2(0, 0);
				gameNode.AddChild(levelLabel,120);
				levelLabel.Color = new Sce.PlayStation.Core.Vector4(1.0f, 1.0f, 1.0f, 1.0f);
			
				// The saved-score slot is (world - 1) * LEVELS_PER_WORLD + level - 1, zero-based;
				// world 2 level 3 reads slot LEVELS_PER_WORLD + 2.
				uint score = gameNode.saveData.scores[(gameNode.worldNumber - 1) * GameConstants.LEVELS_PER_WORLD + gameNode.levelNumber - 1];
				// A stored score of 0 or 1 is shown as "0000" in place of the number.
				if (score <= 1) {
				scoreLabel = new Label(Strings.StringsCache["Score"] + ": 0000", fontMap);
				} else {
				scoreLabel = new Label(Strings.StringsCache["Score"] + ": " + score, fontMap);
				}
				// Starts 175 pixels left of the right edge, then moves a further fifth of the
				// label's width to the left so longer scores still fit.
				scoreLabel.Position = new Sce.PlayStation.Core.Vector2(WIDTH - 175, 0);
				scoreLabel.Position -= new PVector2 (scoreLabel.GetlContentLocalBounds().Size.X / 5, 0);
				gameNode.AddChild(scoreLabel,120);
				scoreLabel.Color = Colors.White;
				
				labelDelta = 2;
				// hideLabels runs every frame from here until the fade finishes.
				Schedule(hideLabels);
			}
			
		}
		
		/// <summary>
		/// dt is not used, so the fade is counted in frames: 2 / 0.01 = 200 ticks from opaque to
		/// clear, about 3.3 seconds at 60 fps.
		/// </summary>
		private void hideLabels(float dt) {
			
			// Alpha follows the counter, e.g. labelDelta 1.5 gives alpha 0.75.
			labelDelta -= 0.01f;

			if (labelDelta <= 2) {
				levelLabel.Color.A = labelDelta/2;
				scoreLabel.Color.A = labelDelta/2;
			}
			
			// At zero the callback removes itself and resets the counter, so a later
			// Schedule(hideLabels) fades from opaque again.
			if (labelDelta <= 0) {
				Unschedule(hideLabels);
				labelDelta = 2;
			}
		}
		
		/// <summary>
		/// Lays out the credits text on a panel attached to the game node's screen; each label is
		/// centred horizontally on WIDTH * 0.625 + diffX.
		/// </summary>
		public void createCreditsLabels()
        {
			Sce.PlayStation.Core.Imaging.Font fontDion = new Sce.PlayStation.Core.Imaging.Font("/Application/data/Fonts/Dion.ttf", 37, FontStyle.Regular);
            Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap fontMap = new Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap(fontDion, Strings.charset, 512);
			
			// Vertical shift: at DeviceScale 1 it adds 80% of the device's centre offset; at other
			// scales it uses the fixed 262.5.
			float diffY = 0;
			if (gameNode.DeviceScale == 1) {
				diffY = 0 + 262.5f + gameNode.DeviceCenterDiff.Y*0.8f;
			} else {
				diffY = 262.5f;
			}
			
			// Horizontal shift: at other scales it is -(1 - scale) * the centre offset X, e.g.
			// scale 0.8 with offset 100 gives -20; at scale 1 it is -80% of offset X.
			float diffX = 0;
			if (gameNode.DeviceScale != 1) {
				diffX = -(1 - gameNode.DeviceScale)*gameNode.DeviceCenterDiff.X;
			} else {
				diffX = -(gameNode.DeviceCenterDiff.X*0.8f);
			}
			
			// A local panel, separate from the backgroundNode field used by the pause menu.
			SpriteUV backgroundNode = SpriteLoader.Create("emptyE");
            gameNode.gameNodeScreen.AddChild(backgroundNode);
			
			Label label;
			// Each label subtracts half its measured width to centre itself and drops 10 pixels;
			// rows are 35 apart inside a group and groups are 70 apart.
			label = new Label("Producer",fontMap);
			label.Position = new PVector2 (WIDTH/2*1.25f + diffX, HEIGHT/2 + diffY);
			label.Position -= new PVector2 (label.GetlContentLocalBounds().Size.X/2, 10f);
			label.Color = Colors.Black;
			backgroundNode.AddChild(label,100);
			
			// Labels after the first get their font map before their text, so
			// GetlContentLocalBounds measures with the right glyphs.
			label = new Label();
			label.FontMap = fontMap;
			label.Text = "Alex Morgan";
			label.Position = new PVector2 (WIDTH/2*1.25f + diffX, HEIGHT/2 - 35 + diffY);
			label.Position -= new PVector2 (label.GetlContentLocalBounds().Size.X/2, 10f);
			label.Color = Colors.Black;
			backgroundNode.AddChild(label,100);
			
			label = new Label();
			label.FontMap = fontMap;
			label.Text = "Programming";
			label.Position = new PVector2 (WIDTH/2*1.25f + diffX, HEIGHT/2 - 105 + diffY);
			label.Position -= new PVector2 (label.GetlContentLocalBounds().Size.X/2, 10f);
			label.Color = Colors.Black;
			backgroundNode.AddChild(label,100);
			
			label = new Label();
			label.FontMap = fontMap;
			label.Text = "Sam Rivers";
			label.Position = new PVector2 (WIDTH/2*1.25f + diffX, HEIGHT/2 - 140 + diffY);
			label.Position -= new PVector2 (label.GetlContentLocalBounds().Size.X/2, 10f);
			label.Color = Colors.Black;
			backgroundNode.AddChild(label,100);
			
			label = new Label();
			label.FontMap = fontMap;
			label.Text = "Jordan Lee";
			label.Position = new PVector2 (WIDTH/2*1.25f + diffX, HEIGHT/2 - 175 + diffY);
			label.Position -= new PVector2 (label.GetlContentLocalBounds().Size.X/2, 10f);
			label.Color = Colors.Black;
			backgroundNode.AddChild(label,100);
			
			label = new Label();
			label.FontMap = fontMap;
			label.Text = "Sound & Art";
			label.Position = new PVector2 (WIDTH/2*1.25f + diffX, HEIGHT/2 - 175 - 70 + diffY);
			label.Position -= new PVector2 (label.GetlContentLocalBounds().Size.X/2, 10f);
			label.Color = Colors.Black;
			backgroundNode.AddChild(label,100);
			
			label = new Label();
			label.FontMap = fontMap;
			label.Text = "Casey Brook";
			label.Position = new PVector2 (WIDTH/2*1.25f + diffX, HEIGHT/2 - 175 - 70 - 35 + diffY);
			label.Position -= new PVector2 (label.GetlContentLocalBounds().Size.X/2, 10f);
			label.Color = Colors.Black;
			backgroundNode.AddChild(label,100);
			
			label = new Label();
			label.FontMap = fontMap;
			label.Text = "Taylor Reed";
			label.Position = new PVector2 (WIDTH/2*1.25f + diffX, HEIGHT/2 - 175 - 70 - 70 + diffY);
			label.Position -= new PVector2 (label.GetlContentLocalBounds().Size.X/2, 10f);
			label.Color = Colors.Black;
			backgroundNode.AddChild(label,100);
			
			// Keeps the default colour, unlike the black labels above.
			label = new Label();
			label.FontMap = fontMap;
			label.Text = "Copyright 2010 - 2012 Bluefield Games Alex Morgan. All Rights Reserved";
			// At non-1 scales it sits at the centre offset's Y; at scale 1 it sits 210 below
			// diffY. Subtracting -10 moves it 10 up.
			if (gameNode.DeviceScale != 1) {
				label.Position = new PVector2 (WIDTH/2*1.25f + diffX, gameNode.DeviceCenterDiff.Y);
			} else {
				label.Position = new PVector2 (WIDTH/2*1.25f + diffX, diffY - 210);
			}
			label.Position -= new PVector2 (label.GetlContentLocalBounds().Size.X/2, -10f);
			backgroundNode.AddChild(label,100);
		}
		
		/// <summary>
		/// Builds the tutorial root at the screen centre, its two mirrored backing halves, and a
		/// translucent full-screen dimmer behind them.
		/// </summary>
		public void createTutorialBackground()
        {
			
            _tutorialNode = SpriteLoader.Create("empty");
            _tutorialNode.Position = new PVector2(WIDTH / 2, HEIGHT / 2);
			// Screens shorter than 500 pixels get the tutorial at 80% size; the dimmer is then
			// made 1/0.8 times larger, so after scaling it still covers the screen, e.g. 854 wide
			// becomes a 1067-pixel texture drawn at 854.
			float tutScale = 1;
			if (HEIGHT < 500) {
				_tutorialNode.Scale = new PVector2(0.8f,0.8f);
				tutScale = 0.8f;
			}
            AddChild(_tutorialNode);
			
            // The two "tut" halves are pinned at their right and left edges respectively, so they
            // meet at the centre; the second is flipped to mirror the first, and both are rotated
            // 90 degrees.
            backgroundNode1 = SpriteLoader.Create("tut");
            backgroundNode1.CenterSprite(new PVector2(1.0f, 0.5f));
			backgroundNode1.Angle = deg2rad(90);
            backgroundNode1.Color = Colors.White;
            _tutorialNode.AddChild(backgroundNode1);
			
            // Same image as the first half, flipped horizontally so the pair forms one symmetric
            // frame.
            backgroundNode2 = SpriteLoader.Create("tut");
            backgroundNode2.CenterSprite(new PVector2(0, 0.5f));
            backgroundNode2.Angle = deg2rad(90);
			backgroundNode2.FlipU = true;
			backgroundNode2.Position = new PVector2(0, 0);
            backgroundNode2.Color = Colors.White;
            _tutorialNode.AddChild(backgroundNode2);
			
            // Create the Image.
            Sce.PlayStation.Core.Imaging.Image image1 = new Sce.PlayStation.Core.Imaging.Image(
                    ImageMode.Rgba,
					new ImageSize((int)(WIDTH/tutScale),
					(int)(HEIGHT/tutScale)),
					new ImageColor(20, 20, 20, 180));
					
                // Create Textures to preload Texturemaps. Texturemaps are greatry
                // sped up by preloading them.
                Texture2D texture1 = new Texture2D((int)(WIDTH/tutScale), (int)(HEIGHT/tutScale), false, PixelFormat.Rgba);
                // Set the pixels from the Image to the Texture
                texture1.SetPixels(0, image1.ToBuffer());
                // Now the image is in the Texturem the memory space on the Image can be freed
                image1.Dispose();

				// Overwrites the shared sprite field; createBackground also assigns it, so
				// handlers that hide sprite act on whichever dimmer was made last.
				TextureInfo _textureInfo = new TextureInfo();
		        _textureInfo.Texture = texture1;
				sprite = new SpriteUV();
		        sprite.TextureInfo = _textureInfo;
		        sprite.Quad.S = _textureInfo.TextureSizef;
				sprite.CenterSprite();
				sprite.Position = new PVector2(0, 0);
		        _tutorialNode.AddChild(sprite,-1);
         }
		
		/// <summary>
		/// Pauses the game and shows the control tutorial: a touch/tilt toggle, a continue button,
		/// the text, and the animated panda inside the "tut" frame.
		/// </summary>
		public void showTutorial() {
			gameNode._state = GameNode.GameState.PAUSED;
			
			createTutorialBackground();
			BRINENEXButton controlsButton = new BRINENEXButton("small_button");
            controlsButton.Position = new PVector2(-100, -200);
            // The toggle flips between TOUCH and TILT, saves the choice through
            // Common.SaveControls, greys the unselected icon (RGB 120/255, alpha 200/255) and
            // swaps the text. It reads the _controlType field, which matches the saved type only
            // because the TILT case below assigns it.
            controlsButton.Clicked += delegate
            {
				if (_controlType == ControlType.TOUCH) {
					startTutorialTiltControl();
					_controlType = ControlType.TILT;
                    Common.SaveControls(_controlType);
					touchSprite.Color = new PVector4 (120.0f/255,120.0f/255,120.0f/255,200.0f/255);
                    tiltSprite.Color = Colors.White;
					tutorialText.Text = Strings.StringsCache["Tilt_Tutorial"];
				} else if (_controlType == ControlType.TILT) {
					// Going back to touch: the tilt rocking and panda motion are stopped, and the
					// frame, panda and fingers are reset before the touch animations start again.
					ActionManager.Instance.RemoveAllActionsForTarget(tut);
		            ActionManager.Instance.RemoveAllActionsForTarget(pandaBodySprite);
		            ActionManager.Instance.RemoveAllActionsForTarget(pandaHeadSprite);
					
					// Frame back to no rotation and 20 up; the tilt animation rotated it.
					tut.Position = PVector2.Zero;
		            tut.Position += new PVector2(0, 20);
		            tut.Angle = 0;
					
					pandaBodySprite.Position = new PVector2(-105, 20);
		            pandaHeadSprite.Position = new PVector2(-105, 20);
		            leftFingerSprite.Visible = true;
		            rightFingerSprite.Visible = true;
					
					startTutorialPandaBody();
					startTutorialTouchControl();
					_controlType = ControlType.TOUCH;
                    Common.SaveControls(_controlType);
					
					tiltSprite.Color = new PVector4 (120.0f/255,120.0f/255,120.0f/255,200.0f/255);
                    touchSprite.Color = Colors.White;
					tutorialText.Text = Strings.StringsCache["Touch_Tutorial"];
				}
            };
            _tutorialNode.AddChild(controlsButton,1);
			
            touchSprite = SpriteLoader.Create("touch");
            touchSprite.CenterSprite(new PVector2(1.3f, 0.5f));
            controlsButton.AddChild(touchSprite);
            tiltSprite = SpriteLoader.Create("tilt");
            tiltSprite.CenterSprite(new PVector2(-0.1f, 0.5f));
            controlsButton.AddChild(tiltSprite);
			
			// Greys the unselected icon from the saved preference when the tutorial opens.
			if (Common.ControlsType() == ControlType.TOUCH) {
				tiltSprite.Color = new PVector4 (120.0f/255,120.0f/255,120.0f/255,200.0f/255);
	        } else {
		        touchSprite.Color = new PVector4 (120.0f/255,120.0f/255,120.0f/255,200.0f/255);
	        }
			
			BRINENEXButton continueButton = new BRINENEXButton("small_button");
            continueButton.Position = new PVector2(100, -200);
            // Clears every tutorial child, including the dimmer, releases the pause flag and
            // resumes play.
            continueButton.Clicked += delegate
            {
				showedInGameMenu = false;
            	_tutorialNode.RemoveAllChildren(true);
                
                gameNode._state = GameNode.GameState.PLAYING;
				sprite.Visible = false;
                sprite.RemoveChild(this, true);
            };
            _tutorialNode.AddChild(continueButton,1);
			
			
			
            SpriteUV continueSprite = SpriteLoader.Create("continue");
            continueSprite.CenterSprite();
            continueButton.AddChild(continueSprite);
			
			// The panda and fingers are children of this frame, so the tilt rocking of the frame
			// rotates them with it.
			tut = SpriteLoader.Create("tutek_tlo");
            tut.CenterSprite();
            tut.Position += new PVector2(0, 0);
            _tutorialNode.AddChild(tut);
			
			Sce.PlayStation.Core.Imaging.Font fontDion;
            Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap fontMap;
            if (Strings.JA_KO_ZH)
            {
                fontDion = new Sce.PlayStation.Core.Imaging.Font(FontAlias.System, 40, FontStyle.Regular);
                fontMap = new Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap(fontDion, Strings.charset, 512);
            }
            else
            {
                fontDion = new Sce.PlayStation.Core.Imaging.Font("/Application/data/Fonts/Dion.ttf", 40, FontStyle.Regular);
                fontMap = new Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap(fontDion, Strings.charset, 512);
            }
			
			// Horizontally centred on the tutorial root by subtracting half the measured width,
			// 190 above its centre.
			tutorialText = new Label();
			tutorialText.FontMap = fontMap;
			tutorialText.Position = new PVector2 (0, 200);
			tutorialText.Text = Strings.StringsCache["Touch_Tutorial"];
			tutorialText.Position -= new PVector2 (tutorialText.GetlContentLocalBounds().Size.X/2, 10f);
			_tutorialNode.AddChild(tutorialText,100);
			
			pandaBodySprite = SpriteLoader.Create("panda-ship-01");
            pandaBodySprite.CenterSprite();
            pandaBodySprite.Position = new PVector2(-105, 20);
            pandaBodySprite.Scale = new PVector2(0.75f);
			tut.AddChild(pandaBodySprite);
			
			pandaHeadSprite = SpriteLoader.Create("panda-ship-02");
            pandaHeadSprite.CenterSprite();
            pandaHeadSprite.Scale = new PVector2(0.75f);
            pandaHeadSprite.Position = new PVector2(-105, 20);
			tut.AddChild(pandaHeadSprite);

            // The left finger is flipped and tilted the opposite way to the right one, so the pair
            // mirrors each other.
            leftFingerSprite = SpriteLoader.Create("tut_finger");
            leftFingerSprite.CenterSprite();
            leftFingerSprite.Angle = deg2rad(-45);
			// Fingers sit at the frame's lower-left and lower-right corners; the left one starts
			// fully transparent.
			leftFingerSprite.Position = new PVector2(- tut.Quad.S.X / 2, - tut.Quad.S.Y / 2);
			leftFingerSprite.Color = new PVector4(0, 0, 0, 0);
			leftFingerSprite.FlipU = true;
			tut.AddChild(leftFingerSprite);
			
			rightFingerSprite = SpriteLoader.Create("tut_finger");
            rightFingerSprite.CenterSprite();
            rightFingerSprite.Angle = deg2rad(45);
			rightFingerSprite.Position = new PVector2(tut.Quad.S.X / 2, - tut.Quad.S.Y / 2);
			tut.AddChild(rightFingerSprite);
			
			// Touch animations start first; if the saved choice is TILT, startTutorialTiltControl
			// replaces the panda motion and hides the fingers.
			startTutorialPandaBody();
			startTutorialTouchControl();
			if (Common.ControlsType() == ControlType.TILT) {
				startTutorialTiltControl();
				tutorialText.Text = Strings.StringsCache["Tilt_Tutorial"];
				_controlType = ControlType.TILT;
                 Common.SaveControls(_controlType);
				touchSprite.Color = new PVector4 (120.0f/255,120.0f/255,120.0f/255,200.0f/255);
                 tiltSprite.Color = Colors.White;
			}
		}
		
		/// <summary>
		/// Sets the panda swaying: body and head slide 210 right and back with sine easing, each
		/// leg taking rotateTime, while the body also spins a full turn one way and then back.
		/// </summary>
		private void startTutorialPandaBody() {
			float distance = 210;
		    float rotateTime = 40;
		
		    // Repeated 1000 times, so the motion continues for as long as the tutorial stays open.
		    Repeat bodyMove = new Repeat(
		         Sequence.Construct(
		             new EaseSineInOut(new MoveBy(rotateTime, new PVector2(distance, 0))),
		             new EaseSineInOut(new MoveBy(rotateTime, new PVector2(-distance, 0)))
		             ), 1000);
		
		     // Only the body spins; the head moves with it but does not rotate.
		     Repeat bodySpin = new Repeat(
		         Sequence.Construct(
		             new EaseSineInOut(new UltimateRotateBy(rotateTime, -2 * FMath.PI)),
		             new EaseSineInOut(new UltimateRotateBy(rotateTime, 2 * FMath.PI))
		             ), 1000);
	
		     // The head gets its own move action with the same timing, so it stays on top of the
		     // body.
		     Repeat headMove = new Repeat(
		         Sequence.Construct(
		             new EaseSineInOut(new MoveBy(rotateTime, new PVector2(distance, 0))),
		             new EaseSineInOut(new MoveBy(rotateTime, new PVector2(-distance, 0)))
		             ), 1000);
		
		     ActionManager.Instance.AddAction(bodyMove, pandaBodySprite);
		     ActionManager.Instance.AddAction(bodySpin , pandaBodySprite);
		     ActionManager.Instance.AddAction(headMove , pandaHeadSprite);
		}
		
		/// <summary>
		/// Makes the two fingers blink in turn: each cycle lasts 32 + 8 + 32 + 8 = 80, and the
		/// right fades out while the left fades in.
		/// </summary>
		private void startTutorialTouchControl() {
			rightFingerSprite.Color = Colors.White;
			
			// The two sequences are mirror images, so at any time at most one finger is fading
			// toward visible.
			rightFingerSeq =  new RepeatForever( Sequence.Construct(new DelayTime(32), new FadeOut(8), new DelayTime(32), new FadeIn(8) ));
		    leftFingerSeq = new RepeatForever( Sequence.Construct(new DelayTime(32), new FadeIn(8), new DelayTime(32), new FadeOut(8) ));
								
		     ActionManager.Instance.AddAction(leftFingerSeq , leftFingerSprite);
		     ActionManager.Instance.AddAction(rightFingerSeq , rightFingerSprite);
		     
			// Set after the actions are added, so the left finger starts hidden and its first
			// FadeIn brings it up.
			leftFingerSprite.Color = new PVector4(0, 0, 0, 0);
		}
		
		/// <summary>
		/// Multiplies by pi / 180, e.g. 90 gives about 1.5708 and -45 about -0.7854.
		/// </summary>
		public float deg2rad(float val) {
            return (val * 0.01745329251f);
        }
		
		/// <summary>
		/// Switches the tutorial to tilt: restarts the panda motion from its start point, stops and
		/// hides the fingers, and rocks the whole frame from side to side.
		/// </summary>
		private void startTutorialTiltControl() {
			float distance = 210;
		    float rotateTime = 40;
		
		    // Stops the running panda actions first, so the new ones below do not add to the old
		    // ones.
		    ActionManager.Instance.RemoveAllActionsForTarget(pandaBodySprite);
		    ActionManager.Instance.RemoveAllActionsForTarget(pandaHeadSprite);
		
		    Repeat bodyMove = new Repeat(
		         Sequence.Construct(
		             new EaseSineInOut(new MoveBy(rotateTime, new PVector2(distance, 0))),
		             new EaseSineInOut(new MoveBy(rotateTime, new PVector2(-distance, 0)))
		             ), 1000);
		
		     Repeat bodySpin = new Repeat(
		         Sequence.Construct(
		             new EaseSineInOut(new UltimateRotateBy(rotateTime, -2 * FMath.PI)),
		             new EaseSineInOut(new UltimateRotateBy(rotateTime, 2 * FMath.PI))
		             ), 1000);
	
		     Repeat headMove = new Repeat(
		         Sequence.Construct(
		             new EaseSineInOut(new MoveBy(rotateTime, new PVector2(distance, 0))),
		             new EaseSineInOut(new MoveBy(rotateTime, new PVector2(-distance, 0)))
		             ), 1000);
		
		     ActionManager.Instance.AddAction(bodyMove, pandaBodySprite);
		     ActionManager.Instance.AddAction(bodySpin , pandaBodySprite);
		     ActionManager.Instance.AddAction(headMove , pandaHeadSprite);
		
		     // Resets the start position so the restarted sway begins from the left, not from
		     // mid-stroke.
		     pandaBodySprite.Position = new PVector2(-105, 20);
		     pandaHeadSprite.Position = new PVector2(-105, 20);
		
		     // Removes the finger blink sequences by the instances stored in the fields.
		     ActionManager.Instance.RemoveAction(rightFingerSeq);
		     ActionManager.Instance.RemoveAction(leftFingerSeq);
		     leftFingerSprite.Visible = false;
		     rightFingerSprite.Visible = false;
		
		     // First turns -15 degrees, then +30 to reach +15, then repeats -30/+30 so the frame
		     // swings between -15 and +15; each turn takes 10 followed by a 30 pause.
		     Sequence actionSpriteTutRotate =  Sequence.Construct(
		         new UltimateRotateBy(10, deg2rad(-15)),
		         new DelayTime(30),
		         new UltimateRotateBy(10, deg2rad(30)),
		         new DelayTime(30),
		         new Repeat(
		             Sequence.Construct(
		                 new UltimateRotateBy(10, deg2rad(-30)),
		                 new DelayTime(30),
		                 new UltimateRotateBy(10, deg2rad(30)),
		                 new DelayTime(30)
		                 )
		             , 1000)
		         );		     ActionManager.Instance.AddAction(actionSpriteTutRotate, tut);
		}
		
		/// <summary>
		/// Lowers music volume by 0.01 per tick and stops at or below 0.35, so from 1.0 it takes
		/// about 65 ticks.
		/// </summary>
		public void FadeMusicTo(float dt) {
			SoundSystem.BGMPlayer.Volume -= .01f;
			if (SoundSystem.BGMPlayer.Volume <= .35f) {
				Unschedule(FadeMusicTo);
			}
		}
				
		/// <summary>
		/// Makes the labels opaque and builds the pause menu; music fades down only when a player
		/// exists and the caller asks for it, and the constructor's warm-up call passes false.
		/// </summary>
		public void showInGameMenu(bool musicSchedulerON = true)
        {
			levelLabel.Color = new Sce.PlayStation.Core.Vector4(1.0f, 1.0f, 1.0f, 1.0f);
			scoreLabel.Color = new Sce.PlayStation.Core.Vector4(1.0f, 1.0f, 1.0f, 1.0f);
			createInGameMenu();
			// A null BGMPlayer skips the fade, since FadeMusicTo reads the player's volume on
			// every tick.
			if (SoundSystem.BGMPlayer != null) {
				if (musicSchedulerON) {
					Schedule(FadeMusicTo);
				}
			}
        }
		
		/// <summary>
		/// Needs a prior createBackground call for backgroundNode and sprite; the constructor
		/// provides one for every level other than 0.
		/// </summary>
		public void hideInGameMenu()
        {
			levelLabel.Color = new Sce.PlayStation.Core.Vector4(1.0f, 1.0f, 1.0f, 1.0f);
			scoreLabel.Color = new Sce.PlayStation.Core.Vector4(1.0f, 1.0f, 1.0f, 1.0f);
			// Only the panel's children are removed; the empty panel node stays under the HUD.
			backgroundNode.RemoveAllChildren(true);
            showedInGameMenu = false;
            // Resumes play only for world 1 levels other than 1; in other cases the state is left
            // as it was.
            if (gameNode.levelNumber != 1 && gameNode.worldNumber == 1) {
				 gameNode._state = GameNode.GameState.PLAYING;
			}
			sprite.Visible = false;
            sprite.RemoveChild(this, true);
        }
		
		/// <summary>
		/// Raises music volume by 0.01 per tick until it reaches 0.98, e.g. from 0.35 about 63
		/// ticks.
		/// </summary>
		public void FadeTo_1(float dt) {
			SoundSystem.BGMPlayer.Volume += .01f;
			if (SoundSystem.BGMPlayer.Volume >= .98f) {
				Unschedule(FadeTo_1);
			}
		}

         /// <summary>
         /// Pauses the game and builds a new menu panel: continue at y 110, next level at 35,
         /// controls at -40 and level select at -115, relative to the screen centre.
         /// </summary>
         public void createInGameMenu()
        {
			showedInGameMenu = true;
			gameNode._state = GameNode.GameState.PAUSED;
			
			createBackground();
			 
            BRINENEXButton continueButton = new BRINENEXButton("small_button");
            continueButton.Position = new PVector2(0, 110);
            // Continue hides the labels by setting their colour to fully transparent, removes the
            // menu and resumes play.
            continueButton.Clicked += delegate
            {
				levelLabel.Color = new Sce.PlayStation.Core.Vector4(0.0f, 0.0f, 0.0f, 0.0f);
				scoreLabel.Color = new Sce.PlayStation.Core.Vector4(0.0f, 0.0f, 0.0f, 0.0f);

				
            	backgroundNode.RemoveAllChildren(true);
                showedInGameMenu = false;
                gameNode._state = GameNode.GameState.PLAYING;
				sprite.Visible = false;
                sprite.RemoveChild(this, true);
				
				// Detaches the dimmer from the HUD before its texture is disposed, so it is not
				// drawn with a freed texture.
				sprite.RemoveAllChildren(true);
				RemoveChild(sprite, true);
				// Each pause makes a new full-screen dimmer, so this one is released here.
				sprite.TextureInfo.Dispose();
				
				// Music fades back up only when sound is not muted.
				if (SoundSystem.isMute == false) {
					Schedule(FadeTo_1);
				}
            };
            backgroundNode.AddChild(continueButton,5);
			
            SpriteUV continueSprite = SpriteLoader.Create("continue");
            continueSprite.CenterSprite();
            continueButton.AddChild(continueSprite);
			
			
			
			
			// Hands off to gameNode.nextLevel with no check on the pause state.
			BRINENEXButton nextLevelButton = new BRINENEXButton("small_button");
            nextLevelButton.Clicked += delegate
            {
                gameNode.nextLevel();
            };
            nextLevelButton.Position = new PVector2(0, 35);
            backgroundNode.AddChild(nextLevelButton, 5);

            SpriteUV nextLevelSprite = SpriteLoader.Create("next_level");
            nextLevelSprite.CenterSprite();
            nextLevelButton.AddChild(nextLevelSprite);
			
			
			
			// Leaving for the level menu removes every HUD child, then fades to the current
			// world's level list and asks for a garbage collection.
			BRINENEXButton levelSelectButton = new BRINENEXButton("small_button");
            levelSelectButton.Clicked += delegate
            {
				// Runs before the transition, so the old HUD elements do not show during the fade.
				RemoveAllChildren(true);
                if(Director.Instance.CurrentScene.IsTransitionScene() == false)
				{
					Director.Instance.ReplaceScene(new TransitionSolidFade(new LevelsMenuScene(gameNode.worldNumber)) { Duration = .5f, Tween = x => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear(x) });
				}
				System.GC.Collect();
            };
            levelSelectButton.Position = new PVector2(0, -115);
            backgroundNode.AddChild(levelSelectButton, 5);

            SpriteUV levelSelectSprite = SpriteLoader.Create("level_select");
            levelSelectSprite.CenterSprite();
            levelSelectButton.AddChild(levelSelectSprite);
			
			// The menu's own icons, so the tutorial's fields keep pointing at the tutorial's.
			SpriteUV touchSprite = null, tiltSprite = null;
			
			
			
			
			// Reads the saved type from Common instead of the _controlType field, so the menu
			// follows the stored setting even if the field differs.
			BRINENEXButton controlsButton = new BRINENEXButton("small_button");
            controlsButton.Position = new PVector2(0, -40);
            controlsButton.Clicked += delegate
            {
				// The handler captures the local icon variables, which are assigned below before
				// any click can happen.
				if (Common.ControlsType() == ControlType.TOUCH) {
					_controlType = ControlType.TILT;
                    Common.SaveControls(_controlType);
					touchSprite.Color = new PVector4 (120.0f/255,120.0f/255,120.0f/255,200.0f/255);
                    tiltSprite.Color = Colors.White;
				}
				else
				{
					_controlType = ControlType.TOUCH;
                    Common.SaveControls(_controlType);
					tiltSprite.Color = new PVector4 (120.0f/255,120.0f/255,120.0f/255,200.0f/255);
                    touchSprite.Color = Colors.White;
				}
            };
            backgroundNode.AddChild(controlsButton, 5);
            touchSprite = SpriteLoader.Create("touch");
            touchSprite.CenterSprite(new PVector2(1.3f, 0.5f));
            controlsButton.AddChild(touchSprite);
            tiltSprite = SpriteLoader.Create("tilt");
            tiltSprite.CenterSprite(new PVector2(-0.1f, 0.5f));
            controlsButton.AddChild(tiltSprite);
            if (Common.ControlsType() == ControlType.TOUCH)
            {
                tiltSprite.Color = new PVector4(120.0f / 255, 120.0f / 255, 120.0f / 255, 200.0f / 255);
                touchSprite.Color = Colors.White;
            }
            else
            {
                touchSprite.Color = new PVector4(120.0f / 255, 120.0f / 255, 120.0f / 255, 200.0f / 255);
                tiltSprite.Color = Colors.White;
            }
        }

        /// <summary>
        /// Makes a new menu panel at z 1000 and a full-screen translucent dimmer (RGBA 20, 20, 20,
        /// 180) added directly to the HUD, then pops the panel in.
        /// </summary>
        public void createBackground()
        {
            // Replaces the field; a panel from an earlier call stays a child of the HUD.
            backgroundNode = SpriteLoader.Create("empty");
            backgroundNode.Position = new PVector2(WIDTH / 2, HEIGHT / 2);
            AddChild(backgroundNode,1000);

            // Create the Image.
            Sce.PlayStation.Core.Imaging.Image image1 = new Sce.PlayStation.Core.Imaging.Image(
                    ImageMode.Rgba,
					new ImageSize((int)(WIDTH),
					(int)(HEIGHT)),
					new ImageColor(20, 20, 20, 180));

            // Create Textures to preload Texturemaps. Texturemaps are greatry
            // sped up by preloading them.
            Texture2D texture1 = new Texture2D((int)(WIDTH), (int)(HEIGHT), false, PixelFormat.Rgba);

            // If copying the pixels throws, the message is logged and the texture stays without
            // those pixels.
            try
            {
                // Set the pixels from the Image to the Texture
                texture1.SetPixels(0, image1.ToBuffer());
            }
            catch (Exception e2) {
                Console.WriteLine(e2.Message);
            }
            // Now the image is in the Texturem the memory space on the Image can be freed
            image1.Dispose();

            TextureInfo _textureInfo = new TextureInfo();
            _textureInfo.Texture = texture1;
            sprite = new SpriteUV();
            sprite.TextureInfo = _textureInfo;
            sprite.Quad.S = _textureInfo.TextureSizef;
            sprite.CenterSprite();
            sprite.Position = new PVector2(WIDTH / 2, HEIGHT / 2);
            // Added to the HUD at the default z, so it draws under the panel at z 1000.
            AddChild(sprite);
			
            // Two halves of the panel image pinned near their right and left edges, with the
            // second flipped, so they meet at the centre with a slight overlap.
            SpriteUV backgroundNode3 = SpriteLoader.Create("small_bg");
            backgroundNode3.CenterSprite(new PVector2(0.99f, 0.5f));
            backgroundNode.AddChild(backgroundNode3, 4);
			
            bg2 = SpriteLoader.Create("small_bg");
            bg2.CenterSprite(new PVector2(0.01f, 0.5f));
            bg2.FlipU = true;
            backgroundNode.AddChild(bg2, 4);

            // Runs showPopupWindow once with the panel as sender.
            CallFuncN myAction = new CallFuncN(this.showPopupWindow);
            ActionManager.Instance.AddAction(myAction, backgroundNode);
        }

        /// <summary>
        /// Shows the sender and plays a squash-and-stretch: scales of (1.2, 0.89), (0.85, 1.1),
        /// (1.1, 0.95) and (0.95, 1.02) times the starting scale, then exactly (1, 1), over 0.42 in
        /// total. The sender must be a SpriteUV, or the cast throws.
        /// </summary>
        public void showPopupWindow(object sender)
        {
            SpriteUV sprite = (SpriteUV)sender;
            sprite.Visible = true;

            PVector2 oldScale = sprite.Scale;
            int tscale = 1;
            Sce.PlayStation.HighLevel.GameEngine2D.Sequence seq = new Sce.PlayStation.HighLevel.GameEngine2D.Sequence();
            // IsRelative false makes each step an absolute target, not a multiple added to the
            // current scale.
            BRINENEXScaleTo jump = new BRINENEXScaleTo(new PVector2(oldScale.X * 1.2f, oldScale.Y * 0.89f), 0.06f * tscale);
            jump.IsRelative = false;
            seq.Add(jump);
            jump = new BRINENEXScaleTo(new PVector2(oldScale.X * 0.85f, oldScale.Y * 1.1f), 0.07f * tscale);
            jump.IsRelative = false;
            seq.Add(jump);
            jump = new BRINENEXScaleTo(new PVector2(oldScale.X * 1.1f, oldScale.Y * 0.95f), 0.09f * tscale);
            jump.IsRelative = false;
            seq.Add(jump);
            jump = new BRINENEXScaleTo(new PVector2(oldScale.X * 0.95f, oldScale.Y * 1.02f), 0.1f * tscale);
            jump.IsRelative = false;
            seq.Add(jump);
            // The last step ends at (1, 1) whatever the starting scale was.
            jump = new BRINENEXScaleTo(new PVector2(1f, 1f), 0.1f * tscale);
            jump.IsRelative = false;
            seq.Add(jump);

            sprite.RunAction(seq);
        }

        /// <summary>
        /// Calls the base update first, then lets buttons process this frame's input.
        /// </summary>
        public override void Update(float dt)
        {
            base.Update(dt);
            // A static call, so it handles input for buttons as a group, not just this HUD's.
            BRINENEXButton.handleInput();
        }
		
		~Hud() {
			gameNode = null;
		}

        /// <summary>
        /// Redraws the star row for the current score: stars below newScore are lit, newly earned
        /// ones pop, and the rest are greyed.
        /// </summary>
        public void onUpdateScore(int newScore)
        {
            // World 1 level 0 draws no stars.
            if (gameNode.worldNumber == 1 && gameNode.levelNumber == 0) {
				return;
			}
			// An existing row is cleared and rebuilt, so repeated calls do not stack sprites.
			if (scoreNode != null)
            {
                scoreNode.RemoveAllChildren(true);
            }
            else
            {
                scoreNode = new Node();
                scoreNode.Position = new PVector2(WIDTH / 2, HEIGHT / 2);
                AddChild(scoreNode);
            }
            // The row has three slots; a newScore above 3 lights all three, and 0 or less greys
            // them all.
            for (int i = 0; i < 3; i++)
            {
                SpriteUV bonus;
                if (i < newScore)
                {
                    bonus = SpriteLoader.Create("gwiazdka-off");
                    bonus.Color = Colors.White;
                    // Only stars earned since the last call pop, e.g. going from 1 to 2 animates
                    // only index 1.
                    if (i >= oldScore)
                    {
                        ActionManager.Instance.AddAction(new CallFuncN(this.showPopupWindow), bonus);
                    }
                }
                else
                {
                    bonus = SpriteLoader.Create("gwiazdka-off");
                    bonus.Color = new PVector4(150.0f / 255, 150.0f / 255, 150.0f / 255, 150.0f / 255);
                }
                // scoreNode sits at the screen centre, so the x offset works out to WIDTH + S.X *
                // (i - 3) - 60 and y to HEIGHT - S.Y - 15, which puts the row in the top-right
                // corner; with S.X 40 on a 960-wide screen the stars are at 780, 820 and 860.
                bonus.Position = new PVector2(WIDTH / 2+ bonus.Quad.S.X*i  - 3 * bonus.Quad.S.X - 60, HEIGHT / 2 - bonus.Quad.S.Y - 15);
                scoreNode.AddChild(bonus);
            }
			// Remembered so the next call pops only the stars it adds.
			oldScore = newScore;
        }
		
		/// <summary>
		/// Resumes play and clears the summary; the panel is kept hidden for reuse by the next
		/// summary.
		/// </summary>
		public void hideLevelSummary() {
			gameNode._state = GameNode.GameState.PLAYING;
			summaryShowed = false;
            summaryBackground.RemoveAllChildren(true);
            summaryBackground.StopAllActions();
            summaryBackground.Visible = false;
		}
		
        /// <summary>
        /// Ignored while a summary is already showing, so the panel is not built twice.
        /// </summary>
        public void showLevelSummary(bool save = true)
        {
            if (!summaryShowed) {
                gameNode._state = GameNode.GameState.PAUSED;
            levelSummary(save);
            }
        }
		
        /// <summary>
        /// Works out the final score and saves it, then builds the summary panel and starts its
        /// animated count.
        /// </summary>
        public void levelSummary(bool save = true)
        {
            // A local that shadows the field; it holds the total to save, while the field is what
            // the animation counts up.
            int levelScore = 700 * gameNode.Score;
			// The previous best from the save data, used only to decide the new-highscore medal.
			int oldScore = (int) Common.saveData.scores[(gameNode.worldNumber - 1) * GameConstants.LEVELS_PER_WORLD + gameNode.levelNumber - 1];
			
            time = gameNode.Time;
            timeCounter = 0;
            // Time bonus: the counter rises in 20 steps to 3000 / time, and each step adds
            // (int)counter / 5. For time 30 the limit is 100 and the step is 5, so steps add 1 to
            // 20 for 210.
            timeCounterStep = ((3000 / time) / 20);
            for (; timeCounter < (3000 / time); )
            {
                timeCounter += timeCounterStep;
                // (int)counter / 5 is integer division, e.g. a counter of 12.5 gives 12 / 5 = 2.
                levelScore += (int)(timeCounter)/5;
            }
            // Takes back the last step's addition, because summaryTime shows the final score on
            // that step instead of adding, e.g. 210 - 20 = 190, so 2 stars give 1400 + 190 = 1590.
            levelScore -= (int)(timeCounter)/5;
			SoundSystem.PlaySound("score");

			if (save) {
				// The slot passed here is (world - 1) * LEVELS_PER_WORLD + level, one-based,
				// unlike the zero-based read above.
				Common.SaveScoreAndIceOnLevel((uint) levelScore,(uint)( (gameNode.worldNumber - 1) * GameConstants.LEVELS_PER_WORLD + gameNode.levelNumber), (uint) gameNode.Score);
			}
			
            summaryShowed = true;

            // yeah lets set the scale to 1  😛
            Scale = Vector2.One;

            // preloadSprites normally creates the panel already, so this usually only shows it
            // again.
            if (summaryBackground == null)
            {
                summaryBackground = SpriteLoader.Create("menu plansza 01");
                AddChild(summaryBackground,1);
            }
            else
            {
                summaryBackground.Visible = true;
            }

            summaryBackground.Position = new PVector2(WIDTH / 2, HEIGHT / 2);
            summaryBackground.CenterSprite();

            // Three buttons run down the panel: level select at 0, replay at -67.5 and next level
            // at -135.
            BRINENEXButton levelSelectButton = new BRINENEXButton("small_button");
            levelSelectButton.Position = PVector2.Zero;
            levelSelectButton.Clicked += delegate
            {
				// hide all onscreen
				RemoveAllChildren(true);
                if(Director.Instance.CurrentScene.IsTransitionScene() == false)
				{
					Director.Instance.ReplaceScene(new TransitionSolidFade(new LevelsMenuScene(gameNode.worldNumber)) { Duration = .5f, Tween = x => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear(x) });
				}
				System.GC.Collect();
            };
            summaryBackground.AddChild(levelSelectButton);

            SpriteUV levelSelectSprite = SpriteLoader.Create("level_select");
            levelSelectSprite.CenterSprite();
            levelSelectButton.AddChild(levelSelectSprite);
			
			
			
			
			// Replay does not clear summaryShowed here.
			BRINENEXButton replayButton = new BRINENEXButton("small_button");
            replayButton.Position = new PVector2(0, -67.5f);
            replayButton.Clicked += delegate
            {
				gameNode.restartLevel();
            };
            summaryBackground.AddChild(replayButton);

            SpriteUV replaySprite = SpriteLoader.Create("replay");
            replaySprite.CenterSprite();
            replayButton.AddChild(replaySprite);
			
			
			
			
			BRINENEXButton nextLevelButton = new BRINENEXButton("small_button");
            nextLevelButton.Position = new PVector2(0, -135f);
            nextLevelButton.Clicked += delegate
            {
				gameNode.nextLevel();
            };
            summaryBackground.AddChild(nextLevelButton);

            SpriteUV nextLevelSprite = SpriteLoader.Create("next_level");
            nextLevelSprite.CenterSprite();
            nextLevelButton.AddChild(nextLevelSprite);
			
			
            // A new label for each summary, centred at (-5, 75); later text changes keep it
            // centred by swapping half-widths.
            summaryText = new Label();
			summaryText.FontMap = summaryFontMap;
			summaryText.Position = new PVector2 (-5f, 75f);
			summaryText.Text = Strings.StringsCache["Ice_Bonus"];
			summaryText.Position -= new PVector2 (summaryText.GetlContentLocalBounds().Size.X/2, 10f);
			summaryBackground.AddChild(summaryText,1);

			
			
			
			
			
			
			summaryValue = new Label();
			summaryValue.FontMap = summaryFontMap;
			summaryValue.Position = new PVector2 (-15f, 40f);
			// Four spaces give the empty value a width, so the first centring step has something
			// to measure.
			summaryValue.Text = "    ";
			summaryValue.Position -= new PVector2 (summaryValue.GetlContentLocalBounds().Size.X/2, 10f);
			summaryBackground.AddChild(summaryValue,1);
			
            // The panel pops in as soon as it appears.
            CallFuncN myAction = new CallFuncN(this.showPopupWindow);
            ActionManager.Instance.AddAction(myAction, summaryBackground);

            // One hidden star per earned point, named by its index so showPopup can read it back;
            // x is -73 + 68 * i, i.e. -73, -5 and 63.
            for (int i = 0; i < gameNode.Score; i++)
            {
                SpriteUV star = SpriteLoader.Create("menu plansza gwiazdka");
                star.Visible = false;
                star.CenterSprite();
                star.Name = i.ToString();
				
                star.Position = new PVector2(- 68 + (i)*68 - 5, 137);

                summaryBackground.AddChild(star,100);
                CallFuncN showSomething = new CallFuncN(this.showPopup);
                // Both branches give a delay of 5 * i + 5, so the stars pop at 5, 10 and 15.
                if (i == 0)
                {
					ActionManager.Instance.AddAction(new Sequence(new DelayTime(10 * i + 5), showSomething), star);
				} else {
                	ActionManager.Instance.AddAction(new Sequence(new DelayTime(5 * i + 5), showSomething), star);
				}
            }
			
            // Reset, because the loop above used these fields to compute the saved score.
            timeCounter = 0;
            timeCounterStep = ((3000 / gameNode.Time) / 20);
            CallFuncN myActionTimeSummary = new CallFuncN(this.summaryTime);
            // The time count starts after 5.4 per star, e.g. 16.2 with three stars.
            ActionManager.Instance.AddAction(new Sequence(new DelayTime(5.4f * gameNode.Score), myActionTimeSummary), summaryBackground);
			
			// The medal is built hidden and only when the new score beats the stored one strictly;
			// summaryTime shows it.
			if (levelScore > oldScore) {
				medal = SpriteLoader.Create("new_highscore");
				medal.Pivot = new PVector2(0.5f, 0.5f);
				medal.CenterSprite();
				medal.Visible = false;
				medal.Position = new PVector2(summaryBackground.Quad.S.X/2, summaryBackground.Quad.S.Y/2);
				summaryBackground.AddChild(medal,1);
			}
        }

        /// <summary>
        /// Pops one summary star, plays its sound and shows the ice bonus so far, e.g. the third
        /// star (index 2) shows 2100.
        /// </summary>
        private void showPopup(object sender)
        {
			SoundSystem.PlaySound("star");
            SpriteUV sprite = (SpriteUV)sender;
            sprite.Visible = true;

            PVector2 oldScale = sprite.Scale;
            int tscale = 15;
            // With tscale 15 the five scale steps last 0.9, 1.05, 1.35, 1.5 and 1.8, i.e. 6.6 in
            // total, ending at the starting scale.
            Sequence seq = new Sequence(new ScaleTo(0.06f * tscale, oldScale.X * 1.2f, oldScale.Y * 0.8f), new Sequence(new ScaleTo(0.07f * tscale, oldScale.X * 0.85f, oldScale.Y * 1.15f), new Sequence(new ScaleTo(0.09f * tscale, oldScale.X * 1.1f, oldScale.Y * 0.9f), new Sequence(new ScaleTo(0.1f * tscale, oldScale.X * 0.95f, oldScale.Y * 1.05f), new ScaleTo(0.12f * tscale, oldScale.X * 1f, oldScale.Y * 1f)))));

            // The index comes from the star's Name, set from the loop counter in levelSummary.
            int starIndex = int.Parse(sprite.Name);

            summaryText.Text = Strings.StringsCache["Ice_Bonus"];
			
			// The value label is re-centred by adding back its old half-width, changing the
			// text, and then subtracting the new half-width.
			summaryValue.Position += new PVector2 (summaryValue.GetlContentLocalBounds().Size.X/2, 0f);
			summaryValue.Text = 700 * (starIndex + 1) + "";
			summaryValue.Position -= new PVector2 (summaryValue.GetlContentLocalBounds().Size.X/2, 0f);
			
			// Overwrites the running total, so stars popping in order leave it at 700 per earned
			// star.
			levelScore = 700 * (starIndex + 1);
			
            ActionManager.Instance.AddAction(seq, sprite);
        }
		
        /// <summary>
        /// One step of the time-bonus count: it reschedules itself every 0.5 and adds to levelScore
        /// until the counter reaches 3000 / time. For time 30 that is 19 adding steps (1 to 19,
        /// i.e. 190) and then a final step.
        /// </summary>
        private void summaryTime(object sender)
        {
			SoundSystem.PlaySound("counter -");
            timeCounter += timeCounterStep;
            // Same limit as the precomputed loop, so the final value shown matches the score saved
            // in levelSummary.
            if (timeCounter >= (3000 / time))
            {
				summaryText.Position += new PVector2 (summaryText.GetlContentLocalBounds().Size.X/2, 0f);
				summaryText.Text = Strings.StringsCache["Final_Score"];
				summaryText.Position -= new PVector2 (summaryText.GetlContentLocalBounds().Size.X/2, 0f);
				
				summaryValue.Position += new PVector2 (summaryValue.GetlContentLocalBounds().Size.X/2, 0f);
				summaryValue.Text = levelScore + "";
				summaryValue.Position -= new PVector2 (summaryValue.GetlContentLocalBounds().Size.X/2, 0f);
				
				if (medal != null) {
					CallFuncN medalAction = new CallFuncN(this.showPopupMedal);
					ActionManager.Instance.AddAction(new Sequence(new DelayTime(1f), medalAction), medal);				
				}
				
            }
            else
            {
                // Adds before the counter is shown, so each half-second the value rises by
                // (int)counter / 5.
                levelScore += (int)(timeCounter)/5;
				
				summaryText.Position += new PVector2 (summaryText.GetlContentLocalBounds().Size.X/2, 0f);
				summaryText.Text = Strings.StringsCache["Time_Bonus"];
				summaryText.Position -= new PVector2 (summaryText.GetlContentLocalBounds().Size.X/2, 0f);
				
				summaryValue.Position += new PVector2 (summaryValue.GetlContentLocalBounds().Size.X/2, 0f);
				summaryValue.Text = levelScore + "";
				summaryValue.Position -= new PVector2 (summaryValue.GetlContentLocalBounds().Size.X/2, 0f);
				
				// Chains the next step on the panel; hideLevelSummary's StopAllActions on the
				// panel ends the chain.
				CallFuncN myActionTimeSummary = new CallFuncN(this.summaryTime);
				ActionManager.Instance.AddAction(new Sequence(new DelayTime(0.5f), myActionTimeSummary), summaryBackground);
            }
        }
		
		/// <summary>
		/// Plays the trophy sound and then pops the medal with the same squash-and-stretch as the
		/// menu panel.
		/// </summary>
		private void showPopupMedal(object sender)
        {
			SoundSystem.PlaySound("pucharek -");
			showPopupWindow(sender);
        }
		
		/// <summary>
		/// Runs first in the constructor: creates the summary panel hidden at z 1 and the 40 px
		/// summary font, choosing the system font for Japanese, Korean and Chinese as initLabels
		/// does.
		/// </summary>
		public void preloadSprites() {
			summaryBackground = SpriteLoader.Create("menu plansza 01");
			summaryBackground.Visible = false;
            AddChild(summaryBackground,1);
			
			if (Strings.JA_KO_ZH)
            {
                summaryFont = new Sce.PlayStation.Core.Imaging.Font(FontAlias.System, 40, FontStyle.Regular);
                summaryFontMap = new Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap(summaryFont, Strings.charset, 512);
            }
            else
            {
                summaryFont = new Sce.PlayStation.Core.Imaging.Font("/Application/data/Fonts/Dion.ttf", 40, FontStyle.Regular);
                summaryFontMap = new Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap(summaryFont, Strings.charset, 512);
            }
		}
				
    }
}
