/*
 * Runs the main menu's three level buttons, logo, message box and border through a state machine.
 * Start sets up the layout, parks the logo and buttons beyond the right edge and sets buildStep to
 * 1. Enable then starts Building, where the menu fades in and the logo and buttons slide in one
 * after another until the state is Normal. In Normal, HandleMessageBox slides the message box in
 * or out and locks or unlocks the buttons. OnGUI draws everything inside menuRect unless the state
 * is Disabled. A button shows a streaming percentage until its level is loaded, and clicks are
 * passed to menuManager by SendMessage.
 */
using UnityEngine;

public partial class GUIMainMenu : MonoBehaviour {
	public Texture backgroundBorderImage;
	private Rect backgroundBorderRect;
	public Texture backgroundImage;
	public Texture backgroundImageFS;
	private float buildSpeed;
	private int buildStep = 0;
	public Vector2 button1Position;
	public Vector2 button2Position;
	public Vector2 button3Position;
	public float buttonAnimationMaxOffset = 9;
	public float buttonAnimationSpeed = 16f;
	public GUIStyle buttonDisabledStyle;
	/// <summary>
	/// Indexed 1 to 3, one slot per button; the loops here skip slot 0.
	/// </summary>
	private bool[] buttonEnabled = new bool[4];
	private float buttonOriginalXPosition;
	private Rect[] buttonRects;
	public GUIStyle buttonStyle;
	private float buttonTargetXPosition;
	private bool[] canAnimateButton;
	private float currentAlpha = 0;
	private GUIStyle currentButtonStyle;
	private State currentState = State.None;
	private float currentWipeSpeed;
	private float fadeInSpeed = 3;
	public Texture logoImage;
	private float logoOriginalXPosition;
	public Vector2 logoPosition;
	private Rect logoRect;
	public GameObject menuManager;
	private float menuOriginalXPosition;
	private Rect menuRect;
	public Vector2 menuResolution = new Vector2(640, 480);
	private bool messageBoxActive = false;
	private float messageBoxOriginalXPosition;
	public Rect messageBoxRect;
	private float messageBoxTargetXPosition;
	public GUIStyle messageBoxTextStyle;
	public string messageText = "";
	private bool[] mouseOverButton;
	private float normalWipeSpeed;
	private float startWipeInSpeed;
	public Vector2 logoPositionFS;

	private Texture currentBackground;
	private Rect currentLogoPos = new Rect ();
	private Rect currentBackgroundBorder = new Rect ();
	public Vector2 button1PositionFS;
	public Vector2 button2PositionFS;
	public Vector2 button3PositionFS;

	private enum State {
		None,
		Building,
		WipingIn,
		WipingOut,
		Normal,
		Disabled
	}


	/// <summary>
	/// Clamps each button between buttonTargetXPosition (hovered) and buttonOriginalXPosition, then
	/// moves it buttonAnimationSpeed * deltaTime toward the target while hovered or back while not.
	/// At speed 16 and deltaTime 0.02 that is 0.32 px per frame. The clamp comes before the move,
	/// so an overshoot lasts one frame.
	/// </summary>
	private void AnimateButtonHover () {
		for (int i = 1; i <= 3; i++) {		
			if (buttonRects [i].x < buttonTargetXPosition)
				buttonRects [i].x = buttonTargetXPosition;
			if (buttonRects [i].x > buttonOriginalXPosition)
				buttonRects [i].x = buttonOriginalXPosition;

			if (canAnimateButton [i]) {		
				if (mouseOverButton [i]) {
					if (buttonRects [i].x > buttonTargetXPosition)
						buttonRects [i].x -= buttonAnimationSpeed * Time.deltaTime;
				} else {
					if (buttonRects [i].x < buttonOriginalXPosition)
						buttonRects [i].x += buttonAnimationSpeed * Time.deltaTime;
				}
			}
		}
	}

