/*
 * Reads one dig-layer row and, when the player's label for that layer ID exists, shows the
 * required level on it.
 */
using UnityEngine;
using System;

[System.Serializable]
public class DigLayerDef : CSVReaderItemBase {
	
	public int layerID;
	public int cost;
	public int giveExperience;
	public int requiredLevel;
		
    public DigLayerDef(){}

	public override void LoadEntry ()
	{
		layerID = LoadInt("LayerID");
		cost = LoadInt("Cost");
		giveExperience = LoadInt("GiveExperience");
		requiredLevel = LoadInt("RequiredLevel");
		
		if ( PlayerData.instance.digLayerLabels[layerID] != null )
		{
			// For example, requiredLevel 5 gives the label text LEVEL 5.
			PlayerData.instance.digLayerLabels[layerID].text = "LEVEL " + requiredLevel;
		}
	}
}
