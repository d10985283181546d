/*
 * Init fits the challenges menu to the current resolution and sets its wipe speeds and the two
 * challenge descriptions; going full screen repeats it.
 */
using UnityEngine;

public partial class GUIChallengesMenu : MonoBehaviour {
	
	private void Init () {
		menuRect = new Rect(menuRect.x, 0.0f, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height);
		menuOriginalXPosition = 0.0f;
		normalWipeSpeed = 1000.0f;
		startWipeInSpeed = 5000.0f;
		text1 = "Invaders: hit the invaders before they reach the net.";
		text2 = "Targets: hit the targets on the court before the time runs out.";
	}
	
	private void SwitchToFullScreen () {
		Init();
	}
}
