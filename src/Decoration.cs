/*
 * Static scenery sprites placed from level parameters. The constructor makes the body static with
 * its own collision and group filters and schedules Update. setParameters loads the sprite into
 * the game node's shared decorations batch, then moves the body into centered physics coordinates.
 * createJoints looks for a moving platform whose box holds the decoration and stores it. Update
 * redraws the sprite every frame, either following that platform by the stored offset or at the
 * body's own position. Update writes to the sprite that setParameters assigns when a decoration
 * key is given.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.Physics2D;

namespace RollInTheHole_Vita
{
	public class Decoration : BodyNode
	{
		private int bouncingType;
		public SpriteUV baseSprite;

		private Vector2 movingPlatformDistance;
		private PhysicsBody movingPlatformBody;

		/// <summary>
		/// Scans the screen's children for moving platforms; if several contain the decoration, the
		/// last one in child order is kept.
		/// </summary>
		public override void createJoints ()
		{
			for (int i = 0; i < this._gameNode.gameNodeScreen.Children.Count; i++) {
				if (this._gameNode.gameNodeScreen.Children[i] is Movingplatform) {
					PhysicsBody body = ((Movingplatform)this._gameNode.gameNodeScreen.Children[i]).Body;
					Vector2 bodyPos = body.position;
					Vector2 decorationPos = this.Body.Position;
					Vector2 bodySize = body.Width;


					// Containment test: X in [platform X, platform X + width] and Y in [platform Y
					// - height, platform Y]; for example, a platform at (10,5) sized (4,2) holds a
					// decoration at (12,4).
					if (body != this.Body && decorationPos.X <= bodyPos.X + bodySize.X && decorationPos.X >= bodyPos.X && decorationPos.Y <= bodyPos.Y && decorationPos.Y >= bodyPos.Y - bodySize.Y) {
						movingPlatformBody = body;
						// The offset is platform minus decoration, so Update subtracting it from
						// the platform's current position gives the decoration's spot as the
						// platform moves.
						movingPlatformDistance = body.Position - this.Body.Position;
					}
				}
			}
		}

		public Decoration (PhysicsBody body, GameNode gameNode) : base (body, gameNode)
		{
			bouncingType = 0;
			this.Body.SetBodyStatic ();
			this.Body.CollisionFilter = 2;
			this.Body.GroupFilter = 8;
			ScheduleUpdate (0);
		}

		~Decoration()
		{
			movingPlatformBody = null;
		}

		public override void Update (float dt)
		{
			base.Update (dt);

			if (movingPlatformBody != null) {
				// Converts physics units to pixels by multiplying by OPENGLSCALE_TRANSLATE, then
				// adds half the viewport, which undoes the shift made at the end of setParameters.
				this._sprite.Position = new Vector2 (movingPlatformBody.Position.X * OPENGLSCALE_TRANSLATE - movingPlatformDistance.X * OPENGLSCALE_TRANSLATE + Director.Instance.GL.Context.GetViewport().Width / 2, (movingPlatformBody.Position.Y - movingPlatformDistance.Y) * OPENGLSCALE_TRANSLATE + Director.Instance.GL.Context.GetViewport().Height / 2);
			} else {
				this._sprite.Position = new Vector2 (this.Body.Position.X * OPENGLSCALE_TRANSLATE + Director.Instance.GL.Context.GetViewport().Width / 2, this.Body.Position.Y * OPENGLSCALE_TRANSLATE + Director.Instance.GL.Context.GetViewport().Height / 2);
			}
				
		}

		public override void setParameters (Dictionary<string, string> parameters)
		{
			base.setParameters (parameters);
			string str;
			string[] strTab;
			if (parameters.TryGetValue ("decoration", out str)) {
				// Only the part before the first dot is passed to the loader, so
				// "grassparticle2.png" loads "grassparticle2".
				strTab = str.Split ('.');

				if (strTab [0] != null) {
					this._sprite = SpriteLoader.Create (strTab [0]);
					this._sprite.Position = new Vector2 (this.Body.Position.X * OPENGLSCALE_TRANSLATE, this.Body.Position.Y * OPENGLSCALE_TRANSLATE);
					this._gameNode.decorationsBatch.AddChild (this._sprite);

					// The pivot is the horizontal middle of the bottom edge, so the sprite stands
					// on its position.
					this._sprite.CenterSprite (new Vector2 (0.5f,0.0f));

					// These checks compare the full value including the extension; names in
					// neither list leave bouncingType at 0.
					if (str.Equals ("grassparticle2.png")
						|| str.Equals ("grassparticle3.png")
						|| str.Equals ("grassparticle4.png")
						|| str.Equals ("grassparticle7.png")
						|| str.Equals ("grassparticle8.png")
						|| str.Equals ("ozdobnik_star1.png") 
						|| str.Equals ("ozdobnik_star2.png") 
						|| str.Equals ("ozdobnik_star3.png") 
						|| str.Equals ("ozdobnik_star4.png") 
						|| str.Equals ("ozdobnik_star5.png") 
						|| str.Equals ("ozdobnik_star6.png") 
						|| str.Equals ("ozdobnik_star7.png")
						|| str.Equals ("piasek_3.png")
						|| str.Equals ("zima_5.png")
						|| str.Equals ("cave_ozdoba_01.png")
						|| str.Equals ("cave_ozdoba_03.png")
						|| str.Equals ("cave_ozdoba_04.png")
						|| str.Equals ("cave_ozdoba_10.png")
					) {
						bouncingType = 1;

					} else if (str.Equals ("grassparticle5.png")
						|| str.Equals ("grassparticle6.png")
						|| str.Equals ("piasek_1.png")
						|| str.Equals ("piasek_2.png")
						|| str.Equals ("zima_4.png")
						|| str.Equals ("zima_6.png")
						|| str.Equals ("ozodby_06_01.png")
						|| str.Equals ("ozodby_06_02.png")
						|| str.Equals ("ozodby_06_03.png")
						|| str.Equals ("ozodby_06_04.png")
						|| str.Equals ("ozodby_06_05.png")
						|| str.Equals ("ozodby_06_06.png")
						|| str.Equals ("ozodby_06_07.png")
						|| str.Equals ("ozodby_06_08.png")
						|| str.Equals ("ozodby_06_09.png")
						|| str.Equals ("cave_ozdoba_02.png")
						|| str.Equals ("cave_ozdoba_08.png")
						|| str.Equals ("cave_ozdoba_09.png")
						|| str.Equals ("cave_ozdoba_11.png")
					) {
						bouncingType = 2;
					}
				}
			}
			string strFlip;
			// A flip value of "1" mirrors the sprite horizontally; Convert.ToInt16 throws
			// FormatException on a non-numeric value.
			if (parameters.TryGetValue ("flip", out strFlip) && System.Convert.ToInt16 (strFlip) == 1) {
				this._sprite.FlipU = true;
			}

			string strback;
			if (parameters.TryGetValue ("back", out strback) && strback.Equals ("1")) {
				// Lowering VertexZ by 0.003 pushes the sprite slightly back.
				this._sprite.VertexZ -= 0.003f;
			}


			// Shifts the body by half the viewport in physics units. With viewport width W and
			// scale S, X becomes X - W/(2S), and Update then draws it at (X - W/(2S))*S + W/2 =
			// X*S.
			this.Body.Position = new Vector2 (this.Body.Position.X - Director.Instance.GL.Context.GetViewport().Width/ (OPENGLSCALE_TRANSLATE*2),this.Body.Position.Y - Director.Instance.GL.Context.GetViewport().Height/ (OPENGLSCALE_TRANSLATE*2));
			this._sprite.Rotate (Body.Rotation);
		}

		public override void touchedByHero ()
		{
		}
	}
}
