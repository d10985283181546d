/*
 * Shows a loading screen with the streaming progress of the MainMenu level. Once that level can be
 * loaded, it waits splashTime seconds, fades the screen out and loads the level. Update changes
 * the alpha and the label, and OnGUI applies the alpha through GUI.color.
 */
using UnityEngine;

[ExecuteInEditMode]
public partial class GUILoading : MonoBehaviour{
	public Texture backgroundImage;
	
	private float currentAlpha;
	
	private States currentState;
	private float fadeSpeed;
	
	private bool fadingIn;
	private bool fadingOut;
	
	private bool invoked;
	
	public Rect labelRect;
	public GUIStyle labelStyle;
	public string labelText;
	
	private float menuOriginalXPosition;
	private Rect menuRect;
	
	public Vector2 menuResolution;
	
	private float splashTime;
	
	private void OnGUI () {
		Color tempColor = GUI.color;
		// Setting the alpha of GUI.color fades the background group and the label together.
		tempColor.a = currentAlpha;
		GUI.color = tempColor;
		GUI.BeginGroup(menuRect, backgroundImage);
			GUI.Label(labelRect, labelText, labelStyle);
		GUI.EndGroup();
	}
	
	private void Start () {
		Init();
	}
	
	private void StartFadeOut () {
		currentAlpha = 1.0f;
		fadingOut = true;
	}
	
	private void Update () {
		
		print (currentAlpha);
		if(fadingIn){
			currentAlpha += fadeSpeed * Time.deltaTime;
			if(currentAlpha >= 1.0f){
				fadingIn = false;
			}
		}
		if(fadingOut){
			currentAlpha -= fadeSpeed * Time.deltaTime;
			if(currentAlpha <= 0.0f){
				fadingOut = false;
				Application.LoadLevel("MainMenu");
			}
		}
		if(!fadingIn && !fadingOut && currentAlpha >= 1.0f){
			// The progress value from 0 to 1 becomes a whole percentage, so 0.456 shows as 45. It
			// is capped at 99.
			int progress = (int) (Application.GetStreamProgressForLevel("MainMenu") * 100);
		
			progress = Mathf.Clamp(progress, 0, 99);
			labelText = "Loading " + progress +"%";
			
			// The invoked flag makes StartFadeOut scheduled only once, even though this branch
			// runs every frame.
			if(Application.CanStreamedLevelBeLoaded("MainMenu") && !invoked){
				invoked = true;
				Invoke("StartFadeOut", splashTime);
			}
			
		}else{
			labelText = "";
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
