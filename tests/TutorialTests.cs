using UnityEngine;
using Xunit;
using static BeachTennis.Tests.Session;

namespace BeachTennis.Tests {
	public class TutorialTests {
		static BallScript Ball => Find<BallScript>("Ball");

		// a click as each thrown ball comes near the player
		static void HitComingBalls(int count) {
			for (int i = 0; i < count; i++) {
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
			Assert.Equal(0, Time.timeScale);
			Run("click 320 240");
			Assert.DoesNotContain("Instructions0", Shown);
			Assert.True(Until(() => Shown.Contains("text Instructions1"), 2));
			Run("click 320 240");
			HitComingBalls(3);
			Assert.True(Until(() => Shown.Contains("text Instructions2"), 2));
			Run("key d");
			Assert.DoesNotContain("Instructions", Shown);
			Assert.Equal(0.75f, Time.timeScale);
			HitComingBalls(1);
			Assert.DoesNotContain("Instructions", Shown);
			Run("key p", "key q", "wait 0.1");
			Assert.Equal("MainMenu", Engine.LoadedLevel);
			Assert.Empty(Errors);
		}
	}
}
