using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hides the renderers of scroller buttons whose centre lies outside this object's collider, so
/// that list items do not show past the scroller's edges.
/// </summary>
public class SpriteClipper : MonoBehaviour
{
	private List<Renderer> _clipped = new List<Renderer>();

	public void SetClipRecursively(Transform inRoot)
	{
		if (inRoot.renderer != null && !_clipped.Contains(inRoot.renderer))
		{
			_clipped.Add(inRoot.renderer);
		}
		foreach (Transform child in inRoot)
		{
			SetClipRecursively(child);
		}
		UpdateClipping(false);
	}

	public void UpdateClipping(bool inForce)
	{
		if (collider == null)
		{
			return;
		}
		Bounds bounds = collider.bounds;
		_clipped.RemoveAll(r => r == null);
		foreach (Renderer clippedRenderer in _clipped)
		{
			Vector3 pos = clippedRenderer.transform.position;
			bool inside = bounds.Contains(new Vector3(pos.x, pos.y, bounds.center.z));
			if (inForce || clippedRenderer.enabled != inside)
			{
				clippedRenderer.enabled = inside;
			}
		}
	}

	void LateUpdate()
	{
		UpdateClipping(false);
	}
}
