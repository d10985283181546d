/*
 * Drives one tennis player: callers feed a target point to Move each frame, and it slides the
 * transform inside the court or serve limits, smooths the heading and picks a walk, run, side,
 * back or idle clip. Shots run in two phases: PrepareShot predicts where the ball will meet the
 * player, picks a stroke and starts a timed slide, and when that slide time runs out Update builds
 * a force through ShotScript and calls HitBall. Serves follow a similar path: PrepareServe starts
 * the serve clip, and when Update's deadline passes it calls Serve with the force stored by
 * ReleaseServe or SetDefaultServe. The flags preparingServe, releasingServe, preparingShot,
 * releasingShot, adjustingPosition and adjustingRotation are the state Update polls each frame.
 * The MP variants repeat an action without raising the public events.
 */
using UnityEngine;

/// <summary>
/// Listeners receive the shot force and the curvature, which is the x component of the shot effect
/// vector.
/// </summary>
public delegate void BallShootEventHandler(Vector3 hitForce, float curvature);
public delegate void PrepareShotEventHandler(Vector3 target, bool isLobShot);
public delegate void PrepareServeEventHandler();

public class Player : MonoBehaviour {
		
	/// <summary>
	/// Stored as an int in currentState; in Waiting, Move takes neither the Serving nor the Playing
	/// branch, so the player stays put.
	/// </summary>
	public enum states {None, Serving, Playing, Waiting};
	
	/// <summary>
	/// In Update, Forehand, Backhand and Smash map to the clips "golpe", "reves" and "smash";
	/// currentAnimation holds the predicted type, while HitBall checks currentShotType, which only
	/// SetCurrentShotType changes.
	/// </summary>
	public enum shotTypes {None, Forehand, Backhand, Smash};
	
	private BallScript ball;
	private MarkerScript marker;
	private Manager managerScript;
	/// <summary>
	/// Set in Start: true when this player's z is lower than the net's z.
	/// </summary>
	private bool isPlayerDownSide;
   
	public bool availablePlayer = true;

    public bool humanControlled = true;
	public bool animated;
	public MeshRenderer ballMesh;
	private Projector ballShadow;
	public Transform headBone;
	public GameObject effectObject;
	public RaquetEffect[] raquetEffect;
	
    public event BallShootEventHandler BallShootDispatcher;
	
    public event BallShootEventHandler BallSuperShootDispatcher;

    public event PrepareServeEventHandler PrepareServeDispatcher;
	
    public event PrepareShotEventHandler PrepareShotDispatcher;
	
    public event BallShootEventHandler ServeDefaultDispatcher;

    public event BallShootEventHandler ServeDispatcher;
    
	float originalHeadRotation;
	float maxHeadRotation = 60;
   
   	public Vector3 servePosition = Vector3.zero;
    
	public int playerModel;
   
    public Quaternion originalRotation;
	public GameObject player;
    public int currentState;

	public float distanceForMaxSpeed = 3.0f;

	/// <summary>
	/// Starts at maxMoveSpeed in Start and after that only decreases, by distance × 0.001 per
	/// second, while the target is farther than walkingDistanceLimit.
	/// </summary>
	float newMaxMoveSpeed;
	public float maxMoveSpeed = 8.0f;
	float minMoveSpeed = 1.0f;
	/// <summary>
	/// Strict bounds checked by IsWithinBounds for Playing moves and for the pre-shot slide; a
	/// point exactly on a limit is rejected.
	/// </summary>
	public float maxXLimit, minXLimit, maxZLimit, minZLimit;
	float moveSpeed;
	bool isSuperShot;
	bool canMove = true;
	
	public string serveSide;
	/// <summary>
	/// ChangeState sets the x limits for the chosen side; serveZPos is the z used for both the
	/// serve start and the rally start position.
	/// </summary>
	public float serveMinXLimit, serveMaxXLimit, serveZPos = -0.25f;
	public MeshRenderer sphere;
	float shootAnimationSpeed = 2.0f;
	float moveAnimationSpeed = 0.5f;
	/// <summary>
	/// Also used in Update to turn the serve clip length into the serve deadline.
	/// </summary>
	public float serveAnimationSpeed = 0.6f; // 1 = normal
    public bool preparingServe, releaseServe;
    public bool releasingServe, preparingShot, releasingShot;
    public bool readyToServe;
    public Vector3 serveShootForce = Vector3.zero;
    public float serveCurvature;
    /// <summary>
    /// Seconds before the serve deadline during which readyToServe is true.
    /// </summary>
    float serveTimeWindow = 1.5f;
    /// <summary>
    /// Deadline shared by the serve release and by the end of shot preparation.
    /// </summary>
    float delayedTime;
    Vector3 netPosition;
    public bool adjustingPosition, adjustingRotation;
    Vector3 targetAdjustPosition, targetAdjustRotation;
    /// <summary>
    /// adjustTime is the countdown for the pre-shot slide and the base of the stroke crossfade;
    /// adjustTimeRot is both the rotation smoothing time and its countdown.
    /// </summary>
    float adjustSpeed, adjustTime, adjustTimeRot;
    Vector3 defaultShootTarget;
    Vector3 defaultShootEffect;
    float shotStrength;
    bool defaultShotIsLob;
    public bool serveReleased;

