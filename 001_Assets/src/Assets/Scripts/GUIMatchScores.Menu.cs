/*
 * Shows six score rows and a Continue button that sends triggeredEvent to menuManager. Awake makes
 * the array, and BuildMenu draws it on each GUI pass, scaled from menuResolution to the current
 * resolution. Init lays out the screen, its wipe speeds and the button, which moves only when Init
 * runs again through SwitchScreen.
 */
using UnityEngine;

public partial class GUIMatchScores : MonoBehaviour {

	private static string[] scoreNames = {"Match", "Points won", "Shot quality", "Service", "Super shots", "Match total"};

	// scores must be there before PostGameEventHandler's Start sends SetScores
	private void Awake () {
		scores = new int[6];
	}

	private void BuildMenu () {
		GUI.BeginGroup(menuRect);
		GUI.DrawTexture(new Rect(0, 0, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height), backgroundImage);
		Vector2 resScale = new Vector2(FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
		// Rows and names are fixed at six, so scores and scoreNames must both hold six entries.
		// Row i lies i label heights below labelRect: with y 100 and height 30, row 2 starts at
		// 160 before scaling.
		for(int i = 0; i < 6; i++){
			Rect lineRect = new Rect(labelRect.x * resScale.x, (labelRect.y + i * labelRect.height) * resScale.y, labelRect.width * resScale.x, labelRect.height * resScale.y);
			GUI.Label(lineRect, scoreNames[i] + ": " + scores[i], labelStyle);
		}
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

	private void SwitchScreen () {
		Init();
	}
}
