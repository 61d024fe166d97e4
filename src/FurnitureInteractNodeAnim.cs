using UnityEngine;

/// <summary>
/// One animation step of a bunny on a furniture seat. The node names are looked up in the
/// furniture mesh when it is initialised.
/// </summary>
[System.Serializable]
public class FurnitureInteractNodeAnim
{
	public string staticAnim = string.Empty;
	public string anim = string.Empty;
	public string audioAnim = string.Empty;
	public bool audioAnimUsesAnimForLoop;
	public string furnitureAnim = string.Empty;
	public int minPlayTimes = 1;
	public int maxPlayTimes = 2;
	public bool infinitePlayTimes;
	public string animNodeName = string.Empty;
	public Transform animNode;
	public bool isRotator;
	public string rotatorNodeName = string.Empty;
	public Transform rotatorNode;
	public Vector3 rotatorSpeed;
}
