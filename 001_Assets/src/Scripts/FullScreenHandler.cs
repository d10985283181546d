/*
 * Switches the game between a 640x480 window and 1024x768 full screen through an on-screen button,
 * raising an event after each switch. The object survives scene loads. Each time it is enabled it
 * re-raises the event for the current mode and looks for a Manager object to decide where the
 * button goes. Update watches the real screen state, so leaving full screen by other means still
 * returns to the windowed resolution.
 */
using UnityEngine;

public delegate void FullScreenMode();

public class FullScreenHandler : MonoBehaviour {

	/// <summary>
	/// Static, so other code can read it. OnGUI divides it by 640x480 to scale the button.
	/// </summary>
	public static Resolution currentResolution;

	private Resolution defaultResolution;
	private Resolution fullScreenResolution;

	public GUIStyle fullscreenStyle;
	public GUIStyle defaultStyle;
	private GUIStyle currentStyle;

    private bool inGameButton;
	private bool playableLevel;
	private Manager manager;

	private bool switchOnce;

	/// <summary>
	/// True once a frame has seen full screen, so a later drop out of full screen calls
	/// SwitchToDefaultScreen once and then clears the flag.
	/// </summary>
	private bool screenCheck;
	
	public static bool fullscreen;
	
	public bool showButton;

	public event FullScreenMode OnFullScreen;
	public event FullScreenMode OnDefaultScreen;

	void Awake(){
	
		defaultResolution.width = 640;
		defaultResolution.height = 480;
		
		fullScreenResolution.width = 1024;
		fullScreenResolution.height = 768;
		
		fullscreen = false;
		
		currentResolution = defaultResolution;
		
		DontDestroyOnLoad(gameObject);
		
		currentStyle = defaultStyle;
		
		switchOnce = false;
	}
	
	void OnEnable(){
		if(fullscreen){
			if(OnFullScreen != null){
				OnFullScreen();
			}
		}else{
			if(OnDefaultScreen != null){
				OnDefaultScreen();
			}
		}
		
		// A Manager object marks a playable level. There the button shows only while the game is
		// paused.
		GameObject managerObj = GameObject.Find("Manager");
		if(managerObj){
			playableLevel = true;
			manager = managerObj.GetComponent(typeof(Manager)) as Manager;
		}else{
			playableLevel = false;
		}
	}
	
	void Update(){
		if(Screen.fullScreen){
			screenCheck = true;
		}else if(screenCheck){
			screenCheck = false;
			SwitchToDefaultScreen();
		}
		currentStyle = (!fullscreen ? defaultStyle : fullscreenStyle);
	}
	
	void OnGUI(){
		GUI.depth = -2;
		// At 1024x768 both factors are 1.6, since 1024/640 and 768/480 both equal 1.6.
		Vector2 relative = new Vector2(currentResolution.width / 640.0f, currentResolution.height / 480.0f);
		
		if(showButton){
			if(playableLevel){
				if(manager.gameIsPaused){
					// Both x and y are scaled by relative.x. At 1.6, the y of 448 becomes 716.8.
					Rect buttonRect = new Rect(32 * relative.x, 448 * relative.x, currentStyle.normal.background.width * relative.x, currentStyle.normal.background.height * relative.y);
					if(GUI.Button(buttonRect, "", currentStyle)){
						SwitchScreen();
					}
				}
			}else{
				Rect buttonRect = new Rect(32 * relative.x, 0.0f, currentStyle.normal.background.width * relative.x, currentStyle.normal.background.height * relative.y);
				if(GUI.Button(buttonRect, "", currentStyle)){
					SwitchScreen();
				}
			}
		}
	}
	
	void SwitchToFullScreen(){
		Screen.SetResolution(fullScreenResolution.width, fullScreenResolution.height, true);
		currentResolution = fullScreenResolution;
		fullscreen = true;
		switchOnce = false;
		if(OnFullScreen != null){
			OnFullScreen();
		}
	}

	void SwitchToDefaultScreen(){
		switchOnce = true;
		fullscreen = false;
		currentResolution = defaultResolution;
		Screen.SetResolution(defaultResolution.width, defaultResolution.height, false);
		if(OnDefaultScreen != null){
			OnDefaultScreen();
		}
	}
	
	/// <summary>
	/// The choice rests on the static fullscreen flag, not on Screen.fullScreen.
	/// </summary>
	void SwitchScreen(){
		if(fullscreen){
			SwitchToDefaultScreen();
		}else{
			SwitchToFullScreen();
		}
	}
}
