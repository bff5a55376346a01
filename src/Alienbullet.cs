/*
 * Horizontal bubble projectile fired by Alien. shootBullet creates its kinematic body and passes a
 * direction of +1 or -1. It plays a sound when entering the scene. Every Update keeps the body
 * awake, resets its velocity and copies the physics position to screen space.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.Physics2D;

namespace RollInTheHole_Vita
{
    public class Alienbullet : BodyNode
    {

        float timeToLive = 200;
        bool dead_;
        float elapsedTime_;
        int dir;

        public override void OnEnter()
        {
            SoundSystem.PlaySound("humanoid_shoot_bubble_1");
            base.OnEnter();
        }
        public Alienbullet(PhysicsBody body, GameNode gameNode, int dir)
            : base(body, gameNode)
        {
            _sprite = SpriteLoader.Create("babelek");
            _sprite.CenterSprite();
            Body.CollisionFilter = 0x0004;
            AddChild(_sprite);
            this.dir = dir;

            reportContacts = 0;
            Body.Mass = 0.7f;
            Body.SetBodyKinematic();

            dead_ = false;

            elapsedTime_ = 0;

            // Initial speed is 10 per direction unit; the first Update replaces it with 15.
            Body.Velocity = new Vector2(10 * dir, 0);

            ScheduleUpdate();
        }

        public override void Update(float dt)
        {
            // Keeps the constant-speed kinematic body from being put to sleep by the physics step.
            Body.Sleep = false;
            base.Update(dt);
            Body.Velocity = new Vector2(15 * dir, 0);
            // Maps physics coordinates to the screen by scaling with OPENGLSCALE_TRANSLATE and
            // offsetting by half the viewport, so body position (0,0) lands at the viewport
            // centre.
            Position = new Vector2(Body.Position.X * OPENGLSCALE_TRANSLATE + Director.Instance.GL.Context.GetViewport().Width / 2,
                Body.Position.Y * OPENGLSCALE_TRANSLATE + Director.Instance.GL.Context.GetViewport().Height / 2);


        }
    }
}
