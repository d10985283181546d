using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;
using static BeachTennis.Tests.Session;

namespace BeachTennis.Tests {
	public class MinigameTests {
		static BallScript Ball => Find<BallScript>("Ball");

		// the ball hit from the player's side to land at the target
		static void ShootAt(Vector3 target) {
			Vector3 from = new Vector3(0.85f, -1.5f, 1);
			Ball.MoveTo(from);
			Ball.Shoot(ShotScript.CalculateForceToTarget(from, target, Vector3.zero, 0.5f), Vector3.zero);
		}

		[Fact]
		public void ABallLandingInATargetScoresAndTheTimeOutShowsTheResults() {
			Start("Minigame1");
			var minigame = Find<Minigame1Manager>("MinigameManager");
			Assert.True(Until(() => (bool)Get(minigame, "canDestroyTarget"), 6));
			GameObject target = ((ArrayList)Get(minigame, "targets")).Cast<GameObject>().First();
			ShootAt(target.transform.position);
			Assert.True(Until(() => target == null, 3));
			Assert.Equal(1, (int)Get(minigame, "streakLength"));
			int points = (int)Get(minigame, "points");
			Assert.InRange(points, 5, 264);
			Run("wait 0.1");
			Assert.Contains("text PointsCounter: " + points, Shown);

			// a bigger target, and a hit nearer its centre, is worth more
			target = ((ArrayList)Get(minigame, "targets")).Cast<GameObject>().First(t => t != null);
			Ball.MoveTo(target.transform.position);
			target.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
			int small = minigame.GetTargetHitPoints(target.transform, 20);
			target.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			int big = minigame.GetTargetHitPoints(target.transform, 20);
			Assert.Equal(4 + 80 + 49 + 15, small);
			Assert.Equal(4 + 0 + 49 + 15, big);

			typeof(Minigame1Manager).GetField("timeLeft", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(minigame, 1f);
			Run("wait 2");
			Assert.Contains("label (270, 200, 200, 30) " + points, Shown);
			Run("click 220 400", "wait 0.1");
			Assert.Equal("Minigame1", Engine.LoadedLevel);
			Run("wait 1");
			typeof(Minigame1Manager).GetField("timeLeft", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(Find<Minigame1Manager>("MinigameManager"), 0.5f);
			Run("wait 1", "click 420 400", "wait 0.1");
			Assert.Equal("MainMenu", Engine.LoadedLevel);
			Assert.Empty(Errors);
		}

		[Fact]
		public void AHitInvaderDiesForItsPointsTheNextWaveComesAndOneAtTheLineEndsTheGame() {
			Start("Minigame2");
			var minigame = Find<Minigame2Manager>("MinigameManager");
			Assert.True(Until(() => minigame.canDestroyInvader, 6));
			Invader[] wave = ((ArrayList)Get(minigame, "invaders")).Cast<Invader>().ToArray();
			Assert.Equal(10, wave.Length);
			Invader front = wave.OrderBy(i => i.transform.position.z).First();
			ShootAt(front.transform.position - new Vector3(0, 2.55f, 0));
			Assert.True(Until(() => front == null, 5));
			Assert.Equal(20, (int)Get(minigame, "points"));
			Assert.True((float)Get(wave.First(i => i != null), "sideMoveSpeed") > 2f);

			foreach (Invader invader in wave) if (invader != null) Object.Destroy(invader.gameObject);
			Run("wait 0.1");
			Until(() => ((ArrayList)Get(minigame, "invaders")).Count > 0, 20);
			Run("wait 1");
			Assert.Equal(15, ((ArrayList)Get(minigame, "invaders")).Count);
			Assert.Equal(2, (int)Get(minigame, "waveNumber"));

			Invader last = ((ArrayList)Get(minigame, "invaders")).Cast<Invader>().First();
			last.transform.position = new Vector3(0, 0, 13);
			Run("wait 4");
			Assert.True(minigame.gameEnded);
			Assert.Contains("label (270, 200, 200, 30) 20", Shown);
			Assert.Contains("Try again", Shown);
		}
	}
}
