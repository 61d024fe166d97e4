using UnityEngine;
using System.Collections.Generic;

// handles playing random non-looping animations in the main menu with a delay between the next play
public class MainMenuAnimation : MonoBehaviour 
{
	//Goes through all ai animation clips on component
	private List<AnimationClip> m_allClips = new List<AnimationClip>();
	
	/// <summary>
	/// Public so the first wait can be set per object; by default the first clip plays after five
	/// seconds.
	/// </summary>
	public float m_timer = 5.0f;
	
	//Getting all AnimationClips from Inspector
	void Start () 
	{
		foreach(AnimationState state in gameObject.animation)
		{
			m_allClips.Add(state.clip);
		}
	}
	
	//Updates timer in game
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
	
	//Randomly picks one of the first two AnimationClips and waits for its length before the next play
	void Play()
	{
		// Needs at least two clips on the Animation component; any clips after the second never
		// play.
		if(Random.Range(0.0f, 100.0f) < 50)
		{
			gameObject.animation.clip = m_allClips[1];
			m_timer = m_allClips[1].length;
		}
		else
		{
			gameObject.animation.clip = m_allClips[0];
			m_timer = m_allClips[0].length;
		}
		
		gameObject.animation.Play();
	}
}
