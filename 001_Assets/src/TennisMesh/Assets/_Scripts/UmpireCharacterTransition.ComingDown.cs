using UnityEngine;

public partial class UmpireCharacterTransition : MonoBehaviour {
	// when the umpire is down from his chair he runs to the far serve position
	private void HandleComingDown() {
		// The umpire stays put until the "baja" clip has finished playing.
		if(!player.animation.IsPlaying("baja")) {
			umpirePlayerScript.ChangeState((int) Player.states.Playing);
			// These limits widen the ±6.5 x and -4 to 11 z bounds that PlayerObject gives every
			// player. Without them he could not reach z 25.2.
			umpirePlayerScript.minZLimit = -30f;
			umpirePlayerScript.maxZLimit = 30f;
			umpirePlayerScript.minXLimit = -30f;
			umpirePlayerScript.maxXLimit = 30f;
			// This is the same z that Levels gives the umpire's serveZPos.
			destinationPoint = new Vector3(1.3f, -1f, 25.2f);
			currentState = states.RunningToPosition;
		}
	}
}
