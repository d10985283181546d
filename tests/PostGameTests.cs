/*
 * Checks PostGameMenu's screens after a match. AfterMatch sets GameManager as it is left at the
 * end of a match on the given court, then opens the menu. The tests click through the scores, the
 * win or lose screen, the progress screen and the tournament screens, and check which level loads
 * next.
 */
using UnityEngine;
using Xunit;
using static BeachTennis.Tests.Session;

namespace BeachTennis.Tests {
	public class PostGameTests {
		// as World.WinMatch leaves GameManager after a match on this court
		static void AfterMatch(int court, bool won) {
			GameManager.InitGame();
			GameManager.currentCourt = court;
			GameManager.selectedPlayer = 2;
			GameManager.opponentPlayer = court;
			GameManager.playerName = "Ana";
			// Scores of 1 and 2 plus a quality of 0.5 must show as 2500 points won and 3000 shot
			// quality.
			GameManager.AddScore(GameManager.SCORE, 1);
			GameManager.AddScore(GameManager.SCORE, 2);
			GameManager.AddScore(GameManager.QUALITY, 0.5f);
			GameManager.wonMatch = won;
			GameManager.CalculateTotalScore();
			Start("PostGameMenu");
			Run("wait 0.1");
		}

		[Fact]
		public void ALostMatchShowsItsScoresThenTheLoseScreenWhoseButtonsReplayOrLeave() {
			AfterMatch(2, false);
			Assert.Contains("Match: 0", Shown);
			Assert.Contains("Points won: 2500", Shown);
			Assert.Contains("Shot quality: 3000", Shown);
			Assert.Contains("Match total: " + GameManager.matchTotal, Shown);
			// The click at (300, 420) leaves the scores, and two seconds allow the lose screen to
			// appear.
			Run("click 300 420", "wait 2");
			Assert.Contains("Try again", Shown);
			Run("click 220 400", "wait 0.1");
			// "Try again" reloads the lost court's level, Level2 for court 2.
			Assert.Equal("Level2", Engine.LoadedLevel);

			AfterMatch(2, false);
			Run("click 300 420", "wait 2", "click 420 400", "wait 0.1");
			Assert.Equal("MainMenu", Engine.LoadedLevel);
			// Leaving to the menu resets the saved court to 0.
			Assert.Equal(0, GameManager.savedGameCourt);
		}

		[Fact]
		public void AWonMatchLeadsThroughTheWinScreenAndTheProgressToTheNextCourt() {
			AfterMatch(1, true);
			Assert.Contains("Match: 2000", Shown);
			Run("click 300 420", "wait 2");
			Assert.Contains("label (270, 200, 200, 30) " + GameManager.tournamentTotal, Shown);
			Run("click 300 420");
			// The progress screen is given up to 15 seconds to reach "Click to start".
			Assert.True(Until(() => Shown.Contains("Click to start"), 15));
			Assert.Contains("James", Shown);
			Run("click 300 200", "wait 0.1");
			Assert.Equal("Level2", Engine.LoadedLevel);
			// Winning court 1 loads Level2 against opponent 3.
			Assert.Equal(3, GameManager.opponentPlayer);
		}

		[Fact]
		public void WinningCourt3LeadsToTheTournamentScreensAndTheMainMenu() {
			AfterMatch(3, true);
			Run("click 300 420", "wait 2");
			// Winning court 3 offers Submit on the results screen.
			Assert.Contains("Submit", Shown);
			Run("click 300 420");
			Assert.True(Until(() => Shown.Contains("WinTournamentBackground"), 15));
			// The final screen gets 1.5 seconds before the click returns to MainMenu.
			Run("wait 1.5", "click 300 420", "wait 0.1");
			Assert.Equal("MainMenu", Engine.LoadedLevel);
			Assert.Empty(Errors);
		}
	}
}
