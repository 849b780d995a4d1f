// Stand-in for Unity's immediate-mode GUI and input: nothing is drawn. Each GUI call records the control
// that it would draw in this frame and answers from the frame's input, which the example sets.
using System.Collections.Generic;

namespace UnityEngine {
	public class GUIContent {
		public string text;
		public GUIContent (string text) { this.text = text; }
		public GUIContent (string text, string tooltip) : this(text) { }
	}

	public class GUIStyleState {
		public Color textColor;
	}

	public class GUIStyle {
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyle () { }
		public GUIStyle (GUIStyle other) { normal.textColor = other.normal.textColor; }
		public Vector2 CalcSize (GUIContent content) { return new Vector2(content.text.Length*7 + 12, 20); }
	}

	public class GUISkin {
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), textField = new GUIStyle();
	}

	public static class GUI {
		public class Control {
			public string kind, text;
			public Rect rect;	// on the screen, counted from the top left
			public Texture2D texture;
		}

		// This frame's input: the text of the control clicked, or the point clicked, and the text typed.
		public static string click;
		public static Vector2? clickPoint;
		public static string typed;
		// The controls drawn in this frame.
		public static List<Control> drawn = new List<Control>();
		static Stack<Vector2> offsets = new Stack<Vector2>();
		public static GUISkin skin = new GUISkin();

		static Control Draw (string kind, Rect rect, string text, Texture2D texture = null) {
			Vector2 o = offsets.Count > 0 ? offsets.Peek() : Vector2.zero;
			Control control = new Control { kind = kind, rect = new Rect(rect.x+o.x, rect.y+o.y, rect.width, rect.height),
				text = (text ?? string.Empty).Replace("\r\n", " ").Replace('\n', ' '), texture = texture };
			drawn.Add(control);
			return control;
		}

		// A click is answered by the first control that it falls on.
		static bool Hit (Control control) {
			if (!(control.text.Length > 0 && control.text == click) && !(clickPoint.HasValue && control.rect.Contains(clickPoint.Value))) return false;
			click = null;
			clickPoint = null;
			return true;
		}

		public static void BeginGroup (Rect position) { Offset(position, Vector2.zero); }
		public static void EndGroup () { offsets.Pop(); }
		public static Vector2 BeginScrollView (Rect position, Vector2 scrollPosition, Rect viewRect) {
			Offset(position, scrollPosition);
			return scrollPosition;
		}
		public static void EndScrollView () { offsets.Pop(); }
		static void Offset (Rect position, Vector2 scroll) {
			Vector2 o = offsets.Count > 0 ? offsets.Peek() : Vector2.zero;
			offsets.Push(new Vector2(o.x + position.x - scroll.x, o.y + position.y - scroll.y));
		}

		public static void Box (Rect position, string text) { Draw("Box", position, text); }
		public static void Box (Rect position, GUIContent content) { Box(position, content.text); }
		public static void Label (Rect position, string text) { Draw("Label", position, text); }
		public static void Label (Rect position, GUIContent content) { Label(position, content.text); }
		public static void Label (Rect position, string text, GUIStyle style) { Label(position, text); }
		public static void DrawTexture (Rect position, Texture2D image, ScaleMode scaleMode) { Draw("DrawTexture", position, null, image); }

		public static bool Button (Rect position, string text) { return Hit(Draw("Button", position, text)); }
		public static bool Button (Rect position, GUIContent content) { return Button(position, content.text); }
		public static bool RepeatButton (Rect position, string text, GUIStyle style) { return Hit(Draw("RepeatButton", position, text)); }

		public static bool Toggle (Rect position, bool value, string text, GUIStyle style) {
			return Hit(Draw(value ? "Toggle (on)" : "Toggle", position, text)) ? !value : value;
		}
		public static bool Toggle (Rect position, bool value, GUIContent content) { return Toggle(position, value, content.text, null); }

		public static int Toolbar (Rect position, int selected, string[] texts) {
			int chosen = selected;
			float w = position.width/texts.Length;
			for (int i = 0; i < texts.Length; i++) {
				if (Hit(Draw(i == selected ? "Toolbar (on)" : "Toolbar", new Rect(position.x + i*w, position.y, w, position.height), texts[i]))) chosen = i;
			}
			return chosen;
		}

		public static string TextField (Rect position, string text) {
			Draw("TextField", position, text);
			if (typed == null) return text;
			text = typed;
			typed = null;
			return text;
		}
	}

	// Answers from the keys held and the wheel turned in this frame; each `key` line of the example is a
	// fresh press, so GetKeyDown answers as GetKey does.
	public static class Input {
		public static HashSet<KeyCode> held = new HashSet<KeyCode>();
		public static float scroll;
		public static Vector3 mousePosition;	// y counted from the bottom of the screen

		public static bool GetKey (KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown (KeyCode key) { return held.Contains(key); }

		// Unity's default axes: Horizontal from A/D and the side arrows, Vertical from S/W and the up and
		// down arrows, and "Mouse ScrollWheel" from the wheel.
		public static float GetAxis (string axisName) {
			if (axisName == "Horizontal") return Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow);
			if (axisName == "Vertical") return Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow);
			return axisName == "Mouse ScrollWheel" ? scroll : 0;
		}
		static float Axis (KeyCode key, KeyCode arrow) { return GetKey(key) || GetKey(arrow) ? 1 : 0; }
	}
}
