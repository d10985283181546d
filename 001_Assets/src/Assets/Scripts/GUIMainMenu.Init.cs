/*
 * Lays out the main menu's rectangles for the current screen before it is drawn: the menu, border,
 * logo, three buttons and message box get their places and the start and end x of their slides,
 * and the wipe speeds are set. In the default screen every inspector position is multiplied by the
 * current resolution over menuResolution, while in full screen the FS positions are used as given;
 * sizes are scaled in both.
 */
using UnityEngine;

public partial class GUIMainMenu : MonoBehaviour {

	private void Init () {
		// With a 640x480 menuResolution and a 1280x960 screen, resScale is (2, 2), so a logo set
		// at (150, 30) lands at (300, 60) at twice its texture size.
		Vector2 resScale = new Vector2 (FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
		menuRect = new Rect (menuRect.x, 0, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height);
		menuOriginalXPosition = 0;
		backgroundBorderRect = new Rect (0, 0, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height);

		// full screen has its own positions, the default screen scales the menu's
		Vector2 logoPos = FullScreenHandler.fullscreen ? logoPositionFS : new Vector2 (logoPosition.x * resScale.x, logoPosition.y * resScale.y);
		logoRect = new Rect (logoPos.x, logoPos.y, logoImage.width * resScale.x, logoImage.height * resScale.y);
		logoOriginalXPosition = logoRect.x;

		Vector2[] positions = FullScreenHandler.fullscreen ? new Vector2[] {button1PositionFS, button2PositionFS, button3PositionFS} :
			new Vector2[] {new Vector2 (button1Position.x * resScale.x, button1Position.y * resScale.y), new Vector2 (button2Position.x * resScale.x, button2Position.y * resScale.y),
				new Vector2 (button3Position.x * resScale.x, button3Position.y * resScale.y)};
		// Index 0 stays unused so button numbers 1 to 3 index the arrays directly.
		buttonRects = new Rect[4];
		for (int i = 1; i <= 3; i++) {
			buttonRects [i] = new Rect (positions [i - 1].x, positions [i - 1].y, buttonStyle.normal.background.width * resScale.x, buttonStyle.normal.background.height * resScale.y);
		}
		// Only button 1's x is kept as the slide's start, so the buttons are expected to share one
		// x.
		buttonOriginalXPosition = buttonRects [1].x;
		buttonTargetXPosition = buttonOriginalXPosition - buttonAnimationMaxOffset;
		canAnimateButton = new bool[4];
		mouseOverButton = new bool[4];

		// the message box comes in from the right the first time the menu shows
		messageBoxOriginalXPosition = FullScreenHandler.currentResolution.width + 10;
		// Centred horizontally: a 640-wide screen and a 400-wide box give a target x of 120.
		messageBoxTargetXPosition = (FullScreenHandler.currentResolution.width - messageBoxRect.width) / 2;
		messageBoxRect.x = messageBoxOriginalXPosition;
		messageBoxActive = !GameManager.showedInitialMessage;

		buildSpeed = 5;
		normalWipeSpeed = 1000;
		startWipeInSpeed = 5000;
	}

	private void HandleNormalState () {
		AnimateButtonHover ();
	}
}
