/*
 * Runs a timed target-shooting minigame: a thrower swings left and right and fires the ball on a
 * timer, while targets of shrinking size spawn on the court beyond the net. Each Update runs
 * target generation, shooting, difficulty and the clock in that order. BallCourtCollision scores a
 * hit on the closest target under the contact point, adds seconds to the clock and keeps a streak
 * multiplier. When the clock reaches zero, the results screen shows the points and the game stops.
 */
using UnityEngine;
using System.Collections;

public class Minigame1Manager : MonoBehaviour {
	float ballShootingInterval = 2.5f;
	BallScript ball;
	public GameObject ballObject;
	public Transform ballThrowerBone;
	public Transform ballThrowTransform;
	public Color bigTargetColor;
	/// <summary>
	/// Counts court contacts past the net since the last shot; DelayedShootBall sets it back to 0.
	/// </summary>
	int bounceNumber = 0;
	/// <summary>
	/// Allows at most one scored target per shot; set on each shot, cleared after a hit or a missed
	/// first bounce.
	/// </summary>
	bool canDestroyTarget = false;
	float currentMaxTargetScale = 0.5f;
	float currentMinTargetScale = 0.5f;
	bool gameEnded = false;
	public GameObject instructionsScreen;
	bool instructionsShowing = false;
	Manager manager;
	int maxStreakMultiplier = 5;
	float maxTargetScale = 0.5f;
	float maxYRotation = 0.0f;
	public Color mediumTargetColor;
	float minTargetScale = 0.2f;
	float minTargetTTL = 3.0f;
	float minYRotation = 0.0f;
	float netZPosition = 0.0f;
	float nextBallShootingTime = 0.0f;
	float nextTargetGenerationTime = 0.0f;
	Color originalTextColor;
	int points = 0;
	public GUIText pointsCounter;
	int prevNumber = 0;
	public GameObject resultsScreen;
	float rotSpeed = 20.0f;
	public Color smallTargetColor;
	int startTime = 45;
	int streakLength = 0;
	public GameObject targetPrefab;
	ArrayList targets;
	int targetAmountLimit = 5;
	float targetGenerationInterval = 2.0f;
	float targetGenerationIntervalSway = 0.3f;
	float targetTTL = 10.0f;
	bool targetWasHit = false;
	public GUIText timeCounter;
	float timeLeft = 0.0f;
	float totalPlayedTime = 0.0f;
	
	/// <summary>
	/// Only contacts with the ball at or past the net count. A first bounce that hits no target
	/// resets the streak. A hit multiplies its points by the streak, which is capped at 5, and adds
	/// points times streak divided by 30 seconds to the clock. For example, 124 points at streak 2
	/// add 248 to the score and about 8.3 seconds.
	/// </summary>
	void BallCourtCollision(Collision collision) {
		if(!gameEnded){
			if(ball.transform.position.z >= netZPosition){
				this.bounceNumber++;
				
				GameObject target = CheckTargetBallCollision(collision.contacts[0].point);
				if(target != null && canDestroyTarget){
					int targetPoints = GetTargetHitPoints(target.transform, collision.relativeVelocity.magnitude);
					if(this.streakLength < maxStreakMultiplier)
						this.streakLength++;
					this.points += targetPoints*this.streakLength;
					int[] targetResult = new int[2] {targetPoints, this.streakLength};
					target.SendMessage ("BallCollision", targetResult);
					this.timeLeft += targetPoints*this.streakLength / 30.0f;
					this.targetWasHit = true;
					this.canDestroyTarget = false;
					// The next shot comes 0.5 s after a hit instead of waiting out the full
					// interval.
					this.nextBallShootingTime = Time.time + 0.5f;
				}
			
				if(bounceNumber == 1 && !this.targetWasHit){
					this.streakLength = 0;
					this.canDestroyTarget = false;
				}
				// Cleared after every bounce so a hit counts only for the bounce it happened on.
				this.targetWasHit = false;
			}
		}
	}

