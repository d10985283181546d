using UnityEngine;

public class UmpireCharacter : MonoBehaviour {
	public GameObject ballObject; // assign it in the inspector
	public GameObject headObject; // assign it in the inspector
	
	private Quaternion headOriginalRotation = Quaternion.identity;
	private void LookAtBall() {
		if(Umpire.gameState <= (int) Umpire.states.Playing) {
			Vector3 headRot = headOriginalRotation.eulerAngles;
			headRot.y = ballObject.transform.position.z * 3f - 50f;
			headObject.transform.rotation = Quaternion.Lerp(headObject.transform.rotation, Quaternion.Euler(headRot), 3.0f * Time.deltaTime);
		}
	}
	
	// Use this for initialization
	private void Start() {
		headOriginalRotation = headObject.transform.rotation;
	}
	
	// Update is called once per frame
	private void Update () {
		LookAtBall();
	}
}
