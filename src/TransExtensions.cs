/*
 * Recursive helpers that visit a transform and then each descendant depth-first. They find a child
 * by name, or set a layer, a material colour or texture, an ex2D render camera or colour. They can
 * also restart animations or swap one named shader for another. An exact Vector3 comparison is
 * included as well.
 */
using UnityEngine;

/// <summary>
/// Helpers acting on a transform and everything below it (inactive objects included).
/// </summary>
public static class TransExtensions
{
	/// <summary>
	/// Depth-first search of the transform and its descendants; null when nothing has that name.
	/// </summary>
	public static Transform FindChildByName(this Transform root, string name)
	{
		// The root is tested before its children, so a match on the root wins over any descendant
		// with the same name.
		if (root.name == name)
		{
			return root;
		}
		foreach (Transform child in root)
		{
			// The first match in child order, searched to its full depth, is returned; later
			// siblings are not searched.
			Transform found = FindChildByName(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static void SetAllChildLayers(this Transform root, int layer)
	{
		root.gameObject.layer = layer;
		foreach (Transform child in root)
		{
			SetAllChildLayers(child, layer);
		}
	}

	public static void SetAllChildColors(this Transform root, string property, Color color)
	{
		if (root.renderer != null)
		{
			// Reading renderer.material gives each renderer its own material instance, so objects
			// sharing a material stop sharing it.
			root.renderer.material.SetColor(property, color);
		}
		foreach (Transform child in root)
		{
			SetAllChildColors(child, property, color);
		}
	}

	public static void SetAllChildTextures(this Transform root, string property, Texture texture)
	{
		if (root.renderer != null)
		{
			root.renderer.material.SetTexture(property, texture);
		}
		foreach (Transform child in root)
		{
			SetAllChildTextures(child, property, texture);
		}
	}

	/// <summary>
	/// Declared without this, so it is called as TransExtensions.SetAllChildEX2DCameras(root, cam),
	/// not as an extension.
	/// </summary>
	public static void SetAllChildEX2DCameras(Transform root, Camera cam)
	{
		exPlane plane = root.GetComponent<exPlane>();
		if (plane != null)
		{
			plane.renderCamera = cam;
		}
		foreach (Transform child in root)
		{
			SetAllChildEX2DCameras(child, cam);
		}
	}

	/// <summary>
	/// Sprites take the colour; labels keep their own colours and take only its alpha.
	/// </summary>
	public static void SetAllChildEX2DColors(this Transform root, Color color)
	{
		exSprite sprite = root.GetComponent<exSprite>();
		if (sprite != null)
		{
			sprite.color = color;
		}
		exSpriteFont font = root.GetComponent<exSpriteFont>();
		if (font != null)
		{
			// Color is a struct, so the edited copies must be assigned back for the label to
			// change.
			Color top = font.topColor;
			Color bot = font.botColor;
			top.a = color.a;
			bot.a = color.a;
			font.topColor = top;
			font.botColor = bot;
		}
		foreach (Transform child in root)
		{
			SetAllChildEX2DColors(child, color);
		}
	}

	public static void ResetAndPlayAllAnimations(Transform root)
	{
		Animation anim = root.GetComponent<Animation>();
		if (anim != null)
		{
			// Rewind returns each animation to its start before Play, so one already playing
			// restarts instead of continuing.
			anim.Rewind();
			anim.Play();
		}
		foreach (Transform child in root)
		{
			ResetAndPlayAllAnimations(child);
		}
	}

	public static void ReplaceAllChildShaders(this Transform root, string fromShader, string toShader)
	{
		// Only materials whose current shader name equals fromShader exactly are changed.
		if (root.renderer != null && root.renderer.material.shader != null && root.renderer.material.shader.name == fromShader)
		{
			root.renderer.material.shader = Shader.Find(toShader);
		}
		foreach (Transform child in root)
		{
			ReplaceAllChildShaders(child, fromShader, toShader);
		}
	}

	public static bool IsEqual(this Vector3 a, Vector3 b)
	{
		// Each component must match exactly, unlike Unity's Vector3 ==, which allows a small
		// tolerance.
		return a.x == b.x && a.y == b.y && a.z == b.z;
	}
}
