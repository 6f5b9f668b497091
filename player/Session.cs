/*
 * Drives the game headlessly through Host. The constructor registers the scenes and starts the
 * first one, and each typed command becomes mouse or key state followed by one or more Host.Step
 * frames. Mouse position and the held flag are kept between commands, and Frames re-sends them
 * before every step, so a press stays held through later waits until a release. After each
 * command, Run appends Changes, which reports the mode and loaded scenes only when they differ
 * from last time, plus any log lines not yet shown. Screen gives a snapshot of what is drawn,
 * visible and playing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace GamePlayer {
	/// <summary>
	/// The player's part: starts the game from its first scene and runs frames on typed commands,
	/// telling what changed in Globals' mode and the loaded scenes.
	/// </summary>
	public class Session {
		/// <summary>
		/// The last mouse state sent, kept across commands.
		/// </summary>
		private bool isHeld;
		private Vector3 mouse;
		/// <summary>
		/// Starts empty, and a state line always begins with "mode ", so the first Changes call
		/// always prints it.
		/// </summary>
		private string lastState = "";
		/// <summary>
		/// Index of the first Host.Log entry not yet printed.
		/// </summary>
		private int logShown;

		public Session(int width, int height, SystemLanguage language, string dataFolder, int seed) {
			// Host is reset and set up (scenes, screen, language, data folder, seed) before Start
			// loads "Start".
			Host.Reset();
			Scenes.Register();
			Host.SetScreen(width, height);
			Host.Language = language;
			Host.SetDataFolder(dataFolder);
			Host.Seed = seed;
			Host.Start("Start");
		}

		public bool HasQuit { get { return Host.QuitRequested; } }

		/// <summary>
		/// Null until a Globals instance exists. In Changes a null mode prints as nothing, e.g.
		/// "mode , scenes Start".
		/// </summary>
		public static Globals.GameMode? Mode {
			get { return Globals.Instance == null ? (Globals.GameMode?)null : Globals.Instance.CurrentGameMode; }
		}

		public void Frames(int count) {
			for (int i = 0; i < count && !HasQuit; i++) {
				// The stored mouse state is sent before each step, and the loop stops early once
				// quit is requested.
				Host.SetMouse(mouse.x, mouse.y, isHeld);
				Host.Step();
			}
		}

		private void Input(float x, float y, bool held) {
			mouse = new Vector3(x, y, 0);
			isHeld = held;
			Frames(1);
		}

		public void Press(float x, float y) { Input(x, y, true); }
		/// <summary>
		/// Keeps the held flag, so a move between press and release drags, and any other move only
		/// hovers.
		/// </summary>
		public void Move(float x, float y) { Input(x, y, isHeld); }
		public void Release(float x, float y) { Input(x, y, false); }
		/// <summary>
		/// Takes two frames at the same point: one held, one released.
		/// </summary>
		public void Click(float x, float y) {
			Press(x, y);
			Release(x, y);
		}
		public void Drag(float x1, float y1, float x2, float y2) {
			Press(x1, y1);
			// Makes eight evenly spaced moves. From (0, 0) to (80, 40) they go (10, 5), (20, 10)
			// and on up to (80, 40), so a drag takes ten frames counting the press and release.
			for (int i = 1; i <= 8; i++) {
				Move(x1 + (x2 - x1) * i / 8f, y1 + (y2 - y1) * i / 8f);
			}
			Release(x2, y2);
		}

		/// <summary>Clicks the middle of the GUI button drawn with that text on the last frame.</summary>
		public bool Button(string text) {
			// Clicks the first matching button in draw order.
			foreach (GuiCall call in Host.Drawn) {
				if (call.Kind == "Button" && call.Text == text) {
					// GUI rects count y down from the top while mouse y counts up from the bottom,
					// so y is flipped. At height 320, a rect with y 100 and height 40 is clicked
					// at y 200.
					Click(call.Rect.x + call.Rect.width / 2, UnityEngine.Screen.height - (call.Rect.y + call.Rect.height / 2));
					return true;
				}
			}
			return false;
		}

		public void Key(KeyCode key) {
			// Hands the key to Host, then runs one frame so the game sees it.
			Host.ReleaseKey(key);
			Frames(1);
		}

		/// <summary>Runs one command line and returns what it printed.</summary>
		public string Run(string line) {
			// What follows a # is a comment.
			line = line.Split('#')[0];
			// Splits on spaces and drops empty entries, so repeated spaces don't shift argument
			// positions.
			string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) {
				return "";
			}
			string output = "";
			try {
				switch (words[0]) {
				case "click": Click(Number(words[1]), Number(words[2])); break;
				case "press": Press(Number(words[1]), Number(words[2])); break;
				case "move": Move(Number(words[1]), Number(words[2])); break;
				case "release": Release(Number(words[1]), Number(words[2])); break;
				case "drag": Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4])); break;
				case "button":
					// The text is taken from the trimmed line after "button ", so spaces inside it
					// survive. A bare "button" makes Substring throw ArgumentOutOfRangeException,
					// an ArgumentException, and is reported as a bad command.
					string text = line.Trim().Substring(7).Trim();
					if (!Button(text)) {
						output = "no button \"" + text + "\" on the screen\n";
					}
					break;
				case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
				// Without a count it waits 30 frames; a fractional count is truncated, e.g. 2.7
				// gives 2.
				case "wait": Frames(words.Length > 1 ? (int)Number(words[1]) : 30); break;
				case "screen": output = Screen(); break;
				case "quit": Application.Quit(); break;
				default: output = "unknown command: " + words[0] + "\n"; break;
				}
			} catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException) {
				output = "bad command: " + line.Trim() + "\n";
			}
			// State changes and new log lines are appended even after an error.
			return output + Changes();
		}

		private static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

		/// <summary>The mode and scenes when they changed, and what the game logged since.</summary>
		public string Changes() {
			StringBuilder sb = new StringBuilder();
			string state = "mode " + Mode + ", scenes " + string.Join(" + ", Host.LoadedScenes);
			if (state != lastState) {
				sb.Append(state).Append('\n');
				lastState = state;
			}
			// Advances logShown past each printed entry, so every log line appears once.
			for (; logShown < Host.Log.Count; logShown++) {
				sb.Append(Host.Log[logShown]).Append('\n');
			}
			return sb.ToString();
		}

		/// <summary>
		/// The scenes and mode; the GUI drawn on the last frame; the visible GUI texts and textures;
		/// the objects with a visible renderer; in the night the survivors, zombies and defences;
		/// and the sounds playing.
		/// </summary>
		public string Screen() {
			StringBuilder sb = new StringBuilder();
			sb.Append("scenes: ").Append(string.Join(" + ", Host.LoadedScenes)).Append(", mode: ").Append(Mode).Append('\n');
			foreach (GuiCall call in Host.Drawn) {
				sb.Append("  gui ").Append(call).Append('\n');
			}
			Camera camera = Camera.main;
			List<string> sounds = new List<string>();
			foreach (GameObject go in Host.Objects) {
				GUIText text = go.guiText;
				if (text != null && text.enabled && text.text != "") {
					Vector3 p = go.transform.position;
					// Prints the viewport position times the screen size, e.g. 0.5 on a 480-wide
					// screen prints 240; line breaks in the text print as \n.
					sb.Append(string.Format(CultureInfo.InvariantCulture, "  text {0} \"{1}\" at ({2:F0}, {3:F0})\n", go.name, text.text.Replace("\n", "\\n"), p.x * UnityEngine.Screen.width, p.y * UnityEngine.Screen.height));
				}
				GUITexture picture = go.guiTexture;
				if (picture != null && picture.enabled) {
					sb.Append("  picture ").Append(go.name).Append(" \"").Append(picture.texture == null ? "" : picture.texture.name).Append("\" ").Append(picture.GetScreenRect()).Append('\n');
				}
				Renderer renderer = go.renderer;
				if (renderer != null && renderer.enabled && camera != null) {
					// Rendered objects are listed only when a camera tagged MainCamera exists.
					Vector3 screenPoint = camera.WorldToScreenPoint(go.transform.position);
					Texture texture = renderer.sharedMaterial.mainTexture;
					sb.Append("  object ").Append(go.name).Append(" \"").Append(texture == null ? "" : texture.name).Append("\" at ").Append(go.transform.position)
						.Append(string.Format(CultureInfo.InvariantCulture, " screen ({0:F0}, {1:F0})\n", screenPoint.x, screenPoint.y));
				}
				AudioSource source = go.audio;
				// Only sources that are playing and have a recorded LastPlayed clip are listed.
				if (source != null && source.isPlaying && source.LastPlayed != null) {
					sounds.Add(source.LastPlayed.name);
				}
			}
			// This section appears only during the night, while DefenseModeGlobals exists.
			if (DefenseModeGlobals.Instance != null) {
				foreach (GameObject human in DefenseModeGlobals.Instance.Humans) {
					sb.Append("  survivor ").Append(((Human)human.GetComponent(typeof(Human))).SurvivorName).Append(" hit points ")
						.Append(((Vitals)human.GetComponent(typeof(Vitals))).hitPoints).Append(" at ").Append(human.transform.position).Append('\n');
				}
				int zombies = 0;
				foreach (Zombie zombie in DefenseModeGlobals.Instance.Zombies) {
					zombies++;
				}
				sb.Append("  zombies ").Append(zombies).Append(", sandbags ").Append(Count(typeof(Obstacle))).Append(", bombs ").Append(Count(typeof(Bomb)))
					.Append(", spongecakes ").Append(Count(typeof(Spongecake))).Append('\n');
			}
			if (sounds.Count > 0) {
				sb.Append("  sounds ").Append(string.Join(", ", sounds)).Append('\n');
			}
			return sb.ToString();
		}

		private static int Count(Type type) {
			int count = 0;
			foreach (GameObject go in Host.Objects) {
				if (go.GetComponent(type) != null && go.transform.position.x > -900) {
					count++;
				}
			}
			return count;
		}
	}
}
