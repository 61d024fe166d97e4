using UnityEngine;

/// <summary>
/// A progress bar over a world object on the HUD. Show runs the bar from its percentage to
/// toPercent, holds it for holdTime and hides it.
/// </summary>
public class ProgressBarFollow : MonoBehaviour
{
	public Transform followTransform;
	public ProgressBar progressBar;
	public float toPercent;
	public Vector2 offset;
	public float fillSpeed = 0.5f;
	public float holdTime = 1.5f;

	private float _holdTimer;

	public void Show()
	{
		gameObject.SetActiveRecursively(true);
		_holdTimer = holdTime;
		progressBar.InitProgressBarOnSelect();
		UpdatePosition();
	}

	void Update()
	{
		UpdatePosition();
		if (progressBar.percentage != toPercent)
		{
			progressBar.percentage = Mathf.MoveTowards(progressBar.percentage, toPercent, fillSpeed * Time.deltaTime);
			progressBar.InitProgressBarOnSelect();
			return;
		}
		_holdTimer -= Time.deltaTime;
		if (_holdTimer <= 0f)
		{
			gameObject.SetActiveRecursively(false);
		}
	}

	private void UpdatePosition()
	{
		if (followTransform != null && MonoSingletonNoCreate<PlatformManager>.instance != null)
		{
			transform.position = MonoSingletonNoCreate<PlatformManager>.instance.WorldToHUDPoint(followTransform.position, offset);
		}
	}
}
