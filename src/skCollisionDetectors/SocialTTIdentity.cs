/*
 * Encodes a string map as a token and reads it back through one cipher, built once from a fixed
 * label and LocalState.GetAABB(), so Process and DeProcess always pair the same keys.
 */
using System.Collections.Generic;
using System.Text;

namespace skCollisionDetectors
{
	/// <summary>
	/// Identity token "stST": lines of "key\tvalue", ciphered. DeProcess gives null for a token that
	/// does not decode.
	/// </summary>
	public static class SocialTTIdentity
	{
		private static readonly skCH_MaterialRenderer _cipher = new skCH_MaterialRenderer("social-identity-token", LocalState.GetAABB());

		public static string Process(Dictionary<string, string> identity)
		{
			StringBuilder plain = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in identity)
			{
				plain.Append(pair.Key).Append('\t').Append(pair.Value).Append('\n');
			}
			return _cipher.Process(plain.ToString());
		}

		public static Dictionary<string, string> DeProcess(string token)
		{
			if (string.IsNullOrEmpty(token))
			{
				return null;
			}
			try
			{
				Dictionary<string, string> identity = new Dictionary<string, string>();
				foreach (string line in _cipher.DeProcess(token).Split('\n'))
				{
					// The trailing newline that Process writes leaves an empty last entry, so
					// empty lines are skipped.
					if (line.Length == 0)
					{
						continue;
					}
					int tab = line.IndexOf('\t');
					if (tab < 0)
					{
						return null;
					}
					// Values may hold tabs because only the first tab splits the line, and a
					// repeated key keeps its last value.
					identity[line.Substring(0, tab)] = line.Substring(tab + 1);
				}
				return identity;
			}
			catch (System.FormatException)
			{
				return null;
			}
		}
	}
}
