using UnityEngine;

public class AIControllerNew : MonoBehaviour 
{
	private Player AIPlayer;
	private BallScript ball;
	
	private float baselinePositionZ;
	private float centerPositionX;
	private float groundPositionY;
	private float halfCourtPositionZ;
	private float leftSidelinePositionX;
	private float netPositionZ;
	private float opponentBaselinePositionZ;
	private float opponentHalfCourtPositionZ;
	private float rightSidelinePositionX;
	
	private bool canServe;
	private bool firstBall;
	private bool serveReleased;
	
	private enum states {None, Serving, PositioningAfterHit, PositioningToReceive, ReceivingServe, Waiting};
	private states currentState = states.None;
	
	private enum playingPosition {None, Baseline, Middle, Net};
	private playingPosition currentPlayingPosition = playingPosition.Baseline;
	
	private Vector3 currentTargetPos;
	private Vector3 finalTargetPos;
	
	private Transform humanPlayer;
	
	private Vector3 baselineReturnPos;
	private Vector3 middleReturnPos;
	private Vector3 netReturnPos;
	
	private Manager managerScript;
	
	public int AILevel = 1;
	
	// These variables get initialized by SetAILevelVars()
	private float decisionAccuracy = 0.8f;
	private float moveSpeed = 2f;
	private float shotQualityAvg = 0.6f;
	private float shotQualityVariance = 0.2f;
	private float serveQualityAvg = 0.6f;
	private float serveQualityVariance = 0.2f;
	private float reactionTime;
	private float serveTime;
	private float startPositioningToReceive;
	private float powerShotPercent = 1f;
	
	// These variables are used in gameplay but don't get initialized in SetAILevelVars()
	private float targetMoveSpeed = 4f;
	private float targetPredictionMaxOffset;
	private Vector2 targetPredictionOffset;
	private float shotEffectUsePercentage;
	private float shotEffectAvg = 0.8f;
	private float shotEffectVariance;
	private float serveEffectUsePercentage = 0.2f;
	private float serveEffectAvg = 0.6f;
	private float serveEffectVariance = 0.2f;
	
	// ------------------------------------------------------
	private void ChangeStateTo(states newState)
	{
		// Entry setup runs only on a real change. Calling ChangeStateTo(Serving) every frame while
		// already Serving does not re-arm canServe.
		if (newState != currentState)
		{
			currentState = newState;
			if (newState == states.PositioningToReceive)
			{
				// Set a delay for how long it will reposition
				startPositioningToReceive = Time.time + reactionTime;
				// Rolled once per approach and held for the whole chase. It is zero at level 4.
				targetPredictionOffset.x = Random.Range(targetPredictionMaxOffset*-1,targetPredictionMaxOffset);
				targetPredictionOffset.y = Random.Range(targetPredictionMaxOffset*-1,targetPredictionMaxOffset);
			}
			
			if (newState == states.Serving)
			{
				finalTargetPos.z = AIPlayer.serveZPos;
				
				// Serve to random side
				Vector3 pos = AIPlayer.transform.position;
				// The serve spot moves outward from center, up to 3.5 further toward the side the
				// AI already stands on.
				if (pos.x < centerPositionX)
					finalTargetPos.x = AIPlayer.transform.position.x - Random.Range(0f,3.5f);
				else
					finalTargetPos.x = AIPlayer.transform.position.x + Random.Range(0f,3.5f);
				canServe = true;
				serveReleased = false;
			}
			
			if (newState == states.ReceivingServe)
			{
				// Targets restart from the current position so smoothing begins where the AI
				// stands.
				currentTargetPos = AIPlayer.transform.position;
				finalTargetPos = currentTargetPos;
				firstBall = true;
			}
			
			if (newState == states.PositioningAfterHit)
			{
				// AI Decides to play at the net or at the baseline
				if (AIPlayer.transform.position.z < halfCourtPositionZ+2)
					currentPlayingPosition = playingPosition.Net;
				else
					currentPlayingPosition = playingPosition.Baseline;
			}
		}
	}
	
