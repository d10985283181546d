/*
 * Referees a two-player tennis match. Ball events come in through HandleBallBounce and
 * HandleBallShoot. They are judged against the current serve or rally state and the bounce limits,
 * and end in Score, which advances the 0/15/30/40/advantage count, calls WinGame when a game is
 * won and passes the result to the Manager for display. All state is static and shared, so other
 * scripts call in through the class, as UmpireCharacter does with gameState. State changes mostly
 * go through ChangeStateDelay, which parks the match in Waiting; Update then fades the camera,
 * moves to Transition and applies the queued state once fading ends. Start or StartNewMatch must
 * run first, since they look up the scene objects every handler uses.
 */
using UnityEngine;

/// <summary>
/// games and score are indexed by player number, 1 or 2, and index 0 is never used; score holds 0,
/// 15, 30 or 40, with 41 standing for advantage.
/// </summary>
public class Umpire : MonoBehaviour {
	// keeps the current state of the match, see enum states
	public static int gameState = (int) states.None;

	// keeps the number of games played by each player
	private static int[] games = new int[3];
	// keeps the score won by each player in the current game
	private static int[] score = new int[3];

	// games needed to win the match
	public static int gamesToWin = 3;

	// bounce zones
	public static string serveSide;

	private static BallScript ball;
	private static GameObject ballTarget;
	private static TennisCameraScript cameraScript;
	/// <summary>
	/// Bounces on one side since the last change of side; -1 marks that the out call has already
	/// played for this ball, so a second bounce does not repeat it.
	/// </summary>
	private static int ballBounces = 0;
	/// <summary>
	/// Shots in a point that WinPoint needs before it plays crowd reactions and win/lose
	/// animations.
	/// </summary>
	private static int celebratePointLength = 7;
	private static float changeStateDelay = 1.0f;
	private static float changeStateTime = 0f;
	/// <summary>
	/// Side the ball is on: 1 for z at or below the net, 2 beyond it. Score always gives the point
	/// to the other side.
	/// </summary>
	private static int currentBounceZone = 0;
	private static int currentPlayerHit = 0;
	/// <summary>
	/// Set by a net contact and cleared by every ChangeState, so during a serve it means the net
	/// was touched before the bounce or the return.
	/// </summary>
	private static bool hitNet = false;
	private static float leftSidelinePosition;
	private static bool matchEnded = false;
	private static float maxXLimit = 0f;
	private static float maxZLimit = 0f;
	private static Manager managerScript;
	private static float minXLimit = 0f;
	private static float minZLimit = 0f;
	private static GameObject Message;
	/// <summary>
	/// State applied by Update after the Waiting delay and the camera fade.
	/// </summary>
	public static int nextState = (int) states.None;
	private static Vector3 netPosition;
	private static int pointLength = 0;
	private static int prevBounceZone = 0;
	private static int prevPlayerHit = 0;
	private static TextMesh P1IngameScore;
	private static GUITexture P1Score;
	private static TextMesh P2IngameScore;
	private static GUITexture P2Score;
	private static Player player;
	private static Player player2;
	private static float rightSidelinePosition;
	private static GameObject Scores;
	private static int scoringPlayer;
	public static int servingPlayer = 0;
	/// <summary>
	/// Delay before the score call. It is 0.5 s after an out call so the voices follow each other,
	/// and Score resets it to 0.
	/// </summary>
	private static float scoreSoundsDelay = 0;
	/// <summary>
	/// True after a let, so the repeated serve keeps its side instead of flipping serveSide.
	/// </summary>
	private static bool wasNetOnServe = false;
	private static World world;
	
	/// <summary>
	/// Order matters: None and the four serve states come before Playing, so gameState &lt;=
	/// Playing means the ball is live, while Waiting, Transition and WinPoint sit above it.
	/// </summary>
	public enum states { None, P1Serve1, P1Serve2, P2Serve1, P2Serve2, Playing, Waiting, Transition, WinPoint};
	private enum players { None, Player1, Player2 };
	/// <summary>
	/// 0 and 15 gain 15, while 30 gains 10 to reach 40.
	/// </summary>
	private enum scoreIncrements { TenPoints = 10, FifteenPoints = 15 };
	
