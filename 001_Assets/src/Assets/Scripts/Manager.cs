using UnityEngine;

/// <summary>
/// Master Manager of the game. Responsible of properly starting and ending the game, handling inputs that occur
/// only durging the game such as pausing.
/// </summary>
public class Manager : MonoBehaviour {
	
	public GameObject ballMesh; // Reference to the mesh for the Ball
	public GameObject bounceSpot; // Reference to the bouncing spot object that should be instantiated when a bounce happens
	public GameObject footSpot; // Reference to the foot-placement spot object that should be instantiated when foot positions are calculated
	
	// <summary>
	// Used to indicate whether the game is paused or not.
	// </summary>
	public bool 	gameIsPaused;
	
	public bool freeCursor = true; // Used to tell the game whether cursor is locked to center or not.
	
	public Texture[] gameTextures;
	private GUITexture MatchPoint;
	public GameObject menuTextObject; // Reference to the GameObject with the text that indicates to press Q to exit
	private GameObject Message;
	
	private TextMesh P1IngameScore; // Text Mesh for the Player 1 Score on the Scoreboard
	private GUITexture P1Score;
	
	private TextMesh P2IngameScore; // Text Mesh for the Player 2 Score on the Scoreboard
	private GUITexture P2Score;

	public GameObject pauseObject; // Reference to the Game Object in charge of displaying the Pause Screen
	
	public GameObject persons; // GameObject container for the Crowds
	
	private HudPlayer player1Hud; // Reference to the HUD Script for Player One (Who the player is controlling)
	private HudPlayer player2Hud; // Reference to the HUD Script for Player Two (AI or player 2)
 	
	public GUITexture powerBarOne;
	public GUITexture powerBarTwo;

	private float lastPowerOneTime;
	private float minPowerTime = 1.5f;
	private float lastPowerTwoTime;
	
	public bool powerOn;
	public bool powerMaxOne;
	public bool powerMaxTwo;
	
	/// <summary>
	// Time in seconds a score will be displayed before the next serve occurs.
	/// </summary>
	public float scoreDelay = 1.0f;
	private GameObject Scores; // Reference to the Game Object containing the scores elements
	private GUITexture ScoreSeparator;
	public Texture[] scoreTextures;
	
