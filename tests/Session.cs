using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BeachTennis.Tests {
	/// <summary>A run of the game through the host: a level built by the host's code, commands typed as in the host, what it printed.</summary>
	public static class Session {
		public static List<string> Output = new List<string>();

		public static void Start(string level, string src = null, string scores = null, int seed = 7, Action before = null, bool peer = false) {
			Engine.Reset();
			before?.Invoke();
			// The private static flag is cleared so that each session builds its back end again
			// rather than reusing one from an earlier test.
			typeof(BackEndCreator).GetField("created", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			// A fixed seed makes the random play repeat from run to run.
			UnityEngine.Random.seed = seed;
			Output = new List<string>();
			Engine.Output = Output.Add;
			Host.Game.Start(level, src, scores, peer);
		}

		public static void Run(params string[] commands) { foreach (string c in commands) Host.Game.Run(c); }

		/// <summary>Runs frames until the condition holds, at most the given seconds (at 60 frames a second).</summary>
		public static bool Until(Func<bool> condition, float seconds) {
			// At 60 frames a second, 15 seconds is 900 frames.
			for (int i = 0; i < seconds * 60; i++) {
				if (condition()) return true;
				Engine.Frame();
			}
			// One last check after the final frame.
			return condition();
		}

		/// <summary>Plays a coming ball as a user would for a moment: the marker moved under its line, a click as it comes near.</summary>
		public static void PlayBall() {
			Rigidbody ball = Find<Rigidbody>("Ball");
			Vector3 at = ball.transform.position;
			// Only a ball that is free, coming toward the player and within 10 is played.
			// Otherwise the session just waits a moment.
			if (ball.isKinematic || ball.velocity.z >= 0 || at.z > 10) { Run("wait 0.05"); return; }
			// Where the ball will cross z = 0, less the marker's x. For a ball at x 1, z 4 moving
			// x 2, z -8, it gets there in 0.5 and crosses at x 2. With the marker at 0.5, dx is
			// 1.5.
			float dx = at.x + ball.velocity.x * at.z / -ball.velocity.z - Find("Marker").transform.position.x;
			// The invariant culture keeps a '.' decimal point whatever the machine's locale.
			Run("move " + (dx * 5).ToString(System.Globalization.CultureInfo.InvariantCulture) + " 0");
			if (at.z < 4) Run("click 320 240", "wait 0.4");
		}

		public static GameObject Find(string name) => GameObject.Find(name);
		public static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
		public static string Shown => Host.Game.ScreenText();
		public static string[] Sounds => Output.Where(l => l.StartsWith("sound: ")).Select(l => l.Substring(10)).ToArray();
		public static string[] Errors => Output.Where(l => l.StartsWith("error: ")).ToArray();

		/// <summary>
		/// A Type reads a static field; any other object reads its own instance field.
		/// </summary>
		public static object Get(object o, string field) => (o as Type ?? o.GetType()).GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance).GetValue(o is Type ? null : o);
	}
}
