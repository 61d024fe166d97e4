/*
 * An asset holding per-state textures, label colours, a press sound and the pressed icon offset,
 * read by Button's display and press code.
 */
using UnityEngine;

[System.Serializable]
public class ButtonSkin : ScriptableObject {
	
	public string pressSound = "bv_buttonSelect";
	
	public exAtlas iconAtlas;
	public Texture2D normalTex;
	public Texture2D disabledTex;
	public Texture2D pressedTex;
	
	//Labels
	public Color normalLabelColor;
	public Color disabledLabelColor;
	public Color pressedLabelColor;
	
	//Icons
	public Vector3 pressedOffset;
}
