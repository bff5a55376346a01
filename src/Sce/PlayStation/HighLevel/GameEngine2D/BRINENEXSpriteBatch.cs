/*
 * Sprite list that first draws its negative-order children one by one, each with its own colour,
 * through SpriteBase's nonpublic draw methods found by reflection. The list's own Draw then runs
 * inside the same BeginSprites/EndSprites block. The transform push and pop bracket all drawing,
 * and the debug overlays follow the engine's flags.
 */
using System;
using System.Linq;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Sce.PlayStation.HighLevel.GameEngine2D
{
	public class BRINENEXSpriteBatch : SpriteList
	{
        public BRINENEXSpriteBatch(TextureInfo texture_info):base(texture_info)
		{
		}
		
        public override void DrawHierarchy()
        {
            if (Visible)
            {
                if ((Director.Instance.DebugFlags & DebugFlags.DrawTransform) != 0)
                {
                    DebugDrawTransform();
                }
				
                PushTransform();
                
                Director.Instance.GL.SetBlendMode(BlendMode);
                Shader.SetColor(ref Color);
                Shader.SetUVTransform(ref Base.Math.UV_TransformFlipV);

                Director.Instance.SpriteRenderer.BeginSprites(TextureInfo, Shader, Children.Count);
                
                int i;
                for (i = 0; i < Children.Count; i++)
                {	//start batch
                    // The loop stops at the first child with Order 0 or more, so only the leading
                    // run of negative-order children is drawn here.
                    if (Children[i].Order >= 0)
                        break;

                    if (!EnableLocalTransform)
					{
						// The child's colour replaces the batch colour in the shader before
						// drawing, so each early child keeps its own tint.
						Shader.SetColor(ref ((Sce.PlayStation.HighLevel.GameEngine2D.SpriteBase)Children[i]).Color);
						System.Type type = typeof(Sce.PlayStation.HighLevel.GameEngine2D.SpriteBase);
				        // Every nonpublic instance method of SpriteBase whose name contains
				        // internal_draw is invoked on the child without arguments.
				        System.Reflection.MethodInfo[] methodInfos = type.GetMethods(
				            System.Reflection.BindingFlags.NonPublic |
				            System.Reflection.BindingFlags.Instance);
						
				        foreach (System.Reflection.MethodInfo methodInfo in methodInfos)
				        {
				            if (methodInfo.Name.Contains("internal_draw"))
				            {
				                methodInfo.Invoke((SpriteBase)Children[i], null);
				            }
				        }
					}
					else
					{
						Shader.SetColor(ref ((Sce.PlayStation.HighLevel.GameEngine2D.SpriteBase)Children[i]).Color);
						System.Type type = typeof(Sce.PlayStation.HighLevel.GameEngine2D.SpriteBase);
				        System.Reflection.MethodInfo[] methodInfos = type.GetMethods(
				            System.Reflection.BindingFlags.NonPublic |
				            System.Reflection.BindingFlags.Instance);
						
				        foreach (System.Reflection.MethodInfo methodInfo in methodInfos)
				        {
				            if (methodInfo.Name.Contains("internal_draw"))
				            {
				                methodInfo.Invoke((SpriteBase)Children[i], null);
				            }
				        }
					}
                }
                
                // Draw runs before EndSprites, so its output joins the sprite block begun above.
                Draw();

                Director.Instance.SpriteRenderer.EndSprites();

                if ((Director.Instance.DebugFlags & DebugFlags.DrawPivot) != 0)
                {
                    DebugDrawPivot();
                }
                if ((Director.Instance.DebugFlags & DebugFlags.DrawContentLocalBounds) != 0)
                {
                    DebugDrawContentLocalBounds();
                }
                // PopTransform pairs with PushTransform and comes after the debug overlays, so
                // they use the list's transform.
                PopTransform();
            }
        }
	}
}
