using UnityEngine;

// handles the pause in level up sequence animation when the fade panel in and out occurs
public class LevelUp_slateFade : MonoBehaviour 
{
	//Panel GameObject
	public GameObject slateFadeObject;
	
	//Resets animation when tutorial panel slideout completes and level up begins 
	void OnEnable()
	{
		slateFadeObject.SetActive(false);
		slateFadeObject.animation.Stop("level_up@slate_fade");
		// Rewinding keeps the fade from resuming mid-clip when the panel is enabled again.
		slateFadeObject.animation.Rewind("level_up@slate_fade");
	}
	
	//Animation Event call for specifically timed panel fade for each level up
	void SlateFade()
	{
		// Stopping and re-enabling restarts the fade from the beginning even if one is still
		// playing.
		slateFadeObject.SetActive(false);
		slateFadeObject.animation.Stop("level_up@slate_fade");
		slateFadeObject.SetActive(true);
		slateFadeObject.animation.Play("level_up@slate_fade");
	}
}
