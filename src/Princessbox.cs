/*
 * A physics trigger body drawn as four spinning portal layers with glow and shadow sprites. Once
 * entered, each Update queries the physics node for contacts. A hero contact sets the game state
 * to GAMEOVER, zooms the screen onto the portal and runs timed sprite sequences, the last of which
 * calls callSummary. An enemy contact plays the glow effect and calls scaleEnemy on that enemy
 * with the portal position.
 */
using System;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.Physics2D;
using Sce.PlayStation.Core.Graphics;

namespace RollInTheHole_Vita
{
   public class Princessbox : BodyNode
    {

        private BRINENEXSprite glow2;    
        private SpriteUV glow;
        private SpriteUV portalShadow;
        
        private SpriteList portal;
        private SpriteUV center;
        private SpriteUV center2;
        private SpriteUV center3;
        private SpriteUV center4;

        /// <summary>
        /// Gates contact handling: it is set on entering the scene and cleared on the first hero
        /// contact, so the level-end sequence starts only once.
        /// </summary>
        private bool start;
     

        /// <summary>
        /// Glow brightness and elapsed seconds for portalEnter; both go back to zero when its
        /// two-second run ends.
        /// </summary>
        private float delta;
        private float delta2;

       

        public override void OnEnter()
        {
            base.OnEnter();
            start = true;
            
           
            // Shifts the body left by a twentieth of the viewport width less one body width, and
            // down by a twenty-first of its height; for example, a 960-wide viewport and body
            // width 2 move X by -46.
            Body.Position = new Vector2(Body.Position.X - Director.Instance.GL.Context.GetViewport().Width / 20f + Body.Width.X,
                                        Body.Position.Y - Director.Instance.GL.Context.GetViewport().Height / 21f + (0));
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            // Each layer turns by a fixed angle per call, independent of dt, with center fastest
            // and center4 slowest.
            this.center.Rotate(0.04363323f);
            this.center2.Rotate(0.029088821f);
            this.center3.Rotate(0.019392548f);
            this.center4.Rotate(0.009696274f);

            //Collision begin

            if (start == true)
            {
                // The buffer is sized to the total body count so QueryContactTrigger has room for
                // every body.
                uint[] contacts = new uint[_gameNode._physicNode.numBody];
                int amount = _gameNode._physicNode.QueryContactTrigger(_bodyID, contacts);

                if (amount >= 1)
                {

                    // Checks each buffer slot against the hero and enemy body IDs.
                    for (int i = 0; i < _gameNode._physicNode.numBody; i++)
                    {

                        if (contacts[i] == Heroround.HEROROUND_BODY_ID)
                        {
                            start = false;
                            touchedByHero();

                            System.Console.WriteLine("Collision found with princess");
                        

                        }
                        else if (contacts[i] == Enemy.MALPA_BODY_ID)
                        {

                            // start stays set; scaleEnemy moves the enemy's ID away, so this
                            // runs once.
                            touchedByEnemy();

                            // Finds the sibling body node whose ID matches this contact; that node
                            // is cast to Enemy because its ID equals the enemy body ID.
                            foreach (Node n in this.Parent.Children)
                            {
                                if (n is BodyNode)
                                {

                                    if (((BodyNode)n)._bodyID == contacts[i])
                                    {
                                        ((Enemy)n).scaleEnemy(Body.Position);
                                      
                                    }

                                }
                            }

                            System.Console.WriteLine("ENEMY: Collision found with princess");
                        }

                    }
                }
            }


            //Collision end

        }

       public override void touchedByEnemy()
       {
           SoundSystem.PlaySound("level_complete_hole_v2", 1.0f, false);
           runPortalEnter();
       }

       public override void touchedByHero()
       {
           SoundSystem.PlaySound("level_complete_hole_v2", 1.0f, false);

           // The glow and its counter are zeroed so portalEnter fades in from black even if an
           // enemy contact had already run it.
           this.glow.Color = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
           delta = 0.0f;

           _gameNode._state = GameNode.GameState.GAMEOVER;
           _gameNode.hero.scaleHero(this.Position);

           runPortalEnter();
           portalHide();
       }


