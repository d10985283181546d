/*
 * Draws a sound toggle positioned on a 640x480 layout and scaled to the current resolution. A
 * click flips GameManager.globalSoundEnabled and sets AudioListener.volume to 1 (then plays a
 * click) or 0. Update takes the style from the flag every frame, so changes made elsewhere also
 * show.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class GUISoundButton : MonoBehaviour {
	private GUIStyle currentStyle;
	public GUIStyle soundOffStyle;
	public GUIStyle soundOnStyle;
	public Vector2 buttonPosition;

	private void OnGUI () {
		// A lower depth draws on top; this OnGUI sets -1 on each call, replacing the value set in
		// Start.
		GUI.depth = -1;
		// At 1280x960 both factors are 2, so a button at (10, 20) draws at (20, 40) at twice the
		// size. The size comes from soundOnStyle even while the off style is shown.
		Vector2 resScale = new Vector2 (FullScreenHandler.currentResolution.width / 640f, FullScreenHandler.currentResolution.height / 480f);
		Rect soundButtonRect = new Rect (buttonPosition.x * resScale.x, buttonPosition.y * resScale.y, soundOnStyle.normal.background.width * resScale.x, soundOnStyle.normal.background.height * resScale.y);
		if(GUI.Button(soundButtonRect, "", currentStyle)){
			GameManager.globalSoundEnabled = !GameManager.globalSoundEnabled;
			if(GameManager.globalSoundEnabled)
				EnableSounds();
			else
				AudioListener.volume = 0;
		}
	}

	void EnableSounds (){
		AudioListener.volume = 1;
		// The click plays after the volume is restored so it can be heard.
		SoundManager.PlayClick();
	}

	void Start () {
		GUI.depth = 100000;
		if(GameManager.globalSoundEnabled){
			currentStyle = soundOnStyle;
		}else{
			currentStyle = soundOffStyle;
		}
	}

	private void Update () {
		if(GameManager.globalSoundEnabled){
			currentStyle = soundOnStyle;
		}else{
			currentStyle = soundOffStyle;
		}
	}


}
