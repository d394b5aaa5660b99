// Stand-in for the Unity engine's Texture2D: pixels in memory, ReadPixels from a blank renderer (the
// camera's background colour, or the active RenderTexture's), and a real PNG from EncodeToPNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }
		readonly bool alpha;
		byte[] rgba;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			alpha = format == TextureFormat.RGBA32;
			Reinitialize(width, height);
		}

		public void Reinitialize(int width, int height)
		{
			this.width = width;
			this.height = height;
			rgba = new byte[width * height * 4];
		}

		/// <summary>
		/// Only one colour is written, and the source's x and y are ignored, unlike Unity, which
		/// copies the rendered pixels.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			var c = RenderTexture.active != null ? RenderTexture.active.color : Camera.main.backgroundColor;
			for (int y = destY; y < Math.Min(height, destY + (int)source.height); y++)
				for (int x = destX; x < Math.Min(width, destX + (int)source.width); x++)
					Set(y * width + x, c);
		}

		public Color[] GetPixels()
		{
			var px = new Color[width * height];
			for (int i = 0; i < px.Length; i++)
				px[i] = new Color(rgba[i * 4] / 255f, rgba[i * 4 + 1] / 255f, rgba[i * 4 + 2] / 255f, rgba[i * 4 + 3] / 255f);
			return px;
		}

		public void SetPixels(Color[] colors)
		{
			for (int i = 0; i < colors.Length; i++) Set(i, colors[i]);
		}

		void Set(int i, Color c)
		{
			rgba[i * 4] = (byte)Math.Round(Mathf.Clamp01(c.r) * 255);
			rgba[i * 4 + 1] = (byte)Math.Round(Mathf.Clamp01(c.g) * 255);
			rgba[i * 4 + 2] = (byte)Math.Round(Mathf.Clamp01(c.b) * 255);
			rgba[i * 4 + 3] = (byte)Math.Round(Mathf.Clamp01(c.a) * 255);
		}

		/// <summary>
		/// Apply does nothing here; Unity uploads the pixels to the GPU, while this stub's pixels
		/// are already the ones read back.
		/// </summary>
		public void Apply() { }

		/// <summary>PNG rows run top to bottom; texture rows bottom to top, as in Unity.</summary>
		public byte[] EncodeToPNG()
		{
			int channels = alpha ? 4 : 3;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				var row = new byte[1 + width * channels];
				for (int y = height - 1; y >= 0; y--)
				{
					for (int x = 0; x < width; x++)
						Buffer.BlockCopy(rgba, (y * width + x) * 4, row, 1 + x * channels, channels);
					z.Write(row, 0, row.Length);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new byte[13];
			BigEndian(header, 0, (uint)width);
			BigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = (byte)(alpha ? 6 : 2);
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[12 + data.Length];
			BigEndian(b, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			Buffer.BlockCopy(data, 0, b, 8, data.Length);
			uint crc = 0xffffffff;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
			}
			BigEndian(b, 8 + data.Length, ~crc);
			s.Write(b, 0, b.Length);
		}
	}
}
