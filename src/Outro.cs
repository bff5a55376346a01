/*
 * End-of-game scene. Construction swaps the background music for a looping track and shows a
 * centred image. A 15-second delayed action then fades back to MenuScene. Each Update polls touch
 * and the gamepad, and a touch or Back leaves early and cancels the timer.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace RollInTheHole_Vita
{
    public class Outro : Scene
    {
        public Outro()
        {
            // Any earlier track is stopped and disposed before BGMPlayer is reassigned, and
            // currentBGM is cleared to match.
            if (SoundSystem.BGMPlayer != null)
            {
                SoundSystem.BGMPlayer.Stop();
                SoundSystem.BGMPlayer.Dispose();
                SoundSystem.currentBGM = "";
            }

            System.GC.Collect();

            Bgm bgm = new Bgm("/Application/data/sounds/lost_lollipop_03.mp3");
            SoundSystem.BGMPlayer = bgm.CreatePlayer();
            SoundSystem.BGMPlayer.Loop = true;

            SoundSystem.currentBGM = "lost_lollipop_03";

            // Muting only sets volume to 0, so the track still plays and loops silently.
            if (SoundSystem.isMute) SoundSystem.BGMPlayer.Volume = 0.0f;
            else SoundSystem.BGMPlayer.Volume = 1.0f;

            SoundSystem.BGMPlayer.Play();

            int vp_w = Director.Instance.GL.Context.GetViewport().Width;
            int vp_h = Director.Instance.GL.Context.GetViewport().Height;

            Camera.SetViewFromViewport();

            SpriteTile outro_sprite = Support.SpriteFromFile("Application/data/Backgrounds/end_game.png");
            // Integer halves of the viewport centre the sprite, e.g. 960x544 gives (480, 272).
            outro_sprite.Position = new Vector2(vp_w / 2, vp_h / 2);
            outro_sprite.CenterSprite();

            AddChild(outro_sprite);

            RunAction(BRINENEXSequence.Construct(new BRINENEXDelayTime(15.0f), new Sce.PlayStation.HighLevel.GameEngine2D.CallFunc(this.changeScene)));
            ScheduleUpdate();
        }

        public void changeScene()
        {
            // The check keeps a second fade from starting while a transition is already the
            // current scene, as when the timer and input land close together.
            if (!Director.Instance.CurrentScene.IsTransitionScene())
            {
                Director.Instance.ReplaceScene(
                    new TransitionSolidFade(new MenuScene())
                    {
                        Duration = 0.5f,
                        Tween = new DTween((x) => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear(x))
                    }
                    );
            }
        }
		
		public static List<TouchData> _touchData = new List<TouchData>();
		
        /// <summary>
        /// Overrides Node.Update
        /// </summary>
        /// <param name="dt">Time since last time update was called</param>
        public override void Update(float dt)
        {
            base.Update(dt);

            _touchData = Touch.GetData(0);

            foreach (TouchData item in _touchData)
            {
                // Any finger pressed or moving triggers the exit; released touches do nothing.
                if (item.Status == TouchStatus.Down || item.Status == TouchStatus.Move)
                {
                    // Stopping actions cancels the pending delayed changeScene so it cannot start
                    // a second replacement.
                    StopAllActions();
                    
                    if (!Director.Instance.CurrentScene.IsTransitionScene())
                    {
                        Director.Instance.ReplaceScene(
                            new TransitionSolidFade(new MenuScene())
                            {
                                Duration = 0.5f,
                                Tween = new DTween((x) => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear(x))
                            }
                            );
                    }
                }
            }

            GamePadData gamepad_state   = GamePad.GetData(0);
			
            // Equality requires Back to be the only button held, so Back pressed with another
            // button is ignored.
            if (gamepad_state.Buttons == GamePadButtons.Back)
            {
                StopAllActions();
                
                if (!Director.Instance.CurrentScene.IsTransitionScene())
                {
                    Director.Instance.ReplaceScene(
                        new TransitionSolidFade(new MenuScene())
                        {
                            Duration = 0.5f,
                            Tween = new DTween((x) => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear(x))
                        }
                        );
                }
            }
        }
    }

}
