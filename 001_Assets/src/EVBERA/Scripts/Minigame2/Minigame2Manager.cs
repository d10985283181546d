/*
 * Runs a wave-based invader minigame. It spawns a grid of invaders, marches them sideways and then
 * forward, and throws a ball on a timer. The round is lost when any invader crosses a depth line.
 * Start schedules the first spawn. Each frame, Update prunes destroyed invaders, reverses the
 * march at the side limits, checks the loss line and fires the ball when due. HandleInvaderDeath
 * speeds up the survivors and awards wave-scaled points, and an emptied list triggers MakeNewWave,
 * which hardens the settings and spawns again.
 */
using UnityEngine;
using System.Collections;

public class Minigame2Manager : MonoBehaviour {
	public GameObject ballObject;
	public Transform ballThrowTransform;
	BallScript ball;
	TennisCameraScript cameraScript;
	public bool canDestroyInvader = false;
	bool canShootBall = false;
	public bool gameEnded = false;
	ArrayList invaders;
	public GameObject invaderTemplate;
	//# of invaders
	float invaderAmount = 10;
	Manager manager;
	float nextBallShootingTime = 0.0f;
	int points = 0;
	public GUIText pointsCounter;
	public GameObject resultsScreen;
	public AudioSource SNDJump;
	int waveNumber = 1;
	int maxInvadersPerRow = 5;
	//row separator
	float xSpawnDistance = 1.5f;    //<---
	/// <summary>
	/// Gap between rows along z; each row spawns this much nearer than the previous one.
	/// </summary>
	float zSpawnDistance = 3.0f; //^--| 
	float xStartPos = -2.5f;
	float zStartPos = 25.0f;

	float leftLimit= -3.3f;
	float rightLimit = 5.0f;
	/// <summary>
	/// Any invader whose z drops below this ends the game; PlayJumpSound also measures urgency from
	/// it.
	/// </summary>
	float zLimit = 13.5f;

	/// <summary>
	/// Holds only "left" or "right"; it is copied to every invader each frame in UpdateInvaderList.
	/// </summary>
	string moveDirection = "right";

	float originalAnimSpeed = 1.0f;
	float originalMoveSpeed = 2.0f;
	float maxMoveSpeed = 6.0f;
	float maxAnimSpeed = 1.5f;
	
	float ballShootingInterval = 2.5f;

	void DelayedShootBall () {
		// Integer Random.Range excludes its maximum, so z lands between -80 and -99, throwing the
		// ball back toward negative z.
		Vector3 throwDirection = new Vector3(Random.Range(-20f,20f), Random.Range(20f,40f), Random.Range(80,100) * -1);
		this.ball.SetBounce (1.0f);
		this.ball.Shoot(throwDirection, Vector3.zero);
		// Kills only count once a ball is actually in flight.
		this.canDestroyInvader = true;
	}

	void HandleBallShooting () {
		if(Time.time >= nextBallShootingTime && canShootBall)
			ShootBall();
	}
	
	public int HandleInvaderDeath (float collisionMagnitude) {
		// The blend factor rises as invaders die. With 10 planned and 10 counted, t = 1 - 9/10 =
		// 0.1, giving anim 1.05 and move 2.4; with one counted, t = 1 and both reach their
		// maximums.
		float targetAnimSpeed = Mathf.Lerp(originalAnimSpeed, maxAnimSpeed, 1.0f - ((invaders.Count-1) / invaderAmount));
		float targetMoveSpeed = Mathf.Lerp(originalMoveSpeed, maxMoveSpeed, 1.0f - ((invaders.Count-1) / invaderAmount));
		foreach(Invader currentInvader in invaders){
			currentInvader.ChangeSpeed(targetAnimSpeed, targetMoveSpeed);
		}
		
		int gainedPoints = this.waveNumber*20;
		this.points += gainedPoints;
		// Overrides the regular interval so a fresh ball follows a kill half a second later.
		nextBallShootingTime = Time.time + 0.5f;
		return gainedPoints;
	}

