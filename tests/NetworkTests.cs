using System.Linq;
using UnityEngine;
using Xunit;
using static BeachTennis.Tests.Session;

namespace BeachTennis.Tests {
	public class NetworkTests {
		static Vector3 Mirror(Vector3 v) => new Vector3(2 * 0.85f - v.x, v.y, 2 * 12.5f - v.z);
		static (string name, object[] args) Sent(string name) => NetworkView.Sent.Last(s => s.name == name);

		[Fact]
		public void TheHumansServeAndShotGoOutMirroredAndThePeersCallsDrivePlayer2() {
			GameManager.selectedPlayer = 3; GameManager.opponentPlayer = 1;
			Start("Level1");
			Network.peerType = NetworkPeerType.Server;
			NetworkView.Sent.Clear();
			Run("wait 1", "down");
			Vector3 server = Find("Player1").transform.position;
			Assert.Equal(Mirror(server), (Vector3)Sent("PrepareServe").args[0]);
			Run("wait 2", "up");
			Assert.Equal(Mirror(Find("Ball").transform.position), (Vector3)Sent("Serve").args[0]);
			Vector3 force = Find<Player>("Player1").serveShootForce;
			Assert.Equal(new Vector3(-force.x, force.y, -force.z), (Vector3)Sent("Serve").args[1]);

			var ball = Find<BallScript>("Ball");
			Assert.True(Until(() => ball.lastPlayerHit == 2, 10));
			// the marker, and the player after it, go where the ball comes down
			while (ball.transform.position.z > 5) {
				float dx = ball.GetTarget().x - Find("Marker").transform.position.x;
				Run("move " + (dx * 5).ToString(System.Globalization.CultureInfo.InvariantCulture) + " 0");
			}
			Run("click 320 240");
			Assert.True(Until(() => NetworkView.Sent.Any(s => s.name == "BallShoot"), 2));
			Assert.True(Until(() => Sent("MovePlayer").args != null, 1));

			Start("Level1");
			Network.peerType = NetworkPeerType.Server;
			ball = Find<BallScript>("Ball");
			Run("wait 0.5");
			NetworkView peer = Find<NetworkView>("RPCManager");
			peer.Receive("MovePlayer", new Vector3(3f, -1f, 20f));
			Assert.Equal(new Vector3(3f, -2.5f, 20f), Find("Marker2").transform.position);
			float away = Vector3.Distance(Find("Player2").transform.position, new Vector3(3f, -1f, 20f));
			Run("wait 0.5");
			Assert.True(Vector3.Distance(Find("Player2").transform.position, new Vector3(3f, -1f, 20f)) < away - 1);
			Vector3 ballAt = new Vector3(1f, 0.3f, 25f);
			Vector3 serveForce = new Vector3(10f, 0f, -180f);
			peer.Receive("PrepareServe", new Vector3(1f, -1f, 25.2f));
			peer.Receive("Serve", ballAt, serveForce, 0f);
			Assert.Equal(ballAt, Find("Ball").transform.position);
			Assert.True(Until(() => ball.rigidbody.velocity.z < -20, 6));
			Assert.Equal(serveForce / 6.2f, ball.rigidbody.velocity);
			Network.peerType = NetworkPeerType.Disconnected;
		}
	}

	public class ScoreManagerTests {
		[Fact]
		public void TheTotalsAddThePointsRatioShotAndServeQualityAndSuperShots() {
			ScoreManager.Initialize();
			ScoreManager.tournamentTotal = 100;
			foreach (int p in new[] { 1, 1, 1, 2 }) ScoreManager.CountPoint(p);
			ScoreManager.AddShotQuality(5); ScoreManager.AddShotQuality(7);
			ScoreManager.AddServeQuality(3);
			ScoreManager.AddSuperShotWon();
			Assert.Equal(new[] { 4000, 60, 30, 2000, 0 }, ScoreManager.CalculateTotals());
			Assert.Equal(6090, ScoreManager.matchTotal);
			Assert.Equal(6190, ScoreManager.tournamentTotal);

			// the ratio counts in whole numbers: fewer points won than lost is no ratio at all
			ScoreManager.Initialize();
			ScoreManager.CountPoint(1); ScoreManager.CountPoint(2); ScoreManager.CountPoint(2);
			ScoreManager.AddShotQuality(1); ScoreManager.AddServeQuality(1);
			Assert.Equal(0, ScoreManager.CalculateTotals()[0]);
		}
	}

	public class BallHaloTests {
		[Fact]
		public void TheHaloShrinksWithTheBallsDistanceFromThePlayer() {
			Engine.Reset();
			new GameObject("Player").transform.position = new Vector3(0, 0, 0);
			GameObject ball = new GameObject("Ball");
			GameObject halo = new GameObject("Halo");
			halo.AddComponent<BallHalo>();
			ball.transform.position = new Vector3(0, 0, 1);
			Engine.Frame();
			Assert.Equal(0.05f, halo.transform.localScale.x, 4);
			ball.transform.position = new Vector3(0, 0, 3);
			Engine.Frame();
			Assert.Equal(0.03f, halo.transform.localScale.x, 4);
			ball.transform.position = new Vector3(-1.5f, 0, 1);
			Engine.Frame();
			Assert.Equal(0.01f, halo.transform.localScale.x, 4);
		}
	}
}
