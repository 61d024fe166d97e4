/*
 * Drives music and ambient sound volumes for the Main scene and offers a static PlaySound entry
 * point for one-shot effects. Volume settings are written into AudioController categories: names
 * starting with "Music" take the music setting and all other names take the effects setting.
 * DayCycleManager calls the day, night and transition methods, which swap the world track and
 * switch the "Wind" and "Night" fade items on or off. SetShopMusic takes over from world music and
 * remembers where the world track stopped. Each frame Update ducks, fades and positions the fade
 * items around the camera and lowers the "Music_world" category as those items get closer.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoSingletonNoCreate<AudioManager>
{
	public float musicVolumeSetting = 0.75f;
	public float soundFXVolumeSetting = 1.0f;

	public string currentMusicName = string.Empty;

    /// <summary>
    /// Rate per second at which musicDuck falls toward musicDuckMin once the hold time has run out.
    /// </summary>
    public float musicDuckSpeed = 1.0f;
    public float musicDuckMin;
    /// <summary>
    /// Current duck amount; music and fade volumes are scaled by (1 - musicDuck), so 1 silences
    /// them and 0 leaves them untouched.
    /// </summary>
    private float musicDuck = 0f;
    /// <summary>
    /// Seconds left during which musicDuck is held at its full value before it starts to fall.
    /// </summary>
    private float musicDuckTimer = 0f;

	/// <summary>
	/// A sound tied to a transform, whose volume Update derives from its distance to the camera:
	/// full inside distance, a linear drop across falloffDistance, and fading to silence and
	/// pausing beyond that. songObjectInst stays null until the camera first comes in range, and
	/// fadeMultiplier ramps a newly enabled item up from 0.
	/// </summary>
	[System.Serializable]
	public class FadeMusicItem
	{
		public string song;
		public Transform objTransform;
		public bool affectsMusicVolume;
		public bool verticalOnly;
		public float distance;
		public float falloffDistance;
		public AudioObject songObjectInst;
		public bool disabled;
		/// <summary>
		/// InitFromSingleton drops items whose level is above the platform's quality level.
		/// </summary>
		public PlatformQualityLevel qualityLevel;
		public float fadeMultiplier = 1.0f;
	}
	public List<FadeMusicItem> fadeMusicItems = new List<FadeMusicItem>();

    public Transform groupSounds;

	private Transform camTransform;

	/// <summary>
	/// Factor applied to the music setting for the "Music_world" category; lastWorldMusicVolume
	/// caches the last factor so the category is written only when the factor changes.
	/// </summary>
	private float worldMusicVolume;
	private float lastWorldMusicVolume;

    /// <summary>
    /// Name and playback time of the world track that SetShopMusic interrupted; SetDayMusic and
    /// SetNightMusic use them to resume at the same spot.
    /// </summary>
    private float lastMusicTime;
    private string lastMusicName;

	/// <summary>
	/// SetShopMusic clears this flag, and while it is false the day, night and transition methods
	/// return at once until SetWorldMusic sets it again.
	/// </summary>
	public bool worldMusic = true;

	public void Awake()
	{
		// Asks to be started once the Main scene's initialization has finished.
		StartWhenSceneInitFinished(TTScene.Main);
	}

	public override void DelayedStart()
	{
		// Settings are pushed to the audio categories only when saved audio state exists.
		if (GameStateDataControl.instance.dataManager.voItems.audioState != null)
		{
			SetMusicVolumeSetting(musicVolumeSetting);
			SetSoundFXVolumeSetting(soundFXVolumeSetting);
		}
	}

	public override void InitFromSingleton()
	{
        // Items above the device quality are gathered first and removed afterwards, because
        // removing from a List inside its own foreach throws InvalidOperationException.
        List<FadeMusicItem> removeItemList = new List<FadeMusicItem>();
        foreach (FadeMusicItem item in fadeMusicItems)
        {
            if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel < item.qualityLevel)
            {
                removeItemList.Add(item);
            }
        }
        foreach (FadeMusicItem item in removeItemList)
        {
            fadeMusicItems.Remove(item);
        }

		// Debug switches zero the stored settings, which takes effect the next time they are
		// pushed to the categories.
		if (MonoSingletonNoCreate<DebugManager>.instance.noMusic == true)
		{
			musicVolumeSetting = 0f;
		}

		if (MonoSingletonNoCreate<DebugManager>.instance.noSound == true)
		{
			soundFXVolumeSetting = 0f;
		}
	}
	
	public void DeInit()
	{
		// Stops the music and each started fade item with a one-second fade, then forgets all fade
		// items and any saved resume point.
		AudioController.StopMusic(1f);
		foreach (FadeMusicItem item in fadeMusicItems)
		{
			if (item.songObjectInst != null)
			{
				item.songObjectInst.Stop(1f);
			}
		}
		fadeMusicItems.Clear();
		currentMusicName = string.Empty;
        lastMusicName = currentMusicName;
        lastMusicTime = 0f;
	}

	/// <summary>
	/// Writes the value into every category whose name starts with "Music"; Update later rescales
	/// "Music_world" by worldMusicVolume.
	/// </summary>
	public void SetMusicVolumeSetting(float inVolume)
	{
		musicVolumeSetting = inVolume;
		foreach(AudioCategory category in AudioController.Instance.AudioCategories)
		{
			if(category.Name.StartsWith("Music"))
			{
				category.Volume = musicVolumeSetting;
			}
		}
		// Forces Update to push the world music category volume again on its next frame.
		lastWorldMusicVolume = -1f;
	}

	/// <summary>
	/// Every category not starting with "Music" takes the effects value; Update also multiplies
	/// fade item volumes by it.
	/// </summary>
	public void SetSoundFXVolumeSetting(float inVolume)
	{
		soundFXVolumeSetting = inVolume;
		foreach(AudioCategory category in AudioController.Instance.AudioCategories)
		{
			if(category.Name.StartsWith("Music") == false)
			{
				category.Volume = soundFXVolumeSetting;
			}
		}
	}

    /// <summary>
    /// Starts a duck: musicDuck jumps to 1 and stays there for inTime seconds, then Update lowers
    /// it by musicDuckSpeed per second down to musicDuckMin. With speed 1 and minimum 0, music is
    /// silent for inTime seconds and back to full one second later.
    /// </summary>
    public void SetMusicDuckTime(float inTime)
    {
        musicDuckTimer = inTime;
        musicDuck = 1f;
    }

	/// <summary>
	/// The sound is not started here; Update starts it once the camera is within inDistance +
	/// inFadeoffDistance. Keep the returned item so it can be passed to RemoveFadeItem.
	/// </summary>
	public FadeMusicItem AddFadeItem(string inSong, Transform inTransform, float inDistance, float inFadeoffDistance, bool inAffectsMusicVolume)
	{
		FadeMusicItem item = new FadeMusicItem();
		item.song = inSong;
		item.objTransform = inTransform;
		item.distance = inDistance;
		item.falloffDistance = inFadeoffDistance;
		item.affectsMusicVolume = inAffectsMusicVolume;
		fadeMusicItems.Add(item);
		return item;
	}

	public void RemoveFadeItem(FadeMusicItem inItem)
	{
		if (inItem.songObjectInst != null)
		{
			inItem.songObjectInst.Stop();
		}
		fadeMusicItems.Remove(inItem);
	}

	/// <summary>
	/// Calling this again while the shop track plays does nothing. If a track is playing, its name
	/// and position are saved, so a later switch back to that same day or night track resumes from
	/// there.
	/// </summary>
	public void SetShopMusic()
	{
        worldMusic = false;
        if (currentMusicName == "bv_mus_shopInt")
        {
            return;
        }
		if (currentMusicName != string.Empty)
		{
            AudioObject currentMusic = AudioController.GetCurrentMusic();
            if (currentMusic != null)
            {
                lastMusicName = currentMusicName;
                lastMusicTime = currentMusic.audioTime;
                AudioController.StopMusic();
            }
		}

        currentMusicName = "bv_mus_shopInt";
        AudioController.PlayMusic(currentMusicName);
	}

	/// <summary>
	/// Full light gives day music, full dark gives night music, an hour past hoursInADay gives the
	/// lead-in to day, and anything else gives the lead-in to night.
	/// </summary>
	public void SetWorldMusic()
	{
        worldMusic = true;
        if (MonoSingleton<DayCycleManager>.instance.isFullLight)
		{
			SetDayMusic();

		}
		else if (MonoSingleton<DayCycleManager>.instance.isFullDark)
		{
			SetNightMusic();
		}
		else if (MonoSingleton<DayCycleManager>.instance.currentHour > MonoSingleton<DayCycleManager>.instance.hoursInADay)
		{
			SetTransitionToDayMusic();
		}
		else
		{
			SetTransitionToNightMusic();
		}
	}

	/// <summary>
	/// Replaces the current track with the day track, enables "Wind" from a zero multiplier so it
	/// ramps in over two seconds, and disables "Night".
	/// </summary>
	public void SetDayMusic()
	{
		if (worldMusic == false)
		{
			return;
		}

		if (currentMusicName != string.Empty)
		{
			AudioController.StopMusic();
		}

		foreach (FadeMusicItem fadeItem in fadeMusicItems)
		{
			if (fadeItem.song == "Wind")
			{
				fadeItem.disabled = false;
                fadeItem.fadeMultiplier = 0f;
			}
			else if (fadeItem.song == "Night")
			{
				fadeItem.disabled = true;
			}
		}

        currentMusicName = "bv_mus_day";
        AudioObject musicObj = AudioController.PlayMusic(currentMusicName);
        // Resumes at the saved position only when the saved track is this one, then clears the
        // saved point so it is used once.
        if (lastMusicName == currentMusicName && lastMusicTime != 0f)
        {
            if (musicObj != null)
            {
                musicObj.audioTime = lastMusicTime;
            }
            lastMusicName = string.Empty;
            lastMusicTime = 0f;
        }
	}

	/// <summary>
	/// Mirrors SetDayMusic for the night track: "Night" ramps in and "Wind" is disabled.
	/// </summary>
	public void SetNightMusic()
	{
		if (worldMusic == false)
		{
			return;
		}

		if (currentMusicName != string.Empty)
		{
			AudioController.StopMusic();
		}

		foreach (FadeMusicItem fadeItem in fadeMusicItems)
		{
			if (fadeItem.song == "Wind")
			{
				fadeItem.disabled = true;
			}
			else if (fadeItem.song == "Night")
			{
				fadeItem.disabled = false;
                fadeItem.fadeMultiplier = 0f;
			}
		}

        currentMusicName = "bv_mus_night";
        AudioObject musicObj = AudioController.PlayMusic(currentMusicName, 1f, 3f, 0f);
        if (lastMusicName == currentMusicName && lastMusicTime != 0f)
        {
            if (musicObj != null)
            {
                musicObj.audioTime = lastMusicTime;
            }
            lastMusicName = string.Empty;
            lastMusicTime = 0f;
        }
	}

	/// <summary>
	/// Between full light and full dark no track plays: the current one fades out over two seconds
	/// and any saved resume point is dropped, while the ambient items are switched as for day.
	/// </summary>
	public void SetTransitionToDayMusic()
	{
		if (worldMusic == false)
		{
			return;
		}

		foreach (FadeMusicItem fadeItem in fadeMusicItems)
		{
			if (fadeItem.song == "Wind")
			{
				fadeItem.disabled = false;
                fadeItem.fadeMultiplier = 0f;
			}
			else if (fadeItem.song == "Night")
			{
				fadeItem.disabled = true;
			}
		}

		if (currentMusicName != string.Empty)
		{
			AudioController.StopMusic(2f);
            currentMusicName = string.Empty;
            lastMusicName = string.Empty;
            lastMusicTime = 0f;
		}
    }

	/// <summary>
	/// Same as SetTransitionToDayMusic, except the ambient items are switched as for night.
	/// </summary>
	public void SetTransitionToNightMusic()
	{
		if (worldMusic == false)
		{
			return;
		}

		foreach (FadeMusicItem fadeItem in fadeMusicItems)
		{
			if (fadeItem.song == "Wind")
			{
				fadeItem.disabled = true;
			}
			else if (fadeItem.song == "Night")
			{
				fadeItem.disabled = false;
                fadeItem.fadeMultiplier = 0f;
			}
		}

		if (currentMusicName != string.Empty)
		{
			AudioController.StopMusic(2f);
            currentMusicName = string.Empty;
            lastMusicName = string.Empty;
            lastMusicTime = 0f;
		}
	}

	void Update()
	{
		// Nothing runs until this singleton is inited and the Main scene is ready, since the
		// camera and categories are read below.
		if ((MonoSingletonNoCreate<AudioManager>.singletonInited == false) || (SceneControl.HasSceneInitFinished(TTScene.Main) == false))
		{
			return;
		}

        // The hold phase counts down first; the duck starts to fall only once the timer reaches
        // zero.
        if (musicDuckTimer > 0f)
        {
            musicDuckTimer -= Time.deltaTime;
            if (musicDuckTimer < 0f)
            {
                musicDuckTimer = 0f;
            }
        }
        else if (musicDuck > musicDuckMin)
        {
            musicDuck -= Time.deltaTime * musicDuckSpeed;
            if (musicDuck < musicDuckMin)
            {
                musicDuck = musicDuckMin;
            }
        }

		if (worldMusic == true)
		{
            camTransform = MonoSingletonNoCreate<Camera_Underground>.instance.cam.transform;

            float maxFadeMusicVolume = 0f;
			foreach (FadeMusicItem item in fadeMusicItems)
			{
				if (item.disabled == false)
				{
					float distance = 0f;
					if (item.verticalOnly == false)
					{
						// Converting to Vector2 drops z, so the distance is measured in the x-y
						// plane; verticalOnly items use only the height difference.
						distance = Vector2.Distance(camTransform.position, item.objTransform.position);
					}
					else
					{
						distance = Mathf.Abs(camTransform.position.y - item.objTransform.position.y);
					}
					// Within distance + falloffDistance the sound is started or resumed; beyond
					// that range its volume drops by one per second and it is paused at zero.
					if (distance <= item.distance + item.falloffDistance)
					{
						if (item.songObjectInst == null)
						{
							item.songObjectInst = PlaySound(item.song);
						}
                        else if (item.songObjectInst.IsPaused() || !item.songObjectInst.IsPlaying())
						{
							item.songObjectInst.Play();
						}
						
						// Example: distance 5, falloffDistance 10 and the camera 8 away give
						// falloffAmount 3 and a factor of 1 - 3/10 = 0.7, times the sub-item
						// volume and (1 - musicDuck).
						float falloffAmount = distance - item.distance;
						if (falloffAmount > 0f)
						{
							if(item.songObjectInst != null)
							{
								item.songObjectInst.volume = Mathf.Clamp((1-(falloffAmount/item.falloffDistance)) * item.songObjectInst.subItem.Volume * (1f - musicDuck), 0f, 1f);
								if (item.affectsMusicVolume == true)
								{
									// Music-affecting items add their factors, capped at 1; two
									// items at 0.7 and 0.5 give 1, which silences world music.
									maxFadeMusicVolume = Mathf.Clamp(maxFadeMusicVolume + (1 - (falloffAmount / item.falloffDistance)), 0f, 1f);
								}
							}
						}
						else
						{
							if (item.songObjectInst != null)
							{
								item.songObjectInst.volume = Mathf.Clamp(1f * item.songObjectInst.subItem.Volume * (1f - musicDuck), 0f, 1f);
								if (item.affectsMusicVolume == true)
								{
									maxFadeMusicVolume = 1f;
								}
							}
						}

                        // A multiplier below 1 grows by half the frame time, so it reaches 1 two
                        // seconds after being reset to 0.
                        if (item.fadeMultiplier < 1.0f && item.songObjectInst != null)
                        {
                            item.songObjectInst.volume *= item.fadeMultiplier;
                            item.fadeMultiplier = Mathf.Clamp(item.fadeMultiplier + (Time.deltaTime / 2.0f), 0f, 1f);
                        }

                        if (item.songObjectInst != null)
                        {
                            // Applied last so the effects setting scales the final volume.
                            item.songObjectInst.volume *= soundFXVolumeSetting;
                        }
					}
					else
					{
						if (item.songObjectInst != null)
						{
							item.songObjectInst.volume = Mathf.Clamp(item.songObjectInst.volume - Time.deltaTime, 0f, 1f);
							if (item.songObjectInst.volume <= 0f)
							{
								item.songObjectInst.Pause();
							}
						}
					}
				}
				else
				{
					// Disabled items are paused and zeroed, so they are silent when re-enabled
					// until Update raises them again.
					if (item.songObjectInst != null)
					{
                        if (item.songObjectInst.IsPaused() == false)
						{
							item.songObjectInst.Pause();
						}
						item.songObjectInst.volume = 0f;
					}
				}
			}

			// World music falls as music-affecting items get close: maxFadeMusicVolume 0.7 with no
			// duck gives 0.3.
			worldMusicVolume = (1f - maxFadeMusicVolume) * (1f - musicDuck);
			worldMusicVolume = Mathf.Clamp(worldMusicVolume, 0f, 1f);
			if (lastWorldMusicVolume != worldMusicVolume)
			{
				AudioController.SetCategoryVolume("Music_world", worldMusicVolume * musicVolumeSetting);
			}
            lastWorldMusicVolume = worldMusicVolume;
		}
		else
		{
			// In shop mode all fade items are paused, world music keeps only the duck factor, and
			// the shop category is rewritten every frame.
			foreach (FadeMusicItem item in fadeMusicItems)
			{
				if (item.songObjectInst != null)
				{
					item.songObjectInst.Pause();
				}
			}

			worldMusicVolume = 1f * (1f - musicDuck);
			worldMusicVolume = Mathf.Clamp(worldMusicVolume, 0f, 1f);
			if (lastWorldMusicVolume != worldMusicVolume)
			{
				AudioController.SetCategoryVolume("Music_world", worldMusicVolume * musicVolumeSetting);
			}

            AudioController.SetCategoryVolume("Music_Shop_Interior", musicVolumeSetting * (1f - musicDuck));
            lastWorldMusicVolume = worldMusicVolume;
		}
	}

	/// <summary>
	/// The convenience overloads all end in the four-argument PlaySound, and each returns null when
	/// the manager is missing or not inited.
	/// </summary>
	public static AudioObject PlaySound(string inSoundName)
	{
        if (NullOrNotInitted())
        {
            return null;
        }
		return PlaySound(inSoundName, instance.groupSounds);
	}

	public static AudioObject PlaySound(string inSoundName, float inDelay)
	{
		if (NullOrNotInitted())
		{
			return null;
		}
		return PlaySound(inSoundName, instance.groupSounds, Vector3.zero, inDelay);
	}

    public static AudioObject PlaySound(string inSoundName, Transform inParentObject)
    {
        if (NullOrNotInitted())
        {
            return null;
        }
        return PlaySound(inSoundName, inParentObject, Vector3.zero, 0f);
    }

	public static AudioObject PlaySound(string inSoundName, Vector3 inPosition)
	{
		if (NullOrNotInitted())
		{
			return null;
		}
		return PlaySound(inSoundName, null, inPosition, 0f);
	}

	public static AudioObject PlaySound(string inSoundName, Vector3 inPosition, float inDelay)
	{
		if (NullOrNotInitted())
		{
			return null;
		}
		return PlaySound(inSoundName, null, inPosition, inDelay);
	}

	/// <summary>
	/// A null parent means the shared groupSounds transform. A sound at the origin under
	/// groupSounds plays unpositioned; any other sound is placed in the world, at the parent's
	/// position when a parent is given.
	/// </summary>
	public static AudioObject PlaySound(string inSoundName, Transform inParentObject, Vector3 inPosition, float inDelay)
	{
        if (NullOrNotInitted())
        {
            return null;
        }
        if (AudioController.Instance == null)
        {
            return null;
        }
        if (inParentObject == null)
        {
            inParentObject = instance.groupSounds;
        }

		if (inPosition != Vector3.zero || inParentObject != instance.groupSounds)
		{
            // Positioned sounds need the camera; without it nothing plays and null is returned.
            Camera cam = MonoSingletonNoCreate<Camera_Underground>.instance.cam;
			if (cam != null)
			{
				Vector2 viewportPos;
				if (inParentObject == instance.groupSounds)
				{
					viewportPos = cam.WorldToViewportPoint(inPosition);
				}
				else
				{
					viewportPos = cam.WorldToViewportPoint(inParentObject.position);
				}

				// Viewport coordinates run from 0 to 1 across the screen, edges excluded here; a
				// position-only sound off screen is skipped and returns null, while a parented one
				// still plays.
				if ((viewportPos.x <= 0f) || (viewportPos.x >= 1f) || (viewportPos.y <= 0f) || (viewportPos.y >= 1f))
				{
					if (inParentObject == instance.groupSounds)
					{
						return null;
					}
				}
				if (inParentObject != instance.groupSounds)
				{
					inPosition = inParentObject.position;
				}
				return AudioController.Play(inSoundName, inPosition, inParentObject, 1f, inDelay, 0f);
			}
			else
			{
				return null;
			}
		}
		return AudioController.Play(inSoundName, inParentObject, 1f, inDelay, 0f);
	}
}
