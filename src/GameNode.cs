/*
 * Runs one playable level as a scene. The constructor sizes gameNodeScreen for the device, builds
 * the sprite batches and physics node, and passes them with this scene to SVGParser, then adds the
 * background, particles, clouds, snow and HUD. OnEnter either starts play or pans the camera from
 * cameraStart to the hero while _state stays PAUSED. Each frame, Update ends that pan by timer;
 * while PLAYING it steps physics, turns touch, pad or tilt input into torque on the hero, and
 * recycles clouds. UpdateCamera keeps the view on the hero within levelSize, and restartLevel and
 * nextLevel tear the scene down and fade to the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;


using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.Physics2D;
using Sce.PlayStation.Core.Audio;
using Math = Sce.PlayStation.HighLevel.GameEngine2D.Base.Math;


namespace RollInTheHole_Vita
{
    /// <summary>
    /// The level scene. gameNodeScreen holds everything that scrolls, while the background, clouds
    /// and HUD hang directly off the scene and stay fixed.
    /// </summary>
    public class GameNode : Scene
    {
        
        
        /// <summary>
        /// Passed as the first argument to _physicNode.Simulate every PLAYING frame; nothing here
        /// changes it from -1.
        /// </summary>
        static int click_index = -1;
        /// <summary>
        /// Viewport size, read in the constructor. These are static, so the most recently
        /// constructed GameNode sets them for every instance.
        /// </summary>
        static int window_width = 0;
        static int window_height = 0;
        static Vector2 eye_pos = new Vector2(0.0f,0.0f);
        
        
        
        
        public Node gameNodeScreen;
        public PhysicNode _physicNode;
        static Vector2 click_pos = new Vector2(0,0);
        static Vector2 diff_pos = new Vector2(0,0);
        /// <summary>
        /// Update runs physics, input and the Time counter only in PLAYING, so PAUSED freezes the
        /// level while the camera and scheduled actions keep running.
        /// </summary>
        public enum GameState
        {
            PLAYING,
            PAUSED,
            GAMEOVER
        }
        /// <summary>
        /// OnEnter sets PLAYING for every level except world 1 level 1; that level stays PAUSED
        /// unless the opening pan runs or other code changes _state.
        /// </summary>
        public GameState _state = GameState.PAUSED;
        /// <summary>
        /// Camera bounds. The X position of gameNodeScreen is clamped to [-levelSize.X, 0] and Y to
        /// [-levelSize.Y - DeviceCenterDiff.Y, -DeviceCenterDiff.Y]. If neither component is
        /// positive, OnEnter skips the opening pan.
        /// </summary>
        public Vector2 levelSize = new Vector2(0,0);
        public Vector2 cameraStart = new Vector2(0,0);
        /// <summary>
        /// Length of the opening pan, in the same units as the dt summed into cameraStartTimer.
        /// OnEnter replaces it with a value of at least 1.5.
        /// </summary>
        private float cameraRunTime = 1.5f;
        private bool cameraStartOn = false;
        private float cameraStartTimer;
        
        
       
        VertexBuffer[] vertices = new VertexBuffer[100];
        /// <summary>
        /// Uniform scale of gameNodeScreen, chosen from the viewport height in the constructor:
        /// above 600 gives 1, above 500 gives 0.8, anything else gives 0.7.
        /// </summary>
        public float DeviceScale = 0.8f;
        
        
        
        /// <summary>
        /// Remaining fade time for the tutorial text. fadeOutTutorial counts it down from 2 and
        /// stops once it is 0.02 or less.
        /// </summary>
        float accTime = 2.0f;
        /// <summary>
        /// Static list that readInput replaces each PLAYING frame with the list held by
        /// BRINENEXButton.
        /// </summary>
        public static List<TouchData> _touchData = new List<TouchData>();
        GraphicsContext gc = Director.Instance.GL.Context;
        
        private IcreamParticle p;
        private Snow snowSystem;
        static float rendering_scale = 10.0f;
        static float tiltBaselineX = 0.0f;
        
        
        private double maxStep = 0.04;

        public Node _particleNode;
        public SpriteList farPlaneNode;
        public Heroround hero;
        public int worldNumber;
        public int levelNumber;
        public Hud _hud;
        public SpriteList decorationsBatch;
        public SpriteList spritesBatch;
        public SpriteList platformBatch;
        public Label tutorialText;
        public Vector2 DeviceCenterDiff = new Vector2(0,0);
        public Node _particleSystemsNode;
        SpriteUV pointer;
       
       
        public Common.SavaGameData saveData;
        ShaderProgram sp;
        Matrix4 m4;
        private float frames = 0;
        private float ftime = 0;
        /// <summary>
        /// Torque set by the previous addForceToHero call, blended into the next one so pushes ramp
        /// up instead of jumping.
        /// </summary>
        private float lastForce = 0;
        public SpriteList rockBatch;
        public int Score { get; set; }
        public float Time { get; set; }
        
        /// <summary>
        /// State of the two halves of getRandom. Every GameNode starts from the same values, so
        /// each level produces the same sequence.
        /// </summary>
        private int w = 186596;
        private int z = 7460988;

        /// <summary>
        /// Order matters here: DeviceScale and DeviceCenterDiff must be set before gameNodeScreen
        /// is placed, and the batches must exist before SVGParser is given this scene. The
        /// Decoration loop runs after SVGParser, so it sees whatever children exist by then.
        /// </summary>
        public GameNode(int worldNumber, int level)
        {
            // Only world 1 level 1 with sound on swaps the background music to this looping track;
            // every other level keeps whatever BGMPlayer is already playing.
            if(!SoundSystem.isMute&&worldNumber==1&&level==1)
            {
                SoundSystem.BGMPlayer.Stop();
                SoundSystem.BGMPlayer.Dispose();
                Bgm bgm = new Bgm("/Application/data/sounds/lost_lollipop_03.mp3");
                SoundSystem.BGMPlayer = bgm.CreatePlayer();
                SoundSystem.BGMPlayer.Loop = true;
                SoundSystem.BGMPlayer.Play();
            }
            Font newFont = new Font("/Application/data/Fonts/Dion.ttf", 40, FontStyle.Regular);
		    FontMap newFontMap = new FontMap(newFont, Strings.charset,512);
            newFontMap.Dispose();
            newFont.Dispose();
            Common.CreateSaveData();
            saveData = Common.LoadData();
            
            // Drops every action still registered with the shared ActionManager, so sequences from
            // the previous level, such as rock chains targeting another node, stop firing.
            ActionManager.Instance.Clear();
            
            window_width = Director.Instance.GL.Context.GetViewport().Width;
            window_height = Director.Instance.GL.Context.GetViewport().Height;
            
            this.worldNumber = worldNumber;
            this.levelNumber = level;
            
            gameNodeScreen = new Node();
            // For example, a 544-pixel-high viewport gives 0.8 and a 720-pixel-high one gives 1.
            if(window_height>600)
            {
                DeviceScale = 1f;
            }
            else if(window_height >500)
                {
                    DeviceScale = 0.8f;
                }
                else
                {
                DeviceScale = 0.7f;
                }
            CreateDeviceDiff();
            // The downward shift by DeviceCenterDiff.Y matches the upper Y bound that UpdateCamera
            // clamps to.
            gameNodeScreen.Position = new Vector2(0,0-DeviceCenterDiff.Y);
            gameNodeScreen.Scale = new Vector2(DeviceScale,DeviceScale);
            
            AddChild(gameNodeScreen,5);
            
            platformBatch = new SpriteList(SpriteLoader.TextureInfoCache["/Application/data/Sprites/platforms.png"]);
            platformBatch.Position = Vector2.Zero;
            gameNodeScreen.AddChild(platformBatch,8);
            platformBatch.EnableLocalTransform = true;
            
            decorationsBatch = new SpriteList(SpriteLoader.TextureInfoCache["/Application/data/Sprites/decoration.png"]);            
            gameNodeScreen.AddChild(decorationsBatch,4);
    
            string background = String.Format("Application/data/Backgrounds/swiat_tlo{0}-hd.png",worldNumber);
            SpriteTile backgroundSprite = Support.SpriteFromFile(background);
            
            
            backgroundSprite.Position = new Vector2(window_width/2f,window_height/2f);
            backgroundSprite.CenterSprite();
            // Cover scaling takes the larger of the two ratios. For example, a 960x544 view with a
            // 1024x512 image gives max(0.9375, 1.0625) = 1.0625, so the image overflows in width
            // instead of leaving bars.
            float bScale = FMath.Max(window_width/backgroundSprite.Quad.X.X, window_height/backgroundSprite.Quad.Y.Y);
            backgroundSprite.Scale = new Vector2(bScale,bScale);
            
            // Added to the scene rather than to gameNodeScreen, so the background does not scroll
            // with the level.
            AddChild(backgroundSprite);
            backgroundSprite.RegisterDisposeOnExitRecursive();
            Camera.SetViewFromViewport();
            
            
            
            _physicNode = new PhysicNode();
    
            
            // Registers Update to be called every frame.
            ScheduleUpdate(0);
    
            sp = Director.Instance.GL.Context.GetShaderProgram();
            string level_name = String.Format("level{0}_{1}.svg", worldNumber, level);
            SVGParser mapParser = new SVGParser(level_name, this, this._physicNode);
            
            _particleNode = new Node();
            _particleNode.Position = new Vector2(0.0f,0.0f);
            gameNodeScreen.AddChild(_particleNode, 1000);
            
            _particleSystemsNode = new Node();
            gameNodeScreen.AddChild(_particleSystemsNode);
            
            
            _particleSystemsNode.AddChild(new BRINENEXIceParticle(3));
            
            // Clouds are created only when the world is not 3 and the level is not 0; both
            // conditions must hold.
            if(worldNumber != 3 && levelNumber != 0)
            {
                createClouds();
            }
            
            
            
            // The HUD sits on the scene at order 100 with its own Camera2D, so it stays fixed on
            // screen while gameNodeScreen scrolls.
            _hud = new Hud(this);
            _hud._controlType = Common.ControlsType();
            AddChild(_hud,100);
            _hud.Camera = new Camera2D(new GraphicsContextAlpha(Director.Instance.GL.Context), null);
            
            // Each Decoration child is cast to BodyNode, so Decoration must derive from it, and
            // then asked to create its joints.
            for(int i = 0; i < gameNodeScreen.Children.Count; i++)
            {
                if(gameNodeScreen.Children[i] is Decoration)
                    ((BodyNode)gameNodeScreen.Children[i]).createJoints();
            }
            
            
            if(worldNumber == 2)
            {
                snowSystem = new Snow(150);
                // The starting position is overwritten by UpdateCamera on every frame.
                snowSystem.Position = new Vector2(window_width/2,window_height-gameNodeScreen.Position.Y);
                gameNodeScreen.AddChild(snowSystem);
            }
            
            Score = 0;
            Time = 0;
            
         
            
        }
        
        /// <summary>
        /// Needs hero to be set by the time this runs whenever levelSize has a positive component
        /// or the world is 3, because both paths read it.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            if(worldNumber != 1 || levelNumber != 1)
            {
                _state = GameState.PLAYING;
            }
            
            
            // The pan's start and end points use the same clamps as UpdateCamera. Its duration is
            // a hundredth of the distance, halved, with a floor of 1.5: 800 pixels of travel gives
            // 8/2 = 4, and 200 pixels gives 1.5.
            if(levelSize.X > 0 || levelSize.Y > 0)
            {
               gameNodeScreen.Position = new Vector2(FMath.Clamp(-cameraStart.X, -levelSize.X, 0.0f), FMath.Clamp(window_height/2 - cameraStart.Y, -levelSize.Y - DeviceCenterDiff.Y, -DeviceCenterDiff.Y));
               Vector2 Endpos = new Vector2(FMath.Clamp(-hero.Position.X*DeviceScale + window_width/2, -levelSize.X, 0.0f), FMath.Clamp(-hero.Position.Y*DeviceScale + window_height/2, -levelSize.Y - DeviceCenterDiff.Y, -DeviceCenterDiff.Y));
                Vector2 diff = gameNodeScreen.Position - Endpos;
                
                float distance = (float)diff.Length()/100;
                cameraRunTime = FMath.Max(1.5f,distance/2);
               
                var ac = new Sce.PlayStation.HighLevel.GameEngine2D.MoveTo(Endpos,cameraRunTime);
                // Combining delegates with + makes a multicast tween. Invoking it calls both and
                // returns the value of the last one, cameraTween, so the pan eases in and out.
                ac.Tween = ac.Tween + cameraTween;
                gameNodeScreen.RunAction(ac);
                // PAUSED stops physics and input during the pan. Update switches to PLAYING when
                // cameraStartTimer reaches cameraRunTime - 0.25, just before the move ends.
                _state = GameState.PAUSED;
                cameraStartOn = true;
            }
            
            if(worldNumber == 3)
            {
                rockBatch = new SpriteList(SpriteLoader.TextureInfoCache["/Application/data/Sprites/menu_buttons.png"]);
                gameNodeScreen.AddChild(rockBatch);
                // Ten independent rock chains. Each waits a pseudo-random whole delay of 0 to 9
                // and then calls startRocks, which re-queues itself, so about ten rocks stay in
                // flight. The actions target hero.head_, which only serves as their owner.
                for(int i = 0; i < 10; i++)
                {
                 
                   ActionManager.Instance.AddAction(Sequence.Construct(new DelayTime((getRandom() & int.MaxValue) % 10), new CallFuncN(startRocks)), hero.head_);
                }
            }
            
            updateTutorial();
        }
        
        /// <summary>
        /// Quadratic ease-in-out of t over [0, 1].
        /// </summary>
        private static float cameraTween(float t)
        {
            return Math.PowEaseInOut(t,2);
        }
        
       /// <summary>
       /// Called by the delayed action queued in updateTutorial; it starts fadeOutTutorial every
       /// frame until that method unschedules itself.
       /// </summary>
       public void fadeOutTutorialsFunc()
       {
           Schedule(fadeOutTutorial,0);
       }
       /// <summary>
       /// Each call reduces accTime by dt and the text alpha by dt/accTime. At dt 0.0167, the first
       /// call leaves accTime at about 1.983 and takes about 0.0084 off alpha. Once accTime is 0.02
       /// or less, the text is hidden and the callback stops.
       /// </summary>
       public void fadeOutTutorial(float dt)
        {
			if(accTime <= 0.02)
			{
                
				Unschedule(fadeOutTutorial);
				tutorialText.Visible = false;
				
                if(levelNumber == 6 && worldNumber == 1)
                {
                    pointer.Visible = false;
                }
				return;
			}
			else
			{
				accTime -= dt;
				tutorialText.Color.A -= dt/accTime;	
                // The arrow exists only in world 1 level 6, which is the same condition used when
                // it is created, so pointer is never null here.
                if(levelNumber == 6 && worldNumber == 1)
                {
                    pointer.Color.A = tutorialText.Color.A - dt/accTime;
                }
			}
		}  
        
        /// <summary>
        /// Builds the tutorial label for this level. The font is chosen by language and the text
        /// and position by world and level. The label is then attached under a container in
        /// gameNodeScreen, and a fade is queued. Levels without a case get a blank label that goes
        /// through the same fade.
        /// </summary>
        public void updateTutorial()
        {
            
            Font newFont;
            FontMap newFontMap;
            // When Strings.JA_KO_ZH is set, the system font is used; otherwise the bundled TTF.
            // Both map Strings.charset into a 512 font map.
            if(Strings.JA_KO_ZH)
            {
                newFont = new Font(FontAlias.System, 30,FontStyle.Regular);
                newFontMap = new FontMap(newFont, Strings.charset, 512);
            }
            else
            {
                newFont = new Font("/Application/data/Fonts/Dion.ttf", 30, FontStyle.Regular);
                newFontMap = new FontMap(newFont, Strings.charset, 512);
            }
            
            tutorialText = new Label("", newFontMap);
            
            if(levelNumber == 2 && worldNumber == 1)
            {
                tutorialText.Position = new Vector2(window_width/2 + 100,window_height/2+100);
                tutorialText.Text = Strings.StringsCache["Tutorial_1_2"];
                tutorialText.Color = new Vector4(0,0,0,1);  
            }
            if(levelNumber == 4 && worldNumber == 1)
            {
                tutorialText.Position = new Vector2(window_width/2 - 150,window_height/2 + 200);
                tutorialText.Text = Strings.StringsCache["Tutorial_1_4"];
                tutorialText.Color = new Vector4(0,0,0,1);    
            }
            if(levelNumber == 6 && worldNumber == 1)
            {
                tutorialText.Position = new Vector2(window_width/2+400,window_height/2+300);
                tutorialText.Text = Strings.StringsCache["Tutorial_1_6"];
                tutorialText.Color = new Vector4(0,0,0,1); 
                pointer = SpriteLoader.Create("toutorial_arrow");
                pointer.Angle = Math.Deg2Rad(-45);
                pointer.Position = pointer.Position + new Vector2(200,0);
                // As a child of the label, the arrow sits 200 to the right of the label's origin
                // and follows it.
                tutorialText.AddChild(pointer,100);
            }
            if(levelNumber == 10 && worldNumber == 1)
            {
                tutorialText.Position = new Vector2(window_width/2-50,window_height/2-170);
                tutorialText.Text = Strings.StringsCache["Tutorial_1_10"];
                tutorialText.Color = new Vector4(0,0,0,1);   
            }
            if(levelNumber == 6 && worldNumber == 2)
            {
                tutorialText.Position = new Vector2(window_width/2,window_height/2+100);
                tutorialText.Text = Strings.StringsCache["Tutorial_2_6"];
                tutorialText.Color = new Vector4(0,0,0,1);    
            }
            if(levelNumber == 13 && worldNumber == 2)
            {
                tutorialText.Position = new Vector2(window_width/2 - 100,window_height/2-120);
                tutorialText.Text = Strings.StringsCache["Tutorial_2_13"];
                tutorialText.Color = new Vector4(0,0,0,1);   
            }
            if(levelNumber == 15 && worldNumber == 2)
            {
                tutorialText.Position = new Vector2(window_width/2-200,window_height/2+150);
                tutorialText.Text = Strings.StringsCache["Tutorial_2_15"];
                tutorialText.Color = new Vector4(0,0,0,1);    
            }
            // The world 3 cases set no Color, so the label keeps its default colour.
            if(levelNumber == 1 && worldNumber == 3)
            {
                tutorialText.Position = new Vector2(window_width/2-250,window_height/2-200);
                tutorialText.Text = Strings.StringsCache["Tutorial_3_1"];   
            }
            if(levelNumber == 7 && worldNumber == 3)
            {
                tutorialText.Position = new Vector2(window_width/2-100,window_height/2+70);
                tutorialText.Text = Strings.StringsCache["Tutorial_3_7"];   
            }
            
            SpriteUV HelpContainer = SpriteLoader.Create("emptyE"); 
            gameNodeScreen.AddChild(HelpContainer);
            
            // Offsets from the 960x544 layout at scale 0.8. Below full scale, the label shifts by
            // (-DiffX, +DiffY), which is zero on a 960x544 view at 0.8. At DeviceScale 1 only 60%
            // is applied: DeviceCenterDiff (96, 54.4) gives -96 + 38.4 = -57.6 and 54.4 - 21.76 =
            // 32.64.
            if(DeviceScale != 1f)
                tutorialText.Position = tutorialText.Position + new Vector2(0 - DeviceCenterDiff.X,DeviceCenterDiff.Y);
            else
                tutorialText.Position = tutorialText.Position + new Vector2(0 - DeviceCenterDiff.X + DeviceCenterDiff.X/2*0.8f,DeviceCenterDiff.Y - DeviceCenterDiff.Y/2*0.8f);
            // if tutorialText is a child of Node it will move with it when we tilt the vita
            HelpContainer.AddChild(tutorialText,100);
            
            // The fade starts after a delay of 10 on the scene's action clock.
            RunAction(BRINENEXSequence.Construct(new BRINENEXDelayTime(10),new Sce.PlayStation.HighLevel.GameEngine2D.CallFunc(fadeOutTutorialsFunc)));
        }

        public override void Update(float dt)
        {
            if(cameraStartOn)
            {
                cameraStartTimer+=dt;
            }
            // This check also runs when no pan is active; the timer is then 0 and cameraRunTime is
            // at least 1.5, so it fires only at the end of a pan.
            if(cameraStartTimer >= cameraRunTime - 0.25f)
            {
                cameraStartOn = false;
                cameraStartTimer = 0.0f;
                _state = GameState.PLAYING;
            }
            
            // Advances the shared Scheduler by ten times dt on every frame in every state, so
            // whatever it drives keeps moving during the pan and while PAUSED.
            Scheduler.Instance.OnTick(dt*10);
            
            // Physics, input, elapsed Time and child updates through base.Update run only while
            // PLAYING and not during a scene transition.
            if(_state == GameState.PLAYING && !Director.Instance.CurrentScene.IsTransitionScene())
            {
                Time += dt;
                base.Update(dt);
                Vector2 gravity = new Vector2(0,0);
                
                
                _physicNode.SimDt = dt;
                _physicNode.Simulate(click_index, gravity, gravity);
                readInput();
                handleInput();
                
                
                
                
                
                    // farPlaneNode is centred on the view, so a cloud with X above window_width/2
                    // has left the right edge. It moves back to -window_width/2 - 400 and drifts
                    // one window width with a duration of 500, 1500 or 2500 according to i%3,
                    // giving three speeds.
                    int i = 0;
                    if(farPlaneNode != null)
                    {
                    foreach(SpriteUV cloud in farPlaneNode.Children)
                    {
                        if(cloud.Position.X > window_width/2 )
                        {
                           cloud.Position =  new Vector2(-window_width/2 - 400,cloud.Position.Y);
                           cloud.StopAllActions();
                           Sce.PlayStation.HighLevel.GameEngine2D.Sequence ac = new Sce.PlayStation.HighLevel.GameEngine2D.Sequence();
                           
                           ac.Add(new Sce.PlayStation.HighLevel.GameEngine2D.MoveTo(new Vector2(cloud.Position.X + window_width,cloud.Position.Y),500.0f + (i%3) *1000));
                           
                           cloud.RunAction(ac);
                        }
                        i++;
                    }
                    }
            }
            // Runs in every state; UpdateCamera itself skips repositioning while PAUSED.
            UpdateCamera();
        }
        
        /// <summary>
        /// Copies the tangent friction of the first body in the hero's contact list into the
        /// physics node. With no contacts, the previous value stays.
        /// </summary>
        public void setFriction()
        {
            
            if(hero.contactList.Count > 0)
            {
                _physicNode.TangentFriction = hero.contactList[0].Body.tangentFriction;
            }
        }
        
        /// <summary>
        /// Seven clouds start evenly spaced: with width 960, the integer step 1360/7 = 194 gives X
        /// from -880 to 284. Sprite names cycle through chmura01 to chmura03 from a random start.
        /// Heights follow numberY = (numberY + h/7) % (h/5), plus 30; for h = 544 that is (numberY
        /// + 77) % 108.
        /// </summary>
        private void createClouds()
        {
            farPlaneNode = new SpriteList(SpriteLoader.TextureInfoCache["/Application/data/Sprites/menu_buttons.png"]);
            farPlaneNode.Position = new Vector2(window_width/2f,window_height/2f);
            AddChild(farPlaneNode);
            int max = 7;
            Random rand = new Random();
            int number = rand.Next(Int32.MaxValue) % 3;
            int numberY = rand.Next(Int32.MaxValue) % (window_height/4);
            for(int i = 0; i < max; i++ )
            {
                string name = String.Format("chmura0{0}", ((number + i) % 3 ) + 1);
                SpriteUV cloud = SpriteLoader.Create(name);
                cloud.Scale = new Vector2(DeviceScale);
                 
                 
                
                numberY = (numberY + window_height/7)%(window_height/5);
                cloud.Position = new Vector2((window_width+400)/max*i - window_width/2 - 400,30+numberY);
                cloud.Color = new Vector4(1.0f,1.0f,1.0f,0.85f);
                if(worldNumber == 2)
                {
                   // World 2 clouds get a bluish tint: red and green are 244 to 250 out of 255,
                   // blue is full, and alpha is 245/255.
                   int color = rand.Next()%7;
                   cloud.Color = new Vector4((244+color)/255.0f,(244+color)/255.0f,1.0f,245/255.0f);
                }
                // From the first cloud on, rand is replaced by Common.Random, so later tints draw
                // from that generator.
                rand = Common.Random;
                float speed = (rand.Next(2)+1)/10f;
                float speedY = (rand.Next(2)+1)/10f;
                
                farPlaneNode.AddChild(cloud,max%3);
                
                Random delayRand = new Random();
                delayRand.Next(500,1000);
                Sce.PlayStation.HighLevel.GameEngine2D.Sequence ac = new Sce.PlayStation.HighLevel.GameEngine2D.Sequence();
                
                // max%3 is 1, so every initial drift takes 1000. Later drifts set in Update use
                // the per-cloud i%3.
                ac.Add(new Sce.PlayStation.HighLevel.GameEngine2D.MoveTo(new Vector2(cloud.Position.X + window_width,cloud.Position.Y),500.0f + (max%3) *500));
                
                cloud.RunAction(ac);
                
            }
        }
        
        public override void Draw()
        {
            base.Draw();
           
        }
        
        /// <summary>
        /// Half the gap between the scaled viewport and a 960x544 reference at scale 0.8. A 960x544
        /// view gives (96, 54.4) at DeviceScale 1 and (0, 0) at 0.8. The window size and
        /// DeviceScale must be set first.
        /// </summary>
        private void CreateDeviceDiff()
        {
            Vector2 NormalLevelSize = new Vector2(960.0f,544.0f);
            float normal_camera_scale = 0.8f;
            DeviceCenterDiff = new Vector2((window_width*DeviceScale - NormalLevelSize.X*normal_camera_scale)/2,(window_height*DeviceScale - NormalLevelSize.Y*normal_camera_scale)/2);
            
        }
        
        /// <summary>
        /// Centres the hero: his position times DeviceScale is subtracted from the screen centre,
        /// then clamped. For example, a hero at (1000, 300) at scale 0.8 on 960x544 gives (-320,
        /// 32), which clamps to (-320, 0). While PAUSED, the opening MoveTo controls the position
        /// instead.
        /// </summary>
        private void UpdateCamera()
        {
            if(_state != GameState.PAUSED){
            gameNodeScreen.Position = new Vector2(-hero.Position.X*DeviceScale + window_width/2, -hero.Position.Y*DeviceScale + window_height/2);
            gameNodeScreen.Position = new Vector2(FMath.Clamp(gameNodeScreen.Position.X, -levelSize.X, 0.0f), FMath.Clamp(gameNodeScreen.Position.Y, -levelSize.Y - DeviceCenterDiff.Y, -DeviceCenterDiff.Y));
            }
            if(snowSystem!= null){
            // Keeps the snow emitter at a fixed spot relative to the view as gameNodeScreen
            // scrolls, dividing by the node's scale to convert into its local units.
            snowSystem.Position = new Vector2(window_width/2*1.0f/gameNodeScreen.Scale.X, (-gameNodeScreen.Position.Y + window_height*1.0f/gameNodeScreen.Scale.X));
            }
            
            
        }
        
        private void readInput()
        {
            
            _touchData = BRINENEXButton._touchData;
        }
        
        /// <summary>
        /// Turns input into calls to addForceToHero: +1 for the left screen half, L, a stick pushed
        /// left, or tilt below the dead zone; -1 for the opposite. Several sources can fire in one
        /// frame, and each call blends into lastForce.
        /// </summary>
        private void handleInput()
        {
            
            Vector2 clicked_pos = Vector2.Zero;
            
            if(_hud._controlType == Hud.ControlType.TOUCH){
            foreach(TouchData touch in _touchData)
            {
                if((touch.Status == TouchStatus.Down) || (touch.Status == TouchStatus.Move))
                {
                    
                    // Touch coordinates run from -0.5 to 0.5, so adding 0.5 and multiplying by the
                    // viewport gives pixels. On a 960-wide view, X 0.25 gives 720, the right half,
                    // so the direction is -1. A touch exactly at the centre applies nothing.
                    clicked_pos.X = (touch.X + 0.5f)*window_width;
                    clicked_pos.Y = (touch.Y + 0.5f)*window_height;
                    clicked_pos.Y = window_height - clicked_pos.Y;
                    
                    if(clicked_pos.X > window_width/2.0f)
                    {
                        addForceToHero(-1.0f);
                    } 
                    else if(clicked_pos.X < window_width/2.0f)
                    {
                        
                        addForceToHero(1.0f);
                    }
                       
                       
                    
                }
            }
            
            GamePadData button = GamePad.GetData(0);
            
            // This is an equality test, not a bit test, so R or L counts only when it is the only
            // button held.
            if(button.Buttons == GamePadButtons.R)
            {
               
               addForceToHero(-1.0f);
            }
            else if(button.Buttons == GamePadButtons.L)
            {
                
               addForceToHero(1.0f);
            }
            
            if(button.Buttons == GamePadButtons.Back && _state == GameState.PLAYING){
                
                // Outside level 0, Back opens the in-game menu once, unless the menu or the
                // summary is already showing. In level 0 it fades to SettingsScene instead.
                if(!_hud.showedInGameMenu && !_hud.summaryShowed && levelNumber != 0)
                {
                _hud.showedInGameMenu = true;
                _hud.showInGameMenu(true);
                }
                else if(levelNumber == 0 && !Director.Instance.CurrentScene.IsTransitionScene())
                {
                    Director.Instance.ReplaceScene(new TransitionSolidFade(new SettingsScene()){
                    Duration = 0.5f,
                    Tween = x => Math.Linear(x)});
                }
            }
			
            
            
            if((button.AnalogRightX > 0.5f) || (button.AnalogLeftX > 0.5f))
            {
               
               addForceToHero(-1.0f);
            }
            else if((button.AnalogRightX < -0.5f) || (button.AnalogLeftX < -0.5f))
            {
               
               addForceToHero(1.0f);
            }
            }
            else if(_hud._controlType == Hud.ControlType.TILT)
            {
                MotionData data = Motion.GetData(0);
                Vector3 acceleration = data.Acceleration;
                // The first non-zero reading becomes the neutral tilt, and later readings are
                // measured against it. tiltBaselineX is static, so the baseline carries over to
                // later levels.
                if(tiltBaselineX == 0)
                {
                    tiltBaselineX = acceleration.X;
                }
                
                acceleration.X -= tiltBaselineX;
                
                
                // Scaling by 100 makes the dead zone of 25 equal to a change of 0.25 in
                // acceleration from the baseline.
                clicked_pos.X = acceleration.X * 100f;
                float deadZone = 25.0f;
                if(clicked_pos.X > deadZone)
                {
                    
                    addForceToHero(-1.0f);
                }
                else if(clicked_pos.X < -deadZone)
                {
                    
                    addForceToHero(1.0f);
                }
            }
            
        }
        
        
        
        
        /// <summary>
        /// Sets the torque rather than adding to it: 45% of the new push (60 times mass, signed by
        /// direction) plus 55% of the previous torque. With mass 1 and direction -1, successive
        /// calls give -27, then -41.85, approaching -60. Angular velocity is then limited to ±12.
        /// </summary>
        public void addForceToHero(float direction)
        {
            float force = 60f*hero.Body.Mass;
            float moveSmooth = 0.45f;
            hero.Body.Torque = direction*force*moveSmooth + lastForce*(1.0f-moveSmooth);
            lastForce = hero.Body.Torque;
            if(hero.Body.AngularVelocity > 12.0f)
            {
                hero.Body.AngularVelocity = 12.0f;
            }
            if(hero.Body.AngularVelocity < -12.0f)
            {
                hero.Body.AngularVelocity = -12.0f;
            }
        }
        
        /// <summary>
        /// Cleans up all children, actions and schedules, then fades to a fresh GameNode for the
        /// same level unless a transition is already running.
        /// </summary>
        public void restartLevel()
        {
            gameNodeScreen.RemoveAllChildren(true);
            RemoveAllChildren(true);
            StopAllActions();
            UnscheduleAll();
            if(!Director.Instance.CurrentScene.IsTransitionScene())
            {
            Director.Instance.ReplaceScene(new TransitionSolidFade(new GameNode(worldNumber, levelNumber)){
                    Duration = 0.5f,
                    Tween = x => Math.Linear(x)});
            }
            GC.Collect();
        }
        
        public void nextLevel()
        {
            gameNodeScreen.RemoveAllChildren(true);
            RemoveAllChildren(true);
            StopAllActions();
            UnscheduleAll();
            // (world-1)*LEVELS_PER_WORLD + level + 1 is the global index of the following level.
            // Indices of 73 or more are not saved.
            if((uint)((worldNumber-1)*GameConstants.LEVELS_PER_WORLD + levelNumber + 1) < 73)
            {
                Common.SaveScoreOnLevel(1,(uint)((worldNumber-1)*GameConstants.LEVELS_PER_WORLD + levelNumber + 1));
            }
            
            // After the last level of a world, world 3 goes to Outro and the other worlds go to
            // their SubMenuScene; otherwise the next level of the same world loads.
            if(levelNumber +1 > GameConstants.LEVELS_PER_WORLD)
            {
                if(worldNumber == 3)
                {
                    if(!Director.Instance.CurrentScene.IsTransitionScene())
                    {
                        Director.Instance.ReplaceScene(new TransitionSolidFade(new Outro()){
                        Duration = 0.5f,
                        Tween = x=> Math.Linear(x)});
                    }
                }
                else
                {
                    if(!Director.Instance.CurrentScene.IsTransitionScene())
                    {
                        Director.Instance.ReplaceScene(new TransitionSolidFade(new SubMenuScene(worldNumber)){
                        Duration = 0.5f,
                        Tween = x=> Math.Linear(x)
                        });
                    }
                }
            }
            else
            {
                if(!Director.Instance.CurrentScene.IsTransitionScene())
                {
                    Director.Instance.ReplaceScene(new TransitionSolidFade(new GameNode(worldNumber, levelNumber+1)){
                    Duration = 0.5f,
                    Tween = x => Math.Linear(x)});
                }
            }
                
           
           GC.Collect();
        }
        
        public void increaseScore()
        {
            Score += 1;
            _hud.onUpdateScore(Score);
        }
        
        /// <summary>
        /// Spawns one rock at a random X. With gravity Y below zero it starts 1.25 view heights up,
        /// adjusted by gameNodeScreen's Y, and moves to y = -50; otherwise it moves to 1.25 heights
        /// + 50. After the move the rock is removed and startRocks runs again, so each chain keeps
        /// one rock alive.
        /// </summary>
        public void startRocks(object sender)
        {
            
            float y = _physicNode.Gravity.Y;
            float rockY = 0;
            if(y < 0)
            {   
                rockY = window_height*1.25f - gameNodeScreen.Position.Y;
            }
            else
            {
                rockY = 0 + gameNodeScreen.Position.Y;
            }
            
            Random rand = Common.Random;
            // rand.Next() is non-negative, so the name is rock1 to rock6.
            string rockname = String.Format("rock{0}", (rand.Next() % 6) + 1);
            SpriteUV rock = SpriteLoader.Create(rockname);
            rock.CenterSprite();
            rockBatch.AddChild(rock);
                          
            // Masking with int.MaxValue clears the sign bit of getRandom, so the remainder falls
            // between 0 and window_width - 1.
            rock.Position = new Vector2((getRandom() & int.MaxValue) % window_width,rockY);
            MoveTo action = null;
            if(y<0)
                action = new MoveTo(72 + (rand.Next() % 24),new Vector2(rock.Position.X,-50));
            else
                action = new MoveTo(72 + (rand.Next() % 24),new Vector2(rock.Position.X,window_height*1.25f + 50));
            CallFuncN callDelete = new  CallFuncN(removeRocks);
            CallFuncN callStart = new CallFuncN(startRocks);
            
             
            // A repeating UltimateRotateBy built from a random 15 to 29 and pi/3 with a random
            // sign.
            ActionManager.Instance.AddAction(new RepeatForever(new UltimateRotateBy(15 + (rand.Next() % 15) , (((float)System.Math.PI)/3f) * (rand.Next() % 2 == 0 ? 1 : -1))), rock);
            // The order matters: the rock is removed before the next one starts, so rockBatch does
            // not grow.
            ActionManager.Instance.AddAction(Sequence.Construct(new FiniteTimeAction[] {action,callDelete,callStart}), rock);
            
        }
            
            
       /// <summary>
       /// sender is the node the sequence runs on, which is the rock itself.
       /// </summary>
       public void removeRocks(object sender)
        {
            
            rockBatch.RemoveChild((SpriteUV)sender, true);
        }
       /// <summary>
       /// Two 16-bit multiply-with-carry generators. Each keeps its value in the low 16 bits and
       /// its carry in the high bits, and the result joins z's low half shifted up with w. The int
       /// arithmetic can go negative, which is why callers mask with int.MaxValue before taking a
       /// remainder.
       /// </summary>
       public int getRandom()
       {
        z = 36969*(z&65535) + (z>>16);
        w = 18000*(w&65535) + (w>>16);
        return (z << 16) + w; 
       }
        
        
    }
}
