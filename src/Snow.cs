/*
 * Sets up a snow emitter on the engine's particle class and keeps it following this node. A
 * callback scheduled every frame copies this node's world transform into the emitter. The same
 * callback makes the particles render in the current scene's world space. The constructor then
 * sets fixed emitter and simulation values for spread, lifespan, scale, spin, wind and gravity.
 */
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace RollInTheHole_Vita
{
    public class Snow : Particles
    {
        public Snow(int maxParticles)
            : base(maxParticles)
        {
            ParticleSystem snow = base.ParticleSystem;
            snow.TextureInfo = new TextureInfo(new Texture2D("/Application/data/Particles/snieg-hd.png", false));
            // CurrentScene is read on every call, so the particles are drawn relative to whichever
            // scene is active at that moment, while emission follows this node.
            Schedule(delegate(float dt)
            {
                snow.Emit.Transform = this.GetWorldTransform();
                snow.Emit.TransformForVelocityEstimate = this.GetWorldTransform();
                snow.RenderTransform = Director.Instance.CurrentScene.GetWorldTransform();
            }, -1);
            snow.Emit.Velocity = new Vector2(0f, 0f);
            snow.Emit.VelocityVar = new Vector2(-20f, 20f);
            snow.Emit.LifeSpan = 20.5f;
            snow.Emit.LifeSpanRelVar = 0.5f;
            snow.Emit.WaitTime = 0.5f;
            snow.Emit.PositionVar = new Vector2(-480f, 0f);
            snow.Emit.ScaleStart = 10f;
            snow.Emit.ScaleStartRelVar = 0.5f;
            snow.Emit.ScaleEnd = 10f;
            snow.Emit.ScaleEndRelVar = 0.5f;
            snow.Emit.Angle = 1.57079637f;
            snow.Emit.AngleVar = 1.57079637f;
            snow.Emit.AngularMomentun = 5f;
            snow.Emit.AngularVelocity = 1f;
            snow.Simulation.Wind = 2f;
            snow.Simulation.WindDirection = new Vector2(3f, -10f);
            snow.Simulation.GravityDirection = new Vector2(0f, -9.8f);
            // Additive blending adds each particle's colour to what lies behind it, so overlapping
            // flakes brighten.
            snow.BlendMode.BlendFunc.Mode = BlendFuncMode.Add;
            RegisterDisposeOnExitRecursive();
        }

        #region Draw, Update

        public override void Draw()
        {
            base.Draw();
        }

        public override void Update(float dt)
        {
            base.Update(dt);
        }

        #endregion // Draw, Update
    }
}//namespace