    /// <summary>
    /// Ring buffer of the last five target offsets; Move averages them so a jumping target gives a
    /// steadier direction.
    /// </summary>
    Vector3[] moveDirArray;
    int moveDirArraySize = 5;
	
	float distanceToTarget;
	int moveDirIndex = 0;
	float walkingDistanceLimit = 2.0f;
	
	public bool playingWin, playingLose;
	public bool playedWin, playedLose;
	
	int currentAnimation;
	
	float crossFadeTime = 0.2f;
	
	
	/// <summary>
	/// Starts far in the past so the first hit passes HitBall's 0.5 s guard.
	/// </summary>
	float lastHitTime = -10.0f;
	
	float minimumDistance = 0.3f;
	
	float normalAdjustTimeRot = 0.05f;
	
	float timeSinceLastHit;
	
	int currentShotType;
	
	TutorialManager tutorialManager;
   
	// Use this for initialization
	void Awake() {

		// Only the marker is looked up here; every other scene lookup happens in Start.
		marker = GameObject.Find("Marker").GetComponent(typeof(MarkerScript)) as MarkerScript;
	
	}


    /// <summary>
    /// Time to reach the player is |dz / vz|, and x and y are extrapolated linearly over that time,
    /// with y velocity shifted by one fifth of gravity. Example: player z -5, ball at z 0 moving
    /// (2, 1, -10), gravity -9.81: delay 0.5, dx 1, dy 0.5 × (1 - 1.962) = -0.481, so the result is
    /// ball + (1, -0.481, -5).
    /// </summary>
    public Vector3 CalculateNextBallPosition(Vector3 playerPosition, out float ballDelay) {
		Vector3 ballPosition = ball.transform.position;
		float distZ = 0;
		distZ = playerPosition.z - ball.transform.position.z;
		if (Mathf.Abs(ball.rigidbody.velocity.z) > 0.5f) {
			ballDelay = Mathf.Abs(distZ/ball.rigidbody.velocity.z);
			float distX = ballDelay * ball.rigidbody.velocity.x;
			float distY = ballDelay * (ball.rigidbody.velocity.y + (Physics.gravity.y/5));
			ballPosition = new Vector3(distX, distY, distZ);
			return ballPosition + ball.transform.position;
		} else {
			// A ball barely moving in z would give a huge or infinite delay, so its current
			// position and a fixed 0.1 s are returned instead.
			ballDelay = 0.1f;
			return ball.transform.position;
		}
	}
	
	public bool CanMove() {
		return canMove;
	}
	
	public void CanMove(bool newState) {
		canMove = newState;
	}
	
	/// <summary>
	/// Returns every state change to normal time scale and a movable player; only Serving clears
	/// serveReleased, and any state but Waiting stops the win or lose sequence.
	/// </summary>
	public void ChangeState(int newState) {
		canMove = true;
		currentState = newState;
		isSuperShot = false;
		if (managerScript != null) {
			managerScript.SetNormalTimeScale();
		}
		
		if (newState == (int)states.Serving) {
			serveReleased = false;
		}
		
		if (newState != (int)states.Waiting) {
			playingWin = playingLose = false;
		}

	}
	
	/// <summary>
	/// Only the exact string "right" takes the first branch; any other value is treated as the
	/// other side. Serving on "right" starts at x 1.3 inside 1.3..4.7, otherwise at 0.4 inside
	/// -2.9..0.4; Playing puts the player at -1.5 for "right", else 3.5.
	/// </summary>
	public void ChangeState(int newState, string param) {
		ChangeState(newState);
		if (newState == (int)states.Serving) {
			serveSide = param;
			if (serveSide == "right") {
				serveMinXLimit = 1.3f;
				serveMaxXLimit = 4.7f;
				Vector3 startPos = new Vector3(serveMinXLimit, transform.position.y, serveZPos);
				transform.position = startPos;
			} else {
				serveMinXLimit = -2.9f;
				serveMaxXLimit = 0.4f;
				Vector3 startPos = new Vector3(serveMaxXLimit, transform.position.y, serveZPos);
				transform.position = startPos;
			}
		}
		if (newState == (int)states.Playing) {
			serveSide = param; // value is "right" or "left"
			float posX;
			if (serveSide == "right") {
				posX = -1.5f;
			} else {
				posX = 3.5f;
			}
			Vector3 pos = new Vector3(posX, transform.position.y, serveZPos);
			transform.position = pos;
		}
		// The marker follows only the player on the lower-z side of the net.
		if (transform.position.z < netPosition.z) {
			marker.transform.position = transform.position;
		}
	}
	
	/// <summary>
	/// Stops the ball from colliding with this player's collider after a hit or serve;
	/// ReactivateBallPlayerCollisions is scheduled only by Update's serve release.
	/// </summary>
	private void DeactivateBallPlayerCollisions() {
		Physics.IgnoreCollision(collider, ball.gameObject.collider);
	}
	
	/// <summary>
	/// The lower-side player turns a further 180 degrees, and the turn uses twice the normal
	/// smoothing time.
	/// </summary>
	public void FaceCamera() {
		targetAdjustRotation = originalRotation.eulerAngles;
		if (isPlayerDownSide) {
			targetAdjustRotation.y += 180;
		}
		adjustingRotation = true;
		adjustTimeRot = normalAdjustTimeRot * 2;
	}
	
