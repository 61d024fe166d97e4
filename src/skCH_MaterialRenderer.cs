using System;
using System.Text;

/// <summary>
/// Reversible line cipher of the save and log files: the UTF-8 bytes are XORed with a byte stream
/// seeded from the two keys, then written as URL-safe base64 without padding, so a processed line
/// never holds a line break, '=', '&amp;' or '+'.
/// </summary>
public class skCH_MaterialRenderer
{
	private readonly uint _seed;

	public skCH_MaterialRenderer(string paramK, string paramS)
	{
		uint hash = 2166136261u;
		string keys = (paramK ?? string.Empty) + "|" + (paramS ?? string.Empty);
		for (int i = 0; i < keys.Length; i++)
		{
			hash = (hash ^ keys[i]) * 16777619u;
		}
		_seed = (hash == 0) ? 0x9E3779B9u : hash;
	}

	public string Process(string data)
	{
		if (data == null)
		{
			return null;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(data);
		xorStream(bytes);
		return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
	}

	public string DeProcess(string data)
	{
		if (data == null)
		{
			return null;
		}
		string base64 = data.Replace('-', '+').Replace('_', '/');
		base64 += new string('=', (4 - base64.Length % 4) % 4);
		byte[] bytes = Convert.FromBase64String(base64);
		xorStream(bytes);
		return Encoding.UTF8.GetString(bytes);
	}

	private void xorStream(byte[] bytes)
	{
		uint state = _seed;
		for (int i = 0; i < bytes.Length; i++)
		{
			state ^= state << 13;
			state ^= state >> 17;
			state ^= state << 5;
			bytes[i] ^= (byte)(state >> 11);
		}
	}
}
