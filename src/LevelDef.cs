using System;
using UnityEngine;

[System.Serializable]
public class LevelDef : CSVReaderItemBase {
	
	public int level;
	public int requiredExperience;
	public int[] patchesUnlocked;
	public int bunnyCount;
	public int giveStars;
	
    public LevelDef(){}

	public override void LoadEntry ()
	{
		level = LoadInt("Level");
		requiredExperience = LoadInt("RequiredExperience");
		bunnyCount = LoadInt("BunnyCount");
		// PatchesUnlocked holds '&'-separated integers, for example "2&3" gives {2, 3}. An empty
		// cell gives an empty array; a non-numeric part makes int.Parse throw.
		string patches = LoadString("PatchesUnlocked");

		string[] PatchesToUnlock = patches.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
		
		patchesUnlocked = new int[PatchesToUnlock.Length];

		for (int i = 0; i < PatchesToUnlock.Length; i++)
		{
			patchesUnlocked[i] = int.Parse(PatchesToUnlock[i]);
		}
		
		giveStars = LoadInt("GiveStars");
	}
}
