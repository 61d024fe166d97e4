// Stand-in of the Unity engine API: GeometryUtility (frustum planes, inward normals: left, right, bottom, top, near, far).
namespace UnityEngine
{
	public static class GeometryUtility
	{
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Vector3 P(float vx, float vy, float z) => camera.ViewportToWorldPoint(new Vector3(vx, vy, z));
			float n = camera.nearClipPlane, f = camera.farClipPlane;
			Vector3 n00 = P(0, 0, n), n10 = P(1, 0, n), n01 = P(0, 1, n), n11 = P(1, 1, n);
			Vector3 f00 = P(0, 0, f), f10 = P(1, 0, f), f01 = P(0, 1, f), f11 = P(1, 1, f);
			Vector3 inside = (n00 + n10 + n01 + n11 + f00 + f10 + f01 + f11) / 8f;
			Plane Inward(Vector3 a, Vector3 b, Vector3 c)
			{
				Plane p = new Plane(a, b, c);
				return p.GetDistanceToPoint(inside) < 0f ? new Plane(-p.normal, -p.distance) : p;
			}
			return new[]
			{
				Inward(n00, n01, f00), Inward(n10, n11, f10), Inward(n00, n10, f00),
				Inward(n01, n11, f01), Inward(n00, n10, n01), Inward(f00, f10, f01),
			};
		}

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane p in planes)
			{
				Vector3 n = p.normal, e = bounds.extents;
				float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
				if (p.GetDistanceToPoint(bounds.center) + r < 0f) return false;
			}
			return true;
		}
	}
}
