/*
 * Init fits the versus screen to the current resolution, keeping its x offset; both screen-mode
 * switches just repeat it.
 */
using UnityEngine;

public partial class GUIVersusScreen : MonoBehaviour
{
		void Init ()
		{
				menuRect = new Rect (menuRect.x, 0, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height);
				menuOriginalXPosition = 0.0f;
		}

		void SwitchToFullScreen ()
		{
				Init ();
		}

		void SwitchToDefaultScreen ()
		{
				Init ();
		}
}
