using UnityEngine;

/// <summary>
/// Holds a TextureManager reference for the object's life. TextureManager counts a low-quality hit
/// under the "_LQ" id, so that one is released when it is loaded.
/// </summary>
public class LoadedTexture : MonoBehaviour
{
	public string textureID = string.Empty;

	void OnDestroy()
	{
		if (string.IsNullOrEmpty(textureID) || DataStateControl.applicationClosing)
		{
			return;
		}
		TextureManager textureManager = MonoSingleton<TextureManager>.instance;
		string releaseID = textureID;
		foreach (LoadedTextureResource ltr in textureManager.loadedTextures)
		{
			if (ltr.id == textureID + "_LQ")
			{
				releaseID = ltr.id;
				break;
			}
		}
		textureManager.UnloadTextureWithID(releaseID);
	}
}
