using System;
using System.Collections;
using System.IO;
using GamePlayer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {
	/// <summary>
	/// Plays the game through the scenes player/ builds: the screen places a tester taps on a 480 by
	/// 320 screen, and the steps that lead from one screen to the next.
	/// </summary>
	public static class Play {
		public static Globals G { get { return Globals.Instance; } }
		public static DefenseModeGlobals Defense { get { return DefenseModeGlobals.Instance; } }

		// Equip: the three weapon panels, the survivors, Done, the scroll arrows and help.
		public static readonly Vector2 Panel1 = new Vector2(95, 218), Panel2 = new Vector2(95, 144);
		public static readonly Vector2 Token = new Vector2(264, 218), Candi = new Vector2(394, 218), Oma = new Vector2(394, 86), Zed = new Vector2(264, 86);
		public static readonly Vector2 EquipDone = new Vector2(422, 297), ScrollDown = new Vector2(95, 20), EquipHelp = new Vector2(240, 298);
		// Night: the drag sources, the delete target and the help button.
		public static readonly Vector2 SandbagSource = new Vector2(29, 282), BombSource = new Vector2(29, 230), SpongecakeSource = new Vector2(29, 179);
		public static readonly Vector2 BurnButton = new Vector2(29, 128), DeleteTarget = new Vector2(451, 32);

		public static string NewDataFolder() {
			string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>A started game at NewOrLoad.</summary>
		public static Session Start(string dataFolder = null, SystemLanguage language = SystemLanguage.English) {
			Session session = new Session(480, 320, language, dataFolder ?? NewDataFolder(), 1);
			session.Frames(10);
			return session;
		}

		public static Session NewGame(string difficulty = "Medium", string dataFolder = null) {
			Session session = Start(dataFolder);
			Assert.True(session.Button(difficulty));
			session.Frames(40);
			Assert.Equal(Globals.GameMode.Equip, G.CurrentGameMode);
			return session;
		}

		/// <summary>The map's location at index i of Scenes.Locations, on a map that finished its intro.</summary>
		public static Vector2 Location(string name) {
			int i = Array.IndexOf(Scenes.Locations, name);
			return new Vector2(48 + 96 * (i % 5), i < 5 ? 232 : 88);
		}

		/// <summary>From Equip, Done, then the location tapped on the map: the night's Prepare.</summary>
		public static void ToNight(Session session, string location = "PostOffice") {
			session.Click(EquipDone.x, EquipDone.y);
			session.Frames(130);
			Assert.Equal(Globals.GameMode.PickLocation, G.CurrentGameMode);
			Vector2 place = Location(location);
			session.Click(place.x, place.y);
			session.Frames(40);
			Assert.Equal(Globals.GameMode.Prepare, G.CurrentGameMode);
		}

		/// <summary>
		/// From Equip, the game resumed from a save made there, which reopens at Victory: the
		/// Survived screen of a night at the gym.
		/// </summary>
		public static void ToSurvived(Session session) {
			G.SelectedEnvironmentName = "Gym";
			G.SaveGame();
			G.LoadGame();
			session.Frames(3);
		}

		public static void ToDaylight(Session session) {
			ToSurvived(session);
			session.Click(240, 160);
			session.Frames(40);
		}

		/// <summary>The single-slider search screen in place of the Daylight screen's own GUI.</summary>
		public static SearchGUI SingleSliderSearch(Session session) {
			GameObject.Find("DaylightGUI").active = false;
			SearchGUI search = new GameObject("SearchGUI").AddComponent<SearchGUI>();
			search.moonImage = new GameObject("Moon", typeof(GUITexture)).guiTexture;
			search.sunImage = new GameObject("Sun", typeof(GUITexture)).guiTexture;
			search.backgroundMask = new GameObject("Mask", typeof(GUITexture)).guiTexture;
			search.searchHoursText = new GameObject("SearchHours", typeof(GUIText)).guiText;
			search.setupHoursText = new GameObject("SetupHours", typeof(GUIText)).guiText;
			search.searchResultsHeader = new GameObject("Header", typeof(GUIText)).guiText;
			search.searchResultText = new GameObject("Result", typeof(GUIText)).guiText;
			search.searchResultImage = new GameObject("ResultImage", typeof(GUITexture)).guiTexture;
			session.Frames(1);
			return search;
		}

		/// <summary>The screen point of the centre of a node of the night's grid.</summary>
		public static Vector2 Cell(int x, int z) {
			return new Vector2((x + 0.5f) * 480f / Scenes.GridX, (z + 0.5f) * 320f / Scenes.GridZ);
		}

		public static void Drag(Session session, Vector2 from, Vector2 to) {
			session.Drag(from.x, from.y, to.x, to.y);
			session.Frames(2);
		}

		public static void Click(Session session, Vector2 at) {
			session.Click(at.x, at.y);
		}

		public static Weapon Weapon(string name) {
			foreach (Weapon weapon in G.Weapons) {
				if (weapon.weaponName == name) {
					return weapon;
				}
			}
			return null;
		}

		public static T Find<T>(string name) where T : Component {
			return (T)GameObject.Find(name).GetComponent(typeof(T));
		}

		public static ArrayList All(Type type) {
			ArrayList found = new ArrayList();
			foreach (GameObject go in Host.Objects) {
				Component c = go.GetComponent(type);
				if (c != null && go.transform.position.x > -900) {
					found.Add(c);
				}
			}
			return found;
		}

		public static Human Human(string name) {
			return Defense.FindHuman(name);
		}

		public static bool Drawn(string kind, string text) {
			foreach (GuiCall call in Host.Drawn) {
				if (call.Kind == kind && call.Text == text) {
					return true;
				}
			}
			return false;
		}

		public static void NoErrors() {
			Assert.DoesNotContain(Host.Log, line => line.StartsWith("error"));
		}
	}
}
