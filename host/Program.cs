// Stands in for the Unity player: runs the game from 0_InitIntro, printing its log, and takes commands from
// standard input: tap <object name>, type <text>, wait <seconds>, quit.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			HostRunner.Start(args.Length > 0 ? args[0] : "run-data");
			var commands = new BlockingCollection<string>();
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
					commands.Add(line.Trim());
			}) { IsBackground = true }.Start();

			int waitFrames = 0;
			while (!EngineHost.quitRequested)
			{
				if (waitFrames == 0 && commands.TryTake(out string line) && line.Length > 0)
				{
					int space = line.IndexOf(' ');
					string verb = space < 0 ? line : line.Substring(0, space);
					string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
					if (verb == "quit")
						break;
					// A tap is a touch down and up on two frames; the next command waits for it.
					if (verb == "tap")
						waitFrames = HostRunner.Tap(arg) ? 3 : 0;
					else if (verb == "type" && !HostRunner.Type(arg))
						Console.WriteLine("host: no keyboard is open");
					else if (verb == "wait" && float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds))
						waitFrames = (int)(seconds / HostRunner.FrameTime);
					else if (verb != "type")
						Console.WriteLine("host: commands are tap <object name>, type <text>, wait <seconds>, quit");
				}
				HostRunner.Frame();
				if (waitFrames > 0)
					waitFrames--;
			}
			HostRunner.Stop();
			return 0;
		}
	}
}
