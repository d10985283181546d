/*
 * Plays the Tutorial scene. Instructions appear as "text InstructionsN" entries in the screen
 * text, and a click dismisses each one. HitComingBalls clicks as each ball approaches and waits
 * for it to go back, and these hits move the instructions on. The second test skips ahead by
 * writing TutorialManager's private instructionsIndex and curveShots fields.
 */
using UnityEngine;
using Xunit;
using static BeachTennis.Tests.Session;

namespace BeachTennis.Tests {
	public class TutorialTests {
		static BallScript Ball => Find<BallScript>("Ball");

		// a click as each thrown ball comes near the player
		static void HitComingBalls(int count) {
			for (int i = 0; i < count; i++) {
				// Waits up to 10 seconds for a ball inside z 5 that is moving toward the player.
				// It then requires the ball's z velocity to turn positive within 2 seconds, which
				// shows the click returned it.
				Assert.True(Until(() => Ball.transform.position.z < 5 && Ball.rigidbody.velocity.z < 0, 10));
				Run("click 320 240");
				Assert.True(Until(() => Ball.rigidbody.velocity.z > 0, 2));
			}
		}

		[Fact]
		public void TheInstructionsMoveOnWithThePlayersOwnHitsAndDTurnsThemOff() {
			GameManager.selectedPlayer = 1;
			Start("Tutorial");
			Assert.True(Until(() => Shown.Contains("text Instructions0"), 1));
			// Time is stopped while an instruction is shown.
			Assert.Equal(0, Time.timeScale);
			Run("click 320 240");
			Assert.DoesNotContain("Instructions0", Shown);
			Assert.True(Until(() => Shown.Contains("text Instructions1"), 2));
			Run("click 320 240");
			HitComingBalls(3);
			Assert.True(Until(() => Shown.Contains("text Instructions2"), 2));
			// Key d hides the instructions, and play resumes at a time scale of 0.75.
			Run("key d");
			Assert.DoesNotContain("Instructions", Shown);
			Assert.Equal(0.75f, Time.timeScale);
			HitComingBalls(1);
			Assert.DoesNotContain("Instructions", Shown);
			// Key p followed by key q returns to MainMenu.
			Run("key p", "key q", "wait 0.1");
			Assert.Equal("MainMenu", Engine.LoadedLevel);
			Assert.Empty(Errors);
		}

		[Fact]
		public void AfterTheCurvesThePlayerServesThreeTimesAtTheTarget() {
			GameManager.selectedPlayer = 1;
			Start("Tutorial");
			Run("wait 0.5", "click 320 240");
			var tutorial = Find<TutorialManager>("TutorialManager");
			var player = Find<Player>("Player1");
			var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			// Index 6 with two curve shots already made should lead to Instructions7 within three
			// seconds.
			typeof(TutorialManager).GetField("instructionsIndex", flags).SetValue(tutorial, 6);
			typeof(TutorialManager).GetField("curveShots", flags).SetValue(tutorial, 2);
			Assert.True(Until(() => Shown.Contains("text Instructions7"), 3));
			Run("click 320 240");
			for (int serve = 1; serve <= 3; serve++) {
				// Each serve waits for the serving state with the ball not yet released; then
				// ServeTarget must be among the active objects.
				Assert.True(Until(() => player.currentState == (int)Player.states.Serving && !player.serveReleased, 5));
				Assert.Contains("ServeTarget", string.Join(" ", Engine.objects.FindAll(o => o.active).ConvertAll(o => o.name)));
				Run("click 320 240");
				Assert.True(Until(() => player.currentState == (int)Player.states.Playing, 5));
			}
			// After the third serve, Instructions8 follows.
			Assert.True(Until(() => Shown.Contains("text Instructions8"), 4));
		}
	}
}
