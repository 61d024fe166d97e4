/*
 * Singleton exposing a progress bar reference; its Awake does nothing.
 */
using UnityEngine;

public class SplashProgressBarControl : MonoSingleton<SplashProgressBarControl>
{
	public ProgressBar progressBar;
	
	void Awake () {
	
	}
}
