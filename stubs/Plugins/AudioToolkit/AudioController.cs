// Stand-in of the Audio Toolkit plug-in: AudioController, which plays the audio items by ID; no sound is made.
using UnityEngine;

public class AudioController : SingletonMonoBehaviour<AudioController>
{
	public AudioCategory[] AudioCategories = new AudioCategory[0];
	static AudioObject _music;

	public static AudioObject PlayMusic(string audioID)
	{
		return PlayMusic(audioID, 1f, 0f, 0f);
	}

	public static AudioObject PlayMusic(string audioID, float volume, float delay, float startTime)
	{
		StopMusic();
		_music = Play(audioID, null, volume, delay, startTime);
		return _music;
	}

	public static void StopMusic()
	{
		StopMusic(0f);
	}

	public static void StopMusic(float fadeOut)
	{
		if (_music != null)
			_music.Stop(fadeOut);
		_music = null;
	}

	public static AudioObject GetCurrentMusic()
	{
		return _music != null && _music.IsPlaying() ? _music : null;
	}

	public static void SetCategoryVolume(string name, float volume)
	{
		AudioCategory category = FindCategory(name);
		if (category != null)
			category.Volume = volume;
	}

	public static AudioObject Play(string audioID, Vector3 worldPosition, Transform parentObj, float volume, float delay, float startTime)
	{
		// worldPosition is dropped in this stub, while the toolkit plays the sound at that point.
		return Play(audioID, parentObj, volume, delay, startTime);
	}

	// Returns null when there is no controller in the scene, as the toolkit does.
	public static AudioObject Play(string audioID, Transform parentObj, float volume, float delay, float startTime)
	{
		if (Instance == null)
			return null;
		// This stub takes the first sub-item of the last item with this ID; the toolkit picks a
		// sub-item by the item's pick mode.
		AudioSubItem subItem = null;
		foreach (AudioCategory category in Instance.AudioCategories)
			foreach (AudioItem item in category.AudioItems)
				if (item.Name == audioID && item.subItems.Length > 0)
					subItem = item.subItems[0];
		AudioObject audioObject = new AudioObject(audioID, subItem ?? new AudioSubItem(), volume, startTime);
		audioObject.Play(delay);
		return audioObject;
	}

	static AudioCategory FindCategory(string name)
	{
		if (Instance == null)
			return null;
		foreach (AudioCategory category in Instance.AudioCategories)
			if (category.Name == name)
				return category;
		return null;
	}
}