	public bool showMessage;
	public bool showScore;
	private GUIText textBack;
	public bool tutorialGame;
	public TennisCameraScript mainCamera; // Reference to the Main Camera object
	private GUITexture WinGameScreen; // Extended Texture to handle winning game screen
	public void addPowerOne(float powerLoadedPercent)
	{
		// Gains are rate-limited to one per 1.5 s, and lastPowerOneTime starts at 0, so nothing is
		// added before 1.5 s of game time. The step is at least 5 and at most 15 base pixels, e.g.
		// 0.5 gives (int)7.5 = 7.
		if(Time.time - lastPowerOneTime >= minPowerTime)
		{
			// Factor from the 640x480 layout to the current resolution; at 1280x960 it is (2, 2),
			// so the full bar is 172 pixels wide.
			Vector2 mPower = new Vector2(FullScreenHandler.currentResolution.width/640f,FullScreenHandler.currentResolution.height/480f);
			lastPowerOneTime = Time.time;
			int addAmount = Mathf.Max(5,(int)(powerLoadedPercent * 15f));
			if(powerOn)
			{
				Rect newRect = powerBarOne.pixelInset;
				// Grows the bar and clamps it to the full width of 86 scaled pixels.
				if(newRect.width+addAmount*mPower.x<=86*mPower.x)
				{
					newRect.width+=addAmount*mPower.x;
				}
				else
				{
					newRect.width=86*mPower.x;
				}
				// Approximately is used because the width comes from float products; reaching full
				// width flags max power on both the HUD and this manager.
				if(Mathf.Approximately(newRect.width,86*mPower.x))
				{
					player1Hud.powerMax = true;
					powerMaxOne = true;
				}
				// Left edge slides from 5 to 0 base pixels as the bar fills; at half width it is
				// 2.5, which becomes 5 at a factor of 2.
				newRect.x=Mathf.Lerp(5,0,newRect.width/(86*mPower.x));
				newRect.x*=mPower.x;
				powerBarOne.pixelInset=newRect;
			}
		}
	}
	public void addPowerTwo(float powerLoadedPercent)
	{
		if(!tutorialGame)
		{
		// Same 1.5 s limit and step size as bar one, but this bar empties from the right: its
		// right edge moves left.
		if(Time.time - lastPowerTwoTime >= minPowerTime)
		{
			Vector2 mPower = new Vector2(FullScreenHandler.currentResolution.width/640f,FullScreenHandler.currentResolution.height/480f);
			lastPowerTwoTime = Time.time;
			int addAmount = Mathf.Max(5,(int)(powerLoadedPercent * 15f));
			if(powerOn)
			{
				Rect newRect = powerBarTwo.pixelInset;
				// A step that would leave the right edge below 5 scaled pixels snaps it to 0
				// instead. That branch is the only way xMax becomes exactly 0, so the exact
				// comparison below detects max power.
				if(newRect.xMax-addAmount*mPower.x>=5*mPower.x)
				{
					newRect.xMax-=addAmount*mPower.x;
				}
				else
				{
					newRect.xMax = 0;
				}
				if(newRect.xMax == 0)
				{
					player2Hud.powerMax = true;
					powerMaxTwo = true;
				}
				// Left edge moves from 86 toward 81 base pixels according to how far the right
				// edge has travelled.
				newRect.x=Mathf.Lerp(86.0f,81.0f,Mathf.Abs(newRect.xMax/(86*mPower.x)));
				newRect.x*=mPower.x;
				powerBarTwo.pixelInset = newRect;
			}
		}
		}
	}
	
	
	/// <summary>
	/// Triggers the crowd to cheer
	/// </summary>
	public void Celebration(float timeCelebrating)
	{
		// Call for the crowds to celebrate for the amount specified by timeCelebrating
		persons.BroadcastMessage("Celebrate",timeCelebrating,SendMessageOptions.DontRequireReceiver);
	}
	public void ChangeGames(int indexOne, int indexTwo)
	{
		if(player1Hud != null && player2Hud != null)
		{
			player1Hud.PlayerGames(indexOne);
			player2Hud.PlayerGames(indexTwo);
		}
	}
	
	// Spot in which player should stand when ready to serve
	public void CreateFootSpot(float X, float Y, float Z, Quaternion rotationSpot)
	{
		Quaternion newRot = Quaternion.identity;
		// Only the yaw of rotationSpot is kept, so the spot lies flat on the court.
		newRot.eulerAngles = new Vector3(0,rotationSpot.eulerAngles.y,0);
		// Spots are placed at a fixed court height.
		Vector3 newPos = new Vector3(X,-2.552f,Z);
		Instantiate(footSpot,newPos,newRot);
	}
	
	// Create the no shadow bounce spot
	public void CreateSpot(float X, float Y, float Z)
	{
		Vector3 newPos = new Vector3(X,-2.552f,Z);
		Instantiate(bounceSpot,newPos,Quaternion.identity);
	}
	
	void DebugUpdate()
	{
		if(Input.GetKeyDown("p"))
		{
			powerMaxOne = true;
		}
	}
	
	/// <summary>
	/// Handles the Cursor lock whenever the pause button is hit
	/// </summary>
	void HandleCursorLock()
	{
		// Make sure cursor is locked whenever game is NOT paused
		if(!gameIsPaused && !Screen.lockCursor)
		{
			Screen.lockCursor = true;
		}
		
		// if the game is paused and the cursor is locked, unlock it
		if(gameIsPaused && Screen.lockCursor)
		{
			Screen.lockCursor = false;
		}
		
		Rect currentRes = new Rect(0,0,Screen.width,Screen.height);
		
		// If player hits the "P" key or the spacebar, pause game unless it is paused with the mouse on screen
		if(Input.GetKeyDown("p") || Input.GetKeyDown("space"))
		{
			// These keys only pause. While paused they pause again only if the mouse is outside
			// the window; resuming is done by the click check below.
			if(!gameIsPaused || !currentRes.Contains(Input.mousePosition))
			{
				PauseGame();
			}
		}
		
		// If game is paused and player hits the "Q" key, quit to main menu
		if(Input.GetKey("q") && gameIsPaused)
		{
			// Back to menu from pause goes back to where you commit, go to the start of this court
			if(!tutorialGame)
			{
				// Quitting records the current court so the menu returns to the start of it. A
				// tutorial leaves the saved court untouched.
				GameManager.savedGameCourt = GameManager.currentCourt;
			}
			Application.LoadLevel("MainMenu");
		}
		
		Vector2 mPause  = new Vector2(FullScreenHandler.currentResolution.width/640f,FullScreenHandler.currentResolution.height/480f);
				
		// Top-left 32x32 icons (scaled) for sound and music; clicks on them must not unpause.
		Rect soundArea = new Rect(0,0,32*mPause.x,32*mPause.y);
		Rect musicArea = new Rect(32*mPause.x,0,32*mPause.x,32*mPause.y);
		// If the game is paused and player hits the mouse button on screen,
		// but not on the Sound/Music options, unpause game
		if(Input.GetMouseButtonDown(0) && currentRes.Contains(Input.mousePosition) && !soundArea.Contains(Input.mousePosition) && gameIsPaused && !musicArea.Contains(Input.mousePosition) && gameIsPaused)
		{
			UnPauseGame();
		}
	}
	
