/*
 * Shows a blank screen while save data is created and loaded, then fades to the scene passed to
 * the constructor. The constructor fills a child scene with a viewport-sized sprite whose texture
 * is fully transparent black. It then starts a chain of timed actions: a 0.02 s delay, then
 * changeLogo, which queues another 0.02 s delay, then goToMenuScene. goToMenuScene hands the
 * director a fade transition to the stored scene.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace RollInTheHole_Vita
{
    #region Scenes

    public class LoadingScene : Scene
    {
        private Scene sc1;
        /// <summary>
        /// The scene shown after loading; it is read only when goToMenuScene builds the transition.
        /// </summary>
        private Scene sc2;

        #region Events
        public override void OnEnter()
        {
            base.OnEnter();

            // ...recursively disposing all childs on exit.
            RegisterDisposeOnExitRecursive();
        }
        #endregion

        public LoadingScene(Scene newScene)
        {
            sc2 = newScene;

            int w = Director.Instance.GL.Context.GetViewport().Width;
            int h = Director.Instance.GL.Context.GetViewport().Height;

            sc1 = new Scene();
            sc1.Camera.SetViewFromViewport();
            AddChild(sc1);

            // Loading
            Image image = new Image(ImageMode.Rgba, new ImageSize(w, h), new ImageColor(0, 0, 0, 0));
            Texture2D t = new Texture2D(w, h, false, PixelFormat.Rgba);
            t.SetPixels(0, image.ToBuffer());
            image.Dispose();

            TextureInfo ti = new TextureInfo();
            ti.Texture = t;

            SpriteUV background = new SpriteUV();
            background.TextureInfo = ti;
            background.Quad.S = ti.TextureSizef;
            background.Position = new Vector2(w / 2f, h / 2f);
            background.CenterSprite();

            sc1.AddChild(background);

            Sce.PlayStation.HighLevel.GameEngine2D.Sequence loadingSequence = new Sce.PlayStation.HighLevel.GameEngine2D.Sequence();
            loadingSequence.Add(new Sce.PlayStation.HighLevel.GameEngine2D.DelayTime(0.02f));
            loadingSequence.Add(new Sce.PlayStation.HighLevel.GameEngine2D.CallFunc(changeLogo));
            RunAction(loadingSequence);

            // Both calls run synchronously here in the constructor, so they finish before either
            // delayed action can fire.
            Common.CreateSaveData();
            Common.LoadData();
        }

        public void changeLogo()
        {
            Sce.PlayStation.HighLevel.GameEngine2D.Sequence nextSequence = new Sce.PlayStation.HighLevel.GameEngine2D.Sequence();
            nextSequence.Add(new Sce.PlayStation.HighLevel.GameEngine2D.DelayTime(0.02f));
            nextSequence.Add(new Sce.PlayStation.HighLevel.GameEngine2D.CallFunc(goToMenuScene));
            RunAction(nextSequence);
        }

        public void goToMenuScene()
        {
            Director director = Director.Instance;
            TransitionSolidFade tFadeMenu = new TransitionSolidFade(sc2);
            tFadeMenu.Duration = .1f;

            tFadeMenu.Tween = delegate(float x)
            {
                return Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut(x, 3);
            };
            // ReplaceScene takes this loading scene off the director, so its exit runs and the
            // dispose-on-exit registration made in OnEnter releases its children.
            director.ReplaceScene(tFadeMenu);
        }
    }

    #endregion //Scenes
}
