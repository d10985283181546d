/*
 * Drives the menu screens and carries choices and scores between the menu and match levels. Button
 * handlers switch screens either directly with SetActiveRecursively or by sending "WipeOut" with a
 * two-element array that pairs the current screen with the next one. The object is kept across
 * level loads. On Start it resets everything through Init, then, if a GameObject named
 * "OldEventHandler" exists, copies its choices and scores and shows the score screen. A portrait
 * button sets selectedPlayer, HandlePlayerSelect opens name input, NameEntered picks the opponent,
 * and EnterMatch hands the choices to GameManager and loads the level for currentCourt; after a
 * match the flow goes Score, then Congratulations or LoseGame, then high scores.
 */
using UnityEngine;

/// <summary>
/// Object with the task of handling the events the menu must accomplish, such as clicking play, for
/// instance.  Also transfer information between levels and the menu
/// </summary>
public class MenuEventHandler : MonoBehaviour 
{

	public GameObject AndyButton;
	public GameObject Congratulations;
	public GameObject CongratulationsTournament;
	public int currentCourt;
	public GameObject GabrielaButton;
	public GameObject HighScores;
	public GameObject Instructions;
	public GameObject JamesButton;
	public GameObject LoseGame;
	public GameObject MainMenu;
	public int matchTotal;
	public GameObject MultiplayerLoad;
	public bool multiplayerMode;
	private GameObject oldEventHandler;
	public int opponentPlayer;
	public GameObject PlayerNameInput;
	public string[] playerNames;
	public GameObject PlayerSelect;
	public string opponentPlayerName ="";
	public string playerName ="";
	public GameObject Score;
	public int[] scoreTotals;
	public int selectedPlayer;
	public GUIText SelectedPlayerName;
	public GameObject SteffiButton;
	public int tournamentTotal;
	public GameObject Versus;
	public bool wonMatch;
	private void AndyButtonOver()
	{
		// The playerNames index is one less than the selectedPlayer number the matching pressed
		// handler sets: index 3 here, player 4 in AndyButtonPressed.
		NameDisplay(playerNames[3]);
	}
	
	private void AndyButtonPressed()
	{
		selectedPlayer = 4;
		SoundManager.PlaySound("andy");
		HandlePlayerSelect();
	}
	
	void Awake()
	{
		// Keeps this object alive through Application.LoadLevel, so the player choice and totals
		// it holds outlast the match scenes.
		DontDestroyOnLoad(this);
	}
	
	private void CleanName()
	{
		SelectedPlayerName.text="";
	}
	
	private void CongratulationsNextButtonPressed()
	{
		Congratulations.SetActiveRecursively(false);
		// If you win the match, load next level
		if(wonMatch)
		{
			// Increase current court
			currentCourt++;
			
			// Opponent player is the next player, skipping your own player number
			opponentPlayer++;
			if(opponentPlayer == selectedPlayer)
			{
				opponentPlayer++;
			}
			
			// Undisplay Scores and load next court
			Score.SetActiveRecursively(false);
			// Courts 0, 1 and 2 map to Level1 to Level3, so winning the third court raises
			// currentCourt to 3 and ends the tournament.
			if(currentCourt<3)
			{
				Versus.SetActiveRecursively(true);
			}
			else
			{
				WinTournament();
			}
		}
		else
		{
			// Go to the Post Score Menu
			Score.SetActiveRecursively(false);
			// A lost match ends the run: the accumulated tournamentTotal is posted under
			// playerName before the high score screen appears.
			TopTen.PostScore(playerName,tournamentTotal);
			ShowHighScores();
		}	
	}
	
	private void CongratulationsTournamentButtonPressed()
	{
		ShowHighScoresFromWin();
	}
	
	private void DisplayLoseMatch()
	{
		MainMenu.SetActiveRecursively(false);
		Score.SetActiveRecursively(false);
		LoseGame.SetActiveRecursively(true);
		// GameObject.Find only returns active objects, so LoseGame has to be activated on the line
		// above before its score text can be looked up.
		GUIText tempScore = GameObject.Find("LoseMatchScore").GetComponent(typeof(GUIText)) as GUIText;
		tempScore.text = tournamentTotal.ToString();
		SoundManager.PlaySound("lose");
		// Resetting the court means the next run starts again at Level1.
		currentCourt = 0;
	}
	
	private void DisplayMatchScores()
	{
		MainMenu.SetActiveRecursively(false);
		Score.SetActiveRecursively(true);
		
		GUIText matchScore = GameObject.Find("ScoreMatch").GetComponent(typeof(GUIText)) as GUIText;
		GUIText pointsWonScore = GameObject.Find("ScorePointsWon").GetComponent(typeof(GUIText)) as GUIText;
		GUIText qualityScore = GameObject.Find("ScoreQuality").GetComponent(typeof(GUIText)) as GUIText;
		GUIText serviceScore = GameObject.Find("ScoreService").GetComponent(typeof(GUIText)) as GUIText;
		GUIText superShotScore = GameObject.Find("ScoreSuperShot").GetComponent(typeof(GUIText)) as GUIText;
		GUIText totalScore = GameObject.Find("ScoreTotal").GetComponent(typeof(GUIText)) as GUIText;
		
		// scoreTotals holds five entries, as allocated in Init: 0 points won, 1 quality, 2
		// service, 3 super shot and 4 match.
		matchScore.text = scoreTotals[4].ToString();
		pointsWonScore.text = scoreTotals[0].ToString();
		qualityScore.text = scoreTotals[1].ToString();
		serviceScore.text = scoreTotals[2].ToString();
		superShotScore.text = scoreTotals[3].ToString();
		totalScore.text = matchTotal.ToString();
		

	}
	
