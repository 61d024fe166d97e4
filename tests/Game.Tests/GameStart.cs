using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>One first launch shared by the tests of the "game" collection: a server stand-in on free ports,
	/// a fresh data folder, the new-player popup answered with a name and Play, run until fully loaded.</summary>
	public sealed class GameStart : IDisposable
	{
		public const string PlayerName = "Bob";

		public readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		public readonly GameServer server = new GameServer(0, 0);
		public readonly bool fullyLoaded;
		public readonly string log;
		/// <summary>Length of each def array that the charts fill, right after the start.</summary>
		public readonly Dictionary<string, int> defCounts = new Dictionary<string, int>();

		public GameStart()
		{
			server.Start();
			bool loaded = false;
			log = Capture(() =>
			{
				HostRunner.Start(dataPath, server);
				loaded = HostRunner.RunUntil(() => GameObject.Find("buttonName") != null, 20f)
					&& Tap("buttonName") && HostRunner.Type(PlayerName) && Tap("buttonPlay")
					&& RunUntilFullyLoaded();
			});
			fullyLoaded = loaded;
			foreach (var f in new (string name, Array defs)[]
			{
				("furnitureColorDefs", ItemData.instance.furnitureColorDefs), ("furnitureDefs", ItemData.instance.furnitureDefs),
				("veggieDefs", ItemData.instance.veggieDefs), ("seedDefs", ItemData.instance.seedDefs),
				("decorationDefs", ItemData.instance.decorationDefs), ("bunnyDefs", ItemData.instance.bunnyDefs),
				("starStoreDefs", ItemData.instance.starStoreDefs), ("levelDefs", PlayerData.instance.levelDefs),
				("digLayerDefs", PlayerData.instance.digLayerDefs), ("worldDefs", MonoSingleton<WorldData>.instance.worldDefs),
				("bugPatternDefs", MonoSingleton<BugData>.instance.patternDefs), ("speciesDefs", BreedData.instance.speciesDefs),
				("colorDefs", BreedData.instance.colorDefs), ("breedPatternDefs", BreedData.instance.patternDefs),
				("habitatDefs", BreedData.instance.habitatDefs), ("questDefs", MonoSingleton<QuestData>.instance.questDefs),
				("giftDefs", MonoSingleton<QuestData>.instance.giftDefs), ("playerQuestDefs", MonoSingleton<QuestData>.instance.playerQuestDefs),
			})
				defCounts[f.name] = f.defs == null ? 0 : f.defs.Length;
		}

		public static bool RunUntilFullyLoaded() => HostRunner.RunUntil(() => SceneControl.gameFullyLoaded, 60f);

		/// <summary>A tap is a touch down and up: it takes a few frames.</summary>
		public static bool Tap(string objectName)
		{
			bool found = HostRunner.Tap(objectName);
			HostRunner.Run(0.1f);
			return found;
		}

		/// <summary>What the game printed while run() ran.</summary>
		public static string Capture(Action run)
		{
			TextWriter console = Console.Out;
			var output = new StringWriter();
			Console.SetOut(TextWriter.Synchronized(output));
			try
			{
				run();
			}
			finally
			{
				Console.SetOut(console);
			}
			return output.ToString();
		}

		/// <summary>The save files the game wrote under the data folder.</summary>
		public string[] SaveFiles() => Directory.GetFiles(dataPath, "GS.txt", SearchOption.AllDirectories);

		public void Dispose()
		{
			HostRunner.Stop();
			server.Dispose();
			try
			{
				Directory.Delete(dataPath, true);
			}
			catch (IOException)
			{
			}
		}
	}

	[CollectionDefinition("game")]
	public class GameCollection : ICollectionFixture<GameStart>
	{
	}
}
