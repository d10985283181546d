/*
 * Draws a challenges menu: a background, a back button, two text labels, two minigame images and
 * two go buttons. The layout is given in menuResolution coordinates and scaled to the current
 * screen. Update moves the menu according to its state. WipeIn places it at the right edge, and
 * HandleWipingIn slides it left, slowing down, until it settles and becomes Normal. WipeOut makes
 * HandleWipingOut slide it off to the left, speeding up. OnGUI draws through BuildMenu unless the
 * state is Disabled, and button presses go to menuManager through SendMessage.
 */
using UnityEngine;

public partial class GUIChallengesMenu : MonoBehaviour {
	
	public Vector2 backButtonPosition;
	
	public GUIStyle backButtonStyle;
	
	public Texture backgroundImage;
	private bool buildMenu;
	
	private Rect buttonRect;
	
	private States currentState;
	private float currentWipeSpeed;
	
	public Vector2 go1ButtonPosition;
	
	public Vector2 go2ButtonPosition;
	
	public GUIStyle goButtonStyle;
	
	public GameObject menuManager;
	private float menuOriginalXPosition;
	private Rect menuRect;
	public Vector2 menuResolution;
	public Texture minigame1Image;
	public Vector2 minigame1ImagePosition;
	public Texture minigame2Image;
	public Vector2 minigame2ImagePosition;
	private float normalWipeSpeed;
	
	private float startWipeInSpeed;
	
	private string text1;
	
	public Vector2 text1Position;
	private string text2;
	
	public Vector2 text2Position;
	
	public int textHeight;
	public GUIStyle textStyle;
	
	public int textWidth;
	
	private Vector2 currentBackButtonPos;
	
