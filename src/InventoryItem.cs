/*
 * Pairs an item definition with an owned count, bunny stats and a guid.
 */
using System;
using UnityEngine;

[System.Serializable]
public class InventoryItem 
{
	public InventoryItemDef itemDef;
	public int ownedNumber;
	public string bunnyName = string.Empty;
	public float bunnyEnergy = 100;
	public int bunnyExperience = 0;
	public int guid = 0;
	private bool inited = false;
			
	public void Init( int inGuid = -1 )
	{
		// Only the first call acts; later calls keep the guid even when given another.
		if ( inited == false )
		{
			inited = true;
			
			// A passed guid of 1 or more wins; otherwise a stored guid below 1 is replaced by one
			// requested from the network guid control.
			if ( inGuid >= 1 )
			{
				guid = inGuid;
			}
			else if ( guid < 1 )
			{
				guid = MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID( "normal" );
			}
		}
	}
}
