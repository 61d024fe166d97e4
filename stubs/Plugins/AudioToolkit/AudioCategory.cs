// Stand-in of the Audio Toolkit plug-in: AudioCategory, AudioItem and AudioSubItem, the controller's set-up.
using UnityEngine;

[System.Serializable]
public class AudioCategory
{
	public string Name;
	public float Volume = 1f;
	public AudioItem[] AudioItems = new AudioItem[0];
}

[System.Serializable]
public class AudioItem
{
	public string Name;
	public AudioSubItem[] subItems = new AudioSubItem[0];
}

[System.Serializable]
public class AudioSubItem
{
	public AudioClip Clip;
	public float Volume = 1f;
}
