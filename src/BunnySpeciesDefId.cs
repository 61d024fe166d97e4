/*
 * Names one bunny species' hex ID as a string constant.
 */
using UnityEngine;

public class BunnySpeciesDefId
{
	public const string CACTUS 		= "0x512bd78f001c03a3";
}
