// Stands in for the inspector values serialized with the scenes' data: the charts the bundle list and the data
// objects hold as local text assets, the def arrays the editor filled from them, and blank icon art.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The CSVCharts bundle's folder, copied beside the host.</summary>
		public static readonly string ChartsPath = Path.Combine(AppContext.BaseDirectory, "AssetBundles", "CSVCharts");

		public static TextAsset Chart(string name) => new TextAsset(File.ReadAllText(Path.Combine(ChartsPath, name + ".csv"))) { name = name };

		// Each data object read its charts through its own loaders when the scene was saved; the game reads
		// them from the downloaded bundle again when it starts.
		static void SerializedDefs(Transform root)
		{
			var items = root.Find("ItemData").GetComponent<ItemData>();
			items.csvFurnitureColorChart = Chart("FurnitureColorChart");
			items.csvFurnitureChart = Chart("FurnitureChart");
			items.csvVeggieChart = Chart("VeggieChart");
			items.csvSeedChart = Chart("SeedChart");
			items.csvDecorationChart = Chart("DecorationChart");
			items.csvBunnyChart = Chart("BunnyStoreChart");
			items.csvStarStoreChart = Chart("StarChart");
			items.ReloadFurnitureCSV();
			items.ReloadVeggiesCSV();
			items.ReloadSeedCSV();
			items.ReloadDecorationCSV();
			items.ReloadBunnyCSV();
			items.ReloadStarStoreCSV();

			var player = root.Find("PlayerData").GetComponent<PlayerData>();
			player.csvLevelChart = Chart("LevelChart");
			player.csvDigLayerChart = Chart("DigLayerChart");

			var world = root.Find("WorldData").GetComponent<WorldData>();
			world.csvWorldChart = Chart("WorldChart");
			world.LoadCSVWorldChart();

			var bugs = root.Find("BugData").GetComponent<BugData>();
			bugs.csvBugPatterns = Chart("BugCollection");
			bugs.LoadCSVBugChart();

			var breed = root.Find("BreedData").GetComponent<BreedData>();
			breed.csvColorChart = Chart("ColorChart");
			breed.csvPatternChart = Chart("PatternChart");
			breed.csvHabitatChart = Chart("HabitatChart");
			breed.csvSpeciesChart = Chart("SpeciesChart");
			breed.csvSpeciesCombos = Chart("SpeciesCombos");
			breed.csvBunnyExperienceChart = Chart("BunnyExperienceChart");
			breed.LoadCSVColorChart();
			breed.LoadCSVPatternChart();
			breed.LoadCSVHabitatChart();
			breed.LoadCSVSpeciesChart();
			breed.LoadCSVBunnyExperienceChart();

			var quests = root.Find("QuestData").GetComponent<QuestData>();
			quests.csvQuestChart = Chart("Quests");
			quests.csvGiftChart = Chart("GiftChart");
			quests.csvPlayerQuestsChart = Chart("PlayerQuestChart");
			quests.LoadCSVQuestChart();
			quests.LoadCSVGiftChart();
			quests.LoadCSVPlayerQuestChart();
			BlankIcons(items, quests, breed, bugs);
		}

		// A blank texture for each name the scripts ask TextureManager for, as untyped
		// Resources.Load finds it.
		static void BlankIcons(ItemData items, QuestData quests, BreedData breed, BugData bugs)
		{
			var names = new List<string> { "icn_shop_item_stars", "icn_shop_item_gems", "icn_garden_plot", "icn_quest_bunnies" };
			foreach (InventoryItemDef[] defs in new[] { items.furnitureDefs, items.veggieDefs, items.seedDefs, items.decorationDefs, items.bunnyDefs, items.starStoreDefs })
				foreach (InventoryItemDef def in defs)
				{
					names.Add(def.iconName);
					names.Add(def.iconName + "_alpha");
				}
			foreach (QuestDef def in quests.questDefs)
				names.Add(def.iconName);
			foreach (HabitatDef def in breed.habitatDefs)
				names.Add(def.iconName);
			foreach (BreedPatternDef def in breed.patternDefs)
				names.Add(Constants.Bunny_patternPrefix + def.patternID.ToString("00"));
			foreach (BugPatternDef def in bugs.patternDefs)
				names.Add(def.iconName);
			for (int layer = 1; layer < 10; layer++)
				names.Add("icn_dig_layers_0" + layer);
			foreach (string name in names)
				if (name != "" && name != "-1")
					EngineHost.RegisterPrefab(name, new Texture2D(2, 2) { name = name });
		}
	}
}
