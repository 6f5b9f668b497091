/*
 * Drives the game through the shared `Play` helpers (taps, drags and frame steps on a `Session`),
 * then checks the rules against the `Globals` and `DefenseModeGlobals` singletons. Both singletons
 * are shared state, so each test first builds a fresh game with `NewGame`, `Start`, or a helper
 * that calls `NewGame`. Pathfinding answers come back through a callback into the static `path`
 * field, which `PathBetween` polls. Night tests place sandbags, bombs, cakes and survivors by
 * dragging on screen, press Done, and then watch the Defend phase frame by frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GamePlayer;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests {
	/// <summary>The rules, branches and error paths the jobs rest on, grouped by the part they belong to.</summary>
	public class RuleTests {
		/// <summary>
		/// Written by the `CalcPath` callback. It is reset to null before each request, so a result
		/// from an earlier request cannot be mistaken for the new one.
		/// </summary>
		private static ArrayList path;

		/// <summary>
		/// Passes false as the last argument of `CalcPath`, then steps up to ten frames until the
		/// callback fills `path`. If the callback runs inside `CalcPath`, the loop never runs. A
		/// result that is still null after ten frames fails the test.
		/// </summary>
		private static ArrayList PathBetween(Session session, Vector3 from, Vector3 to) {
			path = null;
			Defense.Pathfinder.CalcPath(from, to, result => path = result, false);
			for (int i = 0; i < 10 && path == null; i++) {
				session.Frames(1);
			}
			Assert.NotNull(path);
			return path;
		}

		/// <summary>
		/// Drags `sandbags` sandbags into column 10, from z=3 upward. With 7 they fill z=3..9 and
		/// leave z=10 open. With 8 they fill z=3..10, which the path test shows closes the way
		/// round.
		/// </summary>
		private static Session NightAtTheAlley(int sandbags) {
			Session session = NewGame();
			ToNight(session, "Alley");
			for (int z = 3; z < 3 + sandbags; z++) {
				Drag(session, SandbagSource, Cell(10, z));
			}
			session.Frames(2);
			return session;
		}

		[Fact]
		public void PathsGoAroundSandbagsAndThroughThemOnlyWhenThereIsNoWayRound() {
			Session session = NightAtTheAlley(7);
			// Both points are node centres on row 7, one on each side of the column-10 wall.
			Vector3 from = new Vector3(2.5f, 0, 7.5f), to = new Vector3(15.5f, 0, 7.5f);
			ArrayList around = PathBetween(session, from, to);
			Assert.Equal(from, ((PathResultNode)around[0]).position);
			Assert.Equal(to, ((PathResultNode)around[around.Count - 1]).position);
			foreach (PathResultNode node in around) {
				Assert.False(node.isObstacle);
			}
			// The only gap in the wall is at z=10, so the detour must pass through that node.
			Assert.Contains(around.ToArray(), node => ((PathResultNode)node).position == new Vector3(10.5f, 0, 10.5f));

			// Fills the gap. From here on, any path has to cross a sandbag.
			Drag(session, SandbagSource, Cell(10, 10));
			Assert.Equal(PathNode.ObstacleCost, Defense.Pathfinder.GetNodeAtPosition(new Vector3(10.5f, 0, 10.5f)).nodeCost);
			int obstacles = 0;
			foreach (PathResultNode node in PathBetween(session, from, to)) {
				obstacles += node.isObstacle ? 1 : 0;
			}
			// With no way round, the path crosses exactly one obstacle node, and `IsBlocked`
			// reports the blockage.
			Assert.Equal(1, obstacles);
			Assert.True(Defense.IsBlocked);
		}

		[Fact]
		public void PathsMarkStraightNodesAnswerTheSameCellAndComeFromTheCache() {
			Session session = NightAtTheAlley(0);
			ArrayList straight = PathBetween(session, new Vector3(2.5f, 0, 5.5f), new Vector3(6.5f, 0, 5.5f));
			// Going from x=2.5 to x=6.5 passes nodes 2 through 6, so there are five nodes. Only
			// the three interior ones are marked straight.
			Assert.Equal(5, straight.Count);
			Assert.Equal(new[] { false, true, true, true, false }, Array.ConvertAll(straight.ToArray(), node => ((PathResultNode)node).isStraight));

			// Both points lie inside cell (3,3). The path is that one node, placed at the cell's
			// centre.
			ArrayList same = PathBetween(session, new Vector3(3.2f, 0, 3.2f), new Vector3(3.7f, 0, 3.9f));
			Assert.Single(same);
			Assert.Equal(new Vector3(3.5f, 0, 3.5f), ((PathResultNode)same[0]).position);

			// These points round to the same nodes as the first request. The answer is a different
			// list with equal contents.
			ArrayList again = PathBetween(session, new Vector3(2.6f, 0, 5.4f), new Vector3(6.4f, 0, 5.6f));
			Assert.NotSame(straight, again);
			Assert.Equal(straight.ToArray(), again.ToArray());

			// No path wraps from one edge of the grid to the other, and the first node is a neighbour too.
			Assert.Equal(Scenes.GridX, PathBetween(session, new Vector3(Scenes.GridX - 0.5f, 0, 5.5f), new Vector3(0.5f, 0, 6.5f)).Count);
			Assert.True(Items(Defense.Pathfinder.nodes[Scenes.GridX + 1].Neighbors).Contains(Defense.Pathfinder.nodes[0]));

			// A request made before the nodes are built waits for them.
			Defense.Pathfinder.nodes = null;
			// With the nodes cleared, this request has to wait for `DirtyAStar`'s rebuild before
			// it can be answered.
			Defense.DirtyAStar();
			Assert.Equal(5, PathBetween(session, new Vector3(2.5f, 0, 4.5f), new Vector3(6.5f, 0, 4.5f)).Count);
			// Fails if anything logged to `Host.Log` starts with "error".
			NoErrors();
		}

		[Fact]
		public void NodesRoundToTheirCentresAndCorners() {
			Session session = NewGame();
			ToNight(session);
			// `RoundToNode` snaps to the centre of the cell containing the value: 2.3 becomes 2.5
			// and 3.1 becomes 3.5. `RoundToNodeCorner` snaps to the nearest whole number. Each
			// comparison is to four decimal places.
			Assert.Equal(2.5f, Defense.RoundToNode(2.3f), 4);
			Assert.Equal(3.5f, Defense.RoundToNode(3.1f), 4);
			Assert.Equal(2f, Defense.RoundToNodeCorner(2.3f), 4);
			Assert.Equal(3f, Defense.RoundToNodeCorner(2.6f), 4);
			// A negative x or z is outside the grid.
			Assert.False(Defense.IsValidNodePos(new Vector3(-0.5f, 0, 3.5f)));
			Assert.False(Defense.IsValidNodePos(new Vector3(3.5f, 0, -0.5f)));
		}

		[Fact]
		public void SandbagTexturesFollowTheirNeighbours() {
			Session session = NewGame();
			ToNight(session);
			// Builds a plus shape centred on (10,7) and an L shape with its corner at (12,11).
			foreach (Vector2 cell in new[] { Cell(10, 7), Cell(9, 7), Cell(11, 7), Cell(10, 6), Cell(10, 8), Cell(12, 11), Cell(13, 11), Cell(12, 12) }) {
				Drag(session, SandbagSource, cell);
			}
			session.Frames(2);
			// Sandbags are keyed by their world position; they sit at y=0.3.
			Dictionary<Vector3, string> textures = new Dictionary<Vector3, string>();
			foreach (Obstacle sandbag in All(typeof(Obstacle))) {
				textures[sandbag.transform.position] = sandbag.renderer.material.mainTexture.name;
			}
			// The plus's centre, which has four neighbours, is expected to use the cross texture.
			// The L's corner is expected to use a corner texture.
			Assert.Equal("SandbagsCross", textures[new Vector3(10.5f, 0.3f, 7.5f)]);
			Assert.Equal("SandbagsNorthwest", textures[new Vector3(9.5f, 0.3f, 7.5f)]);
			Assert.Equal("SandbagsNortheast", textures[new Vector3(10.5f, 0.3f, 8.5f)]);
			Assert.Equal("SandbagsNorthwestCorner", textures[new Vector3(12.5f, 0.3f, 11.5f)]);
		}

		[Fact]
		public void ZombiesBreakThroughSandbagsEatSpongecakesAndKillUnarmedSurvivors() {
			// Eight sandbags close the wall completely, and the cake at (14,3) gives zombies a
			// second kind of target.
			Session session = NightAtTheAlley(8);
			Drag(session, SpongecakeSource, Cell(14, 3));
			foreach (Human human in All(typeof(Human))) {
				// With no weapons, nothing can kill a zombie, so the night must end in Defeat with
				// zero kills.
				human.Weapon = null;
			}
			session.Button("Done");
			session.Frames(3);
			int fewestSandbags = 8;
			bool seekingCake = false;
			// Runs at most 3000 frames, and only while the game is still in Defend.
			for (int i = 0; i < 3000 && G.CurrentGameMode == Globals.GameMode.Defend; i++) {
				session.Frames(1);
				// Keeps the lowest sandbag count `All` has seen. Any value below 8 means a zombie
				// broke a sandbag.
				fewestSandbags = Math.Min(fewestSandbags, All(typeof(Obstacle)).Count);
				// `Defense` can become null once the night ends, so the loop stops before reading
				// its zombies.
				if (Defense == null) {
					break;
				}
				foreach (Zombie zombie in Defense.Zombies) {
					seekingCake |= zombie.IsSeekingSpongecake;
				}
			}
			Assert.True(fewestSandbags < 8);
			Assert.True(seekingCake);
			// Gives the game 40 more frames to reach Defeat.
			session.Frames(40);
			Assert.Equal(Globals.GameMode.Defeat, G.CurrentGameMode);
			Assert.Equal(0, G.TotalZombiesKilled);
			NoErrors();
		}

		[Fact]
		public void AnEatenSpongecakeIsNoLongerATarget() {
			Session session = NightAtTheAlley(0);
			Drag(session, SpongecakeSource, Cell(14, 3));
			session.Button("Done");
			session.Frames(3);
			Spongecake cake = (Spongecake)All(typeof(Spongecake))[0];
			// Asks for a target once while the cake is still standing.
			Defense.FindRandomTarget();
			// 1000 damage destroys the cake.
			cake.TakeDamage(1000);
			// The target is picked at random, so 40 draws make it unlikely an eaten cake would
			// slip through if it were still eligible.
			for (int i = 0; i < 40; i++) {
				Assert.NotSame(cake.gameObject, Defense.FindRandomTarget());
			}
		}

		[Fact]
		public void ATappedBombHurtsWhatIsInRangeAndInTheOpen() {
			Session session = NightAtTheAlley(0);
			Drag(session, BombSource, Cell(5, 7));
			// Token stands two nodes from the bomb in the open, Candi two nodes away behind a sandbag.
			Drag(session, SandbagSource, Cell(5, 6));
			// Each survivor is dragged from the screen point of its current world position.
			Vector3 token = Camera.main.WorldToScreenPoint(Human("Token").transform.position);
			Drag(session, new Vector2(token.x, token.y), Cell(7, 7));
			Vector3 candi = Camera.main.WorldToScreenPoint(Human("Candi").transform.position);
			Drag(session, new Vector2(candi.x, candi.y), Cell(5, 5));
			foreach (Human human in All(typeof(Human))) {
				human.Weapon = null;
			}
			session.Button("Done");
			session.Frames(3);
			Bomb bomb = (Bomb)All(typeof(Bomb))[0];
			Zombie first = null;
			// Waits up to 600 frames for a zombie to come within 1.5 units of the bomb.
			for (int i = 0; i < 600 && first == null; i++) {
				session.Frames(1);
				foreach (Zombie zombie in Defense.Zombies) {
					if ((zombie.transform.position - bomb.transform.position).magnitude < 1.5f) {
						first = zombie;
					}
				}
			}
			// Counts zombies inside `blastRadius` on the ground plane (height ignored) just before
			// the tap. The tap is expected to kill exactly that many.
			int inRange = 0;
			foreach (Zombie zombie in Defense.Zombies) {
				Vector3 offset = zombie.transform.position - bomb.transform.position;
				offset.y = 0;
				inRange += offset.magnitude <= bomb.blastRadius ? 1 : 0;
			}
			Click(session, Cell(5, 7));
			session.Frames(5);
			// Unity's overloaded == makes a destroyed component compare equal to null. A plain
			// reference null check would not see this.
			Assert.True(bomb == null);
			Assert.True(inRange > 0);
			Assert.Equal(inRange, G.TotalZombiesKilled);
			// Token stands in the open and dies. Candi is shielded by the sandbag and lives.
			Assert.False(G.IsAlive("Token"));
			Assert.True(G.IsAlive("Candi"));
			Assert.Equal(0, G.NumBombsToPlace);
			NoErrors();
		}

		[Fact]
		public void OmasMolotovSetsZombiesInRangeBurningAndAlightTheFireLoop() {
			Session session = NightAtTheAlley(0);
			foreach (Human human in All(typeof(Human))) {
				human.Weapon = null;
			}
			session.Button("Done");
			// Gives zombies 150 frames to arrive before the Molotov is lit.
			session.Frames(150);
			Click(session, BurnButton);
			Assert.True(Defense.isMolotovLit);
			Assert.Equal(1, G.NumMolotovsToThrow);
			// Leaves `target` set to the last zombie in the list.
			Zombie target = null;
			foreach (Zombie zombie in Defense.Zombies) {
				target = zombie;
			}
			Vector3 at = Camera.main.WorldToScreenPoint(target.transform.position);
			session.Click(at.x, at.y + 2);
			Assert.False(Defense.isMolotovLit);
			GameObject fire = null;
			for (int i = 0; i < 90 && fire == null; i++) {
				session.Frames(1);
				fire = GameObject.Find("MolotovFire(Clone)");
			}
			// The test expects the fire's x position to fall between 1 and 2.
			Assert.InRange(fire.transform.position.x, 1f, 2f);
			int burning = 0;
			foreach (Zombie zombie in Defense.Zombies) {
				Vector3 offset = zombie.transform.position - fire.transform.position;
				offset.y = 0;
				// A zombie burns exactly when it is within 5 units of the fire on the ground
				// plane.
				Assert.Equal(offset.magnitude <= 5, zombie.isBurning);
				burning += zombie.isBurning ? 1 : 0;
			}
			Assert.True(burning > 0);
			session.Frames(1);
			// One frame after the fire lands, the fire sound is playing.
			Assert.True(G.fireBurningSource.isPlaying);
			session.Frames(150);
			Assert.True(G.TotalZombiesKilled > 0);
		}

		[Fact]
		public void ASurvivorDiesOnceAndLeavesTheNight() {
			Session session = NewGame();
			ToNight(session);
			session.Button("Done");
			session.Frames(3);
			Human oma = Human("Oma");
			// 60 damage leaves 40 hit points, so Oma starts at 100.
			oma.TakeDamage(60);
			Assert.Equal(40, ((Vitals)oma.GetComponent(typeof(Vitals))).hitPoints);
			Assert.True(G.IsAlive("Oma"));
			oma.TakeDamage(60);
			oma.TakeDamage(60);
			Assert.False(G.IsAlive("Oma"));
			// The second hit takes Oma from 40 to -20 and kills her. The third hit is not applied,
			// because a survivor dies only once.
			Assert.Equal(-20, ((Vitals)oma.GetComponent(typeof(Vitals))).hitPoints);
			// Oma is removed from `Defense.Humans`, leaving three.
			Assert.Equal(3, Count(Defense.Humans));
			session.Frames(5);
			Assert.StartsWith("OmaDying", oma.renderer.material.mainTexture.name);
			// With Oma dead, the burn button is expected to be absent or hidden.
			Assert.False(GameObject.Find("BurnButton") != null && GameObject.Find("BurnButton").active);
		}

		[Fact]
		public void MoreZombiesComeEachNightOnHarderDifficultyAndWhereTheSurvivorsStayed() {
			Session session = NewGame();
			G.SelectedEnvironmentName = "Gym";
			// At Medium, the gym on the first night brings 6 zombies. A difficulty of 1.5 raises
			// this to 9 (6 × 1.5).
			Assert.Equal(6, ZombieGenerator.NumZombiesTonight);
			G.Difficulty = 1.5f;
			Assert.Equal(9, ZombieGenerator.NumZombiesTonight);
			G.Difficulty = 1f;
			G.EndNight();
			// Night 1 at the gym: heat 1, one night stayed, and it was last night.
			Assert.Equal((int)(8 * 1.55f), ZombieGenerator.NumZombiesTonight);
			G.SelectedEnvironmentName = "Store";
			// At the store, where the survivors have never stayed, night 1 brings 8 zombies
			// without the gym's 1.55 factor.
			Assert.Equal(8, ZombieGenerator.NumZombiesTonight);
		}

		[Fact]
		public void EndingANightCountsTheStayCoolsTheOtherPlacesAndResetsMojo() {
			Session session = NewGame();
			G.SelectedEnvironmentName = "Gym";
			G.EndNight();
			G.EndNight();
			G.CandiMojo = 90;
			G.SelectedEnvironmentName = "Store";
			G.EndNight();
			// Nights run 0 and 1 at the gym, then 2 at the store.
			Assert.Equal(3, G.NightsSurvived);
			Assert.Equal(1, G.NightsStayedInCurrentEnvironment);
			Assert.Equal(2, G.NightLastStayedInCurrentEnvironment);
			// Ending a night resets Candi's mojo from 90 to 50.
			Assert.Equal(50, G.CandiMojo);
			G.SelectedEnvironmentName = "Gym";
			Assert.Equal(2, G.NightsStayedInCurrentEnvironment);
			Assert.Equal(1, G.NightLastStayedInCurrentEnvironment);
			// Two stays give the gym a heat of 2. The one night spent elsewhere cools it by 0.33.
			Assert.Equal(2f - 0.33f, G.CurrentEnvironmentHeat, 4);
			for (int i = 0; i < 10; i++) {
				G.SelectedEnvironmentName = "Store";
				G.EndNight();
			}
			G.SelectedEnvironmentName = "Gym";
			// Ten more nights away cool the gym to 0, and its heat goes no lower.
			Assert.Equal(0f, G.CurrentEnvironmentHeat);
			G.SelectedEnvironmentName = "Attic";
			// A place never stayed in reports its last stay as -1.
			Assert.Equal(-1, G.NightLastStayedInCurrentEnvironment);
		}

		[Fact]
		public void MojoIsClampedToZeroToAHundred() {
			Session session = NewGame();
			G.TokenMojo = -5;
			G.CandiMojo = 101;
			G.OmaMojo = 250;
			G.ZedMojo = -1;
			// Each value set outside 0..100 is read back clamped to that range.
			Assert.Equal(new[] { 0, 100, 100, 0 }, new[] { G.TokenMojo, G.CandiMojo, G.OmaMojo, G.ZedMojo });
			G.ZedMojo = 80;
			// Starting from 80, cigarettes bring Zed to 100.
			Find<ArmableSurvivor>("Zed").AcceptCigarettes();
			Assert.Equal(100, G.ZedMojo);
		}

		/// <summary>
		/// Builds an inactive object carrying the given component at `position`, for the `Record`
		/// methods to store.
		/// </summary>
		private static GameObject Placed(Type type, Vector3 position) {
			GameObject go = new GameObject(type.Name, type);
			go.active = false;
			go.transform.position = position;
			return go;
		}

		[Fact]
		public void ASavedGameLoadsBackEveryValueAndEachPlacesRecords() {
			Session session = NewGame("Easy");
			EquippedSurvivor zed = new EquippedSurvivor();
			zed.SurvivorName = "Zed";
			zed.Weapon = Weapon("9mm Glock 17");
			G.RegisterEquippedSurvivor(zed);
			// The gym is stayed in on night 0 and the attic on night 1, so two nights are
			// survived. The records that follow are stored under the attic.
			G.SelectedEnvironmentName = "Gym";
			G.EndNight();
			G.SelectedEnvironmentName = "Attic";
			G.EndNight();
			G.RecordObstacles(new ArrayList { Placed(typeof(Obstacle), new Vector3(1.5f, 0.3f, 2.5f)).GetComponent(typeof(Obstacle)) });
			G.RecordBombs(new ArrayList { Placed(typeof(Bomb), new Vector3(3.5f, 0.1f, 4.5f)).GetComponent(typeof(Bomb)) });
			G.RecordSpongecakes(new ArrayList { Placed(typeof(Spongecake), new Vector3(5.5f, 0.1f, 6.5f)).GetComponent(typeof(Spongecake)) });
			GameObject token = Placed(typeof(Human), new Vector3(7.5f, 0.5f, 8.5f));
			((Human)token.GetComponent(typeof(Human))).survivorName = "Token";
			G.RecordSurvivors(new ArrayList { token });
			// Killing Token removes him from the survivor names that are saved.
			G.HandleHumanKilled((Human)token.GetComponent(typeof(Human)));
			G.SelectedEnvironmentName = "Gym";
			G.RecordObstacles(new ArrayList());
			Weapon("Uzi").NumInInventory = 3;
			G.HandleZombieKilled(null);
			G.NumSandbagsToPlace = 11;
			G.NumBombsToPlace = 4;
			G.NumSpongecakesToPlace = 5;
			G.NumMolotovsToThrow = 6;
			G.SaveGame();

			// `PlayAgain` clears the game. The attic's empty cake list confirms this, so every
			// value checked after `LoadGame` must come from the save.
			G.PlayAgain();
			G.SelectedEnvironmentName = "Attic";
			Assert.Empty(G.GetRecordedSpongecakes());
			G.Difficulty = 1;
			G.LoadGame();
			// Loading overwrites the 1 set above with Easy's 0.7.
			Assert.Equal(0.7f, G.Difficulty);
			Assert.Equal("Gym", G.SelectedEnvironmentName);
			Assert.Equal(2, G.NightsSurvived);
			Assert.Equal(new[] { "Candi", "Oma", "Zed" }, new ArrayList((ICollection)Items(G.SurvivorNames)).ToArray());
			Assert.Equal(1, G.TotalZombiesKilled);
			Assert.Equal(new[] { 11, 4, 5, 6 }, new[] { G.NumSandbagsToPlace, G.NumBombsToPlace, G.NumSpongecakesToPlace, G.NumMolotovsToThrow });
			Assert.Equal(3, Weapon("Uzi").NumInInventory);
			Assert.Equal("9mm Glock 17", G.GetEquippedSurvivor("Zed").Weapon.weaponName);
			Assert.Equal(1, G.NightsStayedInCurrentEnvironment);
			Assert.Equal(0, G.NightLastStayedInCurrentEnvironment);
			// The gym was stayed in once (heat 1) and has cooled by 0.33 for the one night spent
			// at the attic.
			Assert.Equal(1f - 0.33f, G.CurrentEnvironmentHeat, 4);
			// Only an empty obstacle list was recorded for the gym.
			Assert.Empty(G.GetRecordedObstacles());
			G.SelectedEnvironmentName = "Attic";
			Assert.Equal(new Vector3(1.5f, 0.3f, 2.5f), Single<Globals.RecordedObstacle>(G.GetRecordedObstacles()).position);
			Assert.Equal(new Vector3(3.5f, 0.1f, 4.5f), Single<Globals.RecordedBomb>(G.GetRecordedBombs()).position);
			Assert.Equal(new Vector3(5.5f, 0.1f, 6.5f), Single<Globals.RecordedSpongecake>(G.GetRecordedSpongecakes()).position);
			Globals.RecordedHuman human = Single<Globals.RecordedHuman>(G.GetRecordedHumans());
			Assert.Equal("Token", human.survivorName);
			Assert.Equal(new Vector3(7.5f, 0.5f, 8.5f), human.position);
			Assert.Equal(1, G.NightsStayedInCurrentEnvironment);
			Assert.Equal(1, G.NightLastStayedInCurrentEnvironment);
		}

		/// <summary>
		/// Copies any enumeration into an `ArrayList`, so results that are only enumerable can
		/// still be counted, compared or indexed.
		/// </summary>
		private static ArrayList Items(IEnumerable items) {
			ArrayList list = new ArrayList();
			foreach (object item in items) {
				list.Add(item);
			}
			return list;
		}

		private static int Count(IEnumerable items) {
			return Items(items).Count;
		}

		private static T Single<T>(IEnumerable items) {
			// `Assert.Single` fails unless there is exactly one item, then returns that item.
			return (T)Assert.Single(Items(items));
		}

		[Fact]
		public void WithoutAFullVersionOnlyAFileHoldingThisDevicesSignatureWouldPay() {
			string data = NewDataFolder();
			Session session = NewGame("Medium", data);
			G.isFullVersion = false;
			// With no licence file present, the game is not paid.
			Assert.False(G.IsPaid);
			Directory.CreateDirectory(Path.Combine(data, "Documents"));
			string licence = Path.Combine(data, "Documents", "license.dat");
			// A 91-long file that does not hold this device's signature still leaves the game
			// unpaid.
			using (BinaryWriter w = new BinaryWriter(File.Create(licence))) {
				for (int i = 0; i < 91; i++) {
					w.Write((long)i);
				}
			}
			Assert.False(G.IsPaid);
			// A file only 50 longs long makes `IsPaid` throw `EndOfStreamException`, so the check
			// reads past the first 50.
			File.WriteAllBytes(licence, new byte[8 * 50]);
			Assert.Throws<EndOfStreamException>(() => G.IsPaid);
			// `UnmarkAsPaid` deletes the licence file.
			G.UnmarkAsPaid();
			Assert.False(File.Exists(licence));
		}

		[Fact]
		public void LocalizationReadsLineBreaksAndRefusesUnknownKeys() {
			Session session = Start();
			Localization strings = new GameObject("Strings").AddComponent<Localization>();
			// In the text, `\\n` is a literal backslash-n, which becomes a line break inside a
			// value. Real newlines separate the entries.
			strings.englishStrings = new TextAsset("Loading=one\\ntwo\nDone=Fini\n");
			// One frame lets `Localization.Start` read the text.
			session.Frames(1);
			Assert.Equal("one\ntwo", strings.GetString(Localization.ResourceKey.Loading));
			Assert.Equal("Fini", strings.GetString(Localization.ResourceKey.Done));
			// Help has no entry, so looking it up throws.
			Assert.Throws<KeyNotFoundException>(() => strings.GetString(Localization.ResourceKey.Help));

			Localization wrong = new GameObject("Wrong").AddComponent<Localization>();
			wrong.englishStrings = new TextAsset("Nonsense=value\n");
			session.Frames(1);
			// An entry whose name is not a resource key is logged as an error from
			// `Localization.Start`, naming that key.
			Assert.Contains(Host.Log, line => line.StartsWith("error: Localization.Start") && line.Contains("Nonsense"));
		}

		/// <summary>
		/// Opens the Daylight screen, sets the full-version flag, and zeroes every weapon's find
		/// chance and first find day, so only the chances a test sets afterward can produce finds.
		/// The x pressed on each of the four rows sets that row's hours.
		/// </summary>
		private static Session DaySearch(bool paid, float hoursX) {
			Session session = NewGame();
			ToDaylight(session);
			G.isFullVersion = paid;
			foreach (Weapon weapon in G.Weapons) {
				weapon.findChancePerDay = 0;
				weapon.minFindDay = 0;
			}
			foreach (float y in new[] { 238f, 174f, 110f, 46f }) {
				session.Press(hoursX, y);
				session.Release(hoursX, y);
			}
			return session;
		}

		private static int Inventory() {
			int total = 0;
			foreach (Weapon weapon in G.Weapons) {
				total += weapon.NumInInventory;
			}
			return total;
		}

		private static int ShownFinds() {
			int shown = 0;
			for (int i = 1; i <= 4; i++) {
				// Counts the four result slots whose texture is not named "Nothing".
				shown += Find<GUITexture>("FoundItem" + i).texture.name == "Nothing" ? 0 : 1;
			}
			return shown;
		}

		[Fact]
		public void SearchOddsGrowWithTheHoursSpent() {
			Session session = DaySearch(true, 154);
			Weapon("Uzi").findChancePerDay = 0.5f;
			int before = Inventory();
			session.Button("Done");
			session.Frames(40);
			// At x=154, even a 0.5 chance finds nothing.
			Assert.Equal(before, Inventory());
			Assert.Equal("You found nothing today", Find<GUIText>("SearchResultsHeader").text);

			session = DaySearch(true, 393);
			Weapon("Uzi").findChancePerDay = 0.5f;
			session.Button("Done");
			session.Frames(40);
			// At x=393, the same chance credits exactly one Uzi.
			Assert.Equal(1, Weapon("Uzi").NumInInventory);
			Assert.Equal("You found:", Find<GUIText>("SearchResultsHeader").text);
		}

		[Fact]
		public void AnUnpaidSearchIsRedrawnUntilItFindsMoreThanTheGlockAndShowsOnlyWhatItCredits() {
			Session session = DaySearch(false, 274);
			Weapon("9mm Glock 17").findChancePerDay = 1;
			Weapon("Uzi").findChancePerDay = 0.1f;
			// Fixing the seed makes the random draws repeat from run to run.
			UnityEngine.Random.seed = 3;
			int before = Inventory();
			session.Button("Done");
			session.Frames(40);
			// Two items are credited and two are shown, one of them the Uzi.
			Assert.Equal(2, Inventory() - before);
			Assert.Equal(2, ShownFinds());
			Assert.Equal(1, Weapon("Uzi").NumInInventory);
		}

		[Fact]
		public void AnUnpaidSearchWithNothingBesidesTheGlockLeftToFindIsDrawnOnce() {
			// Runs once with the Daylight screen's own Done button and once with the single-slider
			// screen's SEARCH button.
			foreach (string search in new[] { "Done", "SEARCH" }) {
				Session session = DaySearch(false, 393);
				foreach (Weapon weapon in G.Weapons) {
					weapon.findChancePerDay = 1;
					weapon.NumInInventory = 4;
				}
				Weapon("9mm Glock 17").NumInInventory = 0;
				if (search == "SEARCH") {
					SingleSliderSearch(session);
				}
				// If the search kept redrawing, `Wait` would return false after ten seconds and
				// the test would fail instead of hanging.
				Assert.True(Task.Run(() => {
					session.Button(search);
					session.Frames(40);
				}).Wait(10000));
				// The Glock is credited exactly once.
				Assert.Equal(1, Weapon("9mm Glock 17").NumInInventory);
			}
		}

		[Fact]
		public void DayBuildCountsFollowHoursDifficultyAndWhoIsAlive() {
			Session session = NewGame("Easy");
			GameObject candi = new GameObject("Dead", typeof(Human));
			candi.active = false;
			((Human)candi.GetComponent(typeof(Human))).survivorName = "Candi";
			// Candi is killed before the day begins.
			G.HandleHumanKilled((Human)candi.GetComponent(typeof(Human)));
			ToDaylight(session);
			session.Press(214, 174);
			session.Release(214, 174);
			// Three hours at Easy: (12 - 3) / 1.3 sandbags, doubled at most by 1 / 0.7.
			Assert.Equal("x 9", Find<GUIText>("NumSandbagsToBuild").text);
			// With Candi dead, the screen shows no spongecake count.
			Assert.Null(GameObject.Find("NumSpongecakesToBuild"));
			Assert.Equal(3, Host.Drawn.Count - 1 - (Drawn("Texture", "Fade") ? 1 : 0));
			session.Button("Done");
			session.Frames(40);
			// Waits up to 40 × 30 frames for the OK button to be drawn.
			for (int i = 0; i < 40 && !Drawn("Button", "OK"); i++) {
				session.Frames(30);
			}
			session.Button("OK");
			session.Frames(1);
			Assert.Equal(1, G.NumSpongecakesToPlace);
			// The 9 sandbags match the count shown on screen.
			Assert.Equal(9, G.NumSandbagsToPlace);
		}
	}
}
