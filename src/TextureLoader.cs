/*
 * Fetches textures from the TextureManager singleton by id and sets them as _MainTex, and
 * optionally _MaskTex, with _Color on the renderer's material. It records the names of the
 * textures it got, so that ReleaseTextures can unload them when the next texture is set or the
 * object is destroyed.
 */
using UnityEngine;

/// <summary>
/// Puts a TextureManager texture, and optionally its mask, on this object's renderer with
/// useShader and useColor, and hands the textures back when replaced or destroyed.
/// </summary>
public class TextureLoader : MonoBehaviour
{
	public Color useColor = Color.white;
	public Shader useShader;

	private string _textureId = string.Empty;
	private string _alphaTextureId = string.Empty;

	public void SetTextureAndReload(string inTextureId, string inAlphaTextureId = "")
	{
		TextureManager textureManager = MonoSingleton<TextureManager>.instance;
		Texture2D texture = textureManager.GetTextureWithID(inTextureId);
		Texture2D mask = string.IsNullOrEmpty(inAlphaTextureId) ? null : textureManager.GetTextureWithID(inAlphaTextureId);
		// The old textures are released only after the new ones are fetched.
		ReleaseTextures();
		// The name of the texture actually returned is stored, so an id that finds nothing leaves
		// nothing to unload later.
		_textureId = texture != null ? texture.name : string.Empty;
		_alphaTextureId = mask != null ? mask.name : string.Empty;

		if (renderer == null)
		{
			return;
		}
		// With useShader set, a fresh material is built; otherwise Unity's per-renderer material
		// instance is edited.
		Material material = useShader != null ? new Material(useShader) : renderer.material;
		material.SetTexture("_MainTex", texture);
		if (mask != null)
		{
			material.SetTexture("_MaskTex", mask);
		}
		material.SetColor("_Color", useColor);
		renderer.material = material;
	}

	void OnDestroy()
	{
		// While the application is closing, the unload calls are skipped.
		if (!DataStateControl.applicationClosing)
		{
			ReleaseTextures();
		}
	}

	private void ReleaseTextures()
	{
		if (_textureId != string.Empty)
		{
			MonoSingleton<TextureManager>.instance.UnloadTextureWithID(_textureId);
		}
		if (_alphaTextureId != string.Empty)
		{
			MonoSingleton<TextureManager>.instance.UnloadTextureWithID(_alphaTextureId);
		}
		// Clearing the ids makes a second release, for example in OnDestroy after a reload, unload
		// nothing more.
		_textureId = _alphaTextureId = string.Empty;
	}
}
