/*
 * Lets the player pick one of four characters and type a name. BuildMenu draws the buttons, the
 * hovered character's name and the typed name, all scaled from menuResolution, and acts on clicks
 * only in the Normal state. HandleNormalState edits the name and blinks a cursor after it. Init
 * empties both texts; the screen switches only re-fit menuRect.
 */
using UnityEngine;

public partial class GUICharacterSelection : MonoBehaviour {
	
	private void BuildMenu () {
		GUI.BeginGroup(menuRect);
			Rect finalRect0 = new Rect(0.0f, 0.0f, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height);
			GUI.DrawTexture(finalRect0, backgroundImage);
			
			// the styles stand for the players 2, 4, 1 and 3
			PlayerButton(button1Position, player1ButtonStyle, 2);
			PlayerButton(button2Position, player2ButtonStyle, 4);
			PlayerButton(button3Position, player3ButtonStyle, 1);
			PlayerButton(button4Position, player4ButtonStyle, 3);
			
			Vector2 relative = new Vector2(FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
			Rect nameRect = new Rect(characterNamePosition.x * relative.x, characterNamePosition.y * relative.y, 200.0f * relative.x, 30.0f * relative.y);
			GUI.Label(nameRect, characterName, characterNameStyle);
			
			Rect inputRect = new Rect(playerInputPosition.x * relative.x, playerInputPosition.y * relative.y, 200.0f * relative.x, 30.0f * relative.y);
			GUI.Label(inputRect, "Your name: " + playerInputString, playerInputStyle);
			
			// The button is drawn in every state; only a click in the Normal state is acted on.
			if(GUI.Button(PlayerButtonRect(backButtonPosition, backButtonStyle), "Back", backButtonStyle) && currentState == States.Normal){
				menuManager.SendMessage("PlayerSelectBackPressed");
			}
		GUI.EndGroup();
	}
	
	// a player's button: his name while the mouse is over it, his selection when it is clicked
	private void PlayerButton (Vector2 position, GUIStyle style, int player) {
		Rect buttonArea = PlayerButtonRect(position, style);
		// Event.current.mousePosition is in the group's coordinates, the same space as the button
		// rect; player numbers start at 1, so player 4 reads playerNames[3].
		if(currentState == States.Normal && buttonArea.Contains(Event.current.mousePosition)){
			characterName = GameManager.playerNames[player - 1];
		}
		if(GUI.Button(buttonArea, GameManager.playerNames[player - 1], style) && currentState == States.Normal){
			SelectPlayer(player);
		}
	}
	
	private Rect PlayerButtonRect (Vector2 position, GUIStyle style) {
		Vector2 relative = new Vector2(FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
		return new Rect(position.x * relative.x, position.y * relative.y, style.normal.background.width * relative.x, style.normal.background.height * relative.y);
	}
	
	// typing the name, with a blinking cursor at its end
	private void HandleNormalState () {
		// While the cursor is shown, the text ends with the '|' added by the last call; removing
		// it first keeps it out of the name and lets backspace reach real letters.
		if(blinkOn){
			playerInputString = playerInputString.Remove(playerInputString.Length - 1, 1);
		}
		foreach(char c in Input.inputString){
			if(c == '\b'){
				if(playerInputString.Length > 0){
					playerInputString = playerInputString.Remove(playerInputString.Length - 1, 1);
				}
			}else if(!char.IsControl(c) && playerInputString.Length < 10){
				playerInputString += c;
			}
		}
		blinkCounter += Time.deltaTime;
		// With blinkTime 0.5 the cursor is on for half a second and off for half; the counter
		// restarts at zero, dropping any overshoot.
		if(blinkCounter > blinkTime){
			blinkCounter = 0.0f;
			blinkOn = !blinkOn;
		}
		if(blinkOn){
			playerInputString += "|";
		}
		
		// Blanked on each call, it shows again only when PlayerButton finds the mouse over a
		// button.
		characterName = "";
	}
	
	private void Init () {
		menuRect = new Rect(menuRect.x, 0.0f, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height);
		menuOriginalXPosition = 0.0f;
		normalWipeSpeed = 1000.0f;
		startWipeInSpeed = 5000.0f;
		playerInputString = "";
		characterName = "";
		blinkTime = 0.5f;
		blinkOn = false;
	}
	
	private void SwitchToFullScreen () {
		// Only the menu size follows the new resolution; the typed name and cursor survive, unlike
		// with Init.
		menuRect = new Rect(menuRect.x, 0.0f, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height);
	}
	
	private void SwitchToDefaultScreen () {
		SwitchToFullScreen();
	}
}