	public void FaceOriginalRotation() {
		targetAdjustRotation = originalRotation.eulerAngles;
		adjustingRotation = true;
		adjustTimeRot = normalAdjustTimeRot;
	}
	
	public void FaceTarget(Vector3 targetPos) {
		Vector3 relativePos = targetPos - transform.position;
		Quaternion lookAtRotation = Quaternion.LookRotation(relativePos); 
		targetAdjustRotation = lookAtRotation.eulerAngles;
		adjustTimeRot = normalAdjustTimeRot;
		adjustingRotation = true;
	}
	
	public int GetCurrentShotType() {
		return currentShotType;
	}
	
	/// <summary>
	/// Runs from Update when the slide ends. preparingShot and releasingShot change even when the
	/// 0.5 s guard rejects the hit, so the stroke still finishes and returns to idle.
	/// </summary>
	private void HitBall(Vector3 hitForce, Vector3 shootEffect) {
		DeactivateBallPlayerCollisions();
		FaceOriginalRotation();
		preparingShot = false;
		releasingShot = true;
		// prevent multiple hits
		timeSinceLastHit = Time.time - lastHitTime;
		if (timeSinceLastHit >= 0.5f) {
			// Restores the stroke clip speeds that PrepareShot slowed or sped up for the wind-up.
			player.animation["golpe"].speed = shootAnimationSpeed;
			player.animation["reves"].speed = shootAnimationSpeed;
			player.animation["smash"].speed = shootAnimationSpeed;
			// A nonzero effect z marks a power shot: the effect object is turned off and the power
			// of this player's side is reset through the manager.
			if (Mathf.Abs(shootEffect.z) > 0) {
				SetEffectActive(false);
				if (isPlayerDownSide) {
					managerScript.resetPowerOne();
				} else {
					managerScript.resetPowerTwo();
				}
			}
			// The ball is shot only while an external caller has set a shot type other than None.
			if (currentShotType != (int)shotTypes.None) {
				lastHitTime = Time.time;
				ball.Shoot(hitForce, shootEffect);
				if (shootEffect.z != 0) onBallSuperShoot(hitForce, shootEffect.x);
				else onBallShoot(hitForce, shootEffect.x);
				
				// A power shot raises the super-shot event for any nonzero z, but scores only when
				// z is exactly -1.
				if (shootEffect.z == -1) {
					GameManager.AddScore(GameManager.SUPERSHOT, 0);
				}
				
				// tutorial actions
				if (managerScript.tutorialGame && tutorialManager != null) {
					tutorialManager.ActionTaken("hitball", hitForce);
					tutorialManager.ActionTaken("effect", shootEffect);
					// A hit force with y above 50 also counts as a lob for the tutorial.
					if (hitForce.y > 50) {
						tutorialManager.ActionTaken("lobshot", hitForce);
					}
				}
			}
			canMove = true;
		}
	}
	
	/// <summary>
	/// Repeats a peer's shot from a given force and curvature, with no events, power reset or
	/// tutorial actions.
	/// </summary>
	public void HitBallMP(Vector3 hitForce, float curvature) {
		DeactivateBallPlayerCollisions();
		FaceOriginalRotation();
		preparingShot = false;
		releasingShot = true;
		// prevent multiple hits
		timeSinceLastHit = Time.time - lastHitTime;
		if (timeSinceLastHit >= 0.5f) {
			player.animation["golpe"].speed = shootAnimationSpeed;
			player.animation["reves"].speed = shootAnimationSpeed;
			player.animation["smash"].speed = shootAnimationSpeed;
			// the peer's shot, a power shot when PowerShot said so
			ball.Shoot(hitForce, new Vector3(curvature, 0, isSuperShot ? -1 : 0));
			isSuperShot = false; // the shot that used the flag ends it
			if (currentShotType != (int)shotTypes.None) {
				lastHitTime = Time.time;
				if (animated) {
					if (isSuperShot) {
						isSuperShot = false;
					}
				}
			}
			canMove = true;
		}
	}

    private bool IsWithinBounds(Vector3 newPos) {
		return (newPos.x < maxXLimit && newPos.x > minXLimit && newPos.z > minZLimit && newPos.z < maxZLimit);
	}
	
