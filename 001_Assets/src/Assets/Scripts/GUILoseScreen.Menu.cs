/*
 * Draws the lose screen inside menuRect, so every rect is relative to it. It shows the background
 * and the label, with Try again and Main menu buttons that send LoseMatchTryAgain and
 * LoseMatchContinue to menuManager, and, while showSubmit is set, a Submit button that hands the
 * tournament total to the portal. Init re-fits the screen and its wipe speeds, and SwitchScreen
 * only repeats it.
 */
using UnityEngine;

public partial class GUILoseScreen : MonoBehaviour {

	private void BuildMenu () {
		GUI.BeginGroup(menuRect);
		GUI.DrawTexture(new Rect(0, 0, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height), backgroundImage);
		GUI.Label(labelRect, labelText, labelStyle);
		// Button positions and texture sizes are in menuResolution units: at twice that resolution
		// resScale is (2, 2) and each button doubles.
		Vector2 resScale = new Vector2(FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
		Rect tryAgainRect = new Rect(tryAgainButtonPosition.x * resScale.x, tryAgainButtonPosition.y * resScale.y, tryAgainButtonStyle.normal.background.width * resScale.x, tryAgainButtonStyle.normal.background.height * resScale.y);
		if(GUI.Button(tryAgainRect, "Try again", tryAgainButtonStyle)){
			menuManager.SendMessage("LoseMatchTryAgain");
		}
		buttonRect = new Rect(mainMenuButtonPosition.x * resScale.x, mainMenuButtonPosition.y * resScale.y, mainMenuButtonStyle.normal.background.width * resScale.x, mainMenuButtonStyle.normal.background.height * resScale.y);
		if(GUI.Button(buttonRect, "Main menu", mainMenuButtonStyle)){
			menuManager.SendMessage("LoseMatchContinue");
		}
		if(showSubmit){
			// Submit sits one and a half button heights above Main menu, leaving half a height
			// between them.
			Rect submitRect = new Rect(buttonRect.x, buttonRect.y - buttonRect.height * 1.5f, buttonRect.width, buttonRect.height);
			if(GUI.Button(submitRect, "Submit", scoreButtonStyle)){
				GUIScoreContinueScreen.SubmitTournamentTotal();
			}
		}
		GUI.EndGroup();
	}

	private void Init () {
		menuRect = new Rect(menuRect.x, 0, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height);
		menuOriginalXPosition = 0;
		normalWipeSpeed = 1000;
		startWipeInSpeed = 5000;
		// shown in a game's own level (the challenges' results), it is up as soon as it is active
		if(inGameLose){
			currentState = State.Normal;
		}
	}

	private void SwitchScreen () {
		Init();
	}
}
