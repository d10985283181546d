/*
 * Checks the game's tracking calls to a portal. Portal is a loopback HTTP listener that records
 * each request's URL. Page builds a game page address whose sw4 parameter points the score page at
 * that listener and whose sw7 parameter points tracking at it. StartPortal resets the CalreVo
 * classes' static state before loading the Loading scene with that address. Tests then read each
 * request's action value, check its cr value as an MD5 over the other fields, and decrypt the
 * submitted score with Blowfish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using UnityEngine;
using Xunit;
using static BeachTennis.Tests.Session;

namespace BeachTennis.Tests {
	/// <summary>The portal's side, on loopback: it keeps each tracking request it receives.</summary>
	public sealed class Portal : IDisposable {
		readonly HttpListener listener = new HttpListener();
		public readonly List<Uri> Requests = new List<Uri>();
		public readonly int Port;

		public Portal() {
			// Binding to port 0 lets the OS pick a free port, which is read and then released for
			// the HttpListener.
			var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start(); Port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
			listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
			listener.Start();
			// The thread is a background thread so it does not hold up the test process. When
			// Dispose closes the listener, GetContext throws and the empty catch ends the loop.
			new Thread(() => {
				try {
					while (true) {
						HttpListenerContext c = listener.GetContext();
						// The lock is needed because Actions reads the list from the test thread.
						lock (Requests) Requests.Add(c.Request.Url);
						c.Response.Close();
					}
				}
				catch (Exception) { }
			}) { IsBackground = true }.Start();
		}

		/// <summary>
		/// sw7 holds method, events and url escaped as one value, so the game gets a nested query
		/// string. The trailing &amp; ends the url value after uuid=U1.
		/// </summary>
		public string Page(string method, string events) =>
			"http://127.0.0.1/game/?sw3=PLAYER7&sw6=4242&session_id=S1&sw4=" + Uri.EscapeDataString($"http://127.0.0.1:{Port}/score?game=1") +
			"&sw7=" + Uri.EscapeDataString($"method={method}&events={events}&url=http://127.0.0.1:{Port}/track?uuid=U1&");

		public string[] Actions(int expected) {
			// Polls up to 100 times at 20 ms, about two seconds, for the expected count. It then
			// waits 50 ms more so an extra request also shows up, which is how tests check that a
			// count stays unchanged.
			for (int i = 0; i < 100 && Requests.Count < expected; i++) Thread.Sleep(20);
			Thread.Sleep(50);
			// Actions come back in arrival order, so callers sort them where the order isn't
			// fixed.
			lock (Requests) return Requests.Select(r => HttpUtility.ParseQueryString(r.Query)["action"]).ToArray();
		}

		public void Dispose() => listener.Close();
	}

	public class PortalTests {
		static void StartPortal(string page) {
			// Clears each class's private __initialized flag and Messenger's start time, so every
			// start behaves as a first run.
			foreach (Type t in new[] { typeof(CalreVo.Messenger), typeof(CalreVo.Constants), typeof(CalreVo.Game) })
				t.GetField("__initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			typeof(CalreVo.Messenger).GetField("__startTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, default(DateTime)); // as in a new run
			Start("Loading", page);
			Run("wait 0.1");
		}

		static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

		[Fact]
		public void TheGameTellsThePortalOfLoadPlayAndKeepAliveWithTheirCheckValues() {
			using var portal = new Portal();
			StartPortal(portal.Page("get", "1111"));
			Assert.Equal(new[] { "load", "play" }, portal.Actions(2).OrderBy(a => a));
			// After 59 seconds there are still only two requests; by 61 seconds a keepalive has
			// been added.
			Run("wait 59");
			Assert.Equal(2, portal.Actions(2).Length);
			Run("wait 2");
			Assert.Equal(new[] { "keepalive", "load", "play" }, portal.Actions(3).OrderBy(a => a));
			foreach (Uri request in portal.Requests) {
				var query = HttpUtility.ParseQueryString(request.Query);
				Assert.Equal("/track", request.AbsolutePath);
				Assert.Equal("4242", query["gameid"]);
				Assert.Equal("PLAYER7", query["userid"]);
				Assert.Equal("S1", query["sid"]);
				if (query["action"] != "play") Assert.Equal("0", query["d1"]); // the time it took to load
				// cr is the lower-case hex MD5 of action, user id, session id, game id and rn,
				// followed by the key string.
				Assert.Equal(Md5(query["action"] + "PLAYER7S14242" + query["rn"] + "YOUR_MD5_KEY"), query["cr"]);
			}
		}

		[Fact]
		public void ALostMatchTellsThePortalItIsOverAndSubmitSendsTheScoreEncryptedWithTheGamesBlowfishKey() {
			using var portal = new Portal();
			StartPortal(portal.Page("get", "1111"));
			GameManager.InitGame();
			GameManager.tournamentTotal = 12345;
			GameManager.wonMatch = false;
			GameManager.scoreTotals = new int[5];
			Application.LoadLevel("PostGameMenu");
			// The click leads from the scores to the lose screen, and that is when "over" is sent.
			Run("wait 0.1", "click 300 420", "wait 2");
			Assert.Equal(new[] { "load", "over", "play" }, portal.Actions(3).OrderBy(a => a));
			var over = HttpUtility.ParseQueryString(portal.Requests.Single(r => r.Query.Contains("action=over")).Query);
			Assert.Equal(Md5("overPLAYER7S14242" + over["rn"] + "YOUR_MD5_KEY"), over["cr"]);
			Run("click 420 340");
			// Substring(10) drops the "open url: " prefix, which is ten characters long.
			string opened = Output.Single(l => l.StartsWith("open url: ")).Substring(10);
			Assert.StartsWith($"http://127.0.0.1:{portal.Port}/score?game=1&param=", opened);
			// param is hex ciphertext, decrypted with Blowfish, PKCS7 padding and the key string.
			byte[] secret = Convert.FromHexString(HttpUtility.ParseQueryString(new Uri(opened).Query)["param"]);
			var cipher = new PaddedBufferedBlockCipher(new BlowfishEngine(), new Pkcs7Padding());
			cipher.Init(false, new KeyParameter(Encoding.UTF8.GetBytes("YOUR_BLOWFISH_KEY")));
			string text = Encoding.UTF8.GetString(cipher.DoFinal(secret));
			var fields = HttpUtility.ParseQueryString(text);
			Assert.Equal("12345", fields["score"]);
			Assert.Equal("PLAYER7", fields["pn"]);
			// The decrypted text ends with its own cr: the MD5 of everything before "&cr=" plus
			// the key.
			Assert.Equal(Md5(text.Substring(0, text.IndexOf("&cr=")) + "YOUR_BLOWFISH_KEY"), fields["cr"]);
			Assert.Contains("quit", portal.Actions(4));

			// a challenge's results end the game too
			Application.LoadLevel("Minigame1");
			// Left alone, Minigame1 reaches its results within 47 seconds and sends a second
			// "over".
			Run("wait 47");
			Assert.Equal(2, portal.Actions(5).Count(a => a == "over"));
		}

		[Fact]
		public void TheSwitchesInSw7TurnTheRequestsOff() {
			using (var portal = new Portal()) {
				StartPortal(portal.Page("get", "0000"));
				// With events "0000", EndGame and Quit send nothing; only the keepalive is sent.
				CalreVo.Game.EndGame();
				CalreVo.Game.Quit();
				Run("wait 61");
				Assert.Equal(new[] { "keepalive" }, portal.Actions(1));
			}
			using (var portal = new Portal()) {
				// A method other than "get" sends nothing and prints no web request line.
				StartPortal(portal.Page("DISABLED", "1111"));
				Run("wait 61");
				Assert.Empty(portal.Actions(0));
				Assert.DoesNotContain(Output, l => l.StartsWith("web request"));
			}
			// a short or missing events value leaves the rest switched on; a page without a tracking address still starts
			using (var portal = new Portal()) {
				// With "10", load is on and play is off, while the positions not given stay on.
				StartPortal(portal.Page("get", "10"));
				Assert.Equal(new[] { "load" }, portal.Actions(1));
				StartPortal("http://127.0.0.1/game/?sw7=" + Uri.EscapeDataString($"method=get&url=http://127.0.0.1:{portal.Port}/track?"));
				// The second start has no events value, so it sends both load and play.
				Assert.Equal(new[] { "load", "load", "play" }, portal.Actions(3).OrderBy(a => a));
			}
			// A page with no tracking url must start without errors.
			StartPortal("http://127.0.0.1/game/?sw7=" + Uri.EscapeDataString("method=get&events=1111"));
			Assert.Empty(Errors);
		}
	}
}