	private void BuildMenu () {
		// Everything is drawn inside menuRect, so changing menuRect.x during a wipe moves the
		// whole menu at once.
		GUI.BeginGroup(menuRect);
			Rect finalRect0 = new Rect(0.0f, 0.0f, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height);
			GUI.DrawTexture(finalRect0, backgroundImage);
		
			// This is the ratio of the current resolution to the design resolution. For example,
			// 960x720 over 640x480 gives 1.5, so a position of (100, 40) is drawn at (150, 60).
			Vector2 relative = new Vector2(FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
		
			// The back button keeps the pixel size of its background texture; only its position is
			// scaled.
			Rect finalRect = new Rect(backButtonPosition.x * relative.x, backButtonPosition.y * relative.y, backButtonStyle.normal.background.width, backButtonStyle.normal.background.height);
			if(GUI.Button(finalRect,"Back",backButtonStyle)){
				menuManager.SendMessage("ChallengesBackPressed");
			}
			
			Rect finalRect2 = new Rect(text1Position.x * relative.x, text1Position.y * relative.y, textWidth * relative.x, textHeight * relative.y);
			GUI.Label(finalRect2,text1, textStyle);
			
			finalRect2 = new Rect(text2Position.x * relative.x, text2Position.y * relative.y, textWidth * relative.x, textHeight * relative.y);
			GUI.Label(finalRect2,text2, textStyle);
			
			Rect finalRect3 = new Rect(minigame1ImagePosition.x * relative.x, minigame1ImagePosition.y * relative.y, minigame1Image.width * relative.x, minigame1Image.height * relative.y);
			GUI.DrawTexture(finalRect3, minigame1Image);
			
			finalRect3 = new Rect(minigame2ImagePosition.x * relative.x, minigame2ImagePosition.y * relative.y, minigame2Image.width * relative.x, minigame2Image.height * relative.y);
			GUI.DrawTexture(finalRect3, minigame2Image);
		
			Rect finalRect5 = new Rect(go1ButtonPosition.x * relative.x, go1ButtonPosition.y * relative.y, goButtonStyle.normal.background.width * relative.x, goButtonStyle.normal.background.height * relative.y);
			// The go buttons act only in Normal, so clicks made while the menu is still sliding
			// are ignored. The back button acts whenever the menu is drawn.
			if(GUI.Button(finalRect5,"",goButtonStyle)){
				if(currentState == States.Normal){
					menuManager.SendMessage("PlayMinigame2");
				}
			}
			
			Rect finalRect6 = new Rect(go2ButtonPosition.x * relative.x, go2ButtonPosition.y * relative.y, goButtonStyle.normal.background.width * relative.x, goButtonStyle.normal.background.height * relative.y);
			if(GUI.Button(finalRect6, "", goButtonStyle)){
				if(currentState == States.Normal){
					menuManager.SendMessage("PlayMinigame1");
				}
			}
		GUI.EndGroup();
	}
	
	private void Disable () {
		currentState = States.Disabled;
	}
	
	private void Enable () {
		currentState = States.Normal;
	}
	
	private void HandleBuilding () {
	}
	
	private void HandleNormalState () {
	}
	
	private void HandleWipingIn () {
		if(menuRect.x > menuOriginalXPosition){
			// Each frame the speed shrinks by a factor of (1 - 3.5 * deltaTime), about 0.93 at 20
			// ms. It never drops below 100, so the menu still reaches its resting x.
			currentWipeSpeed *= 1.0f - Time.deltaTime *3.5f;
			if(currentWipeSpeed < 100.0f){
				currentWipeSpeed = 100.0f;
			}
			menuRect.x -= currentWipeSpeed * Time.deltaTime;
		}else{
			// Snaps to the resting position, since the last step can overshoot it, and hands over
			// to Normal.
			menuRect.x = menuOriginalXPosition;
			currentState = States.Normal;
		}
	}
	
	private void HandleWipingOut () {
		if(menuRect.x > FullScreenHandler.currentResolution.width * -1){
			// Each frame the speed grows by a factor of (1 + 8 * deltaTime). Movement stops once
			// the menu is a full screen width to the left, but the state stays WipingOut.
			currentWipeSpeed *= 1.0f + Time.deltaTime * 8.0f;
			menuRect.x -= currentWipeSpeed * Time.deltaTime;
		}
	}
	
	private void OnGUI () {
		// Disabled skips all drawing. buildMenu is not cleared here, so once it is set the menu
		// keeps drawing in other states such as WipingOut.
		if(currentState != States.Disabled){
			if(currentState == States.Normal){
			HandleNormalState();
			buildMenu = true;
		}
		if(buildMenu){
			BuildMenu();
		}
		}
		
	}
	
	private void SwitchToDefaultScreen () {
		Init();
	}
	
	private void Start () {
		Init();
		FullScreenHandler fsHandler = GameObject.Find("FullScreenHandler").GetComponent(typeof(FullScreenHandler)) as FullScreenHandler;
		fsHandler.OnFullScreen += SwitchToFullScreen;
		fsHandler.OnDefaultScreen += SwitchToDefaultScreen;
	}
	
	private void Update () {
		switch(currentState){
			case States.Building:
				HandleBuilding();
				break;
			
			case States.WipingIn:
				HandleWipingIn();
				// Turns drawing on so the menu is visible while sliding in, before it has ever
				// reached Normal.
				buildMenu = true;
				break;
			
			case States.WipingOut:
				HandleWipingOut();
				buildMenu = true;
				break;
			
		}
	}
	
	private void WipeIn () {
		// Calls made while already wiping in are ignored, so they don't restart the slide.
		if(currentState != States.WipingIn){
			Vector2 relative = new Vector2(FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
			menuRect.x = FullScreenHandler.currentResolution.width;
		
			currentState = States.WipingIn;
			// The start speed is scaled by the width ratio, so the slide across a wider screen
			// takes about the same time.
			currentWipeSpeed = startWipeInSpeed * relative.x;
		}
	}
	
	private void WipeInDelay (float delay) {
		// Invoke finds WipeIn by its name, so renaming that method breaks the delayed wipe without
		// any error.
		Invoke("WipeIn", delay);
	}
	
	private void WipeOut () {
		if(currentState != States.WipingOut){
			currentWipeSpeed = normalWipeSpeed;
			currentState = States.WipingOut;
		}
	}
	private enum States {
		None,
		Building,
		WipingIn,
		WipingOut,
		Normal,
		Disabled
	}
}
