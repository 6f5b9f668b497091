// A stand-in for the Unity engine: objects, game objects, components and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public class Object {
		private string objectName = "";
		[NonSerialized] internal bool isDestroyed;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.isDestroyed; }
		// A destroyed object compares equal to null, as in the engine.
		public static bool operator ==(Object a, Object b) {
			if (IsNull(a)) {
				return IsNull(b);
			}
			return !IsNull(b) && ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// Uses the short type name, so a game object prints as "Player (GameObject)", unlike
		/// Unity, which prints the full name, "Player (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Host.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Host.Clone(original, position, rotation);
		}
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		/// <summary>
		/// A Transform passed here is destroyed together with its whole game object when the host
		/// reaches the schedule, unlike Unity, which refuses to destroy a Transform and logs an
		/// error.
		/// </summary>
		public static void Destroy(Object obj, float t) {
			if (!IsNull(obj)) {
				Host.ScheduleDestroy(obj, Time.time + t);
			}
		}
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.transform.Root.gameObject.keepOnLoad = true;
		}
	}

	public sealed class GameObject : Object {
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool isAsset;
		[NonSerialized] internal bool keepOnLoad;
		private bool isActive = true;
		private Transform ownTransform;
		/// <summary>
		/// Any string is accepted as a tag, unlike Unity, where setting a tag that is not defined
		/// throws.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) {
			this.name = name;
			ownTransform = new Transform();
			ownTransform.gameObject = this;
			components.Add(ownTransform);
			Host.Register(this);
		}
		public GameObject(string name, params Type[] componentTypes) : this(name) {
			foreach (Type t in componentTypes) {
				AddComponent(t);
			}
		}

		public Transform transform { get { return ownTransform; } }

		/// <summary>
		/// Turning an object off calls OnDisable on its behaviours and hides it from Find and from
		/// the frame loop; turning it on wakes behaviours that never woke.
		/// </summary>
		public bool active {
			get { return isActive; }
			set {
				if (isActive == value) {
					return;
				}
				isActive = value;
				foreach (Component c in components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || isAsset) {
						continue;
					}
					if (value) {
						Host.Wake(mb);
					} else if (mb.awakened && mb.enabled) {
						Host.Call(mb, "OnDisable");
					}
				}
			}
		}

		internal bool IsLive { get { return !isDestroyed && !isAsset && isActive; } }

		public Component AddComponent(Type type) {
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(req.type) == null) {
					AddComponent(req.type);
				}
			}
			return AddComponentOnly(type);
		}
		internal Component AddComponentOnly(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour) {
				Host.Added((MonoBehaviour)c);
			}
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (!c.isDestroyed && type.IsInstanceOfType(c)) {
					return c;
				}
			}
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) {
			return components.FindAll(c => !c.isDestroyed && type.IsInstanceOfType(c)).ToArray();
		}
		public Component GetComponentInChildren(Type type) {
			Component c = isActive ? GetComponent(type) : null;
			if (c == null) {
				foreach (Transform child in transform) {
					c = child.gameObject.GetComponentInChildren(type);
					if (c != null) {
						break;
					}
				}
			}
			return c;
		}

		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		/// <summary>
		/// A name finds any active object with it; "/A/B" walks from the root object A to its child
		/// B.
		/// </summary>
		public static GameObject Find(string name) {
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in Host.SceneObjects) {
				if (!go.IsLive || go.name != parts[0] || (name.StartsWith("/") && go.transform.parent != null)) {
					continue;
				}
				GameObject found = go;
				for (int i = 1; i < parts.Length && found != null; i++) {
					Transform child = found.transform.Find(parts[i]);
					found = child == null ? null : child.gameObject;
				}
				if (found != null && found.IsLive) {
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// A tag that no object has gives an empty array, even if the tag is not defined, unlike
		/// Unity, which throws for an undefined tag.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Host.SceneObjects) {
				if (go.IsLive && go.tag == tag) {
					found.Add(go);
				}
			}
			return found.ToArray();
		}
	}

	public class Component : Object {
		[NonSerialized] private GameObject owner;

		public GameObject gameObject { get { return owner; } internal set { owner = value; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public GUIText guiText { get { return owner.guiText; } }
		public GUITexture guiTexture { get { return owner.guiTexture; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Camera camera { get { return owner.camera; } }
		public Collider collider { get { return owner.collider; } }
		public AudioSource audio { get { return owner.audio; } }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }

		/// <summary>
		/// Copies what the engine would serialize: the public fields of a script, every field of
		/// an engine component. Fields marked NonSerialized are left at their defaults.
		/// </summary>
		internal void CopyFrom(Component source, Func<object, object> remap) {
			Assembly engine = typeof(Component).Assembly;
			for (Type t = GetType(); t != typeof(Component); t = t.BaseType) {
				bool isEngineType = t.Assembly == engine;
				BindingFlags flags = BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public |
					(isEngineType ? BindingFlags.NonPublic : 0);
				foreach (FieldInfo field in t.GetFields(flags)) {
					if ((field.Attributes & FieldAttributes.NotSerialized) == 0 && !field.IsInitOnly) {
						// Arrays are copied element by element through remap, but lists and other
						// plain objects are shared with the original, unlike Unity, which gives
						// the clone its own copies of serialized lists and serializable classes.
						field.SetValue(this, remap(field.GetValue(source)));
					}
				}
			}
		}
	}

	public class Behaviour : Component {
		private bool isEnabled = true;
		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value) {
					return;
				}
				isEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.awakened && gameObject.IsLive) {
					Host.Call(mb, value ? "OnEnable" : "OnDisable");
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awakened;
		[NonSerialized] internal bool started;
	}

	public class Transform : Component, IEnumerable {
		private Vector3 localPos;
		private Quaternion localRot = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		[NonSerialized] private Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		public Vector3 lossyScale {
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}
		public Vector3 position {
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		// Reparenting keeps the world position and rotation.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform != null) {
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null) {
					value.children.Add(this);
				}
				position = p;
				rotation = r;
			}
		}
		internal Transform Root { get { return parentTransform == null ? this : parentTransform.Root; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 s = lossyScale;
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 point) { LookAt(point, Vector3.up); }
		public void LookAt(Vector3 point, Vector3 worldUp) { rotation = Quaternion.LookRotation(point - position, worldUp); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		/// <summary>
		/// Matches only a direct child by its exact name, unlike Unity, where the name may be a
		/// path such as "Arm/Hand" that goes down several levels.
		/// </summary>
		public Transform Find(string childName) {
			foreach (Transform child in children) {
				if (!child.isDestroyed && child.name == childName) {
					return child;
				}
			}
			return null;
		}
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
