/*
 * Names the definition IDs of tutorial quests as hexadecimal string constants, in the same string
 * form as the defID values ItemData keys its item definitions by. Being const, each value is
 * copied into the code that uses it at compile time, so changing one requires rebuilding that
 * code. Pairs such as TUT_USE_DANCE_FLOOR and TUT_USE_DANCE_FLOOR_2, or TUT_PLANT_CARROT and
 * TUT_PLANT_CARROT2, are distinct constants with distinct values.
 */
using UnityEngine;

public class QuestDefIds
{
	public const string TUT_COMPLETE				= "0x512bd78f001c02d5";
	public const string TUT_PECK_DISAPPEAR			= "0x512bd78f001c02c6";
	public const string TUT_PICK_CARROT				= "0x512bd78f001c02be";
	public const string TUT_GEM_COLLECT				= "0x512bd78f001c02c2";
	public const string TUT_PLANT_CARROT			= "0x512bd78f001c02bd";
	public const string TUT_DIG_BEGIN				= "0x512bd78f001c02bb";
	public const string TUT_HOW_TO_SHOP				= "0x512bd78f001c02c7";
	public const string TUT_FIND_FURN_INV			= "0x512bd78f001c02ca";
	public const string TUT_PLACE_FIRST_FURN_ITEM	= "0x512bd78f001c02cb";
	public const string TUT_PLACE_DANCE_FLOOR 		= "0x512bd78f001c02cc";
	public const string TUT_USE_DANCE_FLOOR			= "0x512bd78f001c02cd";
	public const string TUT_USE_DANCE_FLOOR_2		= "0x512bd78f001c02cf";
	public const string TUT_START_BREED				= "0x512bd78f001c02d1";
	public const string TUT_FINISH_BREED			= "0x5244a49800800001";
	public const string TUT_BABY_BUNNY				= "0x512bd78f001c02d6";
	public const string TUT_BUY_DANCE_FLOOR			= "0x512bd78f001c02c8";
	public const string TUT_RENAME_BUNNY			= "0x512bd78f001c02ba";
	public const string TUT_PORTAL					= "0x512bd78f001c02b9";
	public const string TUT_OUT_OUT_ENERGY			= "0x512bd78f001c02bc";
	public const string TUT_DIG_END					= "0x512bd78f001c02c0";
	public const string TUT_PORTAL_BUNNY			= "0x512bd78f001c02c3";
	public const string TUT_FOLLOW_BUNNY			= "0x512bd78f001c02c4";
	public const string TUT_QUEST_LOG				= "0x512bd78f001c02c5";
	public const string TUT_GET_GIFT_FROM_PECK		= "0x512bd78f001c02d7";
	public const string TUT_FEED_CARROT				= "0x512bd78f001c02bf";
	public const string TUT_INTERACT_GEM_DIG		= "0x512bd78f001c02c1";
	public const string TUT_PLANT_CARROT2			= "0x512bd78f001c02d9";
	public const string TUT_DIG_ANOTHER_ROOM		= "0x5244e09900800002";
	public const string TUT_PLACE_TRAMP				= "0x512bd78f001c02d3";
	public const string TUT_INTERACT_TRAMP			= "0x512bd78f001c02d4";
}
