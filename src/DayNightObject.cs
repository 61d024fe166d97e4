using UnityEngine;

/// <summary>
/// Tints its renderer between dayColor (percent 0) and nightColor (percent 1).
/// </summary>
public class DayNightObject : MonoBehaviour
{
	public Color dayColor = Color.white;
	public Color nightColor = Color.gray;
	public string colorProperty = "_Color";

	public void UpdatePercent(float inDayPercent)
	{
		if (renderer != null)
		{
			renderer.material.SetColor(colorProperty, Color.Lerp(dayColor, nightColor, Mathf.Clamp01(inDayPercent)));
		}
	}
}
