using UnityEngine;

/// <summary>
/// A seat on a piece of furniture: where the bunny sits, the animations it plays there and the
/// sounds of placing and removing it.
/// </summary>
[System.Serializable]
public class FurnitureInteractNode
{
	public Transform interactNode;
	public bool isActive;
	public bool requiredForInteract;
	[System.NonSerialized]
	public FSMBunny currentInteractingBunny;
	public FurnitureInteractNodeAnim[] anims = new FurnitureInteractNodeAnim[0];
	public FurnitureInteractNodeAnim[] waitAnims = new FurnitureInteractNodeAnim[0];
	public bool randomizeAnimationSequence;
	public string audioBunnyPlace = string.Empty;
	public string audioBunnyRemove = string.Empty;
}
