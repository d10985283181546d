/*
 * Starts from the Loading level and walks the main menu's screens with clicks, typed text and key
 * presses, checking shown labels, drawn rectangles, sounds and GameManager's statics. ToMainMenu
 * clears the splash, message, sound and saved-court statics first, so each test meets the same
 * opening sequence with sound on. The tests follow the tournament path into Level1, the default
 * and typed names, the challenges screen, the full-screen layout and the sound toggle, which also
 * carries into a match.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static BeachTennis.Tests.Session;

namespace BeachTennis.Tests {
	public class MainMenuTests {
		/// <summary>
		/// These statics live for the whole test run, so a flag left by an earlier test would skip
		/// the splash or keep the game muted.
		/// </summary>
		static void ToMainMenu() {
			GameManager.showedSplash = false;
			GameManager.showedInitialMessage = false;
			GameManager.globalSoundEnabled = true;
			GameManager.savedGameCourt = 0;
			Start("Loading");
			// Three waits in order: Loading must hand over to MainMenu, then the splash text must
			// appear, then the Play Tournament button.
			Assert.True(Until(() => Engine.LoadedLevel == "MainMenu", 6));
			Assert.True(Until(() => Shown.Contains("EVBERA presents"), 1));
			Assert.True(Until(() => Shown.Contains("Play Tournament"), 6));
			Run("wait 2");
		}

		[Fact]
		public void LoadingLeadsToTheMainMenuAndPlayTournamentToTheMatch() {
			ToMainMenu();
			// From the main menu, two clicks and the waits between them reach the screen that asks
			// for the player's name.
			Run("click 320 420", "wait 1", "click 520 280", "wait 2.5");
			Assert.Contains("Your name:", Shown);
			// Here the typed name is confirmed by a click, with no Enter sent.
			Run("type Ana", "click 390 200");
			Assert.Contains("Velnefen", Sounds);
			Assert.True(Until(() => Shown.Contains("Click to start"), 12));
			Assert.Contains("Ana", Shown);
			Run("click 300 200");
			Assert.True(Until(() => Engine.LoadedLevel == "Level1", 1));
			Assert.Equal(1, GameManager.selectedPlayer);
			Assert.Equal("Ana", GameManager.playerName);
			Run("wait 0.1");
			Assert.Contains("text PlayerOneHUDName: Ana", Shown);
			Assert.Empty(Errors);
		}

		[Fact]
		public void AnEmptyNameTakesThePlayersOwnAndMelonesMakesTheUmpireThePlayer() {
			ToMainMenu();
			// The final click confirms with nothing typed, and playerName then takes the selected
			// character's own name.
			Run("click 320 420", "wait 1", "click 520 280", "wait 2.5", "click 250 200");
			Assert.True(Until(() => Shown.Contains("Click to start"), 12));
			Assert.Equal("Andy", GameManager.playerName);
			// The typed word is taken on the start screen and makes selectedPlayer 5, the same
			// model number the umpire has when it plays in MatchTests.
			Run("type melones", "wait 0.1");
			Assert.Contains("yeaahhhhh!!!", Shown);
			// Checks the exact rectangle, x 250, y 440, 200 wide and 30 high, not just that the
			// text appears.
			Assert.Contains("label (250, 440, 200, 30) yeaahhhhh!!!", Shown);
			Run("click 300 200", "wait 0.1");
			Assert.Equal(5, GameManager.selectedPlayer);
			Assert.Equal("Level1", Engine.LoadedLevel);
			Assert.Empty(Errors);
		}

		[Fact]
		public void ChallengesOpenAndBackReturns() {
			ToMainMenu();
			Run("click 320 420", "wait 1", "click 520 340", "wait 2.5");
			Assert.Contains("Targets: hit the targets", Shown);
			Run("click 60 435", "wait 2.5");
			Assert.Contains("Play Tournament", Shown);
			// The Back button's rectangle must no longer be drawn once the main menu is back.
			Assert.DoesNotContain("button (20, 420, 80, 30) Back", Shown);
		}

		[Fact]
		public void TheFullScreenButtonLaysTheScreensOutAt1024By768AndBack() {
			ToMainMenu();
			// At 1024 wide, the button's width and height grow by 1024/640 = 1.6: 200 × 40 becomes
			// 320 × 64, while its x and y move from 420, 260 to 700, 400.
			Run("click 48 16", "wait 1");
			Assert.Equal(1024, UnityEngine.Screen.width);
			Assert.Contains("button (700, 400, 320, 64) Play Tournament", Shown);
			Assert.Contains("texture (0, 0, 1024, 768) MenuBackground", Shown);
			Run("click 76 25", "wait 1");
			Assert.Equal(640, UnityEngine.Screen.width);
			Assert.Contains("button (420, 260, 200, 40) Play Tournament", Shown);
		}

		[Fact]
		public void TheSoundButtonSilencesTheGame() {
			ToMainMenu();
			Run("click 16 16", "wait 0.1");
			Assert.False(GameManager.globalSoundEnabled);
			Assert.Contains("SoundOff", Shown);
			// With sound off, the walk to the name screen must log no sound at all.
			Run("click 320 420", "wait 1", "click 520 280", "wait 2.5", "click 250 200", "wait 1");
			Assert.Contains("Your name:", Shown);
			Assert.Empty(Sounds);
			// globalSoundEnabled is static, so the mute also holds in a fresh Level1.
			Start("Level1");
			Run("wait 1", "click 320 240");
			// Gives a point up to 20 to be won, so the umpire's calls and the crowd would have
			// sounded if muting failed.
			Until(() => Umpire.gameState == (int)Umpire.states.WinPoint, 20);
			Run("wait 3");
			Assert.Empty(Sounds);
			// back in the menu after the match, switching on plays the click
			Start("MainMenu");
			// Switching sound back on must log exactly one Click.
			Run("wait 1", "click 16 16", "wait 0.1");
			Assert.Equal(new[] { "Click" }, Sounds);
			// Puts the shared static back for the tests that follow.
			GameManager.globalSoundEnabled = true;
		}
	}
}