	/// <summary>
	/// Strict bounds, so a ball exactly on a limit counts as out; the limits come from UpdateLimits
	/// for the current state.
	/// </summary>
	private static bool BounceWithinLimits(Vector3 ballPosition) {
		return ballPosition.x < maxXLimit && ballPosition.x > minXLimit && ballPosition.z < maxZLimit && ballPosition.z > minZLimit;
	}
	
	// movienda state
	private static void ChangeState(int newState) {
		// Applies a state at once, with no delay or fade. First-serve states flip serveSide unless
		// the last serve was a let, second serves keep it, and the ball is parked 5 units below
		// the server.
		gameState = newState;
		
		if(managerScript != null)
			managerScript.ChangeGames(games[1], games[2]);
		
		switch(newState) {
			case (int) states.P1Serve1:
				servingPlayer = 1;
				
				// Example: serveSide "left" becomes "right" on P1Serve1; after a let it stays
				// "left" and wasNetOnServe is cleared.
				if(!wasNetOnServe) {
					serveSide = serveSide == "right" ? "left" : "right";
				}
				wasNetOnServe = false;
				
				player.ChangeState((int) Player.states.Serving, serveSide);
				player2.ChangeState((int) Player.states.Playing, serveSide);
				
				ball.MoveTo(player.gameObject.transform.position - new Vector3(0f, 5f, 0f));
				// Clearing the hit and bounce history keeps the server's own serve from being
				// judged a second hit by the same player.
				prevPlayerHit = 0;
				ballBounces = 0;
				ball.lastPlayerHit = 0;
				
				break;
			case (int) states.P1Serve2:
				servingPlayer = 1;
				wasNetOnServe = false;
				player.ChangeState((int) Player.states.Serving, serveSide);
				player2.ChangeState((int) Player.states.Playing, serveSide);
				
				ball.MoveTo(player.gameObject.transform.position - new Vector3(0f, 5f, 0f));
				prevPlayerHit = 0;
				ballBounces = 0;
				ball.lastPlayerHit = 0;
				
				break;
				
			case (int) states.P2Serve1:
				servingPlayer = 2;
				
				if(!wasNetOnServe) {
					serveSide = serveSide == "right" ? "left" : "right";
				}
				wasNetOnServe = false;
				
				player2.ChangeState((int) Player.states.Serving, serveSide);
				player.ChangeState((int) Player.states.Playing, serveSide);
				
				ball.MoveTo(player2.gameObject.transform.position - new Vector3(0f, 5f, 0f));
				prevPlayerHit = 0;
				ballBounces = 0;
				ball.lastPlayerHit = 0;
					
				break;
			
			case (int) states.P2Serve2:
				servingPlayer = 2;
				wasNetOnServe = false;
				player2.ChangeState((int) Player.states.Serving, serveSide);
				player.ChangeState((int) Player.states.Playing, serveSide);
				
				ball.MoveTo(player2.gameObject.transform.position - new Vector3(0f, 5f, 0f));
				prevPlayerHit = 0;
				ballBounces = 0;
				ball.lastPlayerHit = 0;
				
				break;
				
			case (int) states.Playing:
				player2.ChangeState((int) Player.states.Playing);
				player.ChangeState((int) Player.states.Playing);
				break;
			
			case (int) states.WinPoint:
				// was the point celebrate-able?
				if(pointLength >= celebratePointLength || ball.wasSupershot) {
					if(scoringPlayer != 1) {
						SoundManager.PlaySound("oh");
						player.playLoseAnimation();
						player2.playWinAnimation();
					}
					
					if(scoringPlayer == 1) {
						if(ball.wasSupershot || Random.value > 0.3f) {
							SoundManager.PlaySound("guau");
						}
						
						player.playWinAnimation();
						player2.playLoseAnimation();
					}
				} 
	
				pointLength = 0;
				break;
		}
		
		// A net touch must not carry into the next serve. The limits follow the new state, and
		// WinPoint leaves them unchanged because UpdateLimits has no case for it.
		hitNet = false;
		UpdateLimits();
	}
	
