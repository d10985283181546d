/*
 * Drives a camera through a per-frame state machine: LateUpdate dispatches on currentState to
 * follow the player during play, to close in on the player, or to fly to a fixed spot and pan
 * toward an umpire transform. Public calls such as ZoomToPlayer, ZoomToUmpire, Reset and Shake
 * only switch the state or a flag, and the movement itself happens in the LateUpdate calls that
 * follow. Start must run first, because it finds the player, the look-at marker and the black
 * overlay by object name. A separate fade path ramps the overlay's alpha with coroutines, and
 * FadeOutInCoroutine waits on the shared fading flag to chain a fade-out into a fade-in.
 */
using System;
using UnityEngine;
using System.Collections;

public class TennisCameraScript : MonoBehaviour
{
    public float distance = 10.0f;
    public float height = 5.0f;
    public float yDamping = 1.0f;
    public float zDamping = 1.0f;
    public float xDamping = 1.0f;
    public float zoomedDistance = 6.0f;
    public float zoomedHeight = 1.0f;
    public float zoomSpeed = 1.0f;
    public float fadeSpeed = 1.5f;

    public enum states { Idle, Playing, ZoomingToPlayer, ZoomingToUmpire };
    /// <summary>
    /// Idle has no branch in LateUpdate, so in that state the camera stays wherever it was left.
    /// </summary>
    public states currentState;

    Transform targetPlayer;
    Transform courtCenter;
    Transform umpireTarget;

    Transform currentTarget;
    /// <summary>
    /// The point the camera aims at; the zoom states ease it from its previous value, so the view
    /// turns smoothly instead of snapping.
    /// </summary>
    Vector3 currentLookAt;
    /// <summary>
    /// Set as soon as FadeOutInCoroutine has started the fade-in, so code polling it sees true
    /// while the overlay is still dark.
    /// </summary>
    public bool finishedFading = false;
    /// <summary>
    /// Raised by Fade while a ramp runs; FadeOutInCoroutine waits on it.
    /// </summary>
    bool fading = false;

    bool shaking = false;

    GUILayer guiLayer;
    GUITexture blackScreen;

    /// <summary>
    /// The court centre is captured once in Start, before HandlePlayingCamera begins moving the
    /// CameraTarget object, so these values stay the original reference.
    /// </summary>
    float xCenter;
    float zCenter;
    float playerYOffset;

    int animationStep = 0;

    /// <summary>
    /// Steps the overlay alpha by speed per second each frame: a positive speed darkens until alpha
    /// reaches 0.65, and a negative speed clears until alpha reaches zero. With fadeSpeed 1.5, a
    /// fade-out from 0 takes about 0.65 / 1.5 ≈ 0.43 s.
    /// </summary>
    IEnumerator Fade(float speed) {
        fading = true;

        if (speed > 0) {
            while (blackScreen.color.a < 0.65f) {
                Color currentColor = blackScreen.color;
                currentColor.a += speed * Time.deltaTime;
                blackScreen.color = currentColor;

                yield return 0;
            }
        }
        else {
            while (blackScreen.color.a > 0) {
                Color currentColor = blackScreen.color;
                currentColor.a += speed * Time.deltaTime;
                blackScreen.color = currentColor;

                yield return 0;
            }
        }

        fading = false;
    }

    public IEnumerator FadeOutInCoroutine() {
        finishedFading = false;
        // StartCoroutine runs Fade up to its first yield before returning, so fading is already
        // true when the loop below checks it. If alpha is already 0.65 or more, Fade ends at once
        // and the loop is skipped.
        FadeOut();

        while (fading) {
            yield return 0;
        }

        FadeIn();
        finishedFading = true;
    }

    public void FadeIn() {
        // The string form starts Fade by name with one argument, so renaming Fade breaks this only
        // at run time.
        StartCoroutine("Fade", fadeSpeed * -1.0f);
    }

    public void FadeOut() {
        StartCoroutine("Fade", fadeSpeed);
    }

    public void FadeOutIn() {
        StartCoroutine("FadeOutInCoroutine");
    }

