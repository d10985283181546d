using UnityEngine;

/// <summary>
/// A button of the classic menu on a GUITexture: while enabled it tells the event handler
/// "[name]Over" while the mouse is over it and "[name]Pressed" when it is clicked.
/// </summary>
public class Button : MonoBehaviour {
	
	private bool buttonEnabled = true;
	private GameObject eventHandler;
	
	public void DisableButton() {
		buttonEnabled = false;
	}
	
	void Start() {
		eventHandler = GameObject.Find("EventHandler");
	}
	
	void Update() {
		if(buttonEnabled && guiTexture.enabled && guiTexture.HitTest(Input.mousePosition)) {
			eventHandler.SendMessage(name + "Over", null, SendMessageOptions.DontRequireReceiver);
			if(Input.GetMouseButtonDown(0)) {
				eventHandler.SendMessage(name + "Pressed");
			}
		}
	}
}