	// ------------------------------------------------------
	// Generate the X and Z values of the target positon for the ball to land
	private Vector3 DecideBallTarget(float curvature)
	{
		Vector3 TargetPosition = new Vector3();
		
		// Range is avg ± variance. At level 4 that is 0.65 to 0.85.
		float shotQuality = shotQualityAvg + Random.Range(shotQualityVariance*-1f,shotQualityVariance);
		
		// Use more bounce shot if there's more curve
		// AI gets so complex it's just simpler to set lower shotQuality manually 
		// then it is to make all the shots come out the way we want (using manual curvature)
		if (Mathf.Abs(curvature) > 0.8f && Random.value > 0.2f)
		{
			// shotEffect is passed in as curvature. A strong effect caps quality at 0.8 in 80% of
			// cases.
			shotQuality = Mathf.Min(shotQuality,0.8f);
		}
		if (shotQuality > 0.2f && shotQuality < 0.9f)
		{
			// Example: quality 0.6 adds 0.3 power.
			managerScript.addPowerTwo(shotQuality*0.5f);
		}
		bool DecideX = true;
		
		// A human right of center gets an 80% chance of a left-side target, and the reverse.
		if (humanPlayer.position.x > centerPositionX)
			DecideX = Random.value < 0.2f;
		else
			DecideX = Random.value < 0.8f;
		
		
		// Flips with probability 1 - decisionAccuracy. At level 4 (1.0) Random.value never exceeds
		// it, so there is never a flip.
		if (Random.value > decisionAccuracy )
			DecideX = !(DecideX);
		
		if (DecideX)
		{
			TargetPosition.x = Mathf.Lerp(centerPositionX,rightSidelinePositionX-0.2f,shotQuality);
		}
		else
		{
			TargetPosition.x = Mathf.Lerp(centerPositionX,leftSidelinePositionX+0.2f,shotQuality);
		}
		
		bool DecideZ = true;
		
		if (humanPlayer.position.z > opponentHalfCourtPositionZ)
			DecideZ = Random.value < 0.8f;
		else if (humanPlayer.position.z < opponentBaselinePositionZ)
			DecideZ = Random.value < 0.7f;
		else
			DecideZ = Random.value < 0.8f;
		
		// If its at the net always place far
		if (currentPlayingPosition == playingPosition.Net)
			DecideZ = false;
		
		if (Random.value > decisionAccuracy )
			DecideZ = !(DecideZ);
		
		// If firstBall always hit close
		if (firstBall)
			DecideZ = true;
		
		// The two blocks are complementary, so exactly one runs. A higher shotQuality pushes the
		// target closer to the net or the baseline.
		if (!DecideZ)
		{	// Hit higher
			ball.SetBounce(1.2f-shotQuality);
			// Example: quality 0.5 gives bounce 0.7 and z halfway between net-6 and net-2.5, which
			// is net-4.25.
			TargetPosition.z = Mathf.Lerp(opponentHalfCourtPositionZ,netPositionZ-2.5f,shotQuality);
		}if (DecideZ)
		{	// Hit lower
			ball.SetBounce(1f);	
			TargetPosition.z = Mathf.Lerp(opponentHalfCourtPositionZ-2,opponentBaselinePositionZ,shotQuality);
		}
		
		return TargetPosition;
	}
	
	// ------------------------------------------------------
	private void HandlePositioningAfterHit()
	{
		// Any other position leaves finalTargetPos unchanged.
		switch (currentPlayingPosition)
		{
		case playingPosition.Baseline:
			finalTargetPos = baselineReturnPos;
			break;
		case playingPosition.Net:
			finalTargetPos = netReturnPos;
			break;
		}
		MoveToTarget();
	}
	
	// ------------------------------------------------------
	private void HandlePositioningToReceive()
	{	
		// Until the reaction delay passes the target is not refreshed and the AI does not move,
		// but the hit check below still runs.
		if (Time.time > startPositioningToReceive)
		{	// Get the Velocity on Vector 2 since its the position on the ground
			Vector2 ballVelocity = new Vector2(ball.rigidbody.velocity.x, ball.rigidbody.velocity.z);
			// Get Magnitude
			float speed = ballVelocity.magnitude;
			// Multiple by time to ball
			Vector2 predPosOffset = ballVelocity*0.07f;
			// Add the random prediction target
			predPosOffset += targetPredictionOffset;
			
			
			finalTargetPos = ball.GetTarget();
			finalTargetPos.x += predPosOffset.x;
			finalTargetPos.z += predPosOffset.y;
		
			MoveToTarget();
		}
		
		Vector3 ballPos = ball.transform.position;
		Vector3 aiPlayerPos = AIPlayer.transform.position;
		
		float heightForNextBallPos;
		Vector3 nextBallPos = AIPlayer.CalculateNextBallPosition(aiPlayerPos,out heightForNextBallPos);
		ballPos.y = 0;
		aiPlayerPos.y = 0;
		
		// Hit only when the ball is within 2.5 on the ground plane, its predicted height at the
		// player is under 0.4, the AI is on the far-z side of it, and no shot is already being
		// prepared or released.
		if (Vector3.Distance(aiPlayerPos, ballPos) < 2.5f && heightForNextBallPos < 0.4f && aiPlayerPos.z > ballPos.z && !AIPlayer.preparingShot && !AIPlayer.releasingShot)
		{
			HitBall();
		}
	}
	
