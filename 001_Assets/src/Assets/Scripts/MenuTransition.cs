using UnityEngine;

/// <summary>
/// Moves the classic menu from one screen to the next: "WipeOut" with {from, to} hides the first
/// and shows the second, which is told "FinishedTransition".
/// </summary>
public class MenuTransition : MonoBehaviour {
	
	void WipeOut(GameObject[] menus) {
		if(menus[0] != null) {
			menus[0].SetActiveRecursively(false);
		}
		if(menus[1] != null) {
			menus[1].SetActiveRecursively(true);
			menus[1].BroadcastMessage("FinishedTransition", null, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void FadeIn() {
		gameObject.SetActiveRecursively(true);
	}
}
