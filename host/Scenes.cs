// Stands in for the scene files 0_InitIntro … 5_Main: the objects the scripts expect in each scene and the
// inspector values they read.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>Name of the conf file under Resources (ConfControl.confFile).</summary>
		public const string ConfFile = "conf";

		/// <summary>The conf file's text when the host points the game at other addresses; null: the file as it is.</summary>
		public static string confText;

		/// <summary>The charts of the CSVCharts bundle that the loaders ask for.</summary>
		static readonly string[] Charts =
		{
			"FurnitureChart", "FurnitureColorChart", "DecorationChart", "SeedChart", "VeggieChart", "BunnyStoreChart",
			"StarChart", "WorldChart", "BugCollection", "SpeciesChart", "SpeciesCombos", "ColorChart", "PatternChart",
			"HabitatChart", "BunnyExperienceChart", "Quests", "GiftChart", "PlayerQuestChart", "LevelChart", "DigLayerChart",
		};

		/// <summary>Registers every scene and the prefabs that scripts load by name.</summary>
		public static void RegisterAll()
		{
			EngineHost.RegisterScene("0_InitIntro", () => Add<InitIntroSceneControl>(Obj("InitIntroSceneControl")).monoSingletonInitList = new List<MonoSingletonNoCreateMB>());
			EngineHost.RegisterScene("1_Intro", () => Add<IntroSceneControl>(Obj("IntroSceneControl")).monoSingletonInitList = new List<MonoSingletonNoCreateMB>());
			EngineHost.RegisterScene("2_Control", Control);
			EngineHost.RegisterScene("3_Core", Core);
			EngineHost.RegisterScene("4_MainMenu", () => Add<MainMenuSceneControl>(Obj("MainMenuSceneControl")).monoSingletonInitList = new List<MonoSingletonNoCreateMB>());
			EngineHost.RegisterScene("5_Main", MainScene);
			RegisterPrefabs();
		}

		// Loaded once, kept for the whole run (ControlSceneControl marks its root DontDestroyOnLoad).
		static void Control()
		{
			Transform root = Obj("Control").transform;
			var control = Add<ControlSceneControl>(root.gameObject);
			// A development build's inspector values: release mode off, the debug button shown (the HUD wires it), and the
			// chart and bundle flags as release mode sets them, so that the start downloads the bundles as a player's does.
			var debug = Child<DebugManager>(root, "DebugManager");
			debug.showDebugButton = true;
			debug.dontReloadCSVs = debug.dontUseAssetBundles = debug.useLocalAssetBundles = false;
			Link(debug);
			debug.objectDebug.layer = Layer("HUD");
			Add<Button>(debug.objectDebug).registerAtStart = true;
			debug.objectDebug.SetActive(false);
			debug.debugHelper.gameObject.SetActive(false);
			var conf = Child<ConfControl>(root, "ConfControl");
			conf.confFile = confText != null ? new TextAsset(confText) { name = ConfFile } : (TextAsset)Resources.Load(ConfFile, typeof(TextAsset));
			control.monoSingletonInitList = new List<MonoSingletonNoCreateMB>
			{
				Child<PlatformManager>(root, "PlatformManager"), debug, conf, Child<NetworkControl>(root, "NetworkControl"),
				Child<GiftingControl>(root, "GiftingControl"), Child<ServerMessagesControl>(root, "ServerMessagesControl"),
				Child<FacebookControl>(root, "FacebookControl"),
			};
			foreach (Type t in new[] { typeof(SceneControl), typeof(SceneLoadingControl), typeof(SaveLoadManager), typeof(BatchManagerControl),
				typeof(GameCenterControl), typeof(IntervalControl) })
				Add(Obj(t.Name, root), t);

			var bundles = Child<AssetBundleControl>(root, "AssetBundleControl");
			var charts = new AssetBundleItem
			{
				name = "CSVCharts", fileName = "CSVCharts", platform = AssetBundlePlatform.BothPlatforms,
				quality = AssetBundleQuality.BothQualities, splashDescription = "Downloading charts...",
			};
			foreach (string chart in Charts)
				charts.assets.Add(new AssetBundleAssetItem { fileName = chart, itemType = AssetBundleAssetItemType.TextAsset, localTextAsset = Chart(chart) });
			bundles.bundleList = new List<AssetBundleItem> { charts };
		}
	}
}