       private void portalEnter(float dt)
       {
           // delta climbs 0.05 per call. After one second the extra 0.1 subtraction makes it fall
           // 0.05 per call, so the glow brightens and then dims.
           this.delta += 0.05f;
           this.delta2 += dt;

           this.glow.Rotate(FMath.PI * dt);

           if (this.delta2 > 1)
           {
               this.delta -= 0.1f;
           }

           this.glow.Color = new Vector4(1.0f * delta, 1.0f * delta, 1.0f * delta, 1.0f * delta);

           // After two seconds the callback removes itself and resets its counters, so a later
           // runPortalEnter starts from zero.
           if (this.delta2 > 2)
           {
               Unschedule(this.portalEnter);
               delta = 0.0f;
               delta2 = 0.0f;
           }
       }

       private void portalHide()
       {

           CallFuncN nSummary = new CallFuncN(this.callSummary);

           // The zoom target is 0.4 above the screen node's current scale, reached over 2.5
           // seconds alongside the move below.
           float s = _gameNode.gameNodeScreen.Scale.X + 0.4f;
           float duration = 2.5f;



           ActionBase a2 = new Sce.PlayStation.HighLevel.GameEngine2D.ScaleTo(new Vector2(s, s), duration);
           _gameNode.gameNodeScreen.RunAction(a2);


           // Places the screen so the portal sits at the viewport centre under the new scale; for
           // example, portal (100,50), s 1.4 and a 960×544 viewport give (340,202).
           _gameNode.gameNodeScreen.RunAction(new Sce.PlayStation.HighLevel.GameEngine2D.MoveTo(new Vector2(-this.Position.X * s + Director.Instance.GL.Context.GetViewport().Width / 2f,
                                                                     -this.Position.Y * s + Director.Instance.GL.Context.GetViewport().Height / 2f)  , duration));

           BRINENEXScaleTo swell = new BRINENEXScaleTo(1.1f, 0.6f, true);
           swell.Tween = (t) => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut(t, 1);

           BRINENEXScaleTo shrink = new BRINENEXScaleTo(0.0f, 0.7f, true);
           shrink.Tween = (t) => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseIn(t, 1);

           BRINENEXDelayTime hold = new BRINENEXDelayTime(1.5f);

           // Runs on the portal layers in order: a 0.6-second ease-out step, a 0.7-second ease-in
           // step, then a 1.5-second hold.
           BRINENEXSequence seq = BRINENEXSequence.Construct(new ActionBase[] { swell, shrink, hold });

           portal.RunAction(seq);


           Sequence h1 = Sequence.Construct(new FiniteTimeAction[] { new DelayTime(14), new FadeIn(5), new DelayTime(0), new FadeOut(5) });
           // h1 and h2 run side by side on glow2, and both wait 14 before their fade and scale
           // steps.
           ActionManager.Instance.AddAction(h1, this.glow2);

           Sequence h2 = Sequence.Construct(new FiniteTimeAction[] { new DelayTime(14), new ScaleTo(5, 1.0f), new DelayTime(0), new ScaleTo(5,0.0f) });
           ActionManager.Instance.AddAction(h2, this.glow2);

           Sequence h3 = Sequence.Construct(new FiniteTimeAction[] { new DelayTime(0), new FadeIn(6), new DelayTime(0)});
           ActionManager.Instance.AddAction(h3, this.portalShadow);

           EaseExponentialOut ease = new EaseExponentialOut(new ScaleTo(13, 8));
           // The summary callback sits at the end of this sequence, so it fires only once the
           // eased shadow scale finishes.
           Sequence h4 = Sequence.Construct(new FiniteTimeAction[] { ease, nSummary });
           ActionManager.Instance.AddAction(h4, this.portalShadow);


         
       }

