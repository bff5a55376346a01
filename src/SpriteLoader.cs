/*
 * Reads sprite-sheet XML files that give each sprite's name and pixel rectangle, loads their
 * images and caches them by path. It then records one entry per sprite name. Create looks up a
 * name and builds a SpriteUV whose quad has the sprite's pixel size and whose UVs cover its
 * rectangle. PreloadSpriteSheet must have loaded a sheet before Create can find any of its names.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using System.IO;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.Physics2D;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Linq;

namespace RollInTheHole_Vita
{
	public static class SpriteLoader
	{
		public static TextureFilterMode DefaultTextureFilterMode = TextureFilterMode.Linear;
		
		/// <summary>
		/// Keyed by the full path, so sheets that share an image load it only once.
		/// </summary>
		public static Dictionary<string, Texture2D> TextureCache = new Dictionary<string, Texture2D>();
		public static Dictionary<string, TextureInfo> TextureInfoCache = new Dictionary<string, TextureInfo>();
		/// <summary>
		/// Keyed by sprite name across all sheets. Dictionary.Add throws on a name that is already
		/// present, which includes preloading the same sheet twice.
		/// </summary>
		public static Dictionary<string, SpriteSheetInfo> _infos = new Dictionary<string, SpriteSheetInfo>();
		
	    public class SpriteSheetInfo
	    {
			public string name;
	        public TextureInfo _textureInfo;
	        public Texture2D _texture;
	        /// <summary>
	        /// Pixel rectangle measured from the top of the image, which is why Create flips the
	        /// vertical axis.
	        /// </summary>
	        public Vector2i _position;
	        public Vector2i _size;
	    }
		
		/// <summary>
		/// Loads the sprite sheet and stores the infos
		/// </summary>
		/// <param name='imageFilename'>
		/// Image filename.
		/// </param>
		/// <param name='fileName'>
		/// File name.
		/// </param>
	    public static void PreloadSpriteSheet(string imageFilename, string fileName)
	    {
	        FileStream fileStream = File.Open("/Application/data/Sprites/" + fileName, FileMode.Open, FileAccess.Read);
	        StreamReader reader = new StreamReader(fileStream);
	        string text = reader.ReadToEnd();
	        reader.Close();
	        fileStream.Close();
	
	        XDocument doc = XDocument.Parse (text);
	        // Each sprite element needs n, x, y, h and w attributes. The int casts throw when one
	        // is missing, and they run when the foreach enumerates the query.
	        var items = from sprite in doc.Root.Elements("sprite")
	            select new { Name = sprite.Attribute("n").Value,
	                X = (int)sprite.Attribute("x"),
	                Y = (int)sprite.Attribute("y"),
	                Height = (int)sprite.Attribute("h"),
	                Width = (int)sprite.Attribute("w")
	            };
	
	        // Creates the texture and its TextureInfo only the first time this image path is seen.
	        if (!TextureCache.ContainsKey("/Application/data/Sprites/" + imageFilename ))
	        {
	            TextureCache ["/Application/data/Sprites/" + imageFilename ] = new Texture2D ("/Application/data/Sprites/" + imageFilename, false);
	            TextureInfoCache ["/Application/data/Sprites/" + imageFilename ] = new TextureInfo (TextureCache ["/Application/data/Sprites/" + imageFilename ]);
	        }

	        foreach (var node in items)
	        {
	            SpriteSheetInfo info = new SpriteSheetInfo();
				info.name = node.Name;
	            info._texture = TextureCache[ "/Application/data/Sprites/" + imageFilename];
	            info._textureInfo = TextureInfoCache [ "/Application/data/Sprites/" + imageFilename];
	            info._position = new Vector2i(node.X, node.Y);
	            info._size = new Vector2i(node.Width, node.Height);
	
	            _infos.Add(info.name, info);
	        }
	    }
		
		/// <summary>
		/// Creates a sprite
		/// </summary>
		/// <returns>
		/// The sprite.
		/// </returns>
		/// <param name='name'>
		/// Texture name.
		/// </param>
	    public static SpriteUV Create(string name)
	    {
	        SpriteSheetInfo info = null;
	        try
	        {
	            // An unknown name is caught here and leaves info null.
	            info = _infos[name];
	        }
	        catch (KeyNotFoundException)
	        {
	        }
	        if (info != null)
	        {
	            SpriteUV spriteUV = new SpriteUV();
	            spriteUV.TextureInfo = info._textureInfo;
	            // The quad size is the sprite's size in pixels.
	            spriteUV.Quad.S = new Vector2(info._size.X, info._size.Y);
	            float textureWidth = info._textureInfo.TextureSizef.X;
	            float textureHeight = info._textureInfo.TextureSizef.Y;
	            // Turns the pixel rectangle into 0..1 UV bounds with v flipped. For a 256×256
	            // texture with x=0, y=0, w=64, h=32, the bounds run from (0, 0.875) to (0.25, 1).
	            spriteUV.UV = new TRS (new Bounds2 (new Vector2 ((float)((double)((float)info._position.X) / (double)textureWidth), (float)((textureHeight - (info._size.Y + info._position.Y)) / textureHeight)), new Vector2 ((float)((info._position.X + info._size.X) / (double)textureWidth), (float)((double)(textureHeight - info._position.Y) / (double)textureHeight))));
	            return spriteUV;
	        }
	        // Unknown names return null, so callers must check the result.
	        return null;
	    }

	}
}
