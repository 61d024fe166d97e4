// Stand-in of the Unity engine API: Rigidbody, Collision, ContactPoint (values kept; no simulation runs).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;

		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
		public Vector3 position { get => transform.position; set => transform.position = value; }

		public void MoveRotation(Quaternion rot) => rotation = rot;
		public void MovePosition(Vector3 pos) => position = pos;

		// A force acting for one frame changes the velocity of a body that the physics would move.
		public void AddForce(Vector3 force)
		{
			if (!isKinematic)
				velocity += force / mass * Time.deltaTime;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	public class Collision
	{
		public Collider collider { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
		public Vector3 relativeVelocity { get; set; }
		public Transform transform => collider != null ? collider.transform : null;
		public GameObject gameObject => collider != null ? collider.gameObject : null;
		public Rigidbody rigidbody => collider != null ? collider.GetComponent<Rigidbody>() : null;
	}
}