       private void callSummary(Object sender)
       {

           if (_gameNode.levelNumber == 0)
           {

                 // Level 0 saves the score as stars and goes to the settings scene instead of
                 // showing a summary.
                 Common.SaveCreditsStars((uint)_gameNode.Score);

               // Skips the replacement while a transition is already running, so a second call
               // cannot start another.
               if (Director.Instance.CurrentScene.IsTransitionScene() != true)
               {
                   Director.Instance.ReplaceScene(new TransitionSolidFade(new SettingsScene())
                   {
                       Duration = 0.1f,
                       Tween = (x) => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut(x, 3)
                   });
               }


           }
           else
           { 


           _gameNode._hud.showLevelSummary(true);
       
           }

       }

       public void runPortalEnter()
       {
           // An interval of 0 runs portalEnter on every frame until it unschedules itself.
           Schedule(this.portalEnter, 0);
       }



       public Princessbox(PhysicsBody body, GameNode gameNode)
            : base(body, gameNode)
        {
            // The trigger takes the physics node's current body index as its ID, which Update
            // passes to QueryContactTrigger.
            _bodyID = gameNode._physicNode._bodyIndex;

            //update body

            Vector2 pos = body.position;
            uint shapeindex = body.ShapeIndex;

            // A new shape is written into the physics node at the body's existing shape index, and
            // a body is rebuilt at the same position with that index.
            Shape = new PhysicsShape(3.0f);

            gameNode._physicNode.replaceShape(Shape, body.shapeIndex);

            body = new PhysicsBody(Shape, 10);
            body.Position = pos;
            body.shapeIndex = shapeindex;
            Body.SetBodyTrigger();
            Body.CollisionFilter = 4;

            //Inicjuje obiekt


            SpriteLoader.Create("emptyE");
            this.portal = new SpriteList(SpriteLoader.TextureInfoCache["/Application/data/Sprites/sprites.png"]);
            if (this.portal == null)
            {
                System.Console.WriteLine("ERROR: brak spitra emptyE w sprites.png/sprites.xml\n");
            }

            Vector2 s;
            // The portal offset is half of s; for example, body width (2,2) and a scale factor of
            // 10 give s (40,20) and position (20,10).
            s.X = Body.Width.X * OPENGLSCALE_TRANSLATE * 2;
            s.Y = Body.Width.Y * OPENGLSCALE_TRANSLATE;

            this.portal.Position = new Vector2(s.X / 2, s.Y / 2);


            AddChild(portal);

            center = SpriteLoader.Create("portal0");
            center.CenterSprite();

            center2 = SpriteLoader.Create("portal1");
            center2.CenterSprite();

            center3 = SpriteLoader.Create("portal2");
            center3.CenterSprite();

            center4 = SpriteLoader.Create("portal3");
            center4.CenterSprite();

            this.portal.AddChild(center4);
            this.portal.AddChild(center3);
            this.portal.AddChild(center2);
            this.portal.AddChild(center);


            SpriteUV g = SpriteLoader.Create("glow2");
            this.glow2 = new BRINENEXSprite(g.TextureInfo);
            // glow2, glow and the shadow start transparent (glow2 also at zero scale) and share
            // the portal's position, so they stay hidden until the sequences or portalEnter bring
            // them in.
            this.glow2.Color = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
            this.glow2.Scale = new Vector2(0.0f, 0.0f);
            this.glow2.CenterSprite();
            this.glow2.Position = this.portal.Position;

            this.glow = SpriteLoader.Create("glow");
            this.glow.Color = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
            this.glow.CenterSprite();
            this.glow.Position = this.portal.Position;


            this.portalShadow = SpriteLoader.Create("portal-shadow");
            this.portalShadow.Scale = new Vector2(60, 60);
            this.portalShadow.Color = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
            this.portalShadow.CenterSprite();
            this.portalShadow.Position = this.portal.Position;

            

            AddChild(glow2);
            AddChild(glow);
            AddChild(portalShadow);

            // Without this, Update never runs, so no contacts are checked and the layers do not
            // spin.
            ScheduleUpdate(0);

        }

    }




}
