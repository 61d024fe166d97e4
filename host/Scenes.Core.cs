// Stands in for the scene file 3_Core: HUD camera, input, audio, splash screen and the HUD with its popups.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		// HUDManager.popupList: name, component, option (Popup_ModeBar_Inventory.options[].name).
		static readonly (string name, Type type, string option)[] Popups =
		{
			("OK_Dialog", typeof(Popup_OK_Dialog), ""), ("Warning", typeof(Popup_OK_Dialog), ""),
			("No_OK_Dialog", typeof(Popup_OK_Dialog), ""), ("No_Button_Dialog", typeof(Popup_OK_Dialog), ""),
			("Generic_Dialog", typeof(Popup_Description), ""), ("Bunny_Description", typeof(Popup_Description), ""),
			("Error_Dialog", typeof(Popup_Error_Dialog), ""), ("YesNo_Dialog", typeof(Popup_YesNo_Dialog), ""),
			("Tutorial_Dialog", typeof(Popup_Tutorial_Dialog), ""), ("Tutorial_Dialog_No_Ok", typeof(Popup_Tutorial_Dialog_No_Ok), ""),
			("Loading_Spiral", typeof(Popup), ""), ("Conflicting_States", typeof(Popup_Conflicting_States), ""),
			("MM_Switch_User", typeof(Popup_Switch_Accounts), ""), ("MM_New_User_First_Start", typeof(Popup_New_User), ""),
			("MM_Existing_User", typeof(Popup_Existing_User), ""), ("MM_Confirm_Account", typeof(Popup_Confirm_Account), ""),
			("MM_Notice_LogOut", typeof(Popup_Notice_LogOut), ""), ("MM_Error_No_Account", typeof(Popup_Error_No_Account), ""),
			("Settings_Account_Android", typeof(Popup_Settings_Account), ""), ("HTML", typeof(Popup_HTML), ""),
			("Shop", typeof(Popup_Store_Categories), ""), ("ShopCategory", typeof(Popup_Store_Category), ""),
			("Store_Buy_Item", typeof(Popup_Store_Buy_Item), ""), ("Quest_Log", typeof(Popup_Quest_Items), ""),
			("Quest_Complete", typeof(Popup_Quest_Complete), ""), ("Level_Up", typeof(Popup_Level_Up), ""),
			("Gift", typeof(Popup_Gift), ""), ("Gift_From_Friend", typeof(Popup_Gift_From_Friend), ""),
			("Star_Gift_To_Share", typeof(Popup_Star_Gift_To_Share), ""), ("Star_Reward", typeof(Popup_Star_Gift_To_Share), ""),
			("Daily_Bonus", typeof(Popup_Daily_Bonus), ""), ("Screenshot", typeof(Popup_Screenshot), ""),
			("Buddy_List", typeof(Popup_Buddy_Items), ""), ("Buddy_List_Offline", typeof(Popup), ""),
			("Bug_Log", typeof(Popup_Bugs), ""), ("Bunny_Card", typeof(Popup_Bunny_Card), ""),
			("Bunny_Name", typeof(Popup_Bunny_Name), ""), ("Bunny_Birth", typeof(Popup_Bunny_Birth), ""),
			("ModeBar_Seed", typeof(Popup_ModeBar_Inventory), "SeedPacket"), ("ModeBar_Furniture", typeof(Popup_ModeBar_Inventory), "Furniture"),
			("ModeBar_Food", typeof(Popup_ModeBar_Inventory), "Plant"), ("ModeBar_Bunnies", typeof(Popup_ModeBar_Inventory), "Bunnies"),
			("ModeBar_Digging", typeof(Popup_ModeBar_Digging), ""), ("ModeBar_Dig", typeof(Popup_ModeBar_Dig), ""),
			("ModeBar_Filling", typeof(Popup_ModeBar_Filling), ""), ("ModeBar_Paint", typeof(Popup_ModeBar_Paint), ""),
			("Object_PlantPatch", typeof(Popup_PlantPatch_Edit), ""), ("Object_BreedStart", typeof(Popup_Breed_Start), ""),
			("Object_Breeding", typeof(Popup_Breeding), ""), ("Object_Furniture", typeof(Popup_Furniture_Edit), ""),
			("Object_Furniture_Wall", typeof(Popup_Furniture_Edit), ""), ("Object_Furniture_DanceFloor", typeof(Popup_Furniture_Edit), ""),
			("Object_Furniture_Interact", typeof(Popup_Furniture_Interacting), ""), ("Settings", typeof(Popup_Settings), ""),
			("Debug", typeof(Popup_Debug), ""),
		};

		// The actions of each popup's own buttons (not the answers its Yes/No dialogs send back); each gets a button "button<Action>".
		static readonly Dictionary<Type, string> PopupActions = new Dictionary<Type, string>
		{
			[typeof(Popup_OK_Dialog)] = "Close", [typeof(Popup_YesNo_Dialog)] = "Yes No", [typeof(Popup_Tutorial_Dialog)] = "OK Close",
			[typeof(Popup_New_User)] = "Name Play Existing", [typeof(Popup_Existing_User)] = "Facebook GameCenter",
			[typeof(Popup_Switch_Accounts)] = "Edit NewUser", [typeof(Popup_Conflicting_States)] = "Select:State1 Select:State2",
			[typeof(Popup_Breed_Start)] = "BreedStart Track:1 Track:2", [typeof(Popup_Breeding)] = "BreedStop FinishNowConfirmation",
			[typeof(Popup_Buddy_Items)] = "FB_Invite FB_Like FB_Login Visit_Random", [typeof(Popup_Bunny_Birth)] = "FBShare",
			[typeof(Popup_Bunny_Card)] = "BunnyTap Description EditName HabitatDescription Hide NextBunny PrevBunny ReturnToInventory Sell",
			[typeof(Popup_Debug)] = "Debug:On Debug:Off Give:Gems Give:Stars Give:Inventory Level:Plus Level:Minus Time:1X Time:15X Time:50X Time:5000X Tutorial:Skip Cheat:FreeEnergy Cheat:GetRichQuick",
			[typeof(Popup_Furniture_Edit)] = "ReturnToInventory Sell UpgradeSpeedConfirmation Upgrade_Rarity",
			[typeof(Popup_HTML)] = "Close", [typeof(Popup_Furniture_Interacting)] = "Collect ReturnToInventory", [typeof(Popup_ModeBar_Filling)] = "Close",
			[typeof(Popup_ModeBar_Inventory)] = "Close Store",
			[typeof(Popup_ModeBar_Paint)] = "Close Show:ModeBar_Floors Show:ModeBar_Furniture Show:ModeBar_Pipes Show:ModeBar_Wallpaper",
			[typeof(Popup_PlantPatch_Edit)] = "FinishNowConfirmation Pick", [typeof(Popup_Quest_Items)] = "More",
			[typeof(Popup_Screenshot)] = "SaveToGallery ShareOnFacebook", [typeof(Popup_Settings)] = "Account Feedback MainMenu News ShowPopup SupportSite",
			[typeof(Popup_Settings_Account)] = "FBLink FBUnlink GCLink GCUnlink Rename", [typeof(Popup_Star_Gift_From_Friend)] = "FriendList",
			[typeof(Popup_Star_Gift_To_Share)] = "FriendList", [typeof(Popup_Store_Buy_Item)] = "Buy Close ColorSwitch HabitatDescription ToggleDescription",
			[typeof(Popup_Store_Categories)] = "Bunnies Food Furnishing Hide Remodeling Seeds Stars StarsFromTopBar",
			[typeof(Popup_Store_Category)] = "Back Buy Close RefreshAfterSell Sell",
		};

		// The buttons that close their popup through Button.closesParent: the popup doesn't hide itself on their action.
		static readonly (Type popup, string action)[] ClosedByButton =
		{
			(typeof(Popup_ModeBar_Inventory), "Close"), (typeof(Popup_Level_Up), "Close"), (typeof(Popup_Store_Buy_Item), "Close"),
			(typeof(Popup_HTML), "Close"), (typeof(Popup_ModeBar_Digging), "Cancel"),
		};

		static void Core()
		{
			Transform root = Obj("Core").transform;
			var control = Add<CoreSceneControl>(root.gameObject);

			// The HUD camera sits 500 units in front of the HUD plane, and its far clip of 2000
			// reaches z 1500, so the HUD (z 0), the splash (z 10) and the modal backdrop (z 50)
			// all fall inside its view; an orthographic size of 384 makes the view 768 HUD units
			// tall.
			GameObject camObject = Obj("HUDCamera", root, HudCentre(-500f));
			var hudCam = Add<Camera>(camObject);
			hudCam.orthographic = true;
			hudCam.orthographicSize = 384f;
			hudCam.farClipPlane = 2000f;
			hudCam.depth = 1f;
			// Add fills only serialized fields that aren't engine objects, and nothing links this
			// component, so the camera reference is set by hand.
			var hudCamera = Add<HUDCamera>(camObject);
			hudCamera.myCam = hudCam;

			var input = Child<InputManager>(root, "InputManager");
			// hud_Camera is in Unlinked, so Link never fills it; HostRunner.ScreenPoint reads it
			// for objects on the HUD layers, so it must be set before any tap.
			input.hud_Camera = hudCam;
			// Each named set lists, space-separated, the touchable layer names defined just below;
			// "Dig", for example, allows HUD, HUDLower and WorldUI but not Bunny or Furniture.
			foreach ((string name, string layers) in new[]
			{
				("Normal", "HUD HUDLower WorldUI Collectible Bunny Furniture"), ("Dig", "HUD HUDLower WorldUI"),
				("Decorate", "HUD HUDLower WorldUI Furniture"), ("HUDOnly", "HUD HUDLower"),
				("SplashScreen", "HUD HUDSplashOnly SplashScreen"), ("NotMyDen", "HUD HUDLower WorldUI"),
			})
				input.touchLayerSets.Add(new TouchLayerSet { name = name, layerNames = layers.Split(' ') });
			// Each touchable layer name maps to one or more engine layer numbers; several names
			// share a number (HUD and HUDLower both map to 8), and Furniture covers two.
			foreach ((string name, int[] layers) in new[]
			{
				("HUD", new[] { 8 }), ("HUDLower", new[] { 8 }), ("HUDSplashOnly", new[] { 9 }), ("SplashScreen", new[] { 9 }),
				("WorldUI", new[] { 14 }), ("Collectible", new[] { 14 }), ("Bunny", new[] { 0 }), ("Furniture", new[] { 12, 13 }),
			})
				input.touchableLayerDefs.Add(new TouchableLayerDef { name = name, unityLayers = layers });

			// groupSounds is a Transform, which Add leaves unset, so an empty child is made for it
			// here.
			var audio = Child<AudioManager>(root, "AudioManager");
			audio.groupSounds = Obj("groupSounds", audio.transform).transform;
			var controller = Child<AudioController>(root, "AudioController");
			controller.AudioCategories = new[]
			{
				new AudioCategory { Name = "Music_world" }, new AudioCategory { Name = "Music_Shop_Interior" }, new AudioCategory { Name = "SFX" },
			};
			// Only these three singletons are listed, in this order: audio, input, then the HUD
			// camera.
			control.monoSingletonInitList = new List<MonoSingletonNoCreateMB> { audio, input, hudCamera };
			Child<TextureManager>(root, "TextureManager");

			// On the HUDSplash layer, so ScreenPoint resolves the splash's buttons through the HUD
			// camera; Link at depth 2 also fills the reference fields of the children it makes.
			var splash = Add<SplashScreen>(Obj("SplashScreen", root, HudCentre(10f), Layer("HUDSplash")));
			Link(splash, 2);
			// The HUD comes after the splash and its popups are built under the same root.
			Hud(root);
		}

		static void Hud(Transform root)
		{
			// At HudCentre(0), the manager's x minus HudX is half the HUD width and its y is half
			// the height; the code below uses these to reach the edges.
			var hud = Add<HUDManager>(Obj("HUDManager", root, HudCentre(0f), Layer("HUD")));
			hud.usesTouchLayerName = "HUD";
			var popups = new Dictionary<string, Popup>();
			// Entries that map to one object name share one popup: the four ModeBar inventory
			// entries all get a single Popup_ModeBar_Inventory, and popupList holds four items
			// told apart by option (SeedPacket, Furniture, Plant, Bunnies).
			foreach ((string name, Type type, string option) in Popups)
			{
				// The ModeBar inventory entries share one popup; the option picks its settings.
				string objectName = type == typeof(Popup_ModeBar_Inventory) ? "Popup_ModeBar_Inventory"
					: name == "Quest_Log" ? "Popup_Quest_Items" : name == "Bug_Log" ? "Popup_Bugs" : "Popup_" + name;
				if (!popups.TryGetValue(objectName, out Popup popup))
					popups[objectName] = popup = NewPopup(hud.transform, objectName, type);
				hud.popupList.Add(new HUDPopupItem { name = name, popupPrefab = popup, option = option, hidesUI = true, useModalBackdrop = true });
			}
			// Wire looks popups up by object name, so it runs only after every popup exists.
			Wire(popups);

			var modalBG = Child<TouchBlocker>(hud.transform, "modalPopupBG", new Vector3(0f, 0f, 50f));
			// The collider size works out to the full HUD width and height: with a 1024 x 768
			// resolution the centre is (1512, 384), giving 1024 x 768, so the backdrop blocks
			// touches over the whole screen.
			modalBG.GetComponent<BoxCollider>().size = new Vector3(2f * (hud.transform.position.x - HudX), 2f * hud.transform.position.y, 1f);
			modalBG.sprite = Child<exSprite>(modalBG.transform, "sprite");
			modalBG.gameObject.SetActive(false);
			hud.modalPopupBG = modalBG;
			// The local x of the left bar is 50 units in from the left edge, and the right bar's
			// is 50 in from the right; at a width of 1024 these are -462 and +462. Each button
			// sends Show:<popup entry> to the HUD manager.
			hud.leftButtons = HudButtons<HUD_LeftButtons>(hud, new Vector3(HudX + 50f - hud.transform.position.x, 0f, -2f),
				("questLogBtn", "Show:Quest_Log"), ("shopBtn", "Show:Shop"), ("bugLogBtn", "Show:Bug_Log"), ("buddyListBtn", "Show:Buddy_List"));
			hud.rightButtons = HudButtons<HUD_RightButtons>(hud, new Vector3(hud.transform.position.x - HudX - 50f, 0f, -2f),
				("foodBtn", "Show:ModeBar_Food"), ("bunnyBtn", "Show:ModeBar_Bunnies"), ("digBtn", "Show:ModeBar_Dig"), ("decorateBtn", "Show:ModeBar_Paint"));
			// Link skips fields that are already set, so it must run after the bars and backdrop
			// are assigned, or it would add duplicate children; it fills the rest, including the
			// two objects switched off next.
			Link(hud);
			hud.visitDenButtons.SetActive(false);
			hud.globalIconRejectDrag.SetActive(false);

			var topBar = Add<HUD_TopBar>(Obj("HUD_TopBar", hud.transform, new Vector3(0f, 360f, -2f)));
			Link(topBar, 2);
			// Add gives a collider only to Touchable components, so the name label gets one here
			// for taps and ScreenPoint.
			topBar.labelName.gameObject.AddComponent<BoxCollider>();
			// The top bar's settings button at the top right corner, and the camera button beside it.
			foreach ((string name, string action, float fromRight) in new[] { ("settingsBtn", "Show:Settings", 50f), ("screenshotBtn", "Show:Screenshot", 150f) })
			{
				Button b = Action(Child<Button>(topBar.transform, name), action, hud);
				// 2·x − HudX is the HUD's right edge, so at 1024 x 768 the settings button lands
				// at (1974, 738), 50 in from the right and 30 below the top, and the camera button
				// 100 further left.
				b.transform.position = new Vector3(2f * hud.transform.position.x - HudX - fromRight, 2f * hud.transform.position.y - 30f, -2f);
				b.registerAtStart = true;
			}

			// The debug button (DebugManager.objectDebug, kept from 2_Control) in the top left corner, above the popups' top row.
			Button debugButton = Action(MonoSingletonNoCreate<DebugManager>.instance.objectDebug.GetComponent<Button>(), "Show:Debug", hud);
			debugButton.transform.position = new Vector3(HudX + 45f, hud.transform.position.y + 290f, -2f);

			foreach ((string name, Type type) in new[]
			{
				("TutorialArrow1", typeof(TutorialArrow)), ("TutorialArrow2", typeof(TutorialArrow)), ("TutorialArrowPlot", typeof(TutorialArrow)),
				("EnergyProgressBar", typeof(ProgressBarFollow)), ("LevelProgressBar", typeof(ProgressBarFollow)),
				("ThoughtBubble", typeof(ThoughtBubbleFollow)), ("LevelUpBunny", typeof(LevelUpFollow)), ("EnergyIcon", typeof(EnergyIconFollow)),
				("DebugCurrentState", typeof(DebugStateBubbleFollow)),
			})
			{
				// Templates have no parent: each is registered as a prefab by its name and also
				// listed in templateList for the HUD to copy.
				Component template = Add(Obj(name), type);
				Link(template, 2);
				EngineHost.RegisterPrefab(name, template.gameObject);
				hud.templateList.Add(new HUDTemplateItem { name = name, templatePrefab = template.gameObject });
			}

			// The main menu's front: shown by MainMenuSceneControl when a save exists.
			var menu = Add<HUD_MainMenu_Buttons>(Obj("MainMenuButtons", hud.transform, new Vector3(0f, 0f, -2f)));
			menu.labelUser = Child<exSpriteFont>(menu.transform, "labelUser", new Vector3(0f, 60f, 0f));
			// ActionButton reuses a button already sending this action, or else makes buttonPlay
			// or buttonSwitchUser; either way the menu is its target.
			foreach (string action in new[] { "Play", "SwitchUser" })
				ActionButton(menu, action, menu).registerAtStart = true;
			menu.gameObject.SetActive(false);
			hud.sceneItemList.Add(new HUDSceneItem { name = "MainMenuButtons", scenePrefab = menu.gameObject });
		}

		/// <summary>
		/// Order matters: Link makes field buttons named by ActionOf, Finish Now is retargeted,
		/// then ActionButton reuses any button with a matching action before adding new ones, and
		/// closesParent is set last, over all buttons.
		/// </summary>
		static Popup NewPopup(Transform hud, string objectName, Type type)
		{
			var popup = (Popup)Add(Obj(objectName, hud), type);
			popup.usesTouchLayerName = "HUD";
			Link(popup, 2);
			// The Finish Now button (plant patch, breeding) asks for the confirmation.
			if (type.GetField("buttonFinishNow")?.GetValue(popup) is Button finish)
				Action(finish, "FinishNowConfirmation");
			// Every popup takes Popup.ButtonRelease's "Hide" but the conflict popup, which is left by a choice, and the web page,
			// left by its Close, which runs its close callback; the rest are its own actions.
			PopupActions.TryGetValue(type, out string actions);
			// A popup missing from PopupActions yields null, and "Hide " + null trims to just
			// "Hide". Popup_Breeding gets "Hide BreedStop FinishNowConfirmation", and the last of
			// these reuses buttonFinishNow.
			foreach (string action in (type == typeof(Popup_Conflicting_States) || type == typeof(Popup_HTML) ? actions : "Hide " + actions).Trim().Split(' '))
				ActionButton(popup, action);
			// Action resets closesParent to false, so only the pairs in ClosedByButton end up
			// true; Array.IndexOf matches the (type, action) tuple by value.
			foreach (Button b in popup.GetComponentsInChildren<Button>(true))
				b.closesParent = Array.IndexOf(ClosedByButton, (type, b.releaseAction)) >= 0;
			// A popup that follows a den object (Zone.showZonePopup) is a bubble over it: its buttons in rows of four above the object.
			if (objectName.StartsWith("Popup_Object_"))
			{
				int i = 0;
				foreach (Transform t in popup.transform)
					if (t.GetComponent<Touchable>() != null)
						t.localPosition = new Vector3(-135f + (i % 4) * 90f, 60f + (i++ / 4) * 50f, -1f);
			}
			// Popups start inactive and are shown through the HUD manager's popupList.
			popup.gameObject.SetActive(false);
			return popup;
		}

		static T HudButtons<T>(HUDManager hud, Vector3 pos, params (string field, string action)[] buttons) where T : HUD_Buttons
		{
			var bar = Add<T>(Obj(typeof(T).Name, hud.transform, pos));
			bar.usesTouchLayerName = "HUD";
			int i = 0;
			foreach ((string field, string action) in buttons)
			{
				// Buttons stack downward 80 apart from y 120: the fourth (i = 3) sits at −120.
				var b = Action(Child<Button>(bar.transform, field, new Vector3(0f, 120f - 80f * i++, 0f)), action, hud);
				// The field is looked up by its public name; a name T lacks makes GetField return
				// null and SetValue throw.
				typeof(T).GetField(field).SetValue(bar, b);
			}
			// Link runs after the named fields are set, so it only fills the bar's remaining
			// references.
			Link(bar, 2);
			return bar;
		}

		// Inspector links between popups and the settings of the ones that need more than the defaults.
		static void Wire(Dictionary<string, Popup> popups)
		{
			var newUser = (Popup_New_User)popups["Popup_MM_New_User_First_Start"];
			Add<SnapToScreenEdge>(newUser.gameObject);

			var category = (Popup_Store_Category)popups["Popup_ShopCategory"];
			((Popup_Store_Categories)popups["Popup_Shop"]).popupCategory = category;
			((Popup_Store_Buy_Item)popups["Popup_Store_Buy_Item"]).popupStoreCategory = category;

			// Add skips the automatic collider for popups, so the web page popup gets its own,
			// centred 20 units behind it.
			popups["Popup_HTML"].gameObject.AddComponent<BoxCollider>().center = new Vector3(0f, 0f, 20f);
			// The screenshot is shown on a quad.
			Add<MeshFilter>(((Popup_Screenshot)popups["Popup_Screenshot"]).quadIcon);
			// The dance floor's three speed levels; the rotation slider (100 long) on a row of its own over the bubble's buttons.
			foreach (string name in new[] { "Popup_Object_Furniture", "Popup_Object_Furniture_Wall", "Popup_Object_Furniture_DanceFloor" })
			{
				var edit = (Popup_Furniture_Edit)popups[name];
				edit.upgradeSpeedFills = new GameObject[3];
				for (int i = 0; i < 3; i++)
					edit.upgradeSpeedFills[i] = Obj("upgradeSpeedFill" + i, edit.upgradeSpeedButton.transform, new Vector3(-30f + 30f * i, -30f, 0f));
				Slider(edit.sliderRotation, edit.sliderRotation.sliderArrow, 100f);
				// y 160 is above the bubble's first two button rows (60 and 110) that NewPopup
				// laid out; the x offset of −50 is half the slider's length of 100.
				edit.sliderRotation.transform.localPosition = new Vector3(-50f, 160f, -1f);
				edit.sliderRotation.sliderArrow.localPosition = new Vector3(0f, 0f, -1f);
			}
			foreach (string name in new[] { "Popup_Generic_Dialog", "Popup_Bunny_Description", "Popup_OK_Dialog", "Popup_Warning",
				"Popup_No_OK_Dialog", "Popup_No_Button_Dialog", "Popup_Gift_From_Friend" })
				Link(Add<ResizeToLabel>(popups[name].gameObject));

			// Five days, as the server counts them; the amounts are the host's choice.
			var daily = (Popup_Daily_Bonus)popups["Popup_Daily_Bonus"];
			daily.dailyBonusItemTemplate = Prefab<Button_Daily_Bonus_Item>("DailyBonusItem").gameObject;
			for (int day = 1; day <= 5; day++)
				daily.bonusRewards.Add(new Popup_Daily_Bonus_Reward_Item { giveStars = day < 5 ? 25 * day : -1, giveGems = day < 5 ? -1 : 1, furnitureDefID = "-1" });

			var modeBar = (Popup_ModeBar_Inventory)popups["Popup_ModeBar_Inventory"];
			// These option names match the option column of the Popups table, which is how each
			// ModeBar entry selects its settings.
			modeBar.options = new[]
			{
				new Popup_ModeBar_Option { name = "SeedPacket", title = "Seeds", inventoryType = InventoryType.SeedPacket, emptyStoreCategory = "Seeds" },
				new Popup_ModeBar_Option { name = "Furniture", title = "Furniture", inventoryType = InventoryType.Furniture, emptyStoreCategory = "Furnishing", interactMode = InteractMode.Furniture },
				new Popup_ModeBar_Option { name = "Plant", title = "Food", inventoryType = InventoryType.Plant, emptyStoreCategory = "Food" },
				new Popup_ModeBar_Option { name = "Bunnies", title = "Bunnies", inventoryType = InventoryType.Bunny, emptyStoreCategory = "Bunnies" },
			};
			// List wiring comes last, after the other popup links and settings are in place.
			WireLists(popups);
		}

		// The list popups' button templates, pools and the store's categories.
		static partial void WireLists(Dictionary<string, Popup> popups);
	}
}
