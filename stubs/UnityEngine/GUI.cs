// Stand-in for the Unity engine (not Unity's code): immediate GUI with hit-testing and a record of what is drawn, and the GUI elements.
using System.Collections.Generic;

namespace UnityEngine {
	public class Texture : Object {
		public int width, height;
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class GUIStyleState { public Texture2D background; }

	public class GUIStyle {
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState();
	}

	public class Event {
		public static Event current { get; } = new Event();
		public Vector2 mousePosition => GUI.Pointer - GUI.offset;
	}

	public static class GUI {
		public static Color color = Color.white;
		public static int depth;
		internal static Vector2 offset;
		static readonly Stack<Vector2> groups = new Stack<Vector2>();
		static bool clickUsed;

		// the pointer in GUI coordinates: origin top-left
		internal static Vector2 Pointer => new Vector2(Engine.MousePosition.x, Screen.height - Engine.MousePosition.y);

		internal static void BeginFrame() { clickUsed = false; color = Color.white; }
		// as in Unity, each script's OnGUI starts with no group open
		internal static void BeginScript() { groups.Clear(); offset = Vector2.zero; }

		static Rect Abs(Rect r) => new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height);

		static void Record(string kind, Rect r, string text) =>
			Engine.Screen.Add(new Engine.Drawn { kind = kind, rect = Abs(r), text = text });

		public static void BeginGroup(Rect r) { groups.Push(offset); offset += new Vector2(r.x, r.y); }
		public static void BeginGroup(Rect r, Texture background) { BeginGroup(r); if (background != null) DrawTexture(new Rect(0, 0, r.width, r.height), background); }
		public static void EndGroup() { if (groups.Count > 0) offset = groups.Pop(); }

		public static void Label(Rect r, string text) => Label(r, text, null);
		public static void Label(Rect r, string text, GUIStyle style) { if (!string.IsNullOrEmpty(text)) Record("label", r, text); }
		public static void DrawTexture(Rect r, Texture texture) => Record("texture", r, texture?.name);

		// true once, in the frame the left button comes up over it
		public static bool Button(Rect r, string text, GUIStyle style) {
			Record("button", r, string.IsNullOrEmpty(text) ? style?.normal.background?.name : text);
			if (clickUsed || !Engine.MouseUp[0] || !Abs(r).Contains(Pointer)) return false;
			clickUsed = true;
			return true;
		}
	}

	public class GUITexture : Behaviour {
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
		// the screen point (origin bottom-left) is on it: its position is a fraction of the screen, its inset in pixels
		public bool HitTest(Vector3 point) =>
			new Rect(transform.position.x * Screen.width + pixelInset.x, transform.position.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height).Contains(point);
	}

	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public void SetColor(string property, Color c) => colors[property] = c;
		public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.white;
		internal Material Copy() {
			var copy = new Material { name = name, color = color, mainTexture = mainTexture };
			foreach (var c in colors) copy.colors[c.Key] = c.Value;
			return copy;
		}
	}

	public enum TextAlignment { Left, Center, Right }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight }

	public class GUIText : Behaviour {
		public string text = "";
		public Vector2 pixelOffset;
		public Material material = new Material();
		public TextAlignment alignment;
		public TextAnchor anchor;
	}

	public class GUILayer : Behaviour { }

	public class TextMesh : Component { public string text = ""; }
}
