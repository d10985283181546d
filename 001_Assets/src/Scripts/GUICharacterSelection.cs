/*
 * Runs a character selection screen laid out in menuResolution coordinates and scaled to the
 * current screen. It slides in and out through the same Update state machine as the other menus.
 * SelectPlayer highlights the chosen character and plays its sound. One second later,
 * SendSelection passes the character number and the entered name to menuManager. OnGUI draws in
 * Normal and PlayerSelected and draws nothing when Disabled.
 */
using UnityEngine;
using System.Collections;

public partial class GUICharacterSelection : MonoBehaviour {
	public Vector2 backButtonPosition;
	
	public GUIStyle backButtonStyle;
	
	public Texture backgroundImage;
	private float blinkCounter;
	private bool blinkOn;
	private float blinkTime;
	private bool buildMenu;
	
	public Vector2 button1Position;
	
	public Vector2 button2Position;
	
	public Vector2 button3Position;
	
	public Vector2 button4Position;
	
	private Rect buttonRect;
	private string characterName;
	
	public Vector2 characterNamePosition;
	
	public GUIStyle characterNameStyle;
	
	public Vector2 continueButtonPosition;
	
	public GUIStyle continueButtonStyle;
	
	private States currentState;
	private float currentWipeSpeed;
	
	public GameObject menuManager;
	private float menuOriginalXPosition;
	private Rect menuRect;
	
	public Vector2 menuResolution;
	private float normalWipeSpeed;
	
	public GUIStyle player1ButtonStyle;
	public GUIStyle player2ButtonStyle;
	public GUIStyle player3ButtonStyle;
	public GUIStyle player4ButtonStyle;
	
	public Vector2 playerInputPosition;
	private string playerInputString;
	public GUIStyle playerInputStyle;
	
	private int selectedPlayer;
	private float startWipeInSpeed;
	private void Disable () {
		currentState = States.Disabled;
	}
	
	private void Enable () {
	}
	
	private void HandleBuilding () {
	}
	
