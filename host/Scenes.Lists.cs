// Stands in for the scene file 3_Core's list popups: their button templates, the spawn pools, the store's
// categories and the dig bar's buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void WireLists(Dictionary<string, Popup> popups)
		{
			Transform core = popups["Popup_Shop"].transform.parent.parent;
			foreach (string pool in new[] { "Button_QuestItem", "Button_Inventory", "Button_PaintSelectItem", "Button_BuddyItem" })
				Child<SpawnPool>(core, pool);

			var quest = (Popup_Quest_Items)popups["Popup_Quest_Items"];
			quest.buttonTemplate = ListButton<Button_QuestItem>("Button_QuestItem", b =>
			{
				b.groupReqs = new GameObject[4];
				b.iconReqs = new TextureLoader[4];
				b.countReqs = new exSpriteFont[4];
				b.checkReqs = new GameObject[4];
				for (int i = 0; i < 4; i++)
				{
					b.groupReqs[i] = Obj("groupReq" + i, b.transform);
					b.iconReqs[i] = Child<TextureLoader>(b.groupReqs[i].transform, "iconReq");
					b.countReqs[i] = Child<exSpriteFont>(b.groupReqs[i].transform, "countReq");
					b.checkReqs[i] = Obj("checkReq", b.groupReqs[i].transform);
				}
				Action(b.buttonCollect, "Collect", b);
			});
			((Popup_Bugs)popups["Popup_Bugs"]).buttonTemplate = ListButton<Button_BugItem>("Button_BugItem");
			((Popup_Buddy_Items)popups["Popup_Buddy_List"]).buttonTemplate = ListButton<Button_BuddyItem>("Button_BuddyItem", b =>
			{
				Action(Add<Button>(b.buttonGift), "Gift", b);
				Action(Add<Button>(b.buttonVisit), "Visit", b);
			});
			((Popup_ModeBar_Inventory)popups["Popup_ModeBar_Inventory"]).buttonTemplate = ListButton<Button_Inventory>("Button_Inventory", b =>
			{
				Add<MeshFilter>(b.iconQuad);
				// Pulled up off the bar into the den.
				b.draggable = true;
			});
			var switchUser = (Popup_Switch_Accounts)popups["Popup_MM_Switch_User"];
			switchUser.buttonTemplate = ListButton<Button_SwitchUserItem>("Button_SwitchUserItem", b =>
			{
				Action(Add<Button>(b.buttonPlay), "Play", b);
				Action(Add<Button>(b.buttonDelete), "Delete", b);
			});
			// Its own buttons along its top, clear of those of the Delete question, which opens over it on the splash's
			// touch layer (checked after the HUD's).
			int slot = 4;
			foreach (string action in new[] { "Hide", "Edit", "NewUser" })
				ActionButton(switchUser, action).transform.localPosition = HudGrid(slot++, true);

			// The interacting popup's row for each bunny on the piece, which puts that bunny out when tapped.
			var interacting = (Popup_Furniture_Interacting)popups["Popup_Object_Furniture_Interact"];
			UnityEngine.Object.DestroyImmediate(interacting.prefabBunnyUI);
			interacting.prefabBunnyUI = ListButton<Button_BunnyInteractItem>("Button_BunnyInteractItem", b => Action(b, "Eject", b));

			var levelUp = (Popup_Level_Up)popups["Popup_Level_Up"];
			levelUp.buttonTemplate = ListButton<Button_LevelUpItem>("Button_LevelUpItem", b => Add<MeshFilter>(b.iconDecoration));
			levelUp.buttonStarTemplate = ListButton<Button_LevelUpItemStar>("Button_LevelUpItemStar");
			levelUp.congratulationsList.Add("Congratulations!");

			var category = (Popup_Store_Category)popups["Popup_ShopCategory"];
			category.buttonTemplate = ListButton<Button_Store>("Button_Store", b =>
			{
				Action(b, "Select", b);
				Add<MeshFilter>(b.iconQuad);
				// Link gave the icon a Button_Store of its own; it belongs to this button.
				UnityEngine.Object.DestroyImmediate(b.bonusAmountIcon.buttonStore.gameObject);
				b.bonusAmountIcon.buttonStore = b;
				foreach (GameObject icon in new[] { b.iconGem, b.iconCash, b.iconStar })
					Add<exSprite>(icon);
			});
			var buy = (Popup_Store_Buy_Item)popups["Popup_Store_Buy_Item"];
			Add<MeshFilter>(buy.iconQuad);
			foreach (GameObject anim in new[] { buy.animPrice, buy.animQuantity, buy.animStarburst })
				Add<Animation>(anim).AddClip(new AnimationClip { name = "buy_starburst", length = 1f }, "buy_starburst");
			foreach ((string id, InventoryType type) in new[]
			{
				("Bunnies", InventoryType.Bunny), ("Seeds", InventoryType.SeedPacket), ("Furnishing", InventoryType.Furniture),
				("Food", InventoryType.Plant), ("Remodeling", InventoryType.Decoration), ("Stars", InventoryType.StarStore),
			})
				category.categories.Add(new CategoryType { ID = id, labelName = id, inventoryType = type, showBuySell = type != InventoryType.StarStore });

			// Each list shows one row across the middle of its popup, wide enough for eight buttons; the item bar's row
			// lies above the bar's origin, which slides in from below the screen (Popup_ModeBar_Inventory.Show).
			foreach (string name in new[] { "Popup_Quest_Items", "Popup_Bugs", "Popup_Buddy_List", "Popup_ModeBar_Inventory", "Popup_MM_Switch_User",
				"Popup_Level_Up", "Popup_ShopCategory" })
			{
				Rubberband_Scroller scroller = popups[name].GetComponentsInChildren<Rubberband_Scroller>(true)[0];
				scroller.transform.localPosition = new Vector3(0f, name == "Popup_ModeBar_Inventory" ? 130f : 0f, -1f);
				scroller.GetComponent<BoxCollider>().size = new Vector3(640f, 160f, 1f);
				// Entries with buttons of their own are wider.
				if (name == "Popup_Buddy_List" || name == "Popup_MM_Switch_User")
					scroller.buttonSize = RowWidth;
				scroller.buttonsGroup.localPosition = Vector3.zero;
			}
			var bar = (Popup_ModeBar_Inventory)popups["Popup_ModeBar_Inventory"];
			bar.movesIn = true;
			bar.buttonClose.transform.localPosition = new Vector3(0f, 130f, -2f);

			// The buy popup, the new-player popup (over the switch-user list, which its Play hides) and the dialogs stack over the
			// popup that opened them instead of replacing it, in front of it.
			HUDManager hud = category.transform.parent.GetComponent<HUDManager>();
			foreach (HUDPopupItem item in hud.popupList)
				if (Array.IndexOf(new[] { "Store_Buy_Item", "MM_New_User_First_Start", "OK_Dialog", "Warning", "No_OK_Dialog", "Generic_Dialog", "Bunny_Description", "YesNo_Dialog" }, item.name) >= 0)
				{
					item.hidesUI = false;
					item.popupPrefab.transform.localPosition = new Vector3(0f, 0f, item.name == "Store_Buy_Item" || item.name == "MM_New_User_First_Start" ? -20f : -40f);
				}

			// The dig bar closes at once, so that its exit (interact mode back to normal) comes before the bar it opens.
			var dig = (Popup_ModeBar_Dig)popups["Popup_ModeBar_Dig"];
			dig.fadesIn = false;
			Action(dig.buttonDig, "Show:ModeBar_Digging", hud);
			Action(dig.buttonFill, "Show:ModeBar_Filling", hud);
			// The bars it opens drill back down to it when they close.
			popups["Popup_ModeBar_Digging"].previousPopup = popups["Popup_ModeBar_Filling"].previousPopup = "ModeBar_Dig";
			var card = (Popup_Bunny_Card)popups["Popup_Bunny_Card"];
			Action(card.buttonNameEdit, "EditName", card);
			WirePaint(popups);
		}

		// The decorate bar's wallpaper, floor and pipe bars and the settings (Scenes.Paint.cs).
		static partial void WirePaint(Dictionary<string, Popup> popups);

		// The width of a list entry with buttons of its own.
		const float RowWidth = 190f;

		// A list entry on the HUD layer, kept as a prefab that the popup copies or spawns.
		static GameObject ListButton<T>(string name, Action<T> setup = null) where T : Button
		{
			T b = Add<T>(Obj(name, null, default, Layer("HUD")));
			b.usesTouchLayerName = "HUD";
			b.closesParent = false;
			Link(b, 2);
			setup?.Invoke(b);
			// Its own buttons (Collect; Gift and Visit, Play and Delete in a wider entry) lie inside it, in front, along its bottom,
			// and take touches as soon as a copy of the entry is enabled.
			List<Button> buttons = b.transform.Cast<Transform>().Select(t => t.GetComponent<Button>()).Where(x => x != null).ToList();
			for (int i = 0; i < buttons.Count; i++)
			{
				buttons[i].transform.localPosition = new Vector3(buttons.Count == 1 ? 0f : i == 0 ? -45f : 45f, -40f, -1f);
				buttons[i].GetComponent<BoxCollider>().size = new Vector3(80f, 40f, 1f);
				buttons[i].registerAtStart = true;
			}
			if (buttons.Count > 1)
				b.GetComponent<BoxCollider>().size = new Vector3(RowWidth, 130f, 1f);
			EngineHost.RegisterPrefab(name, b.gameObject);
			return b.gameObject;
		}
	}
}
