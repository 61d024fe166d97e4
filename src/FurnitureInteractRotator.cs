using UnityEngine;

/// <summary>
/// A part of the furniture mesh, found by objName, that turns by speed degrees per second.
/// </summary>
[System.Serializable]
public class FurnitureInteractRotator
{
	public string objName = string.Empty;
	public Transform trans;
	public bool rotateOnlyWhenInteract;
	public Vector3 speed;
}
