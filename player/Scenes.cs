/*
 * Builds every scene of the game in code and hands each builder to Host under the scene name the
 * game loads, along with the GUI skins and survivor prefabs it loads as resources. Each builder
 * makes GameObjects through small helpers (Object, Picture, Label, Figure, Prop) and fills the
 * component fields an inspector would hold, with textures and clips named after what they show.
 * The night is split across two scenes. BuildNight lays out the camera, pathfinder grid and
 * defence prefabs over GridX by GridZ, and the scene named after an entry of Locations adds
 * ground, walls and zombie generators on that same grid. Register has to run before Host starts
 * the first scene.
 */
using System;
using System.IO;
using UnityEngine;

namespace GamePlayer {
	/// <summary>
	/// The editor's part: builds each scene the game loads by name, with its objects, their
	/// components and inspector values, and registers the resources the game loads. Art is blank
	/// placeholder textures named after what they stand for, and sounds are silent clips.
	/// </summary>
	public static class Scenes {
		/// <summary>
		/// Index order matters here. It picks the matching row of Walls and Generators in
		/// BuildLocation, and the map spot in BuildChooseLocation, where the first five names sit
		/// on the upper row. Each name is registered as a scene, and again with an "Accent" suffix.
		/// </summary>
		public static readonly string[] Locations = {
			"Gym", "Alley", "PostOffice", "Warehouse", "RailYard", "PowerPlant", "Intersection", "Store", "Attic", "Basement"
		};
		// The night's battlefield: a grid of GridX by GridZ nodes of size 1 from the origin, seen
		// from straight above.
		public const int GridX = 21, GridZ = 14;
		/// <summary>
		/// The order fixes the Equip screen's slots: indexes 0 to 3 fill gui.token, gui.candi,
		/// gui.oma and gui.zed in turn. Each name also keys a survivor prefab resource and its
		/// textures.
		/// </summary>
		public static readonly string[] SurvivorNames = { "Token", "Candi", "Oma", "Zed" };

		/// <summary>
		/// Scene builders are handed over as delegates rather than run here. The skins and survivor
		/// prefabs, by contrast, are created here and registered as finished objects.
		/// </summary>
		public static void Register() {
			Host.RegisterScene("Start", BuildStart);
			Host.RegisterScene("Globals", BuildGlobals);
			Host.RegisterScene("NewOrLoad", BuildNewOrLoad);
			Host.RegisterScene("Equip", BuildEquip);
			Host.RegisterScene("Daylight", BuildDaylight);
			Host.RegisterScene("ChooseLocation", BuildChooseLocation);
			Host.RegisterScene("Night", BuildNight);
			Host.RegisterScene("Survived", BuildSurvived);
			Host.RegisterScene("VictoryMobilePlatforms", BuildVictory);
			Host.RegisterScene("DefeatMobilePlatforms", BuildDefeat);
			Host.RegisterScene("PleasePurchase", () => new GameObject("PleasePurchaseGUI", typeof(PleasePurchaseGUI)));
			Host.RegisterScene("Menu", BuildMenu);
			for (int i = 0; i < Locations.Length; i++) {
				// Copies the loop index because a C# for loop has one variable for all iterations.
				// A lambda capturing i directly would read 10 once the loop ends and would index
				// past the end of Walls and Generators.
				int layout = i;
				Host.RegisterScene(Locations[i], () => BuildLocation(layout));
				// All ten accent scenes share one builder.
				Host.RegisterScene(Locations[i] + "Accent", BuildAccent);
			}
			Host.RegisterResource("ZombieDefGUISkin", Skin("ZombieDefGUISkin"));
			Host.RegisterResource("ZombieDefGUISkinHD", Skin("ZombieDefGUISkinHD"));
			// Each survivor is registered twice, e.g. as "Token" and "TokenHD". Both prefabs use
			// the same "Token" textures and animations; only the prefab name differs.
			foreach (string name in SurvivorNames) {
				Host.RegisterResource(name, Survivor(name, name));
				Host.RegisterResource(name + "HD", Survivor(name + "HD", name));
			}
		}

		private static Texture2D Tex(string name) { return new Texture2D(name); }
		private static GUISkin Skin(string name) { GUISkin skin = new GUISkin(); skin.name = name; return skin; }
		private static AudioClip Clip(string name) { AudioClip clip = new AudioClip(); clip.name = name; return clip; }

		/// <summary>
		/// Creates the object with all its component types at once, then places it. GUI elements
		/// read this position in viewport space, where x and y run from 0 to 1.
		/// </summary>
		private static GameObject Object(string name, Vector3 position, params Type[] components) {
			GameObject go = new GameObject(name, components);
			go.transform.position = position;
			return go;
		}

		/// <summary>A GUI texture of the given pixel size centred on a viewport point.</summary>
		private static GUITexture Picture(string name, float x, float y, float width, float height, string texture) {
			GUITexture picture = Object(name, new Vector3(x, y, 0), typeof(GUITexture)).guiTexture;
			// Scale is zeroed so that pixelInset alone sets the texture's size. Example: width 480
			// and height 320 give an inset of (-240, -160, 480, 320), centred on the anchor.
			picture.transform.localScale = Vector3.zero;
			picture.pixelInset = new Rect(-width / 2, -height / 2, width, height);
			picture.texture = Tex(texture);
			return picture;
		}

