/*
 * Runs the post-match menu sequence, where each panel is a GameObject driven only through
 * SendMessage. Start fills the score labels with the tournament total and leaves only the
 * match-score panel visible. Each handler then wipes one panel out and the next in, or loads a
 * scene. GameManager's static currentCourt and opponentPlayer are the shared state: a win advances
 * the court and picks the next opponent, and once the court passes 3 the tournament-win panels
 * follow instead of the versus panel.
 */
using UnityEngine;
using System.Collections;

public class PostGameEventHandler : MonoBehaviour {

	public GameObject GameProgress; 
	public GameObject LoseMatch; 
	public GameObject MatchScores; 
	public GameObject Versus; 
	public GameObject WinMatch; 
	public GameObject WinTournament; 
	public GameObject WinTournamentScore; 
	public bool simulateLose;
	
	private void EnterMatch(){
		// The scene name is built from the court number, so court 2 loads "Level2".
		Application.LoadLevel("Level"+GameManager.currentCourt.ToString());
	
	}	
	
	private void GameProgressContinue(){
		MenuSoundManager.PlayClick();
		// Courts 1–3 lead to the versus panel for the next match. After the third court is won,
		// currentCourt is 4 and the tournament-win panel is shown.
		if(GameManager.currentCourt<=3)
			StartWipeTransition(GameProgress, Versus);
		else
			StartWipeTransition(GameProgress, WinTournament);
			
			
	}	
	
	private void Init(){
		// Labels are filled first, then every panel except MatchScores is disabled, so the screen
		// opens on the match scores.
		MatchScores.SendMessage("SetScores");
		LoseMatch.SendMessage("SetLabel", GameManager.tournamentTotal.ToString());
		WinMatch.SendMessage("SetLabel", GameManager.tournamentTotal.ToString());
		WinTournamentScore.SendMessage("SetLabel", GameManager.tournamentTotal.ToString());		
	
		MatchScores.SendMessage("Enable");
		LoseMatch.SendMessage("Disable");
		Versus.SendMessage("Disable");
		WinMatch.SendMessage("Disable");
		WinTournament.SendMessage("Disable");
		WinTournamentScore.SendMessage("Disable");
		GameProgress.SendMessage("Disable");
	
	}
	
	private void LoseMatchContinue(){
		MenuSoundManager.PlayClick();		
		GameManager.savedGameCourt = 0;
		Application.LoadLevel("MainMenu");
	}
	
	
	private void LoseMatchTryAgain(){
		MenuSoundManager.PlayClick();
		GameManager.ResetScores();
		// Court 4 replays Level3 with opponent 5 forced. Any other court value loads no scene.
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
	
	private void MatchScoresContinue(){
		// With simulateLose set, the lose panel is shown without the click sound and without
		// ending the portal game.
		if (!simulateLose){
			MenuSoundManager.PlayClick();
			if (GameManager.wonMatch)
			{
				GameManager.currentCourt++;
				if(GameManager.currentCourt <=3){
					ArrayList extPlayers = new ArrayList();
					extPlayers.Add(GameManager.selectedPlayer);
					extPlayers.Add(GameManager.playerName);
					// The opponent advances by one and skips the human's index; for example, with
					// selected 3 and opponent 2, it becomes 3, matches, and moves to 4.
					GameManager.opponentPlayer++;
					if (GameManager.selectedPlayer == GameManager.opponentPlayer)
						GameManager.opponentPlayer++;
					extPlayers.Add(GameManager.opponentPlayer);
					// Versus receives, in order: selected player, player name, opponent index, and
					// opponent name from the zero-based playerNames.
					extPlayers.Add(GameManager.playerNames[GameManager.opponentPlayer-1]);
					Versus.SendMessage("SetPlayer",extPlayers);
					StartWipeTransition(MatchScores, WinMatch);
				}else{
					StartWipeTransition(MatchScores, WinTournamentScore);	
					GUIScoreContinueScreen.EndPortalGame();
					}
			}else{
				StartWipeTransition(MatchScores, LoseMatch);
				GUIScoreContinueScreen.EndPortalGame();
			}
		}else{
			StartWipeTransition(MatchScores, LoseMatch);
		}
	}	
	
	
	// Use this for initialization
	void Start () {
		Screen.lockCursor=false;
		Init();
	}
	
	private void StartWipeTransition(GameObject oldMenu, GameObject newMenu){
		oldMenu.SendMessage("WipeOut");
		// The new panel waits 0.7 seconds so it enters after the old one wipes out.
		newMenu.SendMessage("WipeInDelay", 0.7f);		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private void WinMatchContinue(){
		MenuSoundManager.PlayClick();	
		StartWipeTransition(WinMatch, GameProgress);
	}
	
	private void WinTournamentContinue(){
		MenuSoundManager.PlayClick();	
		Application.LoadLevel("MainMenu");
	}	
	
	private void WinTournamentScoreContinue(){
		MenuSoundManager.PlayClick();	
		StartWipeTransition(WinTournamentScore, GameProgress);
	}	

	
}
