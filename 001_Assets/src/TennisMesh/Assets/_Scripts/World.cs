/*
 * Spawns both players from the GameManager choices on Awake, places them at opposite ends of the
 * court and fills in the two HUDs. Choice 5 is the umpire. When it is the opponent, the scene's
 * umpire is destroyed and a new Umpire match starts. WinMatch picks a camera zoom and sounds. It
 * then either schedules the extra-match sequence or fades out and calls ChangeLevel. Invoke
 * reaches the private methods by their string names, so renaming any of them silently stops it.
 */
using UnityEngine;

public class World : MonoBehaviour {
	public GameObject AndyPrefab;
	private TennisCameraScript cameraScript;
	public GameObject extraMatchScreen;
	public GameObject GabrielaPrefab;
	public GameObject JamesPrefab;
	public bool multiplayerGame = false;
	/// <summary>
	/// Choices 1 to 5 pick the Steffi, Gabriela, James, Andy and Umpire prefabs. LoadPlayers
	/// overwrites both from GameManager.
	/// </summary>
	public int opponentPlayer = 5;
	public int selectedPlayer = 1;
	public GameObject SteffiPrefab;
	public GameObject UmpirePrefab;
	
	private void ActivateExtraMatchScreen() {
		extraMatchScreen.active = true;
	}
	
	private void ActivateUmpirePlayer() {
		GameObject.Find("UmpireCharacter").SendMessage("ActivateTransition");
	}
	
	private void Awake() {
		InitGame();
	}
	
	private void ChangeLevel() {
		Screen.lockCursor = false;
		// a match entered from the classic menu hands its results back to the menu's kept handler
		GameObject classicMenu = GameObject.Find("EventHandler");
		if(classicMenu != null) {
			MenuEventHandler menuHandler = classicMenu.GetComponent(typeof(MenuEventHandler)) as MenuEventHandler;
			menuHandler.wonMatch = GameManager.wonMatch;
			menuHandler.scoreTotals = GameManager.scoreTotals;
			menuHandler.matchTotal = GameManager.matchTotal;
			// After the rename, later Find("EventHandler") calls no longer match this object.
			classicMenu.name = "OldEventHandler";
			Application.LoadLevel("Menu");
			return;
		}
		Application.LoadLevel("PostGameMenu");
	}
	
	
	private void DeactivateExtraMatchScreen() {
		extraMatchScreen.active = false;
		HudPlayer extraHudPlayer = GameObject.Find("PlayerTwoHUD").GetComponent(typeof(HudPlayer)) as HudPlayer;
		// Switches the second HUD to choice 5 and to the name at playerNames[4], the same
		// one-based slot LoadPlayers uses.
		extraHudPlayer.ChangePlayer(5);
		extraHudPlayer.ChangePlayerName(GameManager.playerNames[4]);
	}
	
	private void DebugUpdate() {
		
	}
	
	private void InitGame() {
		LoadPlayers();
	}
	
