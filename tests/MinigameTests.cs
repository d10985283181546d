/*
 * Drives the two minigame scenes through Session. Each test starts a scene and plays the incoming
 * balls with PlayBall until the game ends or the loop cap is hit. Along the way it checks each
 * rise of the PointsCounter text against the manager's streakLength or waveNumber field. It then
 * uses the results screen's two buttons, one to replay the scene and one to return to MainMenu.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static BeachTennis.Tests.Session;

namespace BeachTennis.Tests {
	public class MinigameTests {
		/// <summary>
		/// Parses the label's text on every read, so it throws if the label ever holds anything but
		/// an integer.
		/// </summary>
		static int Counter => int.Parse(Find<GUIText>("PointsCounter").text);

		[Fact]
		public void ClicksReturnTheBallsABallInATargetScoresStreaksMultiplyAndTheTimeOutShowsTheResults() {
			GameManager.selectedPlayer = 2;
			Start("Minigame1", seed: 10);
			var minigame = Find<Minigame1Manager>("MinigameManager");
			int shown = 0, longest = 0;
			for (int i = 0; i < 3000 && Find("LoseMatch") == null; i++) {
				PlayBall();
				// The streak is read after the ball is played, so a gain of 30 at streak 3 passes
				// while a gain of 20 would fail.
				int streak = (int)Get(minigame, "streakLength");
				if (Counter > shown) {
					// a target hit: its points times the streak
					Assert.Equal(0, (Counter - shown) % streak);
					shown = Counter;
					longest = System.Math.Max(longest, streak);
				}
			}
			// At least one hit must have come at a streak of two or more, so streaks are shown to
			// build up.
			Assert.True(longest >= 2);
			Assert.Contains("TargetHit", Sounds);
			Assert.Contains("label (270, 200, 200, 30) " + shown, Shown);
			// The button at x 220 replays the same scene.
			Run("click 220 400", "wait 0.1");
			Assert.Equal("Minigame1", Engine.LoadedLevel);
			// With no input, the replayed game times out within 50 seconds and shows 0 as its
			// result.
			Run("wait 50");
			Assert.Contains("label (270, 200, 200, 30) 0", Shown);
			Run("click 420 400", "wait 0.1");
			Assert.Equal("MainMenu", Engine.LoadedLevel);
			Assert.Empty(Errors);
		}

		[Fact]
		public void ClicksKillInvadersForTwentyPointsAWaveAndAWaveLeftAloneReachesTheLine() {
			GameManager.selectedPlayer = 2;
			Start("Minigame2");
			var minigame = Find<Minigame2Manager>("MinigameManager");
			int shown = 0;
			for (int i = 0; i < 20000 && !minigame.gameEnded; i++) {
				PlayBall();
				if (Counter > shown) {
					// In wave 3 every rise must be a multiple of 60.
					Assert.Equal(0, (Counter - shown) % (20 * (int)Get(minigame, "waveNumber")));
					shown = Counter;
				}
			}
			Assert.True((int)Get(minigame, "waveNumber") >= 2);
			Run("wait 4");
			Assert.Contains("label (270, 200, 200, 30) " + shown, Shown);

			Run("click 220 400", "wait 0.1");
			Assert.Equal("Minigame2", Engine.LoadedLevel);
			// The reload replaced the manager, so it is looked up again before waiting on its
			// gameEnded flag.
			minigame = Find<Minigame2Manager>("MinigameManager");
			// With no clicks, a wave left alone must end the game within 180 seconds.
			Assert.True(Until(() => minigame.gameEnded, 180));
			Run("wait 4");
			Assert.Contains("label (270, 200, 200, 30) 0", Shown);
			Run("click 420 400", "wait 0.1");
			Assert.Equal("MainMenu", Engine.LoadedLevel);
			Assert.Empty(Errors);
		}
	}
}