	// call this one, not the simple ChangeState
	private static void ChangeStateDelay(int newState) {
		// Queues newState for Update: the match and both players go to Waiting until
		// changeStateTime, then Update fades and applies it.
		if(changeStateDelay >= 0f) {
			nextState = newState;
			gameState = (int) states.Waiting;
			player.ChangeState((int) Player.states.Waiting);
			player2.ChangeState((int) Player.states.Waiting);
			
			changeStateTime = Time.time + changeStateDelay;
			// Restores the default, so a custom delay such as StartNewMatch's 0 applies to one
			// transition only.
			changeStateDelay = 1.0f;
			
			// The ball target marker drops to y = -10, below the court, while waiting.
			Vector3 ballTargetOut = ballTarget.transform.position;
			ballTargetOut.y = -10f;
			ballTarget.transform.position = ballTargetOut;
		}
	}
	
	/// <summary>
	/// W and L end the match at once as a win or a loss for player 1, with WinMatch's second
	/// argument true in both cases, and set the same flags WinGame does.
	/// </summary>
	private void DebugUpdate() {
		// debug only
		if(Input.GetKeyDown("w")) {
			player.playWinAnimation();
			world.WinMatch(true, true);
			matchEnded = true;
			gameState = (int) states.None;
		}
		
		if(Input.GetKeyDown("l")) {
			player.playLoseAnimation();
			world.WinMatch(false, true);
			matchEnded = true;
			gameState = (int) states.None;
		}
	}
	
	/// <summary>
	/// Objects are found by name, so renaming Ball, Player1, Player2, NetPosition or the sidelines
	/// breaks every handler. StartNewMatch reruns this so an object newly named Player2 is picked
	/// up.
	/// </summary>
	private static void GetExternalReferences() {
		ball = GameObject.Find("Ball").GetComponent(typeof(BallScript)) as BallScript;
		
		player = GameObject.Find("Player1").GetComponent(typeof(Player)) as Player;
		player2 = GameObject.Find("Player2").GetComponent(typeof(Player)) as Player;
		
		ballTarget = GameObject.Find ("BallTarget");
		world = GameObject.Find("WorldController").GetComponent(typeof(World)) as World;
		
		netPosition = GameObject.Find("NetPosition").transform.position;
		
		leftSidelinePosition = GameObject.Find("SideLineLeft").transform.position.x;
		
		rightSidelinePosition = GameObject.Find("SideLineRight").transform.position.x;
		
		managerScript = (Manager) GameObject.Find("Manager").GetComponent("Manager");
		cameraScript = Camera.main.gameObject.GetComponent(typeof(TennisCameraScript)) as TennisCameraScript;
	}
	
	/// <summary>
	/// Layer 8 is handled as the court and layer 10 as the net; other layers are ignored. A net
	/// touch only sets hitNet, which the next bounce or return reads.
	/// </summary>
	public static void HandleBallBounce(Collision collisionInfo) {
		switch(collisionInfo.gameObject.layer) {
			case 8: // court bounce
				HandleCourtBounce();
				break;
				
			case 10: // net bounce
				hitNet = true;
				break;
		} 
	}
	