	private void LoadPlayers() {
		selectedPlayer = GameManager.selectedPlayer;
		opponentPlayer = GameManager.opponentPlayer;
		
		// Player one stands at z -0.5 facing 0°, and player two at z 25 turned 180° to face it.
		Vector3 pos1 = new Vector3(0, -1f, -0.5f);
		Vector3 pos2 = new Vector3(0, -1f, 25f);
		
		Quaternion rot1 = new Quaternion();
		Quaternion rot2 = new Quaternion();
		rot1.eulerAngles = new Vector3(0, 0, 0);
		rot2.eulerAngles = new Vector3(0, 180, 0);
		
		// this isn't pretty, but will do for now... :p
		string p1Name = "";
		string p2Name = "";
		
		GameObject p1Prefab = null;
		GameObject p2Prefab = null;

		// A choice outside 1 to 5 leaves the prefab null, and Instantiate below then fails.
		switch(selectedPlayer) {
			case 1:
				p1Prefab = SteffiPrefab;
				break;
			case 2:
				p1Prefab = GabrielaPrefab;
				break;
			case 3:
				p1Prefab = JamesPrefab;
				break;
			case 4:
				p1Prefab = AndyPrefab;
				break;
			case 5:
				p1Prefab = UmpirePrefab;
				break;
		}
		
		switch(opponentPlayer) {
			case 1:
				p2Prefab = SteffiPrefab;
				break;
			case 2:
				p2Prefab = GabrielaPrefab;
				break;
			case 3:
				p2Prefab = JamesPrefab;
				break;
			case 4:
				p2Prefab = AndyPrefab;
				break;
			case 5:
				p2Prefab = UmpirePrefab;
				break;
		}
		
		p1Name = GameManager.playerName;
		// One-based, so opponent 3 is named from playerNames[2].
		p2Name = GameManager.playerNames[opponentPlayer - 1];
		
		GameObject player = (GameObject) Instantiate(p1Prefab, pos1, rot1);
		GameObject player2 = (GameObject) Instantiate(p2Prefab, pos2, rot2);
		
		Player script = player.GetComponent(typeof(Player)) as Player;
		Player script2 = player2.GetComponent(typeof(Player)) as Player;
		
		script.enabled = true;
			
		
		script2.enabled = true;
		
		script.originalRotation = rot1;
		script2.originalRotation = rot2;
		
		// Each side gets a z range on its own end: -4 to 11 for player one and 14 to 30 for player
		// two, with 11 to 14 belonging to neither.
		script.serveZPos = -0.25f;
		script.minZLimit = -4f;
		script.maxZLimit = 11f;
		
		script2.serveZPos  = 25.2f;
		script2.minZLimit = 14f;
		script2.maxZLimit = 30f;
		
		
		HudPlayer hudScript1 =  GameObject.Find("PlayerOneHUD").GetComponent(typeof(HudPlayer)) as HudPlayer;
		HudPlayer hudScript2 =  GameObject.Find("PlayerTwoHUD").GetComponent(typeof(HudPlayer)) as HudPlayer;
		
		hudScript1.ChangePlayer(selectedPlayer);
		hudScript2.ChangePlayer(opponentPlayer);
		
		hudScript1.ChangePlayerName(p1Name);
		hudScript2.ChangePlayerName(p2Name);
		
		// The opponent keeps its prefab's speed unless the game is multiplayer.
		script.maxMoveSpeed = 2.0f;
		if(multiplayerGame) {
			script2.maxMoveSpeed = 2.0f;
		}
		
		// Fixed names replace the "(Clone)" suffix Instantiate adds.
		player.name = "Player1";
		player2.name = "Player2";
		
		if(opponentPlayer == 5) {
			// With the umpire as opponent, the spawned copy has its head tracking disabled and a
			// zero rotation offset broadcast to all its children.
			Destroy(GameObject.Find("UmpireCharacter"));

			UmpireCharacter umpireScript = player2.GetComponent(typeof(UmpireCharacter)) as UmpireCharacter;
			umpireScript.enabled = false;

			Vector3 headRot = new Vector3(0,0,0);
			player2.gameObject.BroadcastMessage("SetRotationOffset", headRot);
			
			Umpire.StartNewMatch();
		}
		
		// As player one, the umpire only loses head tracking. The scene umpire stays, and no new
		// Umpire match starts.
		if(selectedPlayer == 5) {
			UmpireCharacter umpireScript = player.GetComponent(typeof(UmpireCharacter)) as UmpireCharacter;
			umpireScript.enabled = false;
		}
	}
	
	// Use this for initialization
	private void Start () {
		// Cached here for WinMatch, so WinMatch must not run before Start.
		cameraScript = Camera.main.gameObject.GetComponent(typeof(TennisCameraScript)) as TennisCameraScript;
		SoundManager.EnableSounds();
		extraMatchScreen.active = false;
	}
	
	// Update is called once per frame
	private void Update () {
		
	}
	
	public void WinMatch(bool playerWon, bool flawlessVictory) {
		float camZoomAmount;
		// A win always zooms 0.8. A loss depends on the character, e.g. 2 gives 1.5, and an
		// unknown choice gives 0.
		switch(selectedPlayer) {
			case 1:
				camZoomAmount = playerWon == true ? 0.8f : 0.8f;
				break;
			case 2:
				camZoomAmount = playerWon == true ? 0.8f : 1.5f;
				break;
			case 3:
				camZoomAmount = playerWon == true ? 0.8f : 0.8f;
				break;
			case 4:
				camZoomAmount = playerWon == true ? 0.8f : 1f;
				break;
			case 5:
				camZoomAmount = playerWon == true ? 0.8f : 1f;
				break;
			default:
				camZoomAmount = 0f;
				break;
		}
		
		if(playerWon) {
			SoundManager.PlayWinApplause(4.0f);
			SoundManager.PlaySound("win", 0.25f);
		} else {
			SoundManager.PlaySound("breath", 1.0f);
			SoundManager.PlaySoundDelay("boo", 0.8f);
			SoundManager.PlaySoundDelay("lose", 1.5f);
		}
		
		cameraScript.ZoomToPlayer(camZoomAmount);
		// The extra match follows only a flawless win on RedGravel. The umpire transition runs at
		// 1.5 s, and the screen shows from 2 s to 3.5 s. Otherwise the fade starts at 1.9 s and
		// the level changes at 4.5 s.
		if(playerWon && flawlessVictory && GameManager.currentCourt == (int) GameManager.courts.RedGravel) {
			// load extra match!
			GameManager.currentCourt ++;
			
			Invoke("ActivateExtraMatchScreen", 2f);
			Invoke("DeactivateExtraMatchScreen", 3.5f);
			Invoke("ActivateUmpirePlayer", 1.5f);
		} else {
			cameraScript.fadeSpeed = 0.3f;
			cameraScript.FadeOutWithDelay(1.9f);
			Invoke("ChangeLevel", 4.5f);
		}
		
		
		// All the calls above are delayed, so ChangeLevel reads wonMatch only after this line has
		// set it.
		GameManager.wonMatch = playerWon;
		GameManager.CalculateTotalScore();
	}
}
