// Stands in for the scene file 5_Main's garden and den furnishing: plant patches, plant, seed packet and
// furniture prefabs, gems and bugs.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>World x of each plant patch on the ground above row 0, right of where the tutorial's portal drops Peck
		/// (x 14) and the first in the portal's view; the last one starts overgrown.</summary>
		public static readonly float[] PlantPatchX = { 16f, 18f, 20f, 22f };

		static partial void WireGarden(Transform root, Zone zone)
		{
			// Plant patches: shared templates, then one patch per slot with its own locators and plant spots.
			var seedButton = Template<Button_Seed>("PlantPatch_SeedButton", b => Clips(b.gameObject.AddComponent<Animation>(), "seedButton_In", "seedButton_Idle"));
			var sign = Template<Sign>("PlantPatch_Sign", s => s.iconLoader = Child<TextureLoader>(s.transform, "iconLoader"));
			var tag = Template<HarvestNotifyButton>("PlantPatch_HarvestTag", h =>
			{
				h.rotateGroup = Obj("rotateGroup", h.transform).transform;
				h.icon = Child<exSprite>(h.rotateGroup, "icon");
			});
			GameObject highlight = Template("PlantPatch_Highlight"), overgrowth = Template("PlantPatch_Overgrowth"), fx = Template("FX_ReadyToPick");
			zone.plantPatchesGroup.localPosition = Vector3.zero;
			for (int i = 0; i < PlantPatchX.Length; i++)
			{
				GameObject go = Obj("PlantPatch" + (i + 1), zone.plantPatchesGroup, new Vector3(PlantPatchX[i], 0.5f, 0f), 14);
				var offscreen = go.AddComponent<OffscreenTag>();
				offscreen.spriteTagPrefab = tag.gameObject;
				var patch = Add<PlantPatch>(go);
				patch.state = i < PlantPatchX.Length - 1 ? PlantPatchCurrentState.Clear : PlantPatchCurrentState.Overgrown;
				patch.seedButton = seedButton.gameObject;
				patch.seedButtonLocator = Obj("seedButtonLocator", go.transform, new Vector3(0f, 1f, 0f)).transform;
				patch.highlightPrefab = highlight;
				patch.overGrownPrefab = overgrowth;
				patch.signPrefab = sign.gameObject;
				patch.signPos = Obj("signPos", go.transform, new Vector3(-0.6f, 0f, 0f));
				patch.FXReadyToPickPrefab = fx;
				patch.FXReadyToPickPos = Obj("FXReadyToPickPos", go.transform, new Vector3(0f, 1f, 0f));
				patch.weedGrowthTimeRange = new Vector2(60f, 120f);
				// plantSpotArray[n - 1] holds the spots for a plant that grows n at a time.
				patch.plantSpotArray = new PlantPatchSpot[3];
				for (int n = 1; n <= 3; n++)
				{
					patch.plantSpotArray[n - 1] = new PlantPatchSpot { plantSpots = new Transform[n] };
					for (int s = 0; s < n; s++)
						patch.plantSpotArray[n - 1].plantSpots[s] = Obj("Spot" + n + "_" + s, go.transform, new Vector3((s - (n - 1) / 2f) * 0.4f, 0f, 0f)).transform;
				}
			}
			var tutorial = root.Find("TutorialManager").GetComponent<TutorialManager>();
			// The den's first patch, not a patch of its own.
			Object.DestroyImmediate(tutorial.tutorialFSM.firstPatch.gameObject);
			tutorial.tutorialFSM.firstPatch = zone.plantPatchesGroup.GetChild(0).GetComponent<PlantPatch>();

			// The market on the ground left of the den, in the tutorial's market view (FSMTutorial.marketCamLoc): tapped, it
			// opens the shop.
			var market = Add<StoreButton>(Obj("Market", root, new Vector3(1f, 1.5f, 0f), 14));
			market.touchUsingHUDCamera = false;
			market.GetComponent<BoxCollider>().size = new Vector3(1.6f, 1.6f, 1f);
			foreach (GameObject linked in new[] { tutorial.tutorialFSM.storeModel, tutorial.tutorialFSM.storeModelButton, tutorial.storeModelButton })
				Object.DestroyImmediate(linked);
			tutorial.tutorialFSM.storeModel = tutorial.tutorialFSM.storeModelButton = tutorial.storeModelButton = market.gameObject;

			// Veggies (VeggieChart InGamePrefab, GrowingPlantPrefab): a Plant with its mesh, alive and dead parts.
			foreach (string name in new[] { "Carrot", "Lettuce", "Carrot_Growing", "Lettuce_Growing" })
				Template<Plant>(name, p =>
				{
					p.plantMesh = Obj("plantMesh", p.transform);
					Obj("Alive", p.plantMesh.transform);
					Obj("Dead", p.plantMesh.transform);
				});
			var items = root.Find("ItemData").GetComponent<ItemData>();
			items.seedPacketInGamePrefab = Template<SeedPacketDragObject>("SeedPacket").gameObject;

			// Furniture (FurnitureChart InGamePrefab; DanceFloor is the den's). Mines take a 2x2 footprint.
			foreach (string name in new[] { "GemDig", "Mine", "Egg", "MiniTrampoline", "Bed", "Lamp" })
				FurniturePrefab(name, name == "Egg" ? typeof(Egg) : typeof(Furniture), name == "GemDig" || name == "Mine");

			// A Gem Dig pocket buried in the first dig layer at the first start; the loose gems GemSpawner drops.
			var gemDigs = root.Find("GemDigSpawner").GetComponent<GemDigSpawner>();
			// At (4.5, -4.5), inside the den the tutorial digs, where FSMTutorial.getGemDigTransform looks for it.
			gemDigs.gemDigItems.Add(new GemDigItem { furnitureDefID = "0x512bd78f001c0210", layer = 0, startX = 4, startY = 5, xRange = 0, yRange = 0 });
			var gems = root.Find("GemSpawner").GetComponent<GemSpawner>();
			gems.gems = new[] { Template<Collectible>("Gem_1", g => GemSetup(g, 1)).gameObject, Template<Collectible>("Gem_5", g => GemSetup(g, 5)).gameObject };

			// Bugs crawl in the undug rock; BugData.bugPrefab is what BugSpawner copies.
			var bugMesh = Template("Bug_Mesh");
			var body = Obj("Body", bugMesh.transform);
			body.AddComponent<MeshRenderer>();
			Clips(body.AddComponent<Animation>(), "base_feet", "base_antenna");
			root.Find("BugData").GetComponent<BugData>().bugPrefab = Template<FSMBug>("Bug", b =>
			{
				b.meshPrefab = bugMesh;
				b.moveToPointTime = 1f;
				b.moveToPointDelayTimeMin = 2f;
				b.moveToPointDelayTimeMax = 5f;
				b.fxBugCollect = "Bunny_Dust_Cloud";
				b.gameObject.AddComponent<SimpleStateMachine>();
				b.touchUsingHUDCamera = false;
			}).gameObject;
			root.Find("BugSpawner").GetComponent<BugSpawner>().spawnEvery = 30f;
		}

		// A prefab without Link: drag objects and bugs find the zone themselves, a linked child Zone would shadow it.
		static T Template<T>(string name, System.Action<T> setup = null) where T : Component
		{
			T c = Add<T>(Obj(name));
			setup?.Invoke(c);
			EngineHost.RegisterPrefab(name, c.gameObject);
			return c;
		}

		static void Clips(Animation anim, params string[] clips)
		{
			foreach (string clip in clips)
				anim.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
		}

		static GameObject Template(string name)
		{
			GameObject go = Obj(name);
			EngineHost.RegisterPrefab(name, go);
			return go;
		}

		static void GemSetup(Collectible gem, int value)
		{
			gem.gemValue = value;
			gem.usesTouchLayerName = "Collectible";
			gem.gameObject.layer = 14;
		}

		// A piece's collider: its front where a tap meets it (z -0.5), deep enough behind for the ray that a bunny dragged
		// over it casts down at FSMBunny.furnitureDepth (z 2).
		static void FurnitureCollider(Component piece, float width, float height)
		{
			var box = piece.GetComponent<BoxCollider>();
			box.size = new Vector3(width, height, 5f);
			box.center = new Vector3(0f, 0f, 2f);
		}

		static void FurniturePrefab(string name, System.Type type, bool mine)
		{
			var f = (Furniture)Add(Obj(name, null, default, 12), type);
			f.usesTouchLayerName = "Furniture";
			f.touchUsingHUDCamera = false;
			f.draggable = true;
			// Clear of the floor collider at the bottom of the tile (top at y -0.387), which a drop may not overlap.
			FurnitureCollider(f, mine ? 1.8f : 0.9f, mine ? 1.8f : 0.76f);
			f.furnitureMesh = Template(name + "_Mesh");
			f.furnitureMesh.AddComponent<MeshRenderer>();
			f.interactive = true;
			// A rigid body, still here (no physics runs); the bunny's pose on the piece: a static one (FSMBunny.GetAnimTime) or a
			// clip of its body.
			Add<Rigidbody>(f.gameObject);
			var node = Obj("InteractNode", f.transform).transform;
			string pose = mine ? "gem" : name == "Bed" ? "sleep" : name == "Lamp" ? "read" : name == "Egg" ? "sit" : "";
			f.interactNodes = new[] { new FurnitureInteractNode { interactNode = node, isActive = true, anims = new[] { new FurnitureInteractNodeAnim { staticAnim = pose, anim = "hop" } } } };
			if (mine)
			{
				f.isAMine = true;
				f.mineSparkly = Template(name + "_Sparkly");
				f.mineGemSpawnsLocator = Obj("mineGemSpawnsLocator", f.transform).transform;
				for (int i = 1; i <= 4; i++)
					Obj("Chunk" + i, f.mineSparkly.transform);
				var spawns = Add<MineGemSpawns>(Obj(name + "_GemSpawns"));
				var list = new List<ParticleSystem>();
				for (int i = 0; i < 8; i++)
					list.Add(Child<ParticleSystem>(spawns.transform, "GemSpawn" + i));
				spawns.gemSpawns = list.ToArray();
				EngineHost.RegisterPrefab(spawns.name, spawns.gameObject);
				f.mineGemSpawns = spawns.gameObject;
			}
			EngineHost.RegisterPrefab(name, f.gameObject);
		}
	}
}
