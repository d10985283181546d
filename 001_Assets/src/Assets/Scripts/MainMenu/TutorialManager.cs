/*
 * Runs a step-by-step tutorial. Each LateUpdate compares the player's progress counters with the
 * goal of the current instruction step, advances the step index when that goal is met, and shows
 * the matching instruction object after a delay, with time frozen until the player clicks. Other
 * scripts report actions through ActionTaken, which counts most of them only while their matching
 * step is current. Meanwhile a thrower bone sweeps back and forth and launches the ball at a fixed
 * interval. A label tracks the streaming download of "Level1" and freezes the game behind a
 * completion panel once it is done. Steps 6 and 7 switch the player into serving, alternating
 * sides, before normal play resumes.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Counters filled by ActionTaken and never reset. All but ballHits grow only while their
    /// step's instructionsIndex is current, so each threshold counts only actions made during that
    /// step.
    /// </summary>
    int ballHits;
    int directionShots;
    int backwardsShots;
    int forwardsShots;
    int lobShots;
    int curveShots;
    int serves;
    int powerShots;

    /// <summary>
    /// Start stamp and elapsed time come from realtimeSinceStartup, so they keep advancing while
    /// timeScale is 0 and can enforce the 1.5 second minimum before the panel can be dismissed.
    /// </summary>
    float showingDownloadCompleteStartTime;
    float showingDownloadCompleteTime;
    float showingDownloadCompleteMinTime = 1.5f;
    /// <summary>
    /// Time.time at which the current step began; steps 3 and 8 wait on it.
    /// </summary>
    float lastInstructionsTime;

    public Player player;

    //tutorial object Instructions
    public GameObject[] instructions;

    public GameObject serveTarget;

    //instructions index to track which instructions are being showed
    int instructionsIndex;

    //bool to track if Instructions are Active
    bool instructionsActive;

    //invoke serve
    bool invokingServe;

    //ball
    public Transform ballThrowTransform;
    public Transform ballThrowerBone;

    // Should show instructions?
    bool instructionsShow = true;
    /// <summary>
    /// True while the download is still running and the progress label is shown;
    /// showingDownloadComplete is the later state where the completion panel is up.
    /// </summary>
    private bool showDownloadComplete;

    /// <summary>
    /// Degrees per second for the thrower sweep between minYRotation and maxYRotation; the sign
    /// flips at each limit.
    /// </summary>
    float rotSpeed = 15.0f;
    float maxYRotation;
    float minYRotation;

    BallScript ball;
    Manager manager;

    float nextBallShootingTime;
    float ballShootingInterval = 2.5f;

    Vector3 throwDirection;

    /// <summary>
    /// ChangeToServe flips this before each serve, so the first serve is from the right.
    /// </summary>
    string serveSide = "left";

    bool showingDownloadComplete = false;
    public GameObject downloadComplete;
    public GUIText downloadProgress;

    void Start() {
        ball = GameObject.Find("Ball").GetComponent(typeof(BallScript)) as BallScript;
        manager = GameObject.Find("Manager").GetComponent(typeof(Manager)) as Manager;

        SoundManagerTutorial.Init();

        // The first throw comes 2.5 seconds after start.
        nextBallShootingTime = Time.time + ballShootingInterval;

        // Download the Level1 stuff if needed
        if (Application.GetStreamProgressForLevel("Level1") < 1.0f)
            showDownloadComplete = true;

        // Hidden until the serving steps.
        serveTarget.active = false;

        minYRotation = 250.0f;
        maxYRotation = 290.0f;

        lastInstructionsTime = 0;

        player.ChangeState((int)Player.states.Playing);

        instructionsIndex = 0;
        Invoke("ShowInstructions", .2f);
    }

    // Functions tracking what player is doing
    public void ActionTaken(string action, Vector3 param) {
        // The meaning of param depends on the action. For example, a "draw" of (0,0,-1.5) during
        // step 4 counts as a backwards shot and (0,0,1.5) as a forwards one, while step 2 accepts
        // any draw longer than 1.
        if (action == "hitball") {
            ballHits++;
        }

        if (action == "draw") {
            // Directional shot instruction
            if (instructionsIndex == 2 && param.magnitude > 1.0f) {
                directionShots++;
            }

            // Speed shot instruction
            if (instructionsIndex == 4 && param.z < -1.0f) {
                backwardsShots++;
            }

            if (instructionsIndex == 4 && param.z > 1.0f) {
                forwardsShots++;
            }
        }

        // An "effect" counts as a curve when |x| > 0.4 during step 6, and as a power shot when |z|
        // > 0.5 during step 9.
        if (action == "effect") {
            // Curve shot instruction
            if (instructionsIndex == 6 && Mathf.Abs(param.x) > 0.4f) {
                curveShots++;
            }

            // Power shot instruction
            if (instructionsIndex == 9 && Mathf.Abs(param.z) > 0.5f) {
                powerShots++;
            }
        }

        if (action == "lobshot") {
            if (instructionsIndex == 5) {
                lobShots++;
            }
        }

        if (action == "serve") {
            if (instructionsIndex == 7) {
                serves++;
            }
        }
    }

    /// <summary>
    /// Clears invokingServe so another serve can be scheduled, toggles the side, and moves the
    /// target to x = -1.22 for right or 2.88 for left before putting the player into Serving.
    /// </summary>
    void ChangeToServe() {
        invokingServe = false;
        serveSide = serveSide == "right" ? "left" : "right";
        serveTarget.active = true;
        Vector3 sTargetPos = serveTarget.transform.position;
        sTargetPos.x = serveSide == "right" ? -1.22f : 2.88f;
        serveTarget.transform.position = sTargetPos;
        player.ChangeState((int)Player.states.Serving, serveSide);
    }

    void DebugUpdate() {
        // Pushing the throw time far ahead stops automatic throws while the keys drive the ball.
        nextBallShootingTime = 1000000;

        if (Input.GetKeyDown("r")) {
            ball.MoveTo(ballThrowTransform.position);
        }

        if (Input.GetKeyDown("a")) {
            Vector3 vel = new Vector3(0, 60, -130);
            ball.Shoot(vel, Vector3.zero);
        }
    }

    void DelayedShootBall() {
        Vector3 vel = new Vector3();
        // Sideways speed follows the bone's yaw around 270, the middle of the 250-290 sweep. At
        // 260 degrees x = (270-260)*1.2 = 12; at 290, x = -24.
        vel.x = (270 - ballThrowerBone.rotation.eulerAngles.y) * 1.2f;
        vel.y = Random.Range(33f, 40f);
        // The integer Range excludes 200, so z falls between -160 and -199.
        vel.z = (Random.Range(160, 200) * -1);
        ball.Shoot(vel, Vector3.zero);
    }

    void HandleBallShooting() {
        // Scaled by deltaTime, so the sweep stops while instructions freeze time.
        ballThrowerBone.Rotate(0, rotSpeed * Time.deltaTime, 0);

        if (rotSpeed > 0) {
            // The flip happens only after the yaw passes the limit; the small overshoot is undone
            // on the following frames.
            if (ballThrowerBone.rotation.eulerAngles.y > maxYRotation) {
                rotSpeed *= -1;
            }
        }

        if (rotSpeed < 0) {
            if (ballThrowerBone.rotation.eulerAngles.y < minYRotation) {
                rotSpeed *= -1;
            }
        }

        if (Time.time > nextBallShootingTime) {
            ShootBall();
        }
    }

    void HandleDownloadProgress() {
        if (showingDownloadComplete) {
            showingDownloadCompleteTime = Time.realtimeSinceStartup - showingDownloadCompleteStartTime;

            if (Input.GetMouseButtonDown(0) && !manager.gameIsPaused && showingDownloadCompleteTime > showingDownloadCompleteMinTime) {
                downloadComplete.SetActiveRecursively(false);
                showingDownloadComplete = false;

                // Clears input for this frame so the dismissing click is not also read by other
                // scripts.
                Input.ResetInputAxes();
                UnPause();
            }

            if (Input.GetKeyDown("q")) {
                Application.LoadLevel("MainMenu");
            }
        }

        if (showDownloadComplete) {
            downloadProgress.gameObject.active = true;
            float progress = Application.GetStreamProgressForLevel("Level1");
            // For example, progress 0.456 shows "45% complete".
            downloadProgress.text = "Main game download " + Mathf.Floor(progress * 100.0f) + "% complete";

            if (progress >= 1.0f) {
                // Freezes play; the first branch above later dismisses the panel.
                Time.timeScale = 0;

                showingDownloadCompleteStartTime = Time.realtimeSinceStartup;
                showDownloadComplete = false;
                downloadComplete.SetActiveRecursively(true);
                showingDownloadComplete = true;
            }
        }
        else {
            downloadProgress.gameObject.active = false;
        }
    }

	/// <summary>
	/// At most one step check can match per frame, because each tests the current index. Advancing
	/// stamps the time, increments the index and schedules ShowInstructions after the chosen delay,
	/// 1 second by default.
	/// </summary>
	void HandleInstructions() {
		bool nextInstructions = false;
        float instructionsShowDelay = 1.0f;
		
		// lastInstructionsTime starts at 0, so step 0 advances 0.3 seconds after the level loads.
		if (instructionsIndex == 0 && Time.timeSinceLevelLoad - lastInstructionsTime > 0.3f) {
			nextInstructions = true;
		}
		
		if (instructionsIndex == 1 && ballHits >= 3) {
			nextInstructions = true;
		}
		
		if (instructionsIndex == 2 && directionShots >= 4) {
			nextInstructions = true;
		}
		
		if (instructionsIndex == 3 && Time.time - lastInstructionsTime > 3.0f) {
			nextInstructions = true;
		}
		
		if (instructionsIndex == 4 && backwardsShots >= 1 && forwardsShots >= 1) {
			nextInstructions = true;
            instructionsShowDelay = 1.6f;
		}
		
		if (instructionsIndex == 5 && lobShots >= 2) {
			nextInstructions = true;
            instructionsShowDelay = 1.6f;
		}
		
		// The invokingServe guard schedules the serve only once, and the index moves to 7 in the
		// same frame.
		if (instructionsIndex == 6 && curveShots >= 2) {
			if (!invokingServe) {
				invokingServe = true;
				Invoke("ChangeToServe", 1.0f);
			}

            // Stop them from shooting the serves off-target.
            nextBallShootingTime = Time.time + 1000000;

			nextInstructions = true;
		}
		
		// Runs once per released serve, since switching back to Playing ends the Serving state.
		// After three counted serves, throws resume 2.5 seconds later and the next step shows
		// after 2 seconds; otherwise another serve follows in 2 seconds from the other side.
		if (instructionsIndex == 7 && player.currentState == (int)Player.states.Serving && player.serveReleased) {
			player.ChangeState((int)Player.states.Playing);
			
			if (serves >= 3) {
				                    nextBallShootingTime = Time.time + ballShootingInterval;
				nextInstructions = true;
				instructionsShowDelay = 2.0f;
			}
			else {
				if (!invokingServe) {
					invokingServe = true;
					Invoke("ChangeToServe", 2.0f);
				}
			}
		}
		
		// Hides the target after 1 second and waits at least 3 seconds plus manager.powerMaxOne
		// before advancing.
		if (instructionsIndex == 8) {
			if (Time.time - lastInstructionsTime > 1.0f) {
				serveTarget.active = false;
			}
			
			if (Time.time - lastInstructionsTime > 3.0f && manager.powerMaxOne) {
				nextInstructions = true;
				instructionsShowDelay = 1.0f;
			}
		}
		
		// Resets the manager's power flag and restarts throws; the next instruction waits one
		// throw interval.
		if (instructionsIndex == 9 && powerShots >= 1) {
			nextInstructions = true;
			manager.resetPowerOne();
			nextBallShootingTime = Time.time + ballShootingInterval;
			instructionsShowDelay = ballShootingInterval;
		}
		
		// Step 10 is the last; the index stops here.
		if (instructionsIndex == 10) {
            nextInstructions = false;
		}
		
		if (nextInstructions) {
			lastInstructionsTime = Time.time;
			instructionsIndex++;
            Invoke("ShowInstructions", instructionsShowDelay);
		}
	}

    /// <summary>
    /// Forces timeScale to 0 every frame while an instruction is up. It is skipped while the
    /// completion panel shows, so one click does not dismiss both. Pressing d also turns off all
    /// later instructions through instructionsShow.
    /// </summary>
    void HandleInstructionsShowing() {
        if (instructionsActive && !showingDownloadComplete) {
            //If Mouse is clicked, Will unpause and deactivate
            Time.timeScale = 0;

            if (Input.GetMouseButtonDown(0) && !manager.gameIsPaused) {
                instructionsActive = false;
                HideInstructions();
                UnPause();
            }

            // Disable instructions
            if (Input.GetKeyDown("d")) {
                UnPause();
                instructionsActive = false;
                HideInstructions();
                instructionsShow = false;
            }
        }
    }
	
	// LateUpdate is called once per frame
	void LateUpdate(){
        // Runs first, because it sets showingDownloadComplete, which HandleInstructionsShowing
        // reads this frame.
        HandleDownloadProgress();

        if (instructionsShow) {
            HandleInstructions();
        }
		
		HandleInstructionsShowing();

		HandleBallShooting();
	}

	// Ball Function
    void ShootBall() {
        // Schedules the next throw, places the ball at the throw point, and fires it 0.1 seconds
        // later.
        nextBallShootingTime = Time.time + ballShootingInterval;
        ball.MoveTo(ballThrowTransform.position);
        Invoke("DelayedShootBall", 0.1f);
    }

    public void HideInstructions() {
        // Deactivate all tutorial objects
        foreach (GameObject go in instructions) {
            go.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Activates only the object at instructionsIndex and freezes time; it does nothing once
    /// instructions have been turned off.
    /// </summary>
    public void ShowInstructions() {
        if (instructionsShow) {
            int idx = 0;

            foreach (GameObject go in instructions) {
                if (idx == instructionsIndex) {
                    go.SetActiveRecursively(true);
                }
                else {
                    go.SetActiveRecursively(false);
                }

                idx++;
            }

            Time.timeScale = 0.0f;
            instructionsActive = true;
        }
    }
	
	void UnPause() {
		// Play resumes at 0.75 speed, not full speed.
		Time.timeScale = 0.75f;
	}
}