    /// <summary>
    /// Called with a target point each frame; when the player cannot move, the target becomes its
    /// own position, so the distance is zero and the idle branch runs.
    /// </summary>
    public void Move(Vector3 targetPos) {
		if (!canMove) {
			targetPos = transform.position;
		}
        // Movement is skipped entirely while a serve, a shot or a win or lose animation is in
        // progress.
        if (!preparingServe && !releasingServe && !preparingShot && !releasingShot && !playingWin && !playingLose) {
			Vector3 moveVec = new Vector3();
			targetPos.y = transform.position.y;
			distanceToTarget = Vector3.Distance(targetPos, transform.position);
			moveDirArray[moveDirIndex] = targetPos - transform.position;
			moveDirIndex++;
			if (moveDirIndex >= moveDirArraySize) {
				moveDirIndex = 0;
			}
			// raquet rest time
			if (Time.timeSinceLevelLoad < 0.3f) {
				for (int i=0; i<moveDirArraySize; i++) {
					moveDirArray[i] = Vector3.zero;
				}
			}
			if (distanceToTarget > minimumDistance) {
				// smooth movement
				Vector3 smoothDir = Vector3.zero;
				for (int i=0; i<moveDirArraySize; i++) {
					smoothDir += moveDirArray[i];
				}
				// The average of raw offsets is not normalized, so a distant target also moves the
				// player faster.
				smoothDir /= moveDirArraySize;

				moveVec = transform.position;
				if (distanceToTarget > walkingDistanceLimit) {
					newMaxMoveSpeed -= distanceToTarget * 0.001f * Time.deltaTime;
				}
				// Lerp clamps its factor to 0..1. Example with the defaults: distance 1.65 gives
				// (1.65 - 0.3) / (3 - 0.3) = 0.5, so speed = 1 + (8 - 1) × 0.5 = 4.5.
				moveSpeed = Mathf.Lerp(minMoveSpeed, newMaxMoveSpeed, (distanceToTarget-minimumDistance)/(distanceForMaxSpeed-minimumDistance));
				moveVec += smoothDir * moveSpeed * Time.deltaTime;
				moveVec.y = -1;
				// While serving, the player only slides along x, and only while strictly inside
				// the serve limits and more than minimumDistance away from the target in x.
				if (currentState == (int)states.Serving) {
					//move straight
					moveVec.z = transform.position.z;
					float targetDistanceX = Mathf.Abs(targetPos.x - transform.position.x);
					if (moveVec.x < serveMaxXLimit && moveVec.x > serveMinXLimit && targetDistanceX > minimumDistance) {
						transform.position = moveVec;
						if (animated) {
							sphere.enabled = true;
							ballShadow.enabled = false;
							Vector3 relativePos = targetPos - transform.position;
							Quaternion lookAtRotation = Quaternion.LookRotation(relativePos);
							// The x angle of the look rotation is dropped so the body does not
							// tilt toward the target.
							Vector3 newLookAt = new Vector3(0, lookAtRotation.eulerAngles.y, lookAtRotation.eulerAngles.z);
							lookAtRotation.eulerAngles = newLookAt;
							targetAdjustRotation = lookAtRotation.eulerAngles;
							player.animation["walk_ball"].speed = moveAnimationSpeed + smoothDir.magnitude;
							adjustingRotation = true;
							if (!player.animation.IsPlaying("walk_ball")) {
								player.animation.CrossFade("walk_ball", crossFadeTime);
							}
						}
					} else {
						if (animated && !serveReleased) {
							if (!player.animation.IsPlaying("idle_serve")) {
								player.animation.CrossFade("idle_serve", crossFadeTime);
							}
							FaceOriginalRotation();
						}
					}
				}
				if (currentState == (int)states.Playing) {
					sphere.enabled = false;
					if (IsWithinBounds(moveVec)) {
						transform.position = moveVec;
						if (animated) {
							Vector3 relativePos = targetPos - transform.position;
							Quaternion lookAtRotation = Quaternion.LookRotation(relativePos);
							targetAdjustRotation = lookAtRotation.eulerAngles;
							// define animations
							// if far, RUN
							if (distanceToTarget > walkingDistanceLimit) {
								player.animation["run"].speed = moveAnimationSpeed + smoothDir.magnitude/3;
								if (!player.animation.IsPlaying("run")) {
									player.animation.CrossFade("run", crossFadeTime);
								}
							}
							// if close enough, move normal
							if (distanceToTarget < walkingDistanceLimit) {
								// find out sector - forward, backward or sideways
								Vector3 currentDirection;
								// currentDirection points toward the net: -z for the player beyond
								// it, +z for the other.
								if (transform.position.z > netPosition.z) {
									currentDirection = new Vector3(0, 0, -1);
								} else {
									currentDirection = new Vector3(0, 0, 1);
								}
								Vector3 pointDirection = Vector3.Normalize(targetPos - transform.position);
								pointDirection.y = 0;
								float angle = Vector3.Angle(currentDirection, pointDirection);

								float forwardBackLimit = 65;
								float sideLimit = 120;
								
								// Angle sectors: under 65 degrees is forward walking, 65 to 120
								// sideways, anything larger backwards; the heading is offset so
								// the sideways and backwards clips face the right way.
								if (angle < forwardBackLimit) {
									player.animation["walk"].speed = moveAnimationSpeed + smoothDir.magnitude/1.5f;
									if (!player.animation.IsPlaying("walk")) {
										player.animation.CrossFade("walk", crossFadeTime);
									}
								} else if (angle < sideLimit) { // sideways
									if (targetPos.x < transform.position.x) {
										Vector3 rot = new Vector3(0, 90, 0);
										targetAdjustRotation += rot;
									} else {
										Vector3 rot = new Vector3(0, 270, 0);
										targetAdjustRotation += rot;
									}
									// Sideways offsets are set for the lower side; the upper
									// player needs an extra half turn.
									if (!isPlayerDownSide) {
										targetAdjustRotation.y += 180;
									}
									player.animation["walk_side"].speed = moveAnimationSpeed + smoothDir.magnitude;
									if (!player.animation.IsPlaying("walk_side")) {
										player.animation.CrossFade("walk_side", crossFadeTime);
									}
								} else { // backwards
									Vector3 rot = new Vector3(0, -180, 0);
									targetAdjustRotation += rot;
									player.animation["walk_back"].speed = moveAnimationSpeed + smoothDir.magnitude;
									if (!player.animation.IsPlaying("walk_back")) {
										player.animation.CrossFade("walk_back", crossFadeTime);
									}
								}
								
							}
							adjustTimeRot = normalAdjustTimeRot;
							adjustingRotation = true;
						}
					} else {
						// A step that would leave the bounds is dropped and the player idles in
						// place.
						if (animated) {
							player.animation.CrossFade("idle", crossFadeTime);
						}
					}
				}
			} else {
				if (animated) {
					if (currentState == (int)states.Serving) {
						if (!serveReleased) {
							sphere.enabled = true;
							ballShadow.enabled = false;
							if (!player.animation.IsPlaying("idle_serve")) {
								player.animation.CrossFade("idle_serve", crossFadeTime);
							}
						}
					}
					if (currentState == (int)states.Playing && !player.animation.IsPlaying("idle")) {
						player.animation.CrossFade("idle", crossFadeTime);
					}
					
					// Within minimumDistance the player stops and turns back to its original
					// heading.
					FaceOriginalRotation();
				}
			}
        }
	}
	
