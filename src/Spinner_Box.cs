/*
 * Steps through a list of named groups with Next and Prev buttons, wrapping at both ends. It shows
 * the current name in a label and asks the parent popup to refresh.
 */
using UnityEngine;

public class Spinner_Box : ButtonResponder
{
	private Zone zone;
	
	public exSpriteFont currentGroupLabel;
	
	public string[] groups;
	public string[] groupIDs;
	
	public int cGroupID;
	public Popup parentPopup;
	
	public void Start()
	{
	}
	
	public string GetCurrentGroupID()
	{
		// groupIDs is indexed with the same cGroupID as groups, so it needs at least as many
		// entries.
		return groupIDs[cGroupID];
	}
	
	public override void ButtonRelease(string inAction)
	{
		switch(inAction)
		{
		case "Next":
			Debug.Log("Next");
			
			cGroupID++;
			// With 3 groups, Next from 2 wraps to 0 and Prev from 0 wraps to 2.
			if(cGroupID > groups.Length - 1)
			{
				cGroupID = 0;
			}
			
			currentGroupLabel.text = groups[cGroupID];
			
			parentPopup.UpdateUI();
		break;
		
		case "Prev":
			Debug.Log("Previous");
			
			cGroupID--;
			if(cGroupID < 0)
			{
				cGroupID = groups.Length - 1;
			}
			
			currentGroupLabel.text = groups[cGroupID];
			
			parentPopup.UpdateUI();
		break;
		}
		
		base.ButtonRelease(inAction);
	}
	
	public override bool TouchRelease()
	{
		return true; 
	}
	
	public override bool TouchPress()
	{
		return true; 
	}
	
	public override void TouchDrag()
	{

	}
	
	public void InitSpinnerOnSelect()
	{		
		zone = Zone.instance;
	}
}
