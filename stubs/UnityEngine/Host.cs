// A stand-in for the Unity engine: the host side, not a Unity type. It keeps the scene, runs the
// frame loop, loads scenes that the host registered by name, and is how a player program or a
// test feeds input and reads what was drawn.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Host {
		internal static List<GameObject> SceneObjects = new List<GameObject>();
		internal static List<KeyValuePair<string, bool>> PendingLevels = new List<KeyValuePair<string, bool>>();
		private static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		private static List<MonoBehaviour> deferred = new List<MonoBehaviour>();
		private static int deferDepth;
		private static bool buildingAssets;
		private static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		private static Vector3 nextMouse;
		private static bool nextButton;
		private static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();

		/// <summary>What Debug logged; errors start with "error: ".</summary>
		public static List<string> Log = new List<string>();
		/// <summary>The scenes built since the last LoadLevel, in order.</summary>
		public static List<string> LoadedScenes = new List<string>();
		public static bool QuitRequested { get; internal set; }
		public static IList<GuiCall> Drawn { get { return GUI.calls; } }
		/// <summary>The live objects of the scene, in creation order.</summary>
		public static IEnumerable<GameObject> Objects {
			get {
				foreach (GameObject go in SceneObjects.ToArray()) {
					if (go.IsLive) {
						yield return go;
					}
				}
			}
		}

		static Host() { Reset(); }

		/// <summary>Forgets every object, scene, resource, preference in memory and the time.</summary>
		public static void Reset() {
			foreach (GameObject go in SceneObjects) {
				go.isDestroyed = true;
			}
			SceneObjects.Clear();
			PendingLevels.Clear();
			behaviours.Clear();
			destroys.Clear();
			deferred.Clear();
			deferDepth = 0;
			buildingAssets = false;
			scenes.Clear();
			Resources.registered.Clear();
			Log.Clear();
			LoadedScenes.Clear();
			QuitRequested = false;
			Time.time = 0;
			Time.frameCount = 0;
			Input.button = Input.previousButton = nextButton = false;
			Input.mousePosition = nextMouse = Input.pressPosition = Vector3.zero;
			Input.keysUp.Clear();
			nextKeys.Clear();
			PlayerPrefs.values.Clear();
			PlayerPrefs.file = null;
			GUI.calls.Clear();
			GUI.skin = null;
			GUI.color = Color.white;
			SetScreen(480, 320);
			Application.systemLanguage = SystemLanguage.English;
			Application.dataPath = "";
			SetDevice("0", "generic", "Android OS 2.3", 512);
			Random.seed = 0;
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterResource(string name, Object resource) { Resources.registered[name] = resource; }
		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
		public static SystemLanguage Language { set { Application.systemLanguage = value; } }
		public static int Seed { set { Random.seed = value; } }
		public static void SetDevice(string uniqueIdentifier, string model, string operatingSystem, int memoryMegabytes) {
			iPhoneSettings.uniqueIdentifier = uniqueIdentifier;
			iPhoneSettings.model = model;
			SystemInfo.operatingSystem = operatingSystem;
			SystemInfo.systemMemorySize = memoryMegabytes;
		}
		/// <summary>
		/// The preferences file lies in this folder, and dataPath is set so that the game's
		/// Documents folder is this folder's Documents.
		/// </summary>
		public static void SetDataFolder(string folder) {
			folder = folder.TrimEnd('/');
			Application.dataPath = folder + "/Player/Data";
			PlayerPrefs.file = folder + "/PlayerPrefs.txt";
		}

		/// <summary>Objects made by build are assets, as prefabs are: not in the scene, never run.</summary>
		public static T Asset<T>(Func<T> build) {
			bool previous = buildingAssets;
			buildingAssets = true;
			try {
				return build();
			} finally {
				buildingAssets = previous;
			}
		}

		/// <summary>Reads the saved preferences and builds the first scene.</summary>
		public static void Start(string firstScene) {
			PlayerPrefs.Read();
			Application.LoadLevel(firstScene);
			LoadPendingLevels();
		}

		/// <summary>Saves the preferences.</summary>
		public static void Stop() { PlayerPrefs.Save(); }

		/// <summary>The mouse for the next frame, in pixels from the bottom-left.</summary>
		public static void SetMouse(float x, float y, bool buttonDown) {
			nextMouse = new Vector3(x, y, 0);
			nextButton = buttonDown;
		}
		/// <summary>The key is released on the next frame.</summary>
		public static void ReleaseKey(KeyCode key) { nextKeys.Add(key); }

		/// <summary>
		/// One frame: Start where due, Update, LateUpdate and OnGUI of enabled behaviours on active
		/// objects in creation order, then due destroys, then pending level loads.
		/// </summary>
		public static void Step() {
			Time.frameCount++;
			Time.time += Time.deltaTime;
			Input.previousButton = Input.button;
			Input.button = nextButton;
			Input.mousePosition = nextMouse;
			if (Input.button && !Input.previousButton) {
				Input.pressPosition = nextMouse;
			}
			Input.keysUp = nextKeys;
			nextKeys = new HashSet<KeyCode>();

			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (!mb.started && Runs(mb)) {
					mb.started = true;
					Call(mb, "Start");
				}
			}
			Each("Update");
			Each("LateUpdate");
			GUI.calls.Clear();
			GUI.color = Color.white;
			GUI.depth = 0;
			Each("OnGUI");

			foreach (KeyValuePair<Object, float> d in destroys.ToArray()) {
				if (d.Value <= Time.time) {
					destroys.Remove(d);
					DestroyNow(d.Key);
				}
			}
			LoadPendingLevels();
			behaviours.RemoveAll(mb => mb.isDestroyed);
		}

		private static bool Runs(MonoBehaviour mb) { return !mb.isDestroyed && mb.awakened && mb.enabled && mb.gameObject.IsLive; }

		private static void Each(string message) {
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (mb.started && Runs(mb)) {
					Call(mb, message);
				}
			}
		}

		/// <summary>Calls the message on the behaviour if its class has it; an exception is logged, as in the engine.</summary>
		internal static void Call(MonoBehaviour mb, string message) {
			string key = mb.GetType().FullName + "." + message;
			MethodInfo method;
			if (!methods.TryGetValue(key, out method)) {
				for (Type t = mb.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				methods[key] = method;
			}
			if (method == null) {
				return;
			}
			try {
				method.Invoke(mb, null);
			} catch (TargetInvocationException e) {
				Debug.LogError(mb.GetType().Name + "." + message + ": " + e.InnerException);
			}
		}

		internal static void Register(GameObject go) {
			go.isAsset = buildingAssets;
			if (!buildingAssets) {
				SceneObjects.Add(go);
			}
		}

		internal static void Added(MonoBehaviour mb) {
			if (mb.gameObject.isAsset) {
				return;
			}
			behaviours.Add(mb);
			Wake(mb);
		}

		/// <summary>Awake (and OnEnable) once the object is active; while a scene is built, after it is built.</summary>
		internal static void Wake(MonoBehaviour mb) {
			if (deferDepth > 0) {
				if (!deferred.Contains(mb)) {
					deferred.Add(mb);
				}
			} else if (mb.awakened) {
				if (mb.enabled && mb.gameObject.IsLive) {
					Call(mb, "OnEnable");
				}
			} else if (mb.gameObject.IsLive && !mb.isDestroyed) {
				mb.awakened = true;
				Call(mb, "Awake");
				if (mb.enabled && mb.gameObject.IsLive) {
					Call(mb, "OnEnable");
				}
			}
		}

		private static void EndDeferring() {
			if (--deferDepth > 0) {
				return;
			}
			while (deferred.Count > 0) {
				MonoBehaviour[] waking = deferred.ToArray();
				deferred.Clear();
				foreach (MonoBehaviour mb in waking) {
					if (!mb.awakened) {
						Wake(mb);
					}
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float time) {
			destroys.Add(new KeyValuePair<Object, float>(obj, time));
		}

		private static void DestroyNow(Object obj) {
			GameObject go = obj as GameObject;
			if (obj is Transform) {
				go = ((Transform)obj).gameObject;
			}
			if (obj.isDestroyed || (go != null && go.isDestroyed)) {
				return;
			}
			if (go != null) {
				foreach (Transform child in go.transform) {
					DestroyNow(child.gameObject);
				}
				foreach (Component c in go.components.ToArray()) {
					if (!(c is Transform)) {
						DestroyNow(c);
					}
				}
				go.transform.isDestroyed = true;
				go.isDestroyed = true;
				if (go.transform.parent != null) {
					go.transform.parent.children.Remove(go.transform);
				}
				SceneObjects.Remove(go);
			} else {
				Component c = (Component)obj;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awakened && mb.enabled && mb.gameObject.IsLive) {
					Call(mb, "OnDisable");
				}
				c.isDestroyed = true;
			}
		}

		private static void LoadPendingLevels() {
			while (PendingLevels.Count > 0) {
				KeyValuePair<string, bool> level = PendingLevels[0];
				Action build;
				if (!scenes.TryGetValue(level.Key, out build)) {
					Debug.LogError("Level '" + level.Key + "' couldn't be loaded because it is not registered");
				} else {
					if (!level.Value) {
						foreach (GameObject go in SceneObjects.ToArray()) {
							if (go.transform.parent == null && !go.keepOnLoad) {
								DestroyNow(go);
							}
						}
						LoadedScenes.Clear();
					}
					LoadedScenes.Add(level.Key);
					deferDepth++;
					try {
						build();
					} finally {
						EndDeferring();
					}
				}
				PendingLevels.RemoveAt(0);
			}
		}

		/// <summary>
		/// Clones the object with its components and children. Each component gets the serialized
		/// fields of its original, and references into the original's own hierarchy point to the
		/// clone's counterparts.
		/// </summary>
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component[]> pairs = new List<Component[]>();
			deferDepth++;
			GameObject clone;
			try {
				clone = CloneTree(source, map, pairs);
				clone.name = source.name + "(Clone)";
				Func<object, object> remap = null;
				remap = value => {
					object mapped;
					if (value != null && map.TryGetValue(value, out mapped)) {
						return mapped;
					}
					Array array = value as Array;
					if (array != null) {
						Array copy = (Array)array.Clone();
						for (int i = 0; i < copy.Length; i++) {
							copy.SetValue(remap(copy.GetValue(i)), i);
						}
						return copy;
					}
					return value;
				};
				foreach (Component[] pair in pairs) {
					pair[1].CopyFrom(pair[0], remap);
				}
				clone.transform.position = position ?? source.transform.position;
				clone.transform.rotation = rotation ?? source.transform.rotation;
			} finally {
				EndDeferring();
			}
			return original is GameObject ? clone : (Object)map[original];
		}

		private static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<Component[]> pairs) {
			bool previous = buildingAssets;
			buildingAssets = false;
			GameObject go = new GameObject(source.name);
			buildingAssets = previous;
			go.tag = source.tag;
			go.layer = source.layer;
			go.active = source.active;
			map[source] = go;
			foreach (Component c in source.components) {
				if (c.isDestroyed) {
					continue;
				}
				Component copy = c is Transform ? go.transform : go.AddComponentOnly(c.GetType());
				map[c] = copy;
				pairs.Add(new Component[] { c, copy });
			}
			foreach (Transform child in source.transform) {
				if (!child.isDestroyed) {
					CloneTree(child.gameObject, map, pairs).transform.parent = go.transform;
				}
			}
			return go;
		}
	}
}
