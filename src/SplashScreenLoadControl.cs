/*
 * On the first Awake in a run, loads the low- or full-quality splash prefab from Resources
 * according to the platform quality level and places it at (768, 243, 80); the static flag stops
 * later instances repeating this.
 */
using UnityEngine;

public class SplashScreenLoadControl : MonoSingleton<SplashScreenLoadControl>
{
	private static bool inited = false;
	
	void Awake() {
		if (inited == false) {
			if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel == PlatformQualityLevel.Low) {
				GameObject go = (GameObject)(MonoBehaviour.Instantiate(Resources.Load("SplashScreen_LQ")));
				go.transform.position = new Vector3(16 * 48, 9 * 27, 80.0f);
			}
			else {
				GameObject go = (GameObject)(MonoBehaviour.Instantiate(Resources.Load("SplashScreen")));
				go.transform.position = new Vector3(16 * 48, 9 * 27, 80.0f);
			}
			
			inited = true;
		}
	}
}