	// ------------------------------------------------------
	private void HandleReceivingServe()
	{
		// Stand set distance between two extremes (close to 1 side or to the other)
		float maxCenterDist = 5.5f;
		float minCenterDist = 2f;
		float myXPos = humanPlayer.transform.position.x - centerPositionX;
		float maxPlayerXPos = 4f;
		// This is not clamped, but Mathf.Lerp clamps it. Example: the human is 2 right of center,
		// so perc is 0.5, dist is 3.75, and the AI stands 3.75 left of center.
		float percFromCenter = Mathf.Abs((myXPos / maxPlayerXPos));
		float dist = Mathf.Lerp(minCenterDist,maxCenterDist,percFromCenter);
		
		if (myXPos > 0)
			finalTargetPos.x = centerPositionX - dist;
		else
			finalTargetPos.x = centerPositionX + dist;
		finalTargetPos.z = AIPlayer.serveZPos;
		MoveToTarget();
	}
	
	// ------------------------------------------------------
	private void HandleServing()
	{
		MoveToTarget();
		Vector2 myPos = new Vector2(AIPlayer.transform.position.x, AIPlayer.transform.position.z);
		Vector2 destPos = new Vector2(finalTargetPos.x, finalTargetPos.z);
		
		if (Vector2.Distance(destPos,myPos) <= 0.4f)
		{
			if (canServe)
			{
				canServe = false;
				Serve();
			}
		}
	}
	
	// ------------------------------------------------------
	private void HandleStateChange()
	{
		// Combo state is handled on update function
		if ( managerScript.powerMaxTwo )
			AIPlayer.SetEffectActive(true);
		else
			AIPlayer.SetEffectActive(false);
		
		if (AIPlayer.currentState == (int)Player.states.Playing)
		{
			serveReleased = false;
			
			// If can serve next serve type depends if its first or second serve
			if (Umpire.gameState == (int)Umpire.states.P1Serve1 || Umpire.gameState == (int)Umpire.states.P1Serve2)
			{
				if (currentState != states.PositioningToReceive)
					ChangeStateTo(states.ReceivingServe);
			}
			
			// If human hit the ball AI will try to get to the ball
			if (ball.lastPlayerHit == 1)
			{
				ChangeStateTo(states.PositioningToReceive);
			}
			// If AI hit the ball, will to to ready position
			if (ball.lastPlayerHit == 2)
			{
				ChangeStateTo(states.PositioningAfterHit);
			}
			
		}
		if (AIPlayer.currentState == (int)Player.states.Serving)
		{
			if (serveReleased)
			{	// If the serve was made already change to positioning after hit so can get up to the net right away
				ChangeStateTo(states.PositioningAfterHit);
			}
			else
			{	// If the serve isn't done yet, second serve was made, try to serve again
				// While the serve is pending this is a no-op after the first frame, so Serve runs
				// once per entry into Serving.
				ChangeStateTo(states.Serving);
			}
		}
		if (AIPlayer.currentState == (int)Player.states.Waiting)
		{
			serveReleased = false;
			// Sets the state directly instead of through ChangeStateTo, so no entry setup runs
			// here. Because Waiting differs from every other state, the next ChangeStateTo always
			// runs its entry block.
			currentState = states.Waiting;
		}
	}
	
	// ------------------------------------------------------
	private void HandleWaitingState()
	{
		// Pinning targets each frame means the smoothing starts from here once Waiting ends.
		currentTargetPos = AIPlayer.transform.position;
		finalTargetPos = currentTargetPos;	
		
		UpdateCurrentTargetPos();
	}
	
	// ------------------------------------------------------
	private void HitBall()
	{
		
		//Hit the ball if its between the court bounds
		bool hitIt = true;
		// An out-of-bounds target only skips PrepareShot. Effect rolls, DecideBallTarget (bounce
		// and manager power) and clearing firstBall still happen.
		if (TargetOutsideBounds(ball.GetTarget()))
		{
			// Doesn't display well if we don't make the shot when it's out of bounds (ball sits there). 
			hitIt = false;
		}
		
		float shotEffect = 0f;
		
		if (Random.value <= shotEffectUsePercentage)
		{
			shotEffect = shotEffectAvg + Random.Range(shotEffectVariance*-1, shotEffectVariance);
			
			if (Random.value > 0.5f)
				shotEffect *= -1f;
		}
		
		
		Vector3 effect = new Vector3 (shotEffect, 0, 0);
		
		// Make allowable amount of power shots
		if (managerScript.powerMaxTwo && Random.value <= powerShotPercent)
			effect.z = 1;
		
		
		
		
		Vector3 target = DecideBallTarget(shotEffect);
		bool moveInPlace = false;
		
		// I the target is on the opponents court and the human is "deep", move in place
		if (target.z < opponentHalfCourtPositionZ)
		{
			if (humanPlayer.position.z > opponentHalfCourtPositionZ+1f)
				moveInPlace = true;
		}
		
		AIPlayer.SetDefaultShootEffect(effect);
		
		if (hitIt)
		{
			AIPlayer.PrepareShot(moveInPlace);
			AIPlayer.SetDefaultShootTarget(target);		
		}
		firstBall = false;
	}
	
