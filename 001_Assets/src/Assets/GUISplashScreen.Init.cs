/*
 * Init fits the splash screen to the current resolution and starts it fully transparent, fading
 * in.
 */
using UnityEngine;

public partial class GUISplashScreen : MonoBehaviour
{
		void Init ()
		{
				menuRect = new Rect (0, 0, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height);
				menuOriginalXPosition = menuRect.x;
				currentAlpha = 0.0f;
				fadingOut = false;
				fadingIn = true;
		}
}
