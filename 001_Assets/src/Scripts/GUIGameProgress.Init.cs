/*
 * Init fits the progress screen to the current resolution and lays out the arrow and the rising
 * column of opponent faces in menuResolution units.
 */
using UnityEngine;

public partial class GUIGameProgress : MonoBehaviour {
	
	private void Init () {
		Vector2 relative = new Vector2(FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
		menuRect = new Rect(menuRect.x, 0.0f, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height);
		menuOriginalXPosition = 0.0f;
		normalWipeSpeed = 1000.0f;
		startWipeInSpeed = 5000.0f;
		
		arrowRect = new Rect(arrowPosition.x * relative.x, arrowPosition.y * relative.y, sideArrow.width * relative.x, sideArrow.height * relative.y);
		arrowOriginalXPosition = arrowRect.x;
		// The arrow's lowest x lies 10 design units left of where it is placed, and its speed is
		// negative, that is, leftward.
		arrowMinXPosition = arrowRect.x - 10.0f * relative.x;
		arrowAnimationSpeed = -20.0f * relative.x;
		
		// the column of faces rises from below the screen until the current court's opponent (the cup for court 4) is at the arrow
		float faceHeight = playerFaces[0].height * relative.y;
		float cupHeight = cupTexture.height * relative.y;
		opponentFacesStartY = FullScreenHandler.currentResolution.height;
		opponentFacesEndY = new float[4];
		for(int court = 1; court <= 3; court++){
			// Each earlier court stops one face higher: with the arrow at 300, a 60-high cup and
			// 50-high faces, courts 1 to 3 end at 140, 190 and 240, and court 4 ends at 300.
			opponentFacesEndY[court - 1] = arrowRect.y - cupHeight - faceHeight * (3 - court);
		}
		opponentFacesEndY[3] = arrowRect.y;
	}
	
	private void SwitchToFullScreen () {
		Init();
	}
	
	private void SwitchToDefaultScreen () {
		Init();
	}
}