	// thwack
	public static void HandleBallShoot() {
		// Ignored during Waiting, Transition and WinPoint. The hitter is found from the ball's
		// side of the net, and the zone is set to that side so any Score from here goes to the
		// opponent.
		if(gameState <= (int) states.Playing) {
			if(ball.gameObject.transform.position.z > netPosition.z) {
				currentPlayerHit = 2;
			} else {
				currentPlayerHit = 1;
			}
			
			currentBounceZone = currentPlayerHit;
			
			// Example: player 1 hits, the ball stays on side 1, and player 1 hits again; the zone
			// is 1, so player 2 scores.
			if(prevPlayerHit == currentPlayerHit) {
				Score();
			} else {
				ballBounces = 0;
			}
			
			pointLength ++;
			// From the fifth shot on, each shot has a 20% chance of the tension sound.
			if(pointLength > 4 && Random.value < 0.2f) {
				SoundManager.PlaySound("tension");
			}
			
			// A receiver hitting while a serve state is still active means the serve never bounced
			// in. After a net touch this is a let and the same serve repeats; otherwise the server
			// scores, since zone 2 gives player 1 the point.
			if(gameState == (int) states.P1Serve1 || gameState == (int) states.P1Serve2) {
				if(currentPlayerHit == 2) {
					if(hitNet) {
						wasNetOnServe = true;
						ChangeStateDelay(gameState);
						SoundManager.PlaySound("umpirenet");
					}
					else
						Score();
				}
			}
			
			if(gameState == (int) states.P2Serve1 || gameState == (int) states.P2Serve2) {
				if(currentPlayerHit == 1) {
					if(hitNet) {
						wasNetOnServe = true;
						ChangeStateDelay(gameState);
						SoundManager.PlaySound("umpirenet");
					} else
						Score();
				}
			}
			
			// Remembered for the double-hit check on the next shot.
			prevPlayerHit = currentPlayerHit;
		}
	}
	
	private static void HandleCourtBounce() {
		// Bounces outside live play are ignored, so a ball still rolling after a point cannot
		// score again.
		if(gameState > (int) states.Playing)
			return;
		
		Vector3 ballPosition = ball.gameObject.transform.position;
		// Out of limits: the out call plays once per ball, and the score call is pushed 0.5 s
		// behind it.
		if(!BounceWithinLimits(ballPosition)) {
			if(ballBounces == 0 && gameState <= (int) states.Playing) {
				ballBounces = -1;
				SoundManager.PlaySound("out");
				scoreSoundsDelay = 0.5f;
			}
				
			// A first-serve fault moves to the second serve, and a double fault sets the zone to
			// the server's side so the receiver scores. In a rally the point goes against
			// currentBounceZone: the hitter's side if the ball went straight out, the receiver's
			// side if it bounced in first.
			switch (gameState) {
				case (int) states.P1Serve1:
					ChangeStateDelay((int) states.P1Serve2);
					break;
				case (int) states.P1Serve2:
					currentBounceZone = 1;
					Score();
					break;
				case (int) states.P2Serve1:
					ChangeStateDelay((int) states.P2Serve2);
					break;
				case (int) states.P2Serve2:
					currentBounceZone = 2;
					Score();
					break;
				case (int) states.Playing:
					Score();
					break;
			}
			
			return;
		}

		if(ballPosition.z > netPosition.z)
			currentBounceZone = 2;
		else
			currentBounceZone = 1;
		
		switch(gameState) {
			case (int) states.P1Serve1:
			case (int) states.P1Serve2:
			case (int) states.P2Serve1:
			case (int) states.P2Serve2:
				// A serve landing in the box starts the rally, unless it touched the net, in which
				// case the same serve is replayed after a delay.
				ballBounces ++;

				if(!hitNet)
					ChangeState((int) states.Playing);
				else {
					// it was a net serve, the serve is repeated
					SoundManager.PlaySound("umpirenet");
					wasNetOnServe = true;
					ChangeStateDelay(gameState);
				}
				break;
			case (int) states.Playing:
				// Example: the ball bounces twice on side 2 with no hit between; ballBounces goes
				// 1 then 2, so player 1 scores. A return by the other player resets the count in
				// HandleBallShoot.
				if(prevBounceZone != currentBounceZone)
					ballBounces = 1;
				else
					ballBounces ++;
				
				if(ballBounces > 1) {
					Score();
				}
				break;
		}
		
		prevBounceZone = currentBounceZone;
	}
	
	/// <summary>
	/// Only shakes the camera; no match state changes.
	/// </summary>
	public static void HandleSuperShotBounce() {
		cameraScript.Shake();
	}
	