    public void FadeOutWithDelay(float delay) {
        // Invoke looks FadeOut up by name and calls it after delay seconds.
        Invoke("FadeOut", delay);
    }

    void HandlePlayingCamera() {
        Vector3 toppos = new Vector3();

        if (targetPlayer != null) {
            // Damp the position of the player in the fwd direction
            toppos.z = targetPlayer.position.z - Vector3.forward.z * distance;
            toppos.y = targetPlayer.position.y + height;

            // Keep the camera directly centered (since the other two don't move), and then skew it slightly depending on where the player is
            float xOffset = (targetPlayer.position.x - xCenter);
            // Only a third of the player's sideways offset is followed: a player 6 units right of
            // centre moves the goal 2 units.
            toppos.x = xCenter + (xOffset / 3);

            float zd = zDamping;
            if (toppos.z < transform.position.z)
                zd = zDamping * 4; // If the camera is moving back, move it back faster

            // A Lerp with damping times deltaTime closes a fixed share of the gap each frame; at
            // 60 fps and damping 1 that is about 1/60 of the remaining distance.
            toppos.x = Mathf.Lerp(transform.position.x, toppos.x, xDamping * Time.deltaTime);
            toppos.z = Mathf.Lerp(transform.position.z, toppos.z, zd * Time.deltaTime);

            transform.position = toppos;

            // Always look at a target slightly behind the player
            Vector3 newPos = courtCenter.position;
            // The look-at marker object itself is moved: it takes the camera's x and slides in z
            // with the player's distance from zCenter.
            newPos.x = transform.position.x;
            float maxHeight = 10.5f;
            float minHeight = 14.5f;

            float deltaFromCenter = Mathf.Abs(targetPlayer.position.z - zCenter);
            // Mathf.Lerp clamps t to 0..1, so a player 6 units from centre gives t 0.5 and z 12.5,
            // and a player 12 or more units away gives 10.5.
            newPos.z = Mathf.Lerp(minHeight, maxHeight, Mathf.Abs(deltaFromCenter / 12.0f));
            courtCenter.position = newPos;

            currentLookAt = courtCenter.position;

            transform.LookAt(currentLookAt);

            // The shake is applied after LookAt, which sets a fresh rotation every frame, so the
            // jitter never builds up and only happens in the Playing state.
            if (shaking)
                ShakeCamera();
        }
    }

    void HandleZoomingCamera() {
        if (targetPlayer != null) {
            Vector3 toppos;

            // Always look at the player, but below it a little
            Vector3 lookAtTarget = targetPlayer.position;
            // playerYOffset comes from ZoomToPlayer; the aim drifts toward this point at three
            // times zoomSpeed per second.
            lookAtTarget.y -= playerYOffset;

            currentLookAt = Vector3.Lerp(currentLookAt, lookAtTarget, Time.deltaTime * zoomSpeed * 3);

            // The goal is zoomedDistance behind and zoomedHeight above the player; unlike the play
            // view, all three axes are eased at the same rate.
            toppos = targetPlayer.position - Vector3.forward * zoomedDistance;
            toppos.y = targetPlayer.position.y + zoomedHeight;

            toppos = Vector3.Lerp(transform.position, toppos, Time.deltaTime * zoomSpeed * 3);

            transform.position = toppos;

            transform.LookAt(currentLookAt);
        }
    }

    void HandleZoomingToUmpire() {
        if (animationStep == 1) {
            Vector3 cl = umpireTarget.position;
            currentLookAt = Vector3.Lerp(currentLookAt, cl, Time.deltaTime * zoomSpeed * 2);

            // A fixed world position for the umpire shot. The distance test runs before this
            // frame's move, and once the camera is within 1 unit, step 2 stops moving it and only
            // turns it.
            Vector3 toppos = new Vector3(-3.0f, 3.5f, -3.6f);
            if (Vector3.Distance(transform.position, toppos) < 1.0f)
                animationStep = 2;

            toppos = Vector3.Lerp(transform.position, toppos, Time.deltaTime * zoomSpeed);

            transform.LookAt(currentLookAt);
            transform.position = toppos;
        }
        else if (animationStep == 2) {
            Vector3 cl = umpireTarget.position;
            // The aim settles 2 units below the umpire's position.
            cl.y -= 2.0f;
            currentLookAt = Vector3.Lerp(currentLookAt, cl, Time.deltaTime * zoomSpeed);
            transform.LookAt(currentLookAt);
        }
    }

