using System;
using System.Globalization;
using UnityEngine;

namespace GamePlayer {
	/// <summary>
	/// Plays the game from its first screen on commands read from standard input, one a line:
	/// click/press/move/release X Y, drag X1 Y1 X2 Y2, button TEXT, key Escape|Menu, wait N, screen,
	/// quit. Options: --width W --height H --lang English|French --data DIR --seed N.
	/// </summary>
	public static class Program {
		public static int Main(string[] args) {
			int width = 480, height = 320, seed = 1;
			SystemLanguage language = SystemLanguage.English;
			string data = "playerdata";
			for (int i = 0; i + 1 < args.Length; i += 2) {
				string value = args[i + 1];
				switch (args[i]) {
				case "--width": width = int.Parse(value, CultureInfo.InvariantCulture); break;
				case "--height": height = int.Parse(value, CultureInfo.InvariantCulture); break;
				case "--lang": language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), value, true); break;
				case "--data": data = value; break;
				case "--seed": seed = int.Parse(value, CultureInfo.InvariantCulture); break;
				default:
					Console.Error.WriteLine("usage: Player [--width W] [--height H] [--lang English|French] [--data DIR] [--seed N]");
					return 2;
				}
			}
			Session session = new Session(width, height, language, System.IO.Path.GetFullPath(data), seed);
			session.Frames(10);
			Console.Write(session.Changes());
			string line;
			while (!session.HasQuit && (line = Console.ReadLine()) != null) {
				Console.Write(session.Run(line));
			}
			Host.Stop();
			return 0;
		}
	}
}