	private void BuildMenu () {
		// GUI.color alpha applies to everything drawn after it, so currentAlpha fades the whole
		// menu, border included.
		Color alphaChange = GUI.color;
		alphaChange.a = currentAlpha;
		GUI.color = alphaChange;
		// Rects inside the group are relative to menuRect, so changing menuRect.x slides the whole
		// menu.
		GUI.BeginGroup (menuRect);

		Rect backgroundPosition = new Rect (0, 0, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height );
		GUI.DrawTexture (backgroundPosition, backgroundImage);
		GUI.DrawTexture (logoRect, logoImage);

		string buttonText = "Warm-Up";
		// Progress runs from 0 to 1, and the button is live only at exactly 1 with buttonEnabled
		// set. At 0.456 the label reads "Warm-Up - 45%". A fully loaded level with buttonEnabled
		// false shows the disabled style with no percentage.
		float tutLevelProgress = Application.GetStreamProgressForLevel ("Tutorial");		
		if (tutLevelProgress == 1 && buttonEnabled [1]) {
			currentButtonStyle = buttonStyle;
			canAnimateButton [1] = true;
		} else {
			if (tutLevelProgress < 1)
				buttonText += " - " + Mathf.Floor (tutLevelProgress * 100) + "%";
			currentButtonStyle = buttonDisabledStyle;
			canAnimateButton [1] = false;
		}
		if (GUI.Button (buttonRects [1], buttonText, currentButtonStyle)) {
			menuManager.SendMessage ("TutorialButtonPressed");
		}

		buttonText = "Play Tournament";
		float level1Progress = Application.GetStreamProgressForLevel ("Level1");
		if (level1Progress == 1 && buttonEnabled [2]) {
			currentButtonStyle = buttonStyle;
			canAnimateButton [2] = true;
		} else {
			if (level1Progress < 1)
				buttonText += " - " + Mathf.Floor (level1Progress * 100) + "%";
			currentButtonStyle = buttonDisabledStyle;
			canAnimateButton [2] = false;
		}
		if (GUI.Button (buttonRects [2], buttonText, currentButtonStyle)) {
			menuManager.SendMessage ("MainMenuPlayButtonPressed");
		}

		buttonText = "Challenges";
		// Each minigame counts for half, so the sum reaches 1 only when both are streamed.
		// Progress of 1.0 and 0.5 gives 0.5 + 0.25 = 0.75, shown as "Challenges - 75%".
		float minigame1Progress = Application.GetStreamProgressForLevel ("Minigame1")/2;
		float minigame2Progress = Application.GetStreamProgressForLevel ("Minigame2")/2;
		if (((minigame1Progress + minigame2Progress) == 1) && buttonEnabled [3]) {
			currentButtonStyle = buttonStyle;
			canAnimateButton [3] = true;
		} else {
			if (minigame1Progress + minigame2Progress < 1)
				buttonText += " - " + Mathf.Floor ((minigame1Progress + minigame2Progress) * 100) + "%";
			currentButtonStyle = buttonDisabledStyle;
			canAnimateButton [3] = false;
		}
		if (GUI.Button (buttonRects [3], buttonText, currentButtonStyle)) {
			menuManager.SendMessage ("ChallengesButtonPressed");
		}

		// Inside a GUI group Event.current.mousePosition is in group-local coordinates, matching
		// buttonRects.
		for (int i = 1; i <= 3; i++) {
			if (buttonRects [i].Contains (Event.current.mousePosition)) {
				mouseOverButton [i] = true;
			} else {
				mouseOverButton [i] = false;
			}
		}

		// The message box is drawn as a button; clicking it clears messageBoxActive, and
		// HandleMessageBox then slides it away and unlocks the buttons.
		if (GUI.Button (messageBoxRect, messageText, messageBoxTextStyle)) {
			messageBoxActive = false;
		}

		// Drawn last so the border lies over the buttons and the message box.
		GUI.DrawTexture (backgroundBorderRect, backgroundBorderImage);

		GUI.EndGroup ();
	}

	private void Disable () {
		currentState = State.Disabled;
    }

	/// <summary>
	/// Building only advances when buildStep is at least 1; with buildStep 0 nothing moves and the
	/// state stays Building.
	/// </summary>
	private void Enable() {
		currentState = State.Building;
	}

