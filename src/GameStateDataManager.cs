using BVModels;
using UnityEngine;

/// <summary>
/// Time of day, camera and sound settings. A loaded state puts its volumes back into the
/// AudioManager; the rest is read by the day cycle and the camera as they start.
/// </summary>
public class GameStateDataManager : BaseDataManager<GameState>
{
	public GameStateDataManager()
	{
	}

	public override void setData(object data)
	{
		base.setData(data);
		AudioManager audio = MonoSingletonNoCreate<AudioManager>.instance;
		if (voItems.audioState != null && audio != null)
		{
			audio.musicVolumeSetting = voItems.audioState.musicVolume;
			audio.soundFXVolumeSetting = voItems.audioState.soundFXVolume;
		}
	}

	public override object getData(bool skipParseChildren = false)
	{
		if (SceneControl.gameFullyLoaded)
		{
			voItems.timeOfDay = MonoSingleton<DayCycleManager>.instance.currentTime;

			Camera_Underground cam = MonoSingletonNoCreate<Camera_Underground>.instance;
			if (cam != null && cam.parentTransform != null)
			{
				GameCameraState camState = new GameCameraState();
				Vector3 pos = cam.parentTransform.position;
				camState.position = new BVVector3(pos.x, pos.y, pos.z);
				camState.zoom = cam.zoomDistance;
				voItems.gameCamera = camState;
			}

			AudioManager audio = MonoSingletonNoCreate<AudioManager>.instance;
			if (audio != null)
			{
				AudioState audioState = new AudioState();
				audioState.musicVolume = audio.musicVolumeSetting;
				audioState.soundFXVolume = audio.soundFXVolumeSetting;
				voItems.audioState = audioState;
			}
		}
		return voItems;
	}
}
