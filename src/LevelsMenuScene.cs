/*
 * Builds the level-select screen for one world. The constructor may switch the background music,
 * then reads the viewport size into the static WIDTH and HEIGHT and adds a back button, a tiled
 * background and a grid of level buttons. A level unlocks when its saved score is above zero, and
 * only unlocked levels get a click handler, a number label and star sprites. Update polls button
 * input each frame and sends the Back pad button to the previous menu. The font used by the labels
 * is created during construction and disposed in OnExit.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.Physics2D;
using Math = Sce.PlayStation.HighLevel.GameEngine2D.Base.Math;
namespace RollInTheHole_Vita
{
	public class LevelsMenuScene : Scene
	{
		/// <summary>
		/// Set in the constructor before createBackground and createLevelButtons, which both lay
		/// out from these values.
		/// </summary>
		static float WIDTH;
		static float HEIGHT;
		BRINENEXButton[] levelsButton;
		
		/// <summary>
		/// One-based world number: the back target is SubMenuScene(world - 1), and the save arrays
		/// are offset by world - 1.
		/// </summary>
		public int _world;
		
		Font font;
		FontMap fontMap;
		
		public override void OnEnter ()
		{
			base.OnEnter ();
			RegisterDisposeOnExitRecursive();
		}
		
		public override void OnExit ()
		{
			base.OnExit ();
			// The level numbers' font is made anew on each visit, so it goes with the scene.
			fontMap.Dispose ();
			font.Dispose ();
		}
		
		
		public LevelsMenuScene (int world)
		{
			// Music changes only on entering world 3 when that track is not already playing, and
			// the old player is stopped and disposed first.
			if (world == 3 && !SoundSystem.currentBGM.Contains ("panda_kosmos")) {
				if (SoundSystem.BGMPlayer != null) {
					SoundSystem.BGMPlayer.Stop ();
					SoundSystem.BGMPlayer.Dispose ();
				}
				GC.Collect ();
				Bgm bgm = new Bgm ("/Application/data/sounds/panda_kosmos_theme -.mp3");
				// The stored name contains the checked substring, so later visits to world 3 leave
				// the playing track alone.
				SoundSystem.currentBGM = "panda_kosmos_theme -.mp3";
				SoundSystem.BGMPlayer = bgm.CreatePlayer ();
				SoundSystem.BGMPlayer.Loop = true;
				if (SoundSystem.isMute) {
					SoundSystem.BGMPlayer.Volume = 0f;
				} else {
					SoundSystem.BGMPlayer.Volume = 1f;
				}
				SoundSystem.BGMPlayer.Play ();
			}

            GC.Collect();
			_world = world;
			
			Camera.SetViewFromViewport();
			
			WIDTH = Director.Instance.GL.Context.GetViewport().Width;
			HEIGHT = Director.Instance.GL.Context.GetViewport().Height;
		
			BRINENEXButton back_button = new BRINENEXButton ("back");  
			back_button.Position = new Vector2 (40, HEIGHT - 40);
			back_button.Clicked += (object sender, EventArgs e) =>
			{
				// Skipping the switch while a fade runs keeps transitions from stacking.
				if (!Director.Instance.CurrentScene.IsTransitionScene ()) {
					Director.Instance.ReplaceScene (new TransitionSolidFade (new SubMenuScene(world - 1))
					{
						Duration = 0.5f,
						Tween = new DTween (x =>
						{
							return Math.Linear (x);	
						})	});
				}
			};
			
			AddChild (back_button, 100);
			createBackground ();
			createLevelButtons ();
			
			ScheduleUpdate(0);
		}
		
		public override void Update (float dt)
		{
			base.Update (dt);
			
			BRINENEXButton.handleInput();
			
			// Buttons is compared with ==, so this fires only when Back is the sole button held.
			if (GamePad.GetData(0).Buttons == GamePadButtons.Back && !Director.Instance.CurrentScene.IsTransitionScene()) {
				Director.Instance.ReplaceScene (new TransitionSolidFade (new SubMenuScene(_world - 1))
					{
						Duration = 0.5f,
						Tween = new DTween (x =>
						{
							return Math.Linear (x);	
						})	
				});
				
			}
		}
		
		private void createBackground ()
		{
			// World 2 gives "tlo-02", for example.
			string bg_name = string.Format ("tlo-0{0}", _world);
			// One copy every 4 pixels across the width, so a width of 960 gives 240 copies at x =
			// 0 to 956.
			for (int i = 0; i < WIDTH / 4; i++) {
				SpriteUV bg_sprite = SpriteLoader.Create (bg_name);
				bg_sprite.Position = new Vector2 (4 * i, 0);
				AddChild (bg_sprite, -10);
			}
			
			SpriteUV bg_under = SpriteLoader.Create (string.Format ("spod-0{0}", _world));
			// Placed at half its own height, so after CenterSprite its bottom edge sits on y = 0.
			bg_under.Position = new Vector2 (WIDTH / 2, bg_under.Quad.S.Y / 2);
			bg_under.CenterSprite ();
			AddChild (bg_under);
		}
		
		private void startLevel (object sender, EventArgs e)
		{
			BRINENEXButton b = (BRINENEXButton)sender;
			// TAG is the zero-based index, so TAG + 1 is the level number, and world 1 level 1
			// opens VideoScene instead of GameNode.
			if (b.TAG + 1 == 1 && _world == 1) {
				Scene s = new VideoScene ();
				if (!Director.Instance.CurrentScene.IsTransitionScene ()) {
					Director.Instance.ReplaceScene (new TransitionSolidFade (s) {
						Duration = 0.5f, 
						Tween = new DTween (x => {
							return Math.Linear (x);	
						})	
					});
				}
			} else {
				Scene s = new GameNode (_world, b.TAG + 1);

				if (!Director.Instance.CurrentScene.IsTransitionScene ()) {
					Director.Instance.ReplaceScene (new TransitionSolidFade (s) {
						Duration = 0.5f, 
						Tween = new DTween (x => {
							return Math.Linear (x);	
						})	
					});
				}
			}
		}
		
		private void createLevelButtons ()
		{
			levelsButton = new BRINENEXButton[GameConstants.LEVELS_PER_WORLD];
			Vector2 firstLvlPos = Vector2.Zero;
			Vector2 lastLvlPos = Vector2.Zero;
			
			Node levelsNode = new Node ();
			AddChild (levelsNode, 100);
			
			int row = 2;
			int col = 4;
			
			font = new Font ("/Application/data/Fonts/Dion.ttf", 40, FontStyle.Bold);
			fontMap = new FontMap (font, 512);
			
			for (int i = 0; i < GameConstants.LEVELS_PER_WORLD; i++) {
				// Save arrays are flat across worlds, so world 2, i = 0 reads index
				// LEVELS_PER_WORLD.
				if (Common.saveData.scores [GameConstants.LEVELS_PER_WORLD * (_world - 1) + i] > 0) {
					levelsButton [i] = new BRINENEXButton ("ikona-01a");
					levelsButton [i].TAG = i;
					// The first button has col 4 and row 2, giving x = 220 and y = HEIGHT - 130.
					levelsButton [i].Position = new Vector2 (col * 55, HEIGHT - (50 * row + 30));
					levelsButton [i].Scale = new Vector2 (0.9f, 0.9f);
					levelsButton [i].Clicked += startLevel;					
					levelsNode.AddChild (levelsButton [i]);
					
					Label num = new Label ();
					num.FontMap = fontMap;
					num.Position = levelsButton [i].Position;
					num.Text = string.Format ("{0}", i + 1);
					// Moving left by half the text width centres the number on the button, and it
					// also drops 10 pixels.
					num.Position -= new Vector2 (num.GetlContentLocalBounds ().Size.X / 2, 10);
					
					levelsNode.AddChild (num, 100);
					
					uint starNum = Common.saveData.starsCollected [GameConstants.LEVELS_PER_WORLD * (_world - 1) + i];
					
					// Stars 0, 1 and 2 go left, centre and right, spaced by the star width minus 2
					// and set just below the button.
					for (int j =0; j< starNum; j++) {
						SpriteUV star = SpriteLoader.Create ("cukierek");
					if (j == 0){
							star.Position = new Vector2 (levelsButton [i].Position.X - (star.Quad.S.X - 2), -star.Quad.S.Y + levelsButton [i].Position.Y + 1.5f);
						}
					
						if (j == 1) {
							star.Position = new Vector2 (levelsButton [i].Position.X, -star.Quad.S.Y + levelsButton [i].Position.Y + 1.5f);
						}
					
					
						if (j == 2) {
							star.Position = new Vector2 (levelsButton [i].Position.X + (star.Quad.S.X - 2), -star.Quad.S.Y + levelsButton [i].Position.Y + 1.5f);
						}
						star.CenterSprite ();
						
						levelsNode.AddChild (star, 10);
					}
					
				} else {
					// Locked buttons get no click handler, label or stars.
					levelsButton [i] = new BRINENEXButton ("ikona-02");
					levelsButton [i].TAG = i;
					levelsButton [i].Position = new Vector2 (col * 55, HEIGHT - (50 * row + 30));
					levelsButton [i].Scale = new Vector2 (0.9f, 0.9f);
					levelsNode.AddChild (levelsButton [i]);
				}
				
				if (i == 0) {
					firstLvlPos = levelsButton [i].Position;
				}
				
				// The layout centre uses the buttons at index 0 and 23, and lastLvlPos stays
				// Vector2.Zero if the loop ends before index 23.
				if (i == 23) {
					lastLvlPos = levelsButton [i].Position;
				}
				
				// Each button moves 110 pixels right; after every sixth, col resets to 4 and row
				// grows by 2, which moves the row 100 pixels down.
				col += 2;
				if ((i + 1) % 6 == 0 && i != 0) {
					col = 4;
					row += 2;
				}
			}
			
			Vector2 levelsOffset = new Vector2 ((lastLvlPos.X - firstLvlPos.X) / 2 + firstLvlPos.X, (lastLvlPos.Y - firstLvlPos.Y) / 2 + firstLvlPos.Y);
			// Shifts the whole grid so the midpoint between the first and last buttons lands at
			// the screen centre.
			Vector2 levelsUp = new Vector2 (WIDTH / 2 - levelsOffset.X, HEIGHT / 2 - levelsOffset.Y);
			
			levelsNode.Position = levelsUp;
		}
	}
}
