// Stand-in of the Unity engine API: Collider, BoxCollider, SphereCollider, WheelCollider, PhysicMaterial (ray tests in world space).
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial sharedMaterial;

		/// <summary>
		/// A zero-size box at the object's position for any type that doesn't override it, where
		/// Unity gives the world box of the real shape.
		/// </summary>
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			if (!Intersect(ray, out float t, out Vector3 normal) || t > maxDistance)
				return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(t), normal = normal, distance = t, collider = this };
			return true;
		}

		// Distance along the (unit) ray to the first surface hit from outside; false from inside, as Unity does.
		internal virtual bool Intersect(Ray ray, out float t, out Vector3 normal)
		{
			// Collider types without an override here are never hit, where Unity's
			// Collider.Raycast tests each collider's own shape.
			t = 0f;
			normal = Vector3.zero;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public Vector3 extents { get => size * 0.5f; set => size = value * 2f; }

		public override Bounds bounds
		{
			get
			{
				Vector3 e = extents;
				var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		internal override bool Intersect(Ray ray, out float t, out Vector3 normal)
		{
			// In the box's own space the ray is still o + t*d with the same t, since the map is affine.
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 lo = center - extents, hi = center + extents;
			float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
			int axis = -1;
			t = 0f;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
						return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2)
					(t1, t2) = (t2, t1);
				if (t1 > tNear)
				{
					tNear = t1;
					axis = i;
				}
				tFar = Mathf.Min(tFar, t2);
				if (tNear > tFar)
					return false;
			}
			if (axis < 0 || tNear < 0f)
				return false;
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0f ? -1f : 1f;
			normal = (transform.rotation * n).normalized;
			t = tNear;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		Vector3 WorldCenter => transform.TransformPoint(center);

		float WorldRadius
		{
			get
			{
				Vector3 c = WorldCenter;
				float sx = (transform.TransformPoint(center + Vector3.right) - c).magnitude;
				float sy = (transform.TransformPoint(center + Vector3.up) - c).magnitude;
				float sz = (transform.TransformPoint(center + Vector3.forward) - c).magnitude;
				return radius * Mathf.Max(sx, Mathf.Max(sy, sz));
			}
		}

		public override Bounds bounds { get { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f); } }

		internal override bool Intersect(Ray ray, out float t, out Vector3 normal)
		{
			Vector3 c = WorldCenter, oc = ray.origin - c;
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
			t = -b - Mathf.Sqrt(Mathf.Max(disc, 0f));
			normal = Vector3.zero;
			if (disc < 0f || q < 0f || t < 0f)
				return false;
			normal = (ray.GetPoint(t) - c).normalized;
			return true;
		}
	}

	public class WheelCollider : Collider
	{
		/// <summary>
		/// Always false in this stub, which never simulates the wheel; Unity reports whether the
		/// wheel touches the ground.
		/// </summary>
		public bool isGrounded => false;
	}
}
