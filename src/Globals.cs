/*
 * Holds the game's lasting state in one object that survives scene loads and is reached through
 * Globals.Instance. That state covers living survivors, weapon stock, item counts, per-environment
 * records of placed defences, night counters and environment heat. Scene flow runs through
 * CurrentGameMode: EndCurrentGameMode starts a one-second fade, then Update calls
 * EndGameModeImmediate, which picks the next mode; the mode's setter raises OnGameModeChanged and
 * loads the matching scene. Other scripts store placements through the Record methods and hand
 * back unused items, EndNight moves the counters on, and SaveGame and LoadGame write and read
 * everything as one ordered run of PlayerPrefs entries. Update and LateUpdate also drive the fade,
 * the music volume and the looping fire sound.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class Globals : MonoBehaviour {
	/// <summary>
	/// Start sets deployment to MobileDeployment whatever the inspector held.
	/// </summary>
	public enum DeploymentType {
		DesktopDeployment,
		MobileDeployment,
		iPadDeployment,
		Demo,
		Separate,
		FreeDeployment
	}
	/// <summary>
	/// Each mode except Defend loads its own scene through the CurrentGameMode setter;
	/// EndGameModeImmediate defines which mode follows which.
	/// </summary>
	public enum GameMode {
		Search,
		Equip,
		PickLocation,
		Prepare,
		Defend,
		Victory,
		Defeat,
		PleasePurchase,
		NewOrLoad
	}
	public delegate void GameModeChangeHandler(GameMode newGameMode);
	/// <summary>
	/// Opacity from 0 to 1 of the full-screen fade texture drawn in OnGUI.
	/// </summary>
	private float fadeAlpha = 0;
	/// <summary>
	/// -1 means no fade is running, 1 fades toward opaque and 0 fades back to clear; Update moves
	/// fadeAlpha by Time.deltaTime, so a full fade takes about one second.
	/// </summary>
	private float targetFade = -1.0f;
	private float difficulty = 1.0f;
	private GameMode gameMode = GameMode.NewOrLoad;
	/// <summary>
	/// Time.time at which a pending mode end fires, or -1 when none is pending; EndCurrentGameMode
	/// checks this so repeated calls do not push the deadline back.
	/// </summary>
	private float endGameModeTime;
	private ArrayList equippedSurvivors = new ArrayList();
	private string selectedEnvironmentName;
	/// <summary>
	/// These four tables map an environment name to an ArrayList of Recorded snapshots, so each
	/// location keeps its own defences between nights.
	/// </summary>
	private Hashtable placedBombs = new Hashtable();
	private Hashtable placedObstacles = new Hashtable();
	private Hashtable placedSurvivors = new Hashtable();
	private Hashtable placedSpongecakes = new Hashtable();
	private bool isHelpVisible;
	public DeploymentType deployment;
	public GameObject[] weaponObjects;
	/// <summary>
	/// -1 means no music change is pending; FadeOutMusic sets 0 and FadeInMusic sets 1, and Update
	/// consumes the value.
	/// </summary>
	private float targetMusicVolume = -1f;
	public AudioClip[] audioClips;
	public AudioClip[] zombieHurtClips;
	public AudioSource[] zombieHurtSources;
	public AudioClip[] zombieAttackObstacleClips;
	public AudioSource[] zombieAttackObstacleSources;
	public AudioClip[] zombieAttackHumanClips;
	public AudioSource[] zombieAttackHumanSources;
	public AudioSource backMusic;
	public AudioSource bombExplodeSource;
	public AudioSource molotovExplodeSource;
	public AudioSource fireBurningSource;
	public AudioClip fireBurningClip;
	public AudioClip bombExplodeClip;
	public AudioClip molotovExplodeClip;
	private bool isFirstStart = true;
	/// <summary>
	/// Mode code read first from a save: 0 if saved in Defend, 1 if saved in Search, 2 otherwise.
	/// </summary>
	private int loadedGameMode;
	public Texture2D fadeTexture;
	public bool isFullVersion;
	public GUISkin zombieDefenseSkin;
	public GameObject tokenPrefab;
	public GameObject candiPrefab;
	public GameObject omaPrefab;
	public GameObject zedPrefab;
	private bool isHD;

	/// <summary>
	/// Filled with the four survivor prefabs on the first InstantiateSurvivor call.
	/// </summary>
	private ArrayList survivorPrefabs = new ArrayList();

	/// <summary>
	/// Callers set this each frame a fire burns; LateUpdate clears it after deciding whether the
	/// fire loop plays.
	/// </summary>
	private bool isFire = false;
	/// <summary>
	/// Index of the next PlayerPrefs key used by the Read and Write helpers; SaveGame and LoadGame
	/// reset it to 0 so both walk the keys "0", "1", "2" and onward in the same order.
	/// </summary>
	private int savedCursorPos;
	private bool isGenuine;
	private string loadingText = "";

	public event GameModeChangeHandler OnGameModeChanged;
	private ArrayList weapons;
	private ArrayList foundItems;
	/// <summary>
	/// nightsStayed counts nights ended in each environment; nightLastStayed holds the
	/// nightsSurvived value when a night there last ended; environmentHeat holds a float per
	/// environment.
	/// </summary>
	private Hashtable nightsStayed = new Hashtable();
	private Hashtable nightLastStayed = new Hashtable();
	private Hashtable environmentHeat = new Hashtable();
	/// <summary>
	/// Kept between 0 and 100 by the Mojo properties, and reset to 50 by EndNight.
	/// </summary>
	private int zedMojo = 50;
	private int candiMojo = 50;
	private int omaMojo = 50;
	private int tokenMojo = 50;
	public int previousTobySearchHours = 6;
	public int previousOmaSearchHours = 6;
	public int previousCandiSearchHours = 6;
	public int previousZedSearchHours = 6;
	private int nightsSurvived;
	private ArrayList livingSurvivors;
	/// <summary>
	/// Item stock still available to place or throw; Awake and PlayAgain start these at 8, 1, 1 and
	/// 2, and the Credit methods add unused items back.
	/// </summary>
	private int numSandbagsToPlace;
	private int numBombsToPlace;
	private int numSpongecakesToPlace;
	private int numMolotovsToThrow;
	/// <summary>
	/// Position snapshots kept in the placed tables so a later night in the same environment can
	/// restore the items.
	/// </summary>
	internal class RecordedObstacle {
		internal Vector3 position;
	}
	internal class RecordedSpongecake {
		internal Vector3 position;
	}
	internal class RecordedBomb {
		internal Vector3 position;
	}
	internal class RecordedHuman {
		internal string survivorName;
		internal Vector3 position;
	}
	public bool 					FoundCigarettes = false;
	public bool 					FoundSoda = false;
	public bool 					FoundEnergyDrink = false;
	public bool 					FoundBeefJerky = false;
	public bool 					FoundHairCare = false;
	public bool 					FoundChocolate = false;
	public bool 					FoundVeggies = false;
	private int totalZombiesKilled = 0;
	
	/// <summary>
	/// Loads the Menu scene additively so the current scene stays; the flag blocks a second copy
	/// until HandleMenuDismissed clears it; no menu opens in NewOrLoad, Victory or Defeat.
	/// </summary>
	private void PresentMenu(){
		if(!isMenuVisible && gameMode != GameMode.NewOrLoad && gameMode != GameMode.Victory && gameMode != GameMode.Defeat){
			isMenuVisible = true;
			Application.LoadLevelAdditive("Menu");
		}
	}
	public void HandleMenuDismissed (){
		isMenuVisible = false;
	}
	public bool IsMenuVisible {
		get { return isMenuVisible; }
	}
	
	private string LicenseFilename {
		get {return SaveDataPath + "license.dat";}
	}
	
	/// <summary>
	/// Outside the editor it drops the last five characters of dataPath, cuts at the last '/', and
	/// appends "/Documents/"; for example "/a/b/App.app/Data" becomes "/a/b/App.app", then "/a/b",
	/// then "/a/b/Documents/".
	/// </summary>
	private string SaveDataPath {
		get {
			string path = null;
			if(Application.isEditor){
				path = "/Users/devuser/";
			}else{
				path = Application.dataPath.Substring(0,Application.dataPath.Length-5);
				path = path.Substring(0,path.LastIndexOf('/'));
				path += "/Documents/";
			}
			return path;
			
		}
	}
	private string ObsoleteSavedGameFilename {
		get {
			return SaveDataPath + "saved.dat";
		}
	}
	private string SavedGameFilename {
		get {
			return SaveDataPath + "saved.dat3";
		}
	}
	/// <summary>
	/// Weighted sum of the identifier's character codes with odd weights 3, 5, 7 and up, then plus
	/// 12 and integer-divided by 11; for "AB" that gives 65*3 + 66*5 = 525, then 537, then 48.
	/// </summary>
	private long DeviceSignature {
		get {
			long sum=0;
			int factor = 1;
			
			char c;
			
				string deviceID = iPhoneSettings.uniqueIdentifier;
			 	for(int i = 0; i < deviceID.Length;i++){
					c = deviceID[i];
					sum += (c*(factor+=2));
				}
			sum += 12;
			sum /= 11;
			
			return sum;
		}
	}
	public float Difficulty {
		get {
			return difficulty;
		}
		set {
			difficulty = value;
		}
	}
	
	private bool isMenuVisible = false;
	/// <summary>
	/// Outside the editor this deletes the license file, so IsPaid then rests only on
	/// isFullVersion.
	/// </summary>
	public void UnmarkAsPaid (){
		if(!Application.isEditor){
			File.Delete(LicenseFilename);
		}
	}
	
	/// <summary>
	/// Returns to the new-or-load scene, then resets all progress to the starting stock and
	/// survivors. The mode changes first, so what a night records and credits as it ends is reset
	/// too.
	/// </summary>
	public void PlayAgain (){
		CurrentGameMode = GameMode.NewOrLoad;
		placedObstacles = new Hashtable();
		placedSurvivors = new Hashtable();
		placedBombs = new Hashtable();
		placedSpongecakes = new Hashtable();
		nightsStayed = new Hashtable();
		nightLastStayed = new Hashtable();
		environmentHeat = new Hashtable();
		equippedSurvivors = new ArrayList();
		// Rebuilds the weapon list, which resets each stock count to its starting value.
		BuildWeapons();
		totalZombiesKilled = 0;
		nightsSurvived = 0;
		numSandbagsToPlace = 8;
		numBombsToPlace = 1;
		numSpongecakesToPlace = 1;
		numMolotovsToThrow = 2;
		SetDefaults();
	}
	
	/// <summary>
	/// Writes 91 longs: 73 filler values, the device signature as the 74th, then 17 more; each
	/// filler is the signature times a random factor between -0.5 and 0.5. IsPaid reads this same
	/// layout, so the counts in both must change together.
	/// </summary>
	public void MarkAsPaid (){
		FileStream f = new FileStream(LicenseFilename, FileMode.Create);
		BinaryWriter w = new BinaryWriter(f);
		for(int i = 0; i < 73; i ++){
			w.Write((long)((float)DeviceSignature * (UnityEngine.Random.value-0.5f)));
		}
		w.Write(DeviceSignature);
		for(int i = 0; i < 17; i ++){
			w.Write((long)((float)DeviceSignature * (UnityEngine.Random.value-0.5f)));
		}
		w.Close();
		f.Close();
	}
	
	/// <summary>
	/// The editor or a full version counts as paid without touching the file; otherwise only the
	/// 74th long is compared with the current device signature, and a missing file means not paid.
	/// </summary>
	public bool IsPaid {
		get {
			bool paid = Application.isEditor || isFullVersion;
			if(!paid && File.Exists(LicenseFilename)){
				FileStream fin = new FileStream(LicenseFilename, FileMode.Open);
				BinaryReader rin = new BinaryReader(fin);
				long v = 0L;
				for(int i = 0; i < 73; i ++){
					v = rin.ReadInt64();
				}
				v = rin.ReadInt64();
				paid = (v == DeviceSignature);
				for(int i = 0; i < 17; i ++){
					v = rin.ReadInt64();
				}
				rin.Close();
				fin.Close();
			}
			return paid;
		}
	}	
	/// <summary>
	/// A survivor is alive while their name is in livingSurvivors; HandleHumanKilled removes it.
	/// </summary>
	public bool IsAlive (string survivorName){
		return livingSurvivors.Contains(survivorName);
	}
	
	/// <summary>
	/// A Human is checked first, by name; a Spongecake lives while its hitPoints are above 0; any
	/// other object counts as not alive.
	/// </summary>
	public bool IsAlive (GameObject inObject)
	{
		Human h = inObject.GetComponent(typeof(Human)) as Human;
		if(h != null){
			return livingSurvivors.Contains(h.SurvivorName);
		}
		Spongecake s = inObject.GetComponent(typeof(Spongecake)) as Spongecake;
		if(s != null){
			return s.hitPoints > 0;
		}
		return false;
	}
	
	/// <summary>
	/// Clears every PlayerPrefs entry, SavedVersion included, so SavedGameExists turns false.
	/// </summary>
	public void DeleteSavedGame(){
		PlayerPrefs.DeleteAll();
	}
	
	/// <summary>
	/// Each value goes to the next numbered key, so the order and types written here are the save
	/// format and must match LoadGame step for step.
	/// </summary>
	public void SaveGame(){
		savedCursorPos = 0;
		if(CurrentGameMode == GameMode.Defend){
			Write(0);
		}else if(CurrentGameMode == GameMode.Search){
			Write(1);
		}else{
			Write(2);
		}
		Write(selectedEnvironmentName);
		Write(nightsSurvived);
		Write(livingSurvivors.Count);
		foreach(string name in livingSurvivors){
			Write(name);
		}
		// Each placed table is written as its environment count, then for each environment its
		// name, its item count and the item fields.
		Write(placedObstacles.Count);
		foreach(string envName in placedObstacles.Keys){
			Write(envName);
			ArrayList obstacles = (ArrayList)placedObstacles[envName];
			Write(obstacles.Count);
			foreach(RecordedObstacle obstacle in obstacles){
				Write(obstacle.position.x);
				Write(obstacle.position.y);
				Write(obstacle.position.z);
			}
		}
		Write(placedSurvivors.Count);
		foreach(string envName in placedSurvivors.Keys){
			Write(envName);
			ArrayList humans = (ArrayList)placedSurvivors[envName];
			Write(humans.Count);
			foreach(RecordedHuman human in humans){
				Write(human.survivorName);
				Write(human.position.x);
				Write(human.position.y);
				Write(human.position.z);
			}
		}
		Write(placedBombs.Count);
		foreach(string envName in placedBombs.Keys){
			Write(envName);
			ArrayList bombs = (ArrayList)placedBombs[envName];
			Write(bombs.Count);
			foreach(RecordedBomb bomb in bombs){
				Write(bomb.position.x);
				Write(bomb.position.y);
				Write(bomb.position.z);
			}
		}
		Write(placedSpongecakes.Count);
		foreach(string envName in placedSpongecakes.Keys){
			Write(envName);
			ArrayList cakes = (ArrayList)placedSpongecakes[envName];
			Write(cakes.Count);
			foreach(RecordedSpongecake cake in cakes){
				Write(cake.position.x);
				Write(cake.position.y);
				Write(cake.position.z);
			}
		}
		Write(nightsStayed.Count);

		foreach(string envName in nightsStayed.Keys){
			Write(envName);
			Write((int)nightsStayed[envName]);
		}
		Write(nightLastStayed.Count);
		foreach(string envName in nightLastStayed.Keys){
			Write(envName);
			Write((int)nightLastStayed[envName]);
		}
		Write(environmentHeat.Count);
		foreach(string envName in environmentHeat.Keys){
			Write(envName);
			Write((float)environmentHeat[envName]);
		}
		// Weapons are saved by name with their stock count; LoadGame matches them by name.
		Write(weapons.Count);
		foreach(Weapon weapon in weapons){
			Write(weapon.weaponName);
			Write(weapon.NumInInventory);
		}
		Write (equippedSurvivors.Count);
		foreach(EquippedSurvivor survivor in equippedSurvivors){
			Write(survivor.SurvivorName);
			Write(survivor.Weapon.weaponName);
		}
		Write(totalZombiesKilled);
		// nightsSurvived is written a second time here; LoadGame reads both positions, so the
		// layout keeps both.
		Write(nightsSurvived);
		Write(numSandbagsToPlace);
		Write(numBombsToPlace);
		Write(numSpongecakesToPlace);
		Write(numMolotovsToThrow);
		Write(difficulty);
		// The version marker is written last and SavedGameExists compares it to the current
		// version string, so a save made under another version string is not loaded.
		PlayerPrefs.SetString("SavedVersion",version);
	}
	public bool SavedGameExists {
		get {
			return PlayerPrefs.HasKey("SavedVersion") && PlayerPrefs.GetString("SavedVersion") == version;
		}
	}
	
	/// <summary>
	/// Each Read and Write helper uses the cursor as the key and then moves it on by one, so every
	/// value takes exactly one key.
	/// </summary>
	private int ReadInt32(){
		int key = savedCursorPos++;
		return PlayerPrefs.GetInt(key.ToString());
	}
	private float ReadSingle(){
		int key = savedCursorPos++;
		return PlayerPrefs.GetFloat(key.ToString());
	}
	private string ReadString(){
		int key = savedCursorPos++;
		return PlayerPrefs.GetString(key.ToString());
	}
	private void Write(int val){
		int key = savedCursorPos++;
		PlayerPrefs.SetInt(key.ToString(), val);
	}
	private void Write(float val){
		int key = savedCursorPos++;
		PlayerPrefs.SetFloat(key.ToString(), val);
	}
	private void Write(string val){
		int key = savedCursorPos++;
		PlayerPrefs.SetString(key.ToString(), val);
	}
	
	/// <summary>
	/// Reads back in the exact order SaveGame wrote; with no matching save it starts a fresh game
	/// through PlayAgain.
	/// </summary>
	public void LoadGame(){
		if(SavedGameExists){
			savedCursorPos = 0;

			loadedGameMode = ReadInt32();
			
			selectedEnvironmentName = ReadString();
			nightsSurvived = ReadInt32();
			int count = ReadInt32();				
			livingSurvivors = new ArrayList();
			for(int i = 0; i < count; i++){
				livingSurvivors.Add(ReadString());
			}
			count = ReadInt32();
			placedObstacles = new Hashtable();
			for(int i = 0; i < count; i++){
				string envName = ReadString();
				ArrayList obstacles = new ArrayList();
				int count2 = ReadInt32();
 				for(int j = 0; j < count2; j ++){
					Vector3 position = new Vector3();
					position.x = ReadSingle();
					position.y = ReadSingle();
					position.z = ReadSingle();
					RecordedObstacle obstacle = new RecordedObstacle();
					obstacle.position = position;
					obstacles.Add(obstacle);
 				}
 				placedObstacles[envName] = obstacles;
			}
			count = ReadInt32();
			placedSurvivors = new Hashtable();
			for(int i = 0; i < count; i++){
				string envName = ReadString();
				ArrayList humans = new ArrayList();
				int count2 = ReadInt32();
 				for(int j = 0; j < count2; j ++){
					string name = ReadString();
					Vector3 position = new Vector3();
					position.x = ReadSingle();
					position.y = ReadSingle();
					position.z = ReadSingle();
					RecordedHuman human = new RecordedHuman();
					human.survivorName = name;
					human.position = position;
					humans.Add(human);
 				}
 				placedSurvivors[envName] = humans;
			}
			count = ReadInt32();
			placedBombs = new Hashtable();
			for(int i = 0; i < count; i++){
				string envName = ReadString();
				ArrayList bombs = new ArrayList();
				int count2 = ReadInt32();
 				for(int j = 0; j < count2; j ++){
					Vector3 position = new Vector3();
					position.x = ReadSingle();
					position.y = ReadSingle();
					position.z = ReadSingle();
					RecordedBomb bomb = new RecordedBomb();
					bomb.position = position;
					bombs.Add(bomb);
 				}
 				placedBombs[envName] = bombs;
			}
			count = ReadInt32();
			placedSpongecakes = new Hashtable();
			for(int i = 0; i < count; i++){
				string envName = ReadString();
				ArrayList cakes = new ArrayList();
				int count2 = ReadInt32();
 				for(int j = 0; j < count2; j ++){
					Vector3 position = new Vector3();
					position.x = ReadSingle();
					position.y = ReadSingle();
					position.z = ReadSingle();
					RecordedSpongecake cake = new RecordedSpongecake();
					cake.position = position;
					cakes.Add(cake);
 				}
 				placedSpongecakes[envName] = cakes;
			}
			count = ReadInt32();
			nightsStayed = new Hashtable();
			for(int i = 0; i < count; i++){
				string envName = ReadString();
				int value = ReadInt32();
				nightsStayed[envName] = value;
			}
			count = ReadInt32();
			nightLastStayed = new Hashtable();
			for(int i = 0; i < count; i++){
				string envName = ReadString();
				int value = ReadInt32();
				nightLastStayed[envName] = value;
			}
			count = ReadInt32();
			environmentHeat = new Hashtable();
			for(int i = 0; i < count; i++){
				string envName = ReadString();
				float value = ReadSingle();
				environmentHeat[envName] = value;
			}
			// BuildWeapons first resets every stock to its starting value, so weapons absent from
			// the save keep those values, and saved names with no matching weapon are skipped.
			BuildWeapons();
			count = ReadInt32();
			for(int i = 0; i < count; i++){
				string name = ReadString();
				int num = ReadInt32();
				Weapon w = GetWeapon(name);
				if(w != null){
					w.NumInInventory = num;
				}
			}
			count = ReadInt32();
			equippedSurvivors = new ArrayList();
			for(int i = 0; i < count; i ++){
				EquippedSurvivor survivor = new EquippedSurvivor();
				survivor.SurvivorName = ReadString();
				// GetWeapon gives null when the saved name has no match, so the equipped survivor
				// then carries a null weapon.
				survivor.Weapon = GetWeapon(ReadString());
				equippedSurvivors.Add(survivor);
			}
			totalZombiesKilled = ReadInt32();
			// This second copy overwrites the value read near the start.
			nightsSurvived = ReadInt32();
			numSandbagsToPlace = ReadInt32();
			numBombsToPlace = ReadInt32();
			numSpongecakesToPlace = ReadInt32();
			numMolotovsToThrow = ReadInt32();
			difficulty = ReadSingle();
			// A save made in Defend resumes at Prepare, which reloads the night; one made in
			// Search resumes at Equip; any other resumes at Victory. Setting the mode loads its
			// scene.
			if(loadedGameMode == 0){
				CurrentGameMode = GameMode.Prepare;
			}else if(loadedGameMode == 1){
				CurrentGameMode = GameMode.Equip;
			}else{
				CurrentGameMode = GameMode.Victory;
			}
		}else{
			PlayAgain();
		}
	}
	
	public void BeginNight(){
		
	}
	/// <summary>
	/// Counts the night for the selected environment and stores nightsSurvived as its last stay
	/// before incrementing it, cools every other environment, heats this one and resets all four
	/// mojos to 50.
	/// </summary>
	public void EndNight(){
		int nights = 0;
		if(nightsStayed.ContainsKey(selectedEnvironmentName)){
			nights = (int)nightsStayed[selectedEnvironmentName];
		}
		nights ++;
		nightsStayed[selectedEnvironmentName] = nights;
		nightLastStayed[selectedEnvironmentName] = nightsSurvived;
		// The keys are copied first because changing a Hashtable value while enumerating its Keys
		// makes the enumerator throw.
		ArrayList envNames = new ArrayList();
		foreach(string envName in environmentHeat.Keys){
			envNames.Add(envName);	
		}
		// Other environments lose 0.33 per night, floored at 0; a heat of 1.0 goes to 0.67, then
		// 0.34, then 0.01, then 0.
		foreach(string envName in envNames){
			if(envName != selectedEnvironmentName){
				float v = (float)environmentHeat[envName];
				v-=0.33f;
				if(v < 0f){
					v = 0f;
				}
				environmentHeat[envName] = v;
			}
		}
		// The current environment gains 1, so a first night there gives 1.0 and a second in a row
		// gives 2.0.
		float h = 0f;
		if(environmentHeat.ContainsKey(selectedEnvironmentName)){
			h = (float)environmentHeat[selectedEnvironmentName];
		}
		h += 1f;
		environmentHeat[selectedEnvironmentName] = h;
		zedMojo = 50;
		candiMojo = 50;
		omaMojo = 50;
		tokenMojo = 50;
		nightsSurvived ++;
	}

	/// <summary>
	/// Gives 0 for an environment with no recorded heat.
	/// </summary>
	public float CurrentEnvironmentHeat {
		get {
			float h = 0;
			if(environmentHeat.ContainsKey(selectedEnvironmentName)){
				h = (float)environmentHeat[selectedEnvironmentName];
			}
			return h;		
		}
	}
	public int NightsStayedInCurrentEnvironment {
		get {
			int n = 0;
			if(nightsStayed.ContainsKey(selectedEnvironmentName)){
				n = (int)nightsStayed[selectedEnvironmentName];
			}
			return n;		
		}
	}
	/// <summary>
	/// Gives -1 when no night has ended in this environment, which keeps it apart from night 0.
	/// </summary>
	public int NightLastStayedInCurrentEnvironment {
		get {
			int n = -1;
			if(nightLastStayed.ContainsKey(selectedEnvironmentName)){
				n = (int)nightLastStayed[selectedEnvironmentName];
			}
			return n;		
		}
	}
	/// <summary>
	/// Each mojo setter clamps to 0 through 100; for example 95 + 20 stores 100 and 10 - 30 stores
	/// 0.
	/// </summary>
	public int ZedMojo {
		get {
			return zedMojo;
		}
		set {
			zedMojo = value;
			if(zedMojo < 0){
				zedMojo = 0;
			}
			if(zedMojo > 100){
				zedMojo = 100;
			}
		}
	}
	public int CandiMojo {
		get {
			return candiMojo;
		}
		set {
			candiMojo = value;
			if(candiMojo < 0){
				candiMojo = 0;
			}
			if(candiMojo > 100){
				candiMojo = 100;
			}
		}
	}
	public int OmaMojo {
		get {
			return omaMojo;
		}
		set {
			omaMojo = value;
			if(omaMojo < 0){
				omaMojo = 0;
			}
			if(omaMojo > 100){
				omaMojo = 100;
			}
		}
	}
	public int TokenMojo {
		get {
			return tokenMojo;
		}
		set {
			tokenMojo = value;
			if(tokenMojo < 0){
				tokenMojo = 0;
			}
			if(tokenMojo > 100){
				tokenMojo = 100;
			}
		}
	}
	public bool IsFire {
		get { return isFire; }
		set { isFire = value; }
	}
	public void PlayBombExplodeClip(){
		bombExplodeSource.PlayOneShot(bombExplodeClip);
	}
	public void PlayMolotovExplodeClip(){
		molotovExplodeSource.PlayOneShot(molotovExplodeClip);
	}
	public void StopAllZombieHurtClips(){
		foreach(AudioSource source in zombieHurtSources){
			source.Stop ();
		}
	}
	/// <summary>
	/// Plays on the first idle source only; when every source is busy nothing plays, so overlapping
	/// sounds never exceed the number of sources.
	/// </summary>
	public void PlayZombieHurtClip(){
		foreach(AudioSource source in zombieHurtSources){
			if(!source.isPlaying){
				source.PlayOneShot(PickRandomClip(zombieHurtClips));
				break;
			}
		}
	}
	public void PlayZombieAttackObstacleClip(){
		foreach(AudioSource source in zombieAttackObstacleSources){
			if(!source.isPlaying){
				source.PlayOneShot(PickRandomClip(zombieAttackObstacleClips));
				break;
			}
		}
	}
	public void PlayZombieAttackHumanClip(){
		foreach(AudioSource source in zombieAttackHumanSources){
			if(!source.isPlaying){
				source.PlayOneShot(PickRandomClip(zombieAttackHumanClips));
				break;
			}
		}
	}
	/// <summary>
	/// Random.value can return 1.0, which would give index Length, so the clamp keeps it in range;
	/// with 4 clips, 0.9 gives 3 and 1.0 gives 4, clamped to 3. The array must not be empty.
	/// </summary>
	private	AudioClip PickRandomClip(AudioClip[] clips){
		int i = (int)(UnityEngine.Random.value * clips.Length);
		if(i >= clips.Length-1){
			i = clips.Length-1;	
		}
		return clips[i];		
	}
	
	/// <summary>
	/// The new list is stored before it is filled and replaces any earlier record for this
	/// environment; only positions are kept.
	/// </summary>
	public void RecordObstacles(ArrayList obstacles){
		ArrayList obs = new ArrayList();
		placedObstacles[selectedEnvironmentName] = obs;
		foreach(Obstacle o in obstacles){
			RecordedObstacle rec = new RecordedObstacle();
			rec.position = o.transform.position;
			obs.Add(rec);
		}
	}
	/// <summary>
	/// The Get iterators are deferred, so they read selectedEnvironmentName when enumeration
	/// starts; with no record for it they yield nothing.
	/// </summary>
	public IEnumerable GetRecordedObstacles () {
		if(placedObstacles.Contains(selectedEnvironmentName)){
			ArrayList recordedObstacles = (ArrayList)placedObstacles[selectedEnvironmentName];
			foreach(RecordedObstacle rec in recordedObstacles){
				yield return rec;
			}	
		}
	}
	public void RecordSpongecakes(ArrayList spongecakes){
		ArrayList recs = new ArrayList();
		foreach(Spongecake cake in spongecakes){
			RecordedSpongecake rec = new RecordedSpongecake();
			rec.position = cake.transform.position;
			recs.Add(rec);
		}
		placedSpongecakes[selectedEnvironmentName] = recs;
	}
	/// <summary>
	/// Adds the unused count back to stock and drops this environment's spongecake record, so none
	/// are restored there later.
	/// </summary>
	public void CreditUnusedSpongecakes (ArrayList spongecakes)
	{
		numSpongecakesToPlace += spongecakes.Count;
		if(placedSpongecakes.Contains(selectedEnvironmentName)){
			placedSpongecakes.Remove(selectedEnvironmentName);
		}
	}
	public IEnumerable GetRecordedSpongecakes () {
		if(placedSpongecakes.Contains(selectedEnvironmentName)){
			ArrayList recordedSpongecakes = (ArrayList)placedSpongecakes[selectedEnvironmentName];
			foreach(RecordedSpongecake spo in recordedSpongecakes){
				yield return spo;
			}	
		}
	}
	/// <summary>
	/// Molotovs only return to stock; no positions are recorded for them.
	/// </summary>
	public void CreditUnusedMolotovs (ArrayList molotovs){
		numMolotovsToThrow += molotovs.Count;
	}
	public void RecordBombs(ArrayList bombs){
		ArrayList recs = new ArrayList();
		foreach(Bomb bomb in bombs){
			RecordedBomb rec = new RecordedBomb();
			rec.position = bomb.transform.position;
			recs.Add(rec);
		}
		placedBombs[selectedEnvironmentName] = recs;
	}
	public void CreditUnusedBombs (ArrayList bombs)
	{
		numBombsToPlace += bombs.Count;
		if(placedBombs.Contains(selectedEnvironmentName)){
			placedBombs.Remove(selectedEnvironmentName);
		}
	}
	public IEnumerable GetRecordedBombs () {
		if(placedBombs.Contains(selectedEnvironmentName)){
			ArrayList recordedBombs = (ArrayList)placedBombs[selectedEnvironmentName];
			foreach(RecordedBomb rec in recordedBombs){
				yield return rec;
			}	
		}
	}
	/// <summary>
	/// Each entry is a GameObject carrying a Human; its name and position are stored.
	/// </summary>
	public void RecordSurvivors(ArrayList humans){
		ArrayList recs = new ArrayList();
		placedSurvivors[selectedEnvironmentName] = recs;
		foreach(GameObject go in humans){
			Human h = (Human)go.GetComponent(typeof(Human));
			RecordedHuman rec = new RecordedHuman();
			rec.position = h.transform.position;
			rec.survivorName = h.SurvivorName;
			recs.Add(rec);
		}
	}
	public IEnumerable GetRecordedHumans () {
		if(placedSurvivors.Contains(selectedEnvironmentName)){
			ArrayList recordedHumans = (ArrayList)placedSurvivors[selectedEnvironmentName];
			foreach(RecordedHuman rec in recordedHumans){
				yield return rec;
			}	
		}
	}

	public string SelectedEnvironmentName {
		get {return selectedEnvironmentName;}
		set {selectedEnvironmentName = value;}
	}
	public int NumSandbagsToPlace
	{
		get { return numSandbagsToPlace; }
		set { numSandbagsToPlace = value; }
	}
	public int NumBombsToPlace
	{
		get { return numBombsToPlace; }
		set { numBombsToPlace = value; }
	}
	public int NumSpongecakesToPlace {
		get {return numSpongecakesToPlace;}
		set {numSpongecakesToPlace = value; }
	}
	public int NumMolotovsToThrow
	{
		get { return numMolotovsToThrow; }
		set { numMolotovsToThrow = value; }
	}
	public int NightsSurvived
	{
		get { return nightsSurvived; }
	}
	
	/// <summary>
	/// Returns the first clip whose name matches exactly, or null when none does.
	/// </summary>
	public AudioClip GetAudioClip (string name){
		AudioClip retVal = null;
		foreach(AudioClip ac in audioClips){
			if(ac.name == name){
				retVal = ac;
				break;
			}
		}
		return retVal;
	}
	public bool IsHelpVisible {
		get { return isHelpVisible; }
		set { isHelpVisible = value; }
	}
	
	/// <summary>
	/// Prefab names are compared after removing "HD", so "CandiHD" matches "Candi"; the prefabs are
	/// the ones Awake chose. The result is null for a dead survivor or a name with no prefab.
	/// </summary>
	public GameObject InstantiateSurvivor (string name)
	{
		GameObject retVal = null;
		if(survivorPrefabs.Count == 0){
			survivorPrefabs.Add (tokenPrefab);
			survivorPrefabs.Add (candiPrefab);
			survivorPrefabs.Add (omaPrefab);
			survivorPrefabs.Add (zedPrefab);
		}
		if(IsAlive(name)){
			foreach(GameObject go in survivorPrefabs){
				if(go.name.Replace("HD", String.Empty) == name){
					retVal = Instantiate(go) as GameObject;
					break;
				}
			}
		}
		return retVal;
	}

	/// <summary>
	/// The setter is private, so only this class changes the mode; it raises OnGameModeChanged
	/// before loading the scene. Defend loads no scene, since it follows Prepare in the Night
	/// scene, and it fades the music out; every other mode fades the music in.
	/// </summary>
	public GameMode CurrentGameMode {
		get { return gameMode; }
		private set { 
			gameMode = value;
			if (OnGameModeChanged != null){
				OnGameModeChanged (gameMode);
			}	
			if(gameMode == GameMode.PickLocation){
				Application.LoadLevel("ChooseLocation");
			}else if(gameMode == GameMode.Prepare){
				Application.LoadLevel("Night");
			}else if(gameMode == GameMode.NewOrLoad){
				Application.LoadLevel("NewOrLoad");
			}else if(gameMode == GameMode.Equip){
				Application.LoadLevel("Equip");
			}else if(gameMode == GameMode.Search){
				Application.LoadLevel("Daylight");
			}else if(gameMode == GameMode.Victory){
				// The victory scene loads once nightsSurvived reaches 19; below that it loads
				// Survived.
				if(nightsSurvived >= 19){
					Application.LoadLevel("VictoryMobilePlatforms");
				}else{
					Application.LoadLevel("Survived");
				}
			}else if(gameMode == GameMode.Defeat){
				Application.LoadLevel("DefeatMobilePlatforms");
			}else if(gameMode == GameMode.PleasePurchase){
				Application.LoadLevel("PleasePurchase");
			}
			if(gameMode == GameMode.Defend){
				FadeOutMusic();
			}else{
				FadeInMusic();
			}
		}
	}
	private void FadeOutMusic(){
		targetMusicVolume = 0;
	}
	private void FadeInMusic(){
		targetMusicVolume = 1;
	}
	/// <summary>
	/// Stops the fire and hurt sounds, clears the pending end and picks the next mode. An empty
	/// survivor list sends the game to Defeat first. Otherwise the order is Search or NewOrLoad to
	/// Equip, Equip to PickLocation, PickLocation to Prepare, Prepare to Defend, Defend to Victory,
	/// then Victory to Search. Equip goes to PleasePurchase instead when unpaid after night 0.
	/// PleasePurchase leaves the mode unchanged unless paid or under 3 nights. Defeat falls to
	/// Search. Setting targetFade to 0 then fades the screen back.
	/// </summary>
	private void EndGameModeImmediate (){
		if(fireBurningSource.isPlaying){
			fireBurningSource.Stop();
		}
		StopAllZombieHurtClips();
		endGameModeTime = -1f;
		if(livingSurvivors.Count == 0){
			CurrentGameMode = GameMode.Defeat;
		}else if(gameMode == GameMode.Search){
			CurrentGameMode = GameMode.Equip;
		}else if(gameMode == GameMode.NewOrLoad){
			CurrentGameMode = GameMode.Equip;
		}else if(gameMode == GameMode.Equip){
			if(!IsPaid && (NightsSurvived > 0)){
				CurrentGameMode = GameMode.PleasePurchase;
			}else{
				CurrentGameMode = GameMode.PickLocation;
			}
		}else if(gameMode == GameMode.PickLocation){
			CurrentGameMode = GameMode.Prepare;
		}else if(gameMode == GameMode.Prepare){
			CurrentGameMode = GameMode.Defend;
		}else if(gameMode == GameMode.Defend){
			CurrentGameMode = GameMode.Victory;
		}else if(gameMode == GameMode.Victory){
			CurrentGameMode = GameMode.Search;
		}else if(gameMode == GameMode.PleasePurchase){
			if(IsPaid || nightsSurvived < 3){
				CurrentGameMode = GameMode.PickLocation;
			}
		}else {
			CurrentGameMode = GameMode.Search;
		}
		targetFade = 0;		
	}
	/// <summary>
	/// Prepare ends at once with no fade; any other mode fades toward black and ends one second
	/// later, and further calls are ignored while an end is pending.
	/// </summary>
	public void EndCurrentGameMode (){
		if(gameMode == GameMode.Prepare){
			EndGameModeImmediate ();
		}else if(endGameModeTime < 0){
			targetFade = 1;
			fadeAlpha = 0;
			endGameModeTime = Time.time + 1f;
		}
	}

	public bool IsHD {
		get {
			return isHD;
		}
	}
	
	/// <summary>
	/// Registers the singleton and keeps it across scene loads, sets the starting stock and
	/// survivors, and picks the HD skin for screens 600 pixels wide or more.
	/// </summary>
	public void Awake(){
		iPhoneSettings.screenCanDarken = false;
		instance = this;
		DontDestroyOnLoad(this);
		numSandbagsToPlace = 8;
		numBombsToPlace = 1;
		numSpongecakesToPlace = 1;
		NumMolotovsToThrow = 2;
		SetDefaults();
		
		if(Screen.width >= 600){
			zombieDefenseSkin = Resources.Load("ZombieDefGUISkinHD") as GUISkin;
		}else{
			zombieDefenseSkin = Resources.Load("ZombieDefGUISkin") as GUISkin;
		}	
		// Devices reporting under 325 MB of memory get the plain prefabs, and the rest the HD ones.
		bool isLowMemory = SystemInfo.systemMemorySize < 325;

		if(isLowMemory){
			isHD = false;
			omaPrefab = Resources.Load("Oma") as GameObject;
			tokenPrefab = Resources.Load("Token") as GameObject;
			candiPrefab = Resources.Load("Candi") as GameObject;
			zedPrefab = Resources.Load("Zed") as GameObject;
		}else{
			isHD = true;
			omaPrefab = Resources.Load("OmaHD") as GameObject;
			tokenPrefab = Resources.Load("TokenHD") as GameObject;
			candiPrefab = Resources.Load("CandiHD") as GameObject;
			zedPrefab = Resources.Load("ZedHD") as GameObject;
		}
	}
	
	/// <summary>
	/// Restores the four starting survivors and sets nightsSurvived to 0.
	/// </summary>
	private void SetDefaults (){
		livingSurvivors = new ArrayList();
		livingSurvivors.Add("Candi");
		livingSurvivors.Add("Token");
		livingSurvivors.Add("Oma");
		livingSurvivors.Add("Zed");
		nightsSurvived = 0;		
	}
	
	public Localization localization;
	public Localization Localization { 
		get { return localization;} 
	}
	
	private static Globals instance;
	public static Globals Instance {
		get { return instance; }
	}
	public bool IsGenuine {
		get { return isGenuine; }
	}
	public string version;

	/// <summary>
	/// Overwrites the inspector flags and works out scale factors against a 480x320 layout; a
	/// 960x640 screen gives 2.0 for both, with mouse factors of 0.5.
	/// </summary>
	public void Start(){
		localization = GetComponent<Localization>();
		isGenuine = true;
		deployment = DeploymentType.MobileDeployment;
		isFullVersion = true;
		screenWidthFactor = Screen.width / 480f;
		screenHeightFactor = Screen.height / 320f;
		mouseWidthFactor = 1f/screenWidthFactor;
		mouseHeightFactor = 1f/screenHeightFactor;
		if(isFirstStart){
			FadeInMusic();
			isFirstStart = false;
		}
		endGameModeTime = -1f;
	}
	private float screenWidthFactor;
	private float screenHeightFactor;
	private float mouseWidthFactor;
	private float mouseHeightFactor;
	
	public float ScreenWidthFactor {
		get {return screenWidthFactor;}
	}
	public float ScreenHeightFactor {
		get {return screenHeightFactor;}
	}
	public float MouseWidthFactor {
		get {return mouseWidthFactor;}
	}
	public float MouseHeightFactor {
		get {return mouseHeightFactor;}
	}
	
	public  bool					bombSelected = false;
	/// <summary>
	/// The loading text is fetched once from localization; the fade texture is drawn at fadeAlpha,
	/// and the loading label shows only during Prepare, sized by screen width.
	/// </summary>
	public void OnGUI(){
		if(loadingText == string.Empty){
			loadingText = Globals.Instance.Localization.GetString(Localization.ResourceKey.Loading);
		}
		GUI.skin = zombieDefenseSkin;
		if(fadeAlpha > 0){
			GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,fadeAlpha);
			GUI.depth = 0;
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),fadeTexture);
			if(CurrentGameMode == GameMode.Prepare){
				if(Screen.width >= 600){
					GUI.Label(new Rect(Screen.width/2f-20,Screen.height/2f-40,120,120), loadingText);
				}else{
					GUI.Label(new Rect(Screen.width/2f-40,Screen.height/2f-40,68,80), loadingText);
				}
			}
		}
	}
	
	public void Update(){
		if(Input.GetKeyUp(KeyCode.Escape)){
			Application.Quit();
		}
		if(Input.GetKeyUp(KeyCode.Menu)){
			PresentMenu();
		}
		// With no survivors this calls EndCurrentGameMode every frame; its pending-time check
		// keeps a single scheduled end, which then leads to Defeat.
		if(livingSurvivors.Count == 0 && CurrentGameMode != GameMode.Defeat){
			EndCurrentGameMode();
		}
		// When fading toward opaque reaches 1, the target flips to 0, so the screen fades back
		// clear unless a mode end is also under way.
		if(targetFade >= 0){
			if(targetFade == 0){
				fadeAlpha -= Time.deltaTime;
				if(fadeAlpha < 0){
					fadeAlpha = 0;
				}
			}else{
				fadeAlpha += Time.deltaTime;
				if(fadeAlpha >= 1){
					fadeAlpha = 1;
					targetFade = 0;
				}
			}
		}
		if(endGameModeTime > 0 && Time.time >= endGameModeTime){
			EndGameModeImmediate();
		}
		// When the target is above the current volume, the music starts if stopped and jumps to
		// full volume; otherwise the volume drops 0.25 per second, so about four seconds from
		// full, and the music stops at 0.
		if(targetMusicVolume >= 0){
			if(targetMusicVolume > backMusic.volume){
				if(!backMusic.isPlaying){
					backMusic.Play();
				}
				backMusic.volume = 1.0f;
				targetMusicVolume = -1f;
			}else{
				backMusic.volume -= Time.deltaTime * 0.25f;
				if(backMusic.volume <= 0f){
					backMusic.volume = 0f;
					targetMusicVolume = -1f;
					backMusic.Stop ();
				}
			}
		}
	}
	
	/// <summary>
	/// Runs after every Update, so a fire flag set this frame is seen; because the flag is cleared
	/// here, the fire loop stops the frame after nothing sets it.
	/// </summary>
	public void LateUpdate(){
		if(isFire){
			if(!fireBurningSource.isPlaying){
				fireBurningSource.loop = true;
				fireBurningSource.clip = fireBurningClip;
				fireBurningSource.Play();
			}
		}else{
			if(fireBurningSource.isPlaying){
				fireBurningSource.Stop();
			}
		}
		isFire = false;
	}
	
	public IEnumerable SurvivorNames {
		get {
			foreach(string survivorName in livingSurvivors){
				yield return survivorName;
			}
		}
	}
	
	/// <summary>
	/// Removes the first matching name; a name not in the list changes nothing.
	/// </summary>
	public void HandleHumanKilled(Human human){
		livingSurvivors.Remove(human.survivorName);	
	}
	public void HandleZombieKilled(Zombie zombie){
		totalZombiesKilled ++;
	}
	
	public int TotalZombiesKilled {
		get { return totalZombiesKilled; }
	}
	/// <summary>
	/// Adds the survivor if no entry has the same name; otherwise copies into the existing entry,
	/// so holders of that object see the update.
	/// </summary>
	public void RegisterEquippedSurvivor(EquippedSurvivor survivor){
		EquippedSurvivor existing = GetEquippedSurvivor(survivor.SurvivorName);
		if(existing == null){
			equippedSurvivors.Add(survivor);
		}else{
			survivor.CloneTo(existing);
		}
	}
	public EquippedSurvivor GetEquippedSurvivor(string survivorName){
		EquippedSurvivor retVal = null;
		foreach(EquippedSurvivor survivor in equippedSurvivors){
			if(survivor.SurvivorName == survivorName){
				retVal = survivor;
				break;
			}
		}
		return retVal;
	}
	
	/// <summary>
	/// Rebuilds the list when it is missing or its size differs from weaponObjects, and that
	/// rebuild resets every stock count.
	/// </summary>
	public IEnumerable Weapons {
		get {
			if(weapons == null || weapons.Count != weaponObjects.Length){
				BuildWeapons();
			}
			foreach(Weapon weapon in weapons){
				yield return weapon;
			}
		} 
	}
	
	/// <summary>
	/// Needs the weapon list built; returns the first weapon with the exact name, or null.
	/// </summary>
	public Weapon GetWeapon(string name){
		Weapon retVal = null;
		foreach(Weapon weapon in weapons){
			if(weapon.weaponName == name){
				retVal = weapon;
				break; 
			}
		}
		return retVal;
	}
	public IEnumerable EquippedSurvivors {
		get {
			foreach(EquippedSurvivor survivor in equippedSurvivors){
				yield return survivor;
			} 
		}
	}
	/// <summary>
	/// Starting stock is 4 for ".22 Pistol", 1 for "9mm Glock 17" and 0 for the rest; the counts
	/// are set on the Weapon components of weaponObjects.
	/// </summary>
	private void BuildWeapons(){
		weapons = new ArrayList();
		foreach(GameObject weaponObject in weaponObjects){
			Weapon weapon = (Weapon)weaponObject.GetComponent(typeof(Weapon));
			if(weapon.weaponName == ".22 Pistol"){
				weapon.NumInInventory = 4;
			}else if(weapon.weaponName == "9mm Glock 17"){
				weapon.NumInInventory = 1;
			}else{
				weapon.NumInInventory = 0;	
			}
			weapons.Add(weapon);
		}
	}
}
