// A stand-in for the Unity engine: immediate-mode GUI, headless. Nothing is drawn; each call is
// hit-tested against the mouse and recorded for the host to print. GUI rects have their origin
// top-left, y down.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>One GUI call of the last frame: its kind, rect and text or texture name.</summary>
	public class GuiCall {
		public string Kind;
		public Rect Rect;
		public string Text;
		public override string ToString() { return Kind + " \"" + Text + "\" " + Rect; }
	}

	public static class GUI {
		public delegate void WindowFunction(int id);
		public static GUISkin skin;
		public static Color color = Color.white;
		public static int depth;
		internal static List<GuiCall> calls = new List<GuiCall>();
		private static Vector2 origin;

		private static Rect Record(string kind, Rect rect, string text) {
			rect.x += origin.x;
			rect.y += origin.y;
			GuiCall call = new GuiCall();
			call.Kind = kind;
			call.Rect = rect;
			call.Text = text;
			calls.Add(call);
			return rect;
		}
		private static Vector2 ToGui(Vector3 mouse) { return new Vector2(mouse.x, Screen.height - mouse.y); }

		/// <summary>True on the frame the mouse button is released inside the rect after it was pressed there.</summary>
		public static bool Button(Rect rect, string text) {
			rect = Record("Button", rect, text);
			return Input.GetMouseButtonUp(0) && rect.Contains(ToGui(Input.mousePosition)) && rect.Contains(ToGui(Input.pressPosition));
		}
		public static bool Button(Rect rect, GUIContent content) {
			return Button(rect, content.text ?? (content.image == null ? "" : content.image.name));
		}

		/// <summary>The value under the held mouse inside the rect, else the value passed in.</summary>
		public static float HorizontalSlider(Rect rect, float value, float leftValue, float rightValue) {
			rect = Record("Slider", rect, value.ToString("0.##"));
			Vector2 p = ToGui(Input.mousePosition);
			if (Input.GetMouseButton(0) && rect.Contains(p)) {
				value = leftValue + (rightValue - leftValue) * (p.x - rect.x) / rect.width;
			}
			return value;
		}
		public static void Label(Rect rect, string text) { Record("Label", rect, text); }
		public static void Box(Rect rect, string text) { Record("Box", rect, text); }
		public static void DrawTexture(Rect rect, Texture image) { Record("Texture", rect, image == null ? "" : image.name); }

		/// <summary>Calls the window function with rects inside the window.</summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) {
			Rect r = Record("Window", clientRect, text);
			Vector2 previous = origin;
			origin = new Vector2(r.x, r.y);
			func(id);
			origin = previous;
			return clientRect;
		}
	}
}
