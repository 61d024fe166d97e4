// Stand-in of the Audio Toolkit plug-in: AudioObject, one playing audio item with its volume, time and state.
public class AudioObject
{
	public readonly string audioID;
	public readonly AudioSubItem subItem;
	public float volume;
	public float audioTime;
	bool _playing;
	bool _paused;

	public AudioObject(string audioID, AudioSubItem subItem, float volume, float audioTime)
	{
		this.audioID = audioID;
		this.subItem = subItem;
		this.volume = volume;
		this.audioTime = audioTime;
	}

	public bool IsPlaying()
	{
		return _playing && !_paused;
	}

	public bool IsPaused()
	{
		return _paused;
	}

	public void Play()
	{
		Play(0f);
	}

	public void Play(float delay)
	{
		_playing = true;
		_paused = false;
	}

	public void Pause()
	{
		_paused = _playing;
	}

	public void Stop()
	{
		Stop(0f);
	}

	public void Stop(float fadeOut)
	{
		_playing = false;
		_paused = false;
	}
}
