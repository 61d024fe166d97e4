/*
 * Names the hex definition IDs of three gift entries as string constants.
 */
using UnityEngine;

public class GiftDefIds 
{
	public const string MINI_TRAMP 			= "0x512bd78f001c0277";
	public const string LIKE_TT_ON_FB		= "0x51b63b6300b90000";
	public const string SHARE_SCREENSHOT_ON_FB = "0x52e6d78500b00000";
}
