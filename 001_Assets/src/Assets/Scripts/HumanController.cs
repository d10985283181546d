/*
 * Turns mouse input into the human player's movement, serves and shots. FixedUpdate converts mouse
 * axes into marker movement clamped to the bounds of the player's current state, and Update moves
 * the player toward the marker, then dispatches to the serving or playing handler by
 * player.currentState. Each handler follows a press, hold, release cycle: press prepares the
 * action and starts drawing the halo, hold maps the halo offset to a target and colours it by
 * accuracy, and release commits the final target and effect and reports a score. The court
 * geometry read in Start is held in static fields, and every target and accuracy calculation reads
 * it.
 */
using UnityEngine;

public class HumanController : MonoBehaviour {

    /// <summary>
    /// Per-step mouse movement, already scaled by Time.deltaTime and mouseSpeed; public static, so
    /// the last values are readable without an instance.
    /// </summary>
    public static float MouseDeltaX;
    public static float MouseDeltaY;
    /// <summary>
    /// Shared by all instances; saved when a shot starts, restored to that saved value when the
    /// shot is released, and writable through OverrideMousePosition.
    /// </summary>
    public static Vector3 mousePosition;
    private Transform aiplayer;
    private BallScript ball;
    /// <summary>
    /// Z of the far baseline, set in Start to 12 units past the net.
    /// </summary>
    private float baselinePosition;
    private HaloScript2 halo;
    /// <summary>
    /// Sideline and net positions are static and filled in Start; every target and accuracy
    /// calculation is offset from them.
    /// </summary>
    private static float leftSidelinePosition;
    private Manager managerScript;
    private MarkerScript marker;
    private float mouseSpeed = 20f;
    private static Vector3 netPosition;
    private Player player;
    private HudPlayer player1Hud;
    private bool powerShot;
    private Vector3 previousMousePosition;
    private static float rightSidelinePosition;
    private float shotStrength;
    private TutorialManager tutorialManager;

    /// <summary>
    /// Picks a random landing point past the net, handed to PrepareShotEvent when a shot starts. Z
    /// is always 4 to 6 units past the net. In tutorial games x spans the court inset 2 units from
    /// each sideline; otherwise x comes from the half on the opposite side of the net's x from the
    /// AI player, or the higher-x half when no AI transform is set.
    /// </summary>
    private Vector3 DecideBallTarget() {
        Vector3 v = new Vector3();
        if (managerScript.tutorialGame) {
            v.x = Random.Range(leftSidelinePosition + 2f, rightSidelinePosition - 2f);
            v.z = Random.Range(netPosition.z + 4f, netPosition.z + 6f);
            return v;
        }
        v.y = netPosition.y;
        if (aiplayer != null) {
            // AI on the higher-x side, so aim from the left sideline (inset 2) up to the net's x.
            if (aiplayer.position.x > netPosition.x) {
                v.x = Random.Range(leftSidelinePosition + 2f, netPosition.x);
            }
            else {
                v.x = Random.Range(netPosition.x, rightSidelinePosition - 2f);
            }
        }
        else {
            v.x = Random.Range(netPosition.x, rightSidelinePosition - 2f);
        }
        v.z = Random.Range(netPosition.z + 4f, netPosition.z + 6f);
        return v;
    }

    /// <summary>
    /// Marker movement runs at the physics rate; inside FixedUpdate, Time.deltaTime is the fixed
    /// step.
    /// </summary>
    private void FixedUpdate() {
        UpdateMousePosition();
    }

    /// <summary>
    /// Scores a serve target from 0 to 1, or returns -1 outside the service box: the x range on the
    /// other side of the net's x from the server, inset 0.2, and no more than 6.2 past the net. The
    /// score is the better of closeness to the outer sideline (full at 0, none at 3 or more) and
    /// closeness to the box's back edge (full at 0, none at 2 or more). Example: dL 1.5 gives 0.5
    /// and dB 0.5 gives 0.75, so 0.75 is returned.
    /// </summary>
    private float GetServeAccuracy(Vector3 target) {
        float zbound = netPosition.z + 6.2f;
        float leftBound;
        float rightBound;
        float dL;
        // Server on the lower-x side, so the box is the higher-x half and dL is measured to the
        // right sideline.
        if (player.transform.position.x < netPosition.x) {
            leftBound = netPosition.x + 0.2f;
            rightBound = rightSidelinePosition - 0.2f;
            dL = Mathf.Abs(target.x - rightSidelinePosition);
        }
        else {
            leftBound = leftSidelinePosition + 0.2f;
            rightBound = netPosition.x - 0.2f;
            dL = Mathf.Abs(target.x - leftSidelinePosition);
        }
        if ((target.x <= rightBound) && (target.x >= leftBound) && (target.z <= zbound)) {
            float dB = zbound - target.z;
            float MaxDistL = 3f;
            float MaxDistB = 2f;
            float percL = Mathf.InverseLerp(MaxDistL, 0f, dL);
            float percB = Mathf.InverseLerp(MaxDistB, 0f, dB);
            return Mathf.Max(percL, percB);
        }
        return -1f;
    }

