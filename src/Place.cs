/*
 * Instant action that moves its target on Start to the position given at construction; Clone
 * copies that position into a fresh Place.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace RollInTheHole_Vita
{
    public class Place : InstantAction
    {
        private Vector2 _position;


        public Place(Vector2 position)
        {
            _position = position;
        }

        public override Action Clone()
        {
            return new Place(_position);
        }

        public override void Start()
        {
            Target.Position = new Vector2(_position.X, _position.Y);
        }
    }
}
