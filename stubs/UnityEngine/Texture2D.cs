// Stand-in for UnityEngine.Texture2D (Unity 5 API): pixels kept in memory, blank (transparent black) when made.
// ReadPixels copies from the active RenderTexture or the screen, which are blank as nothing is drawn;
// EncodeToPNG writes a valid PNG of the pixels (RGB for RGB24, else RGBA).
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		readonly TextureFormat textureFormat;
		Color32[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			textureFormat = format;
			pixels = new Color32[width * height];
		}



		// Copies the source rectangle of the active render target (blank: nothing is drawn) to (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture rt = RenderTexture.active;
			int srcW = rt ? rt.width : Screen.width, srcH = rt ? rt.height : Screen.height;
			int x0 = Mathf.Max(0, (int)source.x), y0 = Mathf.Max(0, (int)source.y);
			int x1 = Mathf.Min(srcW, (int)(source.x + source.width)), y1 = Mathf.Min(srcH, (int)(source.y + source.height));
			var blank = new Color32(0, 0, 0, 255);
			for (int y = y0; y < y1; y++)
			{
				int dy = destY + y - y0;
				if (dy < 0 || dy >= height) continue;
				for (int x = x0; x < x1; x++)
				{
					int dx = destX + x - x0;
					if (dx >= 0 && dx < width) pixels[dy * width + dx] = blank;
				}
			}
		}

		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			bool rgb = textureFormat == TextureFormat.RGB24;
			int bpp = rgb ? 3 : 4;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + width * bpp];   // filter byte 0 (none), then the pixels
				for (int y = height - 1; y >= 0; y--)   // PNG rows run from the top
				{
					for (int x = 0; x < width; x++)
					{
						Color32 p = pixels[y * width + x];
						int o = 1 + x * bpp;
						row[o] = p.r; row[o + 1] = p.g; row[o + 2] = p.b;
						if (!rgb) row[o + 3] = p.a;
					}
					z.Write(row, 0, row.Length);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new byte[13];
			WriteInt(header, 0, width);
			WriteInt(header, 4, height);
			header[8] = 8;                    // bits per channel
			header[9] = (byte)(rgb ? 2 : 6);  // colour type: RGB or RGBA
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteInt(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			WriteInt(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc(Crc(0xFFFFFFFFu, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFFu;
			var tail = new byte[4];
			WriteInt(tail, 0, (int)crc);
			s.Write(tail, 0, 4);
		}

		static uint[] crcTable;

		// CRC-32 (polynomial 0xEDB88320) as PNG chunks use it.
		static uint Crc(uint crc, byte[] b, int from, int count)
		{
			if (crcTable == null)
			{
				var t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				crcTable = t;
			}
			for (int i = from; i < from + count; i++) crc = crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}
	}
}
