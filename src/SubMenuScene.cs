/*
 * Runs the world-selection menu as a horizontally paged carousel of planets, one page per world.
 * The constructor makes sure the menu music is playing, builds the star total label and the
 * navigation buttons, then calls createPlanets to lay out every planet, its cloud layers and its
 * full-screen ground backdrop. It finally calls clickedNext with the requested starting page. Next
 * and previous (by button or by swipe) change currentPlanet, slide _planetsNode to
 * -WIDTH*currentPlanet and swap which world's ground is visible. blockButton holds off further
 * moves until a delayed unlockButton call. On arrival, checkIfUnlocked opens a locked world once
 * the player's stars reach its requirement and saves it; tapping an opened planet pulses it and
 * leads to that world's level menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Math = Sce.PlayStation.HighLevel.GameEngine2D.Base.Math;


namespace RollInTheHole_Vita
{
	public class SubMenuScene : Scene
	{
		/// <summary>
		/// Viewport size, filled in by the constructor; WIDTH is also the width of one planet page,
		/// so page i spans x from WIDTH*i to WIDTH*(i+1).
		/// </summary>
		private static float WIDTH;
		private static float HEIGHT;

		/// <summary>
		/// Parent of the planets, cloud layers, lock overlays and title art; moving it to
		/// (-WIDTH*currentPlanet, 0) scrolls the carousel.
		/// </summary>
		private Node _planetsNode;

		/// <summary>
		/// Holds one ground node per world in world order, so Children[currentPlanet] is the
		/// current world's backdrop; drawn at -100, behind everything else.
		/// </summary>
		private Node _background;

		private BRINENEXButton[] _planets;

		/// <summary>
		/// Per-world cloud layers centred on each planet: cloudsNode is added after the planet and
		/// draws over it, while cloudsNode2 is added at -10 and draws under it.
		/// </summary>
		private Node[] cloudsNode;
		private Node[] cloudsNode2;

		/// <summary>
		/// Decoration sprites indexed by [world, slot]; each world uses up to 20 slots.
		/// </summary>
		private SpriteUV[,] clouds;

		private BRINENEXButton next;
		private BRINENEXButton back;

		/// <summary>
		/// Set when the scene opens on a page other than the first, so that clickedNext jumps there
		/// with a zero-length move instead of sliding; it is cleared after every move.
		/// </summary>
		private bool diff;

		private SpriteList _backgroundBatch;

		/// <summary>
		/// Zero-based index of the page being shown.
		/// </summary>
		private int currentPlanet = 0;
		/// <summary>
		/// True while a page change is animating; it is cleared by unlockButton, which runs from a
		/// delayed CallFunc on _planetsNode.
		/// </summary>
		private bool blockButton = false;
		private Label starsLabel;

		/// <summary>
		/// swipe stays true while a touch counts as a drag, and planet taps and goToLevelMenu
		/// ignore input while it is set.
		/// </summary>
		private List<TouchData> _touchData;
		private Vector2 startPoint;
		private Vector2 endPoint;
		private bool swipe;

		/// <summary>
		/// Lock overlays indexed by world; an entry stays null for worlds that were already opened
		/// when the scene was built.
		/// </summary>
		public BRINENEXButton[] lockedSpr;
		/// <summary>
		/// Throttles lockedClick; it is reset by unlockButtonLock five seconds after each accepted
		/// click.
		/// </summary>
		private bool lockButton = false;
		/// <summary>
		/// Every FontMap created for this scene's labels, so that OnExit can dispose them.
		/// </summary>
		private List<FontMap> fontMaps = new List<FontMap> ();
		 
		public override void OnEnter ()
		{
			base.OnEnter ();
			// Registers the scene's nodes to be disposed when the scene leaves the director.
			this.RegisterDisposeOnExitRecursive ();

		}

		public override void OnExit ()
		{
			base.OnExit ();
			// The font maps are made anew on each visit, so they go with the scene.
			foreach (FontMap fontMap in fontMaps)
				fontMap.Dispose ();
		}
		int i = 1;


		/// <summary>
		/// planet is the zero-based page to open on; the default 0 shows the first world.
		/// </summary>
		public SubMenuScene (int planet = 0)
		{
			// Drops the loader's cached entries for these two names and forces a collection before
			// the menu's sprites are created.
			SpriteLoader._infos.Remove ("zalrizo");
			SpriteLoader._infos.Remove ("renridex");
			GC.Collect ();

			// The existing player is stopped and disposed before the new one is created. Either
			// branch restarts the menu music only if it is not already playing, and the mute
			// setting decides the volume.
			if (planet == 2 && !SoundSystem.currentBGM.Contains ("lost_lollipop_03")) {
				if (SoundSystem.BGMPlayer != null) {
					SoundSystem.BGMPlayer.Stop ();
					SoundSystem.BGMPlayer.Dispose ();
					SoundSystem.currentBGM = "";
				}
				GC.Collect ();
				var bgm = new Bgm("/Application/data/sounds/lost_lollipop_03.mp3");
				SoundSystem.BGMPlayer = bgm.CreatePlayer ();
				SoundSystem.BGMPlayer.Loop = true;
				SoundSystem.currentBGM = "lost_lollipop_03";
				if (SoundSystem.isMute) {
					SoundSystem.BGMPlayer.Volume = 0f; 
				}else{
					SoundSystem.BGMPlayer.Volume = 1f; 
				}
				SoundSystem.BGMPlayer.Play();
			} else if (!SoundSystem.currentBGM.Contains ("lost_lollipop_03")) {
				if (SoundSystem.BGMPlayer != null) {
					SoundSystem.BGMPlayer.Stop ();
					SoundSystem.BGMPlayer.Dispose ();
				}
				var bgm = new Bgm("/Application/data/sounds/lost_lollipop_03.mp3");
				SoundSystem.BGMPlayer = bgm.CreatePlayer ();
				SoundSystem.BGMPlayer.Loop = true;
				SoundSystem.currentBGM = "lost_lollipop_03";
				if (SoundSystem.isMute) {
					SoundSystem.BGMPlayer.Volume = 0f; 
				}else{
					SoundSystem.BGMPlayer.Volume = 1f; 
				}
				SoundSystem.BGMPlayer.Play();
			}
			// Both sizes are read before any layout, because every position below is computed from
			// them.
			WIDTH = Director.Instance.GL.Context.GetViewport ().Width;
			HEIGHT = Director.Instance.GL.Context.GetViewport ().Height;
			Camera.SetViewFromViewport ();

			FontMap kanjiFontMap;
			// When Strings.JA_KO_ZH is set the system font is used; otherwise the label uses the
			// bundled Dion.ttf at the same size.
			if (Strings.JA_KO_ZH) {
				kanjiFontMap = new FontMap (new Sce.PlayStation.Core.Imaging.Font (FontAlias.System, 50, FontStyle.Regular), Strings.charset, 512);
			} else {
				kanjiFontMap = new FontMap (new Sce.PlayStation.Core.Imaging.Font ("/Application/data/Fonts/Dion.ttf", 50, FontStyle.Regular), Strings.charset, 512);
			}
			fontMaps.Add (kanjiFontMap);
			starsLabel = new Label ();
			starsLabel.FontMap = kanjiFontMap;
			starsLabel.Position = new Vector2 (WIDTH / 2f, 20f); 
			// The total is TotalStars plus creditsStars, which is the same sum checkIfUnlocked
			// compares against each world's requirement.
			starsLabel.Text= Strings.StringsCache["Total"]+": "+(Common.TotalStars()+Common.saveData.creditsStars).ToString();
			// Shifts the label left by a quarter of its rendered width and up by 10 so that it
			// sits near the top centre.
			starsLabel.Position -= new Vector2(starsLabel.GetlContentLocalBounds().Size.X/4f,10f);

			this.AddChild (starsLabel,100);

			// This button returns to MenuScene through a LoadingScene. Once its handler is wired,
			// the field is reused for the previous-page button, so later code refers only to that
			// one.
			back = new BRINENEXButton ("back");
			back.Position = new Vector2 (40f, (HEIGHT)-40f);

			back.Clicked += delegate(object sender, EventArgs e) {
				// Does not start a second scene replacement while a transition is already running.
				if (!Director.Instance.CurrentScene.IsTransitionScene ()) {
					Scene loadScene = new LoadingScene (new MenuScene ());
					Director.Instance.ReplaceScene (new TransitionSolidFade (loadScene) { Duration = 0.5f, Tween = (x => Math.Linear (x)) });
				}

			};

			this.AddChild(back,100);


			next = new BRINENEXButton ("btn-next");
			next.Position = new Vector2 (WIDTH - 40f, 40f);
			
			// Stops any lock spin left over from the page being left. The sound plays only while
			// next is visible, so it is silent on the last page, where clickedNext does nothing.
			next.Clicked += delegate(object sender, EventArgs e) {
				Unschedule(new DSchedulerFunc (rotateLock));
				if(next.Visible)SoundSystem.PlaySound("menu_map_change_v1");
				clickedNext(1);
				diff = false;

			};

			this.AddChild(next,100);

			
			back = new BRINENEXButton ("btn-prev");
			back.Position = new Vector2 (40f, 40f);
			
			// Steps back one page. The same sequence runs for a rightward swipe in Update.
			back.Clicked += delegate(object sender, EventArgs e) {
				Unschedule(new DSchedulerFunc (rotateLock));
				if(!blockButton){
					// Nothing to do on the first page; the button also stays locked out while a
					// previous move is animating.
					if(currentPlanet==0)return;

					blockButton = true;
					SoundSystem.PlaySound("menu_map_change_v1");
					
					// The ground is hidden before the index changes and the new one is shown after
					// it, so exactly one world's backdrop stays visible.
					fadeOutBackground();
					currentPlanet--;
					fadeInBackground();
					if(currentPlanet>=0){
						_planetsNode.RunAction(new Sce.PlayStation.HighLevel.GameEngine2D.MoveTo(new Vector2(-WIDTH*(currentPlanet),0f),.5f));
					}else{
						back.Visible=false;
					}
					
					if(currentPlanet==0){
						back.Visible=false;
					}else back.Visible=true;
					
					// After stepping back there is always a page to the right, so next is shown
					// again.
					if(currentPlanet<GameConstants.MAX_WORLDS){
						next.Visible=true;
					}
					
					// Releases blockButton after 0.5s, which matches the duration of the slide.
					_planetsNode.RunAction(BRINENEXSequence.Construct(
						new Sce.PlayStation.HighLevel.GameEngine2D.DelayTime(.5f),
						new Sce.PlayStation.HighLevel.GameEngine2D.CallFunc(unlockButton)
					));
				}

			};
			
			// Hidden at start because the scene opens on page 0 unless clickedNext moves it
			// forward.
			back.Visible=false;

			this.AddChild(back,100);

			// createPlanets must run before clickedNext, which reads _background children and
			// moves _planetsNode.
			createPlanets ();
			// Enables the per-frame Update override that handles gamepad and swipe input.
			ScheduleUpdate (0);
			// Example: planet=2 sets diff, so clickedNext(2) moves the index from 0 to 2 and
			// places the carousel at -2*WIDTH at once. planet=0 calls clickedNext(0), which leaves
			// the index at 0 but still runs checkIfUnlocked for the first world.
			if (planet != 0)
				diff = true;
			clickedNext (planet);
		}

		/// <summary>
		/// Advances currentPlanet by addNumber, which is 1 for next or swipe and the starting page
		/// when called from the constructor. It slides or jumps the carousel, updates arrow
		/// visibility, tries to unlock the world it arrives on, then schedules unlockButton.
		/// </summary>
		private void clickedNext(int addNumber){
			if (!blockButton) {
				// Index 2 is treated as the last page, so no further step is taken from it.
				if (currentPlanet == 2)
					return;
				blockButton = true;
				
				fadeOutBackground ();
				currentPlanet += addNumber;
				fadeInBackground ();
				// A normal step slides over 0.5s.
				if (currentPlanet < GameConstants.MAX_WORLDS && !diff) {
					_planetsNode.RunAction (new Sce.PlayStation.HighLevel.GameEngine2D.MoveTo (new Vector2 (-WIDTH * (currentPlanet), 0f), .5f));
				} else if (currentPlanet < GameConstants.MAX_WORLDS && addNumber != 0 && diff) {
					_planetsNode.RunAction (new Sce.PlayStation.HighLevel.GameEngine2D.MoveTo (new Vector2 (-WIDTH * (currentPlanet), 0f), 0f));
				} else {
					// Reached when the new index is at or past MAX_WORLDS; next is hidden.
					next.Visible = false;
				}
				diff = false;
				// Runs on every arrival, so reaching a locked world with enough stars opens it
				// right away.
				checkIfUnlocked (currentPlanet);
				if (currentPlanet >= 1) {
					back.Visible = true;
				}
				
				if (currentPlanet == GameConstants.MAX_WORLDS - 1) {
					next.Visible = false;
				}		
				// The initial positioning releases the lock at once, while a single step waits for
				// its 0.5s slide to finish.
				if (addNumber != 1) {
					_planetsNode.RunAction (BRINENEXSequence.Construct (
			new Sce.PlayStation.HighLevel.GameEngine2D.DelayTime (.0f),
			new Sce.PlayStation.HighLevel.GameEngine2D.CallFunc (unlockButton)
					));
				} else {
					_planetsNode.RunAction (BRINENEXSequence.Construct (
			new Sce.PlayStation.HighLevel.GameEngine2D.DelayTime (.5f),
			new Sce.PlayStation.HighLevel.GameEngine2D.CallFunc (unlockButton)
					));
				}
			}
		}
		/// <summary>
		/// Sets every sprite of the current world's ground node to fully transparent black. It acts
		/// on whatever currentPlanet is at call time, so callers run it before changing the index.
		/// </summary>
		public void fadeOutBackground(){
			var currentNode = _background.Children [currentPlanet];
			foreach (SpriteUV child in currentNode.Children) {
				child.Color=new Vector4(0f,0f,0f,0f);
			}
		}
		/// <summary>
		/// Restores white, opaque colour on the current world's ground sprites; the swap has no
		/// tween.
		/// </summary>
		public void fadeInBackground(){
			var currentNode = _background.Children [currentPlanet];
			foreach (SpriteUV child in currentNode.Children) {
				child.Color=new Vector4(1f,1f,1f,1f);
			}
		}
		public void unlockButton(){
			blockButton = false;
		}

		/// <summary>
		/// The scheduler is ticked by a fixed 0.16 each frame rather than by dt, so scheduled
		/// actions advance by the same step whatever the frame time.
		/// </summary>
		public override void Update (float dt) {

			Scheduler.Instance.OnTick(0.16f);
			
			base.Update(dt);
			
			// Check the back button
			if (GamePad.GetData(0).Buttons == GamePadButtons.Back && !Director.Instance.CurrentScene.IsTransitionScene())
			{
				// Go back to the top-level menu
				
				
				Director.Instance.ReplaceScene(new TransitionSolidFade(new MenuScene()) { Duration = 0.5f, Tween = (x => Math.Linear(x)) });
				
			}

			// Uses the touch list shared through BRINENEXButton rather than reading the touch
			// state directly.
			_touchData = BRINENEXButton._touchData;
			foreach (var t in _touchData){

				// Any touch event first marks a swipe. Only an Up with under 20px of travel, or a
				// Move event, clears it, which lets a plain tap reach the planet's click handler.
				swipe = true;
				if (t.Status == TouchStatus.Down)
				{		
					// Converts the normalized touch X into pixels. Example with WIDTH 960: a down
					// at X=-0.1 gives 384, and an up at X=-0.2 gives 288.
					startPoint.X = (t.X + 0.5f)*WIDTH;
					swipe = true;
				}
				if (t.Status == TouchStatus.Up)
				{	
					endPoint.X = (t.X + 0.5f)*WIDTH;

					// A leftward drag of more than 20px, such as 288-384=-96, acts like pressing
					// next.
					if(endPoint.X - startPoint.X < -20f){
						swipe = true;
						Unschedule(new DSchedulerFunc (rotateLock));
						if(next.Visible)SoundSystem.PlaySound("menu_map_change_v1");
						clickedNext(1);
						diff = false;
					}else if(endPoint.X - startPoint.X > 20f){

						if(currentPlanet==0)break;
						swipe = true;
						Unschedule(new DSchedulerFunc (rotateLock));
						if(!blockButton){
							if(currentPlanet==0)return;
							
							blockButton = true;
							SoundSystem.PlaySound("menu_map_change_v1");
							
							fadeOutBackground();
							currentPlanet--;
							fadeInBackground();
							if(currentPlanet>=0){
								_planetsNode.RunAction(new Sce.PlayStation.HighLevel.GameEngine2D.MoveTo(new Vector2(-WIDTH*(currentPlanet),0f),.5f));
							}else{
								back.Visible=false;
							}
							
							if(currentPlanet==0){
								back.Visible=false;
							}else back.Visible=true;
							
							if(currentPlanet<GameConstants.MAX_WORLDS){
								next.Visible=true;
							}
							
							_planetsNode.RunAction(BRINENEXSequence.Construct(
								new Sce.PlayStation.HighLevel.GameEngine2D.DelayTime(.5f),
								new Sce.PlayStation.HighLevel.GameEngine2D.CallFunc(unlockButton)
								));
						}
					}else {
						swipe = false;
					}

				}
				// Movement during the drag keeps taps suppressed for this event.
				if (t.Status == TouchStatus.Move)		
				{
					swipe = false;
				}	
			}

			// Button input is processed after the swipe flag is settled for this frame, so click
			// handlers read the current value.
			BRINENEXButton.handleInput();			

		}

		private void unlockSwipe(){
			swipe = false;
		}
		/// <summary>
		/// Maps page 0, 1 and 2 to LevelsMenuScene 1, 2 and 3 through a LoadingScene. It does
		/// nothing while a swipe is active or a transition is running. It is reached from the end
		/// of an opened planet's tap pulse.
		/// </summary>
		public void goToLevelMenu(){
			if(!swipe){
				if(currentPlanet==0){
					if (!Director.Instance.CurrentScene.IsTransitionScene ()) {
						Scene loadScene = new LoadingScene (new LevelsMenuScene (1));
						Director.Instance.ReplaceScene (new TransitionSolidFade (loadScene) { Duration = 0.5f, Tween = (x => Math.Linear (x)) });
					}
					return;
				}else if(currentPlanet==1){
					if (!Director.Instance.CurrentScene.IsTransitionScene ()) {
						Scene loadScene = new LoadingScene (new LevelsMenuScene (2));
						Director.Instance.ReplaceScene (new TransitionSolidFade (loadScene) { Duration = 0.5f, Tween = (x => Math.Linear (x)) });
					}
					return;
				}else if(currentPlanet==2){
					if (!Director.Instance.CurrentScene.IsTransitionScene ()) {
						Scene loadScene = new LoadingScene (new LevelsMenuScene (3));
					    Director.Instance.ReplaceScene (new TransitionSolidFade (loadScene) { Duration = 0.5f, Tween = (x => Math.Linear (x)) });
					}
				}				
			}


		}

		
		/// <summary>
		/// Builds one page per world. Each page gets a planet button centred at x = WIDTH*(i+1) -
		/// WIDTH/2 (with WIDTH 960 and i=1, that is 1440), a lock overlay if the world is not yet
		/// open, cloud layers, title art and a 2x2 ground backdrop. It then schedules the constant
		/// rotations.
		/// </summary>
		private void createPlanets() {	

			
			lockedSpr = new BRINENEXButton[GameConstants.MAX_WORLDS];

			//planet sprites node
			_planetsNode = new Node ();
			this.AddChild (_planetsNode);
			_background = new Node ();
			// The backdrop container sits at -100 so the ground stays behind the planets.
			this.AddChild (_background,-100);

			
			//Planet sprites
			_planets = new BRINENEXButton[GameConstants.MAX_WORLDS];
			
			cloudsNode = new Node[GameConstants.MAX_WORLDS];
			cloudsNode2 = new Node[GameConstants.MAX_WORLDS];
			for (int i = 0; i < GameConstants.MAX_WORLDS; i++) {

				var spriteName = string.Format("planet{0}",i+1);
				
				_planets[i] = new BRINENEXButton(spriteName);
				_planets[i].Position = new Vector2(WIDTH * (i+1) - (WIDTH / 2f), HEIGHT / 2f);
				_planets[i].Scale = GameConstants.GLOBAL_SCALE;
				// A world is locked when its 1-based number exceeds openedWorlds. Example: with
				// openedWorlds=1, world index 1 is locked and its label asks for 1*40 = 40.
				if(i+1>Common.saveData.openedWorlds){
					lockedSpr[i] = new BRINENEXButton("unlock_world");
					lockedSpr[i].Position = _planets [i].Position;
					lockedSpr[i].Scale = GameConstants.GLOBAL_SCALE;
					_planetsNode.AddChild(lockedSpr[i],10);
					
					FontMap kanjiFont = new FontMap (new Sce.PlayStation.Core.Imaging.Font("/Application/data/Fonts/Dion.ttf", 40, FontStyle.Regular), Strings.charset, 512 );
					fontMaps.Add (kanjiFont);
					
					Label topTextLabel = new Label ();
					topTextLabel.FontMap = kanjiFont;
					topTextLabel.Position = new Vector2(-15f,0f); 
					topTextLabel.Text=Strings.StringsCache["Collect"]+" "+(i*40).ToString();
					topTextLabel.Position -= new Vector2 ( topTextLabel.GetlContentLocalBounds ().Size.X/2f, 30f);
					
					lockedSpr[i].AddChild (topTextLabel,100);
					Label topTextLabel2 = new Label ();
					topTextLabel2.FontMap = kanjiFont;
					topTextLabel2.Position = new Vector2 (0f, (-topTextLabel2.GetlContentLocalBounds ().Size.Y));
					topTextLabel2.Text=Strings.StringsCache["To_Unlock"];
					topTextLabel2.Position -= new Vector2 ( topTextLabel2.GetlContentLocalBounds ().Size.X/2f, 30f);
					
					lockedSpr[i].AddChild (topTextLabel2,100);
					var star = SpriteLoader.Create ("lollipopsTotal");
					// Places the lollipop icon relative to the first label's offset so that it
					// sits beside the count.
					star.Position =  new Vector2 (-topTextLabel.Position.X+star.Quad.S.X/2f-30f, topTextLabel.Position.Y+(star.Quad.S.Y)/1.5f-1f);
					star.CenterSprite();
					lockedSpr[i].AddChild (star,100);

					// Stores the world index in the name, because lockedClick parses it back out
					// of the sender.
					lockedSpr[i].Name = i.ToString();
					lockedSpr[i].Clicked += lockedClick;
				}else{
					// The handler pulses the current page's planet and both cloud layers to 80%
					// and back over 0.1s each. The third sequence ends in goToLevelMenu, so the
					// scene changes about 0.2s after the tap.
					_planets[i].Clicked += delegate(object sender, EventArgs e) {
						if(!swipe){
						      Vector2 pos = _planets [currentPlanet].Scale;
								var time = .1f;
								var act = BRINENEXSequence.Construct (
			                               new BRINENEXScaleTo (new Vector2 (pos.X * .8f, pos.Y * .8f), 1f * time),new BRINENEXScaleTo (new Vector2 (pos.X, pos.Y), 1f * time)
								                );
								var actClouds = BRINENEXSequence.Construct (
			                               new BRINENEXScaleTo (new Vector2 (pos.X * .8f, pos.Y * .8f), 1f * time),new BRINENEXScaleTo (new Vector2 (pos.X, pos.Y), 1f * time)
								                );
								var actClouds2 = BRINENEXSequence.Construct (
			                               new BRINENEXScaleTo (new Vector2 (pos.X * .8f, pos.Y * .8f), 1f * time),new BRINENEXScaleTo (new Vector2 (pos.X, pos.Y), 1f * time),
								                new Sce.PlayStation.HighLevel.GameEngine2D.CallFunc (goToLevelMenu)
								                );
								_planets [currentPlanet].RunAction (act);
								cloudsNode[currentPlanet].RunAction (actClouds);
								cloudsNode2[currentPlanet].RunAction (actClouds2);
						}
					};
				}
				// Must run before the lines below, because it creates cloudsNode[i] and
				// cloudsNode2[i].
				createDecorations(i);

				_planetsNode.AddChild(_planets[i]);

				cloudsNode[i].Position = _planets[i].Position;
				cloudsNode[i].Scale = GameConstants.GLOBAL_SCALE;
				_planetsNode.AddChild(cloudsNode[i]);
				
				cloudsNode2[i].Position = _planets[i].Position;
				cloudsNode2[i].Scale = GameConstants.GLOBAL_SCALE;
				_planetsNode.AddChild(cloudsNode2[i],-10);

				SpriteUV backgroundSprites = null;
				// Title art exists for indices 0, 1 and 2; it is placed 40px below the top edge of
				// the page.
				if(i==0)backgroundSprites = SpriteLoader.Create("1-Valley");
				else if(i==1)backgroundSprites = SpriteLoader.Create("2-Ice");
				else if(i==2)backgroundSprites = SpriteLoader.Create("3-Stars");
				backgroundSprites.Position =  new Vector2 (WIDTH*(i+1)-(WIDTH/2f), (HEIGHT/1f)-40f);
				backgroundSprites.CenterSprite();
				_planetsNode.AddChild(backgroundSprites);

				var sprName = string.Format("gr{0}",i+1);

				var groundNode = new Node();
				groundNode.Position = new Vector2(0,0);

				var groundSprite = SpriteLoader.Create(sprName);

				// Scales one ground tile to half the screen in each direction so that four
				// mirrored copies fill it as a 2x2 grid. With WIDTH 960, each tile is 480 wide and
				// the second copy starts at x=480.
				var scale = new Vector2(WIDTH/2/groundSprite.Quad.X.X, HEIGHT/2/groundSprite.Quad.Y.Y);
				groundSprite.Scale=scale;

				// Only the first world's ground starts visible, since the scene opens there; the
				// others stay transparent until fadeInBackground.
				if(i!=0){
					groundSprite.Color = new Vector4(0f,0f,0f,0);
				}

				groundNode.AddChild(groundSprite,-100);

				var groundSprite2 = SpriteLoader.Create(sprName);
				groundSprite2.Scale=scale;
				groundSprite2.Position = new Vector2(groundSprite.Quad.S.X * groundSprite.Scale.X,0);
				// The flips mirror each copy across the shared edges so that the seams line up.
				groundSprite2.FlipU = true;

				if(i!=0){
					groundSprite2.Color = new Vector4(0f,0f,0f,0);
				}

				groundNode.AddChild(groundSprite2,-100);


				var groundSprite3 = SpriteLoader.Create(sprName);
				groundSprite3.Scale=scale;
				groundSprite3.Position = new Vector2(0,groundSprite.Quad.S.Y * groundSprite.Scale.Y);
				groundSprite3.FlipV = true;

				if(i!=0){
					groundSprite3.Color = new Vector4(0f,0f,0f,0);
				}

				groundNode.AddChild(groundSprite3,-100);

				var groundSprite4 = SpriteLoader.Create(sprName);
				groundSprite4.Scale=scale;
				groundSprite4.Position = new Vector2(groundSprite.Quad.S.X * groundSprite.Scale.X,groundSprite.Quad.S.Y * groundSprite.Scale.Y);
				groundSprite4.FlipV=true;
				groundSprite4.FlipU = true;

				if(i!=0){
					groundSprite4.Color = new Vector4(0f,0f,0f,0);
				}

				groundNode.AddChild(groundSprite4,-100);
			

				// Added in world order, so _background.Children[i] is world i's backdrop.
				_background.AddChild(groundNode, -100);
			}
			// Interval 0 runs both callbacks every scheduler tick.
			Schedule(rotate,0);
			Schedule(backwardRotate,0);

		}

		/// <summary>
		/// Gives a locked planet a jelly wobble and a pulse. The overlay runs five
		/// squash-and-stretch steps lasting 0.06, 0.07, 0.09, 0.1 and 0.12s, about 0.44s in all,
		/// from its current scale. lockButton ignores repeat clicks for five seconds.
		/// </summary>
		public void lockedClick(object sender, EventArgs e) {
			if (!lockButton) {
			int i = System.Int32.Parse(((BRINENEXButton)sender).Name);
				lockButton = true;
				Vector2 pos = (lockedSpr [i].Scale);
				BRINENEXScaleTo idleScale = new BRINENEXScaleTo (new Vector2 (pos.X*1.2f, pos.Y*.8f), 0.6f*0.1f,true){IsRelative=false};
				BRINENEXScaleTo idleScale2 = new BRINENEXScaleTo (new Vector2 (pos.X*0.85f, pos.Y*1.15f), 0.7f*0.1f,true){IsRelative=false};
				BRINENEXScaleTo idleScale3 = new BRINENEXScaleTo (new Vector2 (pos.X*1.1f, pos.Y*.9f), 0.9f*0.1f,true){IsRelative=false};
				BRINENEXScaleTo idleScale4 = new BRINENEXScaleTo (new Vector2 (pos.X*.95f, pos.Y*1.05f), 1f*0.1f,true){IsRelative=false};
				BRINENEXScaleTo idleScale5 = new BRINENEXScaleTo (new Vector2 (pos.X, pos.Y), 1.2f*0.1f,true){IsRelative=false};
				var tween = BRINENEXSequence.Construct (idleScale,idleScale2,idleScale3,idleScale4,idleScale5);
				lockedSpr[i].RunAction(tween);

					Vector2 pos2 = (_planets [i].Scale);
						var act = BRINENEXSequence.Construct (
			                               new BRINENEXScaleTo (new Vector2 (pos2.X * .8f, pos2.Y * .8f), 1f*0.1f,false),new BRINENEXScaleTo (new Vector2 (pos2.X, pos2.Y), 1f*0.1f,false)
							);
						var actClouds = BRINENEXSequence.Construct (
									new BRINENEXScaleTo (new Vector2 (pos2.X * .8f, pos2.Y * .8f), 1f*0.1f,false),new BRINENEXScaleTo (new Vector2 (pos2.X, pos2.Y), 1f*0.1f,false)
							);
						var actClouds2 = BRINENEXSequence.Construct (
									new BRINENEXScaleTo (new Vector2 (pos2.X * .8f, pos2.Y * .8f), 1f*0.1f,false),new BRINENEXScaleTo (new Vector2 (pos2.X, pos2.Y), 1f*0.1f,false)
							);
						_planets [i].RunAction (act);
						cloudsNode[i].RunAction (actClouds);
						cloudsNode2[i].RunAction (actClouds2);

				// The delayed reset is attached to the planet's inner sprite through the global
				// ActionManager.
				ActionManager.Instance.AddAction(Sequence.Construct(new DelayTime(5f),new  CallFunc(unlockButtonLock)),_planets [i]._sprite);
			}
		}

		private void unlockButtonLock(){
			lockButton = false;
		}

		/// <summary>
		/// Turns each of the first three planets by a fixed angle per call, independent of dt.
		/// </summary>
		private void rotate(float dt) {
			var angle = 0.002f; 
			_planets [0].Rotate (angle);
			_planets [1].Rotate (angle);
			_planets [2].Rotate (angle);
		}
		/// <summary>
		/// Turns the cloud layers the opposite way: the front layer at 0.001 per call and the back
		/// layer at half that, giving a layered drift against the planet's 0.002.
		/// </summary>
		private void backwardRotate(float dt) {
			var angle = 0.001f; 
			var angle2 = 0.0005f; 
			cloudsNode [0].Rotate (-angle);
			cloudsNode2 [0].Rotate (-angle2);
			cloudsNode [1].Rotate (-angle);
			cloudsNode2 [1].Rotate (-angle2);
			cloudsNode [2].Rotate (-angle);
			cloudsNode2 [2].Rotate (-angle2);
		}

		/// <summary>
		/// Worlds 1 and 2 get cloud sets, and every other index gets the space set, which always
		/// fills slot 2.
		/// </summary>
		private void createDecorations(int worldNumber){
			if (worldNumber + 1 == 1) {
				createClouds (1);
			} else if (worldNumber + 1 == 2) {
				createClouds(2);
			} else {
				createSpace();
			}
		}

		

		/// <summary>
		/// a is the 1-based world number. The grid and the two nodes are created lazily, and
		/// existing children are cleared so that a repeated call rebuilds the set. Positions are
		/// offsets from the planet centre, because the nodes are placed on the planet.
		/// </summary>
		private void createClouds(int a) {

			if (clouds == null) {
				clouds = new SpriteUV[GameConstants.MAX_WORLDS,20];
			}   

			if (cloudsNode [a - 1] == null) {
				cloudsNode [a - 1] = new Node ();
			}

			if (cloudsNode2 [a - 1] == null) {
				cloudsNode2 [a - 1] = new Node ();
			}

			cloudsNode [a - 1].RemoveAllChildren (true);
			cloudsNode2 [a - 1].RemoveAllChildren (true);

			// From here on a is the zero-based world index.
			a--;

			clouds[a,0] = SpriteLoader.Create("cloud5");
			clouds[a,0].Position = new Vector2 (186f,-105f);
			clouds[a,0].CenterSprite ();
			clouds[a,0].Rotate (-1f);
			cloudsNode [a].AddChild (clouds[a,0]);

			clouds[a,1] = SpriteLoader.Create("cloud6");
			clouds[a,1].Position = new Vector2 (-105f,-204f);
			clouds[a,1].CenterSprite ();
			clouds[a,1].Rotate (-1f);
			cloudsNode [a].AddChild (clouds[a,1]);

			clouds[a,2] = SpriteLoader.Create("cloud7");
			clouds[a,2].Position = new Vector2 (-60f,180f);
			clouds[a,2].CenterSprite ();
			clouds[a,2].Rotate (-0f);
			cloudsNode [a].AddChild (clouds[a,2]);

			clouds[a,3] = SpriteLoader.Create("cloud8");
			clouds[a,3].Position = new Vector2 (112.5f,195f);
			clouds[a,3].CenterSprite ();
			clouds[a,3].Rotate (-1f);
			cloudsNode [a].AddChild (clouds[a,3]);


			clouds[a,4] = SpriteLoader.Create("cloud1");
			clouds[a,4].Position = new Vector2 (-195f,115.5f);
			clouds[a,4].CenterSprite ();
			clouds[a,4].Rotate (-1f);
			// The back four sprites go into cloudsNode2 at -10, under the planet.
			cloudsNode2 [a].AddChild (clouds[a,4],-10);

			clouds[a,5] = SpriteLoader.Create("cloud2");
			clouds[a,5].Position = new Vector2 (-120f,-142.5f);
			clouds[a,5].CenterSprite ();
			clouds[a,5].Rotate (-1f);
			cloudsNode2 [a].AddChild (clouds[a,5],-10);

			clouds[a,6] = SpriteLoader.Create("cloud3");
			clouds[a,6].Position = new Vector2 (156f,120f);
			clouds[a,6].CenterSprite ();
			clouds[a,6].Rotate (-1f);
			cloudsNode2 [a].AddChild (clouds[a,6],-10);

			clouds[a,7] = SpriteLoader.Create("cloud4");
			clouds[a,7].Position = new Vector2 (195f,-30f);
			clouds[a,7].CenterSprite ();
			clouds[a,7].Rotate (-1f);
			cloudsNode2 [a].AddChild (clouds[a,7],-10);
		
		}

		

		/// <summary>
		/// Fills world index 2 with eight front sprites in cloudsNode and six back sprites in
		/// cloudsNode2. scale is (1,1), so the listed offsets are used as they stand.
		/// </summary>
		private void createSpace() {

			if (clouds == null) {
				clouds = new SpriteUV[GameConstants.MAX_WORLDS,20];
			}   

			if (cloudsNode [2] == null) {
				cloudsNode [2] = new Node ();
			}

			if (cloudsNode2 [2] == null) {
				cloudsNode2 [2] = new Node ();
			}

			cloudsNode [2].RemoveAllChildren (true);
			cloudsNode2 [2].RemoveAllChildren (true);

			var scale = new Vector2 (1f, 1f);

			clouds[2,0] = SpriteLoader.Create ("b001");
			clouds[2,0].Position = new Vector2 (0f, 180f) * scale;
			clouds[2,0].CenterSprite ();
			cloudsNode[2].AddChild (clouds[2,0]);

			clouds[2,1] = SpriteLoader.Create ("b002");
			clouds[2,1].Position = new Vector2 (-150f, 0f) * scale;
			clouds[2,1].CenterSprite ();
			cloudsNode[2].AddChild (clouds[2,1]);
			
			clouds[2,2] = SpriteLoader.Create ("b003");
			clouds[2,2].Position = new Vector2 (-156f, 120f) * scale;
			clouds[2,2].CenterSprite ();
			cloudsNode[2].AddChild (clouds[2,2]);
			
			clouds[2,3] = SpriteLoader.Create ("b004");
			clouds[2,3].Position = new Vector2 (0, -180f) * scale;
			clouds[2,3].CenterSprite ();
			cloudsNode[2].AddChild (clouds[2,3]);
			
			clouds[2,4] = SpriteLoader.Create ("b005");
			clouds[2,4].Position = new Vector2 (180f, -60f) * scale;
			clouds[2,4].CenterSprite ();
			cloudsNode[2].AddChild (clouds[2,4]);
			
			clouds[2,5] = SpriteLoader.Create ("b006");
			clouds[2,5].Position = new Vector2 (-150f, -150f) * scale;
			clouds[2,5].CenterSprite ();
			cloudsNode[2].AddChild (clouds[2,5]);
			
			clouds[2,6] = SpriteLoader.Create ("b007");
			clouds[2,6].Position = new Vector2 (165f, 60f) * scale;
			clouds[2,6].CenterSprite ();
			cloudsNode[2].AddChild (clouds[2,6]);

			clouds[2,7] = SpriteLoader.Create ("b008");
			clouds[2,7].Position = new Vector2 (15f, -180f) * scale;
			clouds[2,7].CenterSprite ();
			cloudsNode[2].AddChild (clouds[2,7]);

			clouds[2,8] = SpriteLoader.Create ("a001");
			clouds[2,8].Position = new Vector2 (-150f, 85.5f) * scale;
			clouds[2,8].CenterSprite ();
			cloudsNode2[2].AddChild (clouds[2,8]);
			
			clouds[2,9] = SpriteLoader.Create ("a002");
			clouds[2,9].Position = new Vector2 (156f, 120f) * scale;
			clouds[2,9].CenterSprite ();
			cloudsNode2[2].AddChild (clouds[2,9]);
			
			clouds[2,10] = SpriteLoader.Create ("a003");
			clouds[2,10].Position = new Vector2 (-120f, -142.5f) * scale;
			clouds[2,10].CenterSprite ();
			cloudsNode2[2].AddChild (clouds[2,10]);
			
			clouds[2,11] = SpriteLoader.Create ("a004");
			clouds[2,11].Position = new Vector2 (195f, -30f) * scale;
			clouds[2,11].CenterSprite ();
			cloudsNode2[2].AddChild (clouds[2,11]);
			
			clouds[2,12] = SpriteLoader.Create ("a005");
			clouds[2,12].Position = new Vector2 (156f, -120f) * scale;
			clouds[2,12].CenterSprite ();
			cloudsNode2[2].AddChild (clouds[2,12]);
			
			clouds[2,13] = SpriteLoader.Create ("a006");
			clouds[2,13].Position = new Vector2 (-195f, -30f) * scale;
			clouds[2,13].CenterSprite ();			
			cloudsNode2[2].AddChild (clouds[2,13]);

			
		}

		/// <summary>
		/// Starts rotateLock every tick; checkIfUnlocked calls this 0.7s into the unlock animation,
		/// and a page change unschedules it.
		/// </summary>
		public void rotateLockON(){
			Schedule(rotateLock,0);
		}
		/// <summary>
		/// Spins the lock overlay of the page shown at call time by dt*8 per tick; for example, dt
		/// 0.016 adds 0.128.
		/// </summary>
		public void rotateLock(float dt) {
			var angle = dt*8f; 
			lockedSpr[currentPlanet].Angle+= angle;
		}

		/// <summary>
		/// The parameter shadows the field of the same name. A world opens when it is not yet in
		/// openedWorlds and the star total reaches index*40. Example: index 2 with openedWorlds 2
		/// gives 3 &gt; 2 and needs 80 stars.
		/// </summary>
		private void checkIfUnlocked(int currentPlanet){
			if ((currentPlanet + 1 > Common.saveData.openedWorlds) && (Common.TotalStars() + Common.saveData.creditsStars)>=(currentPlanet)*40f) {
				
				if(lockedSpr[currentPlanet]!=null){

					// After a 0.5s pause the overlay swells to 1.2 over 0.2s, then shrinks to 0
					// over 0.8s.
					BRINENEXDelayTime idle = new BRINENEXDelayTime(0.5f);
					BRINENEXScaleTo scaleup = new BRINENEXScaleTo (1.2f, 0.2f, false);
					scaleup.Tween = t => Math.PowEaseOut (t, 1f);
					BRINENEXScaleTo scaledown = new BRINENEXScaleTo (0f, 0.8f, false);
					scaledown.Tween = t => Math.PowEaseOut (t, 1f);
					BRINENEXSequence tween = BRINENEXSequence.Construct (idle,scaleup,scaledown);
					lockedSpr[currentPlanet].RunAction(tween);

					var rotation = new Sce.PlayStation.HighLevel.GameEngine2D.RotateBy(new Vector2((float)System.Math.PI*2*5),0.16f);
					rotation.Tween = t => Math.Linear (t);
					rotation.IsRelative = true;
					var repeat = new Sce.PlayStation.HighLevel.GameEngine2D.RepeatForever();
					repeat.InnerAction = rotation;
					var delay = BRINENEXSequence.Construct (new BRINENEXDelayTime(0.7f), new Sce.PlayStation.HighLevel.GameEngine2D.CallFunc (rotateLockON));
					lockedSpr[currentPlanet].RunAction(delay);

				}
				// Saves the new count of opened worlds, index+1.
				Common.SaveOpenWorld (currentPlanet + 1);

				// This handler adds to any existing one. A planet that started locked had none
				// from createPlanets, so this becomes its only way into the levels.
				BRINENEXButton button = _planets [currentPlanet];
				button.Clicked += delegate(object sender, EventArgs e) {
					Vector2 pos = _planets [currentPlanet].Scale;
					var time = .1f;
					var act = BRINENEXSequence.Construct (
			new BRINENEXScaleTo (new Vector2 (pos.X * .8f, pos.Y * .8f), 1f * time), new BRINENEXScaleTo (new Vector2 (pos.X, pos.Y), 1f * time)
						);
					var actClouds = BRINENEXSequence.Construct (
			new BRINENEXScaleTo (new Vector2 (pos.X * .8f, pos.Y * .8f), 1f * time), new BRINENEXScaleTo (new Vector2 (pos.X, pos.Y), 1f * time)
						);
					var actClouds2 = BRINENEXSequence.Construct (
			new BRINENEXScaleTo (new Vector2 (pos.X * .8f, pos.Y * .8f), 1f * time), new BRINENEXScaleTo (new Vector2 (pos.X, pos.Y), 1f * time)
						);
					_planets [currentPlanet].RunAction (act);
					cloudsNode [currentPlanet].RunAction (actClouds);
					cloudsNode2 [currentPlanet].RunAction (actClouds2);
					// Unlike goToLevelMenu, this replaces the scene with the level menu directly,
					// without a LoadingScene and without checking swipe.
					if (currentPlanet == 0) {
						if (!Director.Instance.CurrentScene.IsTransitionScene ())
							Director.Instance.ReplaceScene (new TransitionSolidFade (new LevelsMenuScene (1)) { Duration = 0.5f, Tween = (x => Math.Linear (x)) });
					} else if (currentPlanet == 1) {
						if (!Director.Instance.CurrentScene.IsTransitionScene ())
							Director.Instance.ReplaceScene (new TransitionSolidFade (new LevelsMenuScene (2)) { Duration = 0.5f, Tween = (x => Math.Linear (x)) });
					} else if (currentPlanet == 2) {
						if (!Director.Instance.CurrentScene.IsTransitionScene ())
							Director.Instance.ReplaceScene (new TransitionSolidFade (new LevelsMenuScene (3)) { Duration = 0.5f, Tween = (x => Math.Linear (x)) });
					}
				};
			}
		}
	}
}
