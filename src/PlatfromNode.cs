/*
 * Builds a platform from level parameters. It sets friction and restitution for the named surface
 * type, then lays out a row of 32-pixel tiles under an invisible base sprite, and finally moves
 * the body into centered physics coordinates. The row is one end cap, middle pieces picked at
 * random from two variants, and the opposite end cap, with the caps swapped and mirrored at
 * random. Every tile goes into one SpriteList over the platforms texture. The body is made static
 * unless the node is a swinging or moving platform.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.Physics2D;

namespace RollInTheHole_Vita
{
	public class PlatfromNode : BodyNode
	{
		public string platformType;
		public SpriteUV baseSprite;
		public SpriteUV begin_;
		public SpriteUV end_;

		public string type;

		public SpriteList platformBatch;

		public PlatfromNode (PhysicsBody body, GameNode gameNode) : base(body, gameNode)
		{
			this.reportContacts = 8;
			_bodyID = this._gameNode._physicNode._bodyIndex;
			this.Body.CollisionFilter = 4;
			_bodyID = this._gameNode._physicNode._bodyIndex;
			this.RegisterDisposeOnExitRecursive ();
			// Each platform owns its own batch over the cached platforms texture, so the tile
			// sprites added to it are drawn with that texture.
			platformBatch = new SpriteList (SpriteLoader.TextureInfoCache ["/Application/data/Sprites/platforms.png"]);
			base.ScheduleUpdate ();
		}

		public override void Update (float dt)
		{
			base.Update (dt);
		}

		~PlatfromNode ()
		{
			this.baseSprite = null;
			this.begin_ = null;
			this.end_ = null;
		}

		public override void setParameters (Dictionary<string, string> parameters)
		{
			base.setParameters (parameters);
			// The indexer throws KeyNotFoundException when "platform" is absent; the null check
			// below only covers a key that is present with a null value.
			string str = parameters ["platform"];

			// These are set on the shared physics node; the type branches below then set per-body
			// values, and types not listed keep the body's existing values.
			this._gameNode._physicNode.TangentFriction = 0.75f;
			this._gameNode._physicNode.RestitutionCoeff = 0.85f;
			this._gameNode._physicNode.UniqueProperty = false;

			if (str != null) {
				this.type = str;

				if (str == "grass") {
					this.Body.TangentFriction = 0.7f;
					this.Body.RestitutionCoeff = 0.81f;
				} else if (str == "bubble" || str == "snowbubble" || str == "star_bubble") {
					this.Body.PenetrationRepulse = 0.5f;
					this.Body.PenetLimit = 0.1f;
					this.Body.TangentFriction = 0.7f;
					this.Body.RestitutionCoeff = 0.99f;
				} else if (str == "sand") {
					this.Body.TangentFriction = 0.7f;
					this.Body.RestitutionCoeff = 0.1f;
				} else if (str == "winter") {
					this.Body.TangentFriction = 0.5f;
					this.Body.RestitutionCoeff = 0.5f;
				} else if (str == "snow") {
					this.Body.TangentFriction = 0.5f;
					this.Body.RestitutionCoeff = 0.1f;
				} else if (str == "ice") {
					this.Body.TangentFriction = 0.05f;
					this.Body.RestitutionCoeff = 0.3f;
				} else if (str == "star_normal") {
					this.Body.TangentFriction = 0.7f;
					this.Body.RestitutionCoeff = 0.65f;
				} else if (str == "star_hard") {
					this.Body.TangentFriction = 0.7f;
					this.Body.RestitutionCoeff = 0.1f;
				} else if (str == "spikes") {
					this.Body.TangentFriction = 0.5f;
					this.Body.RestitutionCoeff = 0.1f;
				} else if (str == "snow_wood") {
					this.Body.TangentFriction = 0.5f;
					this.Body.RestitutionCoeff = 0.1f;
				}

				this.platformType = str;

				string s1;
				string s2;

				// A coin flip decides the order of the caps. For "grass" it gives
				// "grass1"…"grass4", or else "grass4"…"grass1" with both caps mirrored, so the row
				// reads reversed.
				bool reverse = false;
				Random r = Common.Random;
				if (r.Next (2) == 1) {
					s1 = str + "1";
					s2 = str + "4";
				} else {
					reverse = true;
					s1 = str + "4";
					s2 = str + "1";
				}


				// Middle tiles use the variants with suffixes 2 and 3.
				string s3 = str + "2";
				string s4 = str + "3";

				Vector2 size = new Vector2 (0, 0);
				float pixelSize = OPENGLSCALE_TRANSLATE;

				size.X = this.Body.Width.X * pixelSize;
				size.Y = this.Body.Width.Y * pixelSize;

				Vector2 position = this.Body.Position;

				position.X = position.X * pixelSize;
				position.Y = position.Y * pixelSize;



				float tileWidth = 32;
				// Counts whole 32-pixel tiles across the body's pixel width, truncating, so 200 px
				// gives 6.
				int segments = (int)(size.X / tileWidth);

				int widthHalf = 0;
				int widthHalfDelta = 1;

				// For an odd count, everything is shifted by half a tile and the loop runs one
				// step further so the row stays centered. For 6 tiles, sprites sit at -96, -64 …
				// 64 and 96, seven in all; for 5 tiles, at -80, -48 … 48 and 80, six in all.
				if (segments % 2 == 1) {
					widthHalf = (int)tileWidth / 2;
					widthHalfDelta = 0;
				}

				this.baseSprite = SpriteLoader.Create ("empty");
				// The base sprite sits at the middle of the platform's pixel size, and every tile
				// shares the pivot (0.5, 0.8).
				this.baseSprite.Position = new Vector2 (size.X / 2.0f, size.Y / 2.0f);
				Vector2 center = new Vector2 (0.5f, 0.8f);
				this.baseSprite.CenterSprite(center);

				// Bubble-like types pin the base sprite 10 px up instead of at half height.
				if (platformType == "bubble" || platformType == "snowbubble" || platformType == "star_bubble" || platformType=="dry_bubble" || platformType == "cave_03_") {
                    this.baseSprite.Position = new Vector2(size.X / 2.0f, 10f);
				}

				this.AddChild (this.baseSprite);



				this.begin_ = SpriteLoader.Create (s1);
				this.begin_.Position = new Vector2 (-tileWidth * (segments / 2) - widthHalf, 0);
				this.begin_.CenterSprite (center);
				if (reverse) {
					this.begin_.FlipU = true;
				}
				this.baseSprite.AddChild (this.platformBatch);
				this.platformBatch.AddChild (this.begin_);

				// Runs from -segments/2 up to segments/2 - widthHalfDelta; each middle tile's
				// variant and mirroring are chosen at random on their own.
				for (int i = -segments  / 2; i < segments / 2-widthHalfDelta; i++) {
					SpriteUV temp = null;
					if (r.Next (2) == 1) {
						temp = SpriteLoader.Create (s4);
					} else {
						temp = SpriteLoader.Create (s3);
					}
					if (r.Next () % 2 == 1) {
						temp.FlipU = true;
					}

					temp.Position = new Vector2 (tileWidth * i + tileWidth - widthHalf, 0);
					temp.CenterSprite (center);
					this.platformBatch.AddChild (temp);
				}

				this.end_ = SpriteLoader.Create (s2);
				this.end_.Position = new Vector2 (segments / 2 * tileWidth + widthHalf, 0);
				if (reverse) {
					this.end_.FlipU = true;
				}
				this.end_.CenterSprite (center);

				this.platformBatch.AddChild (this.end_);



				// Applies the same half-viewport shift into centered physics coordinates as the
				// other body nodes.
				this.Body.Position = new Vector2 (this.Body.Position.X - Director.Instance.GL.Context.GetViewport().Width/ (OPENGLSCALE_TRANSLATE*2),this.Body.Position.Y - Director.Instance.GL.Context.GetViewport().Height/ (OPENGLSCALE_TRANSLATE*2));
				this.Angle = this.Body.Rotation;

				// Swinging and moving platforms keep a dynamic body; all others become static.
				if (!(this is Swingingplatform) && !(this is Movingplatform)) {
					this.Body.SetBodyStatic ();
				}
			}
		}
	}
}
