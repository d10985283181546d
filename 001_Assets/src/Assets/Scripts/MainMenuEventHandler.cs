/*
 * Handles main-menu events by switching between menu panels and writing the player's choices into
 * GameManager's static fields. Each panel change goes through StartWipeTransition, which tells the
 * old panel to wipe out and the new one to wipe in after 0.7 s. Level loads, and the buttons
 * leading to them, act only when GetStreamProgressForLevel reports the level fully streamed (1).
 * The private handlers can be called by name through SendMessage, the way Invoke calls the Load
 * methods.
 */
using UnityEngine;
using System.Collections;

public class MainMenuEventHandler : MonoBehaviour
{
    public GameObject Challenges;
    public GameObject GameProgress;
    public GameObject MainMenu;
    public GameObject PlayerSelect;
    public GameObject Versus;
    public GameObject SplashScreen;

    private void ChallengesBackPressed()
    {
        MenuSoundManager.PlayClick();
        StartWipeTransition(Challenges, MainMenu);
    }

    private void ChallengesButtonPressed()
    {
        MenuSoundManager.PlayClick();
        if ((Application.GetStreamProgressForLevel("Minigame1") == 1f) && (Application.GetStreamProgressForLevel("Minigame2") == 1f))
        {
            StartWipeTransition(MainMenu, Challenges);
        }
    }

    /// <summary>
    /// args holds the selected player number and name. The opponent is player 2 if the choice is 1,
    /// otherwise player 1, and both are appended, so Versus receives four values in the same order
    /// a resumed game sends.
    /// </summary>
    private void CharacterSelectionContinue(ArrayList args)
    {
        MenuSoundManager.PlayClick();
        GameManager.selectedPlayer = (int) args[0];
        GameManager.playerName = (string) args[1];
        GameManager.opponentPlayer = GameManager.selectedPlayer != 1 ? 1 : 2;
        // Player numbers start at 1, so the name index is one less: opponent 2 reads
        // playerNames[1].
        GameManager.opponentPlayerName = GameManager.playerNames[GameManager.opponentPlayer - 1];
        args.Add(GameManager.opponentPlayer);
        args.Add(GameManager.opponentPlayerName);
        Versus.SendMessage("SetPlayer", args);
        StartWipeTransition(PlayerSelect, GameProgress);
    }

    private void EnterMatch()
    {
        if (Application.GetStreamProgressForLevel("Level1") == 1f)
        {
            // Court 4 reuses the Level3 scene with opponent 5; a court number outside 1 to 4 loads
            // nothing.
            switch (GameManager.currentCourt)
            {
                case 1:
                    Application.LoadLevel("Level1");
                    break;

                case 2:
                    Application.LoadLevel("Level2");
                    break;

                case 3:
                    Application.LoadLevel("Level3");
                    break;

                case 4:
                    GameManager.opponentPlayer = 5;
                    Application.LoadLevel("Level3");
                    break;
            }
        }
    }

    private void GameProgressContinue()
    {
        MenuSoundManager.PlayClick();
        StartWipeTransition(GameProgress, Versus);
    }

    private void Init()
    {
        // The splash shows only until SplashFinished sets showedSplash; after that the menu opens
        // straight on the main panel.
        if (!GameManager.showedSplash)
        {
            SplashScreen.SendMessage("Enable");
            MainMenu.SendMessage("Disable");
        }
        else
        {
            SplashScreen.SendMessage("Disable");
            MainMenu.SendMessage("Enable");
        }
        PlayerSelect.SendMessage("Disable");
        Versus.SendMessage("Disable");
        Challenges.SendMessage("Disable");
        GameProgress.SendMessage("Disable");
        // Resets global time scale, sounds and umpire state on entry.
        Time.timeScale = 1f;
        MenuSoundManager.Init();
        SoundManager.EnableSounds();
        Umpire.gameState = (int) Umpire.states.None;
    }

    private void LoadMinigame1()
    {
        Application.LoadLevel("Minigame1");
    }

    private void LoadMinigame2()
    {
        Application.LoadLevel("Minigame2");
    }

    private void LoadTutorial()
    {
        Application.LoadLevel("Tutorial");
    }

    private void SplashFinished()
    {
        GameManager.showedSplash = true;
        MainMenu.SendMessage("Enable");
    }

    private void MainMenuPlayButtonPressed()
    {
        MenuSoundManager.PlayClick();
        // A saved court of 1 or less starts a new game at player selection; otherwise the saved
        // game resumes at the progress screen.
        if (GameManager.savedGameCourt <= 1)
        {
            GameManager.InitGame();
            StartWipeTransition(MainMenu, PlayerSelect);
        }
        else
        {
            if (GameManager.savedGameCourt == 4)
            {
                // Saved court 4 resumes on court 3 against player 3, or player 4 if the selected
                // player is 3.
                GameManager.currentCourt = 3;
                GameManager.opponentPlayer = GameManager.selectedPlayer != 3 ? 3 : 4;
            }
            ArrayList args = new ArrayList();
            GameManager.opponentPlayerName = GameManager.playerNames[GameManager.opponentPlayer - 1];
            args.Add(GameManager.selectedPlayer);
            args.Add(GameManager.playerName);
            args.Add(GameManager.opponentPlayer);
            args.Add(GameManager.opponentPlayerName);
            Versus.SendMessage("SetPlayer", args);
            StartWipeTransition(MainMenu, GameProgress);
        }
    }

    private void PlayerSelectBackPressed()
    {
        MenuSoundManager.PlayClick();
        StartWipeTransition(PlayerSelect, MainMenu);
    }

    private void PlayMinigame1()
    {
        MenuSoundManager.PlayClick();
        if (Application.GetStreamProgressForLevel("Minigame1") == 1f)
        {
            // No panel wipes in; the one-second Invoke leaves time for the wipe-out before the
            // scene loads.
            StartWipeTransition(Challenges, null);
            Invoke("LoadMinigame1", 1f);
        }
    }

    private void PlayMinigame2()
    {
        MenuSoundManager.PlayClick();
        if (Application.GetStreamProgressForLevel("Minigame2") == 1f)
        {
            StartWipeTransition(Challenges, null);
            Invoke("LoadMinigame2", 1f);
        }
    }

    private void PlayWithUmpire()
    {
        GameManager.selectedPlayer = 5;
    }

    private void Start()
    {
        Screen.lockCursor = false;
        Init();
    }

    private void StartWipeTransition(GameObject oldMenu, GameObject newMenu)
    {
        if (oldMenu != null)
        {
            oldMenu.SendMessage("WipeOut");
        }
        if (newMenu != null)
        {
            newMenu.SendMessage("WipeInDelay", 0.7f);
        }
    }

    private void TutorialButtonPressed()
    {
        MenuSoundManager.PlayClick();
        if (Application.GetStreamProgressForLevel("Tutorial") == 1f)
        {
            StartWipeTransition(MainMenu, null);
            Invoke("LoadTutorial", 1f);
        }
    }

    private void Update()
    {
        // Forces normal time every frame while this menu is active.
        Time.timeScale = 1f;
    }
}