	void HideMessage()
	{
		Message.SetActiveRecursively(false);
	}
	
	void HideScores()
	{
		Scores.SetActiveRecursively(false);
	}
	
	void HideWinGame()
	{
		WinGameScreen.enabled = false;
	}
	
	
	/// <summary>
	/// In charge of locking cursor to screen center and resized time for new game/point
	/// </summary>
	void LockCursor()
	{
		// Reset inputs
   		Input.ResetInputAxes();
 
		// Increase timeScale
    	Time.timeScale = .75f;
		
		// Disable cursor
		freeCursor = false;
		// Throws if no object named Halo with HaloScript2 exists in the scene.
		HaloScript2 haloHandler = GameObject.Find("Halo").GetComponent(typeof(HaloScript2)) as HaloScript2;
		haloHandler.EndDrawHalo();
	}
	
	/// <summary>
	/// Void to handle general pause of the game.
	/// </summary>
	public void PauseGame()
	{
		gameIsPaused = true;
		Time.timeScale = 0.0f;
		Screen.lockCursor = true;
		
		// Display the Pause info
		pauseObject.SetActiveRecursively(true);
		// Undisplay the Exit info out of the pause
		menuTextObject.SetActiveRecursively(false);
		
		// Disable Sound Manager
		if(!tutorialGame)
		{
			SoundManager.DisableSounds();
		}
		else
		{
			SoundManagerTutorial.DisableSounds();
		}
	}
	
	public void resetPowerOne()
	{
		Rect newRect = powerBarOne.pixelInset;
		newRect.width = 0;
		powerBarOne.pixelInset = newRect;
		if(player1Hud != null)
		{
			player1Hud.powerMax = false;
			powerMaxOne = false;
		}
	}
	public void resetPowerTwo()
	{
		if(!tutorialGame)
		{
			Rect newRect = powerBarTwo.pixelInset;
			newRect.xMax = 86;
			newRect.width = 0;
			powerBarTwo.pixelInset = newRect;
			if(player2Hud != null)
			{
				player2Hud.powerMax = false;
				powerMaxTwo = false;
			}
		}
	}
	
	/// <summary>
	/// In charge of placing emphasis on the player in charge of Serving during the current point
	/// </summary>
	public void servingPlayer(int playerServing)
	{
		if(player1Hud != null && player2Hud != null)
		{
			if(playerServing == 1)
			{
				player1Hud.Serving = true;
				player2Hud.Serving = false;
			}
			if(playerServing == 2)
			{
				player1Hud.Serving = false;
				player2Hud.Serving = true;
			}
		}
	}
	
	
	
	public void SetNormalTimeScale()
	{
		Time.timeScale = .75f;
		// Normal speed is 0.75. fixedDeltaTime is in scaled time, so 0.01 / 0.75 is about 13.3 ms
		// of real time per physics step.
		Time.fixedDeltaTime = 0.01f;
	}
	
	#region Time Management
	/// <summary>
	/// Sets the game to a slow time scale
	/// </summary>
	public void SetSlowTimeScale()
	{
		Time.timeScale = .25f;
		// 0.0033 / 0.25 is about 13.2 ms per real step, so physics runs about as often per real
		// second as at normal speed.
		Time.fixedDeltaTime = 0.0033f;
	}
	#endregion
	
