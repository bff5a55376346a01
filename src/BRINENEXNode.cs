/*
 * Wraps a SpriteUV in a scene node and reports that sprite's quad size as the node's content size.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;


namespace RollInTheHole_Vita
{
	public class BRINENEXNode : Node
	{
		
		private SpriteUV _sprite;
		
		public BRINENEXNode ()
		{	
		}
		
		public Vector2 ContentSize
		{
			get
			{
				return _sprite.Quad.S;
			}
		}
	}
}