    /// <summary>
    /// Returns -1 when the player is more than 15 units from the ball, or the target is outside the
    /// court (sidelines inset 0.3, from 1.6 past the net to 0.4 short of the baseline) or within
    /// 0.4 of a sideline or the baseline. Otherwise the score rises as the target nears its closest
    /// line, InverseLerp(6, 0, d): a target 1.5 from its nearest line scores 0.75, and one 6 or
    /// more away scores 0.
    /// </summary>
    private float GetShotAccuracy(Vector3 target) {
        if (Vector3.Distance(player.transform.position, ball.transform.position) <= 15f) {
            if (((target.x <= (rightSidelinePosition - 0.3f)) && (target.x >= (leftSidelinePosition + 0.3f))) && ((target.z <= (baselinePosition - 0.4f)) && (target.z >= (netPosition.z + 1.6f)))) {
                float distanceToSideline = Mathf.Min(Mathf.Abs(target.x - leftSidelinePosition), Mathf.Abs(rightSidelinePosition - target.x));
                float distanceToBaseline = baselinePosition - target.z;
                float distanceToLine = Mathf.Min(distanceToSideline, distanceToBaseline);
                float maxDist = 6f;
                if ((distanceToSideline < 0.4f) || (distanceToBaseline < 0.4f)) {
                    return -1f;
                }
                return Mathf.InverseLerp(maxDist, 0f, distanceToLine);
            }
        }
        return -1f;
    }

