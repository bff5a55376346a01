/*
 * Shared enums and delegate signatures: sound cues, eye expressions, a collision filter value, and
 * callback types for click and hover events. Further callback types take no argument, a SpriteUV
 * sender, or a sender plus data.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace RollInTheHole_Vita {
    public enum sounds {
        StarPickup,
        GravityMax,
        GravityMin,
        Exit,
        Bounce
    }

    /// <summary>
    /// Collision filters of bodies that act on touch.
    /// </summary>
    public enum CollisionFilterID {
        DEATH_ID = 4
    }

    internal enum actualEyesState {
        eye_normal,
        eye_fear,
        eye_pain,
        eye_smile
    }

    public delegate void OnClickEventHandler(object sender, System.EventArgs e);
    public delegate void OnMouseOverEventHandler(object sender, System.EventArgs e);
    public delegate void OnMouseLeaveEventHandler(object sender, System.EventArgs e);

    public delegate void CallFuncNoArgs();
    public delegate void CallFuncSender(SpriteUV sender);
    public delegate void CallFuncSenderData(SpriteUV sender, object data);
}