    // Update is called once per frame
    void LateUpdate() {
        // LateUpdate runs after every Update, so the camera follows where the player ended up this
        // frame.
        switch (currentState) {
            case states.Playing:
                HandlePlayingCamera();
                break;
            case states.ZoomingToPlayer:
                HandleZoomingCamera();
                break;
            case states.ZoomingToUmpire:
                HandleZoomingToUmpire();
                break;
        }
    }

    /// <summary>
    /// Called by name through ResetWithDelay. It re-aims at the marker and returns to Playing,
    /// after which HandlePlayingCamera eases the camera back into place. It needs targetPlayer,
    /// which Start sets.
    /// </summary>
    public void Reset() {
        Vector3 toppos = new Vector3();

        // Damp the position of the player in the fwd direction
        toppos.z = targetPlayer.position.z - Vector3.forward.z * distance;
        toppos.y = targetPlayer.position.y + height;

        // Keep the camera directly centered (since the other two don't move)
        toppos.x = xCenter;

        currentLookAt = courtCenter.position;

        transform.LookAt(currentLookAt);
        currentState = states.Playing;
    }

    public void ResetWithDelay(float delay) {
        Invoke("Reset", delay);
    }


    public void Shake() {
        TurnOnShaking();
        // Shaking ends 1 s after a call. A second Shake within that second does not extend it,
        // because the earlier pending TurnOffShaking still fires.
        Invoke("TurnOffShaking", 1.0f);
    }

    public void ShakeCamera() {
        // Both offsets scale with deltaTime, so their ratio does not depend on frame rate: at most
        // 1.8 sideways per 600 forward, a tilt of about 0.17 degrees on each axis.
        float maxOffset = 1.8f * Time.deltaTime;

        float depth = 600 * Time.deltaTime;
        Vector3 offsetV3 = new Vector3(UnityEngine.Random.Range(maxOffset * -1.0f,maxOffset), UnityEngine.Random.Range(maxOffset * -1.0f, maxOffset), depth);

        Quaternion offsetRotQuat = Quaternion.FromToRotation(Vector3.forward, offsetV3);

        transform.rotation *= offsetRotQuat;
    }

    void Start() {
        // GameObject.Find returns null when no object has that name, so a scene without these
        // objects throws here.
        targetPlayer = GameObject.Find("Player1").transform;
        courtCenter = GameObject.Find("CameraTarget").transform;

        xCenter = courtCenter.position.x;
        zCenter = courtCenter.position.z;

        // Initial camera position
        Vector3 toppos = new Vector3();

        // Fade ramps the alpha of this overlay.
        blackScreen = GameObject.Find("BlackScreen").GetComponent(typeof(GUITexture)) as GUITexture;

        // Damp the position of the player in the fwd direction
        toppos.z = targetPlayer.position.z - Vector3.forward.z * distance;
        toppos.y = targetPlayer.position.y + height;

        // Keep the camera directly centered (since the other two don't move)
        toppos.x = xCenter;

        currentLookAt = courtCenter.position;

        transform.LookAt(currentLookAt);
        currentState = states.Playing;
    }

    void TurnOffShaking() {
        shaking = false;
    }

    void TurnOnShaking() {
        shaking = true;
    }

    /// <summary>
    /// yOffset lowers the aim point below the player's position.
    /// </summary>
    public void ZoomToPlayer(float yOffset) {
        playerYOffset = yOffset;
        currentState = states.ZoomingToPlayer;
    }

    public void ZoomToUmpire(Transform target) {
        umpireTarget = target;
        currentState = states.ZoomingToUmpire;
        // Step 1 flies to the fixed umpire shot, and HandleZoomingToUmpire advances it to step 2.
        animationStep = 1;
    }
}
