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

		public static void Start(string level, string src = null, string scores = null, int seed = 7, Action before = null) {
			Engine.Reset();
			before?.Invoke();
			typeof(BackEndCreator).GetField("created", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			UnityEngine.Random.seed = seed;
			Output = new List<string>();
			Engine.Output = Output.Add;
			Host.Game.Start(level, src, scores);
		}

		public static void Run(params string[] commands) { foreach (string c in commands) Host.Game.Run(c); }

		/// <summary>Runs frames until the condition holds, at most the given seconds (at 60 frames a second).</summary>
		public static bool Until(Func<bool> condition, float seconds) {
			for (int i = 0; i < seconds * 60; i++) {
				if (condition()) return true;
				Engine.Frame();
			}
			return condition();
		}

		public static GameObject Find(string name) => GameObject.Find(name);
		public static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
		public static string Shown => Host.Game.ScreenText();
		public static string[] Sounds => Output.Where(l => l.StartsWith("sound: ")).Select(l => l.Substring(10)).ToArray();
		public static string[] Errors => Output.Where(l => l.StartsWith("error: ")).ToArray();

		public static object Get(object o, string field) => (o as Type ?? o.GetType()).GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance).GetValue(o is Type ? null : o);
	}
}
