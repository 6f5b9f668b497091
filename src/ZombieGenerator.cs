using UnityEngine;

/// <summary>
/// Where the zombies come from. When the night's defence begins, each generator of the location
/// sends its share of the night's zombies, one at a time.
/// </summary>
public class ZombieGenerator : MonoBehaviour {
	public GameObject zombiePrefab;
	public float spawnPeriod = 1.5f;
	
	private int numZombiesToSpawn = -1;
	private int numZombiesSpawned;
	private float nextSpawnTime;
	
	/// <summary>
	/// False before Defend; true once this generator has sent all of its zombies.
	/// </summary>
	public bool IsFinished {
		get { return numZombiesToSpawn >= 0 && numZombiesSpawned >= numZombiesToSpawn; }
	}
	
	public void Start() {
		DefenseModeGlobals.Instance.RegisterZombieGenerator(this);
	}
	
	public void Update() {
		if (Globals.Instance.CurrentGameMode != Globals.GameMode.Defend) {
			return;
		}
		if (numZombiesToSpawn < 0) {
			// Every generator takes the same share, rounded up, so none finishes after the first.
			int numGenerators = 0;
			foreach (ZombieGenerator generator in DefenseModeGlobals.Instance.ZombieGenerators) {
				numGenerators++;
			}
			numZombiesToSpawn = (NumZombiesTonight + numGenerators - 1) / numGenerators;
			nextSpawnTime = Time.time;
		}
		if (numZombiesSpawned < numZombiesToSpawn && Time.time >= nextSpawnTime) {
			Instantiate(zombiePrefab, transform.position, Quaternion.identity);
			numZombiesSpawned++;
			nextSpawnTime = Time.time + spawnPeriod;
		}
	}
	
	/// <summary>
	/// More zombies each night and on a harder difficulty. Staying in one place draws more: each
	/// point of the location's heat adds a quarter, each night stayed there a tenth, and having
	/// stayed there the night before a fifth.
	/// </summary>
	public static int NumZombiesTonight {
		get {
			float count = (6 + 2 * Globals.Instance.NightsSurvived) * Globals.Instance.Difficulty;
			float draw = 1f + 0.25f * Globals.Instance.CurrentEnvironmentHeat + 0.1f * Globals.Instance.NightsStayedInCurrentEnvironment;
			if (Globals.Instance.NightLastStayedInCurrentEnvironment >= 0 && Globals.Instance.NightsSurvived - Globals.Instance.NightLastStayedInCurrentEnvironment <= 1) {
				draw += 0.2f;
			}
			return Mathf.Max(1, (int)(count * draw));
		}
	}
}
