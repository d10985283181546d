/*
 * Fades a splash panel in, holds it, fades it out, then hands control back to the menu manager.
 * OnGUI draws the background and label at the shared currentAlpha, while Update changes that
 * alpha. When the fade-in reaches full opacity, StartFadeOut is scheduled splashTime seconds
 * later. When the fade-out reaches zero, "SplashFinished" is sent to menuManager and this object
 * is deactivated.
 */
using UnityEngine;

[ExecuteInEditMode]

public partial class GUISplashScreen : MonoBehaviour
{
		public Texture backgroundImage;
		bool buildMenu = false;
		float currentAlpha = 0.0f;
		float fadeSpeed = 2.0f;
		bool fadingIn = false;
		bool fadingOut = false;
		public Rect labelRect;
		public GUIStyle labelStyle;
		public string labelText;
		public GameObject menuManager;
		float menuOriginalXPosition = 0.0f;
		public Vector2 menuResolution = new Vector2(1600, 900);
		Rect menuRect = new Rect(0, 0, 800, 450);
		float splashTime = 2.0f;
	
		void OnGUI ()
		{
				Color newGUIColor = GUI.color;
				// GUI.color's alpha tints everything drawn after it, so the group and label fade
				// together.
				newGUIColor.a = currentAlpha;
				GUI.color = newGUIColor;
		
				GUI.BeginGroup (menuRect, backgroundImage);
				//Label
				GUI.Label (labelRect, labelText, labelStyle);
		
				GUI.EndGroup ();
		}

		void Start ()
		{
	
		}

		void Enable ()
		{
				Init ();
		}

		void Disable ()
		{
	
		}

		void StartFadeOut ()
		{
				currentAlpha = 1.0f;
				fadingOut = true;
		}

		void Update ()
		{
				if (fadingIn == true) {
						// With fadeSpeed 2, alpha climbs from 0 to 1 in about 0.5 seconds.
						currentAlpha += (fadeSpeed * Time.deltaTime);
						if (currentAlpha >= 1.0f) {
								Invoke ("StartFadeOut", splashTime);
								// Clearing the flag stops Invoke from being scheduled again on
								// later frames.
								fadingIn = false;
						}
				}
		
				if (fadingOut == true) {
						currentAlpha -= (fadeSpeed * Time.deltaTime);
						if (currentAlpha <= 0.0f) {
								fadingOut = false;
								menuManager.SendMessage ("SplashFinished");
								gameObject.active = false;
						}
				}
		}
}