	private void HandleWipingIn () {
		Vector2 relative = new Vector2(FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
		if(menuRect.x > menuOriginalXPosition){
			currentWipeSpeed *= 1.0f - Time.deltaTime *3.5f;
			if(currentWipeSpeed < 100.0f){
				currentWipeSpeed = 100.0f;
			}
			// The step is multiplied by the width ratio here, on top of the ratio already in
			// WipeIn's start speed. So at double width the floor of 100 moves the menu 200 pixels
			// per second.
			menuRect.x -= currentWipeSpeed * relative.x * Time.deltaTime;
		}else{
			menuRect.x = menuOriginalXPosition;
			currentState = States.Normal;
		}
	}
	
	private void HandleWipingOut () {
		if(menuRect.x > FullScreenHandler.currentResolution.width * -1){
			// Each frame the speed grows by a factor of (1 + 8 * deltaTime) until the menu is a
			// full width past the left edge. The state is left as WipingOut.
			currentWipeSpeed *= 1.0f + Time.deltaTime * 8.0f;
			menuRect.x -= currentWipeSpeed * Time.deltaTime;
		}
	}
	
	private void OnGUI () {
		// Normal and PlayerSelected turn drawing on, and Disabled returns before drawing. Any
		// other state draws only if buildMenu was set earlier.
		switch(currentState){
			case States.Normal:
				HandleNormalState();
				buildMenu = true;
				break;
			
			case States.PlayerSelected:
				buildMenu = true;
				break;
			
			case States.Disabled:
				return;
		}
		if(buildMenu){
			BuildMenu();
		}
	}
	
	/// <summary>
	/// playerNumber 1, 2, 3 and 4 correspond to player3ButtonStyle, player1ButtonStyle,
	/// player4ButtonStyle and player2ButtonStyle respectively.
	/// </summary>
	private void SelectPlayer (int playerNumber) {
		selectedPlayer = playerNumber;
		// Each unselected button gets its normal image as its hover image, so hovering over it no
		// longer changes its look.
		if(selectedPlayer != 1){
			player3ButtonStyle.hover.background = player3ButtonStyle.normal.background;
			
		}
		if(selectedPlayer != 2){
			player1ButtonStyle.hover.background = player1ButtonStyle.normal.background;
			
		}
		if(selectedPlayer != 3){
			player4ButtonStyle.hover.background = player4ButtonStyle.normal.background;
		}
		if(selectedPlayer != 4){
			player2ButtonStyle.hover.background = player2ButtonStyle.normal.background;
		}
		// The selected button's hover image was left untouched above, and copying it into normal
		// keeps that button highlighted without the mouse over it.
		if(selectedPlayer == 1){
			player3ButtonStyle.normal.background = player3ButtonStyle.hover.background;
		}
		if(selectedPlayer == 2){
			player1ButtonStyle.normal.background = player1ButtonStyle.hover.background;
		}
		if(selectedPlayer == 3){
			player4ButtonStyle.normal.background = player4ButtonStyle.hover.background;
		}
		if(selectedPlayer == 4){
			player2ButtonStyle.normal.background = player2ButtonStyle.hover.background;
		}
		if(selectedPlayer == 1){
			MenuSoundManager.PlaySound("Velnefen");
		}
		if(selectedPlayer == 2){
			MenuSoundManager.PlaySound("Eltator");
		}
		if(selectedPlayer == 3){
			MenuSoundManager.PlaySound("Solbetec");
		}
		if(selectedPlayer == 4){
			MenuSoundManager.PlaySound("Bramedor");
		}
		// The result is sent one second after the sound starts. PlayerSelected keeps the menu
		// drawn, but OnGUI no longer calls HandleNormalState.
		Invoke("SendSelection", 1.0f);
		currentState = States.PlayerSelected;
	}
	
	private void SendSelection () {
		
		// When blinkOn is set, the last character of the input is removed before sending.
		if(blinkOn){
		playerInputString = playerInputString.Remove(playerInputString.Length - 1, 1);
		}
		// An empty name falls back to the stored name for the selected character; selectedPlayer 1
		// to 4 reads playerNames[0] to [3].
		if(playerInputString.Length == 0){
			playerInputString = GameManager.playerNames[selectedPlayer - 1];
		}
		// The receiver gets an ArrayList holding the character number (int) first and the name
		// (string) second, and must read them in that order.
		ArrayList sendArray = new ArrayList();
		
		sendArray.Add(selectedPlayer);
		sendArray.Add(playerInputString);
		menuManager.SendMessage("CharacterSelectionContinue", sendArray);
	}
	
	private void Start () {
		Init();
		FullScreenHandler fsHandler = GameObject.Find("FullScreenHandler").GetComponent(typeof(FullScreenHandler)) as FullScreenHandler;
		fsHandler.OnFullScreen += SwitchToFullScreen;
		fsHandler.OnDefaultScreen += SwitchToDefaultScreen;
	}
	
	private void Update () {
		switch(currentState){
			case States.Building:
				HandleBuilding();
				break;
			
			case States.WipingIn:
				HandleWipingIn();
				buildMenu = true;
				break;
			
			case States.WipingOut:
				HandleWipingOut();
				buildMenu = true;
				break;
		}
	}
	
	private void WipeIn () {
		// Calls made while already wiping in are ignored. Otherwise the menu restarts at the right
		// edge with a start speed scaled by the width ratio.
		if(currentState != States.WipingIn){
			Vector2 relative = new Vector2(FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
			menuRect.x = FullScreenHandler.currentResolution.width;
		
			currentState = States.WipingIn;
			currentWipeSpeed = startWipeInSpeed * relative.x;
		}
	}
	
	private void WipeInDelay (float delay) {
		// Invoke looks up WipeIn by name, so the delay breaks if that method is renamed.
		Invoke("WipeIn", delay);
	}
	
	private void WipeOut() {
		if(currentState != States.WipingOut){
			currentWipeSpeed = normalWipeSpeed;
			currentState = States.WipingOut;
		}
	}
	
	private enum States {
		None,
		Building,
		WipingIn,
		WipingOut,
		Normal,
		PlayerSelected,
		Disabled
	}
}
