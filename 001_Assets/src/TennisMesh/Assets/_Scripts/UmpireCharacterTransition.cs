/*
 * Turns the umpire character into the second player: after a camera zoom it replaces the existing
 * Player2 object, plays its coming-down animation, runs to a destination and then starts a new
 * match through Umpire.StartNewMatch.
 */
using UnityEngine;

public partial class UmpireCharacterTransition : MonoBehaviour {
	public enum states {Idle, ComingDown, RunningToPosition};
	
	public states currentState = states.Idle;
	
	public GameObject player;
	private Vector3 destinationPoint = new Vector3(0f, 0f, 0f);
	
	private TennisCameraScript cameraScript;
	private UmpireCharacter umpireCharacterScript;
	private Player umpirePlayerScript;
	private Player player1;
	
	private void ActivateTransition() {	
		// Invoked by name, so the zoom starts at 2 s and the animation a tenth of a second later.
		Invoke("StartCameraZooming", 2.0f);
		Invoke("StartTransitionAnimation", 2.1f);
	}
	
	private void HandleRunningToPosition() {
		if(Vector3.Distance(gameObject.transform.position, destinationPoint) > 0.4f) {
			umpirePlayerScript.Move(destinationPoint);
		} else {
			// Once within 0.4 units, the new player's court limits are set, the match starts and
			// this component disables itself so Update stops.
			umpirePlayerScript.minZLimit = 14f;
			umpirePlayerScript.maxZLimit = 30f;
			umpirePlayerScript.minXLimit = -6.5f;
			umpirePlayerScript.maxXLimit = 6.5f;
			
			Umpire.StartNewMatch();
			
			this.enabled = false;
		}
	}
	
	// Use this for initialization
	private void Start() {
		umpireCharacterScript = gameObject.GetComponent(typeof(UmpireCharacter)) as UmpireCharacter;	
		umpirePlayerScript = gameObject.GetComponent(typeof(Player)) as Player;	
		cameraScript = Camera.main.GetComponent(typeof(TennisCameraScript)) as TennisCameraScript;
		
		player1 = GameObject.Find("Player1").GetComponent(typeof(Player)) as Player;
	}
	
	private void StartCameraZooming() {
		cameraScript.ZoomToUmpire(this.transform);
	}
	
	// this is called when the camera starts zooming
	private void StartTransitionAnimation() {
		player1.playingWin = false;
		player1.ChangeState((int) Player.states.Waiting);
	
		// The umpire object takes the name Player2 so Umpire's name lookups in StartNewMatch find
		// it.
		Destroy(GameObject.Find("Player2"));
		gameObject.name = "Player2";
		
		player.animation["baja"].speed = 1f;
		player.animation.Play("baja");
		umpireCharacterScript.enabled = false;
		currentState = states.ComingDown;
	}
	
	// Update is called once per frame
	private void Update() {
		switch(currentState) {
			case states.ComingDown:
				HandleComingDown ();
				player1.FaceTarget(transform.position);
			break;
			case states.RunningToPosition:
				HandleRunningToPosition();
				player1.FaceTarget(transform.position);
			break;
			case states.Idle:
				
			break;
		}
	}
}
