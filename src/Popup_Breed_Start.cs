/*
 * Shows the breeding setup for the selected dance floor: the cost, up to six possible offspring
 * with icons, names and rare markers for the chosen music track, and a breed button. Update keeps
 * noBreedText current each frame, and BreedStart either explains why breeding is blocked or starts
 * breeding and changes the selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_Breed_Start : Popup {
		public exSpriteFont labelPrice;
		public Button buttonBreed;
		public List<exSpriteFont> labelName;
		public GameObject[] possibleGroups;
		public GameObject[] possibleRareIcons;
		/// <summary>
		/// Non-empty when breeding is blocked; it holds the message shown instead of starting.
		/// </summary>
		private string noBreedText = string.Empty;

		public override void UpdateUI ()
		{
				if (Zone.instance.selectedFurniture == null) {
						return;
				}

				labelPrice.text = BreedData.instance.breedingCost.ToString ();

				DanceFloor selectedDanceFloor = Zone.instance.selectedFurniture.GetComponent<DanceFloor> ();
				// Expects the two paired bunnies under keys 0 and 1; the possible babies come from
				// their two species definitions.
				Dictionary<int, FSMBunny> bunnies = selectedDanceFloor.getInteractBunnies ();
				FSMBunny b1 = bunnies [0];
				FSMBunny b2 = bunnies [1];
				BreedSpeciesDef def1 = BreedData.instance.GetSpeciesDefWithID (b1.breedSpeciesID);
				BreedSpeciesDef def2 = BreedData.instance.GetSpeciesDefWithID (b2.breedSpeciesID);
				List<BreedSpeciesDef> possibleBabies = BreedData.instance.GetPossibleBabies (def1, def2);

				int counter = 0;

				foreach (BreedSpeciesDef def in possibleBabies) {
						// The icon depends on the floor's musicTrackID, which is why the Track
						// buttons redraw the UI.
						InventoryItemDef itemDef = ItemData.instance.GetBunnyItemDefWithSpeciesID (def.defID, selectedDanceFloor.musicTrackID);
						possibleGroups [counter].SetActive (true);
						TextureLoader texLoader = possibleGroups [counter].GetComponent<TextureLoader> ();
						texLoader.SetTextureAndReload (itemDef.iconName, string.Empty);
						labelName [counter].text = WordWrap.WrapText (def.storeName, labelName [counter], 200);
						possibleRareIcons [counter].SetActive (def.isRare);
						counter++;
				}

				// Hides the unused slots; six offspring slots are assumed, so possibleGroups needs
				// at least six entries and possibleBabies at most six.
				for (; counter<6; counter++) {
						possibleGroups [counter].SetActive (false);
				}

				updateNoBreedText ();
		}

	/// <summary>
	/// Refreshing every frame lets BreedStart see current gems and world capacity without reopening
	/// the popup.
	/// </summary>
	public override void Update ()
	{
		updateNoBreedText ();
	}

		public override void Show ()
		{
				base.Show ();
				UpdateUI ();
		}
		
		public override void ButtonRelease (string inAction)
		{
				switch (inAction) {
				case "Track:1":
						DanceFloor df1 = Zone.instance.selectedFurniture.GetComponent<DanceFloor> ();
						df1.musicTrackID = 0;
						UpdateUI ();
						break;
				case "Track:2":
						DanceFloor df2 = Zone.instance.selectedFurniture.GetComponent<DanceFloor> ();
						df2.musicTrackID = 1;
						UpdateUI ();
						break;
				case "BreedStart":
						// When blocked, a help dialog is queued and the method returns before
						// base.ButtonRelease, so subscribers never receive this BreedStart.
						if (noBreedText != string.Empty) {
								SequentialPopupManager.instance.QueuePopupItem (new SequentialPopupItem () {
										seqType = SequentialPopupType.NoMoney,
										dialogText = noBreedText,
										titleText = "Help"
								}, false);
								return;
						} else {
								Debug.Log ("BreedStart");

								DanceFloor selectedDanceFloor = Zone.instance.selectedFurniture.GetComponent<DanceFloor> ();
								selectedDanceFloor.StartBreeding (false);
								UpdateUI ();

								// Clears the selection; it is reselected only once the quest with
								// the given ID is complete.
								Zone.instance.SelectTouchable (null);

								if (QuestData.instance.IsQuestComplete ("0x512bd78f001c02d6")) {
										Zone.instance.SelectTouchable (selectedDanceFloor);
								}
						}
						break;
				}
		
				base.ButtonRelease (inAction);
		}
		
		public override void Exit_Popup ()
		{
		}

	/// <summary>
	/// Gems are checked before world capacity, so a player short on both sees only the gems
	/// message.
	/// </summary>
	private void updateNoBreedText(){
		if (PlayerData.instance.gems < BreedData.instance.breedingCost) {
			noBreedText = "You need more Gems to breed!";
		} else if (!Zone.instance.CanAddMoreBunniesToWorld ()) {
			noBreedText = "You need to put away some bunnies before you can breed more!";
		} else {
			noBreedText = string.Empty;
		}
	}
}
