/*
 * Pairs one visible mesh state with the prefab that shows it.
 */
using UnityEngine;

[System.Serializable]
public class BreedBodyPrefab
{
	public BunnyVisibleMeshState state;
	public GameObject prefab;
}
