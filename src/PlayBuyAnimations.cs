using UnityEngine;

// this handles setting off play on the buy sequence animations when something is purchased
public class PlayBuyAnimations : MonoBehaviour 
{
	//GameObjects that vline assets are attached to 
	//and hold animation clips in Inspector
	public GameObject quantity;
	public GameObject starburst;
	public GameObject icon;
	public GameObject price;

	//resets start position to time 0
	//and begins each animation clip
	void Start()
	{
		// Rewind before Play so all four clips start together from time zero.
		price.animation.Rewind();
		quantity.animation.Rewind();
		starburst.animation.Rewind();
		icon.animation.Rewind();
		
		price.animation.Play();
		quantity.animation.Play();
		starburst.animation.Play();
		icon.animation.Play();
	}
}
