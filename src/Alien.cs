/*
 * An enemy hides in a crater, peeks out now and then, looks left and right, and while it is
 * visible fires a bubble bullet at a hero standing 150–300 units away and within 50 units
 * vertically. The constructor builds the crater sprite with the alien and a hidden gun as its
 * children, and loads five frame lists. OnEnter sets started, which lets Update run. Update drives
 * a timer that starts lookAround, whose action sequence sets alienVisible_ through callbacks.
 * shootLeft and shootRight animate the gun, whose sequence calls shootBullet and later hideAlien.
 * The shoot_ flag blocks another shot until the next lookAround clears it.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.Physics2D;
using Math = Sce.PlayStation.HighLevel.GameEngine2D.Base.Math;

namespace RollInTheHole_Vita
{
    public class Alien : BodyNode
    {

        /// <summary>
        /// Gun sprite drawn above the alien at z order 100. It starts fully transparent and only
        /// appears through the FadeIn in the shooting sequences.
        /// </summary>
        private SpriteUV gun_ = null;
        /// <summary>
        /// Set true in the constructor and again at the end of each started Update, so the shooting
        /// branch runs on every unpaused frame.
        /// </summary>
        private bool shootingActivated_;
        private bool patrolDirectionLeft_;
        /// <summary>
        /// Base of the look-around interval. Update compares the timer with shootingRate_ * 1.5, so
        /// a value of 4 gives a check every 6 units of accumulated dt.
        /// </summary>
        private float shootingRate_;
        private float timerDT_;

        /// <summary>
        /// prepareAnims loads these lists and keeps them invisible. They are never added to the
        /// scene and only serve as frame sources for the animations and for the UV copied when
        /// shooting.
        /// </summary>
        List<SpriteUV> peekFrames = new List<SpriteUV>();
        List<SpriteUV> lookLeftFrames = new List<SpriteUV>();
        List<SpriteUV> lookRightFrames = new List<SpriteUV>();
        List<SpriteUV> retreatFrames = new List<SpriteUV>();
        List<SpriteUV> hideFrames = new List<SpriteUV>();

        /// <summary>
        /// Accumulates dt in Update and is reset to 0 each time the look-around interval passes.
        /// </summary>
        private float timer;
        /// <summary>
        /// True from the visible callback in lookAround's sequence until the next hideAlien. Aiming
        /// and shooting checks only run while it is set.
        /// </summary>
        private Boolean alienVisible_;
        /// <summary>
        /// Set when a shot starts and cleared only by lookAround, so the alien fires at most once
        /// per look cycle.
        /// </summary>
        private Boolean shoot_;

        SpriteUV alien;
        /// <summary>
        /// Update does nothing until OnEnter sets this.
        /// </summary>
        bool started = false;

        public override void OnEnter()
        {
            base.OnEnter();
            started = true;
            timer = 0;
            _sprite.Angle = Body.rotation;
            // Above 45 degrees (π/4 rad) the node is shifted 13 units up.
            if(_sprite.Angle > System.Math.PI / 4)
            {
                Position += new Vector2(0, 13);
            }
            // Offsets the body by a twentieth of the viewport on each axis. For a 960×544 viewport
            // that is 48 left and 27.2 down.
            Body.Position = new Vector2(Body.Position.X - Director.Instance.GL.Context.GetViewport().Width / 20f,
                Body.Position.Y - Director.Instance.GL.Context.GetViewport().Height / 20f + 0);
        }

        public Alien(PhysicsBody body, GameNode gameNode)
            : base(body, gameNode)
        {
            // Static body, so physics never moves the alien.
            Body.SetBodyStatic();
            
            //Počáteční nastavení
            _sprite = SpriteLoader.Create("krater");
            _sprite.CenterSprite();
            // After centering, raising the sprite by half the quad height puts the crater's bottom
            // edge at the node origin.
            _sprite.Position = new Vector2(0, _sprite.Quad.S.Y / 2);
            AddChild(_sprite);

            alien = SpriteLoader.Create("alien_0001");
            alien.CenterSprite();
            // Same half-height lift, but 2.5 units lower, so the alien sits slightly sunk inside
            // the crater.
            alien.Position = new Vector2(0, alien.Quad.S.Y / 2 - 2.5f);
            _sprite.AddChild(alien);

            prepareAnims();

            gun_ = SpriteLoader.Create("pistolet");
            gun_.Color = new Vector4(0, 0, 0, 0);
            _sprite.AddChild(gun_, 100);
            
            reportContacts = 0;

            shootingRate_ = 4;
            timerDT_ = (long)shootingRate_ *100;

            timer = 4 * 100;
            shootingActivated_ = true;
            alienVisible_ = false;

            shoot_ = false;

            // Overrides the earlier 400. Since 3600 is far above the interval of 6, the first
            // unpaused Update after OnEnter runs the look-around check at once.
            timer = shootingRate_ * 900;

            
            ScheduleUpdate();
        
        }

        /// <summary>
        /// Cancels any running alien animation and plays one full look cycle: peek, mark visible,
        /// look left, look right, retreat, then hideAlien, with one-second pauses between the
        /// steps. Clearing shoot_ here re-arms shooting for this cycle.
        /// </summary>
        public void lookAround()
        {
            

            ActionManager.Instance.RemoveAllActionsForTarget(alien);
            shoot_ = false;

            BRINENEXAnim animPre = new BRINENEXAnim(3, peekFrames);
            BRINENEXAnim animLeft = new BRINENEXAnim(4, lookLeftFrames);
            BRINENEXAnim animRight = new BRINENEXAnim(4, lookRightFrames);
            BRINENEXAnim animPost = new BRINENEXAnim(5, retreatFrames);
            
            CallFunc hide = new CallFunc(hideAlien);
            // Visibility is set only after the peek frames finish, so the alien cannot shoot while
            // it is still emerging.
            CallFunc visible = new CallFunc(alienVisible);

            Sequence seq = Sequence.Construct(animPre, visible, new DelayTime(1), animLeft, new DelayTime(1),
                 animRight, new DelayTime(1), animPost, new DelayTime(1), hide, new DelayTime(1));

            ActionManager.Instance.AddAction(seq, alien);
            
        }

        /// <summary>
        /// Clears visibility first so Update stops aiming, then plays the hide frames. It is
        /// reached from lookAround's sequence, from the gun sequence after a shot, and when the
        /// hero comes within 150 units.
        /// </summary>
        public void hideAlien()
        {
            alienVisible_ = false;

            ActionManager.Instance.AddAction(new BRINENEXAnim(5, hideFrames), alien);
        }

        public void alienVisible()
        {
            alienVisible_ = true;
        }


        public override void Update(float dt)
        {
            if(started)
            {
                base.Update(dt);

                // While paused the timer is frozen, so no look cycle or shot is triggered.
                if (_gameNode._state == GameNode.GameState.PAUSED)
                {
                    return;
                }

                timer += dt;

                if (shootingActivated_)
                {
                    // With shootingRate_ at 4, this passes once every 6 units of accumulated dt.
                    if (timer >= shootingRate_ * 1.5f)
                    {
                        timer = 0;

                        // A new look cycle starts only when the hero is more than 150 units away.
                        // Otherwise the timer resets and the alien stays down until the next
                        // interval.
                        if (Vector2.Distance(_gameNode.hero.Position, Position) > 150)
                        {
                            lookAround();
                        }
                    }
                    if (alienVisible_)
                    {

                        if (!shoot_)
                        {
                            Vector2 heroPos = _gameNode.hero.Position;

                            float distance = Vector2.Distance(heroPos, Position);

                            float angle = Body.Rotation;

                            // The firing window is 150 < distance < 300 with the hero no more than
                            // 50 units above or below. Example: with the alien at (0,0), a hero at
                            // (200,30) is about 202 away and draws fire, but a hero at (200,60) is
                            // outside the vertical band and nothing happens.
                            if (distance > 150 && distance < 300 && heroPos.Y > Position.Y - 50
                                && heroPos.Y < Position.Y + 50)
                            {

                                // On world 3, level 18 the side choice is swapped, matching the
                                // reversed bullet direction in shootLeft and shootRight.
                                if (_gameNode.levelNumber == 18 && _gameNode.worldNumber == 3)
                                {
                                    // A rotation below -2 rad (about -115 degrees) flips the
                                    // choice, mirroring the sign change in shootBullet.
                                    if (heroPos.X < Position.X || angle < -2)
                                    {
                                        shootRight();   
                                    }
                                    else
                                    {
                                        shootLeft();
                                    }
                                }
                                else
                                {
                                    if (heroPos.X < Position.X || angle < -2)
                                    {
                                        shootLeft();
                                    }
                                    else
                                    {
                                        shootRight();
                                    }
                                }
                                
                            }
                            else if (distance < 150)
                            {
                                // When the hero is too close, any running look cycle is cancelled
                                // and the alien hides. shoot_ is left unchanged.
                                ActionManager.Instance.RemoveAllActionsForTarget(alien);

                                hideAlien();
                            }
                        }
                    }
                }
                shootingActivated_ = true;
            }
        }

        /// <summary>
        /// Freezes the alien on its last look-right frame, swings the gun out and fires. With
        /// durTime at 2, the gun appears instantly, rotates from -90 to 0 degrees over 3 and calls
        /// shootBullet. It then waits 10, rotates back while sinking 10 units over 3 and calls
        /// hideAlien. Finally it snaps transparent, turns to 90 and rises 10.
        /// </summary>
        private void shootRight()
        {
            shoot_ = true;

            // Stops the look cycle so that its pending hideAlien cannot cut the shot short. The
            // gun's own sequence calls hideAlien when it finishes.
            ActionManager.Instance.RemoveAllActionsForTarget(alien);

            alien.UV = lookRightFrames[lookRightFrames.Count - 1].UV;

                CallFunc hide = new CallFunc(hideAlien);

            int intDirBullet = 0;

            if (_gameNode.levelNumber == 18 && _gameNode.worldNumber == 3)
            {
                // Bullet direction is reversed on world 3, level 18. shootBullet may flip it again
                // when the body is steeply rotated.
                intDirBullet = -1;
            }
            else
            {
                intDirBullet = 1;
            }
                CallFuncND fire = new CallFuncND(shootBullet, intDirBullet);

            int durTime = 2;

                gun_.FlipU = true;
                gun_.Position = new Vector2(15, 20);
                gun_.Angle = Math.Deg2Rad(-90);
                // Rotation pivot is the normalized point (0,1) of the gun quad. shootLeft uses
                // (1,1), the mirrored corner.
                gun_.CenterSprite(new Vector2(0, 1));

                Sequence s = new Sequence(new FadeIn(0f * durTime), 
                    new Sequence(new UltimateRotateTo(1.5f * durTime, Math.Deg2Rad(0)), 
                        new Sequence(fire, 
                            new Sequence(new DelayTime(5f * durTime), 
                                new Sequence(new Spawn(new UltimateRotateTo(1.5f * durTime, Math.Deg2Rad(-90)),
                                    new Sequence(new MoveBy(1.5f * durTime, new Vector2(0, -10)), hide)), 
                                    new Sequence(new FadeOut(0f * durTime), 
                                        new Sequence(new UltimateRotateTo(0f * durTime, Math.Deg2Rad(90)),
                                            new MoveBy(0f * durTime, new Vector2(0, 10)))))))));
                    ActionManager.Instance.AddAction(s, gun_);
                }
                
        /// <summary>
        /// Mirror of shootRight: it uses the last look-left frame and places the gun unflipped on
        /// the left at (-15,20), turned +90 degrees with its pivot at (1,1). Bullet direction is
        /// -1, except on world 3, level 18 where it is +1. The timings match shootRight.
        /// </summary>
        private void shootLeft()
        {
            shoot_ = true;

            ActionManager.Instance.RemoveAllActionsForTarget(alien);

            alien.UV = lookLeftFrames[lookLeftFrames.Count - 1].UV;

                CallFunc hide = new CallFunc(hideAlien);

                int intDirBullet = 0;

            if (_gameNode.levelNumber == 18 && _gameNode.worldNumber == 3)
            {
                intDirBullet = 1;
            }
            else
            {
                intDirBullet = -1;
            }

            CallFuncND fire = new CallFuncND(shootBullet, intDirBullet);

            int durTime = 2;
                // Both flips are cleared because shootRight leaves FlipU set on the shared gun
                // sprite.
                gun_.FlipV = false;
                gun_.FlipU = false;

                gun_.Position = new Vector2(-15, 20);
                gun_.Angle = Math.Deg2Rad(90);
                gun_.CenterSprite(new Vector2(1, 1));

                Sequence s = new Sequence(new FadeIn(0f * durTime), new Sequence(new UltimateRotateTo(1.5f * durTime, Math.Deg2Rad(0)),
                    new Sequence(fire, new Sequence(new DelayTime(5f * durTime), 
                        new Sequence(new Spawn( new UltimateRotateTo(1.5f * durTime, Math.Deg2Rad(90)),
                            new Sequence(new MoveBy(1.5f * durTime, new Vector2(0, -10)), hide)), new Sequence(new FadeOut(0f * durTime), 
                                new Sequence(new UltimateRotateTo(0f * durTime, Math.Deg2Rad(90)),
                                    new MoveBy(0f * durTime, new Vector2(0, 10)))))))));
                    ActionManager.Instance.AddAction(s, gun_);
                }

        /// <summary>
        /// Called from the gun sequence with the direction as data. It creates a kinematic body,
        /// registers its shape and body with the physics node, and adds an Alienbullet to the game
        /// screen, which then moves the bullet horizontally.
        /// </summary>
        public void shootBullet(object sender, object data)
        {
            int dir = (int)data;

            float angle = Body.Rotation;
            // Beyond -2 rad, left and right are swapped, so the direction is negated. For example,
            // data 1 with rotation -2.5 yields -1.
            if (angle < -2)
            {
                dir = -dir;
            }

            int intFix = 0;
            if (dir < 0)
            {
                // Left-moving bullets start 4 units further left, while right-moving ones start at
                // the body's X. Both start 2 units up.
                intFix = 4;
            }

            PhysicsShape ps = new PhysicsShape(1);
            _gameNode._physicNode.addShape(ps);
            PhysicsBody pb = new PhysicsBody(ps, 0.7f);
            pb.SetBodyKinematic();
            // Links the body to the shape just added, taking the node's _shapeIndex after addShape
            // minus one.
            pb.shapeIndex = _gameNode._physicNode._shapeIndex - 1;

            pb.Position = new Vector2(Body.Position.X - intFix, Body.Position.Y + 2);

            _gameNode._physicNode.addBody(pb);
            Alienbullet alienbullet = new Alienbullet(pb, _gameNode, dir);
            _gameNode.gameNodeScreen.AddChild(alienbullet);
        }

        /// <summary>
        /// Loads frames alien_0001 to alien_0049 in order and splits them: 1–15 peek, 16–24 look
        /// left, 25–31 look right, 32–40 retreat, 41–49 hide.
        /// </summary>
        private void prepareAnims()
        {
            String strName;

            for (int i = 1; i <= 15; i++)
            {
                // Pads the number to four digits, so 7 becomes alien_0007 and 12 becomes
                // alien_0012. The later loops only see two-digit numbers, so they use the shorter
                // prefix.
                if (i < 10)
                {
                    strName = String.Format("alien_000{0}", i);
                }
                else
                {
                    strName = String.Format("alien_00{0}", i);
                }

                SpriteUV spriteUV= SpriteLoader.Create(strName);
                spriteUV.CenterSprite();
                spriteUV.Visible = false;
                peekFrames.Add(spriteUV);
            }

            for (int i = 16; i <= 24; i++)
            {
                strName = String.Format("alien_00{0}", i);

                SpriteUV spriteUV = SpriteLoader.Create(strName);
                spriteUV.CenterSprite();
                spriteUV.Visible = false;
                lookLeftFrames.Add(spriteUV);
            }


            for (int i = 25; i <= 31; i++)
            {
                
                strName = String.Format("alien_00{0}", i);

                SpriteUV spriteUV = SpriteLoader.Create(strName);
                spriteUV.CenterSprite();
                spriteUV.Visible = false;
                lookRightFrames.Add(spriteUV);
            }

            for (int i = 32; i <= 40; i++)
            {
                
                strName = String.Format("alien_00{0}", i);

                SpriteUV spriteUV = SpriteLoader.Create(strName);
                spriteUV.CenterSprite();
                spriteUV.Visible = false;
                retreatFrames.Add(spriteUV);
            }

            for (int i = 41; i <= 49; i++)
            {
                
                string textureName = String.Format("alien_00{0}", i);

                SpriteUV spriteUV = SpriteLoader.Create(textureName);
                spriteUV.CenterSprite();
                spriteUV.Visible = false;
                hideFrames.Add(spriteUV);
            }
        }
    }
}
