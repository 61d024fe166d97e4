using UnityEngine;


/*
 * Used to play sounds at certain events in animation clips
 * */
public class AnimationEventSound : MonoBehaviour {

    public string soundName = string.Empty;
    
    
    /// <summary>
    /// Called as an animation event; an empty soundName plays nothing.
    /// </summary>
    public void PlayStartSound()
    {
        if (soundName != string.Empty)
        {
            AudioManager.PlaySound(soundName,transform.position);
        }
    }
}