	/// <summary>
	/// The stages add up: each new stage keeps the earlier animations running. Each Lerp aims 10
	/// (20 for the last button) past the resting x so the eased motion crosses it rather than
	/// creeping up on it, and the clamps below stop it there. A button at 700 with rest 500 and
	/// buildSpeed * deltaTime = 0.1 moves to 700 + (490 - 700) * 0.1 = 679.
	/// </summary>
	private void HandleBuilding() {
		if (buildStep >= 1) {
			if (currentAlpha < 1f)
				currentAlpha += Time.deltaTime * fadeInSpeed;
		}
		if (buildStep >= 2) {
			if (Mathf.Abs (logoRect.x - logoOriginalXPosition) > 0.01f)
				logoRect.x = Mathf.Lerp (logoRect.x, logoOriginalXPosition - 10, Time.deltaTime * buildSpeed);
		}
		if (buildStep >= 3) {
			if (Mathf.Abs (buttonRects [1].x - buttonOriginalXPosition) > 0.01f)
				buttonRects [1].x = Mathf.Lerp (buttonRects [1].x, buttonOriginalXPosition - 10, Time.deltaTime * buildSpeed);
		}
		if (buildStep >= 4) {
			if (Mathf.Abs (buttonRects [2].x - buttonOriginalXPosition) > 0.01f)
				buttonRects [2].x = Mathf.Lerp (buttonRects [2].x, buttonOriginalXPosition - 10, Time.deltaTime * buildSpeed);
		}
		if (buildStep >= 5) {
			if (Mathf.Abs (buttonRects [3].x - buttonOriginalXPosition) > 0.01f)
				buttonRects [3].x = Mathf.Lerp (buttonRects [3].x, buttonOriginalXPosition - 20, Time.deltaTime * buildSpeed);
		}

		// A stage starts once the stage before is close enough: alpha above 0.8, logo within 100,
		// first and second buttons within 80. The third button within 2 snaps into place and ends
		// Building.
		if (buildStep == 1) {
			if (currentAlpha > 0.8f)
				buildStep = 2;
		} 
		if (buildStep == 2) {		
			if (Mathf.Abs (logoRect.x - logoOriginalXPosition) < 100f)
				buildStep = 3;
		}
		if (buildStep == 3) {		
			if (Mathf.Abs (buttonRects [1].x - buttonOriginalXPosition) < 80f)
				buildStep = 4;
		}
		if (buildStep == 4) {		
			if (Mathf.Abs (buttonRects [2].x - buttonOriginalXPosition) < 80f)
				buildStep = 5;
		}
		if (buildStep == 5) {		
			if (Mathf.Abs (buttonRects [3].x - buttonOriginalXPosition) < 2f) {
				buttonRects [3].x = buttonOriginalXPosition;
				currentState = State.Normal;
			}		
		}

		//MAKE SURE THINGS ARE IN THE RIGHT POSITION AFTER BUILDING IS FINISHED
		if (logoRect.x < logoOriginalXPosition)
			logoRect.x = logoOriginalXPosition;
		if (buttonRects [1].x < buttonOriginalXPosition)
			buttonRects [1].x = buttonOriginalXPosition;
		if (buttonRects [2].x < buttonOriginalXPosition)
			buttonRects [2].x = buttonOriginalXPosition;
		if (buttonRects [3].x < buttonOriginalXPosition)
			buttonRects [3].x = buttonOriginalXPosition;
	}

	/// <summary>
	/// Called every Normal frame. While the box is active, all three buttons are locked and the box
	/// lerps toward messageBoxTargetXPosition (aimed 10 past, then snapped). Otherwise the buttons
	/// are unlocked and the box lerps back out to its original x.
	/// </summary>
	private void HandleMessageBox () {
		if (messageBoxActive) {
			for (int i = 1; i <= 3; i++) {
				buttonEnabled [i] = false;
			}
			if (messageBoxRect.x > messageBoxTargetXPosition) {
				messageBoxRect.x = Mathf.Lerp (messageBoxRect.x, messageBoxTargetXPosition - 10, buildSpeed * Time.deltaTime);
			} else {
				messageBoxRect.x = messageBoxTargetXPosition;
			}
		} else {
			// Set on every frame the box is inactive, whether or not it was ever shown.
			GameManager.showedInitialMessage = true;
			for (int i = 1; i <= 3; i++) {
				buttonEnabled [i] = true;
			}
			if (messageBoxRect.x < messageBoxOriginalXPosition) {
				messageBoxRect.x = Mathf.Lerp (messageBoxRect.x, messageBoxOriginalXPosition + 10, buildSpeed * Time.deltaTime);
			} else {
				messageBoxRect.x = messageBoxOriginalXPosition;
			}
		}
	}

