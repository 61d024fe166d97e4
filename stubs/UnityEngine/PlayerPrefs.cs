// Stand-in of the Unity engine API: PlayerPrefs (strings kept in PlayerPrefs.json under persistentDataPath).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> _values;
		static string _file;

		static Dictionary<string, string> Values()
		{
			string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
			if (_values == null || file != _file)
			{
				_file = file;
				_values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
			}
			return _values;
		}

		public static bool HasKey(string key) => Values().ContainsKey(key);

		public static string GetString(string key) => Values().TryGetValue(key, out string value) ? value : "";

		public static void SetString(string key, string value)
		{
			Values()[key] = value;
			// Each set is written to disk at once in this stub, unlike Unity, which holds changes
			// until Save is called or the application quits.
			File.WriteAllText(_file, JsonSerializer.Serialize(_values));
		}

		internal static void Forget() => _values = null;
	}
}
