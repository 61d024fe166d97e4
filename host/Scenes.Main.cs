// Stands in for the scene file 5_Main: the den (zone, camera, data objects) and the prefabs scripts load by name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void MainScene()
		{
			Transform root = Obj("Main").transform;
			var control = Add<MainSceneControl>(root.gameObject);

			// The game camera rig: Camera_Underground moves parentTransform, the camera looks down +z at the den.
			Transform rig = Obj("GameCameraRig", root, new Vector3(0f, -4f, -4f)).transform;
			GameObject camObject = Obj("GameCamera", rig);
			// Perspective: a pinch moves the rig nearer or farther (Camera_Underground.Zoom); Dig and Fill turn it orthographic.
			var cam = Add<Camera>(camObject);
			camObject.tag = "MainCamera";
			var underground = Add<Camera_Underground>(camObject);
			underground.parentTransform = rig;
			underground.cam = cam;
			underground.camTrans = camObject.transform;
			underground.listenerTrans = Obj("Listener", rig).transform;
			underground.artTopLevelObject = Obj("ArtTopLevel", root).transform;
			var furniture = Child<FurnitureControl>(root, "FurnitureControl");
			control.monoSingletonInitList = new List<MonoSingletonNoCreateMB> { underground, furniture };

			var zone = Add<Zone>(Obj("Zone", root));
			zone.layers = new ZoneLayer[6];
			for (int i = 0; i < zone.layers.Length; i++)
				zone.layers[i] = new ZoneLayer
				{
					leftRenderer = Child<MeshRenderer>(zone.transform, "LayerLeft" + i), rightRenderer = Child<MeshRenderer>(zone.transform, "LayerRight" + i),
				};
			var tile = Prefab<ZoneTile>("ZoneTile");
			zone.defaultTileType = new TileType { prefab = tile.gameObject, prettyPrefab = tile.gameObject };
			zone.upperGroundTileType = new TileType { prefab = tile.gameObject, prettyPrefab = tile.gameObject };
			zone.tileTypeDefs = new[] { zone.defaultTileType, zone.upperGroundTileType };
			zone.hud_Camera = HUDManager.instance != null ? MonoSingletonNoCreate<HUDCamera>.instance.myCam : null;
			Link(zone);
			furniture.furnitureGroup = zone.furnitureGroup;

			foreach (Type t in new[]
			{
				typeof(InitControl), typeof(PlayerData), typeof(WorldData), typeof(BreedData), typeof(BugData), typeof(CountData),
				typeof(BugSpawner), typeof(LightManager), typeof(ItemData), typeof(QuestData), typeof(DayCycleManager), typeof(FXManager),
				typeof(MaterialManager), typeof(PrefabManager), typeof(BunnyControl), typeof(BunnySpawner), typeof(FurnitureSpawner),
				typeof(EggSpawner), typeof(GemDigSpawner), typeof(GemSpawner), typeof(GridSelectManager), typeof(SequentialPopupManager),
				typeof(DataStateControl), typeof(UnibillControl), typeof(StoreKitControl), typeof(BuddyControl), typeof(TutorialManager),
				// The data controls that DataStateControl.initControllers finds by type.
				typeof(BugCollectionDataControl), typeof(BugDataControl), typeof(BunnyDataControl), typeof(CountDataControl),
				typeof(BunnyInteractingDataControl), typeof(EggDataControl), typeof(FurnitureDataControl), typeof(GlobalDataControl),
				typeof(GameStateDataControl), typeof(PlayerDataControl), typeof(GemStateDataControl), typeof(PlantPatchDataControl),
				typeof(QuestStateDataControl), typeof(SeqPopUpStateDataControl), typeof(ZoneGridDataControl), typeof(ZoneGridTaggedDataControl),
			})
				Link(Add(Obj(t.Name, root), t), 2);

			var items = root.Find("ItemData").GetComponent<ItemData>();
			items.atlases = new exAtlas[8];
			for (int i = 0; i < items.atlases.Length; i++)
				items.atlases[i] = new exAtlas();
			foreach (System.Reflection.FieldInfo f in typeof(ItemData).GetFields())
				if (f.FieldType == typeof(Material))
					f.SetValue(items, new Material((Shader)null));

			var breed = root.Find("BreedData").GetComponent<BreedData>();
			breed.bodyTypes = new[] { new BreedBodyType { resourceName = "Bunny", resourceNameLQ = "Bunny" } };
			var bugs = root.Find("BugData").GetComponent<BugData>();
			bugs.patternTextures = new Texture2D[32];
			for (int i = 0; i < bugs.patternTextures.Length; i++)
				bugs.patternTextures[i] = new Texture2D(2, 2);

			root.Find("BunnyControl").GetComponent<BunnyControl>().bunniesGroup = zone.bunniesGroup;
			root.Find("PrefabManager").GetComponent<PrefabManager>().prefabGroups = new[]
			{
				new PrefabGroup { groupID = "Bunnies", parentGroup = zone.bunniesGroup },
				new PrefabGroup { groupID = "Furniture", parentGroup = zone.furnitureGroup },
				new PrefabGroup { groupID = "Veggies", parentGroup = zone.plantPatchesGroup },
				new PrefabGroup { groupID = "FX", parentGroup = zone.hudGroup },
				new PrefabGroup { groupID = "World", parentGroup = underground.artTopLevelObject },
				new PrefabGroup { groupID = "Accessories", parentGroup = zone.bunniesGroup },
			};
			foreach (PrefabGroup g in root.Find("PrefabManager").GetComponent<PrefabManager>().prefabGroups)
				g.prefabs = new GameObject[0];
			var decorations = new List<Material>();
			foreach (string name in new[] { "Wall_Dirt", "Floor_Dirt", "Pipe_Dirt", "Pipe_Dirt_Hidden", "Wall_Stripes", "Floor_Planks", "Pipe_Brick", "Pipe_Brick_Hidden" })
				decorations.Add(new Material((Shader)null) { name = name });
			root.Find("MaterialManager").GetComponent<MaterialManager>().MaterialGroups = new[]
			{
				new MaterialGroup { groupID = "Decorations", Materials = decorations.ToArray() },
			};
			var fx = root.Find("FXManager").GetComponent<FXManager>();
			foreach (string name in new[] { "Bunny_Level_Up", "Bunny_Dust_Cloud", "Furniture_Dust_Cloud", "Dig_Down", "Tile_Explode", "SleepyZ",
				"Portal", "Portal_Burst", "Coin_Explode", "HUD_Icon", "BuyItem", "Chew_Carrot(Clone)", "Chew_Lettuce(Clone)" })
				fx.fxList.Add(new FXEffectItem { name = name, particleSystemPrefab = Prefab<ParticleSystem>("FX_" + name).gameObject });

			var tutorial = root.Find("TutorialManager").GetComponent<TutorialManager>();
			// The den the tutorial digs: seven tiles wide (x 1 to 7) and four deep under the surface, around the Gem Dig, with
			// floor beside it for a dance floor (three tiles wide).
			tutorial.tutorialFSM.initialDenTiles = new List<Vector2>();
			for (int i = 0; i < 28; i++)
				tutorial.tutorialFSM.initialDenTiles.Add(new Vector2(1 + i % 7, 2 + i / 7));
			// The trampoline's room dug later, right of the den (x 8 to 11, rows 3 to 5), where the tutorial points (tile 10, 4).
			tutorial.tutorialFSM.digRoomTiles = new List<Vector2>();
			for (int i = 0; i < 12; i++)
				tutorial.tutorialFSM.digRoomTiles.Add(new Vector2(8 + i % 4, 3 + i / 4));
			var grid = root.Find("GridSelectManager").GetComponent<GridSelectManager>();
			foreach (string name in new[] { "gridRowPrefab", "gridGroundRowPrefab" })
			{
				var row = Prefab<MeshFilter>("GridSelectManager." + name);
				row.sharedMesh = new Mesh { vertices = new Vector3[zone.gridSizeX * 8] };
				typeof(GridSelectManager).GetField(name).SetValue(grid, row.gameObject);
			}
			var day = root.Find("DayCycleManager").GetComponent<DayCycleManager>();
			day.hourLength = 60f;
			day.hoursInADay = 24f;
			day.hoursToStayFullLight = 10f;
			day.hoursInANight = 8f;
			day.hoursToStayFullDark = 4f;
			day.nightColor = new Color(0.4f, 0.4f, 0.6f, 1f);
			WireDen(root, zone);
			WireGarden(root, zone);
			WireSocial(root, zone);
			SerializedDefs(root);
		}

		// The den's parts, each in its own file: bunnies, digging and breeding; plants, furniture, gems and bugs; buddies and gifts.
		static partial void WireDen(Transform root, Zone zone);
		static partial void WireGarden(Transform root, Zone zone);
		static partial void WireSocial(Transform root, Zone zone);

		// Prefabs that scripts load by name with Resources.Load.
		static void RegisterPrefabs()
		{
			foreach (string suffix in new[] { "", "_LQ" })
				Prefab<FSMBunny>("Bunny_1" + suffix, BunnyPrefab);
			// World art and chew effects the charts name (WorldChart, VeggieChart).
			foreach (string name in new[] { "Appondale_Top", "Lava", "Chew_Carrot", "Chew_Lettuce" })
				EngineHost.RegisterPrefab(name, Obj(name));
		}
	}
}