	private void DisplayWonMatch()
	{
		MainMenu.SetActiveRecursively(false);
		Score.SetActiveRecursively(false);
		Congratulations.SetActiveRecursively(true);
		GUIText tempScore = GameObject.Find("CongratulationsMatchScore").GetComponent(typeof(GUIText)) as GUIText;
		tempScore.text = tournamentTotal.ToString();
	}
	
	private void EnterMatch()
	{
		GameManager.selectedPlayer = selectedPlayer;
		GameManager.opponentPlayer = opponentPlayer;
		GameManager.playerName = playerName;
		// A currentCourt above 2 means all three courts are done, so the tournament screen is
		// shown instead of loading a level.
		if(currentCourt>2)
		{
			CongratulationsTournament.SetActiveRecursively(true);
		}
		else
		{
			switch(currentCourt)
			{
			case 0:
				Application.LoadLevel("Level1");
				break;
			case 1:
				Application.LoadLevel("Level2");
				break;
			case 2:
				Application.LoadLevel("Level3");
				break;
			}
		}
	}
	
	private void EnterMultiplayerMatch()
	{
		// Multiplayer always starts on Level1, whatever currentCourt holds.
		Application.LoadLevel("Level1");
	}
	
	private void GabrielaButtonOver()
	{
		NameDisplay(playerNames[1]);
	}
	private void GabrielaButtonPressed()
	{
		selectedPlayer = 2;
		SoundManager.PlaySound("gabriela");
		HandlePlayerSelect();
	}
	private void HandlePlayerSelect()
	{
		
		// Activating the name input first lets GameObject.Find locate it on the next line.
		PlayerNameInput.SetActiveRecursively(true);
		GameObject.Find("PlayerNameInput").SendMessage("FadeIn");
		CleanName();
		((Button)JamesButton.GetComponent("Button")).DisableButton();
		((Button)GabrielaButton.GetComponent("Button")).DisableButton();
		((Button)AndyButton.GetComponent("Button")).DisableButton();
		((Button)SteffiButton.GetComponent("Button")).DisableButton();
		
	}
	
	
	
	private void HighScoreButtonPressed()
	{
		SoundManager.PlaySound("buttonOther");
		// The array lists the screen to leave first and the screen to enter second.
		GameObject[] sendObjects = new GameObject[2]{MainMenu,HighScores};
		MainMenu.SendMessage("WipeOut",sendObjects);
	}
	
	private void Init()
	{
		// Show the Main menu, undisplay the others. (This is necessary to prevent clipping)
		MainMenu.SetActiveRecursively(true);
		Instructions.SetActiveRecursively(false);
		PlayerSelect.SetActiveRecursively(false);
		PlayerNameInput.SetActiveRecursively(false);
		Congratulations.SetActiveRecursively(false);
		CongratulationsTournament.SetActiveRecursively(false);
		Score.SetActiveRecursively(false);
		HighScores.SetActiveRecursively(false);
		LoseGame.SetActiveRecursively(false);
		Versus.SetActiveRecursively(false);
		wonMatch = false;
		
		// Reset Values
		selectedPlayer = 0;
		opponentPlayer = 0;
		playerName = "";
		currentCourt = 0;
		wonMatch = false;
		scoreTotals = new int[5];
		matchTotal = 0;
		tournamentTotal = 0;
		oldEventHandler = null;
		
		// Init Sound Manager
		SoundManager.Init();
	}
	
	private void InstructionsBackButtonPressed()
	{
		MainMenu.SetActiveRecursively(true);
		Instructions.SetActiveRecursively(false);
	}
	
	private void JamesButtonOver()
	{
		NameDisplay(playerNames[2]);
	}
	
	private void JamesButtonPressed()
	{
		selectedPlayer = 3;
		SoundManager.PlaySound("james");
		HandlePlayerSelect();
	}
	
	private void LoseNextButtonPressed()
	{
		TopTen.PostScore(playerName,tournamentTotal);
		Invoke("ShowHighScoresFromLose",0.5f);
	}
	private void MouseNameEntered()
	{
		InputString tempPlayerName = GameObject.Find("PlayerName").GetComponent(typeof(InputString)) as InputString;
		NameEntered(tempPlayerName.guiText.text);
	}
	
	private void MultiplayerButtonPressed()
	{
		SoundManager.PlaySound("buttonOther");
		// Hide the main menu and show the instructions
		MainMenu.SetActiveRecursively(false);
		Instructions.SetActiveRecursively(true);
	}
	
