/*
 * Draws a message and a Continue button that sends triggeredEvent to menuManager, and, while
 * showSubmit is set, a Submit button above it. The static helpers reach the portal connection on
 * the CalreVoBackEnd object, looking it up on each call, so other screens can also submit the
 * tournament total or end the portal game. Init fits the screen, the wipe speeds and the Continue
 * button to the current resolution.
 */
using UnityEngine;

public partial class GUIScoreContinueScreen : MonoBehaviour {

	private void BuildMenu () {
		GUI.BeginGroup(menuRect);
		GUI.DrawTexture(new Rect(0, 0, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height), backgroundImage);
		GUI.Label(labelRect, labelText, labelStyle);
		if(GUI.Button(buttonRect, "Continue", continueButtonStyle)){
			menuManager.SendMessage(triggeredEvent);
		}
		if(showSubmit){
			Rect submitRect = new Rect(buttonRect.x, buttonRect.y - buttonRect.height * 1.5f, buttonRect.width, buttonRect.height);
			if(GUI.Button(submitRect, "Submit", submitButtonStyle)){
				SubmitTournamentTotal();
			}
		}
		GUI.EndGroup();
	}

	// the portal's connection, kept by the back end
	private static CalreVoConnection Portal () {
		// If no object of that name is in the scene, Find gives null and GetComponent throws.
		return GameObject.Find("CalreVoBackEnd").GetComponent(typeof(CalreVoConnection)) as CalreVoConnection;
	}

	// hands the tournament total to the portal
	public static void SubmitTournamentTotal () {
		CalreVoConnection portal = Portal();
		portal.SetScore(GameManager.tournamentTotal);
		portal.SubmitScore();
	}

	// tells the portal that the game is over for the player
	public static void EndPortalGame () {
		Portal().EndGame();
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
