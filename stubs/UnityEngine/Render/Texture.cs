// Stand-in for the engine's textures, sprites, materials, meshes and fonts: Texture2D keeps real pixels
// (8 bits per channel, rows from the bottom); the others keep the values set on them. Nothing is drawn.
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA32 = 4,
		DXT5 = 12
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public enum SpriteMeshType
	{
		FullRect = 0,
		Tight = 1
	}

	public class Texture : Object
	{
		public virtual int width => 0;
		public virtual int height => 0;
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture
	{
		readonly int w, h;
		readonly Color32[] pixels;

		public TextureFormat format { get; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		/// <summary>
		/// mipChain is ignored and only one level is kept; every format, DXT5 included, is stored
		/// as 8-bit RGBA whose pixels can be read and written, unlike the engine, where SetPixels
		/// does not work on compressed formats.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			w = width;
			h = height;
			format = textureFormat;
			pixels = new Color32[width * height];
		}

		public override int width => w;
		public override int height => h;

		public Color[] GetPixels() => GetPixels(0, 0, width, height);

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					block[j * blockWidth + i] = pixels[(y + j) * width + x + i];
			return block;
		}

		public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			if (colors.Length < blockWidth * blockHeight)
				throw new ArgumentException("Array size must be at least width*height");
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors.Length != pixels.Length)
				throw new ArgumentException("Array size must be width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}

		// The pixels are kept on this side only: there is nothing to upload.
		public void Apply() { }

		void CheckBlock(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
				throw new ArgumentException("Texture rectangle is out of bounds (" + x + ", " + y + ", " + blockWidth + ", " + blockHeight + ") in " + width + "x" + height);
		}
	}

	// A video as a texture: keeps its play state only.
	public class MovieTexture : Texture
	{
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect => rect;
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight);

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
		}

		public Bounds bounds => new Bounds(
			new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f),
			new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Vector2 mainTextureOffset;

		public Material() { }

		/// <summary>
		/// Only the name, color and texture offset are copied here; the engine's copy constructor
		/// takes the source's shader and all of its properties.
		/// </summary>
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTextureOffset = source.mainTextureOffset;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
	}

	public class Font : Object
	{
		public Material material;
	}
}
