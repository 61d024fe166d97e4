/*
 * Names three furniture items' hex definition IDs as string constants.
 */
using UnityEngine;

public class FurnitureDefIds
{
	public const string DANCE_FLOOR_HEARTS = "0x512bd78f001c0263";
	public const string EGG_PF = "0x512bd78f001c0231";
	public const string MINI_TRAMP = "0x512bd78f001c024f";
}