	void HandleInvadersStates(){
		bool limitMarkLocal = false;
		foreach(Invader currentInvader in invaders){
			if(moveDirection == "left"){
				if(currentInvader.transform.position.x < leftLimit){
					limitMarkLocal = true; 
				}
			}
			if(moveDirection == "right"){
				if(currentInvader.transform.position.x > rightLimit){
					limitMarkLocal = true; 
				}
			}
			
			if(currentInvader.transform.position.z < zLimit){
				gameEnded = true;
				manager.enabled = false;
				cameraScript.fadeSpeed = 0.2f;
				cameraScript.FadeOutWithDelay(0.0f);
				Invoke ("ShowResults", 2.5f);
			}
		}
		
		// The whole group flips direction together and steps forward once, even if several
		// invaders crossed the limit.
		if(limitMarkLocal == true){
			if(moveDirection == "right"){ moveDirection = "left"; }
			else{ moveDirection = "right"; }
			foreach(Invader currentInvader in invaders){
				currentInvader.moveDirection = moveDirection;
				currentInvader.MoveForward();
			}
		}
	}

	/// <summary>
	/// Advances every invader without changing the shared direction; the argument is not read.
	/// </summary>
	public void HitLimit (string moveDirection) {
		foreach(Invader currentInvader in invaders){
			currentInvader.MoveForward();
		}
	}

	void InvokeSpawnInvaders () {
		StartCoroutine(SpawnInvaders());
	}

	void LoseMatchContinue(){
		SoundManager.EnableSounds();
		Application.LoadLevel("MainMenu");
	}
	
	void LoseMatchTryAgain(){
		SoundManager.EnableSounds();
		Application.LoadLevel("Minigame2");
	}

	void MakeNewWave () {
		this.waveNumber++;


		// Waves 2 and 3 add five invaders each (10 to 15 to 20). From wave 4 the count stays
		// fixed, but rows start 0.5 closer and all four speed values grow by 10%.
		if(waveNumber <= 3){
			this.invaderAmount += 5;
		}
		else{
			this.zStartPos -= 0.5f;
			this.originalAnimSpeed *= 1.1f;
			this.maxAnimSpeed *= 1.1f;
			this.originalMoveSpeed *= 1.1f;
			this.maxMoveSpeed *= 1.1f;
		}

		ball.MoveTo(ballThrowTransform.position);
		// Stops throws until SpawnInvaders finishes; this also keeps UpdateInvaderList from
		// starting another wave meanwhile.
		canShootBall = false;
		moveDirection = "right";
		StartCoroutine(SpawnInvaders());
	}

	public void PlayJumpSound () {
		UpdateInvaderList();
		float closestDistance = 1000.0f;
		foreach(Invader currentInvader in invaders){
			if(currentInvader != null)
				if(currentInvader.transform.position.z - zLimit < closestDistance)
					closestDistance = currentInvader.transform.position.z - zLimit;
		}
		
		float maxPitch = 1.0f;
		float minPitch = 1.4f;
		
		float lerpFactor = 6.0f;
		// Mathf.Lerp clamps its factor, so at distance 0 or below pitch is 1.4 and volume 1.0. At
		// 6 or more, pitch is 1.0 and volume 0.5. At distance 3, pitch is 1.2 and volume is 0.75.
		float pitch = Mathf.Lerp(minPitch, maxPitch, closestDistance / lerpFactor);
		float vol = Mathf.Clamp01(closestDistance / lerpFactor) * 0.5f;
		
		SNDJump.volume = 0.5f + (0.5f - vol);
		
		SNDJump.pitch = pitch;
		SNDJump.Play();
	}
	
	void ShootBall () {
		nextBallShootingTime = Time.time + ballShootingInterval;
		this.ball.MoveTo(ballThrowTransform.position);
		// The ball is parked on the platform first and launched 0.2 seconds later.
		Invoke("DelayedShootBall", 0.2f);
	}
	
