/*
 * Init fits the loading view to the screen and restarts it transparent, fading in, in the Normal
 * state.
 */
using UnityEngine;

public partial class GUILoading : MonoBehaviour{
	private void Init () {
		menuRect = new Rect(0.0f, 0.0f, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height);
		menuOriginalXPosition = menuRect.x;
		fadeSpeed = 1.0f;
		splashTime = 1.0f;
		currentAlpha = 0.0f;
		fadingIn = true;
		currentState = States.Normal;
	}
}
