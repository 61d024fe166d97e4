// Stand-in of the Unity engine API: Material (keeps shader and property values).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		Dictionary<string, float> _floats = new Dictionary<string, float>();
		Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		internal Object owner;

		public Material(Shader shader) { this.shader = shader; name = ""; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			_colors = new Dictionary<string, Color>(source._colors);
			_floats = new Dictionary<string, float>(source._floats);
			_textures = new Dictionary<string, Texture>(source._textures);
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

		/// <summary>
		/// This gives true only for a property that was set on this material, whereas Unity asks
		/// the shader whether it declares the property.
		/// </summary>
		public bool HasProperty(string propertyName) => _colors.ContainsKey(propertyName) || _floats.ContainsKey(propertyName) || _textures.ContainsKey(propertyName);
		public void SetColor(string propertyName, Color color) => _colors[propertyName] = color;
		public Color GetColor(string propertyName) => _colors.TryGetValue(propertyName, out Color c) ? c : default;
		public void SetFloat(string propertyName, float value) => _floats[propertyName] = value;
		public float GetFloat(string propertyName) => _floats.TryGetValue(propertyName, out float f) ? f : 0f;
		public void SetTexture(string propertyName, Texture texture) => _textures[propertyName] = texture;
		public Texture GetTexture(string propertyName) => _textures.TryGetValue(propertyName, out Texture t) ? t : null;
	}
}