	private void onBallShoot(Vector3 hitForce, float curvature) {
		if (BallShootDispatcher != null) 
			 BallShootDispatcher(hitForce, curvature);
	}
	

	private void onBallSuperShoot(Vector3 hitForce, float curvature) {
		if (BallSuperShootDispatcher != null) 
			 BallSuperShootDispatcher(hitForce, curvature);
	}

	private void onPrepareServe() {
		if (PrepareServeDispatcher != null) 
			 PrepareServeDispatcher();
	}
	
	private void onPrepareShot(Vector3 target, bool isLobShot) {
		if (PrepareShotDispatcher != null) 
			 PrepareShotDispatcher(target, isLobShot);
	}
	
	private void onServe(Vector3 hitForce, float curvature) {
		if (ServeDispatcher != null) 
			 ServeDispatcher(hitForce, curvature);
	}
	
	private void onServeDefault(Vector3 hitForce, float curvature) {
		if (ServeDefaultDispatcher != null) 
			 ServeDefaultDispatcher(hitForce, curvature);
	}
	
	private void OnTriggerEnter(Collider other) {
		if (other.gameObject.name == "Ball") {
		}
	}
	
	/// <summary>
	/// FaceCamera runs even when not animated, but the Waiting state and the lose flags are set
	/// only for animated players; playingLose keeps a repeat call from restarting the clip.
	/// </summary>
	public void playLoseAnimation() {
		FaceCamera();
		if (animated) {
			if (!playingLose) {
				currentState = (int)states.Waiting;
				canMove = false;
				player.animation.CrossFade("lose");
				playingLose = true;
				playedLose = false;
			}
		}
	}
	
	/// <summary>
	/// Mirrors playLoseAnimation, with the win clip and flags.
	/// </summary>
	public void playWinAnimation() {
		FaceCamera();
		if (animated) {
			if (!playingWin) {
				currentState = (int)states.Waiting;
				canMove = false;
				player.animation.CrossFade("win");
				playingWin = true;
				playedWin = false;
			}
		}
	}
	
	/// <summary>
	/// Read only by HitBallMP, which clears it after the shot; ChangeState clears it too.
	/// </summary>
	public void PowerShot() {
		isSuperShot = true;
	}
	
    public void PrepareServe() {
        onPrepareServe();
        PrepareServeNow();
    }

    public void PrepareServeMP() {
        PrepareServeNow();
    }

    /// <summary>
    /// Only acts when animated: the sphere is shown in place of the ball mesh and shadow, and
    /// preparingServe makes Update start the serve clip and count down to Serve.
    /// </summary>
    private void PrepareServeNow() {
		if (animated) {
			FaceOriginalRotation();
			sphere.enabled = true;
			ballMesh.enabled = false;
			ballShadow.enabled = false;
			preparingServe = true;
			releaseServe = false;
		}
	}

