/*
 * Shows a HUD marker that tracks a world transform and hides itself after hideTime seconds. Show
 * activates the hierarchy, restarts its animations and resets the timer.
 */
using UnityEngine;

public class LevelUpFollow : MonoBehaviour
{
    public float hideTime = 10f;

    public Transform followTransform;

    public Vector3 offset;

    public float hideTimer;

    public exSpriteFont labelLevelNum;

    public void Show()
    {
        gameObject.SetActiveRecursively(true);
        TransExtensions.ResetAndPlayAllAnimations(transform);
        hideTimer = hideTime;
    }

    public void Hide()
    {
        gameObject.SetActiveRecursively(false);
    }

    private void Update()
    {
        // While the target or either camera is missing, the timer also stops, so the marker stays
        // shown.
        if (followTransform == null || MonoSingletonNoCreate<HUDCamera>.instance.camera == null || MonoSingletonNoCreate<Camera_Underground>.instance.cam == null)
        {
            return;
        }
        transform.position = MonoSingletonNoCreate<PlatformManager>.instance.WorldToHUDPoint(followTransform.position, offset);
        hideTimer -= Time.deltaTime;
        if (hideTimer <= 0f)
        {
            Hide();
        }
    }
}
