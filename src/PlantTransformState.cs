/*
 * Scale plus offset for a plant's start or end state.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PlantTransformState {
	
	public float		scale;
	
	public Vector3		offSet;
}