	/// <summary>
	/// Returns 0 and changes nothing while a slide or a win or lose sequence is under way;
	/// otherwise returns the shot strength the automatic hit will use.
	/// </summary>
	public float PrepareShot(bool isLobShot) {
		if (adjustingPosition) {
			return 0;
		} 
		if (playingLose || playingWin) {
			return 0;
		}
		preparingShot = true;
		defaultShotIsLob = isLobShot;
		FaceOriginalRotation();
		targetAdjustPosition = CalculateNextBallPosition(transform.position, out adjustTime);
		float minTime = 0.01f;
		float maxTime = 0.8f;
		// Clamping the delay to 0.01..0.8 s gives a factor from 0 to 1 that sets both the slide
		// time and the stroke clip speed.
		adjustTime = Mathf.Clamp(adjustTime, minTime, maxTime);
		float adjustTimeLerp = Mathf.InverseLerp(minTime, maxTime, adjustTime);
		Vector3 distAdjustByY = targetAdjustPosition;
		Vector3 distAdjustByY2 = transform.position;
		distAdjustByY.y = 0;
		distAdjustByY2.y = 0;
		float distAdjust = Vector3.Distance(distAdjustByY, distAdjustByY2);
		float distances = distAdjust;
		float maxDist = 2.5f;
		// strength high if ball is closer
		shotStrength = Mathf.Clamp01(1 - distances/maxDist*1.2f);
		// The meeting point is pushed 0.8 toward this player's own baseline; a predicted height
		// above -0.5 means a smash, otherwise the side of the ball picks backhand or forehand, and
		// the x offset is mirrored for the upper player.
		if (transform.position.z < netPosition.z) { // bottom player
			targetAdjustPosition.z -= 0.8f;
			if (targetAdjustPosition.y > -0.5f) {
				currentAnimation = (int)shotTypes.Smash;
				targetAdjustPosition.x -= 0.2f;
			} else {
				if (targetAdjustPosition.x < transform.position.x) {
					currentAnimation = (int)shotTypes.Backhand;
					targetAdjustPosition.x += 0.7f;
				} else {
					currentAnimation = (int)shotTypes.Forehand;
					targetAdjustPosition.x -= 0.9f;
				}
			}
		} else {
			targetAdjustPosition.z += 0.8f;
			if (targetAdjustPosition.y > -0.5f) {
				currentAnimation = (int)shotTypes.Smash;
				targetAdjustPosition.x += 0.2f;
			} else {
				if (targetAdjustPosition.x > transform.position.x) {
					currentAnimation = (int)shotTypes.Backhand;
					targetAdjustPosition.x -= 0.7f;
				} else {
					currentAnimation = (int)shotTypes.Forehand;
					targetAdjustPosition.x += 0.9f;
				}
			}
		}
		delayedTime = Time.time + adjustTime;
		// A slide starts only when the ball is within 2.5 units and no more than one unit past the
		// player along z.
		if (distances < maxDist) {
			if (transform.position.z > netPosition.z) {
				if (transform.position.z > ball.transform.position.z - 1) {
					adjustingPosition = true;
				}
			} else if (transform.position.z < netPosition.z) {
				if (transform.position.z < ball.transform.position.z + 1) {
					adjustingPosition = true;
				}
			}
		} else { // ball is too far away
			adjustingPosition = false;
			preparingShot = true;
			targetAdjustPosition = transform.position;
			delayedTime = Time.time + 0.25f;
		}
		
		float animationSpeed = 0;
		float fastSpeed = 0.3f;
		float slowSpeed = 1.5f;
		switch (currentAnimation) {
			case (int)shotTypes.Forehand :
				fastSpeed = 0.3f;
				slowSpeed = 1.5f;
				// Less time gives a faster clip. Example: adjustTime 0.405 gives a factor of 0.5,
				// so the forehand runs at 1.5 + (0.3 - 1.5) × 0.5 = 0.9.
				animationSpeed = Mathf.Lerp(slowSpeed, fastSpeed, adjustTimeLerp);
				player.animation["golpe"].speed = animationSpeed;
			break;
			case (int)shotTypes.Backhand :
				fastSpeed = 0.2f;
				slowSpeed = 1;
				animationSpeed = Mathf.Lerp(slowSpeed, fastSpeed, adjustTimeLerp);
				player.animation["reves"].speed = animationSpeed;				
			break;
			case (int)shotTypes.Smash :
				// The smash uses two speed ranges that switch at a factor of 0.25; a factor of 0.2
				// gives 3.5 + (2.0 - 3.5) × 0.2 = 3.2.
				if (adjustTimeLerp >= 0.25f) {
					fastSpeed = 0.5f;
					slowSpeed = 2.5f;
				} else {
					fastSpeed = 2.0f;
					slowSpeed = 3.5f;
				}
				animationSpeed = Mathf.Lerp(slowSpeed, fastSpeed, adjustTimeLerp);
				player.animation["smash"].speed = animationSpeed;
			break;
		}
		
		// Player models 1 and 4 play the forehand clip at 40% of the computed speed.
		if (playerModel == 1 && currentAnimation == (int)shotTypes.Forehand) {
			AnimationState animation = player.animation["golpe"];
			animation.speed *= 0.4f;
		}
		if (playerModel == 4 && currentAnimation == (int)shotTypes.Forehand) {
			AnimationState animation = player.animation["golpe"];
			animation.speed *= 0.4f;
		}
		
		return shotStrength;
	}
	
	/// <summary>
	/// The target is stored before PrepareShot so that the hit at the end of the slide aims at it.
	/// </summary>
	public float PrepareShotEvent(Vector3 target, bool isLobShot) {
		onPrepareShot(target, isLobShot);
		SetDefaultShootTarget(target);
		return PrepareShot(isLobShot);
	}
	
	private void ReactivateBallPlayerCollisions() {
		Physics.IgnoreCollision(collider, ball.gameObject.collider, false);
	}
	
    public void ReleaseServe(Vector3 serveForce, float curvature) {
        onServe(serveForce, curvature);
        ReleaseServeNow(serveForce, curvature);
    }

    public void ReleaseServeMP(Vector3 serveForce, float curvature) {
        ReleaseServeNow(serveForce, curvature);
    }

