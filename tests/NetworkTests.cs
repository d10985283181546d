/*
 * Runs Level1 as a networked match against a simulated peer. The human's actions are checked as
 * the calls recorded in NetworkView.Sent, with positions and forces mirrored into the peer's side
 * of the court. "rpc" commands deliver the peer's calls. The same file also checks ScoreManager's
 * totals and how BallHalo scales with the ball's position.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static BeachTennis.Tests.Session;

namespace BeachTennis.Tests {
	public class NetworkTests {
		/// <summary>
		/// Reflects a point through x 0.85, z 12.5 on both horizontal axes, keeping y. For example
		/// (1, 0, 5) becomes (0.7, 0, 20).
		/// </summary>
		static Vector3 Mirror(Vector3 v) => new Vector3(2 * 0.85f - v.x, v.y, 2 * 12.5f - v.z);
		/// <summary>
		/// Returns the latest call with that name; Last throws if none has been sent.
		/// </summary>
		static (string name, object[] args) Sent(string name) => NetworkView.Sent.Last(s => s.name == name);

		static BallScript Ball => Find<BallScript>("Ball");
		/// <summary>
		/// A tolerance of 0.01 is used for values that pass through physics steps or a division.
		/// </summary>
		static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.01f;

		[Fact]
		public void TheHumansServeAndShotGoOutMirroredAndThePeersShotFlies() {
			GameManager.selectedPlayer = 3; GameManager.opponentPlayer = 1;
			Start("Level1", peer: true);
			// Clearing the record means Sent sees only the calls made during this test.
			NetworkView.Sent.Clear();
			Run("wait 1", "down");
			Vector3 server = Find("Player1").transform.position;
			// The serve position goes out in the peer's frame, so it must equal Player1's position
			// mirrored.
			Assert.Equal(Mirror(server), (Vector3)Sent("PrepareServe").args[0]);
			Run("wait 2", "up");
			Assert.True(Until(() => NetworkView.Sent.Any(s => s.name == "Serve"), 3));
			Vector3 force = Find<Player>("Player1").serveShootForce;
			// A force is a direction, not a point, so it is mirrored by negating x and z with no
			// offset.
			Assert.Equal(new Vector3(-force.x, force.y, -force.z), (Vector3)Sent("Serve").args[1]);
			// Waits for the serve to pass z 12.5 and drop below y -2.3, so it has come down on the
			// peer's half.
			Assert.True(Until(() => Ball.transform.position.z > 12.5f && Ball.transform.position.y < -2.3f, 6));

			// the peer returns it: the ball flies with the peer's force
			Run("rpc PrepareShot 1,-2.5,5 F", "rpc BallShoot 1,0,22 0,30,-140 0");
			Assert.Equal(2, Ball.lastPlayerHit);
			// A received force becomes velocity divided by 6.2, so z -140 gives about -22.58.
			Assert.True(Near(new Vector3(0, 30, -140) / 6.2f, Ball.rigidbody.velocity));
			// the marker, and the player after it, go where the ball comes down
			while (Ball.transform.position.z > 5) {
				float dx = Ball.GetTarget().x - Find("Marker").transform.position.x;
				Run("move " + (dx * 5).ToString(System.Globalization.CultureInfo.InvariantCulture) + " 0");
			}
			Run("click 320 240");
			Assert.Equal("F", Sent("PrepareShot").args[1]);
			Assert.True(Until(() => NetworkView.Sent.Last().name == "BallShoot", 2));
			Assert.True(Near(Mirror(Ball.transform.position), (Vector3)Sent("BallShoot").args[0]));
			// Multiplying by 6.2 undoes the division to recover the force, which must then appear
			// mirrored in the sent call.
			Vector3 shot = Ball.rigidbody.velocity * 6.2f;
			Assert.True(Near(new Vector3(-shot.x, shot.y, -shot.z), (Vector3)Sent("BallShoot").args[1]));
			Assert.True(Until(() => Sent("MovePlayer").args != null, 1));
			Assert.Empty(Errors);
		}

		[Fact]
		public void ThePeersMovesServeAndPowerShotDrivePlayer2AndTheUmpireCallsThePoint() {
			GameManager.selectedPlayer = 3; GameManager.opponentPlayer = 1;
			Start("Level1", peer: true);
			Run("wait 0.5", "rpc MovePlayer 3,-1,20");
			// The marker takes the sent x and z but sits at -2.5, not at the sent y of -1.
			Assert.Equal(new Vector3(3f, -2.5f, 20f), Find("Marker2").transform.position);
			float away = Vector3.Distance(Find("Player2").transform.position, new Vector3(3f, -1f, 20f));
			Run("wait 0.5");
			// Half a second later Player2 must be more than one unit closer to the sent point.
			Assert.True(Vector3.Distance(Find("Player2").transform.position, new Vector3(3f, -1f, 20f)) < away - 1);
			Run("rpc PrepareServe 1,-1,25.2", "rpc Serve 1,0.3,25 10,0,-180 0");
			Assert.Equal(new Vector3(1f, 0.3f, 25f), Ball.transform.position);
			Assert.True(Until(() => Ball.rigidbody.velocity.z < -20, 6));
			// Checks the exact velocity, (10, 0, -180) divided by 6.2.
			Assert.Equal(new Vector3(10f, 0f, -180f) / 6.2f, Ball.rigidbody.velocity);

			// the peer's power shot flies, and the point it wins is called with the crowd's "oh"
			Start("Level1", peer: true);
			Run("wait 1", "down", "wait 2", "up");
			Assert.True(Until(() => Ball.transform.position.z > 12.5f && Ball.transform.position.y < -2.3f, 6));
			Run("rpc BallSuperShoot 1,0,22 0,30,-140 0");
			Assert.True(Ball.wasSupershot);
			Assert.True(Near(new Vector3(0, 30, -140) / 6.2f, Ball.rigidbody.velocity));
			Assert.True(Until(() => Find<TextMesh>("P2ScoreBoardText").text == "15", 6));
			// Applause and then "oh" must be the first two sounds of the point.
			Assert.Equal(new[] { "applause", "oh" }, Sounds.Take(2));
			Assert.Empty(Errors);
		}

		[Fact]
		public void APeersPowerShotOutOfReachFlagsOnlyThatShot() {
			GameManager.selectedPlayer = 3; GameManager.opponentPlayer = 1;
			Start("Level1", peer: true);
			// Player2 is moved to x 6 before the serve, and the wait lets the serve come down on
			// the peer's half.
			Run("wait 0.5", "rpc MovePlayer 6,-1,25", "wait 0.5", "down", "wait 2", "up", "wait 2.6");
			Run("rpc BallSuperShoot 1,0,20 0,30,-100 0");
			Assert.True(Ball.wasSupershot);
			Run("wait 1", "rpc BallShoot 1,0,20 0,30,-100 0");
			// A plain shot right after the power shot must clear the flag again.
			Assert.False(Ball.wasSupershot);
		}
	}

	public class ScoreManagerTests {
		[Fact]
		public void TheTotalsAddThePointsRatioShotAndServeQualityAndSuperShots() {
			// ScoreManager is static, so each scenario starts with Initialize.
			ScoreManager.Initialize();
			ScoreManager.tournamentTotal = 100;
			foreach (int p in new[] { 1, 1, 1, 2 }) ScoreManager.CountPoint(p);
			ScoreManager.AddShotQuality(5); ScoreManager.AddShotQuality(7);
			ScoreManager.AddServeQuality(3);
			ScoreManager.AddSuperShotWon();
			// The four totals sum to 4000 + 60 + 30 + 2000 = 6090, which becomes matchTotal and is
			// added to the 100 already in tournamentTotal, giving 6190.
			Assert.Equal(new[] { 4000, 60, 30, 2000, 0 }, ScoreManager.CalculateTotals());
			Assert.Equal(6090, ScoreManager.matchTotal);
			Assert.Equal(6190, ScoreManager.tournamentTotal);

			// fewer points won than lost still earns its share of the ratio, a fraction of quality counts, no serve counts nothing
			ScoreManager.Initialize();
			ScoreManager.CountPoint(1); ScoreManager.CountPoint(2); ScoreManager.CountPoint(2);
			ScoreManager.AddShotQuality(0.5f);
			// One point won and two lost gives 1333, and a single quality of 0.5 gives 5.
			Assert.Equal(new[] { 1333, 5, 0, 0, 0 }, ScoreManager.CalculateTotals());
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
			// Each Frame runs one update, so the halo reads the ball's new position.
			Engine.Frame();
			Assert.Equal(0.05f, halo.transform.localScale.x, 4);
			ball.transform.position = new Vector3(0, 0, 3);
			Engine.Frame();
			Assert.Equal(0.03f, halo.transform.localScale.x, 4);
			ball.transform.position = new Vector3(-1.5f, 0, 1);
			Engine.Frame();
			// The ball is about 1.8 from the player here, yet the scale is 0.01, smaller than at
			// distance 3.
			Assert.Equal(0.01f, halo.transform.localScale.x, 4);
		}
	}
}
