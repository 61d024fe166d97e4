using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>One first launch shared by the tests of a class or collection: its own server stand-in on free ports
	/// and data folder, the new-player popup answered with a name and Play, run until fully loaded. By default the
	/// tutorial is skipped (TutorialManager.skipTutorial set as 5_Main loads) and the daily bonus closed by its own
	/// button. Also the static helpers the tests drive the game with.</summary>
	public class JobGame : IDisposable
	{
		public const string PlayerName = "Bob";

		public readonly string dataPath = NewDataPath();
		public readonly GameServer server = new GameServer(0, 0);
		public readonly bool fullyLoaded;
		public readonly string log;
		/// <summary>Stars before and after the daily bonus was closed.</summary>
		public readonly int starsBeforeBonus, starsAfterBonus;

		public JobGame() : this(true, true)
		{
		}

		/// <param name="beforeLoad">Sets inspector values once the TutorialManager is there, before the full load.</param>
		protected JobGame(bool skipTutorial, bool closeBonus, Action<TutorialManager> beforeLoad = null)
		{
			server.Start();
			bool loaded = false;
			int before = 0, after = 0;
			log = Capture(() =>
			{
				loaded = FirstLaunch(dataPath, server, PlayerName, skipTutorial, beforeLoad);
				if (!loaded || !closeBonus)
					return;
				loaded = HostRunner.RunUntil(() => Shown("Daily_Bonus"), 10f);
				before = PlayerData.instance.stars;
				Press("Daily_Bonus", "Hide");
				after = PlayerData.instance.stars;
			});
			fullyLoaded = loaded;
			starsBeforeBonus = before;
			starsAfterBonus = after;
		}

		/// <summary>Fails the test with the end of the start's log unless the start reached fully loaded.</summary>
		public void AssertLoaded() => Assert.True(fullyLoaded, log.Length > 3000 ? log.Substring(log.Length - 3000) : log);

		public virtual void Dispose()
		{
			HostRunner.Stop();
			server.Dispose();
			DeleteFolder(dataPath);
		}

		/// <summary>Starts the game in a fresh data folder and answers the new-player popup with the name and Play;
		/// runs until fully loaded (true) or not (false).</summary>
		public static bool FirstLaunch(string dataPath, GameServer server, string name = PlayerName, bool skipTutorial = true, Action<TutorialManager> beforeLoad = null)
		{
			HostRunner.Start(dataPath, server);
			if (!(HostRunner.RunUntil(() => GameObject.Find("buttonName") != null, 20f)
				&& Tap("buttonName") && HostRunner.Type(name) && Tap("buttonPlay")))
				return false;
			if (skipTutorial || beforeLoad != null)
			{
				if (!HostRunner.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(TutorialManager)) != null, 20f))
					return false;
				var tutorial = (TutorialManager)UnityEngine.Object.FindObjectOfType(typeof(TutorialManager));
				if (skipTutorial)
					tutorial.skipTutorial = true;
				beforeLoad?.Invoke(tutorial);
			}
			return RunUntilFullyLoaded();
		}

		public static bool RunUntilFullyLoaded() => HostRunner.RunUntil(() => SceneControl.gameFullyLoaded, 60f);

		/// <summary>Closes the queued dialogs in view (daily bonus, notices, level up, quest complete) with their own
		/// Hide or Close button, so that the next queued popup comes up. Always true (for use in a RunUntil).</summary>
		public static bool CloseDialogs()
		{
			foreach (string name in new[] { "Daily_Bonus", "OK_Dialog", "No_OK_Dialog", "Level_Up", "Quest_Complete" })
				if (Popup(name).shown)
				{
					Button close = Array.Find(Popup(name).GetComponentsInChildren<Button>(), b => (b.releaseAction == "Hide" || b.releaseAction == "Close") && b.gameObject.activeInHierarchy);
					if (close != null)
						Tap(close.gameObject);
				}
			return true;
		}

		public static Popup Popup(string name) => HUDManager.instance.GetPopupPrefabWithName(name);

		/// <summary>The popups shown, for a failing assertion's message.</summary>
		public static string ShownPopups() => string.Join(", ", HUDManager.instance.popupList.Where(p => p.popupPrefab.shown).Select(p => p.name));

		public static bool Shown(string name) => Popup(name).shown && Popup(name).gameObject.activeInHierarchy;

		/// <summary>A tap on the active object of that name (HostRunner.Tap); a tap is a touch down and up: it takes
		/// a few frames. False if there is no such object.</summary>
		public static bool Tap(string objectName)
		{
			bool found = HostRunner.Tap(objectName);
			HostRunner.Run(0.1f);
			return found;
		}

		/// <summary>A touch at the screen point of this object, as HostRunner.Tap gives one for a name; it must lie on the screen.</summary>
		public static void Tap(GameObject go)
		{
			Assert.True(HostRunner.Tap(go), go.name + " lies off the screen at " + HostRunner.ScreenPoint(go));
			HostRunner.Run(0.2f, false);
		}

		/// <summary>Taps the active button under the popup that sends this action.</summary>
		public static void Press(Component popup, string action)
		{
			Button button = Array.Find(popup.GetComponentsInChildren<Button>(), b => b.releaseAction == action && b.gameObject.activeInHierarchy);
			Assert.True(button != null, "no active button " + action + " under " + popup.name + ": " + string.Join(", ", popup.GetComponentsInChildren<Button>(true).Select(b => b.name + "/" + b.releaseAction + "/" + b.gameObject.activeInHierarchy)));
			Tap(button.gameObject);
		}

		public static void Press(string popup, string action) => Press(Popup(popup), action);

		/// <summary>The screen point of a HUD object: its collider's centre, or its position.</summary>
		public static Vector2 HudScreen(Transform t) => HostRunner.ScreenPoint(t.gameObject);

		public static Vector2 WorldScreen(Vector3 world) => Camera_Underground.instance.cam.WorldToScreenPoint(world);

		/// <summary>Points the den camera at a world point so that a tap reaches it: held there, as the game's scripted
		/// camera moves do, or with release given back after a frame, as a player's drag leaves it, and settled within
		/// the camera's limits.</summary>
		public static void Look(Vector3 at, bool release = false)
		{
			Camera_Underground cam = Camera_Underground.instance;
			cam.SetGameControlledPosition(new Vector3(at.x, at.y, cam.parentTransform.position.z));
			if (!release)
			{
				HostRunner.Run(0.1f, false);
				return;
			}
			HostRunner.Frame(false);
			cam.ReleaseGameControl();
			HostRunner.Run(0.5f, false);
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

		/// <summary>Fails with the log around the first exception the game printed, if any.</summary>
		public static void AssertNoException(string log)
		{
			int at = log.IndexOf("Exception");
			Assert.True(at < 0, at < 0 ? "" : log.Substring(Math.Max(0, at - 1500), Math.Min(log.Length - Math.Max(0, at - 1500), 3000)));
		}

		/// <summary>A data folder of its own for a start.</summary>
		public static string NewDataPath() => Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		public static void DeleteFolder(string path)
		{
			try
			{
				Directory.Delete(path, true);
			}
			catch (IOException)
			{
			}
		}
	}

	/// <summary>The start of the "game" collection: the tutorial on, the daily bonus left open; and the length of
	/// each def array that the charts fill, right after the start.</summary>
	public sealed class GameStart : JobGame
	{
		public readonly Dictionary<string, int> defCounts = new Dictionary<string, int>();

		public GameStart() : base(false, false)
		{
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

		/// <summary>The save files the game wrote under the data folder.</summary>
		public string[] SaveFiles() => Directory.GetFiles(dataPath, "GS.txt", SearchOption.AllDirectories);
	}

	[CollectionDefinition("game")]
	public class GameCollection : ICollectionFixture<GameStart>
	{
	}
}