	/// <summary>
	/// Compares positions on the court plane, ignoring height, and returns the closest target whose
	/// radius contains the point, or null. The radius is scale times 10 over 2, so scale 0.4 gives
	/// 2 units.
	/// </summary>
	GameObject CheckTargetBallCollision (Vector3 ballPosition) {
		float distanceToClosestTarget = 100.0f;
		GameObject targetResult = null;

		foreach(GameObject hitTarget in targets){
			if(hitTarget != null){
				Vector2 target2D = new Vector2(hitTarget.transform.position.x, hitTarget.transform.position.z);
				Vector2 ball2D = new Vector2(ballPosition.x, ballPosition.z);
				float distanceToTarget = Vector2.Distance(target2D, ball2D);
				float targetRadius = hitTarget.transform.localScale.x*10 / 2.0f;
				
				if(distanceToTarget < targetRadius && distanceToTarget < distanceToClosestTarget){
					distanceToClosestTarget = distanceToTarget;
					targetResult = hitTarget;
				}
			}
		}
		return targetResult;
	}

	/// <summary>
	/// Destroyed targets compare equal to null in Unity, so rebuilding the list keeps only live
	/// ones for the count and spacing checks.
	/// </summary>
	public void CleanUpTargets () {
		ArrayList newTargetsArray = new ArrayList();
		foreach(GameObject hitTarget in targets){
			if(hitTarget != null){
				newTargetsArray.Add(hitTarget);
			}
		}
		targets = newTargetsArray;
	}
	
	void DelayedShootBall () {
		Vector3 throwDirection = new Vector3();
		// The thrower swings between 250 and 290 degrees, so the sideways aim runs from 24 at 250
		// degrees to -24 at 290 degrees.
		throwDirection.x = (270-this.ballThrowerBone.rotation.eulerAngles.y) * 1.2f;
		throwDirection.y = Random.Range(32f,40f);
		throwDirection.z = Random.Range(160,200) * -1;
		this.ball.SetBounce (1.0f);
		this.ball.Shoot(throwDirection, Vector3.zero);
		this.canDestroyTarget = true;
		this.bounceNumber = 0;
	}

	/// <summary>
	/// Sums a flat 4 points with four weighted parts. Smaller targets earn up to 80, a hit nearer
	/// the centre up to 50, a speed of up to 40 earns up to 30, and a spin shot earns 50. For
	/// example, scale 0.2 (radius 1), a hit 0.49 from the centre and speed 20 give 4 + 80 + 25 + 15
	/// = 124. Returns 0 if the ball is on the near side of the net.
	/// </summary>
	public int GetTargetHitPoints (Transform targetTransform, float ballVelocity) {
		if(this.ball.transform.position.z < this.netZPosition){
			return 0;
		}
		
		float distanceFactor = 1 - Mathf.InverseLerp(minTargetScale, maxTargetScale, targetTransform.localScale.x);
		Vector2 target = new Vector2(targetTransform.position.x, targetTransform.position.z);
		Vector2 ball = new Vector2(this.ball.transform.position.x, this.ball.transform.position.z);
		float distanceToCenter = Vector2.Distance(target, ball);
		
		float currentTargetRadius = targetTransform.localScale.x*10 / 2.0f;
		
		float distanceToCenterFactor = 1 - (distanceToCenter + 0.01f) / currentTargetRadius;
		
		float minExpectedVelocity = 0.0f;
		float maxExpectedVelocity = 40.0f;
		float ballVelocityFactor = Mathf.InverseLerp(minExpectedVelocity, maxExpectedVelocity, ballVelocity);
		
		float spinFactor = 0.0f;
		if(this.ball.wasBananaShot){
			spinFactor = 1.0f;
		}
		
		float pointsGot = 0.0f;
		float normalHitPoints = 4.0f;

		float distanceFactorPoints = 80.0f;
		float ballCenterPoints = 50.0f;
		float ballVelocityPoints = 30.0f;
		float spinPoints = 50.0f;
		
		pointsGot += normalHitPoints;
		pointsGot += distanceFactorPoints*distanceFactor;
		pointsGot += ballCenterPoints*distanceToCenterFactor;
		pointsGot += ballVelocityPoints*ballVelocityFactor;
		pointsGot += spinPoints*spinFactor;
		
		// Setting this here keeps BallCourtCollision from treating this bounce as a miss.
		this.targetWasHit = true;
		
		return (int)pointsGot;
	}