	void ShowResults () {
		Screen.lockCursor = false;
		SoundManager.DisableSounds();
		Time.timeScale = 0.0f;
		this.resultsScreen.active = true;
		this.resultsScreen.SendMessage("SetLabel", this.points.ToString());
	}
	
	IEnumerator SpawnInvaders () {
		yield return new WaitForSeconds(0.1f);
		// With 12 invaders: 5 per row and ceil(12/5) = 3 rows, and the break leaves only 2 in the
		// last row.
		int invadersPerRow = Mathf.Clamp((int)invaderAmount, 0, maxInvadersPerRow);
		int rows = Mathf.CeilToInt(invaderAmount / invadersPerRow);
		int currentCount = 0;
		for (int row = 0; row < rows; row++)
		{
			for(int i = 0; i < invadersPerRow; i++){
				float zPosition = zStartPos - row * zSpawnDistance;
				float xPosition = xStartPos + i * xSpawnDistance;
				Vector3 spawnPosition = new Vector3(xPosition, 0.0f, zPosition);
				GameObject newInvader = Instantiate (invaderTemplate, spawnPosition, invaderTemplate.transform.rotation) as GameObject;
				Invader newInvaderScript = newInvader.GetComponent(typeof(Invader)) as Invader;
				newInvaderScript.SetMoveSpeed(originalMoveSpeed);
				newInvaderScript.SetAnimSpeed(originalAnimSpeed);
				newInvaderScript.SetInvadersArray(invaders);
				currentCount++;
				newInvaderScript.itemNumber = currentCount;
				if(currentCount >= invaderAmount)
					break;
			}
		}
		// Enables throwing only after the whole grid exists.
		canShootBall = true;
	}

	void Start () {
		resultsScreen.active = false;
		manager = GameObject.Find("Manager").GetComponent(typeof(Manager)) as Manager;
		
		ball = ballObject.GetComponent(typeof(BallScript)) as BallScript;
		cameraScript = Camera.main.gameObject.GetComponent(typeof(TennisCameraScript)) as TennisCameraScript;

		invaders = new ArrayList();
		Invoke("InvokeSpawnInvaders", 0.5f); //Show 'ready' label, spawn after specified time.

		moveDirection = "right";
		
		//Move ball to throw platform, cannot shoot until invaders are ready.
		ball.MoveTo(ballThrowTransform.position);
		canShootBall = false;
		// The first throw can come no sooner than one second after Start.
		nextBallShootingTime = Time.time + 1.0f;
		
		points = 0;
	}
	
	void Update () {
		if(!this.gameEnded){
			this.pointsCounter.text = this.points.ToString();
			manager.resetPowerOne();
			UpdateInvaderList();
			HandleInvadersStates();
			// Rechecked here so EndPortalGame runs in the same frame the loss is found; later
			// frames skip this whole block.
			if(this.gameEnded)
				GUIScoreContinueScreen.EndPortalGame();
			HandleBallShooting();
		}
	}
	
	void UpdateInvaderList () {
		ArrayList newInvaderList = new ArrayList();
		foreach(Invader currentInvader in invaders){
			// Destroyed invaders compare equal to null and are dropped from the rebuilt list.
			if(currentInvader != null){
				newInvaderList.Add(currentInvader);
				currentInvader.moveDirection = moveDirection;
				if(ball.wasBananaShot){
					((Invader) currentInvader).collider.isTrigger = true;
				}
				else{
					((Invader) currentInvader).collider.isTrigger = false;
				}
			}
		}
		invaders = newInvaderList;
		
		// A new wave needs an empty list, more than 10 seconds since level load, and a finished
		// spawn.
		if(invaders.Count <= 0 && Time.timeSinceLevelLoad > 10.0f && canShootBall){
			MakeNewWave ();
		}
	}
}
