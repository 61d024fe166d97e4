/*
 * Shows a welcome label on Start, and SetText replaces it; both skip when no label is assigned.
 */
using UnityEngine;

public class SplashTextControl : MonoSingleton<SplashTextControl>
{
	public exSpriteFont labelText;
	

	void Start ()
	{	
		if (labelText != null)
		{
			labelText.text = "Welcome To Tunnel Town!";
		}
	}
	
	
	public void SetText (string inText)
	{	
		if (labelText != null)
		{
			labelText.text = inText;
		}
	}
}
