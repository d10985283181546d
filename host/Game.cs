/*
 * Starts the game at a named level and turns typed command lines into input and engine frames of
 * 1/60 s each. Start sets the page address, the scores server and the network role, hands the
 * engine the level list and builder, and loads the level. Each command in Run steps frames through
 * Frames or Press, and ScreenText lists what the last frame showed.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace BeachTennis.Host {
	/// <summary>Does Unity's part: starts the game at a level and runs frames on the typed commands.</summary>
	public static class Game {
		/// <summary>Where the high-score server is, when --scores gives it.</summary>
		public static string ScoresUrl;
		/// <summary>A network match, with --peer: the stand-in network connected, Player2 driven by the peer's RPCs.</summary>
		public static bool Peer;

		/// <summary>
		/// All of this is set before LoadLevelNow, which builds the level and wakes its scripts.
		/// The scores address is joined with no separator, so "s/" gives "s/PostScore.ashx".
		/// </summary>
		public static void Start(string level, string src = null, string scores = null, bool peer = false) {
			Application.srcValue = src ?? Levels.DefaultPage;
			ScoresUrl = scores;
			Peer = peer;
			if (peer) Network.peerType = NetworkPeerType.Server;
			if (scores != null) TopTen.PostScoreURL = scores + "PostScore.ashx";
			Engine.Levels = Levels.Names;
			Engine.LevelBuilder = Levels.Build;
			Engine.LoadLevelNow(level);
		}

		static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

		// an RPC argument: x,y,z a Vector3, a number, else the word
		static object Argument(string word) {
			string[] xyz = word.Split(',');
			if (xyz.Length == 3) return new Vector3(Number(xyz[0]), Number(xyz[1]), Number(xyz[2]));
			// Two parts, as in "1,2", fall through to TryParse, which accepts no commas here, so
			// they stay a word.
			return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : word;
		}

		public static void Frames(int count) { for (int i = 0; i < count; i++) Engine.Frame(); }

		public static void Run(string line) {
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return;
			int button = words.Last() == "right" ? 1 : 0;
			switch (words[0]) {
				// Seconds become frames at 60 a second: "wait 0.5" runs 30.
				case "wait": Frames((int)Math.Round(Number(words[1]) * 60)); break;
				case "click":
					// Commands count y from the top and the engine from the bottom: on a 480-high
					// screen "click 100 40" puts the mouse at (100, 440). The press and the
					// release take a frame each.
					Engine.MousePosition = new Vector3(Number(words[1]), UnityEngine.Screen.height - Number(words[2]), 0);
					Press(button, true); Press(button, false);
					break;
				case "down": Press(button, true); break;
				case "up": Press(button, false); break;
				case "move":
					Engine.Axes["Mouse X"] = Number(words[1]);
					Engine.Axes["Mouse Y"] = Number(words[2]);
					Engine.MousePosition += new Vector3(Number(words[1]), Number(words[2]), 0);
					Engine.Frame();
					break;
				case "key":
					Engine.KeysDown.Add(words[1]);
					if (words[1].Length == 1) Engine.Typed = words[1];
					Engine.Frame();
					break;
				case "type":
					// The text after the word "type", with \n turned into a line break, goes in
					// one character per frame.
					string text = line.Trim().Substring(4).Trim().Replace("\\n", "\n");
					foreach (char c in text) { Engine.Typed = c.ToString(); Engine.Frame(); }
					break;
				case "screen": Console.WriteLine(ScreenText()); break;
				case "rpc": GameObject.Find("RPCManager").GetComponent<NetworkView>().Receive(words[1], words.Skip(2).Select(Argument).ToArray()); break;
				default: Console.WriteLine("unknown command: " + words[0]); break;
			}
		}

		static void Press(int button, bool down) {
			if (down) { Engine.MouseDown[button] = true; Engine.MouseHeld[button] = true; }
			else { Engine.MouseUp[button] = true; Engine.MouseHeld[button] = false; }
			Engine.Frame();
		}

		/// <summary>What is on screen: the GUI drawn in the last frame, then the enabled GUITexts, GUITextures and TextMeshes.</summary>
		public static string ScreenText() {
			var lines = Engine.Screen.Where(d => d.text != null).Select(d => $"{d.kind} {d.rect} {d.text}").ToList();
			foreach (GameObject go in Engine.objects.Where(o => o.active).ToArray()) {
				GUIText text = go.GetComponent<GUIText>();
				if (text != null && text.enabled && text.text != "") lines.Add($"text {go.name}: {text.text}");
				GUITexture tex = go.GetComponent<GUITexture>();
				if (tex != null && tex.enabled && tex.texture != null) {
					Rect r = tex.pixelInset;
					// A GUITexture sits at a screen fraction from the bottom left plus a pixel
					// inset; this turns that into a top-left rect. At 640x480, position (0.5, 0.5)
					// and inset (-50, -20, 100, 40) give (270, 220, 100, 40).
					lines.Add($"image {go.name} ({go.transform.position.x * UnityEngine.Screen.width + r.x:F0}, {UnityEngine.Screen.height - go.transform.position.y * UnityEngine.Screen.height - r.y - r.height:F0}, {r.width:F0}, {r.height:F0}) {tex.texture.name}");
				}
				TextMesh mesh = go.GetComponent<TextMesh>();
				if (mesh != null && mesh.text != "") lines.Add($"mesh {go.name}: {mesh.text}");
			}
			return "--- screen " + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height + " (" + Engine.LoadedLevel + ")\n" + string.Join("\n", lines);
		}
	}
}
