// Stand-in of the Unity engine API: Renderer and MeshRenderer (keep their materials).
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] _materials = new Material[0];

		public bool enabled = true;
		public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;

		public Material sharedMaterial
		{
			get => _materials.Length > 0 ? _materials[0] : null;
			set { if (_materials.Length == 0) _materials = new Material[1]; else _materials = (Material[])_materials.Clone(); _materials[0] = value; }
		}

		public Material[] sharedMaterials
		{
			get => (Material[])_materials.Clone();
			set => _materials = value == null ? new Material[0] : (Material[])value.Clone();
		}

		// The renderer's own copy of its first material, made on first use as Unity does.
		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if (m == null || m.owner != this)
				{
					m = m == null ? new Material((Shader)null) : new Material(m) { name = m.name + " (Instance)" };
					m.owner = this;
					sharedMaterial = m;
				}
				return m;
			}
			set => sharedMaterial = value;
		}
	}

	public class MeshRenderer : Renderer
	{
	}
}
