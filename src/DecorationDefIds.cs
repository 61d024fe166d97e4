/*
 * Names the hex definition IDs of three decoration items as string constants.
 */
using UnityEngine;

public class DecorationDefIds
{
	public const string WALL_BRICK_RED = "0x512bd78f001c008b";
	public const string FLOOR_SHAG_GREEN = "0x512bd78f001c00ac";
	public const string PIPE_WOOD_BARREL = "0x512bd78f001c00b4";
}
