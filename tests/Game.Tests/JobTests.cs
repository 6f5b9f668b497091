/*
 * Drives the game through the host one step at a time and checks what its scripts leave behind.
 * Each test opens a session with the helpers imported from Play and feeds it taps, drags, presses,
 * keys and frame steps. It then asserts on Host.LoadedScenes, the current game mode, counts, texts
 * and Host.Log. Most tests climb the same ladder of modes: new game, then Equip, PickLocation, and
 * Night in Prepare and then Defend, and on to Survived, Daylight, Victory or Defeat, stepping
 * frames until each scene has loaded. Host.Stop, followed by Start on the same data folder,
 * carries the saved preferences from one session to the next.
 */
using System.Collections;
using System.IO;
using GamePlayer;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests {
	/// <summary>One short test for each of the game's jobs, played through the player's scenes.</summary>
	public class JobTests {
		[Fact]
		public void StartShowsNewOrLoadAndWarnsSamsungAndroid21First() {
			Session session = Start();
			Assert.Equal(new[] { "NewOrLoad" }, Host.LoadedScenes);
			Assert.True(Drawn("Button", "Medium"));
			NoErrors();

			// The second session is built by hand so the device can be set first: Reset clears the
			// first session, Register puts the scenes back, and SetDevice comes before Host.Start
			// so the scene's first step already sees the device.
			Host.Reset();
			Scenes.Register();
			Host.SetDevice("0", "GT-I9000", "Android OS 2.1-update1", 512);
			Host.Start("Start");
			Host.Step();
			// After the second step only Start is loaded, so the game waits on the warning instead
			// of moving to NewOrLoad.
			Assert.True(Drawn("Box", "WARNING!"));
			Host.Step();
			Assert.Equal(new[] { "Start" }, Host.LoadedScenes);
			// The press and the release fall on separate steps because GetMouseButtonUp needs the
			// button up now and down on the step before; the ten steps after give the scene change
			// time to finish.
			Host.SetMouse(240, 40, true);
			Host.Step();
			Host.SetMouse(240, 40, false);
			for (int i = 0; i < 10; i++) {
				Host.Step();
			}
			Assert.Equal(new[] { "NewOrLoad" }, Host.LoadedScenes);
		}

		[Fact]
		public void NewGameSetsDifficultyAndStartsWithTheStartingStock() {
			// Each pair is button text and expected multiplier: Easy 0.7, Medium 1, Hard 1.5. Each
			// NewGame starts over, so the asserts after the loop see only the Hard game.
			foreach (object[] choice in new[] { new object[] { "Easy", 0.7f }, new object[] { "Medium", 1f }, new object[] { "Hard", 1.5f } }) {
				NewGame((string)choice[0]);
				Assert.Equal((float)choice[1], G.Difficulty);
			}
			Assert.Equal(new[] { "Equip" }, Host.LoadedScenes);
			// Counts one for each named survivor holding a .22 Pistol; together with those still
			// in the inventory there must be four.
			int pistolsHeld = 0;
			foreach (string name in Scenes.SurvivorNames) {
				pistolsHeld += Find<ArmableSurvivor>(name).Weapon.weaponName == ".22 Pistol" ? 1 : 0;
			}
			Assert.Equal(4, pistolsHeld + Weapon(".22 Pistol").NumInInventory);
			Assert.Equal(1, Weapon("9mm Glock 17").NumInInventory);
			// The starting stock, in order: 8 sandbags, 1 bomb, 1 spongecake and 2 molotovs.
			Assert.Equal(new[] { 8, 1, 1, 2 }, new[] { G.NumSandbagsToPlace, G.NumBombsToPlace, G.NumSpongecakesToPlace, G.NumMolotovsToThrow });
			NoErrors();
		}

		[Fact]
		public void ResumeReopensASavedNightAtPrepareWithWhatWasPlaced() {
			string data = NewDataFolder();
			Session session = NewGame("Hard", data);
			Drag(session, Panel1, Oma);
			ToNight(session, "Alley");
			Drag(session, SandbagSource, Cell(9, 7));
			Drag(session, BombSource, Cell(9, 4));
			session.Button("Done");
			session.Frames(5);
			Assert.Equal(Globals.GameMode.Defend, G.CurrentGameMode);
			// Stopping the host writes the preferences into the data folder, and Start(data) reads
			// them back.
			Host.Stop();

			session = Start(data);
			Assert.True(session.Button("Resume"));
			session.Frames(40);
			Assert.Equal(Globals.GameMode.Prepare, G.CurrentGameMode);
			Assert.Equal(new[] { "Night", "Alley" }, Host.LoadedScenes);
			Assert.Equal(1.5f, G.Difficulty);
			// Each placement used up one item: 8 sandbags less one leaves 7, and 1 bomb less one
			// leaves 0.
			Assert.Equal(7, G.NumSandbagsToPlace);
			Assert.Equal(0, G.NumBombsToPlace);
			// Cell (9, 7) comes back at its centre, x 9.5 and z 7.5, with a sandbag at height 0.3
			// and a bomb at 0.1.
			Assert.Equal(new Vector3(9.5f, 0.3f, 7.5f), ((Obstacle)All(typeof(Obstacle))[0]).transform.position);
			Assert.Equal(new Vector3(9.5f, 0.1f, 4.5f), ((Bomb)All(typeof(Bomb))[0]).transform.position);
			// The Glock handed to Oma at Equip before the save is still hers after Resume.
			Assert.Equal("9mm Glock 17", Human("Oma").Weapon.weaponName);
			Assert.Equal(4, All(typeof(Human)).Count);

			// A save made in Search reopens at Equip, any other at Victory.
			PlayerPrefs.SetInt("0", 1);
			G.LoadGame();
			session.Frames(2);
			Assert.Equal(Globals.GameMode.Equip, G.CurrentGameMode);
			PlayerPrefs.SetInt("0", 2);
			G.LoadGame();
			session.Frames(2);
			Assert.Equal(Globals.GameMode.Victory, G.CurrentGameMode);
			Assert.Equal(new[] { "Survived" }, Host.LoadedScenes);
		}

		[Fact]
		public void ArmingMovesWeaponsBetweenInventoryAndSurvivorsAndDoneRegistersThem() {
			Session session = NewGame();
			Weapon glock = Weapon("9mm Glock 17"), pistol = Weapon(".22 Pistol");
			// The drag from Panel1 gives Token the Glock and takes the only one out of the
			// inventory (1 to 0), leaving the first panel to show the spare .22 Pistol.
			Drag(session, Panel1, Token);
			Assert.Same(glock, Find<ArmableSurvivor>("Token").Weapon);
			Assert.Equal(0, glock.NumInInventory);
			Assert.Equal(1, pistol.NumInInventory);
			Assert.Equal(".22 Pistol Panel", Find<GUITexture>("Item1Panel").texture.name);
			Click(session, EquipDone);
			session.Frames(40);
			Assert.Equal(Globals.GameMode.PickLocation, G.CurrentGameMode);
			// Zed was never touched, so Zed keeps the pistol the new game handed out.
			Assert.Same(glock, G.GetEquippedSurvivor("Token").Weapon);
			Assert.Same(pistol, G.GetEquippedSurvivor("Zed").Weapon);
			NoErrors();
		}

		[Fact]
		public void ArmingListScrollsPastThreeAndHidesTheDead() {
			Session session = Start();
			foreach (string name in new[] { "Hunting Rifle", "Pump Shotgun", "Uzi" }) {
				// One each of the rifle, shotgun and Uzi makes the list longer than the three
				// panels shown.
				Weapon(name).NumInInventory = 1;
			}
			// The dead survivor is set up before Medium is pressed: an inactive object carrying a
			// Human named Zed is reported killed, so the new game leaves Zed out.
			GameObject zed = new GameObject("Dead", typeof(Human));
			zed.active = false;
			((Human)zed.GetComponent(typeof(Human))).survivorName = "Zed";
			G.HandleHumanKilled((Human)zed.GetComponent(typeof(Human)));
			session.Button("Medium");
			session.Frames(40);
			Assert.Null(GameObject.Find("Zed"));
			Assert.False(Find<GUITexture>("Survivor4MojoLevel").enabled);
			// Three pistols for three survivors leave one, then the Glock, rifle, shotgun and Uzi.
			Assert.Equal(".22 Pistol Panel", Find<GUITexture>("Item1Panel").texture.name);
			// One ScrollDown moves the list by one item, so the Glock, Hunting Rifle and Pump
			// Shotgun now fill panels 1 to 3.
			Click(session, ScrollDown);
			Assert.Equal("9mm Glock 17 Panel", Find<GUITexture>("Item1Panel").texture.name);
			Assert.Equal("Pump Shotgun Panel", Find<GUITexture>("Item3Panel").texture.name);
			Click(session, EquipDone);
			session.Frames(40);
			Assert.Null(G.GetEquippedSurvivor("Zed"));
		}

		[Fact]
		public void AFoundItemGivenToASurvivorIsUsedUpAndLiftsTheirMojo() {
			Session session = Start();
			Weapon chocolate = Weapon("Rich, sensual, dark...chocolate");
			chocolate.NumInInventory = 1;
			session.Button("Medium");
			session.Frames(40);
			// Dragging Panel2 onto Candi uses up the chocolate and lifts Candi's mojo to 80; the
			// emptied second panel is then hidden.
			Drag(session, Panel2, Candi);
			Assert.Equal(80, G.CandiMojo);
			Assert.Equal(0, chocolate.NumInInventory);
			// The asserted bar height is 0.8 of 74 pixels, 59.2, for a mojo of 80; the last
			// argument is the number of decimal places compared.
			Assert.Equal(0.8f * 74, Find<GUITexture>("Survivor2MojoLevel").pixelInset.height, 3);
			Assert.False(Find<GUITexture>("Item2Panel").enabled);
			NoErrors();
		}

		[Fact]
		public void ATapPicksTheLocationAndAPanDoesNot() {
			Session session = NewGame();
			Click(session, EquipDone);
			session.Frames(130);
			Vector2 warehouse = Location("Warehouse");
			// The drag ends on the Warehouse but starts 100 pixels left of it, so it is a pan: the
			// mode stays PickLocation and the map shifts on screen.
			session.Drag(warehouse.x - 100, warehouse.y, warehouse.x, warehouse.y);
			session.Frames(40);
			Assert.Equal(Globals.GameMode.PickLocation, G.CurrentGameMode);
			// The Warehouse's screen point is read again from the camera because the pan moved it
			// away from the point Location gave; a precision of 0 compares the two values rounded
			// to whole pixels.
			Vector3 moved = Camera.main.WorldToScreenPoint(GameObject.Find("Warehouse").transform.position);
			Assert.NotEqual(warehouse.x, moved.x, 0);
			session.Click(moved.x, moved.y);
			session.Frames(40);
			Assert.Equal("Warehouse", G.SelectedEnvironmentName);
			Assert.Equal(new[] { "Night", "Warehouse" }, Host.LoadedScenes);
		}

		[Fact]
		public void PreparePlacesMovesAndDeletesDefencesThenStartsTheNight() {
			Session session = NewGame();
			ToNight(session);
			Drag(session, SandbagSource, Cell(9, 7));
			// The second drag onto the occupied cell (9, 7) places nothing: after three drags
			// there are two sandbags, and 8 less 2 leaves 6.
			Drag(session, SandbagSource, Cell(9, 7));
			Drag(session, SandbagSource, Cell(10, 7));
			Assert.Equal(6, G.NumSandbagsToPlace);
			Assert.Equal(2, All(typeof(Obstacle)).Count);
			foreach (Obstacle sandbag in All(typeof(Obstacle))) {
				Assert.Equal("SandbagsNorthwest", sandbag.renderer.material.mainTexture.name);
			}
			Drag(session, Cell(10, 7), Cell(10, 9));
			// Moving the sandbag from (10, 7) to (10, 9) and then onto DeleteTarget gives it back,
			// so 6 becomes 7 and only the one at (9, 7) is left.
			Drag(session, Cell(10, 9), DeleteTarget);
			Assert.Equal(7, G.NumSandbagsToPlace);
			Assert.Equal(new Vector3(9.5f, 0.3f, 7.5f), ((Obstacle)Assert.Single(All(typeof(Obstacle)))).transform.position);
			Drag(session, BombSource, Cell(9, 3));
			Drag(session, SpongecakeSource, Cell(10, 3));
			Assert.Equal(0, G.NumBombsToPlace);
			Assert.Equal(0, G.NumSpongecakesToPlace);
			// Dragging from an occupied cell moves what is on it: the bomb lands at the centre of
			// (8, 3), at height 0.1.
			Drag(session, Cell(9, 3), Cell(8, 3));
			Assert.Equal(new Vector3(8.5f, 0.1f, 3.5f), ((Bomb)All(typeof(Bomb))[0]).transform.position);
			Drag(session, Cell(10, 3), DeleteTarget);
			Assert.Equal(1, G.NumSpongecakesToPlace);
			Assert.Empty(All(typeof(Spongecake)));
			Vector3 token = Camera.main.WorldToScreenPoint(Human("Token").transform.position);
			// Token is dragged from the screen point of its body to cell (15, 2) and stands at
			// that cell's centre, at height 0.5.
			Drag(session, new Vector2(token.x, token.y), Cell(15, 2));
			Assert.Equal(new Vector3(15.5f, 0.5f, 2.5f), Human("Token").transform.position);

			session.Button("Done");
			// LoadingText shows as soon as Done is pressed, before any frame is stepped; three
			// frames later the night is in Defend and saved.
			Assert.True(GameObject.Find("LoadingText").active);
			session.Frames(3);
			Assert.Equal(Globals.GameMode.Defend, G.CurrentGameMode);
			Assert.True(G.SavedGameExists);
			NoErrors();
		}

		[Fact]
		public void AWallThatCutsTheZombiesOffMakesTheHelpButtonBlink() {
			Session session = NewGame();
			ToNight(session, "Alley");
			// Eight sandbags, all that the new game gives, fill cells (10, 3) to (10, 10) in one
			// line.
			for (int z = 3; z <= 10; z++) {
				Drag(session, SandbagSource, Cell(10, z));
			}
			session.Frames(10);
			Assert.True(Defense.IsBlocked);
			GUITexture help = Find<GUITexture>("HelpButton");
			// Over 30 frames the green of the help button's colour must drop below 0.4, while red
			// stays at 0.5, the GUITexture default.
			float lowest = 1;
			for (int i = 0; i < 30; i++) {
				session.Frames(1);
				lowest = Mathf.Min(lowest, help.color.g);
			}
			Assert.True(lowest < 0.4f);
			Assert.Equal(0.5f, help.color.r);
		}

		[Fact]
		public void TheFirstNightIsWonAgainstEveryZombie() {
			Session session = NewGame();
			ToNight(session);
			// The count is read before Done, while still in Prepare, and compared with the kills
			// once the night ends; 900 frames are 30 seconds at the fixed 1/30 deltaTime.
			int expected = ZombieGenerator.NumZombiesTonight;
			session.Button("Done");
			session.Frames(900);
			Assert.Equal(Globals.GameMode.Victory, G.CurrentGameMode);
			Assert.Equal(new[] { "Survived" }, Host.LoadedScenes);
			Assert.Equal(expected, G.TotalZombiesKilled);
			// No molotov was thrown, so the starting 2 remain.
			Assert.Equal(2, G.NumMolotovsToThrow);
			NoErrors();
		}

		[Fact]
		public void ALateNightOnHardWithoutDefencesIsLost() {
			Session session = NewGame("Hard");
			G.SelectedEnvironmentName = "Store";
			// Eighteen EndNight calls on Store push the game to a late night before Gym is chosen,
			// and no defences are placed.
			for (int i = 0; i < 18; i++) {
				G.EndNight();
			}
			ToNight(session, "Gym");
			session.Button("Done");
			session.Frames(3);
			// Steps in blocks of 30 frames, one second each, for as long as Defend lasts, up to
			// 200 blocks or 6000 frames; the 40 frames after that let the Defeat scene load.
			for (int i = 0; i < 200 && G.CurrentGameMode == Globals.GameMode.Defend; i++) {
				session.Frames(30);
			}
			session.Frames(40);
			Assert.Equal(Globals.GameMode.Defeat, G.CurrentGameMode);
			Assert.Equal(new[] { "DefeatMobilePlatforms" }, Host.LoadedScenes);
		}

		[Fact]
		public void SurvivedEndsTheNightAndATapGoesToTheDaySearch() {
			Session session = NewGame();
			ToSurvived(session);
			Assert.Equal(new[] { "Survived" }, Host.LoadedScenes);
			Assert.Equal(1, G.NightsSurvived);
			Assert.Equal(1, G.NightsStayedInCurrentEnvironment);
			Assert.Equal(0, G.NightLastStayedInCurrentEnvironment);
			Assert.Equal(1f, G.CurrentEnvironmentHeat);
			Assert.Equal("You survived the first night", Find<GUIText>("TitleText").text);
			Assert.Equal("19 nights until rescue", Find<GUIText>("RemainingText").text);
			Assert.Equal("Zombies killed: 0", Find<GUIText>("StatsText").text);
			// (240, 160) is the centre of the 480 by 320 screen that BackImage spans in the last
			// test.
			session.Click(240, 160);
			session.Frames(40);
			Assert.Equal(Globals.GameMode.Search, G.CurrentGameMode);
			Assert.Equal(new[] { "Daylight" }, Host.LoadedScenes);
		}

		[Fact]
		public void TheDaySearchCreditsWhatItShowsAndGoesToEquip() {
			Session session = NewGame();
			ToDaylight(session);
			// Token's slider to 0 hours, Zed's to 3.
			session.Press(154, 238);
			session.Release(154, 238);
			session.Press(214, 174);
			session.Release(214, 174);
			Assert.Equal("x 1", Find<GUIText>("NumBombsToBuild").text);
			Assert.Equal("x 6", Find<GUIText>("NumSandbagsToBuild").text);
			Assert.Equal("3 hours", Find<GUIText>("ZedSearchHours").text);
			session.Button("Done");
			session.Frames(40);
			Assert.True(GameObject.Find("SearchResultsHeader").active);
			// The results appear over time, so frames are stepped in blocks of 30, up to 40
			// blocks, until an OK button is drawn.
			for (int i = 0; i < 40 && !Drawn("Button", "OK"); i++) {
				session.Frames(30);
			}
			// Bombs are read just before OK, so the +1 checks the search's credit alone; sandbags
			// end at the 6 shown.
			int bombs = G.NumBombsToPlace;
			Assert.True(session.Button("OK"));
			session.Frames(1);
			Assert.Equal(6, G.NumSandbagsToPlace);
			Assert.Equal(bombs + 1, G.NumBombsToPlace);
			// Token's 0 hours are kept in previousTobySearchHours and Zed's 3 in
			// previousZedSearchHours.
			Assert.Equal(0, G.previousTobySearchHours);
			Assert.Equal(3, G.previousZedSearchHours);
			session.Frames(40);
			Assert.Equal(Globals.GameMode.Equip, G.CurrentGameMode);
			Assert.True(G.SavedGameExists);
			NoErrors();
		}

		[Fact]
		public void TheSingleSliderSearchSetsHoursResolvesAndPagesTheFinds() {
			Session session = NewGame();
			ToDaylight(session);
			SearchGUI search = SingleSliderSearch(session);
			Assert.Equal(16, G.NumSandbagsToPlace);
			// The drag is 2/18 of the 480-pixel width, about 53.3 pixels; afterwards search shows
			// 10 hours and setup 2, and sandbags fall from 16 to 8.
			session.Drag(100, 100, 100 + 480 * 2 / 18f, 100);
			Assert.Equal("Search time: 10 hours", search.searchHoursText.text);
			Assert.Equal("Setup defense time: 2 hours", search.setupHoursText.text);
			Assert.Equal(8, G.NumSandbagsToPlace);

			foreach (Weapon weapon in G.Weapons) {
				weapon.findChancePerDay = 1;
			}
			int bombs = G.NumBombsToPlace;
			Assert.True(session.Button("SEARCH"));
			session.Frames(1);
			int pages = 1;
			// ">" is pressed until it is no longer drawn, which counts the pages of finds.
			while (session.Button(">")) {
				pages++;
				session.Frames(1);
			}
			// Four pages, plus one for each extra find: a bomb beyond the count before SEARCH, a
			// spongecake beyond the starting 1, or a molotov beyond the starting 2. For example, a
			// new bomb and a new molotov but no spongecake give six pages.
			int extras = (G.NumBombsToPlace > bombs ? 1 : 0) + (G.NumSpongecakesToPlace > 1 ? 1 : 0) + (G.NumMolotovsToThrow > 2 ? 1 : 0);
			Assert.Equal(4 + extras, pages);
			Assert.True(session.Button("<"));
			Assert.True(session.Button("DONE"));
			session.Frames(40);
			Assert.Equal(Globals.GameMode.Equip, G.CurrentGameMode);
			NoErrors();
		}

		[Fact]
		public void VictoryFromNight19ShowsTheOutcomeAndPlayAgainStartsAnew() {
			Session session = NewGame("Hard");
			G.SelectedEnvironmentName = "Gym";
			// Nineteen EndNight calls, then a save and a load, reach the end of the game at once.
			for (int i = 0; i < 19; i++) {
				G.EndNight();
			}
			G.SaveGame();
			G.LoadGame();
			session.Frames(3);
			Assert.Equal(new[] { "VictoryMobilePlatforms" }, Host.LoadedScenes);
			// The movie line comes from PlayMovie, which only logs "movie " and the path.
			Assert.Contains("movie YouWin.3gp", Host.Log);
			Assert.StartsWith("Rescued! You outlasted the horde on Hard.\n\nZombies killed: 0", Find<GUIText>("StatsText").text);
			Assert.True(session.Button("Play Again"));
			session.Frames(2);
			Assert.Equal(Globals.GameMode.NewOrLoad, G.CurrentGameMode);
			Assert.Equal(0, G.NightsSurvived);
		}

		[Fact]
		public void DefeatPlaysTheMovieShowsTheStatsAndDeletesTheSave() {
			Session session = NewGame();
			ToNight(session);
			session.Button("Done");
			session.Frames(3);
			Assert.True(G.SavedGameExists);
			foreach (Human human in All(typeof(Human))) {
				// Damage of 1000 to each Human ends the night in defeat.
				human.TakeDamage(1000);
			}
			session.Frames(40);
			Assert.Equal(new[] { "DefeatMobilePlatforms" }, Host.LoadedScenes);
			Assert.Contains("movie YouLose.3gp", Host.Log);
			// The save is deleted on defeat, and NightsText appears five frames later.
			Assert.False(G.SavedGameExists);
			session.Frames(5);
			Assert.True(GameObject.Find("NightsText").active);
			Assert.Equal("Nights survived: 0", Find<GUIText>("NightsText").text);
			Assert.True(session.Button("Play Again"));
			session.Frames(2);
			Assert.Equal(new[] { "NewOrLoad" }, Host.LoadedScenes);
			Assert.True(Drawn("Button", "Easy"));
		}

		[Fact]
		public void TheMenuOpensOnceAndItsButtonsContinuePlayAgainAndQuit() {
			Session session = Start();
			// Menu pressed at NewOrLoad loads no Menu scene.
			session.Key(KeyCode.Menu);
			session.Frames(1);
			Assert.DoesNotContain("Menu", Host.LoadedScenes);
			session.Button("Medium");
			session.Frames(40);
			session.Key(KeyCode.Menu);
			// Two Menu presses in a row still load Menu only once, beside Equip.
			session.Key(KeyCode.Menu);
			Assert.Equal(new[] { "Equip", "Menu" }, Host.LoadedScenes);
			Assert.True(session.Button("Continue"));
			session.Frames(20);
			Assert.Null(GameObject.Find("Menu"));
			Assert.False(G.IsMenuVisible);
			// Play Again in the middle of a night keeps nothing of it.
			ToNight(session);
			Drag(session, SandbagSource, Cell(9, 7));
			Drag(session, SpongecakeSource, Cell(10, 3));
			// The night is saved with a sandbag and a spongecake placed, so Play Again has to
			// clear both the save and the placements.
			G.SaveGame();
			session.Key(KeyCode.Menu);
			session.Frames(1);
			Assert.True(session.Button("Play Again"));
			session.Frames(2);
			Assert.False(G.SavedGameExists);
			Assert.Equal(Globals.GameMode.NewOrLoad, G.CurrentGameMode);
			Assert.Empty(G.GetRecordedObstacles());
			// The spongecake placed before is back in stock at the starting 1.
			Assert.Equal(1, G.NumSpongecakesToPlace);
			session.Button("Easy");
			session.Frames(40);
			session.Key(KeyCode.Menu);
			session.Frames(1);
			Assert.True(session.Button("Quit"));
			session.Frames(1);
			Assert.True(Host.QuitRequested);
		}

		[Fact]
		public void EscapeQuitsAndThePrefsAreKept() {
			string data = NewDataFolder();
			Session session = NewGame("Medium", data);
			G.SelectedEnvironmentName = "Gym";
			G.SaveGame();
			session.Key(KeyCode.Escape);
			Assert.True(session.HasQuit);
			Host.Stop();
			// Stop writes PlayerPrefs.txt into the data folder, and a new Start on that folder
			// offers Resume from the save made before Escape.
			Assert.True(File.Exists(Path.Combine(data, "PlayerPrefs.txt")));
			Start(data);
			Assert.True(Drawn("Button", "Resume"));
		}

		[Fact]
		public void UnpaidGamesAreSentToPleasePurchaseAfterTheFirstNight() {
			Session session = NewGame();
			// New games start as the full version; clearing isFullVersion makes IsPaid false, and
			// the first night can still be reached.
			Assert.True(G.isFullVersion);
			G.isFullVersion = false;
			Assert.False(G.IsPaid);
			ToNight(session);

			// Each part starts a new game and marks it unpaid. After one ended night, Done at
			// Equip leads to PleasePurchase, and ending that mode goes on to PickLocation.
			session = NewGame();
			G.isFullVersion = false;
			G.SelectedEnvironmentName = "Gym";
			G.EndNight();
			Click(session, EquipDone);
			session.Frames(40);
			Assert.Equal(Globals.GameMode.PleasePurchase, G.CurrentGameMode);
			Assert.Equal(new[] { "PleasePurchase" }, Host.LoadedScenes);
			G.EndCurrentGameMode();
			session.Frames(40);
			Assert.Equal(Globals.GameMode.PickLocation, G.CurrentGameMode);

			// With three nights ended, the mode is still PleasePurchase after Done and one
			// EndCurrentGameMode, where a single night led on to PickLocation.
			session = NewGame();
			G.isFullVersion = false;
			G.SelectedEnvironmentName = "Gym";
			for (int i = 0; i < 3; i++) {
				G.EndNight();
			}
			Click(session, EquipDone);
			session.Frames(40);
			G.EndCurrentGameMode();
			session.Frames(40);
			Assert.Equal(Globals.GameMode.PleasePurchase, G.CurrentGameMode);
		}

		[Fact]
		public void MusicPlaysOutsideDefendFadesInDefendAndSoundsTakeTheFirstFreeSource() {
			Session session = NewGame();
			Assert.True(G.backMusic.isPlaying);
			Assert.Equal(1f, G.backMusic.volume);
			ToNight(session);
			session.Button("Done");
			// Sixty frames, two seconds into Defend, find the music near half volume, and by 150
			// frames it has stopped.
			session.Frames(60);
			Assert.InRange(G.backMusic.volume, 0.4f, 0.6f);
			session.Frames(90);
			Assert.False(G.backMusic.isPlaying);

			// Each hurt source is stopped first so that all are free; the first clip then takes
			// source 0 and leaves source 1 idle, and four clips reach source 2.
			foreach (AudioSource source in G.zombieHurtSources) {
				source.Stop();
			}
			G.PlayZombieHurtClip();
			Assert.True(G.zombieHurtSources[0].isPlaying);
			Assert.False(G.zombieHurtSources[1].isPlaying);
			G.PlayZombieHurtClip();
			G.PlayZombieHurtClip();
			G.PlayZombieHurtClip();
			Assert.True(G.zombieHurtSources[2].isPlaying);
		}

		[Fact]
		public void FrenchUsesTheFrenchStringsAndMap() {
			Session session = Start(null, SystemLanguage.French);
			Assert.True(Drawn("Button", "Facile"));
			session.Button("Moyen");
			session.Frames(40);
			Click(session, EquipDone);
			session.Frames(40);
			Assert.Equal("MapFrench", GameObject.Find("Map").renderer.sharedMaterial.mainTexture.name);

			// Start(null, ...) runs without a data folder, and a German system gets the English
			// button text.
			Start(null, SystemLanguage.German);
			Assert.True(Drawn("Button", "Easy"));
		}

		[Fact]
		public void TheLegacyPrepareScreenPlacesASandbagAtTheSnappedPoint() {
			Session session = NewGame();
			ToNight(session);
			// The legacy prepare screen is built by hand, with its three button textures and the
			// sandbag prefab taken from Defense, and then given a frame to draw.
			PrepareModeGUI prepare = new GameObject("PrepareModeGUI").AddComponent<PrepareModeGUI>();
			prepare.placeObstaclesButtonTexture = new Texture2D("PlaceObstacles");
			prepare.equipButtonTexture = new Texture2D("Equip");
			prepare.endPrepareButtonTexture = new Texture2D("EndPrepare");
			prepare.sandbagsPrefab = Defense.sandbagsObstaclePrefab;
			session.Frames(1);
			// The tap at (22, 306) brings up its choices, among them an SB button for sandbags.
			session.Click(22, 306);
			session.Frames(1);
			Assert.True(session.Button("SB"));
			Vector2 ground = Cell(5, 5);
			// The tap lands 3 pixels right of the centre of cell (5, 5), yet the sandbag snaps to
			// x 5.5 and z 5.5, at height 2.5 on this screen.
			session.Click(ground.x + 3, ground.y);
			int placed = 0;
			foreach (Obstacle sandbag in All(typeof(Obstacle))) {
				Assert.Equal(new Vector3(5.5f, 2.5f, 5.5f), sandbag.transform.position);
				placed++;
			}
			Assert.Equal(1, placed);
		}

		[Fact]
		public void TheLegacyEquipScreenAsksForDefenseAndASurvivorRegistersItsWeapon() {
			Session session = NewGame();
			new GameObject("EquipGUI").AddComponent<EquipGUI>();
			session.Frames(1);
			Assert.True(session.Button("Finish Equip"));
			Assert.Contains(Host.Log, line => line.Contains("'Defense'"));

			// The figure carries a renderer, an animation manager, a Biped and a GUIText child for
			// its label; DontDestroyOnLoad keeps it through the scene loads that ToNight makes.
			GameObject figure = new GameObject("TokenFigure", typeof(MeshRenderer), typeof(BillboardAnimationManager), typeof(Biped));
			new GameObject("Label", typeof(GUIText)).transform.parent = figure.transform;
			Survivor survivor = figure.AddComponent<Survivor>();
			survivor.survivorName = "Token";
			Object.DontDestroyOnLoad(figure);
			session.Frames(1);
			survivor.Weapon = Weapon("9mm Glock 17");
			Assert.Equal("Token: 9mm Glock 17", figure.GetComponentInChildren(typeof(GUIText)).guiText.text);
			// The figure is switched off and on again before the night, and the night then shows
			// Token with the Glock both as equipped and on the Human.
			figure.active = false;
			figure.active = true;
			ToNight(session);
			Assert.Equal("9mm Glock 17", G.GetEquippedSurvivor("Token").Weapon.weaponName);
			Assert.Equal("9mm Glock 17", Human("Token").Weapon.weaponName);
		}

		[Fact]
		public void TheHelpButtonShowsTheScreensHelpAndASecondTapGoesBack() {
			Session session = NewGame();
			Color normal = Find<GUITexture>("BackImage").color;
			// Help shows ArmHelp and changes the back image's red; Done while help is up leaves
			// the mode at Equip, and a second tap restores the colour.
			Click(session, EquipHelp);
			Assert.True(G.IsHelpVisible);
			Assert.True(Drawn("Label", G.Localization.GetString(Localization.ResourceKey.ArmHelp)));
			Assert.NotEqual(normal.r, Find<GUITexture>("BackImage").color.r);
			Click(session, EquipDone);
			session.Frames(40);
			Assert.Equal(Globals.GameMode.Equip, G.CurrentGameMode);
			Click(session, EquipHelp);
			Assert.False(G.IsHelpVisible);
			Assert.Equal(normal.r, Find<GUITexture>("BackImage").color.r);

			ToNight(session);
			// At night the help button sits at (29, 26), and its help hides the Done button.
			Click(session, new Vector2(29, 26));
			Assert.True(Drawn("Label", G.Localization.GetString(Localization.ResourceKey.PrepareDefensesHelp)));
			Assert.False(Drawn("Button", "Done"));
		}

		[Fact]
		public void BillboardsShareOneQuadAndAnimateTheirFrames() {
			Session session = Start();
			GameObject first = new GameObject("First", typeof(Billboard));
			// The second billboard also carries a MeshCollider, which gets the same quad as its
			// sharedMesh; after one frame each Billboard has set itself up and is disabled.
			GameObject second = new GameObject("Second", typeof(MeshCollider), typeof(Billboard));
			((Billboard)second.GetComponent(typeof(Billboard))).texture = new Texture2D("Face");
			session.Frames(1);
			Mesh quad = ((MeshFilter)first.GetComponent(typeof(MeshFilter))).mesh;
			Assert.Equal(4, quad.vertices.Length);
			Assert.Same(quad, ((MeshFilter)second.GetComponent(typeof(MeshFilter))).mesh);
			Assert.Same(quad, ((MeshCollider)second.collider).sharedMesh);
			Assert.Equal("Face", second.renderer.sharedMaterial.mainTexture.name);
			Assert.False(((Billboard)second.GetComponent(typeof(Billboard))).enabled);

			GameObject figure = new GameObject("Figure", typeof(MeshRenderer), typeof(BillboardAnimationManager));
			foreach (BillboardAnimation.AnimationName name in new[] { BillboardAnimation.AnimationName.Standing, BillboardAnimation.AnimationName.Dying }) {
				BillboardAnimation animation = figure.AddComponent<BillboardAnimation>();
				animation.animationName = name;
				animation.loop = name == BillboardAnimation.AnimationName.Standing;
				animation.framesPerSecond = 10;
				animation.frames = new[] { new Texture2D(name + "1"), new Texture2D(name + "2"), new Texture2D(name + "3") };
			}
			BillboardAnimationManager manager = (BillboardAnimationManager)figure.GetComponent(typeof(BillboardAnimationManager));
			manager.WeaponCategory = global::Weapon.WeaponCategory.Rifle;
			// Reads renderer.material, which gives this renderer its own copy of the material on
			// the first read.
			string Shown() { return figure.renderer.material.mainTexture.name; }
			System.Collections.Generic.List<string> shown = new System.Collections.Generic.List<string>();
			for (int i = 0; i < 10; i++) {
				session.Frames(1);
				shown.Add(Shown());
			}
			// Ten frames a second at thirty steps a second: each frame shows three steps, then the next.
			Assert.Equal(3, new System.Collections.Generic.HashSet<string>(shown).Count);
			// A loop of three frames, three steps each, repeats every nine steps, so the tenth
			// reading matches the first.
			Assert.Equal(shown[0], shown[9]);
			// The non-looping Dying animation has stopped on its last frame after 30 frames.
			manager.CurrentAnimation = BillboardAnimation.AnimationName.Dying;
			session.Frames(30);
			Assert.Equal("Dying3", Shown());
		}

		[Fact]
		public void WanderAndGlowStayInBoundsEffectsExpireAndTheMovieControllerStaysOnlyInTheDemo() {
			Session session = Start();
			Transform camera = Camera.main.transform;
			// The camera starts 0.05 inside a corner of the ±7.5 square it must stay within.
			camera.position = new Vector3(7.45f, -7.45f, -10);
			GameObject eyes = new GameObject("Eyes", typeof(MeshRenderer), typeof(EvilGlower));
			GameObject effect = new GameObject("Effect", typeof(OneShotEffect));
			((OneShotEffect)effect.GetComponent(typeof(OneShotEffect))).lifespan = 0.5f;
			SmoothRandom smooth = new SmoothRandom();
			float previous = smooth.Get(1.02f);
			for (int i = 0; i < 300; i++) {
				session.Frames(1);
				Assert.InRange(camera.position.x, -7.5f, 7.5f);
				Assert.InRange(camera.position.y, -7.5f, 7.5f);
				Assert.InRange(eyes.renderer.material.color.a, 0.4f, 1f);
				Assert.InRange(eyes.transform.localScale.x, 0.2f, 0.3f);
				Assert.True(i > 20 ? effect == null : (i > 10 || effect != null));
				// Successive SmoothRandom values at 1.02 may differ by at most 0.01.
				float next = smooth.Get(1.02f);
				Assert.InRange(next - previous, -0.01f, 0.01f);
				previous = next;
			}
			Assert.NotEqual(new Vector3(7.45f, -7.45f, -10), camera.position);

			session.Button("Medium");
			session.Frames(40);
			// The Equip back image spans the whole 480 by 320 screen.
			Assert.Equal(new Rect(0, 0, 480, 320), Find<GUITexture>("BackImage").GetScreenRect());
			GameObject kept = new GameObject("Movie", typeof(MovieController));
			session.Frames(1);
			// Outside the Demo deployment the MovieController's object is gone after one frame,
			// and with Demo set it stays.
			Assert.True(kept == null);
			G.deployment = Globals.DeploymentType.Demo;
			kept = new GameObject("Movie", typeof(MovieController));
			session.Frames(1);
			Assert.True(kept != null);
		}
	}
}
