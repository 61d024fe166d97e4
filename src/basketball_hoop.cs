using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// handles playing more sublte animations on the basketball hoop
// looping hoop like animations with a slight pause and a subtle chance of playing an alternate bounce
public class Basketball_Hoop : MonoBehaviour 
{
	void Start () 
	{
		foreach(AnimationState state in gameObject.animation)
		{
			m_allClips.Add(state.clip);
		}
	}
	int m_idx = 0;
	IList<AnimationClip> m_allClips = new List<AnimationClip>();
	
	void LateUpdate()
	{
		if(m_timer > 0)
		{
			m_timer -= Time.deltaTime;
			if(m_timer <= 0)
			{
				Play();
			}
		}
	}
	/// <summary>
	/// The first clip starts 0.25 seconds after load; after that the timer is set to each clip's
	/// length, so clips play back to back.
	/// </summary>
	float m_timer = 0.25f;
	void Play()
	{
		PlayClip(m_allClips[ m_idx ]);
		float duration = m_allClips[ m_idx ].length;
		m_timer = duration;
			
		// Half the time the same clip repeats; otherwise it moves to the next clip, wrapping to
		// the first.
		if(Random.Range(0.0f, 100.0f) < 50)
		{
			m_idx++;
			if(m_idx > m_allClips.Count - 1)
			{
				m_idx = 0;
			}
		}
	}
	
	void PlayClip(AnimationClip InClip)
	{
		gameObject.animation.clip = InClip;
		gameObject.animation.Play();
	}
}
