/*
 * Drives the Menu level with simulated clicks, pointer moves and typed text, then checks the
 * sounds, the shown text and GameManager's statics. The first test follows hover, character choice
 * and name entry into Level1. The second binds a ScoreServer to a free loopback port, passes its
 * Url to Start as the scores address, and reads the top-ten list while empty, while seeded, and
 * after a lost match has posted its total.
 */
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;
using static BeachTennis.Tests.Session;

namespace BeachTennis.Tests {
	public class ClassicMenuTests {
		[Fact]
		public void TheButtonsNameThePlayerOnHoverAndTheTypedNameEntersTheMatch() {
			Start("Menu");
			// Play, over where Gabriela's button comes up
			Run("wait 0.2", "click 270 220", "wait 0.2");
			Assert.Contains("buttonPlay", Sounds);
			// Only the pointer moves here, so the name shown comes from hovering, not from a
			// click.
			Run("move -230 20");
			Assert.Contains("text SelectedPlayerName: Steffi", Shown);
			Run("click 90 200");
			Assert.Contains("steffi", Sounds);
			Run("move 150 0");
			// Once a character is chosen, moving the pointer over another button must not bring
			// back that button's hover name.
			Assert.DoesNotContain("SelectedPlayerName: Gabriela", Shown);
			// The doubled backslash sends the two characters backslash and n in the command text;
			// the name is typed in lower case but shown and stored capitalised.
			Run("type bob1\\n", "wait 0.1");
			Assert.Contains("text VersusPlayerOneName: Bob1", Shown);
			Assert.Contains("text VersusPlayerTwoName: Gabriela", Shown);
			Run("wait 1", "click 300 200", "wait 0.1");
			Assert.Equal("Level1", Engine.LoadedLevel);
			Assert.Equal(1, GameManager.selectedPlayer);
			Assert.Equal(2, GameManager.opponentPlayer);
			Assert.Equal("Bob1", GameManager.playerName);
			Run("wait 0.1");
			Assert.Contains("text PlayerOneHUDName: Bob1", Shown);
			Assert.Empty(Errors);
		}

		[Fact]
		public void AClassicMatchComesBackToTheMenuWhoseLoseScreenPostsTheTotalToTheTopTen() {
			// Binding port 0 lets the system pick a free port, and stopping the probe frees it so
			// the ScoreServer can bind it next.
			var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start(); int port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
			// The using declaration stops the server's listener when the test returns.
			using var server = new ScoreServer.ScoreServer(port);
			// no scores yet: an empty list
			Start("Menu", scores: server.Url);
			Run("wait 0.2", "click 320 280");
			// The list is fetched over HTTP in the background, so Until polls with a short sleep;
			// the list is loaded once the Downloading text is gone.
			Assert.True(Until(() => { Thread.Sleep(20); return !Shown.Contains("Downloading"); }, 5));
			Assert.Empty(Errors);

			// HighScores.ashx sorts by score, highest first, so the 9000 entry is shown first and
			// the 100 entry second.
			server.Scores.Add(("Ann", 9000));
			server.Scores.Add(("Cid", 100));
			Start("Menu", scores: server.Url);
			Run("wait 0.2", "click 320 280");
			Assert.True(Until(() => { Thread.Sleep(20); return Shown.Contains("text score_player2: 100"); }, 5));
			Assert.Contains("text name_player1: Ann", Shown);

			Start("Menu", scores: server.Url);
			Run("wait 0.2", "click 320 220", "wait 0.2", "click 90 200", "type Bob\\n", "wait 1", "click 300 200", "wait 0.1");
			// Clicks at the screen centre every half second until the match leaves Level1, with
			// 400 rounds as the bound.
			for (int i = 0; i < 400 && Engine.LoadedLevel == "Level1"; i++) Run("click 320 240", "wait 0.5");
			Assert.Equal("Menu", Engine.LoadedLevel);
			Assert.False(GameManager.wonMatch);
			Run("wait 0.1");
			Assert.Contains("text ScoreTotal: " + GameManager.matchTotal, Shown);
			Run("click 320 430");
			Assert.Contains("text LoseMatchScore: " + GameManager.matchTotal, Shown);
			Run("click 320 430");
			// The post travels in the background, so this waits up to 100 × 20 ms for a third
			// entry.
			for (int i = 0; i < 100 && server.Scores.Count < 3; i++) Thread.Sleep(20);
			Assert.Contains(("Bob", GameManager.matchTotal), server.Scores);
			// With 9000, the player's total and 100 in the list, the 100 entry drops to third and
			// the new name takes second place.
			Assert.True(Until(() => { Thread.Sleep(20); return Shown.Contains("text score_player3: 100"); }, 5));
			Assert.Contains("text name_player2: Bob", Shown);
			Assert.Empty(Errors);
		}
	}
}