	private static void Init() {
		// Player 1 serves first, and serveSide "left" is flipped to "right" by ChangeState. The
		// first state is applied directly, without the Waiting delay.
		games[(int) players.Player1] = 0;
		games[(int) players.Player2] = 0;
		
		score[(int) players.Player1] = 0;
		score[(int) players.Player2] = 0;
		
		// traking bools and such
		hitNet = false;
		ballBounces = 0;
		currentBounceZone = 0;
		prevBounceZone = 0;
		currentPlayerHit = 0;
		prevPlayerHit = 0;
		
		//changeState stuff
		changeStateDelay = 1.0f;
		changeStateTime = 0f;
		
		matchEnded = false;
		serveSide = "left";
		
		ChangeState ((int) states.P1Serve1);
		managerScript.servingPlayer(servingPlayer);
	}
	
	private static void PlayScoresVO() {
		// The server's score is called first and the receiver's one second later; 41 is read as
		// advantage, and the opposing 40 is then skipped. Equal scores call "fifteen all", "thirty
		// all" or deuce, and 0-0 plays nothing, as after a game win.
		int servingPlayerScore = 0;
		int receivingPlayerScore = 0;
		if(servingPlayer == 1){
		servingPlayerScore = score[(int)players.Player1];
		receivingPlayerScore = score[(int) players.Player2];
		}
		if(servingPlayer == 2){
		servingPlayerScore = score[(int)players.Player2];
		receivingPlayerScore = score[(int) players.Player1];
		}
		if(servingPlayerScore != receivingPlayerScore) {
			switch(servingPlayerScore) {
				case 0:
					SoundManager.PlaySoundDelay("love",scoreSoundsDelay);
					break;
				case 15:
					SoundManager.PlaySoundDelay("fifhteen",scoreSoundsDelay);
					break;
				case 30:
					SoundManager.PlaySoundDelay("thirty",scoreSoundsDelay);
					break;
				case 40:
					if(receivingPlayerScore != 41){
						SoundManager.PlaySoundDelay("forty",scoreSoundsDelay);
					}
					break;
				case 41:
					SoundManager.PlaySoundDelay("advServer",scoreSoundsDelay);
					break;
			}
			switch(receivingPlayerScore) {
				case 0:
					SoundManager.PlaySoundDelay("love",scoreSoundsDelay+1.0f);
					break;
				case 15:
					SoundManager.PlaySoundDelay("fifhteen",scoreSoundsDelay+1.0f);
					break;
				case 30:
					SoundManager.PlaySoundDelay("thirty",scoreSoundsDelay+1.0f);
					break;
				case 40:
					if(servingPlayerScore != 41){
						SoundManager.PlaySoundDelay("forty",scoreSoundsDelay+1.0f);
					}
					break;
				case 41:
					SoundManager.PlaySoundDelay("advReceiver",scoreSoundsDelay+1.0f);
					break;
			}
		} else {
			switch(servingPlayerScore) {
				case 15:
					SoundManager.PlaySoundDelay("fifhteen", scoreSoundsDelay);
					SoundManager.PlaySoundDelay("all", scoreSoundsDelay+1.0f);
					break;
				case 30:
					SoundManager.PlaySoundDelay("thirty", scoreSoundsDelay);
					SoundManager.PlaySoundDelay("all", scoreSoundsDelay+1.0f);
					break;
				case 40:
					SoundManager.PlaySoundDelay("deuce", scoreSoundsDelay);
					break;
			}
		}
	}	
		
	
	
