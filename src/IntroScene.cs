/*
 * Runs the startup splash: a logo on a white full-screen background, a fade to a second logo after
 * four seconds, and two seconds later the music setup and a fade to a loading scene that leads to
 * the menu. Each step is started by a timed action on the logo then on screen, which ends in a
 * CallFunc to the next method.
 */
using System;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace RollInTheHole_Vita
{
	public class IntroScene : Scene
	{
		private SpriteUV _logo;
		private Scene sc1;
		private Scene sc2;
		
		public override void OnEnter ()
		{
			base.OnEnter ();

			// Registers this scene and its children for disposal when it exits, so sc1 is released
			// once the scene is replaced.
			RegisterDisposeOnExitRecursive ();
        }
		
		public IntroScene ()
		{
			// Only the button sheet is loaded here. The other sheets and the strings are loaded
			// later in changeLogo.
			SpriteLoader.PreloadSpriteSheet ("menu_buttons.png", "menu_buttons.xml");
			int _width = Director.Instance.GL.Context.GetViewport ().Width;
			int _height = Director.Instance.GL.Context.GetViewport ().Height;
			
			sc1 = new Scene ();
			sc1.Camera.SetViewFromViewport ();
			this.AddChild (sc1);
			
			// A viewport-sized texture filled with opaque white becomes the background. The Image
			// is disposed as soon as its pixels are copied into the texture.
			var tmpImg = new Image (ImageMode.Rgba, new ImageSize (_width, _height), new ImageColor (0xff, 0xff, 0xff, 0xff));
			var tmpTex = new Texture2D (_width, _height, false, PixelFormat.Rgba);
			tmpTex.SetPixels (0, tmpImg.ToBuffer ());
			tmpImg.Dispose ();
			var tmpInfo = new TextureInfo ();
			tmpInfo.Texture = tmpTex;
			
			var _bg = new SpriteUV ();
			_bg.TextureInfo = tmpInfo;
			_bg.Quad.S = tmpInfo.TextureSizef;
			_bg.Position = new Vector2 (_width / 2f, _height / 2f);
			_bg.CenterSprite ();
			sc1.AddChild (_bg);
			
			_logo = SpriteLoader.Create ("zalrizo");
			
			_logo.Position = new Vector2 (_width / 2f, _height / 2f);
			// The logo is capped at 0.703125 of the viewport width and never enlarged. With a
			// 960-wide viewport and an 800-wide logo, 675/800 gives 0.84375. A 400-wide logo keeps
			// a scale of 1.
			float logoFinalScale = FMath.Min (_width * 0.703125f / _logo.Quad.X.X, 1f);
			
			_logo.Scale = new Vector2 (logoFinalScale, logoFinalScale);
			_logo.CenterSprite ();
			
			sc1.AddChild (_logo);
			
			Sce.PlayStation.HighLevel.GameEngine2D.Sequence seqanim = new Sce.PlayStation.HighLevel.GameEngine2D.Sequence ();
			seqanim.Add (new Sce.PlayStation.HighLevel.GameEngine2D.DelayTime (4f));
			seqanim.Add (new Sce.PlayStation.HighLevel.GameEngine2D.CallFunc (changeLogo));
			
			_logo.RunAction (seqanim);
		}
		
		public void changeLogo ()
		{
			//spriteSheades
			SpriteLoader.PreloadSpriteSheet ("decoration.png", "decoration.xml");
			SpriteLoader.PreloadSpriteSheet ("sprites.png", "sprites.xml");
			SpriteLoader.PreloadSpriteSheet ("platforms.png", "platforms.xml");
			
			
			// The strings are initialised here, before goToMenuScene builds the menu.
			Strings.InitStrings (SystemParameters.Language);
			
			int _width = Director.Instance.GL.Context.GetViewport ().Width;
			int _height = Director.Instance.GL.Context.GetViewport ().Height;
			
			sc2 = new Scene ();
			sc2.Camera.SetViewFromViewport ();
			
			var tmpImg = new Image (ImageMode.Rgba, new ImageSize (_width, _height), new ImageColor (0xff, 0xff, 0xff, 0xff));
			var tmpTex = new Texture2D (_width, _height, false, PixelFormat.Rgba);
			tmpTex.SetPixels (0, tmpImg.ToBuffer ());
			tmpImg.Dispose ();
			
			var tmpInfo = new TextureInfo ();
			tmpInfo.Texture = tmpTex;
			
			var _bg = new SpriteUV ();
			
			_bg.TextureInfo = tmpInfo;
			_bg.Quad.S = tmpInfo.TextureSizef;
			_bg.Position = new Vector2 (_width / 2f, _height / 2f);
			_bg.CenterSprite ();
			sc2.AddChild (_bg);
			
			_logo = SpriteLoader.Create ("logo_renridex");
			
			_logo.Position = new Vector2 (_width / 2f, _height / 2f);
			float logoFinalScale = FMath.Min (_width * 0.703125f / _logo.Quad.X.X, 1f);
			
			_logo.Scale = new Vector2 (logoFinalScale, logoFinalScale);
			_logo.CenterSprite ();
			
			sc2.AddChild (_logo);
			
			// Unlike sc1, sc2 is not a child of this scene. It becomes the running scene through a
			// 0.1 s fade.
			Director.Instance.ReplaceScene (new TransitionSolidFade (sc2) {
			Duration = 0.1f,
			Tween = (x) => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut (x, 3)
			});
			
			// _logo now holds the second logo, and that sprite carries the two-second timer that
			// leads to goToMenuScene.
			Sce.PlayStation.HighLevel.GameEngine2D.Sequence seqanim = new Sce.PlayStation.HighLevel.GameEngine2D.Sequence ();
			seqanim.Add (new Sce.PlayStation.HighLevel.GameEngine2D.DelayTime (2f));
			seqanim.Add (new Sce.PlayStation.HighLevel.GameEngine2D.CallFunc (goToMenuScene));
			
			_logo.RunAction (seqanim);
		}
		
		public void goToMenuScene ()
		{
			
			
			// Mute follows the saved music setting. Background music is only created, looped and
			// started when music is on, and its name is then stored in currentBGM.
			SoundSystem.isMute = !Common.IsMusicOn ();
			
			if (!SoundSystem.isMute) {
				var bgm = new Bgm ("/Application/data/sounds/lost_lollipop_03.mp3");
				SoundSystem.BGMPlayer = bgm.CreatePlayer ();
				SoundSystem.BGMPlayer.Loop = true;
				SoundSystem.BGMPlayer.Play ();
				SoundSystem.currentBGM = "lost_lollipop_03";
			}
			
			
			SoundSystem.Init ();
			
			
			// MenuScene is constructed right here, as the argument, before the loading scene is
			// shown.
			Director.Instance.ReplaceScene (new TransitionSolidFade (new LoadingScene (new MenuScene())) {
			Duration = 0.1f,
			Tween = (x) => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut (x, 3)
			});
		}
		
	}
}
