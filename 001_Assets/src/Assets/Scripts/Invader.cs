/*
 * Runs one invader's hop cycle and death. Init puts it in Moving, a sideways jump; near the end of
 * the jump animation it goes Idle, and after one idle loop it jumps again, sideways or, if
 * MoveForward was called, forward toward negative z. A ball hit, while the manager allows it,
 * switches to Dying, shows the score the manager returns, fades the model and smoke and destroys
 * the object. Update does nothing once the manager reports the game ended.
 */
using UnityEngine;

public class Invader : MonoBehaviour
{
    public enum states
    {
        None,
        Moving,
        MovingForward,
        Dying,
        Idle,
    }
    public Animation animation;
    private float animationSpeed = 1f;
    private states currentState;
    private float deathTime;
    private Shader dieShader = Shader.Find("Alpha/DiffuseZ");
    private bool fadingOut = false;

    private int idleLoops = 0;
    private Minigame2Manager manager;

    public string moveDirection;
    private float moveSpeed;
    
    /// <summary>
    /// State to take after the next idle; MoveForward sets MovingForward, which the forward hop
    /// replaces with Moving when it ends.
    /// </summary>
    private states nextState;
    public SkinnedMeshRenderer[] renderer;
    /// <summary>
    /// The jump moves the invader only between 30% and 70% of each jump cycle.
    /// </summary>
    private float endMoveAnimPerc = 0.7f;
    private float forwardMoveSpeed = 4f;
    private int maxIdleLoops = 1;
    private float sideMoveSpeed = 2f;
    private float startMoveAnimPerc = 0.3f;

    public GameObject scoreText;
    private TextMesh scoreTextValue;
    public ParticleEmitter smokeEmitter;
    public int itemNumber;
    public AudioSource SNDDie;
    public AudioSource SNDInit;
    public ParticleEmitter sparksEmitter;

    /// <summary>
    /// The new side speed takes effect at the next switch to Moving, where moveSpeed is derived;
    /// the animation speed applies from the next frame.
    /// </summary>
    public void ChangeSpeed(float newAnimationSpeed, float newMoveSpeed)
    {
        animationSpeed = newAnimationSpeed;
        sideMoveSpeed = newMoveSpeed;
    }

    private void ChangeStateTo(states newState)
    {
        // Re-entering the current state does nothing, so a second hit while Dying does not restart
        // the death animation.
        if (currentState != newState)
        {
            currentState = newState;
            if (newState == states.Idle)
            {
                animation["idle"].normalizedTime = 0f;
                animation.CrossFade("idle");
            }
            if (newState == states.Moving)
            {
                manager.PlayJumpSound();
                // Any direction other than "left" or "right" keeps the previous moveSpeed.
                if (moveDirection == "left")
                {
                    moveSpeed = sideMoveSpeed * -1f;
                }
                if (moveDirection == "right")
                {
                    moveSpeed = sideMoveSpeed;
                }
                animation.CrossFade("salta");
            }
            if (newState == states.MovingForward)
            {
                manager.PlayJumpSound();
                animation["salta"].normalizedTime = 0f;
                animation.CrossFade("salta");
            }
            if (newState == states.Dying)
            {
                SNDDie.Play();
                animation["muere"].normalizedTime = 0f;
                animation.CrossFade("muere");
                deathTime = Time.time;
                sparksEmitter.emit = true;
            }
        }
    }

    private void HandleDying()
    {
        float deathAnimPerc = animation["muere"].normalizedTime;
        smokeEmitter.emit = true;
        scoreText.active = true;
        Vector3 position = scoreText.transform.position;
        // The score text rises 1 unit per second for as long as the invader is dying.
        position.y += Time.deltaTime * 1f;
        scoreText.transform.position = position;
        if (deathAnimPerc > 0.3f)
        {
            sparksEmitter.emit = false;
            smokeEmitter.emit = true;
        }
        float timeSinceDeath = Time.time - deathTime;
        // After 0.8 s fading starts: alpha drops by 1 per second on every body part, all copied
        // from the first part, and the smoke tint follows. From an alpha of 1 this reaches 0 near
        // 1.8 s; 2.5 s is the hard limit.
        if (timeSinceDeath > 0.8f)
        {
            fadingOut = true;
        }
        if (fadingOut)
        {
            Color color = renderer[0].material.color;
            color.a -= 1f * Time.deltaTime;
            foreach (SkinnedMeshRenderer part in renderer)
            {
                part.material.color = color;
            }
            color = smokeEmitter.renderer.material.GetColor("_TintColor");
            color.a = renderer[0].material.color.a;
            smokeEmitter.renderer.material.SetColor("_TintColor", color);
        }
        if ((renderer[0].material.color.a <= 0f) || (timeSinceDeath > 2.5f))
        {
            Destroy(gameObject);
            enabled = false;
        }
    }