	private void HandleWipingIn () {
		if (menuRect.x > menuOriginalXPosition) {
			currentWipeSpeed *= (1 - Time.deltaTime * 3.5f);
			if (currentWipeSpeed < 100f)
				currentWipeSpeed = 100f;
			
			menuRect.x -= currentWipeSpeed * Time.deltaTime;
		} else {
			menuRect.x = menuOriginalXPosition;
			
			// BuildMenu sets canAnimateButton again on every OnGUI call, so this clearing only
			// lasts until the next draw.
			for (int i = 1; i <= 3; i++) {
				canAnimateButton [i] = false;			
			}
			
			currentState = State.Normal;
		}
	}

	private void HandleWipingOut () {
		if (menuRect.x > FullScreenHandler.currentResolution.width * -1) {
			currentWipeSpeed *= (1 + Time.deltaTime * 8);
			
			menuRect.x -= currentWipeSpeed * Time.deltaTime;
		} else {
			// Disabled also stops OnGUI from drawing the menu.
			currentState = State.Disabled;
		}
	}

	/// <summary>
	/// Both screen-mode events rerun Init.
	/// </summary>
	private void SwitchToFullScreen () {
		Init ();
	}

	private void SwitchToDefaultScreen () {
		Init ();
	}

	private void InitBuild () {
		buildStep = 1;
	}

	private void OnGUI () {
		if (currentState != State.Disabled) {
			BuildMenu ();
		}
	}

	private void Start () {
		Init ();
		currentAlpha = 0;
		Vector2 resScale = new Vector2 (FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
		logoRect.x = (640 * resScale.x + logoImage.width);
		FullScreenHandler fsHandler = GameObject.Find ("FullScreenHandler").GetComponent (typeof(FullScreenHandler)) as FullScreenHandler;
		fsHandler.OnFullScreen += SwitchToFullScreen;
		fsHandler.OnDefaultScreen += SwitchToDefaultScreen;
		// The logo starts past the right edge by its own width, so Building slides it in from off
		// screen.
		logoRect.x = (FullScreenHandler.currentResolution.width + logoImage.width);
		buildStep = 1;
		for (int i = 1; i <= 3; i++) {		
			if (FullScreenHandler.fullscreen) {
				// Buttons start past the right edge of a 1024- or 640-wide layout by the width of
				// their background image.
				buttonRects [i].x = 1024 + buttonStyle.normal.background.width;
			} else {
				buttonRects [i].x = 640 + buttonStyle.normal.background.width;
			}
		}
	}

	private void Update () {
		switch (currentState) {
		case State.Building:
			HandleBuilding ();
			break;
		case State.WipingIn:
			HandleWipingIn ();
			break;
		case State.WipingOut:
			HandleWipingOut ();			
			break;
		case State.Normal:
			HandleNormalState ();
			HandleMessageBox ();
			break;
		}
	}

	private void WipeIn () {
		if (currentState != State.WipingIn) {
			// Puts every button, slot 0 included, at its resting x so they slide in with the menu
			// already in place.
			for (int i = 0; i <= 3; i++) {			
				buttonRects [i].x = buttonOriginalXPosition;
			}
			
			menuRect.x = FullScreenHandler.currentResolution.width;
			currentState = State.WipingIn;
			Vector2 resScale = new Vector2 (FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
			currentWipeSpeed = startWipeInSpeed * resScale.x;
		}
	}

	private void WipeInDelay (float delay) {
	
		// Invoke finds WipeIn by its name string, so a rename breaks this call.
		Invoke ("WipeIn", delay);
	
	}

	private void WipeOut () {
		if (currentState != State.WipingOut) {
			currentWipeSpeed = normalWipeSpeed;
			
			currentState = State.WipingOut;
		}
	}
}
