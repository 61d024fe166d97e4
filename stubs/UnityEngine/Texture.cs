// Stand-in of the Unity engine API: Texture and Texture2D (image bytes kept as given; size read from PNG/JPEG headers).
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		byte[] _png;

		public Texture2D(int width, int height) { this.width = width; this.height = height; name = ""; }

		/// <summary>
		/// Does nothing here; Unity's Apply uploads changed pixels to the GPU.
		/// </summary>
		public void Apply() { }

		public bool LoadImage(byte[] data)
		{
			if (data == null || !ReadSize(data, out int w, out int h))
				return false;
			width = w;
			height = h;
			// Only PNG bytes are kept, so a loaded JPEG keeps its size but not its image; Unity
			// decodes the pixels of both.
			_png = data.Length > 8 && data[0] == 0x89 && data[1] == (byte)'P' ? (byte[])data.Clone() : null;
			return true;
		}

		// The loaded PNG as it came, else a blank (transparent) PNG of the texture's size.
		public byte[] EncodeToPNG() => _png != null ? (byte[])_png.Clone() : BlankPng(width, height);

		static bool ReadSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
			{
				w = BigEndian(d, 16, 4);
				h = BigEndian(d, 20, 4);
				return true;
			}
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
				return false;
			for (int i = 2; i + 9 < d.Length && d[i] == 0xFF;)
			{
				int marker = d[i + 1], length = BigEndian(d, i + 2, 2);
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = BigEndian(d, i + 5, 2);
					w = BigEndian(d, i + 7, 2);
					return true;
				}
				i += 2 + length;
			}
			return false;
		}

		static int BigEndian(byte[] d, int at, int count)
		{
			int v = 0;
			for (int i = 0; i < count; i++)
				v = (v << 8) | d[at + i];
			return v;
		}

		static byte[] BlankPng(int w, int h)
		{
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + 4 * w];
				for (int y = 0; y < h; y++)
					z.Write(row, 0, row.Length);
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			var ihdr = new byte[13];
			for (int i = 0; i < 4; i++)
			{
				ihdr[i] = (byte)(w >> (24 - 8 * i));
				ihdr[4 + i] = (byte)(h >> (24 - 8 * i));
			}
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++)
				body[i] = (byte)type[i];
			data.CopyTo(body, 4);
			WriteInt(s, data.Length);
			s.Write(body);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			WriteInt(s, (int)~crc);
		}

		static void WriteInt(Stream s, int v) => s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
	}
}