	void HandleBallShooting () {
		// Swings the thrower and reverses direction once it passes the 250 to 290 degree limits
		// that Start sets.
		this.ballThrowerBone.Rotate(0, rotSpeed*Time.deltaTime, 0, Space.World);
		
		if(rotSpeed > 0){
			if(this.ballThrowerBone.rotation.eulerAngles.y > this.maxYRotation)
				rotSpeed *= -1;
		}
		
		if(rotSpeed < 0){
			if(this.ballThrowerBone.rotation.eulerAngles.y < this.minYRotation)
				rotSpeed *= -1;
		}

		if(Time.time >= nextBallShootingTime)
			ShootBall();
	}

	/// <summary>
	/// Difficulty rises in stages. The smallest spawn scale falls from 0.5 to 0.2 over about 30 s,
	/// then the largest falls at half that rate over about 60 s, after which shots come every 2.2
	/// s. Target lifetime shrinks from 10 s toward 3 s only once the first stage is done.
	/// </summary>
	void HandleGameDifficulty () {
		if(this.currentMinTargetScale > this.minTargetScale){
			this.currentMinTargetScale -= Time.deltaTime * 0.01f;
		}
		else{
			if(this.currentMaxTargetScale > this.minTargetScale){
				this.currentMaxTargetScale -= Time.deltaTime * 0.005f;
			}
			else{
				this.ballShootingInterval = 2.2f;
			}
			if(this.targetTTL > this.minTargetTTL){
				this.targetTTL -= Time.deltaTime * 0.05f;
			}
		}
	}

	void HandleTargetGeneration () {
		CleanUpTargets();
		// Spawns at once when the field is empty after the first second, or when the timer is due.
		// At the limit of 5, only the timer is pushed back by 2 ± 0.3 s.
		if((Time.timeSinceLevelLoad > 1f && targets.Count == 0) || Time.time >= nextTargetGenerationTime){
			if(targets.Count < targetAmountLimit){
				SpawnTarget ();
			}
			else{
				nextTargetGenerationTime = Time.time + targetGenerationInterval + Random.Range(targetGenerationIntervalSway * -1, targetGenerationIntervalSway);
			}
		}
	}

	void HandleTimeCounter(){
		if(Time.timeScale > 0){
			// Dividing by timeScale turns scaled frame time back into real seconds, so a slowed
			// game does not slow the clock.
			this.totalPlayedTime += Time.deltaTime / Time.timeScale;
			this.timeLeft -= Time.deltaTime / Time.timeScale;
		}

		this.timeCounter.material.color = this.originalTextColor;
		this.timeCounter.text = Mathf.Ceil(timeLeft).ToString();

		// In the last 9 seconds the counter turns red and the audio plays once each time the
		// whole-second value changes.
		if(this.timeLeft <= 9){
			this.timeCounter.material.color = Color.red;
			
			int currentInt = (int) this.timeLeft;
			if(currentInt != this.prevNumber){
				this.prevNumber = currentInt;
				this.audio.Play();
			}
		}
		
		// Ends the game: shows the score, stops the Manager and the game sounds, and frees the
		// cursor.
		if(this.timeLeft <= 0.0f){
			resultsScreen.active = true;
			resultsScreen.SendMessage("SetLabel", this.points.ToString());
			this.gameEnded = true;
			GUIScoreContinueScreen.EndPortalGame();
			this.manager.enabled = false;
			Screen.lockCursor = false;
			SoundManager.DisableSounds();
		}
	}

	void LoseMatchContinue(){
		SoundManager.EnableSounds();
		SoundManager.PlayClick();
		Application.LoadLevel("MainMenu");
	}
	
	void LoseMatchTryAgain(){
		SoundManager.EnableSounds();
		SoundManager.PlayClick();
		Application.LoadLevel("Minigame1");
	}