    /// <summary>
    /// Runs each unpaused frame in the Playing state. Release is handled first, then press, then
    /// hold, keyed on either mouse button; the right button marks a lob on press and drops the shot
    /// effect on release.
    /// </summary>
    private void handlePlayingInput() {
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)) {
            Vector3 endOffset = halo.EndDrawHalo();
            Vector3 fx = halo.GetShootEffect();
            if (managerScript.tutorialGame && (tutorialManager != null)) {
                tutorialManager.ActionTaken("draw", endOffset);
            }
            if (Input.GetMouseButtonUp(1)) {
                fx = Vector3.zero;
            }
            // The effect's z collapses to one of two values: -1 when its magnitude is at least 0.6
            // and powerMaxOne is set, otherwise 0; x and y are kept.
            if ((Mathf.Abs(fx.z) >= 0.6f) && managerScript.powerMaxOne) {
                fx.z = -1f;
            }
            else {
                fx.z = 0f;
            }
            GameManager.AddScore(GameManager.QUALITY, 0f);
            Vector3 targetReticle = ShotScript.CalculateShootTarget(endOffset.x, endOffset.z, player.gameObject.transform.position);
            // On release a bounce of 0 needs the offset pulled more than 1 unit toward negative z,
            // while during hold the threshold is -0.2.
            if (endOffset.z < -1f) {
                ball.SetBounce(0f);
            }
            else {
                ball.SetBounce(1f);
            }
            float accuracy = GetShotAccuracy(targetReticle);
            // Clamp01 turns the -1 miss into 0 for the score; only in-court shots short of a
            // perfect 1 feed addPowerOne.
            GameManager.AddScore(GameManager.QUALITY, Mathf.Clamp01(accuracy));
            if ((accuracy >= 0f) && (accuracy < 1f)) {
                managerScript.addPowerOne(accuracy);
            }
            player.SetDefaultShootTarget(targetReticle);
            player.SetDefaultShootEffect(fx);
            // Put the shared mouse position back where it was when the shot began.
            mousePosition = previousMousePosition;
        }
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) {
            // A press is ignored while a previous shot is still being released.
            if (!player.releasingShot) {
                bool isLobbing = Input.GetMouseButtonDown(1);
                // The shot starts with a random target from DecideBallTarget; hold and release
                // then pass halo-based targets through SetDefaultShootTarget.
                shotStrength = player.PrepareShotEvent(DecideBallTarget(), isLobbing);
                halo.DrawHalo();
                player.CanMove(false);
                previousMousePosition = mousePosition;
            }
        }
        if (Input.GetMouseButton(0) || Input.GetMouseButton(1)) {
            if (player.preparingShot) {
                Vector3 offset = halo.GetCurrentOffset();
                // Offsets of 0.2 or less count as no aim, so the previous target and colour stay.
                if (offset.magnitude > 0.2f) {
                    Vector3 targetReticle = ShotScript.CalculateShootTarget(offset.x, offset.z, player.gameObject.transform.position);
                    float accuracy = GetShotAccuracy(targetReticle);
                    halo.ChangeColorWithAccuracy(accuracy);
                    player.SetDefaultShootTarget(targetReticle);
                }
                player.SetDefaultShootEffect(Vector3.zero);
                if (offset.z < -0.2f) {
                    ball.SetBounce(0f);
                }
                else {
                    ball.SetBounce(1f);
                }
                // Pulls the marker toward the player by deltaTime*30 of the gap each frame; at 60
                // fps that is half the remaining distance.
                Vector3 markerPos = Vector3.Lerp(marker.transform.position, player.transform.position, Time.deltaTime * 30f);
                marker.MoveTo(markerPos);
            }
            else {
                // Button held but no shot being prepared: show the late colour and leave any
                // power-shot slow motion.
                halo.ChangeToLateColor();
                if (powerShot) {
                    powerShot = false;
                    managerScript.SetNormalTimeScale();
                }
            }
        }
    }

    /// <summary>
    /// Drives the serve through the same press, hold, release cycle, but only with the left button
    /// and only until player.serveReleased is set.
    /// </summary>
    private void handleServingInput() {
        if (!player.serveReleased) {
            if (!player.readyToServe && !player.releasingServe) {
                halo.ChangeToLateColor();
            }
            if (Input.GetMouseButtonDown(0)) {
                // The first press places the ball at a fixed offset from the server and sets a
                // default serve aimed at the zero-offset target, so a serve exists even if the
                // halo never moves.
                if (!player.preparingServe && !player.releasingServe) {
                    player.PrepareServe();
                    player.CanMove(false);
                    Vector3 ballDefault = new Vector3(0.5f, 1.31f, 0.52f);
                    ballDefault += player.gameObject.transform.position;
                    ball.MoveTo(ballDefault);
                    ball.SetBounce(1f);
                    Vector3 targetReticle = ShotScript.CalculateServeTarget(0f, 0f, player.gameObject.transform.position);
                    Vector3 servePower = ShotScript.CalculateServeForceToTarget(ball.transform.position, targetReticle);
                    player.SetDefaultServe(servePower);
                }
                if (player.readyToServe) {
                    halo.DrawHalo();
                }
            }
            if (Input.GetMouseButton(0)) {
                Vector3 markerPos = Vector3.Lerp(marker.transform.position, player.transform.position, Time.deltaTime * 30f);
                marker.MoveTo(markerPos);
            }
            if (Input.GetMouseButton(0) && halo.drawingHalo) {
                Vector3 offset = halo.GetCurrentOffset();
                // Colour bands by offset on either axis: beyond 60% of the maximum gives the good
                // colour, beyond 85% the bad colour. They are checked in that order, so bad wins;
                // an offset over 0.2 then recolours by serve accuracy, which is applied last.
                if (Mathf.Abs(offset.x) > (ShotScript.maxXOffset * 0.6f)) {
                    halo.ChangeToGoodShotColor();
                }
                if (Mathf.Abs(offset.z) > (ShotScript.maxZOffset * 0.6f)) {
                    halo.ChangeToGoodShotColor();
                }
                if (Mathf.Abs(offset.x) > (ShotScript.maxXOffset * 0.85f)) {
                    halo.ChangeToBadShotColor();
                }
                if (Mathf.Abs(offset.z) > (ShotScript.maxZOffset * 0.85f)) {
                    halo.ChangeToBadShotColor();
                }
                if (offset.magnitude > 0.2f) {
                    Vector3 targetReticle = ShotScript.CalculateServeTarget(offset.x, offset.z, player.gameObject.transform.position);
                    float accuracy = GetServeAccuracy(targetReticle);
                    halo.ChangeColorWithAccuracy(accuracy);
                    Vector3 servePower = ShotScript.CalculateServeForceToTarget(ball.transform.position, targetReticle);
                    player.SetDefaultServe(servePower);
                    if (offset.z < -0.2f) {
                        ball.SetBounce(0f);
                    }
                    else {
                        ball.SetBounce(1f);
                    }
                }
            }
            // Release commits only if the serve is ready and not already releasing; the ball is
            // reset to its start offset first, so the force is computed from that spot.
            if ((Input.GetMouseButtonUp(0) && player.readyToServe) && !player.releasingServe) {
                Vector3 ballDefault = new Vector3(0.5f, 1.31f, 0.52f);
                ballDefault += player.gameObject.transform.position;
                ball.MoveTo(ballDefault);
                Vector3 endOffset = halo.EndDrawHalo();
                // Serve spin uses only the effect's x, at three quarters strength.
                float fx = halo.GetShootEffect().x * .75f;
                Vector3 targetReticle = ShotScript.CalculateServeTarget(endOffset.x, endOffset.z, player.gameObject.transform.position);
                Vector3 servePower = ShotScript.CalculateServeForceToTarget(ball.transform.position, targetReticle);
                player.ReleaseServe(servePower, fx);
                player.CanMove(true);
                float accuracy = GetServeAccuracy(targetReticle);
                // Misses (-1), zero and a perfect 1 are not reported.
                if ((accuracy > 0f) && (accuracy < 1f)) {
                    GameManager.AddScore(GameManager.SERVICE, accuracy);
                }
            }
        }
    }

    /// <summary>
    /// Sets the shared static mousePosition from outside any instance.
    /// </summary>
    public static void OverrideMousePosition(Vector3 newPos) {
        mousePosition = newPos;
    }

    /// <summary>
    /// Re-reads Player2's transform, which DecideBallTarget uses to choose a side.
    /// </summary>
    private void RefreshAI() {
        aiplayer = GameObject.Find("Player2").transform;
    }

    /// <summary>
    /// Finds every collaborator by GameObject name. In tutorial games Player2 is not looked up,
    /// leaving aiplayer null, and the tutorial manager is optional.
    /// </summary>
    private void Start() {
        mousePosition = Input.mousePosition;
        managerScript = (Manager)GameObject.Find("Manager").GetComponent("Manager");
        halo = GameObject.Find("Halo").GetComponent(typeof(HaloScript2)) as HaloScript2;
        player = GameObject.Find("Player1").GetComponent(typeof(Player)) as Player;
        if (!managerScript.tutorialGame) {
            aiplayer = GameObject.Find("Player2").transform;
        }
        if (managerScript.tutorialGame) {
            GameObject tutorialObj = GameObject.Find("TutorialManager");
            if (tutorialObj != null) {
                tutorialManager = (TutorialManager)tutorialObj.GetComponent("TutorialManager");
            }
        }
        ball = GameObject.Find("Ball").GetComponent(typeof(BallScript)) as BallScript;
        marker = GameObject.Find("Marker").GetComponent(typeof(MarkerScript)) as MarkerScript;
        netPosition = GameObject.Find("NetPosition").transform.position;
        // The baseline is fixed at 12 units past the net on z.
        baselinePosition = netPosition.z + 12f;
        leftSidelinePosition = GameObject.Find("SideLineLeft").transform.position.x;
        rightSidelinePosition = GameObject.Find("SideLineRight").transform.position.x;
    }

    private void Update() {
        // For the first half second after a level load the marker snaps to the player, so it
        // starts under them.
        if (Time.timeSinceLevelLoad < .5f) {
            marker.MoveTo(player.transform.position);
        }
        else if ((Time.timeScale != 0) && !managerScript.gameIsPaused) {
            if (player.CanMove()) {
                Vector3 movePos = marker.gameObject.transform.position;
                // The player follows the marker, raised 1.35 units.
                movePos.y = movePos.y + 1.35f;
                player.Move(movePos);
            }
            if (managerScript.powerMaxOne) {
                player.SetEffectActive(true);
            }
            else {
                player.SetEffectActive(false);
            }
            switch (player.currentState) {
                case (int)Player.states.Serving:
                    handleServingInput();
                    break;
                case (int)Player.states.Playing:
                    handlePlayingInput();
                    break;
                case (int)Player.states.Waiting:
                    // Waiting clears the power-shot flag.
                    powerShot = false;
                    break;
            }
        }
    }

    /// <summary>
    /// Example: a Mouse X axis of 0.5 with a fixed step of 0.02 gives 0.5*0.02*20 = 0.2 units of
    /// marker movement.
    /// </summary>
    private void UpdateMousePosition() {
        MouseDeltaX = Input.GetAxis("Mouse X") * Time.deltaTime * mouseSpeed;
        MouseDeltaY = Input.GetAxis("Mouse Y") * Time.deltaTime * mouseSpeed;
        if (player.CanMove()) {
            marker.Move(MouseDeltaX, MouseDeltaY);
        }
        if (player.currentState == (int)Player.states.Serving) {
            // While serving, the marker may go 1 unit beyond the serve x limits on each side and
            // is pinned to the serve z line.
            marker.SetNewBounds(player.serveMinXLimit - 1f, player.serveMaxXLimit + 1f, player.serveZPos, player.serveZPos);
        }
        if (player.currentState == (int)Player.states.Playing) {
            marker.SetNewBounds(player.minXLimit, player.maxXLimit, player.minZLimit, player.maxZLimit);
        }
    }
}