		/// <summary>
		/// The label is anchored at a viewport point; Session.Screen prints that point scaled by
		/// the screen size.
		/// </summary>
		private static GUIText Label(string name, float x, float y, string text) {
			GUIText label = Object(name, new Vector3(x, y, 0), typeof(GUIText)).guiText;
			label.text = text;
			return label;
		}

		/// <summary>
		/// Every scene's main camera comes from here. Tagging it "MainCamera" is what lets
		/// Camera.main find it, and Session.Screen relies on that to project objects to screen
		/// points.
		/// </summary>
		private static Camera MainCamera(Vector3 position, Quaternion rotation, float size) {
			Camera camera = Object("Main Camera", position, typeof(Camera)).camera;
			camera.tag = "MainCamera";
			camera.transform.rotation = rotation;
			camera.orthographicSize = size;
			return camera;
		}

		/// <summary>
		/// Parents the source under the given object. Sources passes a null clip, which leaves the
		/// clip unset.
		/// </summary>
		private static AudioSource Source(GameObject parent, string name, AudioClip clip) {
			AudioSource source = Object(name, Vector3.zero, typeof(AudioSource)).audio;
			source.transform.parent = parent.transform;
			source.clip = clip;
			return source;
		}

		/// <summary>
		/// Names count from 1, e.g. "ZombieHurtSource1" to "ZombieHurtSource3" for a count of 3.
		/// </summary>
		private static AudioSource[] Sources(GameObject parent, string name, int count) {
			AudioSource[] sources = new AudioSource[count];
			for (int i = 0; i < count; i++) {
				sources[i] = Source(parent, name + (i + 1), null);
			}
			return sources;
		}

		/// <summary>
		/// Returns the same object, so a call can be wrapped around Label or Picture inline and
		/// chained on.
		/// </summary>
		private static GameObject Tagged(GameObject go, string tag) {
			go.tag = tag;
			return go;
		}

		/// <summary>One two-frame animation for each name, for any weapon category.</summary>
		private static void Animations(GameObject go, string prefix, params BillboardAnimation.AnimationName[] names) {
			// For prefix "Zombie" and Walking, the frames are "ZombieWalking1" and
			// "ZombieWalking2". Loop is false only for Dying.
			foreach (BillboardAnimation.AnimationName name in names) {
				BillboardAnimation animation = go.AddComponent<BillboardAnimation>();
				animation.animationName = name;
				animation.frames = new Texture2D[] { Tex(prefix + name + "1"), Tex(prefix + name + "2") };
				animation.loop = name != BillboardAnimation.AnimationName.Dying;
			}
		}

		/// <summary>
		/// Makes a billboard with a single Standing animation and a base texture of the same name.
		/// It serves as the survivor figure on the Equip and Daylight screens.
		/// </summary>
		private static GameObject Figure(string name, Vector3 position, string texture) {
			GameObject go = Object(name, position, typeof(BillboardAnimationManager), typeof(Billboard));
			((Billboard)go.GetComponent(typeof(Billboard))).texture = Tex(texture);
			Animations(go, texture, BillboardAnimation.AnimationName.Standing);
			return go;
		}

		/// <summary>A survivor prefab for the night: Human with its vitals, animations, collider and voice.</summary>
		private static GameObject Survivor(string prefabName, string survivorName) {
			// The prefab is built inside Host.Asset, like the zombie, weapons and night props. The
			// textures come from survivorName, not prefabName, so the HD variant reuses the same
			// art.
			return Host.Asset(() => {
				GameObject go = new GameObject(prefabName, typeof(Vitals), typeof(BillboardAnimationManager), typeof(Biped), typeof(Billboard), typeof(SphereCollider), typeof(AudioSource));
				go.layer = DefenseModeGlobals.LayerHuman;
				((SphereCollider)go.collider).radius = 0.4f;
				((Billboard)go.GetComponent(typeof(Billboard))).texture = Tex(survivorName);
				Animations(go, survivorName, BillboardAnimation.AnimationName.Standing, BillboardAnimation.AnimationName.Shooting, BillboardAnimation.AnimationName.Dying);
				// This is added beside the generic Shooting animation, with a Handgun weapon
				// category and its own "ShootingHandgun" frame pair.
				BillboardAnimation handgun = go.AddComponent<BillboardAnimation>();
				handgun.animationName = BillboardAnimation.AnimationName.Shooting;
				handgun.weaponCategory = Weapon.WeaponCategory.Handgun;
				handgun.frames = new Texture2D[] { Tex(survivorName + "ShootingHandgun1"), Tex(survivorName + "ShootingHandgun2") };
				go.AddComponent<Human>().survivorName = survivorName;
				return go;
			});
		}

		private static void BuildStart() {
			// The first scene holds only this GUI and its two skins.
			FroyoWarningGUI warning = new GameObject("FroyoWarningGUI").AddComponent<FroyoWarningGUI>();
			warning.guiSkin = Skin("FroyoSkin");
			warning.guiSkinHD = Skin("FroyoSkinHD");
		}

