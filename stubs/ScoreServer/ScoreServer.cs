// Stand-in for the game's high-score server (not the real one): on loopback only, PostScore.ashx?a=NAME&b=SCORE takes
// a name and a score encrypted with XTEA under the game's key (TopTen.CryptographicKey) and keeps them;
// HighScores.ashx answers the top ten as "name;score|name;score|...".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace BeachTennis.ScoreServer {
	public class ScoreServer : IDisposable {
		readonly HttpListener listener = new HttpListener();
		readonly string key;
		public readonly List<(string name, int score)> Scores = new List<(string, int)>();
		public string Url { get; }

		public ScoreServer(int port, string key = "YOUR_CRYPTOGRAPHIC_KEY") {
			this.key = key;
			Url = $"http://127.0.0.1:{port}/tennis/";
			listener.Prefixes.Add(Url);
			listener.Start();
			Task.Run(Serve);
		}

		public static void Main(string[] args) {
			using var server = new ScoreServer(args.Length > 0 ? int.Parse(args[0]) : 8095);
			Console.WriteLine("score server at " + server.Url + " (Enter stops it)");
			Console.ReadLine();
		}

		// the text back from XTEA's hex, less the zeros it was padded with
		public string Decrypt(string hex) {
			byte[] keyBytes = new byte[16], given = Encoding.UTF8.GetBytes(key);
			Array.Copy(given, keyBytes, Math.Min(16, given.Length));
			var engine = new XteaEngine();
			engine.Init(false, new KeyParameter(keyBytes));
			byte[] data = Convert.FromHexString(hex), plain = new byte[data.Length];
			for (int i = 0; i < data.Length; i += 8) engine.ProcessBlock(data, i, plain, i);
			return Encoding.UTF8.GetString(plain).TrimEnd('\0');
		}

		async Task Serve() {
			while (listener.IsListening) {
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); } catch { return; }
				string answer = "";
				string path = context.Request.Url.AbsolutePath;
				try {
					if (path.EndsWith("PostScore.ashx")) {
						string name = Decrypt(context.Request.QueryString["a"]);
						int score = int.Parse(Decrypt(context.Request.QueryString["b"]));
						lock (Scores) Scores.Add((name, score));
						answer = "ok";
					}
					else if (path.EndsWith("HighScores.ashx")) {
						lock (Scores) answer = string.Join("", Scores.OrderByDescending(s => s.score).Take(10).Select(s => s.name + ";" + s.score + "|"));
					}
					else context.Response.StatusCode = 404;
				}
				catch (Exception) { context.Response.StatusCode = 400; }
				byte[] body = Encoding.UTF8.GetBytes(answer);
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		public void Dispose() { listener.Stop(); listener.Close(); }
	}
}
