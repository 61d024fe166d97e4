/*
 * Deactivates its object on enable when the platform quality is at or below the set level.
 */
using UnityEngine;

public class HideUnderQualityLevel : MonoBehaviour
{
    public PlatformQualityLevel qualityLevel;

    private void OnEnable()
    {
        if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= qualityLevel)
        {
            gameObject.SetActive(false);
        }
    }
}
