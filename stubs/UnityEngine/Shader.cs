// Stand-in of the Unity engine API: Shader (any name is found; global properties are kept).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Color> _globalColors = new Dictionary<string, Color>();
		static readonly Dictionary<string, float> _globalFloats = new Dictionary<string, float>();

		Shader() { }

		/// <summary>
		/// Any name gives a new shader; Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };

		public static void SetGlobalColor(string propertyName, Color color) => _globalColors[propertyName] = color;
		public static Color GetGlobalColor(string propertyName) => _globalColors.TryGetValue(propertyName, out Color c) ? c : default;
		public static void SetGlobalFloat(string propertyName, float value) => _globalFloats[propertyName] = value;
		public static float GetGlobalFloat(string propertyName) => _globalFloats.TryGetValue(propertyName, out float f) ? f : 0f;
	}
}
