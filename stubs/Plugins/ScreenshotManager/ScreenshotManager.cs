// Stand-in of the ScreenshotManager plug-in: screen capture and saving to the device gallery. There is no gallery.
using System;
using System.Collections;
using UnityEngine;

public static class ScreenshotManager
{
	public static event Action ScreenshotFinishedSaving;

	// A blank texture of the screen's size stands in for the capture.
	public static Texture2D GetTexture()
	{
		return new Texture2D(Screen.width, Screen.height);
	}

	public static IEnumerator SaveToGallery(string albumName, string fileName, Texture2D texture, bool isScreenshot)
	{
		yield return null;
		if (ScreenshotFinishedSaving != null)
			ScreenshotFinishedSaving();
	}
}
