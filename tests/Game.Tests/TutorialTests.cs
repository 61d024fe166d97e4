using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>A first launch with the tutorial on, run until fully loaded.</summary>
	public sealed class TutorialGame : JobGame
	{
		public TutorialGame() : base(false, false)
		{
		}
	}

	/// <summary>The tutorial (FSMTutorial) driven to its end as a player drives it, by the guide's prompts: its dialogs
	/// answered with OK, the bunny, the card's rename button, the shovel and the den tiles, the garden patch and its
	/// Finish Now, the Gem Dig, the goal log, the market, the dance floor and the egg tapped; the seeds, the carrots,
	/// the dance floor and the trampoline dragged off the bars, the bunnies lifted onto the Gem Dig, the floor and the
	/// trampoline.</summary>
	public class TutorialTests : IClassFixture<TutorialGame>
	{
		const string MeetPeck = "0x512bd78f001c02b9", NameBunny = "0x512bd78f001c02ba", DigDen = "0x512bd78f001c02bb";
		readonly TutorialGame _game;

		public TutorialTests(TutorialGame game) => _game = game;

		static FSMTutorial Fsm => TutorialManager.instance.tutorialFSM;
		static string State => Fsm.GetComponent<SimpleStateMachine>().GetCurrentState().Replace(" ", "");
		static bool Done(string quest) => MonoSingleton<QuestData>.instance.IsQuestComplete(quest);

		static void Tap(GameObject go) => GameStart.Tap(go);

		// A touch on the den tile (x, row y), seen by the den camera.
		static void TapTile(Vector2 tile)
		{
			Vector3 p = MonoSingletonNoCreate<Camera_Underground>.instance.cam.WorldToScreenPoint(new Vector3(tile.x, -tile.y, 0f));
			EngineHost.Touch(new Vector2(p.x, p.y));
			HostRunner.Run(0.1f, false);
		}

		static GameObject ChildOf(Component popup, string name) =>
			Array.Find(popup.GetComponentsInChildren<Transform>(true), t => t.name == name).gameObject;

		// Steps frames until done(), answering the guide's dialogs with OK and closing the bonus and level-up popups.
		static bool Play(Func<bool> done, float seconds)
		{
			for (int frames = (int)(seconds / HostRunner.FrameTime); !done(); frames--)
			{
				if (frames <= 0)
					return false;
				// The guide's dialog, and the level-up popup, come up from the queue, over the active popup or as it.
				Popup dialog = Array.Find(new[] { "Daily_Bonus", "Level_Up", "Quest_Complete" }, n => GameStart.Shown(n)) is string n ? GameStart.Popup(n) : null;
				if (GameStart.Shown("Tutorial_Dialog"))
					Tap(ChildOf(GameStart.Popup("Tutorial_Dialog"), "buttonOK"));
				else if (dialog != null)
					Tap(ChildOf(dialog, "buttonHide"));
				else
					HostRunner.Frame(false);
			}
			return true;
		}

		// The arrow on the decorate button, then on the decorate bar's furniture button: the piece dragged off the furniture
		// bar to the den point.
		static void PlaceFromFurnitureBar(string defName, Vector3 at)
		{
			Assert.True(Play(() => Fsm.arrow.follow2DTransform == HUDManager.instance.rightButtons.decorateBtn.transform && Fsm.arrow.gameObject.activeSelf, 10f));
			Assert.True(GameStart.Tap("decorateBtn"));
			Assert.True(Play(() => Fsm.arrow.follow2DTransform == Fsm.popupModeBarPaint.furnitureButton.transform, 3f));
			GameStart.Tap(Fsm.popupModeBarPaint.furnitureButton.gameObject);
			HostRunner.Run(0.6f, false);
			GardenGame.Drag(GardenGame.HudScreen(GardenGame.BarButton(defName).transform), GardenGame.WorldScreen(at));
		}

		[Fact]
		public void TheTutorialRunsFromThePortalToItsEndByTouches()
		{
			_game.AssertLoaded();
			string log = GameStart.Capture(() =>
			{
				Assert.True(TutorialManager.instance.tutorialMode);
				// The portal drops Peck and counts the first quest; the state holds 8 seconds.
				Assert.True(Play(() => State == "NameBunny", 15f), "state " + State);
				Assert.True(Done(MeetPeck));
				Assert.Equal(1, Zone.instance.bunniesGroup.childCount);
				Transform peck = Zone.instance.bunniesGroup.GetChild(0);
				Assert.Equal(DenGame.PeckDef, peck.GetComponent<FSMBunny>().itemDef.defID);

				// Two dialogs, then the arrow on the bunny: tap it, then the card's rename button, then type.
				Assert.True(Play(() => Fsm.arrow.follow3DTransform == peck, 10f));
				GameStart.Tap(peck.name);
				Assert.True(Play(() => Fsm.popupBunnyActions.shown, 2f));
				Assert.True(Play(() => Fsm.arrow.follow2DTransform == Fsm.popupBunnyActions.buttonNameEdit.transform, 2f));
				Tap(Fsm.popupBunnyActions.buttonNameEdit.gameObject);
				Assert.True(Play(() => Fsm.popupBunnyName.shown, 2f));
				Assert.True(HostRunner.Type("Peck"));
				Assert.True(Play(() => Done(NameBunny), 2f));
				Assert.Equal("Peck", peck.name);

				// The den: the arrow points at the shovel; the dig bar opens with Go and Cancel off.
				Assert.True(Play(() => State == "DigDenBegin", 10f), "state " + State);
				Assert.True(Play(() => Fsm.arrow.follow2DTransform == HUDManager.instance.rightButtons.digBtn.transform, 5f));
				GameStart.Tap("digBtn");
				Popup_ModeBar_Digging bar = Fsm.popupDigging;
				Assert.True(Play(() => bar.shown && bar.buttonGo.disabled && SequentialPopupManager.instance.IsInactive(), 5f));
				Assert.True(bar.buttonCancel.disabled);

				// Go comes on only once every marked tile is tagged, and goes off again when one is untagged.
				List<Vector2> den = Fsm.initialDenTiles;
				for (int i = 0; i < den.Count - 1; i++)
					TapTile(den[i]);
				Assert.True(bar.buttonGo.disabled);
				TapTile(den[den.Count - 1]);
				Assert.Equal(den.Count, Zone.instance.digTiles.Count);
				Assert.False(bar.buttonGo.disabled);
				TapTile(den[0]);
				Assert.True(bar.buttonGo.disabled);
				TapTile(den[0]);
				Assert.False(bar.buttonGo.disabled);

				// Go sends the dig off; closing the bar counts the quest and the tutorial waits for Peck to tire.
				Tap(bar.buttonGo.gameObject);
				Assert.True(Play(() => Done(DigDen), 3f));
				Assert.True(Play(() => State == "OutOfEnergy", 5f), "state " + State);
				// Peck digs until tired (under 1 energy), falls asleep, and the guide moves on to the garden.
				FSMBunny fsmPeck = peck.GetComponent<FSMBunny>();
				Assert.True(Play(() => State == "PlantCarrot", 60f), "state " + State + ", Peck " + DenGame.State(fsmPeck) + " at " + peck.position);
				Assert.True(fsmPeck.energy < 1f);
				Assert.Equal("Sleep", DenGame.State(fsmPeck));
				Assert.True(Fsm.initialDenTiles.FindAll(t => Zone.instance.GetTile((int)t.x, (int)t.y).digState == DigStateEnum.Rough).Count >= 6);

				// The camera glides to the portal view; once there, the arrow on the first patch: tap it, then drag
				// the carrot seeds from the bar onto it (a drop point taken while the camera still moves misses it).
				PlantPatch patch = Fsm.firstPatch;
				Camera_Underground cam = Camera_Underground.instance;
				Assert.True(Play(() => Fsm.arrow.follow3DTransform == patch.transform && Vector3.Distance(cam.parentTransform.position, cam.gameControlledPos) < 0.05f, 10f));
				Assert.True(GameStart.Tap(patch.name));
				Assert.True(Play(() => Fsm.popupInventory.shown && Fsm.popupInventory.managerOption == "SeedPacket", 3f));
				Button_Inventory seeds = GardenGame.BarButton("CarrotSeeds");
				Assert.True(Play(() => Fsm.arrow.follow2DTransform == seeds.transform, 3f));
				// The bar slides up from below the screen.
				HostRunner.Run(0.6f, false);
				GardenGame.Drag(GardenGame.HudScreen(seeds.transform), GardenGame.WorldScreen(patch.transform.position));
				Assert.Equal(PlantPatchCurrentState.GrowingPlant, patch.state);
				Assert.True(Play(() => State == "PickCarrot", 5f), "state " + State);

				// The arrow on the patch again: tapping it opens the patch popup, whose Finish Now button the arrow
				// then points at; the stars finish the growing and a tap on the grown patch picks the carrots.
				Assert.True(Play(() => Fsm.arrow.follow3DTransform == patch.transform, 5f));
				Assert.True(GameStart.Tap(patch.name));
				Assert.True(Play(() => Fsm.arrow.follow2DTransform == Fsm.popupPlantPatch.buttonFinishNow.transform, 3f));
				Tap(Fsm.popupPlantPatch.buttonFinishNow.gameObject);
				Assert.True(Play(() => Fsm.popupConfirmFinishWithStars.shown, 3f));
				GameStart.Press(Fsm.popupConfirmFinishWithStars, "Yes");
				Assert.Equal(PlantPatchCurrentState.FullGrownPlant, patch.state);
				Assert.True(GameStart.Tap(patch.name));
				Assert.Equal(PlantPatchCurrentState.Clear, patch.state);
				Assert.True(Play(() => State == "FeedCarrot", 5f), "state " + State);
				Assert.Contains(PlayerData.instance.inventoryItemList, item => item.itemDef.defID == "0x512bd78f001c0120");

				// Back in the den, the arrow on the food button, then on the carrots in the food bar: dragged onto Peck.
				Assert.True(Play(() => Fsm.arrow.follow2DTransform == HUDManager.instance.rightButtons.foodBtn.transform && Vector3.Distance(cam.parentTransform.position, cam.gameControlledPos) < 0.05f, 10f));
				GameStart.Tap("foodBtn");
				Assert.True(Play(() => Fsm.popupInventory.shown && Fsm.popupInventory.managerOption == "Plant", 3f));
				Button_Inventory carrots = GardenGame.BarButton("Carrot");
				Assert.True(Play(() => Fsm.arrow.follow2DTransform == carrots.transform, 3f));
				HostRunner.Run(0.6f, false);
				GardenGame.Drag(GardenGame.HudScreen(carrots.transform), GardenGame.WorldScreen(peck.position));
				Assert.Equal("Eat Food From Drag", DenGame.State(fsmPeck));
				Assert.True(Done("0x512bd78f001c02bf"));
				Assert.True(Play(() => State == "DigDenEnd", 5f), "state " + State);

				// Peck digs the rest of the den, which uncovers the Gem Dig; the arrow points at it: Peck is lifted onto it.
				Assert.True(Play(() => State == "InteractGemDig", 120f), "state " + State + ", Peck " + DenGame.State(fsmPeck));
				Furniture gemDig = Zone.instance.furnitureGroup.Find("Gem Dig").GetComponent<Furniture>();
				Assert.True(Play(() => Fsm.arrow.follow3DTransform == gemDig.transform && Vector3.Distance(cam.parentTransform.position, cam.gameControlledPos) < 0.05f, 10f));
				DenGame.DragOnto(fsmPeck, gemDig);
				Assert.True(Play(() => State == "GemCollect", 5f), "state " + State + ", Peck " + DenGame.State(fsmPeck) + " " + JobGame.ShownPopups());

				// Peck mines; once a gem is in, the arrow says to tap the gems: the Gem Dig's popup's Collect pays them.
				Assert.True(Play(() => Fsm.arrow.follow3DTransform == gemDig.transform && Fsm.arrow.gameObject.activeSelf, 60f), "state " + State + ", gems " + gemDig.currentGems);
				int gems = PlayerData.instance.gems;
				// On the mine beside Peck: a tap on a working bunny does nothing until the tutorial is done.
				Vector2 sp = GameStart.WorldScreen(new Vector3(gemDig.collider.bounds.min.x + 0.3f, gemDig.collider.bounds.max.y - 0.3f, gemDig.collider.bounds.min.z));
				EngineHost.TouchDown(sp); HostRunner.Frame(false);
				string dbg = "sp " + sp + " cam " + cam.parentTransform.position + " mine " + gemDig.collider.bounds.center + " layer " + gemDig.gameObject.layer + " reg " + MonoSingletonNoCreate<InputManager>.instance.GetTouchableLayerDef("Furniture").touchables.Contains(gemDig) + " mode " + Zone.instance.interactMode + " dugout " + gemDig.IsMineDugOut() + " enabled " + gemDig.collider.enabled;
				foreach (TouchableLayerDef d in MonoSingletonNoCreate<InputManager>.instance.touchableLayerDefs) foreach (Touchable t in d.touchables) if (t != null && t.isDown) dbg += " DOWN " + t.name;
				var lset = (TouchLayerSet)typeof(InputManager).GetField("activeTouchLayerSet", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(MonoSingletonNoCreate<InputManager>.instance);
				dbg += " set " + lset.name;
				EngineHost.TouchUp(sp);
				Assert.True(Play(() => JobGame.Shown("Object_Furniture_Interact"), 2f), JobGame.ShownPopups() + dbg);
				JobGame.Press("Object_Furniture_Interact", "Collect");
				Assert.True(PlayerData.instance.gems > gems);

				// The portal brings a Cactus bunny, who walks into the den; the guide talks, then points at the goal log.
				Assert.True(Play(() => State == "QuestLog", 40f), "state " + State + " " + JobGame.ShownPopups());
				Assert.True(Play(() => Fsm.arrow.follow2DTransform == HUDManager.instance.leftButtons.questLogBtn.transform && SequentialPopupManager.instance.IsInactive(), 5f));
				Assert.True(GameStart.Tap("questLogBtn"));
				Assert.True(JobGame.Shown("Quest_Log"));
				// The guide's word about the first goal takes the log's place.
				Assert.True(Play(() => State == "PlantCarrot2", 10f), "state " + State + " " + JobGame.ShownPopups());

				// More carrots: the patch again, the seeds dragged onto it, grown, picked.
				Assert.True(Play(() => Fsm.arrow.follow3DTransform == patch.transform && Vector3.Distance(cam.parentTransform.position, cam.gameControlledPos) < 0.05f, 10f));
				Assert.True(GameStart.Tap(patch.name));
				Assert.True(Play(() => Fsm.popupInventory.shown && Fsm.popupInventory.managerOption == "SeedPacket", 3f));
				HostRunner.Run(0.6f, false);
				GardenGame.Drag(GardenGame.HudScreen(GardenGame.BarButton("CarrotSeeds").transform), GardenGame.WorldScreen(patch.transform.position));
				Assert.Equal(PlantPatchCurrentState.GrowingPlant, patch.state);
				Assert.True(Play(() => patch.state == PlantPatchCurrentState.FullGrownPlant, 60f));
				Assert.True(GameStart.Tap(patch.name));
				Assert.True(Play(() => State == "HowToShop", 10f), "state " + State + " " + JobGame.ShownPopups());

				// Shopping: the market in the den's view, the furnishing shelf, the dance floor, Buy.
				Assert.True(Play(() => Fsm.arrow.follow3DTransform == Fsm.storeModel.transform && Fsm.arrow.gameObject.activeSelf, 10f));
				Assert.True(GameStart.Tap("Market"));
				Assert.True(Play(() => JobGame.Shown("Shop"), 2f), JobGame.ShownPopups());
				JobGame.Press("Shop", "Furnishing");
				var shelf = (Popup_Store_Category)JobGame.Popup("ShopCategory");
				Assert.True(Play(() => Fsm.arrow.gameObject.activeSelf && Fsm.arrow.follow2DTransform != null && Fsm.arrow.follow2DTransform.parent == shelf.scroller.buttonsGroup, 10f));
				GameStart.Tap(Fsm.arrow.follow2DTransform.gameObject);
				Assert.True(Play(() => JobGame.Shown("Store_Buy_Item"), 2f), JobGame.ShownPopups());
				JobGame.Press("Store_Buy_Item", "Buy");
				Assert.True(Play(() => State == "FindFurnitureInventory", 10f), "state " + State + " " + JobGame.ShownPopups());

				// Back in the den: the dance floor onto the den's floor beside the Gem Dig.
				PlaceFromFurnitureBar("DanceFloor", new Vector3(2f, -5f, 0f));
				DanceFloor danceFloor = Assert.Single(Zone.instance.furnitureGroup.GetComponentsInChildren<DanceFloor>());
				Assert.True(Play(() => State == "StartBreeding", 10f), "state " + State + " " + JobGame.ShownPopups());

				// A new goal in the log; then Peck and the Cactus bunny lifted onto the dance floor, and its Breed Start.
				Assert.True(Play(() => Fsm.arrow.follow2DTransform == HUDManager.instance.leftButtons.questLogBtn.transform && SequentialPopupManager.instance.IsInactive(), 10f));
				Assert.True(GameStart.Tap("questLogBtn"));
				Assert.True(Play(() => Fsm.arrow.follow3DTransform == danceFloor.transform && Fsm.arrow.gameObject.activeSelf && SequentialPopupManager.instance.IsInactive(), 20f), "state " + State + " " + JobGame.ShownPopups());
				FSMBunny cactus = Zone.instance.bunniesGroup.GetComponentsInChildren<FSMBunny>().First(b => b != fsmPeck);
				foreach (FSMBunny dancer in new[] { fsmPeck, cactus })
					DenGame.DragOnto(dancer, danceFloor);
				Assert.Equal(2, danceFloor.InteractCount());
				Assert.True(Play(() => Fsm.arrow.follow3DTransform == danceFloor.transform && Fsm.arrow.gameObject.activeSelf && SequentialPopupManager.instance.IsInactive(), 10f), JobGame.ShownPopups());
				Assert.True(GameStart.Tap(danceFloor.name));
				Assert.True(Play(() => JobGame.Shown("Object_BreedStart"), 2f), JobGame.ShownPopups());
				JobGame.Press("Object_BreedStart", "BreedStart");
				Assert.True(Play(() => State == "FinishBreeding", 10f), "state " + State + " " + JobGame.ShownPopups());

				// The floor's breeding popup, its Finish Now paid with stars: an egg, tapped until it hatches.
				Assert.True(Play(() => Fsm.arrow.follow3DTransform == danceFloor.transform && Fsm.arrow.gameObject.activeSelf, 10f));
				Assert.True(GameStart.Tap(danceFloor.name));
				Assert.True(Play(() => Fsm.arrow.follow2DTransform == ((Popup_Breeding)JobGame.Popup("Object_Breeding")).buttonFinishNow.transform, 5f), JobGame.ShownPopups());
				Tap(((Popup_Breeding)JobGame.Popup("Object_Breeding")).buttonFinishNow.gameObject);
				Assert.True(Play(() => Fsm.popupConfirmFinishWithStars.shown, 3f));
				GameStart.Press(Fsm.popupConfirmFinishWithStars, "Yes");
				Assert.True(Play(() => State == "BabyBunny", 10f), "state " + State + " " + JobGame.ShownPopups());
				Assert.True(Play(() => Fsm.arrow.follow3DTransform == danceFloor.transform && Fsm.arrow.gameObject.activeSelf && SequentialPopupManager.instance.IsInactive(), 10f));
				Egg egg = danceFloor.GetComponentInChildren<Egg>() ?? (Egg)UnityEngine.Object.FindObjectOfType(typeof(Egg));
				for (int i = 0; i < 3 && !JobGame.Shown("Bunny_Birth"); i++)
					Assert.True(GameStart.Tap(egg.gameObject.name));
				Assert.True(Play(() => JobGame.Shown("Bunny_Birth"), 3f), JobGame.ShownPopups());
				JobGame.Press("Bunny_Birth", "Hide");
				Assert.True(Play(() => State == "GetGiftFromPeck", 10f), "state " + State + " " + JobGame.ShownPopups());

				// Peck's gift, a trampoline, comes after his word; closed, it is in the inventory.
				Assert.True(Play(() => JobGame.Shown("Gift"), 10f), "state " + State + " " + JobGame.ShownPopups());
				JobGame.Press("Gift", "Hide");
				Assert.True(Play(() => State == "DigAnotherRoom", 10f), "state " + State + " " + JobGame.ShownPopups());
				Assert.Contains(PlayerData.instance.inventoryItemList, item => item.itemDef.defID == FurnitureDefIds.MINI_TRAMP);

				// A room for it: the goal log, the shovel, the room's tiles tapped, Go; the bunnies dig it out.
				Assert.True(Play(() => Fsm.arrow.follow2DTransform == HUDManager.instance.leftButtons.questLogBtn.transform && SequentialPopupManager.instance.IsInactive(), 10f));
				Assert.True(GameStart.Tap("questLogBtn"));
				Assert.True(Play(() => Fsm.arrow.follow2DTransform == HUDManager.instance.rightButtons.digBtn.transform && Fsm.arrow.gameObject.activeSelf && SequentialPopupManager.instance.IsInactive(), 10f), "state " + State + " " + JobGame.ShownPopups());
				GameStart.Tap("digBtn");
				Assert.True(Play(() => bar.shown && SequentialPopupManager.instance.IsInactive() && Vector3.Distance(cam.parentTransform.position, cam.gameControlledPos) < 0.05f, 10f), JobGame.ShownPopups());
				foreach (Vector2 tile in Fsm.digRoomTiles)
					TapTile(tile);
				Assert.True(Play(() => !bar.buttonGo.disabled, 2f));
				Tap(bar.buttonGo.gameObject);
				Assert.True(Play(() => State == "PlaceTramp", 120f), "state " + State + " " + JobGame.ShownPopups());

				// The trampoline into the new room.
				PlaceFromFurnitureBar("MiniTrampoline", new Vector3(10f, -5f, 0f));
				Furniture tramp = Zone.instance.furnitureGroup.GetComponentsInChildren<Furniture>().Single(f => f.itemDef.defID == FurnitureDefIds.MINI_TRAMP);
				Assert.True(Play(() => State == "InteractTramp", 10f), "state " + State + " " + JobGame.ShownPopups());

				// A bunny lifted onto it; the guide says goodbye and the tutorial is done.
				Assert.True(Play(() => Fsm.arrow.follow3DTransform == tramp.transform && SequentialPopupManager.instance.IsInactive(), 10f));
				DenGame.DragOnto(fsmPeck, tramp);
				Assert.True(Play(() => State == "Finish", 20f), "state " + State + " " + JobGame.ShownPopups());
				Assert.True(TutorialManager.instance.IsMainTutorialCompleted());
				// The den is the player's: the HUD's buttons work, the shop opens.
				Assert.True(GameStart.Tap("shopBtn"));
				Assert.True(JobGame.Shown("Shop"), JobGame.ShownPopups());
			});
			JobGame.AssertNoException(log);
			// The chew effect of the carrots Peck ate is in the FX list.
			Assert.DoesNotContain("Not found", log);
		}
	}

	/// <summary>TutorialManager.init with skipTutorial set: the tutorial's quests are marked done and a new
	/// player is bumped to level 4 with 1000 gems.</summary>
	public class TutorialSkipTests
	{
		[Fact]
		public void SkipCompletesTutorialQuestsAndBumpsToLevelFour()
		{
			string dataPath = Path.Combine(Path.GetTempPath(), "tut-skip-" + Guid.NewGuid().ToString("N"));
			using var server = new GameServer(0, 0);
			server.Start();
			try
			{
				string log = GameStart.Capture(() =>
				{
					HostRunner.Start(dataPath, server);
					HostRunner.RunUntil(() => GameObject.Find("buttonName") != null, 20f);
					GameStart.Tap("buttonName");
					HostRunner.Type(GameStart.PlayerName);
					HostRunner.Tap("buttonPlay");
					HostRunner.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(TutorialManager)) != null, 20f, false);
					((TutorialManager)UnityEngine.Object.FindObjectOfType(typeof(TutorialManager))).skipTutorial = true;
					Assert.True(GameStart.RunUntilFullyLoaded());
					HostRunner.Run(1f, false);

					Assert.False(TutorialManager.instance.tutorialMode);
					Assert.False(TutorialManager.instance.tutorialMachine.enabled);
					foreach (QuestDef q in MonoSingleton<QuestData>.instance.questDefs)
						if (q.defName.StartsWith("Tutorial"))
							Assert.True(q.isCompleted && q.isCollected, q.defName);
					Assert.True(TutorialManager.instance.IsEntireTutorialCompleted());
					Assert.Equal(4, PlayerData.instance.level);
					Assert.True(PlayerData.instance.gems >= 1000);
					Assert.Equal(0, Zone.instance.bunniesGroup.childCount);
				});
				Assert.DoesNotContain("Exception", log);
			}
			finally
			{
				HostRunner.Stop();
				try
				{
					Directory.Delete(dataPath, true);
				}
				catch (IOException)
				{
				}
			}
		}
	}
}
