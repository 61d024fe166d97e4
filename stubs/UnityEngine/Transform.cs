// Stand-in of the Unity engine API: Transform (hierarchy, local and world position, rotation and scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentRaw;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get => _localPosition;
			set => _localPosition = value;
		}

		public Quaternion localRotation
		{
			get => _localRotation;
			set => _localRotation = value;
		}

		public Vector3 localScale
		{
			get => _localScale;
			set => _localScale = value;
		}

		public Vector3 position
		{
			get => parentRaw == null ? _localPosition : parentRaw.TransformPoint(_localPosition);
			set => _localPosition = parentRaw == null ? value : parentRaw.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentRaw == null ? _localRotation : parentRaw.rotation * _localRotation;
			set => _localRotation = parentRaw == null ? value : Quaternion.Inverse(parentRaw.rotation) * value;
		}

		public Vector3 lossyScale => parentRaw == null ? _localScale : Vector3.Scale(parentRaw.lossyScale, _localScale);

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		public Vector3 localEulerAngles
		{
			get => _localRotation.eulerAngles;
			set => _localRotation = Quaternion.Euler(value);
		}

		public Vector3 forward => rotation * new Vector3(0f, 0f, 1f);
		public Vector3 up => rotation * new Vector3(0f, 1f, 0f);
		public Vector3 right => rotation * new Vector3(1f, 0f, 0f);

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
			return parentRaw == null ? p : parentRaw.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = parentRaw == null ? position : parentRaw.InverseTransformPoint(position);
			p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(Div(p.x, _localScale.x), Div(p.y, _localScale.y), Div(p.z, _localScale.z));
		}

		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

		public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

		public void Rotate(Vector3 eulerAngles) => _localRotation = _localRotation * Quaternion.Euler(eulerAngles);

		public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

		// Setting the parent keeps the world position, rotation and scale, as Unity does.
		public Transform parent
		{
			get => parentRaw;
			set => SetParent(value, true);
		}

		public void SetParent(Transform parent) => SetParent(parent, true);

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == parentRaw)
				return;
			for (Transform p = parent; p != null; p = p.parentRaw)
				if (p == this)
				{
					Debug.LogError("Cannot make '" + name + "' a child of itself or of its own child.");
					return;
				}
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			parentRaw?.children.RemoveAll(c => ReferenceEquals(c, this));
			parentRaw = parent;
			parent?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
				_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			EngineHost.Changed(go);
		}

		public Transform root => parentRaw == null ? this : parentRaw.root;

		public int childCount => children.Count;

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException; Unity throws its
		/// own exception for a child out of bounds.
		/// </summary>
		public Transform GetChild(int index) => children[index];

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.parentRaw)
				if (t == parent)
					return true;
			return false;
		}

		// Direct children by name; a name with '/' is a path.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}
}