    /// <summary>
    /// Only stores the force and curvature; the serve itself fires when Update's deadline passes.
    /// </summary>
    private void ReleaseServeNow(Vector3 serveForce, float curvature) {
		serveShootForce = serveForce;
		serveCurvature = curvature;
		releaseServe = true;
	}
	
	
    /// <summary>
    /// Called by Update at the serve deadline; clearing preparingServe makes it fire once, and
    /// lastHitTime makes HitBall ignore hits for the next 0.5 s.
    /// </summary>
    public void Serve(Vector3 serveForce, float curvature) {
		timeSinceLastHit = Time.time - lastHitTime;
		DeactivateBallPlayerCollisions();
		if (animated) {
			preparingServe = false;
			releasingServe = true;
			serveReleased = true;
			delayedTime = 0;
			
			// tutorial actions
			if (managerScript.tutorialGame && tutorialManager != null) {
				tutorialManager.ActionTaken("serve", serveForce);
			}
			
			Vector3 shootEffect = new Vector3(curvature, 0, 0);
			ball.Shoot(serveForce, shootEffect);
			sphere.enabled = false;
			ballMesh.enabled = true;
			ballShadow.enabled = true;
			lastHitTime = Time.time;
			player.animation.CrossFade("idle", 0.5f);
		} else {
			Vector3 shootEffect = new Vector3(curvature, 0, 0);
			ball.Shoot(serveForce, shootEffect);
			lastHitTime = Time.time;
		}
	}
	
	public void SetCurrentShotType(int newShotType) {
		currentShotType = newShotType;
	}
	
    /// <summary>
    /// Gives the serve a force with zero curvature, which Update uses if ReleaseServe is not called
    /// before the deadline.
    /// </summary>
    public void SetDefaultServe(Vector3 serveForce) {
        onServeDefault(serveForce, 0);
        serveShootForce = serveForce;
        serveCurvature = 0;
    }

    public void SetDefaultServeMP(Vector3 serveForce) {
        serveShootForce = serveForce;
        serveCurvature = 0;
    }

    public void SetDefaultShootEffect(Vector3 shootEffect) {
		defaultShootEffect = shootEffect;
	}
	
	public void SetDefaultShootTarget(Vector3 target) {
		defaultShootTarget = target;
	}
	
	public void SetEffectActive(bool isActive) {
		// BroadcastMessage reaches the effect object and all of its children.
		effectObject.BroadcastMessage("SetEffectActive", isActive);
	}
	
	// Use this for initialization
	void Start () {
	 
		ball = GameObject.Find("Ball").GetComponent(typeof(BallScript)) as BallScript;
		ballMesh = ball.GetComponent("MeshRenderer") as MeshRenderer;
		ballShadow = GameObject.Find("BallShadow").GetComponent("Projector") as Projector;
		netPosition = GameObject.Find("NetPosition").transform.position;
		managerScript = GameObject.Find("Manager").GetComponent("Manager") as Manager;
		
		if (managerScript.tutorialGame) {
			GameObject tutorialObj = GameObject.Find("TutorialManager");
			if (tutorialObj != null) {
				tutorialManager = tutorialObj.GetComponent("TutorialManager") as TutorialManager;
			}
		}
		
		// Decides which side of the net this player plays on; mirrored offsets in Move,
		// PrepareShot and FaceCamera depend on it.
		isPlayerDownSide = (netPosition.z - transform.position.z) > 0;
		
		sphere.enabled = false;
 
		newMaxMoveSpeed = maxMoveSpeed;
		
		moveDirArray = new Vector3[moveDirArraySize];
		for (int i=0; i<moveDirArraySize;i++) {
			moveDirArray[i] = Vector3.zero;
		}

		// The stroke, win and lose clips play once and then stop, which is what lets Update see
		// that they ended and clear releasingShot and the win or lose progress.
		if (animated) {
			player.animation["run"].wrapMode = WrapMode.Loop;
			player.animation["walk"].wrapMode = WrapMode.Loop;
			player.animation["walk_back"].wrapMode = WrapMode.Loop;
			player.animation["walk_side"].wrapMode = WrapMode.Loop;
			player.animation["walk_ball"].wrapMode = WrapMode.Loop;
			player.animation["idle"].wrapMode = WrapMode.Loop;
			player.animation["idle_serve"].wrapMode = WrapMode.Loop;
			player.animation["win"].wrapMode = WrapMode.Once;
			player.animation["lose"].wrapMode = WrapMode.Once;
			player.animation["golpe"].wrapMode = WrapMode.Once;
			player.animation["reves"].wrapMode = WrapMode.Once;
			player.animation["smash"].wrapMode = WrapMode.Once;
			
			player.animation["golpe"].speed = shootAnimationSpeed;
			player.animation["reves"].speed = shootAnimationSpeed;
			player.animation["smash"].speed = shootAnimationSpeed;
		}
		
		delayedTime = Time.time;
		
		player.animation.CrossFade("idle");
		
		if (headBone != null) {
			originalHeadRotation = headBone.rotation.eulerAngles.y;
		}
	}
	
