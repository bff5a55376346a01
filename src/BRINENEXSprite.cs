/*
 * A plain SpriteUV subtype built from a texture, adding no behaviour of its own.
 */
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace RollInTheHole_Vita
{
    public class BRINENEXSprite : SpriteUV
    {
       
        public BRINENEXSprite(TextureInfo info) : base(info) { }
       
    }
}
