using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the world-art prefab and lists its objects that the day cycle switches or blends.
/// </summary>
public class WorldArtObject : MonoBehaviour
{
	public List<GameObject> fullDarkObjects = new List<GameObject>();
	public List<GameObject> fullDarkObjects_Low = new List<GameObject>();
	public List<GameObject> fullLightObjects = new List<GameObject>();
	public List<GameObject> fullLightObjects_Low = new List<GameObject>();
	public List<DayNightObject> dayNightObjects = new List<DayNightObject>();
}
