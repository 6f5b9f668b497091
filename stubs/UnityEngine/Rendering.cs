// A stand-in for the Unity engine: nothing is drawn. Renderers, materials, meshes, textures, GUI
// elements and cameras keep the state the scripts set and read, and cameras do the projection.
using System;

namespace UnityEngine {
	public class Texture : Object {
		public int width = 64;
		public int height = 64;
	}

	/// <summary>A blank placeholder texture, known by its name.</summary>
	public class Texture2D : Texture {
		public Texture2D(string name) { this.name = name; }
	}

	public class TextAsset : Object {
		public string text;
		public TextAsset(string text) { this.text = text; }
	}

	public class GUISkin : Object {
	}

	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
		public void SetTexture(string propertyName, Texture texture) {
			// Only "_MainTex" is kept and other property names are ignored, unlike Unity, which
			// sets any texture property the shader has.
			if (propertyName == "_MainTex") {
				mainTexture = texture;
			}
		}
	}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals;
		public Vector2[] uv;
		public int[] triangles;
		public Bounds bounds {
			get {
				if (vertices.Length == 0) {
					return new Bounds();
				}
				Vector3 min = vertices[0], max = vertices[0];
				foreach (Vector3 v in vertices) {
					min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
					max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
				}
				return new Bounds(min, max);
			}
		}
	}

	public class MeshFilter : Component {
		public Mesh mesh;
		/// <summary>
		/// mesh and sharedMesh are one field, so reading mesh gives no copy, unlike Unity, where
		/// the first read of mesh duplicates the shared mesh for this filter.
		/// </summary>
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class Renderer : Component {
		public bool enabled = true;
		private Material shared = new Material();
		[NonSerialized] private bool ownsMaterial;
		public Material sharedMaterial { get { return shared; } set { shared = value; ownsMaterial = false; } }
		/// <summary>The first read gives this renderer its own copy, as in the engine.</summary>
		public Material material {
			get {
				if (!ownsMaterial) {
					shared = new Material(shared);
					ownsMaterial = true;
				}
				return shared;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class GUIElement : Behaviour {
	}

	public class GUIText : GUIElement {
		public string text = "";
	}

	public class GUITexture : GUIElement {
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;

		/// <summary>
		/// The transform's viewport position times the screen size, plus pixelInset, plus
		/// localScale times the screen size centred on that position.
		/// </summary>
		public Rect GetScreenRect() {
			Vector3 p = transform.position;
			Vector3 s = transform.localScale;
			float w = Screen.width, h = Screen.height;
			return new Rect(p.x * w + pixelInset.x - s.x * w / 2, p.y * h + pixelInset.y - s.y * h / 2,
				pixelInset.width + s.x * w, pixelInset.height + s.y * h);
		}
	}

	public class GUIContent {
		public string text;
		public Texture image;
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
	}

	/// <summary>Orthographic cameras only.</summary>
	public class Camera : Behaviour {
		public float orthographicSize = 5;
		public float nearClipPlane = 0.3f;
		public float aspect { get { return Screen.width / (float)Screen.height; } }

		/// <summary>The enabled camera of an active object tagged "MainCamera".</summary>
		public static Camera main {
			get {
				foreach (GameObject go in Host.SceneObjects) {
					if (go.IsLive && go.tag == "MainCamera") {
						Camera c = go.camera;
						if (c != null && c.enabled) {
							return c;
						}
					}
				}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		public Vector3 ViewportToWorldPoint(Vector3 v) {
			Transform t = transform;
			return t.position + t.right * ((v.x - 0.5f) * 2 * orthographicSize * aspect) +
				t.up * ((v.y - 0.5f) * 2 * orthographicSize) + t.forward * v.z;
		}
		public Ray ViewportPointToRay(Vector3 v) {
			v.z = nearClipPlane;
			return new Ray(ViewportToWorldPoint(v), transform.forward);
		}
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 WorldToViewportPoint(Vector3 p) {
			Transform t = transform;
			Vector3 d = p - t.position;
			return new Vector3(Vector3.Dot(d, t.right) / (2 * orthographicSize * aspect) + 0.5f,
				Vector3.Dot(d, t.up) / (2 * orthographicSize) + 0.5f, Vector3.Dot(d, t.forward));
		}
		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}
}
