/*
 * Holds only an inspector reference to one exSpriteFont label.
 */
using UnityEngine;

public class BunnyLevelFXSetText : MonoBehaviour {
	
	public exSpriteFont labelLevelNum;
}