	/// <summary>
	/// Calls the script handling shaking of the camera
	/// </summary>
	public void ShakeCamera()
	{
		// Activate shaker script in camera
		mainCamera.Shake();
	}
	
	
	/// <summary>
	/// Displays the message and hides it again after the score delay.
	/// </summary>
	public void ShowMessage()
	{
		Message.SetActiveRecursively(true);	
		Invoke("HideMessage",scoreDelay);
	}
	/// <summary>
	/// Handles the Display of scores, including proper formatting rules for ingame Points on the Scoreboard and
	/// also the Scoreboard GUI Textures
	/// </summary>
	/// <param name="p1score">
	/// A <see cref="System.Int32"/>
	/// </param>
	/// <param name="p2score">
	/// A <see cref="System.Int32"/>
	/// </param>
	public void ShowScores(int p1score, int p2score, int servingPlayer, bool matchPoint)
	{	
		// Calculate Scores of Ingame Scoreboard.
		P1IngameScore.text = (p1score == 41) ? "A" : p1score.ToString();
		// 41 encodes advantage and is shown as "A". The scoreboard text is set before the swap
		// below, so it always stays per player.
		P2IngameScore.text = (p2score == 41) ? "A" : p2score.ToString();
		if(matchPoint)
		{
			MatchPoint.enabled = true;
		}
		else
		{
			MatchPoint.enabled = false;
		}
		// Rotate the points so the Serving player is always at the bottom of the Scoreboard and in charge
		// of the Score Texture Displays
		
		if(servingPlayer ==2)
		{
			// From here on p1score is the server's score.
			int tempPoints = p1score;
			p1score = p2score;
			p2score = tempPoints;
		}
		
		Vector2 mScore = new Vector2(FullScreenHandler.currentResolution.width/640f,FullScreenHandler.currentResolution.height/480f);
		Debug.Log(mScore+"||"+FullScreenHandler.currentResolution.width+"||"+FullScreenHandler.currentResolution.height);
		// A 0-0 score shows nothing and schedules no hide.
		if(p1score !=0 || p2score !=0)
		{
			Scores.SetActiveRecursively(true);
		
			// Are we in a AD Situation?
			if(p1score == 40 && p2score ==40)
			{
				// Draw the "DEUCE" texture.
				P1Score.enabled = false;
				P2Score.enabled = false;
				ScoreSeparator.enabled = true;
				
				Rect newRect = new Rect(-40*mScore.x,0*mScore.y,141*mScore.x,43*mScore.y);
				ScoreSeparator.pixelInset = newRect;
				// scoreTextures layout: 0-3 for 0/15/30/40, 4 advantage, 5 deuce, 6 the separator
				// dash.
				ScoreSeparator.texture = scoreTextures[5];
			}
			// Draw AD -40 or AD - 40 AD to display AD situations.
			else if(p1score == 41 || p2score ==41)
			{
				// Draw the advantage texture.
				P1Score.enabled = false;
				P2Score.enabled = false;
				ScoreSeparator.enabled = true;
				Rect newRect = new Rect(-40*mScore.x,0*mScore.y,141*mScore.x,43*mScore.y);
				ScoreSeparator.pixelInset = newRect;
				ScoreSeparator.texture = scoreTextures[4];
			}
			// Show itemized scores
			else
			{
				P1Score.enabled = true;
				P2Score.enabled = true;
				ScoreSeparator.enabled = true;
				
				// Change the separator to the -
				Rect newRect = new Rect(0,0,56*mScore.x,43*mScore.y);
				ScoreSeparator.pixelInset = newRect;
				ScoreSeparator.texture = scoreTextures[6];
				
				int textureIndex = 0;
				if(p1score == 0)
				{
					textureIndex = 0;
				}
				if(p1score == 15)
				{
					textureIndex = 1;
				}
				if(p1score == 30)
				{
					textureIndex = 2;
				}
				if(p1score == 40)
				{
					textureIndex = 3;
				}
				P1Score.texture = scoreTextures[textureIndex];
				
				if(p2score == 0)
				{
					textureIndex = 0;
				}
				if(p2score == 15)
				{
					textureIndex = 1;
				}
				if(p2score == 30)
				{
					textureIndex = 2;
				}
				if(p2score == 40)
				{
					textureIndex = 3;
				}
				P2Score.texture = scoreTextures[textureIndex];
			}
			Invoke("HideScores", scoreDelay);
		}
	}
	/// <summary>
	/// Shows the screen indicating either Player 1 or Player 2 has won a game.
	/// </summary>
	/// <param name="playerIndex">
	/// A <see cref="System.Int32"/>
	/// </param>
	public void ShowWinGame(int playerIndex)
	{
		// playerIndex is 1-based, so 1 uses gameTextures[0].
		WinGameScreen.texture = gameTextures[(playerIndex-1)];
		WinGameScreen.enabled = true;
		Invoke("HideWinGame", 1.5f);
	}
	/// <summary>
	/// Initializes all major variables of the game, such as the reference to the player in control and the
	///camera objects.
	/// </summary>
	void Start () {
		
		// The tutorial scene has no second HUD or scoreboard, so these references stay null there.
		// The power and HUD methods check tutorialGame or null before using them.
		if(!tutorialGame)
		{
			player2Hud = GameObject.Find("PlayerTwoHUD").GetComponent(typeof(HudPlayer)) as HudPlayer;

			P1Score = GameObject.Find("P1Score").GetComponent(typeof(GUITexture)) as GUITexture;
			P2Score = GameObject.Find("P2Score").GetComponent(typeof(GUITexture)) as GUITexture;
			ScoreSeparator = GameObject.Find("ScoreSeparator").GetComponent(typeof(GUITexture)) as GUITexture;
			MatchPoint = GameObject.Find("MatchPoint").GetComponent(typeof(GUITexture)) as GUITexture;
			P1IngameScore = GameObject.Find("P1ScoreBoardText").GetComponent(typeof(TextMesh)) as TextMesh;
			P2IngameScore = GameObject.Find("P2ScoreBoardText").GetComponent(typeof(TextMesh)) as TextMesh;
			
						
			WinGameScreen = GameObject.Find("WinGameScreen").GetComponent(typeof(GUITexture)) as GUITexture;
			
			
			// Init the ingame scoreboard
			P1IngameScore.text="0";
			P2IngameScore.text="0";
			MatchPoint.enabled = false;

			// Make sure WinGame Screen is off
			WinGameScreen.enabled = false;
			
			Scores = GameObject.Find("Scores");
			if(Scores !=null)
			{
				Scores.SetActiveRecursively(false);
			}
		}
		player1Hud = GameObject.Find("PlayerOneHUD").GetComponent(typeof(HudPlayer)) as HudPlayer;
		
		Message = GameObject.Find("Message");
		if(Message != null)
		{
			textBack = Message.guiText;
			Message.SetActiveRecursively(false);
		}
		
		// Also sets the starting timeScale of 0.75.
		LockCursor();
		
	
		// Init the Sound Manager
		if(!tutorialGame)
		{
			SoundManager.Init();
		}
		else
		{
			SoundManagerTutorial.Init();
		}
		// Enabled last so power bars only grow once all references are set.
		powerOn = true;
	}
	
	public void TextBack(string message)
	{
		textBack.guiText.text = message;
	}
	
	/// <summary>
	/// Using to restart the game from the pause screen.
	/// </summary>
	public void UnPauseGame()
	{
		print("gameunpaused "+Time.time);
		gameIsPaused = false;
		pauseObject.SetActiveRecursively(false);
		menuTextObject.SetActiveRecursively(true);
		Screen.lockCursor = false;
		Input.ResetInputAxes();
		Time.timeScale = .75f;
		HaloScript2 haloHandler = GameObject.Find("Halo").GetComponent(typeof(HaloScript2)) as HaloScript2;
		haloHandler.EndDrawHalo();
		
		// Enable sound Manager
		if(!tutorialGame)
		{
			SoundManager.EnableSounds();
		}
		else
		{
			SoundManagerTutorial.EnableSounds();
		}
	}
	
	
	
	/// <summary>
	/// Every frame it'll check to see whether an input occured to pause or resume the game
	/// </summary>
	void Update () {
		
		HandleCursorLock();
	}
}
