// Stand-in of the Unity engine API: Mesh and MeshFilter (arrays are copied in and out, as Unity does).
namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector3[] _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		Color[] _colors = new Color[0];
		int[] _triangles = new int[0];
		internal Object owner;

		public Mesh() { name = ""; }

		internal Mesh(Mesh source) : this()
		{
			name = source.name;
			_vertices = source.vertices;
			_normals = source.normals;
			_uv = source.uv;
			_colors = source.colors;
			_triangles = source.triangles;
			bounds = source.bounds;
		}

		static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

		public Vector3[] vertices { get => Copy(_vertices); set => _vertices = Copy(value); }
		public Vector3[] normals { get => Copy(_normals); set => _normals = Copy(value); }
		public Vector2[] uv { get => Copy(_uv); set => _uv = Copy(value); }
		public Color[] colors { get => Copy(_colors); set => _colors = Copy(value); }
		/// <summary>
		/// Triangle indices are not checked against the vertex count in this stub, unlike Unity,
		/// which rejects triangles that point past the vertices and logs an error.
		/// </summary>
		public int[] triangles { get => Copy(_triangles); set => _triangles = Copy(value); }
		public int vertexCount => _vertices.Length;
		public Bounds bounds { get; set; }

		public void Clear()
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_uv = new Vector2[0];
			_colors = new Color[0];
			_triangles = new int[0];
			bounds = default;
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				bounds = default;
				return;
			}
			var b = new Bounds(_vertices[0], Vector3.zero);
			foreach (Vector3 v in _vertices)
				b.Encapsulate(v);
			bounds = b;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		// The filter's own copy of its mesh, made on first use as Unity does.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null || sharedMesh.owner != this)
					sharedMesh = new Mesh(sharedMesh ?? new Mesh()) { owner = this };
				return sharedMesh;
			}
			set => sharedMesh = value;
		}
	}
}
