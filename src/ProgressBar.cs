using UnityEngine;

/// <summary>
/// A bar whose fill is scaled along x to percentage (0..1) of its full width.
/// </summary>
public class ProgressBar : MonoBehaviour
{
	public float percentage;
	public Transform fill;

	private float _fullScaleX = -1f;

	public void InitProgressBarOnSelect()
	{
		if (fill == null)
		{
			return;
		}
		if (_fullScaleX < 0f)
		{
			_fullScaleX = fill.localScale.x;
		}
		Vector3 scale = fill.localScale;
		fill.localScale = new Vector3(_fullScaleX * Mathf.Clamp01(percentage), scale.y, scale.z);
	}
}