	// Update is called once per frame
	void Update () {
		float pos;
		if (adjustingRotation) {
			pos = 0;
			Vector3 rot = transform.rotation.eulerAngles;
			// pos is reset to zero each frame, so SmoothDampAngle starts from no angular velocity
			// every call; 5000 caps the turn speed.
			rot.y = Mathf.SmoothDampAngle(transform.rotation.eulerAngles.y, targetAdjustRotation.y, ref pos, adjustTimeRot, 5000);
			transform.rotation = Quaternion.Euler(rot);
			
			adjustTimeRot -= Time.deltaTime;
			// When the time runs out, rotation ends within 1 degree; otherwise the smoothing time
			// becomes 0.001 s per remaining degree, e.g. 30 degrees left gives 0.03 s.
			if (adjustTimeRot <= 0) {
				float finalRotationTest = Mathf.Abs(rot.y - targetAdjustRotation.y);
				if (finalRotationTest < 1) {
					adjustingRotation = false;
					adjustTimeRot = normalAdjustTimeRot;
				} else {
					adjustTimeRot = finalRotationTest * 0.001f;
				}
				
			}
		}
		if (preparingServe) {
			// The serve clip starts once, and the deadline is 80% of its playing time: a 2 s clip
			// at speed 0.6 gives 2 / 0.6 × 0.8 ≈ 2.67 s, 3% longer for model 4.
			if (!player.animation.IsPlaying("serve")) {
				canMove = false;
				player.animation["serve"].speed = serveAnimationSpeed;
				float animationTime = player.animation["serve"].length / serveAnimationSpeed * 0.8f;
				if (playerModel == 4) {
					animationTime *= 1.03f;
				}
				delayedTime = Time.time + animationTime;
				player.animation.CrossFade("serve");
			}
		
			if (Time.time > delayedTime - serveTimeWindow && Time.time < delayedTime) {
				readyToServe = true;
			}
			if (Time.time >= delayedTime) {
				readyToServe = false;
				Serve(serveShootForce, serveCurvature);
				
			}
		}
		// Once the serve clip has finished, the ball is shown and collisions with it come back one
		// second later.
		if (releasingServe && !player.animation.IsPlaying("serve")) {
			ballMesh.enabled = true;
			releasingServe = false;
			serveReleased = true;
			Invoke("ReactivateBallPlayerCollisions", 1);
		}
		if (preparingShot) {
			// Until the deadline the matching stroke clip is kept playing; the crossfade shrinks
			// as the slide countdown runs down.
			if (Time.time >= delayedTime) {
				preparingShot = false;
				canMove = true;
			} else {
				string animName = "";
				switch (currentAnimation) {
					case (int)shotTypes.Forehand:
						animName = "golpe";
					break;
					case (int)shotTypes.Backhand:
						animName = "reves";
					break;
					case (int)shotTypes.Smash:
						animName = "smash";
					break;
				}
				if (!player.animation.IsPlaying(animName)) {
					player.animation.CrossFade(animName, adjustTime*0.7f);
				}
			}
		}
		if (releasingShot) {
			// Crossfades to idle over 1.2 s, and the flag stays set until no stroke clip is
			// playing.
			player.animation.CrossFade("idle", crossFadeTime*6);
			if (!player.animation.IsPlaying("golpe") && !player.animation.IsPlaying("reves") && !player.animation.IsPlaying("smash")) {
				releasingShot = false;
			}
		}
		if (adjustingPosition) {
			Vector3 newPos = transform.position;
			float adjustPos = 0;
			// The shared velocity is reset each frame and the smoothing time is scaled by time
			// scale, so slow motion lengthens the slide.
			newPos.x = Mathf.SmoothDamp(transform.position.x , targetAdjustPosition.x, ref adjustPos, (adjustTime)*Time.timeScale);
			newPos.z = Mathf.SmoothDamp(transform.position.z, targetAdjustPosition.z, ref adjustPos, (adjustTime)*Time.timeScale);
			
			if (IsWithinBounds(newPos)) {
				transform.position = newPos;
			}
			
			adjustTime -= Time.deltaTime;
			
			// At the end of the slide, the force toward the stored target is computed from the
			// ball's current position (a lob passes zero effect) and the hit is made, unless a
			// stroke is already being released.
			if (adjustTime <= 0) {
				adjustingPosition = false;
				if (!releasingShot) {
					Vector3 hitForce;
					if (defaultShotIsLob) {
						hitForce = ShotScript.CalculateLobForceToTarget(ball.gameObject.transform.position, defaultShootTarget, 0, shotStrength);
					} else {
						hitForce = ShotScript.CalculateForceToTarget(ball.gameObject.transform.position, defaultShootTarget, defaultShootEffect, shotStrength);
					}
					HitBall(hitForce, defaultShootEffect);
				}
			}
		}
		
		// final animations for win and lose
		if (currentState == (int)states.Waiting) {
			if (playingLose) {
				if (!player.animation.IsPlaying("lose") && !playedLose) {
					player.animation.CrossFade("lose");
				}
				// The clip counts as played once it is past 80%, which stops it from being
				// restarted.
				if (player.animation["lose"].normalizedTime > 0.8f) {
					playedLose = true;
				}
			}
			if (playingWin) {
				if (!player.animation.IsPlaying("win") && !playedWin) {
					player.animation.CrossFade("win");
				}
				if (player.animation["win"].normalizedTime > 0.8f) {
					playedWin = true;
				}
			}
			// A Waiting player with no win or lose sequence hides the sphere and idles.
			if (!playingWin && !playingLose && !player.animation.IsPlaying("idle")) {
				sphere.enabled = false;
				player.animation.CrossFade("idle", 0.5f);
			}
		}
		
	}


}