	private void MoveToTarget()
	{
		UpdateCurrentTargetPos();
		AIPlayer.Move(currentTargetPos);
	}

	private void RefreshAI()
	{
		AIPlayer = (Player)(GameObject.Find("Player2")).GetComponent(typeof(Player));
		// Overrides whatever level was configured.
		AILevel = 4;
		SetAILevelVars();
	}
	
	// ------------------------------------------------------
	private void Serve()
	{
		// Get ball pos
		Vector3 ballInitPos = new Vector3(-0.5f,1.31f,-0.52f);
		// The serve force is computed from the ball's position, so the ball is placed first.
		ballInitPos += AIPlayer.gameObject.transform.position;
		ball.MoveTo(ballInitPos);
		
		float shotQuality = serveQualityAvg + Random.Range(serveQualityVariance*-1, serveQualityVariance);
		// Make the human earn points on serve
		if (Umpire.gameState == (int)Umpire.states.P2Serve2)
			shotQuality *= 0.8f;
		
		float maxHMultiplier = ShotScript.maxXOffset * shotQuality;
		float maxVMultiplier = ShotScript.maxZOffset * shotQuality;
		float serveY = shotQuality;
		
		// Mirrors the horizontal offset by the AI's side of center.
		if (AIPlayer.transform.position.x > centerPositionX)
			maxHMultiplier *= -1;
		
		float shotEffect = 0f;
		
		if (Random.value < serveEffectUsePercentage)
		{
			shotEffect = serveEffectAvg + Random.Range(serveEffectVariance*-1, serveEffectVariance);
		}
		
		// Set to high height
		ball.SetBounce(1f);
		
		Vector3 serveTarget = ShotScript.CalculateServeTarget(maxHMultiplier, maxVMultiplier, AIPlayer.gameObject.transform.position);
		Vector3 serveForce = ShotScript.CalculateServeForceToTarget(ball.transform.position, serveTarget);
		AIPlayer.PrepareServe();
		AIPlayer.ReleaseServe(serveForce,shotEffect);	
		
		serveReleased = true;
	}
	
	// ------------------------------------------------------
	private void SetAILevelVars()
	{
		if (AILevel == 1)
		{
			decisionAccuracy = 0.4f;
			moveSpeed = 1.9f;
			shotQualityAvg = 0.35f;
			shotQualityVariance = 0.15f;
			
			serveQualityAvg = 0.4f;
			serveQualityVariance = 0.2f;
			
			reactionTime = 0.2f;
			
			targetPredictionMaxOffset = 1.5f;
			
			shotEffectUsePercentage = 0f;
			shotEffectAvg = 0.8f;
			shotEffectVariance = 0f;
			serveEffectUsePercentage = 0f;
			serveEffectAvg = 0.6f;
			serveEffectVariance = 0.2f;
			
			powerShotPercent = 0.4f;
		}
		
		if (AILevel == 2)
		{
			decisionAccuracy = 0.7f;
			moveSpeed = 2f;
			shotQualityAvg = 0.5f;
			shotQualityVariance = 0.2f;
			
			serveQualityAvg = 0.65f;
			serveQualityVariance = 0.2f;
			
			reactionTime = 0.1f;
			
			targetPredictionMaxOffset = 0.8f;
			
			shotEffectUsePercentage = 0.2f;
			shotEffectAvg = 0.4f;
			shotEffectVariance = 0.2f;
			serveEffectUsePercentage = 0f;
			serveEffectAvg = 0.6f;
			serveEffectVariance = 0.2f;
			
			powerShotPercent = 0.5f;
		}
		
		if (AILevel == 3)
		{
			decisionAccuracy = 0.8f;
			moveSpeed = 2f;
			shotQualityAvg = 0.6f;
			shotQualityVariance = 0.2f;
			
			serveQualityAvg = 0.7f;
			serveQualityVariance = 0.2f;
			
			reactionTime = 0.05f;
			
			targetPredictionMaxOffset = 0.5f;
			
			shotEffectUsePercentage = 0.3f;
			shotEffectAvg = 0.6f;
			shotEffectVariance = 0.2f;
			serveEffectUsePercentage = 0f;
			serveEffectAvg = 0.6f;
			serveEffectVariance = 0.2f;
			
			powerShotPercent = 0.6f;
		}
		
		if (AILevel == 4)
		{
			decisionAccuracy = 1f;
			moveSpeed = 2.2f;
			shotQualityAvg = 0.75f;
			shotQualityVariance = 0.1f;
			
			serveQualityAvg = 0.8f;
			serveQualityVariance = 0.15f;
			
			reactionTime = 0f;
			
			targetPredictionMaxOffset = 0f;
			
			shotEffectUsePercentage = 0.5f;
			shotEffectAvg = 0.8f;
			shotEffectVariance = 0.3f;
			serveEffectUsePercentage = 0f;
			serveEffectAvg = 0.6f;
			serveEffectVariance = 0.2f;
			
			powerShotPercent = 0.8f;
		}
		
		// A level outside 1 to 4 keeps the field defaults, with reactionTime, prediction offset
		// and shot-effect use all at 0.
		AIPlayer.maxMoveSpeed = moveSpeed;
	}
	
