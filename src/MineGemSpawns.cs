using UnityEngine;

/// <summary>
/// The gem pieces shown on a gem mine as it fills; Furniture switches on one of the eight per
/// eighth of its capacity.
/// </summary>
public class MineGemSpawns : MonoBehaviour
{
	public Furniture parentFurniture;
	public ParticleSystem[] gemSpawns = new ParticleSystem[0];
}
