/*
 * Caches textures loaded from Resources, with a reference count for each resource path. Repeated
 * loads share one Texture2D, and the asset is unloaded only when every load has been matched by an
 * unload. GetTextureWithID prefers an "_LQ" variant at Medium quality or below and falls back to
 * the plain path.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LoadedTextureResource
{
	public string id;
	public Texture2D loadedTexture;
	public int refCount;
}

[System.Serializable]
public class TextureManager : MonoSingleton<TextureManager>
{
	public List<LoadedTextureResource> loadedTextures = new List<LoadedTextureResource> ();

    /// <summary>
    /// When the "_LQ" texture is returned, its cache entry is keyed by inID + "_LQ", so that is the
    /// ID to pass to UnloadTextureWithID.
    /// </summary>
    public Texture2D GetTextureWithID(string inID)
    {
        if(string.IsNullOrEmpty(inID))
        {
            return null;
        }

        Texture2D textureToLoad = null;

        if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Medium)
        {
            textureToLoad = LoadTextureWithID(inID + "_LQ");
        }
        
        if(textureToLoad == null) // either couldn't find LQ, or is not on mobile
        {
            textureToLoad = LoadTextureWithID(inID);
        }

        if(textureToLoad == null) // couldn't find either LQ or HQ
        {
            Debug.LogError("Failed to load texture resource " + inID);
        }

        return textureToLoad;
    }

	public Texture2D LoadTextureWithID (string inID)
	{
		if (inID == string.Empty)
			return null;

		// A cache hit counts as a new reference. A failed Resources.Load adds no entry.
		foreach (LoadedTextureResource ltr in loadedTextures)
		{
			if (ltr.id == inID)
			{
				ltr.refCount ++;
				return ltr.loadedTexture;
			}
		}

		// Load the thing
		Texture2D resourceToLoad = (Texture2D)Resources.Load (inID);
		if (resourceToLoad != null)
		{
			LoadedTextureResource textureResource = new LoadedTextureResource ();
			textureResource.id = inID;
			textureResource.refCount = 1;
			textureResource.loadedTexture = resourceToLoad;
			loadedTextures.Add (textureResource);

			return textureResource.loadedTexture;
		}

		return null;
	}

	public void UnloadTextureWithID (string inID)
	{
		if (inID == string.Empty)
			return;

		LoadedTextureResource removeEntry = null;

		foreach (LoadedTextureResource ltr in loadedTextures)
		{
			if (ltr.id == inID)
			{
				// For example, two loads give a refCount of 2; the first unload leaves 1, and the
				// second unloads the asset and drops the entry. An unknown ID changes nothing.
				ltr.refCount --;
				if (ltr.refCount <= 0)
				{
					Resources.UnloadAsset(ltr.loadedTexture);
					removeEntry = ltr;
				}
			}
		}

		if (removeEntry != null)
		{
			loadedTextures.Remove (removeEntry);
		}
	}
}
