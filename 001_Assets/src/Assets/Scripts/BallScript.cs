using UnityEngine;

/// <summary>
/// The ball: held still by MoveTo, launched by Shoot with ShotScript's forces (velocity = force / 6.2, gravity 19.8),
/// curved by the shot's effect, and reporting its shots and bounces to the Umpire (or the minigame's manager).
/// </summary>
public class BallScript : MonoBehaviour {
	
	public static float gravity = 19.8f;
	public static float forceScale = 6.2f;
	
	public int lastPlayerHit = 0; // 0 none, 1 near player, 2 far player
	public bool wasSupershot;
	public bool wasBananaShot;
	
	private float bounce = 1.0f;
	private float curvature;
	private float groundPosition = -2.55f;
	private float netZPosition = 12.5f;
	private bool inMatch;
	private bool superShotLanded;
	private GameObject ballTarget;
	private GameObject minigameManager;
	private Manager managerScript;
	private Vector3 target;
	
	public Vector3 GetTarget() {
		return target;
	}
	
	public void MoveTo(Vector3 newPosition) {
		transform.position = newPosition;
		rigidbody.velocity = Vector3.zero;
		rigidbody.isKinematic = true;
		curvature = 0;
	}
	
	public void SetBounce(float newBounce) {
		bounce = newBounce;
	}
	
	public void Shoot(Vector3 force, Vector3 effect) {
		rigidbody.isKinematic = false;
		rigidbody.velocity = force / forceScale;
		curvature = effect.x;
		wasBananaShot = effect.x != 0;
		wasSupershot = effect.z != 0;
		superShotLanded = false;
		lastPlayerHit = transform.position.z > netZPosition ? 2 : 1;
		UpdateTarget();
		if (inMatch) {
			Umpire.HandleBallShoot();
		}
	}
	
	// where the ball comes down, under gravity and the curve's sideways pull
	private void UpdateTarget() {
		Vector3 velocity = rigidbody.velocity;
		float height = transform.position.y - groundPosition;
		float time = (velocity.y + Mathf.Sqrt(Mathf.Max(0, velocity.y * velocity.y + 2 * gravity * height))) / gravity;
		target = transform.position + velocity * time;
		target.x += 0.5f * CurveAcceleration() * time * time;
		target.y = groundPosition;
		if (ballTarget != null) {
			ballTarget.transform.position = target;
		}
	}
	
	private float CurveAcceleration() {
		return 100.0f / forceScale * curvature;
	}
	
	private void FixedUpdate() {
		if (!rigidbody.isKinematic) {
			Vector3 velocity = rigidbody.velocity;
			velocity.y -= gravity * Time.deltaTime;
			velocity.x += CurveAcceleration() * Time.deltaTime;
			rigidbody.velocity = velocity;
		}
	}
	
	private void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.layer == Layers.court) {
			// how high it comes up depends on the bounce asked for, then the next one is normal
			Vector3 velocity = rigidbody.velocity;
			velocity.y = Mathf.Abs(collision.relativeVelocity.y) * (0.25f + 0.45f * bounce);
			velocity.x *= 0.85f;
			velocity.z *= 0.85f;
			if (velocity.y < 1.0f) {
				velocity = Vector3.zero;
			}
			rigidbody.velocity = velocity;
			bounce = 1.0f;
			curvature = 0;
			Vector3 spot = collision.contacts[0].point;
			if (managerScript != null) {
				managerScript.CreateSpot(spot.x, spot.y, spot.z);
			}
			if (minigameManager != null) {
				minigameManager.SendMessage("BallCourtCollision", collision, SendMessageOptions.DontRequireReceiver);
			}
			// the power shot shakes the camera where it lands; the umpire reads the flag until the next shot
			if (inMatch && wasSupershot && !superShotLanded) {
				superShotLanded = true;
				Umpire.HandleSuperShotBounce();
			}
		}
		if (inMatch) {
			Umpire.HandleBallBounce(collision);
		}
	}
	
	private void Awake() {
		rigidbody.useGravity = false;
		GameObject net = GameObject.Find("NetPosition");
		if (net != null) {
			netZPosition = net.transform.position.z;
		}
		inMatch = GameObject.Find("Umpire") != null;
		ballTarget = GameObject.Find("BallTarget");
		minigameManager = GameObject.Find("MinigameManager");
		GameObject manager = GameObject.Find("Manager");
		if (manager != null) {
			managerScript = manager.GetComponent(typeof(Manager)) as Manager;
		}
	}
}