	//send mensaje a manager
	private static void Score() {
		// The point goes to the player opposite currentBounceZone, so callers must first set the
		// zone to the losing side.
		prevPlayerHit = 0;
		scoringPlayer = currentBounceZone == 1 ? 2 : 1;
		
		int playerOnDefensive = currentBounceZone;
		GameManager.AddScore(GameManager.SCORE, scoringPlayer);
		
		SoundManager.PlaySound("applause");

		// Example: scorer 40 and defender 40 makes scorer 41 (advantage); scorer 40 and defender
		// 41 returns the defender to 40 (deuce); scorer 40 against less, or scorer 41, calls
		// WinGame, which zeroes both scores.
		switch(score[scoringPlayer]) {
			case 40:
				switch(score[playerOnDefensive]) {
					case 40:
						score[scoringPlayer] = 41;
						break;
					case 41:
						score[playerOnDefensive] = 40;
						break;
					default:
						WinGame(scoringPlayer);
						break;
				}
				break;
			
			case 41:
				WinGame(scoringPlayer);
				break;
			
			default:
				switch (score[scoringPlayer]) {
					case 0:
					case 15:
						score[scoringPlayer] += (int) scoreIncrements.FifteenPoints;
						break;
					case 30:
						score[scoringPlayer] += (int) scoreIncrements.TenPoints;
						break;
				}
				break;
		}

		// A point resets the power of the player who lost it.
		if(scoringPlayer == 1) managerScript.resetPowerTwo();
		if(scoringPlayer == 2) managerScript.resetPowerOne();
		
		if(!matchEnded) {			
			PlayScoresVO();
			
			
			bool matchPoint = false;
			// Match point is a game point (40 against less, or advantage) for a player with
			// gamesToWin - 1 games; with gamesToWin 3, that means 2 games.
			if(score[(int) players.Player1] == 40 && score[(int) players.Player2] < 40 || score[(int) players.Player1] == 41) {
				if(games[(int) players.Player1] == gamesToWin - 1) {
					matchPoint = true;
				}
			}
			
			if(score[(int) players.Player2] == 40 && score[(int) players.Player1] < 40 || score[(int) players.Player2] == 41) {
				if(games[(int) players.Player2] == gamesToWin - 1) {
					matchPoint = true;
				}
			}
			
			managerScript.ShowScores(score[(int) players.Player1], score[(int) players.Player2], servingPlayer, matchPoint);
		}

		managerScript.Celebration(2.0f);

		
		scoreSoundsDelay = 0f;
		// WinPoint is set even after WinGame ends the match. Update acts on it only while
		// matchEnded is false, and then queues the next first serve.
		ChangeState((int) states.WinPoint);

		player.ChangeState((int) Player.states.Waiting);
		player2.ChangeState((int) Player.states.Waiting);
		
	}
	
	// Use this for initialization
	private void Start () {
		GetExternalReferences();
		Init();
	}
	
	public static void StartNewMatch() {
		// Player 2 serves first here: serveSide "right" is flipped to "left" on P2Serve1, and
		// changeStateDelay 0 ends the first Waiting on the next Update.
		GetExternalReferences();
		GameObject.Find("AIController").SendMessage("RefreshAI");
		GameObject.Find("HumanInputController").SendMessage("RefreshAI");
		games[(int) players.Player1] = 0;
		games[(int) players.Player2] = 0;
		
		score[(int) players.Player1] = 0;
		score[(int) players.Player2] = 0;
		
		// traking bools and such
		hitNet = false;
		ballBounces = 0;
		currentBounceZone = 0;
		prevBounceZone = 0;
		currentPlayerHit = 0;
		prevPlayerHit = 0;
		
		//changeState stuff
		changeStateDelay = 0f;
		changeStateTime = 0f;
		
		matchEnded = false;
		serveSide = "right";
		
		ChangeStateDelay ((int) states.P2Serve1);
		
		managerScript.resetPowerOne();
		managerScript.resetPowerTwo();
		managerScript.servingPlayer(2);
		
		cameraScript.ResetWithDelay(0.5f);
	}
	
	// Update is called once per frame
	private void Update () {
		// Waiting ends at changeStateTime by moving the ball 10000 units above the net and
		// starting a camera fade. Transition applies nextState once the fade has finished, and
		// WinPoint queues the server's next first serve.
		if(!matchEnded) {
			
			managerScript.servingPlayer(servingPlayer);
			
			if(gameState == (int) states.Waiting) {
				if(Time.time >= changeStateTime) {
					/* Set Vector near serve - hide  */
					Vector3 ballMoveTargetPos = new Vector3(netPosition.x, 10000, netPosition.z); 
					ball.MoveTo(ballMoveTargetPos);
					cameraScript.FadeOutIn();
					gameState = (int) states.Transition;
				} 
			}
			
			if(gameState == (int) states.Transition) {
				// wait until screen fades out to change state
				if(cameraScript.finishedFading) {
					ChangeState(nextState);
				}
			}
			
			if(gameState == (int) states.WinPoint) {
				if(!matchEnded) {
				// serve again!
					if(servingPlayer == (int) players.Player1) {
						ChangeStateDelay ((int) states.P1Serve1);
					} 
					
					if(servingPlayer == (int) players.Player2) {
						ChangeStateDelay ((int) states.P2Serve1);
					}
				}
			}
			
			if ( managerScript.showMessage ) {
				managerScript.ShowMessage();
 			}
		}
	}
	
