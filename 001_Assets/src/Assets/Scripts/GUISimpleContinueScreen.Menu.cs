/*
 * Draws a background, a message and a Continue button that sends triggeredEvent to menuManager.
 * Init fits the screen and its wipe speeds to the current resolution. It also places the button by
 * scaling its design position and texture size from menuResolution, so the button stays where it
 * is until Init runs again.
 */
using UnityEngine;

public partial class GUISimpleContinueScreen : MonoBehaviour {

	private void BuildMenu () {
		GUI.BeginGroup(menuRect);
		GUI.DrawTexture(new Rect(0, 0, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height), backgroundImage);
		GUI.Label(labelRect, labelText, labelStyle);
		if(GUI.Button(buttonRect, "Continue", continueButtonStyle)){
			menuManager.SendMessage(triggeredEvent);
		}
		GUI.EndGroup();
	}

	private void Init () {
		Vector2 resScale = new Vector2(FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
		menuRect = new Rect(menuRect.x, 0, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height);
		menuOriginalXPosition = 0;
		normalWipeSpeed = 1000;
		startWipeInSpeed = 5000;
		buttonRect = new Rect(continueButtonPosition.x * resScale.x, continueButtonPosition.y * resScale.y, continueButtonStyle.normal.background.width * resScale.x, continueButtonStyle.normal.background.height * resScale.y);
	}
}
