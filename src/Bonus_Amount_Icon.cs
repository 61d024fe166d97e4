/*
 * Sets the promotional badges on a store button from its item's defID, using a fixed table of IDs.
 * Each bonus ID hides the new, sale and clearance icons, shows the bonus icon and writes a
 * percentage label and a currency label, Stars or Gems. Two IDs hide all four icons. Any other ID
 * hides only the bonus icon and leaves the other three as they were.
 */
using UnityEngine;

public class Bonus_Amount_Icon : MonoBehaviour {
	
	public Button_Store buttonStore;

	/// <summary>
	/// Needs buttonStore and its itemDef to be assigned. The bonus labels are written only in the
	/// bonus cases, so on the other branches they keep whatever text they last had, hidden along
	/// with the bonus icon.
	/// </summary>
	public void BonusAmountUI() {
		// A null defID matches no case and takes the default branch.
		switch (buttonStore.itemDef.defID){
		case "0x512bd78f001c03df":
			buttonStore.iconNew.SetActiveRecursively(false);
			buttonStore.iconSale.SetActiveRecursively(false);
			buttonStore.iconClearance.SetActiveRecursively(false);
			buttonStore.iconBonus.SetActiveRecursively(true);
			buttonStore.bonusAmountName.text = "+20%";
			buttonStore.bonusAmountType.text = "Stars";
		break;
		case "0x512bd78f001c03e0":
			buttonStore.iconNew.SetActiveRecursively(false);
			buttonStore.iconSale.SetActiveRecursively(false);
			buttonStore.iconClearance.SetActiveRecursively(false);
			buttonStore.iconBonus.SetActiveRecursively(true);
			buttonStore.bonusAmountName.text = "+60%";
			buttonStore.bonusAmountType.text = "Stars";
		break;
		case "0x512bd78f001c03e1":
			buttonStore.iconNew.SetActiveRecursively(false);
			buttonStore.iconSale.SetActiveRecursively(false);
			buttonStore.iconClearance.SetActiveRecursively(false);
			buttonStore.iconBonus.SetActiveRecursively(true);
			buttonStore.bonusAmountName.text = "+100%";
			buttonStore.bonusAmountType.text = "Stars";
		break;
		case "0x512bd78f001c03e2":
			buttonStore.iconNew.SetActiveRecursively(false);
			buttonStore.iconSale.SetActiveRecursively(false);
			buttonStore.iconClearance.SetActiveRecursively(false);
			buttonStore.iconBonus.SetActiveRecursively(true);
			buttonStore.bonusAmountName.text = "+120%";
			buttonStore.bonusAmountType.text = "Stars";
		break;
		// The Gems cases use the same layout as the Stars cases. Only the percentage and currency
		// strings differ, so adding a bonus item means copying a case and changing those two
		// strings.
		case "0x512bd78f001c03e5":
			buttonStore.iconNew.SetActiveRecursively(false);
			buttonStore.iconSale.SetActiveRecursively(false);
			buttonStore.iconClearance.SetActiveRecursively(false);
			buttonStore.iconBonus.SetActiveRecursively(true);
			buttonStore.bonusAmountName.text = "+20%";
			buttonStore.bonusAmountType.text = "Gems";
		break;
		case "0x512bd78f001c03e6":
			buttonStore.iconNew.SetActiveRecursively(false);
			buttonStore.iconSale.SetActiveRecursively(false);
			buttonStore.iconClearance.SetActiveRecursively(false);
			buttonStore.iconBonus.SetActiveRecursively(true);
			buttonStore.bonusAmountName.text = "+100%";
			buttonStore.bonusAmountType.text = "Gems";
		break;
		case "0x512bd78f001c03e7":
			buttonStore.iconNew.SetActiveRecursively(false);
			buttonStore.iconSale.SetActiveRecursively(false);
			buttonStore.iconClearance.SetActiveRecursively(false);
			buttonStore.iconBonus.SetActiveRecursively(true);
			buttonStore.bonusAmountName.text = "+200%";
			buttonStore.bonusAmountType.text = "Gems";
		break;
		case "0x512bd78f001c03e8":
			buttonStore.iconNew.SetActiveRecursively(false);
			buttonStore.iconSale.SetActiveRecursively(false);
			buttonStore.iconClearance.SetActiveRecursively(false);
			buttonStore.iconBonus.SetActiveRecursively(true);
			buttonStore.bonusAmountName.text = "+300%";
			buttonStore.bonusAmountType.text = "Gems";
		break;
		// These two IDs clear every badge, unlike the default branch, so a reused button shows
		// none of them.
		case "0x512bd78f001c03e4":
			buttonStore.iconNew.SetActiveRecursively(false);
			buttonStore.iconSale.SetActiveRecursively(false);
			buttonStore.iconClearance.SetActiveRecursively(false);
			buttonStore.iconBonus.SetActiveRecursively(false);
		break;
		case "0x512bd78f001c03de":
			buttonStore.iconNew.SetActiveRecursively(false);
			buttonStore.iconSale.SetActiveRecursively(false);
			buttonStore.iconClearance.SetActiveRecursively(false);
			buttonStore.iconBonus.SetActiveRecursively(false);
		break;
		default:
			buttonStore.iconBonus.SetActiveRecursively(false);
		break;
		}
	}
}
