// Stands in for the engine's player loop: starts the game, steps frames, delivers taps and typing.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Host
{
	public static class HostRunner
	{
		/// <summary>Fixed frame time: 30 frames per second.</summary>
		public const float FrameTime = 1f / 30f;

		/// <summary>The server stand-in started by Start, if any.</summary>
		public static GameServer server;

		static readonly Stopwatch _clock = new Stopwatch();

		/// <summary>Resets the engine stand-in, sets persistentDataPath, starts the server stand-in on the ports
		/// that the conf file names, registers the scenes and queues 0_InitIntro (loaded by the first frame).</summary>
		public static void Start(string dataPath, bool startServer = true)
		{
			EngineHost.Reset();
			EngineHost.persistentDataPath = dataPath;
			Directory.CreateDirectory(dataPath);
			if (startServer)
			{
				(int http, int analytics) = Ports();
				server = new GameServer(http, analytics);
				server.Start();
			}
			Scenes.RegisterAll();
			Application.LoadLevel("0_InitIntro");
		}

		/// <summary>Sends OnApplicationQuit and stops the server stand-in.</summary>
		public static void Stop()
		{
			EngineHost.ApplicationQuit();
			server?.Stop();
			server = null;
		}

		/// <summary>One frame; with realTime it also waits out the rest of the frame, so that network
		/// replies arrive at the pace the game expects.</summary>
		public static void Frame(bool realTime = true)
		{
			_clock.Restart();
			EngineHost.Step(FrameTime);
			int left = (int)(FrameTime * 1000f - _clock.ElapsedMilliseconds);
			if (realTime && left > 0)
				Thread.Sleep(left);
		}

		/// <summary>Steps frames until done() holds (true) or the game time runs out or the game quits (false).</summary>
		public static bool RunUntil(Func<bool> done, float timeoutSeconds, bool realTime = true)
		{
			for (int frames = (int)(timeoutSeconds / FrameTime); !done(); frames--)
			{
				if (frames <= 0 || EngineHost.quitRequested)
					return false;
				Frame(realTime);
			}
			return true;
		}

		public static void Run(float seconds, bool realTime = true) => RunUntil(() => false, seconds, realTime);

		/// <summary>Touches the active object of that name at its screen point, seen by the camera that
		/// InputManager tests it with; false if there is no such object.</summary>
		public static bool Tap(string objectName)
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null)
			{
				UnityEngine.Debug.LogWarning("host: no active object named '" + objectName + "'");
				return false;
			}
			var touchable = go.GetComponent<Touchable>();
			bool hud = touchable != null ? touchable.touchUsingHUDCamera : go.layer == LayerMask.NameToLayer("HUD") || go.layer == LayerMask.NameToLayer("HUDSplash");
			Camera cam = touchable != null && touchable.touchCam != null ? touchable.touchCam
				: hud ? MonoSingletonNoCreate<InputManager>.instance.hud_Camera : MonoSingletonNoCreate<Camera_Underground>.instance.cam;
			var collider = go.GetComponent<Collider>();
			Vector3 p = cam.WorldToScreenPoint(collider != null ? collider.bounds.center : go.transform.position);
			EngineHost.Touch(new Vector2(p.x, p.y));
			return true;
		}

		/// <summary>Fills the open on-screen keyboard and closes it; false if none is open.</summary>
		public static bool Type(string text) => EngineHost.TypeText(text);

		// The ports the conf file's ServerGateway and AnalyticsURL point at.
		static (int http, int analytics) Ports()
		{
			var conf = (TextAsset)Resources.Load(Scenes.ConfFile, typeof(TextAsset));
			int http = 8080, analytics = 5055;
			foreach (string line in (conf != null ? conf.text : "").Split('\n'))
			{
				string[] kv = line.Trim().Split('=');
				if (kv.Length < 2)
					continue;
				if (kv[0] == "ServerGateway")
					http = new Uri(kv[1]).Port;
				else if (kv[0] == "AnalyticsURL")
					analytics = int.Parse(kv[1].Substring(kv[1].LastIndexOf(':') + 1));
			}
			return (http, analytics);
		}
	}
}