		/// <summary>
		/// Arguments follow the Weapon fields in order. burstShotSpread is fixed at 0.1 for every
		/// weapon made here.
		/// </summary>
		private static GameObject MakeWeapon(string name, Weapon.WeaponCategory category, float damage, float accuracy, int shotsPerBurst, float burstShotTimePeriod, float normalShotPeriod, int burstsPerClip, float reloadTime, float findChancePerDay, int minFindDay) {
			GameObject go = new GameObject(name);
			Weapon weapon = go.AddComponent<Weapon>();
			weapon.weaponName = name;
			weapon.category = category;
			weapon.panelTexture = Tex(name + " Panel");
			// The category names "Handgun", "Rifle", "Shotgun" and "SMG" match the four clips in
			// globals.audioClips; found items get "None".
			weapon.audioClipName = category.ToString();
			weapon.reloadAudioClip = Clip("Reload");
			weapon.shotDamage = damage;
			weapon.accuracy = accuracy;
			weapon.numShotsPerBurst = shotsPerBurst;
			weapon.burstShotTimePeriod = burstShotTimePeriod;
			weapon.burstShotSpread = 0.1f;
			weapon.normalShotPeriod = normalShotPeriod;
			weapon.numBurstsPerClip = burstsPerClip;
			weapon.reloadTime = reloadTime;
			weapon.findChancePerDay = findChancePerDay;
			weapon.minFindDay = minFindDay;
			return go;
		}

		private static GameObject MakeFoundItem(string name) {
			// A found item is a Weapon with category None and every combat value at zero. Only
			// findChancePerDay is set, at 0.15 for each item.
			GameObject go = MakeWeapon(name, Weapon.WeaponCategory.None, 0, 0, 0, 0, 0, 0, 0, 0.15f, 0);
			((Weapon)go.GetComponent(typeof(Weapon))).isFoundItem = true;
			return go;
		}

