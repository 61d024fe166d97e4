// Stands in for the engine's player loop: starts the game, steps frames, delivers taps and typing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Host
{
	public static class HostRunner
	{
		/// <summary>Fixed frame time: 30 frames per second.</summary>
		public const float FrameTime = 1f / 30f;

		/// <summary>The server stand-in the game talks to, if any.</summary>
		public static GameServer server;

		static bool _ownServer;
		static readonly Stopwatch _clock = new Stopwatch();

		/// <summary>Starts the game as a fresh process would: resets the engine stand-in and the static state
		/// of the game and plug-ins, sets persistentDataPath, registers the scenes and queues 0_InitIntro
		/// (loaded by the first frame). startServer: a server stand-in on the ports the conf file names.</summary>
		public static void Start(string dataPath, bool startServer = true) => Start(dataPath, null, startServer);

		/// <summary>As Start(dataPath), with the game talking to this server: the conf file's URLs point at it.</summary>
		public static void Start(string dataPath, GameServer withServer) => Start(dataPath, withServer, false);

		static void Start(string dataPath, GameServer withServer, bool startServer)
		{
			Stop(false);
			EngineHost.Reset();
			ResetStatics();
			EngineHost.persistentDataPath = dataPath;
			Directory.CreateDirectory(dataPath);
			Scenes.confText = null;
			server = withServer;
			_ownServer = startServer;
			if (_ownServer)
			{
				(int http, int analytics) = Ports();
				server = new GameServer(http, analytics);
				server.Start();
			}
			else if (server != null)
				Scenes.confText = string.Join("\n", ((TextAsset)Resources.Load(Scenes.ConfFile, typeof(TextAsset))).text.Split('\n')
					.Select(l => l.StartsWith("ServerGateway=") ? "ServerGateway=" + server.GatewayURL : l.StartsWith("AssetURL=") ? "AssetURL=" + server.AssetURL
						: l.StartsWith("AnalyticsURL=") ? "AnalyticsURL=" + server.AnalyticsURL : l));
			Scenes.RegisterAll();
			Application.LoadLevel("0_InitIntro");
		}

		/// <summary>Sends OnApplicationQuit; stops the server stand-in if Start started it.</summary>
		public static void Stop() => Stop(true);

		static void Stop(bool quit)
		{
			if (quit)
				EngineHost.ApplicationQuit();
			if (_ownServer)
				server?.Dispose();
			server = null;
			_ownServer = false;
		}

		// Every static field of the game and the plug-ins back to what a fresh process has: cleared, then
		// the type initializer run again.
		static void ResetStatics()
		{
			var types = new HashSet<Type>();
			foreach (Type t in typeof(SceneControl).Assembly.GetTypes().Concat(typeof(Holoville.HOTween.HOTween).Assembly.GetTypes()))
				for (Type b = t; b != null && b.Assembly != typeof(UnityEngine.Object).Assembly && b != typeof(object); b = b.BaseType)
					if (!b.ContainsGenericParameters)
						types.Add(b);
			foreach (Type t in types)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly)
						f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				if (t.TypeInitializer != null)
					RunAgain(t.TypeInitializer);
			}
		}

		// Reflection will not invoke a type initializer a second time; a call from IL will.
		static void RunAgain(ConstructorInfo cctor)
		{
			var method = new DynamicMethod("cctor", null, System.Type.EmptyTypes, cctor.Module, true);
			ILGenerator il = method.GetILGenerator();
			il.Emit(OpCodes.Call, cctor);
			il.Emit(OpCodes.Ret);
			((Action)method.CreateDelegate(typeof(Action)))();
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

		/// <summary>Touches the active object of that name at its screen point (ScreenPoint); false if there is no
		/// such object or it lies off the screen.</summary>
		public static bool Tap(string objectName)
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null)
			{
				UnityEngine.Debug.LogWarning("host: no active object named '" + objectName + "'");
				return false;
			}
			return Tap(go);
		}

		public static bool Tap(GameObject go)
		{
			Vector2 p = ScreenPoint(go);
			EngineHost.Touch(p);
			return EngineHost.OnScreen(p);
		}

		// The layers that the HUD camera draws (HUDCamera.SetLayerMode); the den camera draws the rest.
		static readonly string[] HudLayers = { "HUD", "HUDSplash", "HUDHideInViewport", "DenVisit" };

		/// <summary>Where the camera that draws this object shows it: the middle of its collider's front, or its position.</summary>
		public static Vector2 ScreenPoint(GameObject go)
		{
			Camera cam = Array.IndexOf(HudLayers, LayerMask.LayerToName(go.layer)) >= 0 ? MonoSingletonNoCreate<InputManager>.instance.hud_Camera
				: MonoSingletonNoCreate<Camera_Underground>.instance.cam;
			var collider = go.GetComponent<Collider>();
			Bounds b = collider != null ? collider.bounds : new Bounds(go.transform.position, Vector3.zero);
			Vector3 p = cam.WorldToScreenPoint(new Vector3(b.center.x, b.center.y, b.min.z));
			return new Vector2(p.x, p.y);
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
