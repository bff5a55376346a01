// Stand-in for the handheld SDK's graphics and imaging types. Nothing is rendered: drawing
// calls are accepted and do nothing. A texture loaded from a file reads only the PNG's width and
// height from its header (the file must exist); fonts and shaders never open their files. Nothing
// holds graphics memory, so Dispose releases nothing.
using System;
using System.IO;

namespace Sce.PlayStation.Core.Graphics
{
	public enum PixelFormat { Rgba }
	public enum TextureFilterMode { Linear }
	public enum VertexFormat { Float3 }
	public enum DrawMode { Points, Lines, LineStrip }
	public enum BlendFuncMode { Add }

	public struct ImageRect
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public ImageRect(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
	}

	public class GraphicsContext
	{
		public ImageRect GetViewport() { return new ImageRect(0, 0, Host.Width, Host.Height); }
		public ShaderProgram GetShaderProgram() { return null; }
		public void SetVertexBuffer(int index, VertexBuffer buffer) { }
		public void SetShaderProgram(ShaderProgram program) { }
		public void DrawArrays(DrawMode mode, int first, int count) { }
	}

	public class ShaderProgram
	{
		public ShaderProgram(string path) { }
		public void SetUniformBinding(int index, string name) { }
		public void SetUniformValue(int index, ref Matrix4 value) { }
		public void SetUniformValue(int index, ref Vector3 value) { }
	}

	public class VertexBuffer : IDisposable
	{
		public VertexBuffer(int vertexCount, VertexFormat format) { }
		public void SetVertices(int stream, float[] data) { }
		public void Dispose() { }
	}

	public class Texture2D
	{
		public int Width { get; private set; }
		public int Height { get; private set; }

		public Texture2D(string path, bool mipmap)
		{
			using (FileStream file = File.OpenRead(ResolvePath(path)))
			{
				byte[] header = new byte[24];
				if (file.Read(header, 0, 24) < 24 || header[1] != 'P' || header[2] != 'N' || header[3] != 'G')
					throw new IOException("not a PNG file: " + path);
				Width = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
				Height = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
			}
		}

		public Texture2D(int width, int height, bool mipmap, PixelFormat format)
		{
			Width = width;
			Height = height;
		}

		public void SetPixels(int mipLevel, byte[] pixels) { }

		/// <summary>On the handheld the working folder is "/", so "Application/..." means "/Application/...".</summary>
		internal static string ResolvePath(string path)
		{
			return Path.IsPathRooted(path) ? path : "/" + path;
		}
	}
}

namespace Sce.PlayStation.Core.Imaging
{
	public enum ImageMode { Rgba }
	public enum FontAlias { System }
	public enum FontStyle { Regular, Bold, Italic }

	public struct ImageSize
	{
		public int Width;
		public int Height;
		public ImageSize(int width, int height) { Width = width; Height = height; }
	}

	public struct ImageColor
	{
		public int R, G, B, A;
		public ImageColor(int r, int g, int b, int a) { R = r; G = g; B = b; A = a; }
	}

	/// <summary>A solid-colour image.</summary>
	public class Image : IDisposable
	{
		private readonly ImageSize size;
		private readonly ImageColor color;

		public Image(ImageMode mode, ImageSize size, ImageColor color) { this.size = size; this.color = color; }

		public byte[] ToBuffer()
		{
			byte[] buffer = new byte[size.Width * size.Height * 4];
			for (int i = 0; i < buffer.Length; i += 4)
			{
				buffer[i] = (byte)color.R;
				buffer[i + 1] = (byte)color.G;
				buffer[i + 2] = (byte)color.B;
				buffer[i + 3] = (byte)color.A;
			}
			return buffer;
		}

		public void Dispose() { }
	}

	/// <summary>Never opens its file; only the size is kept, for measuring text.</summary>
	public class Font : IDisposable
	{
		public int Size { get; private set; }
		public Font(string path, int size, FontStyle style) { Size = size; }
		public Font(FontAlias alias, int size, FontStyle style) { Size = size; }

		public void Dispose() { }
	}
}