	// ------------------------------------------------------
	private void Start()
	{
		ball = GameObject.Find("Ball").GetComponent(typeof(BallScript)) as BallScript;
		managerScript = GameObject.Find("Manager").GetComponent(typeof(Manager)) as Manager;
		humanPlayer = GameObject.Find("Player1").transform;
		
		Vector3 netPosition = GameObject.Find("NetPosition").transform.position;
		leftSidelinePositionX = GameObject.Find("SideLineLeft").transform.position.x;
		rightSidelinePositionX = GameObject.Find("SideLineRight").transform.position.x;
		centerPositionX = netPosition.x;
		groundPositionY = netPosition.y;
		netPositionZ = netPosition.z;
		
		// AI plays the far side, the human the near one
		baselinePositionZ = netPositionZ + 12f;
		halfCourtPositionZ = netPositionZ + 6f;
		opponentBaselinePositionZ = netPositionZ - 12f;
		opponentHalfCourtPositionZ = netPositionZ - 6f;
		
		baselineReturnPos = new Vector3(centerPositionX, groundPositionY, baselinePositionZ);
		middleReturnPos = new Vector3(centerPositionX, groundPositionY, halfCourtPositionZ);
		netReturnPos = new Vector3(centerPositionX, groundPositionY, netPositionZ + 3f);
		
		// the configured level; RefreshAI's hardest one is the umpire's, for the bonus match
		AIPlayer = (Player)(GameObject.Find("Player2")).GetComponent(typeof(Player));
		SetAILevelVars();
	}
	
	// ------------------------------------------------------
	private bool TargetOutsideBounds(Vector3 ballTarget)
	{
		// Only the AI's own baseline (net+12) is checked in z. The sidelines get 0.5 of slack each
		// side.
		if (ballTarget.z <= netPositionZ+12 && ballTarget.x >= leftSidelinePositionX-0.5f && ballTarget.x <= rightSidelinePositionX+0.5f)
			return false;
		return true;
	}
	
	// ------------------------------------------------------
	private void Update()
	{
		// AIPlayer is set in Start, and nothing runs before that.
		if (AIPlayer != null)
		{
			HandleStateChange();
			
			switch (currentState)
			{
				case states.Serving:
					HandleServing();
					break;
				
				case states.PositioningAfterHit:
					HandlePositioningAfterHit();
					break;
				
				case states.PositioningToReceive:
					HandlePositioningToReceive();
					break;
					
				case states.ReceivingServe:
					HandleReceivingServe();
					break;
					
				case states.Waiting:
					HandleWaitingState();
					break;
			}
		}	
	}
	
	// ------------------------------------------------------
	private void UpdateCurrentTargetPos()
	{
		// The lerp factor depends on frame rate. At 4 and 60 fps it is about 0.067, so roughly
		// 6.7% of the remaining gap is covered per frame. Vector3.Lerp clamps the factor to 1 on
		// long frames.
		currentTargetPos = Vector3.Lerp(currentTargetPos,finalTargetPos,targetMoveSpeed*Time.deltaTime);
		// Snap when close, because a fractional lerp never quite reaches the target.
		if (Vector3.Distance(currentTargetPos,finalTargetPos) < 0.2f)
			currentTargetPos = finalTargetPos;
	}
}