	private static void UpdateLimits() {
		// Serves must land between the net and 6.49 units beyond it on the receiver's side, in the
		// half chosen by serveSide. In a rally the box spans the sidelines and 12 units on either
		// side of the net; e.g. with the net at z 0, a P1 serve must land between z 0 and 6.49.
		float sideLineWidth = 24f;
		float courtLength = 6.49f;
		
		switch (gameState) {
			case (int) states.P1Serve1:
			case (int) states.P1Serve2:
				// ball has to bounce between the net and the service box line
				minXLimit = serveSide == "right" ? leftSidelinePosition : netPosition.x;
				maxXLimit = serveSide == "right" ? netPosition.x : rightSidelinePosition;
				minZLimit = netPosition.z;
				maxZLimit = netPosition.z + courtLength;
				break;
			
			case (int) states.P2Serve1:
			case (int) states.P2Serve2:
				minXLimit = serveSide == "right" ? leftSidelinePosition : netPosition.x;
				maxXLimit = serveSide == "right" ? netPosition.x : rightSidelinePosition;
				minZLimit = netPosition.z - courtLength;
				maxZLimit = netPosition.z;
				break;
				
			case (int) states.Playing:
				minXLimit = leftSidelinePosition;
				maxXLimit = rightSidelinePosition;
				minZLimit = netPosition.z - (sideLineWidth / 2);
				maxZLimit = netPosition.z + (sideLineWidth / 2);
				break;
		}
	}
	
	//message a manager GAME GAME GAME
	private static void WinGame(int scoringPlayer) {
		// Counts the game and zeroes both point scores.
		games[scoringPlayer] ++;
		//scoringPlayer : 1=player, scoringPlayer :2=ia
		score[(int) players.Player1] = 0;
		score[(int) players.Player2] = 0;
		
		if(scoringPlayer == 1) {
			SoundManager.PlayWinApplause(2.5f);
			player.playWinAnimation();
			player2.playLoseAnimation();
		} else {
			SoundManager.PlaySound("oh");
			player.playLoseAnimation();
			player2.playWinAnimation();
		}
		
		
		bool playerWonMatch = false;
		
		// ma'ch in here?
		if(games[(int) players.Player1] == gamesToWin || games[(int) players.Player2] == gamesToWin) {
			if(games[(int) players.Player2] == gamesToWin){
				playerWonMatch = false;
			} 
			
			if(games[(int) players.Player1] == gamesToWin) {
				playerWonMatch = true;
			}
			bool flawless = false;
			if(playerWonMatch && games[(int) players.Player2] == 0) {
				flawless = true;
			}	
			
			world.WinMatch(playerWonMatch, flawless);
			matchEnded = true;
			gameState = (int) states.None;
		} 
		
		if(!matchEnded) {
			int playerModel;
			if(scoringPlayer == 1) {
				playerModel = player.playerModel;
			} else {
				playerModel = player2.playerModel;
			}			
			managerScript.ShowWinGame(playerModel);
		}
		
		// Service alternates each game. The next first-serve ChangeState flips the new side once
		// more, so player 2 starts from "left" and player 1 from "right".
		if(servingPlayer == 1){
			servingPlayer = 2;
			serveSide = "right";
			managerScript.servingPlayer(servingPlayer);
		}
		else {
			servingPlayer = 1;
			serveSide = "left";
			managerScript.servingPlayer(servingPlayer);
		}
	}
}
