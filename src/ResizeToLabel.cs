using UnityEngine;

/// <summary>
/// Fits a dialog's background and collider to the height of its text label.
/// </summary>
public class ResizeToLabel : MonoBehaviour
{
	public exSpriteFont label;
	public exSpriteBorder background;
	public float padding = 20f;
	public float minHeight;

	public void UpdateSize()
	{
		if (label == null || background == null)
		{
			return;
		}
		MeshFilter meshFilter = label.GetComponent<MeshFilter>();
		label.ForceUpdateMesh(meshFilter != null ? meshFilter.mesh : null);
		background.height = Mathf.Max(minHeight, label.boundingRect.height + padding * 2f);
		BoxCollider box = background.collider as BoxCollider;
		if (box != null)
		{
			box.size = new Vector3(box.size.x, background.height, box.size.z);
		}
	}
}
