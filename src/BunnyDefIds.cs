/*
 * Names the hex definition IDs of four bunny items as string constants.
 */
using UnityEngine;

public class BunnyDefIds 
{
	public const string DUST_0 		= "0x512bd78f001c002b";
	public const string DUST_1 		= "0x512bd78f001c002c";
	public const string SUN_0	 	= "0x512bd78f001c002d";
	public const string SUN_1 		= "0x512bd78f001c002e";
}
