/*
 * A row in the furniture-interacting popup for one bunny on a node. It shows the bunny's name,
 * icon, earning rate and energy, and ejects the bunny on "Eject".
 */
using UnityEngine;

public class Button_BunnyInteractItem : Button
{
	public int bunnyInteractNodeID = -1;
	
	public exSpriteFont labelName;
	public exSpriteFont labelEnergy;
	public ProgressBar progressEnergy;
	public exSpriteFont labelGemsPerMinute;
	public GameObject iconEarnEnergy;
	public GameObject iconEarnGems;
	
	public TextureLoader iconLoader;
	
	public Popup_Furniture_Interacting parentPopup;
	public FSMBunny bunnyFSM;
	
	public override void ButtonRelease( string inAction )
	{
		switch ( inAction )
		{
		case "Eject":
			
			parentPopup.selectedFurniture.EjectBunnyAtID( bunnyInteractNodeID );
			
			// When no bunny is left, the selection is cleared. Otherwise the popup is laid out
			// again for the remaining rows.
			if( parentPopup.selectedFurniture.InteractCount() == 0 )
				Zone.instance.SelectTouchable( null );
			else
				parentPopup.RearrangePopup();
			
			break;
		}
		
		base.ButtonRelease( inAction );
	}
	
	public override void UpdateUI()
	{
		
		labelName.text = bunnyFSM.name;
		
		iconLoader.SetTextureAndReload(bunnyFSM.itemDef.iconName, string.Empty);
		
		// A positive energy rate is shown labelled "/Hr". Otherwise the gem rate is shown labelled
		// "/Min".
		if(bunnyFSM.interactEnergyPerMinute > 0f)
		{
			labelGemsPerMinute.text = bunnyFSM.interactEnergyPerMinute.ToString("N1") + "/Hr";
			
			iconEarnGems.SetActiveRecursively(false);
			iconEarnEnergy.SetActiveRecursively(true);
		}
		else
		{
			labelGemsPerMinute.text = bunnyFSM.interactGemsPerMinute.ToString("N1") + "/Min";
			
			iconEarnGems.SetActiveRecursively(true);
			iconEarnEnergy.SetActiveRecursively(false);
		}
		
		string final = bunnyFSM.energy.ToString("N1");
		// Strings with a leading zero lose it. For example, 0.46 formats as "0.5" and becomes
		// ".5", while any energy under 0.1 shows "0".
		if(final.StartsWith("0"))
		{
			if(bunnyFSM.energy < .1)
				final = "0";
			else
				final = final.Replace("0.", ".");
		}
		
		
		labelEnergy.text = "Energy: " + final  + "/" + bunnyFSM.maxEnergy;
		progressEnergy.percentage = (bunnyFSM.energy / bunnyFSM.maxEnergy);
		progressEnergy.InitProgressBarOnSelect();
		
	}
}
