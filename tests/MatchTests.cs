/*
 * Plays tennis in Level1 to Level3 by setting GameManager's statics, moving the ball, and calling
 * the Umpire's shoot and bounce handlers directly. Afterwards it checks Umpire.gameState, the
 * scoreboard text, the sounds and the images shown. Shot places the ball at one end and reports a
 * shot and a court bounce. Point builds on Shot to serve into the current box and add bounces, so
 * a test can script whole games. Other tests fire the ball with ShotScript's force calculations
 * and let the physics carry it, spotting a bounce when the vertical velocity turns from falling to
 * rising.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static BeachTennis.Tests.Session;

namespace BeachTennis.Tests {
	public class MatchTests {
		static BallScript Ball => Find<BallScript>("Ball");
		static int State => Umpire.gameState;
		/// <summary>
		/// Relies on the four serve states sitting in one run of the enum, from P1Serve1 to
		/// P2Serve2.
		/// </summary>
		static bool Serving => State >= (int)Umpire.states.P1Serve1 && State <= (int)Umpire.states.P2Serve2;

		/// <summary>
		/// Courts above 3 play in Level3: court 4, the bonus match, loads Level3.
		/// </summary>
		static void StartMatch(int court = 1, int player = 3, int opponent = 1, bool peer = false) {
			GameManager.globalSoundEnabled = true;
			GameManager.currentCourt = court;
			GameManager.selectedPlayer = player;
			GameManager.opponentPlayer = opponent;
			GameManager.playerName = "Ana";
			GameManager.ResetScores();
			Start("Level" + (court > 3 ? 3 : court), peer: peer);
			Run("wait 0.2");
		}

		/// <summary>
		/// The collision carries the named object and one contact at the ball's current position,
		/// as the ball itself would report a hit.
		/// </summary>
		static Collision On(string surface) => new Collision { gameObject = Find(surface), contacts = new[] { new ContactPoint { point = Ball.transform.position } } };

		// the ball hit from one side, then bouncing at (x, z): through the Umpire's own calls, as the ball makes them
		static void Shot(float fromZ, float x, float z, bool net = false) {
			// z 5 is player one's end and z 20 player two's, so fromZ chooses the hitter.
			Ball.MoveTo(new Vector3(0.85f, -1.5f, fromZ));
			Umpire.HandleBallShoot();
			if (net) Umpire.HandleBallBounce(On("Net"));
			Ball.MoveTo(new Vector3(x, -2.5f, z));
			Umpire.HandleBallBounce(On("Court"));
		}

		// a point won by player 1 or 2: served into the box, then two bounces on the loser's side
		static void Point(int winner) {
			Assert.True(Until(() => Serving, 10));
			bool p1Serves = State <= (int)Umpire.states.P1Serve2;
			// The box depends on serveSide: x −1.2 on the right, 2.9 on the left, at z 16 on
			// player two's half or z 9 on player one's.
			float boxX = Umpire.serveSide == "right" ? -1.2f : 2.9f;
			Shot(p1Serves ? 5 : 20, boxX, p1Serves ? 16 : 9);
			Assert.Equal((int)Umpire.states.Playing, State);
			int receiver = p1Serves ? 2 : 1;
			// Only a receiver who wins returns the ball. Example: player one serves and wins, so
			// the receiver is 2, no return is made, and the extra bounce below is the second
			// bounce on player two's side.
			if (receiver == winner) Shot(winner == 1 ? 5 : 20, 0.85f, winner == 1 ? 20 : 5);
			Umpire.HandleBallBounce(On("Court"));
			Assert.Equal((int)Umpire.states.WinPoint, State);
		}

		static void Bounce() {
			float last = 0;
			// Until calls the lambda repeatedly, and last keeps the previous vertical velocity
			// between calls, so a negative value followed by a positive one marks the bounce.
			Assert.True(Until(() => { bool up = last < 0 && Ball.rigidbody.velocity.y > 0; last = Ball.rigidbody.velocity.y; return up; }, 3));
		}

		/// <summary>
		/// Both ends' TextMesh texts joined with a dash, read as player one's score, then player
		/// two's.
		/// </summary>
		static string ScoreBoard => Find<TextMesh>("P1ScoreBoardText").text + "-" + Find<TextMesh>("P2ScoreBoardText").text;

		[Fact]
		public void AServeAimedByShotScriptLandsInTheBoxAndAShotInTheFarCourt() {
			StartMatch();
			Vector3 from = new Vector3(1.8f, 0.31f, 0.27f);
			Ball.MoveTo(from);
			// The serve target is chosen first, and then the force is computed to reach it from
			// the same starting point.
			Vector3 target = ShotScript.CalculateServeTarget(-2f, 2f, new Vector3(1.3f, -1, -0.25f));
			Ball.Shoot(ShotScript.CalculateServeForceToTarget(from, target), Vector3.zero);
			Bounce();
			Vector3 bounce = Ball.transform.position;
			// A bounce counts as in only inside the service box: x from −3.3 to 0.85, z from 12.5
			// to 12.5 + 6.49.
			Assert.InRange(bounce.x, -3.3f, 0.85f);
			Assert.InRange(bounce.z, 12.5f, 12.5f + 6.49f);
			Assert.True(Vector3.Distance(bounce, target) < 0.6f, bounce + " " + target);
			Assert.Equal((int)Umpire.states.Playing, State);

			from = new Vector3(1f, -1.5f, 1f);
			Ball.MoveTo(from);
			target = new Vector3(2f, -2.55f, 21f);
			Ball.Shoot(ShotScript.CalculateForceToTarget(from, target, Vector3.zero, 0.5f), Vector3.zero);
			Bounce();
			Assert.InRange(Ball.transform.position.z, 12.5f, 24.5f);
			Assert.InRange(Ball.transform.position.x, -3.3f, 5f);
			Assert.Equal(1, Ball.lastPlayerHit);
		}

		[Fact]
		public void AServeOutOfTheBoxIsAFaultAndTwoAreADoubleFault() {
			StartMatch();
			Until(() => Serving, 2);
			Vector3 from = new Vector3(1.8f, 0.31f, 0.27f);
			Ball.MoveTo(from);
			Ball.Shoot(ShotScript.CalculateServeForceToTarget(from, new Vector3(-1f, -2.55f, 22f)), Vector3.zero);
			// A serve landing at z 22, beyond the box, is a fault: the state moves on to the
			// second serve and the out call plays.
			Assert.True(Until(() => State == (int)Umpire.states.P1Serve2, 6));
			Assert.Equal("out", Sounds.Last());
			// A second serve far long at z 30 is a double fault, so player two leads 0-15.
			Shot(5, 0.85f, 30);
			Assert.Equal("0-15", ScoreBoard);
		}

		[Fact]
		public void ANetServeIsPlayedAgain() {
			StartMatch();
			Until(() => Serving, 2);
			string side = Umpire.serveSide;
			Shot(5, side == "right" ? -1.2f : 2.9f, 16, net: true);
			Assert.Equal("umpirenet", Sounds.Last());
			Assert.True(Until(() => Serving, 6));
			// The let leaves the first serve and the side unchanged.
			Assert.Equal((int)Umpire.states.P1Serve1, State);
			Assert.Equal(side, Umpire.serveSide);

			// a fault, a net second serve played again, then the point: the next point is served from the other side
			Shot(5, 0.85f, 30);
			Assert.True(Until(() => State == (int)Umpire.states.P1Serve2, 6));
			Shot(5, side == "right" ? -1.2f : 2.9f, 16, net: true);
			Assert.True(Until(() => State == (int)Umpire.states.P1Serve2, 6));
			// Point waits on Serving, which the second serve state also meets.
			Point(1);
			Assert.True(Until(() => Serving, 6));
			// After a point, the serve moves to the other side.
			Assert.NotEqual(side, Umpire.serveSide);

			// player two's net serve that player one hits before it bounces is played again from the same side
			Point(1); Point(1); Point(1);
			// These three points and the one above win player one the game (15, 30, 40, game), so
			// player two serves next.
			Assert.True(Until(() => State == (int)Umpire.states.P2Serve1, 6));
			side = Umpire.serveSide;
			// Player one strikes the ball after it touched the net and before any bounce; the
			// umpire still calls a let.
			Ball.MoveTo(new Vector3(0.85f, -1.5f, 20));
			Umpire.HandleBallShoot();
			Umpire.HandleBallBounce(On("Net"));
			Ball.MoveTo(new Vector3(0.85f, -1.5f, 5));
			Umpire.HandleBallShoot();
			Assert.Equal("umpirenet", Sounds.Last());
			Assert.True(Until(() => Serving, 6));
			Assert.Equal((int)Umpire.states.P2Serve1, State);
			Assert.Equal(side, Umpire.serveSide);
		}

		[Fact]
		public void TheUmpireCountsDeuceAdvantageGameAndMatchPoint() {
			StartMatch();
			Point(1);
			Assert.Equal("15-0", ScoreBoard);
			Run("wait 0.1");
			// The call comes in two parts: applause and the server's fifteen at once, then love
			// for the receiver after about 1.5.
			Assert.Equal(new[] { "applause", "fifhteen" }, Sounds);
			Assert.Contains("image ScoreSeparator (300, 17, 56, 43) Separator", Shown);
			Run("wait 1.5");
			Assert.Equal(new[] { "applause", "fifhteen", "love" }, Sounds);
			// From 15-0, two wins make 40-0 and three losses make 40-40, deuce.
			Point(1); Point(1); Point(2); Point(2); Point(2);
			Assert.Equal("40-40", ScoreBoard);
			Assert.Contains("ScoreSeparator (260, 17, 141, 43) Deuce", Shown);
			Point(2);
			Assert.Equal("40-A", ScoreBoard);
			Point(1);
			Assert.Equal("40-40", ScoreBoard);
			// From deuce, advantage and then game reset the board to 0-0 and add a game to the
			// HUD.
			Point(1); Point(1);
			Assert.Equal("0-0", ScoreBoard);
			Assert.Contains("PlayerOneHUDGame1", Shown);
			Assert.Contains("image WinGameScreen", Shown);
			for (int i = 0; i < 4; i++) Point(1);
			Point(1); Point(1); Point(1);
			Assert.Contains("image MatchPoint", Shown);
			Assert.Empty(Errors);
		}

		[Fact]
		public void AMatchPlayedToItsEndLoadsPostGameMenuWithTheTotals() {
			StartMatch();
			Assert.Equal(1.9f, Find<Player>("Player2").maxMoveSpeed); // the first court's computer plays at level 1
			bool aiReturned = false, aiServed = false;
			// Clicks only while player one has to serve and leaves the rest to the computer and
			// the physics, for at most 400 half-second steps.
			for (int i = 0; i < 400 && Engine.LoadedLevel == "Level1"; i++) {
				if (State == (int)Umpire.states.P1Serve1 || State == (int)Umpire.states.P1Serve2) Run("click 320 240");
				// The |= keeps each flag set once it has been seen in any step.
				aiServed |= State == (int)Umpire.states.P2Serve1 && Find<Player>("Player2").serveReleased;
				aiReturned |= State == (int)Umpire.states.Playing && Ball.lastPlayerHit == 2;
				Run("wait 0.5");
				// player two's power bar stays on its side
				if (Engine.LoadedLevel == "Level1") Assert.True(Find("PowerBarTwo").transform.position.x * 640 + Find<GUITexture>("PowerBarTwo").pixelInset.x >= 540);
			}
			Assert.Equal("PostGameMenu", Engine.LoadedLevel);
			Assert.True(aiServed && aiReturned);
			// matchTotal must equal the sum of scoreTotals, and the MATCH entry is 2000 only for a
			// won match.
			Assert.Equal(GameManager.scoreTotals.Sum(), GameManager.matchTotal);
			Assert.Equal(GameManager.wonMatch ? 2000 : 0, GameManager.scoreTotals[GameManager.MATCH]);
			Assert.Empty(Errors);
		}

		[Fact]
		public void APowerShotWinnerGetsTheCrowdsCallAndABallFarOutIsCalledToo() {
			StartMatch();
			Until(() => Serving, 2);
			Shot(5, Umpire.serveSide == "right" ? -1.2f : 2.9f, 16);
			Shot(20, 0.85f, 5);
			// With the computer switched off, the power shot passes player two untouched.
			Find("AIController").active = false; // the far player lets it go
			Vector3 from = new Vector3(1f, -1.5f, 3f), power = new Vector3(0, 0, -1);
			Ball.MoveTo(from);
			Ball.Shoot(ShotScript.CalculateForceToTarget(from, new Vector3(2f, -2.55f, 20f), power, 1f), power);
			Assert.True(Until(() => Sounds.Contains("fifhteen"), 6));
			// The exact order matters: applause, then the power-shot cry, then the score.
			Assert.Equal(new[] { "applause", "guau", "fifhteen" }, Sounds);

			// a curved ball far wide still comes down, and the umpire calls it
			Assert.True(Until(() => Serving, 10));
			Shot(5, Umpire.serveSide == "right" ? -1.2f : 2.9f, 16);
			Shot(20, 0.85f, 5);
			from = new Vector3(1f, -1.5f, 3f);
			Ball.MoveTo(from);
			Ball.Shoot(ShotScript.CalculateForceToTarget(from, new Vector3(40f, -2.55f, 50f), new Vector3(1, 0, 0), 1f), new Vector3(1, 0, 0));
			// Player one won the first point, and this wide ball loses player one the second,
			// giving 15-15.
			Assert.True(Until(() => ScoreBoard == "15-15", 10));
		}

		[Fact]
		public void PauseStopsAndSilencesTheGameAClickResumesAndQLeavesForTheMainMenu() {
			StartMatch();
			Point(2);
			Run("wait 0.05", "key p");
			// A timeScale of 0 freezes Time.time and the ball, and no sound plays during the wait.
			Assert.Equal(0, Time.timeScale);
			Assert.Contains("Paused", Shown);
			float time = Time.time;
			Vector3 ball = Ball.transform.position;
			Run("wait 2");
			Assert.Equal(time, Time.time);
			Assert.Equal(ball, Ball.transform.position);
			Assert.Equal(new[] { "applause", "love" }, Sounds);
			Run("click 320 240");
			// The click resumes play at 0.75, the match's running speed, not 1.
			Assert.Equal(0.75f, Time.timeScale);
			Assert.DoesNotContain("Paused", Shown);
			// Leaving with q keeps court 1 in savedGameCourt.
			Run("key space", "key q", "wait 0.1");
			Assert.Equal("MainMenu", Engine.LoadedLevel);
			Assert.Equal(1, GameManager.savedGameCourt);
		}

		[Fact]
		public void TheFullScreenButtonOfThePauseScalesTheHud() {
			StartMatch();
			// At 640 × 480 the pause's full-screen button is at 48, 464, near the bottom-left
			// corner.
			Run("wait 1", "click 320 240", "wait 6", "key p", "click 48 464");
			Assert.Equal(1024, UnityEngine.Screen.width);
			// The 64-pixel face at y 400 scales by 1.6 to 102.4 at y 640.
			Assert.Equal(new Rect(0, 640, 102.4f, 102.4f).ToString(), Find<GUITexture>("PlayerOneHUDFace").pixelInset.ToString());
			Assert.Equal(new Vector2(0, -32), Find<GUIText>("PlayerOneHUDName").pixelOffset);
			// the scores either side of the separator, the pause's dimmer over the whole screen
			foreach (string shown in new[] { "P1Score (416, 27, 90, 69)", "ScoreSeparator (480, 53,", "P2Score (544, 27, 90, 69)", "BlackScreen (0, 0, 1024, 768)" })
				Assert.Contains("image " + shown, Shown);
			// At 1024 × 768 the restore button sits at 76, 741.
			Run("click 76 741");
			Assert.Equal(640, UnityEngine.Screen.width);
			Assert.Equal(new Rect(0, 400, 64, 64).ToString(), Find<GUITexture>("PlayerOneHUDFace").pixelInset.ToString());
			Assert.Contains("image P1Score (260, 17, 56, 43)", Shown);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void AFlawlessWinOnCourt3BringsTheUmpireDownForTheBonusMatch(bool peer) {
			StartMatch(court: 3, peer: peer);
			// A flawless win on court 3 moves the game on to court 4, the bonus match.
			Find<World>("WorldController").WinMatch(true, true);
			Assert.Equal(4, GameManager.currentCourt);
			Assert.True(Until(() => Find<UmpireCharacterTransition>("Player2") != null, 10));
			Assert.True(Until(() => !Find<UmpireCharacterTransition>("Player2").enabled, 20));
			Assert.Equal(5, Find<Player>("Player2").playerModel);
			Assert.True(Vector3.Distance(Find("Player2").transform.position, new Vector3(1.3f, -1, 25.2f)) < 0.5f);
			// The message prints the state and the last output line if the serve never comes.
			Assert.True(Until(() => State == (int)Umpire.states.P2Serve1, 5), State + " " + Output.Last());
			// in a network match the peer, not the computer, serves for the umpire
			Assert.Equal(!peer, Until(() => Ball.lastPlayerHit == 2, 10));
			Assert.Equal("Level3", Engine.LoadedLevel);
			Assert.Empty(Errors);
		}
	}
}