	private void NameDisplay(string newName)
	{
		SelectedPlayerName.text=newName;
	}
	
	private void NameEntered(string enteredName)
	{
		playerName = enteredName;
		
		// Opponent player is 1, or 2 if your Player is 1
		if(selectedPlayer>1)
		{
			opponentPlayer = 1;	
		}
		else 
		{
			opponentPlayer = 2;
		}
		
		GameObject [] sendObject = new GameObject[2];
		sendObject[0] = PlayerSelect;
		// Single player moves on to the Versus screen, multiplayer to the MultiplayerLoad screen.
		if(!multiplayerMode)
		{
			sendObject[1] = Versus;
		}
		else
		{
			sendObject[1] = MultiplayerLoad;	
		}
		GameObject.Find("PlayerSelect").SendMessage("WipeOut",sendObject);
		
		sendObject[0] = PlayerNameInput;
		// A null second entry wipes out the name input without bringing up another screen in its
		// place.
		sendObject[1] = null;
		GameObject.Find("PlayerNameInput").SendMessage("WipeOut",sendObject);
	}
	
	private void PlayButtonPressed()
	{
		GameObject[] sendObjects = new GameObject[2]{MainMenu,PlayerSelect};
		currentCourt = 0;
		GameObject.Find("HighScoreButton").SendMessage("DisableButton");
		GameObject.Find("PlayButton").SendMessage("DisableButton");
		GameObject.Find("MultiplayerButton").SendMessage("DisableButton");
		MainMenu.SendMessage("WipeOut",sendObjects);
		SoundManager.PlaySound("buttonPlay");
	}
	
	private void PlayWithUmpire()
	{
		// Player number 5 lies outside the 1 to 4 range used by the four portrait buttons.
		selectedPlayer =5;
	}
	
	private void ReloadEntireGame()
	{
		print("Game Reloaded...");
		// Disconnects, then destroys this handler before reloading "Menu", so the new scene starts
		// a fresh handler that runs Init again.
		Network.Disconnect();
		MultiplayerLoad.SetActiveRecursively(false);
		Destroy(gameObject);
		Application.LoadLevel("Menu");
	}
	
	private void ScoreButtonPressed()
	{
		if(wonMatch)
		{
			DisplayWonMatch();
		}
		else
		{
			DisplayLoseMatch();
		}
	}
	
	private void ShowHighScores()
	{
		// Hide Main Menu, show high score menu
		GameObject[] sendObjects = new GameObject[2]{MainMenu,HighScores};
		MainMenu.SendMessage("WipeOut",sendObjects);
	}
	
	private void ShowHighScoresFromLose()
	{
		// Hide Lose screen, show high score menu
		GameObject[] sendObjects = new GameObject[2]{LoseGame,HighScores};
		// Runs from LoseNextButtonPressed through Invoke with a 0.5 second delay, after the score
		// has been posted.
		LoseGame.SendMessage("WipeOut",sendObjects);
	}
	
	private void ShowHighScoresFromWin()
	{
		// Hide Tournament win screen, show high score menu
		GameObject[] sendObjects = new GameObject[2]{CongratulationsTournament,HighScores};
		CongratulationsTournament.SendMessage("WipeOut",sendObjects);
	}
	private void Start()
	{
		// Init Menu
		Init();
		
		// See if the Game Object exists
		oldEventHandler = GameObject.Find("OldEventHandler");
		
		// If it exists, transfer its data over
		if(oldEventHandler !=null)
		{
			// Copying fields from the old handler restores the state the menu had before the match
			// level loaded.
			MenuEventHandler oldMenu = oldEventHandler.GetComponent(typeof(MenuEventHandler)) as MenuEventHandler;
			currentCourt = oldMenu.currentCourt;
			selectedPlayer = oldMenu.selectedPlayer;
			opponentPlayer = oldMenu.opponentPlayer;
			opponentPlayerName = oldMenu.opponentPlayerName;
			playerName = oldMenu.playerName;
			wonMatch = oldMenu.wonMatch;
			playerName = oldMenu.playerName;
			multiplayerMode = oldMenu.multiplayerMode;

			scoreTotals = oldMenu.scoreTotals;
			matchTotal = oldMenu.matchTotal;
			// The tournament total grows by each match total. For example, an old total of 1200
			// and a match total of 800 give 2000.
			tournamentTotal = oldMenu.tournamentTotal + matchTotal;
			// Clear Old
			Destroy(oldEventHandler);
			
			// Display the Scores
			DisplayMatchScores();
			
		}
	}
	
	private void SteffiButtonOver()
	{
		NameDisplay(playerNames[0]);
	}
	
	private void SteffiButtonPressed()
	{
		selectedPlayer = 1;
		SoundManager.PlaySound("steffi");
		HandlePlayerSelect();
	}
	
	
	
	private void WinTournament()
	{
		CongratulationsTournament.SetActiveRecursively(true);
		SoundManager.PlaySound("winTournament");
	}
}