	void ShootBall () {
		nextBallShootingTime = Time.time + ballShootingInterval;
		this.ball.MoveTo(ballThrowTransform.position);
		// The shot itself is applied 0.05 s after the ball is moved to the throw position.
		Invoke("DelayedShootBall", 0.05f);
	}

	void SpawnTarget () {
		// Scheduled first, so a spawn that gives up still waits a full interval before the next
		// try.
		nextTargetGenerationTime = Time.time + targetGenerationInterval + Random.Range(targetGenerationIntervalSway * -1, targetGenerationIntervalSway);
		float y = -2.5f;
		float minX = -3.0f;
		float maxX = 4.5f;
		float minZ = 15.0f;
		float maxZ = 24.0f;

		float targetScale = Random.Range(currentMinTargetScale, currentMaxTargetScale);

		bool validPosition = false;
		Vector3 targetPosition = Vector3.zero;
		int i = 0;
		// Picks random spots until none lies within scale times 10 of an existing target, and
		// abandons the spawn after about 100 tries.
		while(!validPosition){
			validPosition = true;
			float x = Random.Range(minX, maxX);
			float z = Random.Range(minZ, maxZ);
			targetPosition = new Vector3(x, y, z);
			
			foreach(GameObject hitTarget in targets){
				float minDistance = targetScale*10;
				if (Vector3.Distance(hitTarget.transform.position, targetPosition) < minDistance){
					validPosition = false;
				}
			}
			
			if(i++ > 100){
				return;
			}
		}

		GameObject newTargetObject = Instantiate(targetPrefab, targetPosition, Quaternion.identity) as GameObject;
		
		Target newTarget = newTargetObject.GetComponent(typeof(Target)) as Target;
		
		newTarget.PlaySpawnSound();
		
		newTarget.ChangeToRandomColor();

		// Colour follows the scale's position in the 0.2 to 0.5 range: above 0.3 is medium and
		// above 0.6 is big. Scale 0.35 gives 0.5, which is medium.
		float targetValueFactor = Mathf.InverseLerp(minTargetScale, maxTargetScale, targetScale);
		
		Color targetColor = smallTargetColor;
		if(targetValueFactor > 0.3f){
			targetColor = mediumTargetColor;
		}
		if(targetValueFactor > 0.6f){
			targetColor = bigTargetColor;
		}

		newTarget.ChangeColorTo(targetColor);
		newTarget.SetScale(targetScale);
		newTarget.SetTTL(this.targetTTL);

		targets.Add(newTargetObject);
	}

	void Start () {
		targets = new ArrayList();

		ball = ballObject.GetComponent(typeof(BallScript)) as BallScript;
		netZPosition = GameObject.Find("NetPosition").transform.position.z;
		manager = GameObject.Find("Manager").GetComponent(typeof(Manager)) as Manager;

		timeLeft = this.startTime;
		timeCounter.text = Mathf.Floor(timeLeft).ToString();
		
		points = 0;
		pointsCounter.text = points.ToString();

		originalTextColor = timeCounter.material.color;

		totalPlayedTime = 0;

		nextTargetGenerationTime = Time.time + 1.5f;
		
		SoundManager.Init();
		
		minYRotation = 250.0f;
		maxYRotation = 290.0f;
		
		nextBallShootingTime = Time.time + 2.0f;
	}

	void Update () {
		// While the instructions show, play is paused and a left click resumes it.
		if(instructionsShowing){
			this.manager.enabled = false;
			Screen.lockCursor = false;
			SoundManager.DisableSounds();
			instructionsScreen.active = true;
			if(Input.GetMouseButtonDown(0)){
				this.instructionsShowing = false;
				this.manager.enabled = true;
				SoundManager.EnableSounds();
				Screen.lockCursor = true;
				this.instructionsScreen.active = false;
			}
		}
		else{
				manager.resetPowerOne();
			if(!this.gameEnded){
				pointsCounter.text = points.ToString();

				HandleTargetGeneration();
				HandleBallShooting();
				HandleGameDifficulty();
				HandleTimeCounter();
			}
		}
	}
}
