/*
 * Runs the lose-screen menu as a small state machine. Update advances the current slide animation
 * each frame, and OnGUI calls BuildMenu while the state is not Disabled and buildMenu is true.
 * WipeIn puts the menu at the right screen edge and slides it left with a slowing speed until it
 * rests and becomes Normal. WipeOut speeds it off to the left. Start calls Init and then
 * subscribes SwitchScreen to both screen-mode events, so the scene needs a GameObject named
 * FullScreenHandler.
 */
using UnityEngine;

public partial class GUILoseScreen : MonoBehaviour {

	public Texture backgroundImage;

	/// <summary>
	/// Set true in the Normal, WipingIn and WipingOut states; once true, OnGUI keeps drawing the
	/// menu in every state except Disabled.
	/// </summary>
	private bool buildMenu = false;
	private Rect buttonRect;
	
	private State currentState = State.None;
	private float currentWipeSpeed;
	public Rect labelRect;
	public GUIStyle labelStyle;
	public string labelText = "";
	public Vector2 mainMenuButtonPosition;
	public GUIStyle mainMenuButtonStyle;
	public GameObject menuManager;
	private float menuOriginalXPosition;
	private Rect menuRect;
	public Vector2 menuResolution = new Vector2(640, 480);
	private float normalWipeSpeed;
	private float startWipeInSpeed;
	public string triggeredEvent;
	public Vector2 tryAgainButtonPosition;
	public GUIStyle tryAgainButtonStyle;
	public GUIStyle scoreButtonStyle;
	public bool showSubmit = false;
	
	public bool inGameLose = false;


	private void Disable (){
		currentState = State.Disabled;
	}
	
	private void Enable (){
		currentState = State.Normal;
	}

	private void HandleBuilding (){


	}

	private void HandleNormalState (){


	}

	
	private void HandleWipingIn (){
		// Each frame the speed decays by the factor (1 - deltaTime * 3.5), floored at 100 px/s so
		// the menu still arrives. At 60 fps the factor is about 0.942, so 1000 px/s becomes about
		// 942.
		if(menuRect.x > menuOriginalXPosition){
			currentWipeSpeed *= (1 - Time.deltaTime * 3.5f);
			if(currentWipeSpeed < 100){
				currentWipeSpeed = 100;
			}
			menuRect.x -= currentWipeSpeed * Time.deltaTime;
		}else{
			// Snaps to the resting x because the last step can overshoot it.
			menuRect.x = menuOriginalXPosition;
			currentState = State.Normal;
		}
	}

	private void HandleWipingOut (){
		// Speed grows by (1 + deltaTime * 8) each frame until x passes minus the screen width;
		// after that the menu stops moving and the state stays WipingOut.
		if(menuRect.x > FullScreenHandler.currentResolution.width * -1){
			currentWipeSpeed *= (1 + Time.deltaTime * 8);
			menuRect.x -= currentWipeSpeed * Time.deltaTime;
		}
	}

	private void OnGUI () {
		
		if(currentState != State.Disabled){
			if(currentState == State.Normal){
				HandleNormalState();			
				buildMenu = true;
			}
			if(buildMenu){
				BuildMenu();
			}
		}

	}
	
	private void SetLabel (string newLabel){
	
		labelText = newLabel;
	
	}

	
	private void Start () {
		Init();
		// GameObject.Find returns null when no object has this name, and the GetComponent call
		// then throws.
		FullScreenHandler fsHandler = GameObject.Find("FullScreenHandler").GetComponent(typeof(FullScreenHandler)) as FullScreenHandler;
		fsHandler.OnFullScreen += SwitchScreen;
		fsHandler.OnDefaultScreen += SwitchScreen;
	}
	

	
	private void Update () {
		switch (currentState) {
			case State.Building:
				HandleBuilding ();
				break;
			case State.WipingIn:
				HandleWipingIn ();	
				buildMenu = true;
				break;
			case State.WipingOut:
				HandleWipingOut ();	
				buildMenu = true;
				break;
		}
	}
	
	private void WipeIn (){
		// Guard keeps a repeated WipeIn from jumping the menu back to the right edge mid-wipe.
		if(currentState != State.WipingIn){
			// Scales the start speed by screen width over menuResolution.x, so a 1280-wide screen
			// with the 640 default doubles it and the wipe takes about as long. Only the x factor
			// is used.
			Vector2 resScale = new Vector2(FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
			menuRect.x = FullScreenHandler.currentResolution.width;
			currentState = State.WipingIn;
			currentWipeSpeed = startWipeInSpeed * resScale.x;
		}
	}
	
	private void WipeInDelay ( float delay ){
	
		// Invoke looks WipeIn up by its name string, so renaming the method stops this from
		// working.
		Invoke("WipeIn", delay);
	
	}
	
	private void WipeOut (){
		if(currentState != State.WipingOut){
			currentWipeSpeed = normalWipeSpeed;
			currentState = State.WipingOut;
		}
	}

	enum State {
		None,
		Building,
		WipingIn,
		WipingOut,
		Normal,
		Disabled
	}

}