		private static void BuildGlobals() {
			GameObject go = new GameObject("Globals");
			Globals globals = go.AddComponent<Globals>();
			Localization localization = go.AddComponent<Localization>();
			// The string tables are read from the executable's folder, and File.ReadAllText throws
			// if either file is missing.
			localization.englishStrings = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "English.txt")));
			localization.frenchStrings = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "French.txt")));
			globals.version = "1.0";
			globals.fadeTexture = Tex("Fade");
			// One array built through Host.Asset holds five guns, then seven found items. The
			// guns' minFindDay runs from 0 to 6; the Uzi, for example, has 6, with a 0.08 daily
			// find chance.
			globals.weaponObjects = Host.Asset(() => new GameObject[] {
				MakeWeapon(".22 Pistol", Weapon.WeaponCategory.Handgun, 25, 0.6f, 1, 0.2f, 0.8f, 6, 2f, 0.3f, 0),
				MakeWeapon("9mm Glock 17", Weapon.WeaponCategory.Handgun, 30, 0.7f, 2, 0.2f, 0.8f, 8, 2f, 0.2f, 0),
				MakeWeapon("Hunting Rifle", Weapon.WeaponCategory.Rifle, 100, 0.8f, 1, 0.2f, 1.5f, 5, 3f, 0.15f, 2),
				MakeWeapon("Pump Shotgun", Weapon.WeaponCategory.Shotgun, 60, 0.9f, 1, 0.2f, 1.2f, 6, 3f, 0.12f, 4),
				MakeWeapon("Uzi", Weapon.WeaponCategory.SMG, 20, 0.5f, 5, 0.1f, 1f, 6, 2.5f, 0.08f, 6),
				MakeFoundItem("Righteous Beef Jerky"),
				MakeFoundItem("Rich, sensual, dark...chocolate"),
				MakeFoundItem("A pack of cigarettes"),
				MakeFoundItem("A Ridiculously Stimulating Energy Drink"),
				MakeFoundItem("Fabulous hair care products"),
				MakeFoundItem("A Generic Cola"),
				MakeFoundItem("A medley of healthy vegetables")
			});
			globals.audioClips = new AudioClip[] { Clip("Handgun"), Clip("Rifle"), Clip("Shotgun"), Clip("SMG") };
			globals.zombieHurtClips = new AudioClip[] { Clip("ZombieHurt1"), Clip("ZombieHurt2") };
			// Each of the three zombie sound groups gets three sources as children of Globals,
			// none of them with a clip of its own.
			globals.zombieHurtSources = Sources(go, "ZombieHurtSource", 3);
			globals.zombieAttackObstacleClips = new AudioClip[] { Clip("ZombieAttackObstacle1"), Clip("ZombieAttackObstacle2") };
			globals.zombieAttackObstacleSources = Sources(go, "ZombieAttackObstacleSource", 3);
			globals.zombieAttackHumanClips = new AudioClip[] { Clip("ZombieAttackHuman1"), Clip("ZombieAttackHuman2") };
			globals.zombieAttackHumanSources = Sources(go, "ZombieAttackHumanSource", 3);
			// The music starts silent; the first fade-in turns it up.
			globals.backMusic = Source(go, "Music", Clip("Music"));
			globals.backMusic.loop = true;
			globals.backMusic.volume = 0;
			// The explosion and fire sources start without clips; the matching clips are stored
			// separately on globals.
			globals.bombExplodeSource = Source(go, "BombExplodeSource", null);
			globals.molotovExplodeSource = Source(go, "MolotovExplodeSource", null);
			globals.fireBurningSource = Source(go, "FireBurningSource", null);
			globals.fireBurningClip = Clip("FireBurning");
			globals.bombExplodeClip = Clip("BombExplode");
			globals.molotovExplodeClip = Clip("MolotovExplode");
			// The Globals scene ends by adding a loader whose target level is NewOrLoad.
			new GameObject("Loader").AddComponent<PassThroughLoader>().levelToLoad = "NewOrLoad";
		}

		private static void BuildNewOrLoad() {
			new GameObject("NewOrLoadGUI", typeof(NewOrLoadGUI));
			Object("Background", new Vector3(0, 0, 5), typeof(MeshRenderer)).renderer.sharedMaterial.mainTexture = Tex("NewOrLoadBackground");
			// The camera sits at z -10 facing +z with orthographic size 5, the same setup the
			// Equip and Daylight screens use. Here it also gets a CameraWander component.
			MainCamera(new Vector3(0, 0, -10), Quaternion.identity, 5).gameObject.AddComponent<CameraWander>();
		}

		private static void BuildEquip() {
			// The AudioSource on the main camera is separate from armSoundSource, which lives on
			// the GUI object.
			MainCamera(new Vector3(0, 0, -10), Quaternion.identity, 5).gameObject.AddComponent<AudioSource>();
			// A second camera at the same spot as the main one, handed to ArmSurvivorsGUI.
			Camera survivorsCamera = Object("SurvivorsCamera", new Vector3(0, 0, -10), typeof(Camera)).camera;
			Picture("BackImage", 0, 0, 480, 320, "EquipBackground").gameObject.AddComponent<BackImageSizer>();
			Picture("ScrollUpButton", 0.198f, 0.84f, 126, 28, "ScrollUp");
			Picture("ScrollDownButton", 0.198f, 0.064f, 126, 28, "ScrollDown");
			Picture("DoneButton", 0.88f, 0.928f, 99, 34, "DoneButton");
			HelpButton(0.5f, 0.93f);

			ArmSurvivorsGUI gui = new GameObject("ArmSurvivorsGUI").AddComponent<ArmSurvivorsGUI>();
			gui.defaultWeaponName = ".22 Pistol";
			gui.survivorsCamera = survivorsCamera;
			gui.armSoundSource = gui.gameObject.AddComponent<AudioSource>();
			gui.armSoundSource.clip = Clip("Arm");
			gui.listItemGUITextures = new GUITexture[3];
			GUIText[] quantities = new GUIText[3];
			for (int i = 0; i < 3; i++) {
				// Builds three list slots at viewport y 0.68, 0.45 and 0.22, each with its
				// quantity label 0.08 lower.
				float y = 0.68f - 0.23f * i;
				gui.listItemGUITextures[i] = Picture("Item" + (i + 1) + "Panel", 0.198f, y, 64, 64, "EmptyPanel");
				// visualIndex ties each panel to its slot, 0 to 2.
				gui.listItemGUITextures[i].gameObject.AddComponent<ItemPanel>().visualIndex = i;
				quantities[i] = Label("Item" + (i + 1) + "QtyText", 0.3f, y - 0.08f, "");
			}
			gui.item1QtyText = quantities[0];
			gui.item2QtyText = quantities[1];
			gui.item3QtyText = quantities[2];

			// In the order Token, Candi, Oma, Zed; Candi and Oma are placed by the screen itself.
			float[,] places = { { 0.55f, 0.68f }, { 0.82f, 0.68f }, { 0.82f, 0.27f }, { 0.55f, 0.27f } };
			gui.armableSurvivorObjects = new GameObject[4];
			for (int i = 0; i < 4; i++) {
				string name = SurvivorNames[i];
				float x = places[i, 0], y = places[i, 1];
				// Converts viewport to world at this screen's orthographic size 5: y spans 10
				// world units, and on a 3:2 screen x spans 15. Token's place (0.55, 0.68)
				// therefore becomes (0.75, 1.8).
				GameObject figure = Figure(name, new Vector3((x - 0.5f) * 15, (y - 0.5f) * 10, 1), name);
				ArmableSurvivor armable = figure.AddComponent<ArmableSurvivor>();
				armable.survivorName = name;
				armable.nameLabel = Label(name + "Name", x, y - 0.1f, "");
				armable.weaponLabel = Label(name + "Weapon", x, y - 0.16f, "");
				armable.acceptBeefJerkySound = Clip(name + "AcceptBeefJerky");
				armable.acceptChocolateSound = Clip(name + "AcceptChocolate");
				armable.acceptCigarettesSound = Clip(name + "AcceptCigarettes");
				armable.acceptEnergyDrinkSound = Clip(name + "AcceptEnergyDrink");
				armable.acceptHairCareSound = Clip(name + "AcceptHairCare");
				armable.acceptSodaSound = Clip(name + "AcceptSoda");
				armable.acceptVeggiesSound = Clip(name + "AcceptVeggies");
				gui.armableSurvivorObjects[i] = figure;

				string slot = "Survivor" + (i + 1);
				// The mojo bar sits 0.08 to the right of the survivor; the background and the
				// level start with the same 12 by 74 pixel inset.
				Picture(slot + "MojoBkg", x + 0.08f, y, 12, 74, "MojoBackground");
				GUITexture level = Picture(slot + "MojoLevel", x + 0.08f, y, 12, 74, "MojoLevel");
				// The level's inset is then cut to the lower half, from -37 to 0 around the
				// anchor.
				level.pixelInset = new Rect(-6, -37, 12, 37);
				Label(slot + "Accuracy", x + 0.08f, y - 0.15f, "Mojo");
			}
			// The named fields take the same objects as armableSurvivorObjects, indexes 0 to 3 in
			// SurvivorNames order.
			gui.token = gui.armableSurvivorObjects[0];
			gui.candi = gui.armableSurvivorObjects[1];
			gui.oma = gui.armableSurvivorObjects[2];
			gui.zed = gui.armableSurvivorObjects[3];
		}

		private static void HelpButton(float x, float y) {
			Picture("HelpButton", x, y, 32, 32, "HelpButton").gameObject.AddComponent<HelpButton>();
		}

		private static void BuildDaylight() {
			MainCamera(new Vector3(0, 0, -10), Quaternion.identity, 5);
			DaylightGUI gui = new GameObject("DaylightGUI").AddComponent<DaylightGUI>();
			HelpButton(0.06f, 0.94f);
			// One row for each survivor, top to bottom as the sliders: Token builds bombs, Zed
			// sandbags, Candi spongecakes and Oma molotovs.
			float[] rows = { 0.745f, 0.545f, 0.345f, 0.145f };
			// Each figure stands at world x -6.5, near the left edge, and at y (row - 0.5) * 10,
			// so Token's row 0.745 gives 2.45. Its labels and icons sit on the same viewport row.
			gui.toby = Figure("Token", new Vector3(-6.5f, (rows[0] - 0.5f) * 10, 1), "Token");
			gui.tobySearchHoursText = Label("TokenSearchHours", 0.2f, rows[0], "");
			gui.bombIcon = Picture("BombIcon", 0.88f, rows[0], 32, 32, "BombIcon").gameObject;
			gui.numBombsText = Label("NumBombsToBuild", 0.95f, rows[0], "");
			gui.zed = Figure("Zed", new Vector3(-6.5f, (rows[1] - 0.5f) * 10, 1), "Zed");
			gui.zedSearchHoursText = Label("ZedSearchHours", 0.2f, rows[1], "");
			gui.sandbagIcon = Picture("SandbagIcon", 0.88f, rows[1], 32, 32, "SandbagIcon").gameObject;
			gui.numSandbagsText = Label("NumSandbagsToBuild", 0.95f, rows[1], "");
			gui.candi = Figure("Candi", new Vector3(-6.5f, (rows[2] - 0.5f) * 10, 1), "Candi");
			gui.candiSearchHoursText = Label("CandiSearchHours", 0.2f, rows[2], "");
			gui.spongecakeIcon = Picture("SpongecakeIcon", 0.88f, rows[2], 32, 32, "SpongecakeIcon").gameObject;
			gui.numSpongecakesText = Label("NumSpongecakesToBuild", 0.95f, rows[2], "");
			gui.oma = Figure("Oma", new Vector3(-6.5f, (rows[3] - 0.5f) * 10, 1), "Oma");
			gui.omaSearchHoursText = Label("OmaSearchHours", 0.2f, rows[3], "");
			gui.molotovIcon = Picture("MolotovIcon", 0.88f, rows[3], 32, 32, "MolotovIcon").gameObject;
			gui.numMolotovsText = Label("NumMolotovsToBuild", 0.95f, rows[3], "");

			// Tags group the texts: "Planning" for the planning step and "Results" for the search
			// results. LoadingText carries neither tag.
			gui.prepareText = Tagged(Label("PrepareText", 0.9f, 0.95f, "").gameObject, "Planning").guiText;
			gui.searchText = Tagged(Label("SearchText", 0.55f, 0.95f, "").gameObject, "Planning").guiText;
			gui.searchingText = Tagged(Label("SearchingText", 0.55f, 0.9f, "").gameObject, "Planning").guiText;
			gui.loadingText = Label("LoadingText", 0.5f, 0.5f, "Loading...");
			gui.searchResultsHeader = Tagged(Label("SearchResultsHeader", 0.5f, 0.9f, "").gameObject, "Results").guiText;
			gui.searchResultText = Tagged(Label("SearchResultText", 0.5f, 0.25f, "").gameObject, "Results").guiText;
			gui.searchResultImage = Tagged(Picture("SearchResultImage", 0.5f, 0.5f, 128, 128, "Nothing").gameObject, "Results").guiTexture;
			// Places four slots along the bottom, at viewport x 0.2, 0.4, 0.6 and 0.8.
			gui.foundItemImages = new GameObject[4];
			for (int i = 0; i < 4; i++) {
				gui.foundItemImages[i] = Tagged(Picture("FoundItem" + (i + 1), 0.2f + 0.2f * i, 0.1f, 48, 48, "Nothing").gameObject, "Results");
			}
		}

		/// <summary>The map, seen from above; each location is a collider on layer 16 named as its scene.</summary>
		private static void BuildChooseLocation() {
			// The camera sits 10 units above, looking straight down with orthographic size 1. The
			// map thus shows 2 world units top to bottom, with world +z pointing up on screen.
			MainCamera(new Vector3(0, 10, 0), Quaternion.Euler(90, 0, 0), 1);
			GameObject map = Object("Map", Vector3.zero, typeof(MeshRenderer));
			map.renderer.sharedMaterial.mainTexture = Tex("Map");
			PickLocationGUI gui = map.AddComponent<PickLocationGUI>();
			gui.frenchMapImage = Tex("MapFrench");
			gui.headerText = Label("Header", 0.5f, 0.95f, "");
			new GameObject("Sun180");
			HelpButton(0.94f, 0.94f);
			for (int i = 0; i < Locations.Length; i++) {
				// Lays the locations out in two rows of five. x is -1.2, -0.6, 0, 0.6 and 1.2 by i
				// % 5; Gym to Intersection sit at z 0.45, and Store to Basement at z -0.45.
				GameObject location = Object(Locations[i], new Vector3(-1.2f + 0.6f * (i % 5), 0, i < 5 ? 0.45f : -0.45f), typeof(BoxCollider));
				// Layer 16 is set on these colliders alone in this scene.
				location.layer = 16;
				((BoxCollider)location.collider).size = new Vector3(0.3f, 0.1f, 0.3f);
			}
		}

		/// <summary>
		/// Makes a renderable object textured after its own name, on the given layer, with an
		/// optional collider type; a null collider adds none.
		/// </summary>
		private static GameObject Prop(string name, int layer, Type collider) {
			GameObject go = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer));
			go.layer = layer;
			if (collider != null) {
				go.AddComponent(collider);
			}
			go.renderer.sharedMaterial.mainTexture = Tex(name);
			return go;
		}

		private static void BuildNight() {
			// The camera looks down on the grid's centre (10.5, 20, 7). An orthographic size of 7
			// shows the 14 grid rows, and a 3:2 screen then shows the 21 columns.
			MainCamera(new Vector3(GridX / 2f, 20, GridZ / 2f), Quaternion.Euler(90, 0, 0), GridZ / 2f);
			GameObject go = new GameObject("DefenseModeGlobals");
			DefenseModeGlobals defense = go.AddComponent<DefenseModeGlobals>();
			Pathfinder pathfinder = go.AddComponent<Pathfinder>();
			// The pathfinder's grid uses the same GridX, GridZ and node size 1 as the location
			// ground. Its obstacle layers match the node colliders below, and its void layers
			// match the location walls.
			pathfinder.numberOfNodesX = GridX;
			pathfinder.numberOfNodesZ = GridZ;
			pathfinder.nodeSize = 1;
			pathfinder.obstacleLayers = DefenseModeGlobals.LayerMaskObstacle;
			pathfinder.voidLayers = DefenseModeGlobals.LayerMaskVoid;
			PrepareStandModeGUI prepare = go.AddComponent<PrepareStandModeGUI>();

			// The prefabs are made inside Host.Asset. The lambda fills defense and prepare fields
			// as it goes, and its return value is discarded here.
			Host.Asset(() => {
				defense.validObstacleGUIPrefab = Prop("ValidMarker", 0, null);
				defense.invalidObstacleGUIPrefab = Prop("InvalidMarker", 0, null);
				defense.reticlePrefab = Prop("Reticle", 0, null);

				GameObject sandbag = Prop("Sandbags", 0, null);
				Obstacle obstacle = sandbag.AddComponent<Obstacle>();
				obstacle.hitPoints = 100;
				obstacle.crossTex = Tex("SandbagsCross");
				obstacle.northeastCornerTex = Tex("SandbagsNortheastCorner");
				obstacle.northeastTex = Tex("SandbagsNortheast");
				obstacle.northeastTeeTex = Tex("SandbagsNortheastTee");
				obstacle.northwestCornerTex = Tex("SandbagsNorthwestCorner");
				obstacle.northwestTex = Tex("SandbagsNorthwest");
				obstacle.northwestTeeTex = Tex("SandbagsNorthwestTee");
				obstacle.orphanTex = Tex("SandbagsOrphan");
				obstacle.southeastCornerTex = Tex("SandbagsSoutheastCorner");
				obstacle.southeastTeeTex = Tex("SandbagsSoutheastTee");
				obstacle.southwestCornerTex = Tex("SandbagsSouthwestCorner");
				obstacle.southwestTeeTex = Tex("SandbagsSouthwestTee");
				// The same sandbag prefab goes to both the defence globals and the prepare GUI.
				defense.sandbagsObstaclePrefab = prepare.sandbagsPrefab = sandbag;

				// A node collider fills most of its node, so a sandbag finds the four beside it
				// and not those at its corners.
				GameObject nodeCollider = new GameObject("NodeCollider", typeof(NodeCollider), typeof(BoxCollider));
				nodeCollider.layer = DefenseModeGlobals.LayerObstacle;
				((BoxCollider)nodeCollider.collider).size = new Vector3(0.8f, 1, 0.8f);
				prepare.nodeCollider = nodeCollider;
				prepare.validObstacle = defense.validObstacleGUIPrefab;
				prepare.invalidObstacle = defense.invalidObstacleGUIPrefab;

				// Bombs and spongecakes get their own layers and colliders; the molotov and effect
				// props have neither.
				GameObject bomb = Prop("Bomb", DefenseModeGlobals.LayerBomb, typeof(SphereCollider));
				((SphereCollider)bomb.collider).radius = 0.4f;
				Bomb bombScript = bomb.AddComponent<Bomb>();
				bombScript.blastRadius = 3;
				bombScript.maxDamage = 1000;
				bombScript.explosionPrefab = Prop("Explosion", 0, null);
				bombScript.explosionPrefab.AddComponent<OneShotEffect>().lifespan = 1;
				defense.bombPrefab = bomb;

				GameObject spongecake = Prop("Spongecake", DefenseModeGlobals.LayerSpongecake, typeof(BoxCollider));
				((BoxCollider)spongecake.collider).size = new Vector3(0.6f, 0.4f, 0.6f);
				spongecake.AddComponent<Spongecake>().hitPoints = 100;
				defense.spongecakePrefab = spongecake;

				GameObject molotov = Prop("Molotov", 0, null);
				Molotov molotovScript = molotov.AddComponent<Molotov>();
				molotovScript.molotovParticleEmitterPrefab = Prop("MolotovFire", 0, null);
				molotovScript.molotovParticleEmitterPrefab.AddComponent<OneShotEffect>().lifespan = 3;
				molotovScript.molotovWickParticleEmitterPrefab = Prop("MolotovWick", 0, null);
				defense.molotovPrefab = molotov;
				defense.molotovParticleEmitterPrefab = molotovScript.molotovParticleEmitterPrefab;
				return 0;
			});

			defense.obstaclesRoot = new GameObject("Obstacles");
			defense.loadingText = Label("LoadingText", 0.5f, 0.5f, "Loading...").gameObject;
			defense.helpButton = Picture("HelpButton", 0.06f, 0.08f, 32, 32, "HelpButton").gameObject;
			defense.helpButton.AddComponent<HelpButton>();

			// The drag sources form a column at viewport x 0.06: sandbags at y 0.88, bombs at
			// 0.72, spongecakes at 0.56 and the molotov button at 0.4. Each count label sits
			// beside its source at x 0.12.
			Tagged(Picture("SandbagsPlacementDragSource", 0.06f, 0.88f, 32, 32, "SandbagsButton").gameObject, "PrepareMode")
				.AddComponent<ObstaclePlacementDragSource>().obstacleToInstantiate = defense.sandbagsObstaclePrefab;
			prepare.numSandbagsText = Tagged(Label("NumSandbagsText", 0.12f, 0.88f, "").gameObject, "PrepareMode").guiText;
			// The bomb drag source and the molotov button are both children of BombGUI.
			GameObject bombGUI = new GameObject("BombGUI");
			GameObject bombSource = Tagged(Picture("BombPlacementDragSource", 0.06f, 0.72f, 32, 32, "BombButton").gameObject, "PrepareMode");
			bombSource.transform.parent = bombGUI.transform;
			bombSource.AddComponent<BombPlacementDragSource>().bombToInstantiate = defense.bombPrefab;
			prepare.numBombsText = Tagged(Label("NumBombsText", 0.12f, 0.72f, "").gameObject, "PrepareMode").guiText;
			Tagged(Picture("SpongecakePlacementDragSource", 0.06f, 0.56f, 32, 32, "SpongecakeButton").gameObject, "PrepareMode")
				.AddComponent<SpongecakePlacementDragSource>().spongecakeToInstantiate = defense.spongecakePrefab;
			prepare.numSpongecakesText = Tagged(Label("NumSpongecakesText", 0.12f, 0.56f, "").gameObject, "PrepareMode").guiText;
			// Made after DefenseModeGlobals, so the tap that lights a molotov is not also its throw.
			defense.molotovButton = Picture("BurnButton", 0.06f, 0.4f, 32, 32, "MolotovButton").gameObject;
			defense.molotovButton.transform.parent = bombGUI.transform;
			defense.molotovButton.AddComponent<MolotovButton>();
			defense.numMolotovsText = Label("NumMolotovsText", 0.12f, 0.4f, "");
			// DeleteDragTarget is tagged "PrepareModeDragging", apart from the "PrepareMode"
			// controls.
			Tagged(Picture("DeleteDragTarget", 0.94f, 0.1f, 48, 48, "DeleteDragTarget").gameObject, "PrepareModeDragging")
				.AddComponent<DeleteDragTarget>();
		}

		// Walls of each location as {x, z, width, depth} boxes on the grid, and its generators as {x, z}.
		private static readonly float[][,] Walls = {
			new float[,] { { 7.5f, 2, 1, 4 }, { 7.5f, 12, 1, 4 } },
			new float[,] { { 10.5f, 1, 21, 2 }, { 10.5f, 13, 21, 2 } },
			new float[,] { { 6, 7, 2, 4 } },
			new float[,] { { 8.5f, 4, 1, 4 }, { 8.5f, 10, 1, 4 } },
			new float[,] { { 4.5f, 3.5f, 9, 1 }, { 4.5f, 10.5f, 9, 1 } },
			new float[,] { { 7, 7.5f, 2, 3 } },
			new float[,] { { 3, 2, 6, 4 }, { 3, 12, 6, 4 } },
			new float[,] { { 9.5f, 2.5f, 1, 5 } },
			new float[,] { { 10.5f, 1, 21, 2 }, { 10.5f, 13, 21, 2 }, { 5.5f, 4, 1, 4 } },
			new float[,] { { 4.5f, 7, 1, 6 } }
		};
		/// <summary>
		/// Rows match Locations and Walls by index. Every generator sits at x 3.5 or less, on the
		/// left side of the grid; PostOffice's two, for example, are at (1.5, 2.5) and (1.5, 11.5).
		/// </summary>
		private static readonly float[][,] Generators = {
			new float[,] { { 1.5f, 7.5f } },
			new float[,] { { 1.5f, 7.5f } },
			new float[,] { { 1.5f, 2.5f }, { 1.5f, 11.5f } },
			new float[,] { { 1.5f, 7.5f } },
			new float[,] { { 1.5f, 7.5f }, { 3.5f, 12.5f } },
			new float[,] { { 1.5f, 3.5f }, { 1.5f, 10.5f } },
			new float[,] { { 1.5f, 7.5f } },
			new float[,] { { 1.5f, 7.5f } },
			new float[,] { { 1.5f, 9.5f } },
			new float[,] { { 1.5f, 7.5f }, { 2.5f, 1.5f } }
		};

		/// <summary>The ground over the grid, the location's walls and its zombie generators.</summary>
		private static void BuildLocation(int layout) {
			// The ground is a box whose top face is at y 0. Its centre (10.5, -0.5, 7) and size
			// (21, 1, 14) cover x 0 to 21 and z 0 to 14.
			GameObject ground = Object(Locations[layout] + "Ground", Vector3.zero, typeof(BoxCollider));
			ground.layer = DefenseModeGlobals.LayerGround;
			((BoxCollider)ground.collider).center = new Vector3(GridX / 2f, -0.5f, GridZ / 2f);
			((BoxCollider)ground.collider).size = new Vector3(GridX, 1, GridZ);
			float[,] walls = Walls[layout];
			for (int i = 0; i < walls.GetLength(0); i++) {
				// Walls stand on the ground, centred at y 0.5 with height 1, on the void layer
				// that the night's pathfinder is given. Alley's {10.5, 1, 21, 2}, for example,
				// spans the whole width over z 0 to 2.
				GameObject wall = Object("Wall" + (i + 1), new Vector3(walls[i, 0], 0.5f, walls[i, 1]), typeof(BoxCollider));
				wall.layer = DefenseModeGlobals.LayerVoid;
				((BoxCollider)wall.collider).size = new Vector3(walls[i, 2], 1, walls[i, 3]);
			}
			// One zombie prefab is made per location build and shared by all of that location's
			// generators.
			GameObject zombie = Host.Asset(() => {
				GameObject z = new GameObject("Zombie", typeof(BillboardAnimationManager), typeof(Biped), typeof(Billboard), typeof(SphereCollider));
				z.layer = DefenseModeGlobals.LayerZombie;
				((SphereCollider)z.collider).radius = 0.4f;
				((Billboard)z.GetComponent(typeof(Billboard))).texture = Tex("Zombie");
				Animations(z, "Zombie", BillboardAnimation.AnimationName.Standing, BillboardAnimation.AnimationName.Walking, BillboardAnimation.AnimationName.Attacking, BillboardAnimation.AnimationName.Dying);
				z.AddComponent<Zombie>();
				return z;
			});
			float[,] generators = Generators[layout];
			for (int i = 0; i < generators.GetLength(0); i++) {
				// Generators sit at y 0.5, like the walls, and carry no components but
				// ZombieGenerator.
				Object("ZombieGenerator" + (i + 1), new Vector3(generators[i, 0], 0.5f, generators[i, 1])).AddComponent<ZombieGenerator>().zombiePrefab = zombie;
			}
		}

		/// <summary>
		/// Every location's accent scene gets the same glowing eyes.
		/// </summary>
		private static void BuildAccent() {
			Prop("EvilEyes", 0, null).AddComponent<EvilGlower>();
		}

		private static void BuildSurvived() {
			SurvivedGUI gui = new GameObject("SurvivedGUI").AddComponent<SurvivedGUI>();
			gui.titleText = Label("TitleText", 0.5f, 0.8f, "");
			gui.remainingText = Label("RemainingText", 0.5f, 0.5f, "");
			gui.statsText = Label("StatsText", 0.5f, 0.3f, "");
		}

		/// <summary>
		/// The victory and defeat screens each get their own controller.
		/// </summary>
		private static MovieController Movie() {
			return new GameObject("MovieController").AddComponent<MovieController>();
		}

		private static void BuildVictory() {
			VictoryGUI gui = new GameObject("VictoryGUI").AddComponent<VictoryGUI>();
			gui.statsText = Label("StatsText", 0.5f, 0.6f, "");
			gui.movieController = Movie();
		}

		private static void BuildDefeat() {
			DefeatGUI gui = new GameObject("DefeatGUI").AddComponent<DefeatGUI>();
			gui.statsText = Label("StatsText", 0.5f, 0.6f, "");
			gui.nightsText = Label("NightsText", 0.5f, 0.5f, "");
			gui.background = Picture("Background", 0.5f, 0.5f, 480, 320, "DefeatBackground").gameObject;
			gui.movieController = Movie();
		}

		private static void BuildMenu() {
			Picture("Menu", 0, 0, 480, 320, "MenuBackground").gameObject.AddComponent<MenuGUI>();
		}
	}
}