    private void HandleIdle()
    {
        animation["idle"].speed = animationSpeed;
        // Idle restarts at normalizedTime 0, so loopsPlayed reaches 1 after one full idle cycle.
        int loopsPlayed = (int) Mathf.Floor(animation["idle"].normalizedTime);
        if (loopsPlayed == maxIdleLoops)
        {
            if (nextState == states.MovingForward)
            {
                ChangeStateTo(states.MovingForward);
            }
            else
            {
                ChangeStateTo(states.Moving);
                // Also sets nextState to Moving, whatever it held before.
                nextState = currentState;
            }
        }
    }

    private void HandleMove()
    {
        animation["salta"].speed = animationSpeed;
        // Fractional progress through the looping jump: normalizedTime 2.4 gives 0.4, which is
        // inside the move window.
        float jumpAnimPerc = animation["salta"].normalizedTime - Mathf.Max(0f, Mathf.Floor(animation["salta"].normalizedTime));
        if ((jumpAnimPerc > startMoveAnimPerc) && (jumpAnimPerc < endMoveAnimPerc))
        {
            Vector3 position = transform.position;
            position.x += moveSpeed * Time.deltaTime;
            transform.position = position;
        }
        // At 95% of a cycle the hop ends and the invader idles.
        if (jumpAnimPerc >= 0.95f)
        {
            ChangeStateTo(states.Idle);
        }
    }

    private void HandleMoveForward()
    {
        animation["salta"].speed = animationSpeed;
        float jumpAnimPerc = animation["salta"].normalizedTime - Mathf.Max(0f, Mathf.Floor(animation["salta"].normalizedTime));
        if ((jumpAnimPerc > startMoveAnimPerc) && (jumpAnimPerc < endMoveAnimPerc))
        {
            Vector3 position = transform.position;
            position.z -= forwardMoveSpeed * Time.deltaTime;
            transform.position = position;
        }
        if (jumpAnimPerc >= 0.95f)
        {
            // After a forward hop, the following jump is sideways again.
            nextState = states.Moving;
            ChangeStateTo(states.Idle);
        }
    }

    public void Init()
    {
        manager = GameObject.Find("MinigameManager").GetComponent(typeof(Minigame2Manager)) as Minigame2Manager;
        scoreTextValue = scoreText.GetComponent(typeof(TextMesh)) as TextMesh;
        ChangeStateTo(states.Moving);
    }

    public void SetMoveSpeed(float newMoveSpeed)
    {
        sideMoveSpeed = newMoveSpeed;
    }

    public void SetAnimSpeed(float newAnimationSpeed)
    {
        animationSpeed = newAnimationSpeed;
    }

    public void SetInvadersArray(System.Collections.ArrayList invaders)
    {
        // Adds this invader to the caller's list.
        invaders.Add(this);
    }

    public void MoveForward()
    {
        nextState = states.MovingForward;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if ((collision.gameObject.name == "Ball") && manager.canDestroyInvader)
        {
            // Turning the collider into a trigger lets the ball pass through the dying invader.
            collider.isTrigger = true;
            ChangeStateTo(states.Dying);
            // The manager turns the impact speed into the score shown above the invader.
            scoreTextValue.text = manager.HandleInvaderDeath(collision.relativeVelocity.magnitude).ToString();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if ((other.gameObject.name == "Ball") && manager.canDestroyInvader)
        {
            ChangeStateTo(states.Dying);
            // Trigger path: the speed comes from the ball's rigidbody velocity.
            scoreTextValue.text = manager.HandleInvaderDeath(other.attachedRigidbody.velocity.magnitude).ToString();
        }
    }

    public void PlayInitSound()
    {
        SNDInit.Play();
    }

    private void Start()
    {
        manager = GameObject.Find("MinigameManager").GetComponent(typeof(Minigame2Manager)) as Minigame2Manager;
        scoreTextValue = scoreText.GetComponent(typeof(TextMesh)) as TextMesh;
        // Jump and idle loop, so normalizedTime keeps counting past 1, which HandleIdle and the
        // jump percentage rely on; the death clip plays once.
        animation["salta"].wrapMode = WrapMode.Loop;
        animation["idle"].wrapMode = WrapMode.Loop;
        animation["muere"].wrapMode = WrapMode.Once;
        scoreText.active = false;
        sparksEmitter.emit = false;
        smokeEmitter.emit = false;
        Init();
    }

    private void Update()
    {
        if (!manager.gameEnded)
        {
            switch (currentState)
            {
                case states.Moving:
                    HandleMove();
                    break;

                case states.MovingForward:
                    HandleMoveForward();
                    break;

                case states.Dying:
                    HandleDying();
                    break;

                case states.Idle:
                    HandleIdle();
                    break;
            }
        }
    }
}
