/*
 * A penguin weapon that drops in, spins, then slides right across the screen without colliding.
 * Initialize starts the appear animation, spawns the feet effect and shakes the camera.
 * loopComplete events then step it from appear to rotation start, raising PenguinFreezed(true),
 * and on to the rotate loop, which sets walk. FixedUpdate moves it while walking until it passes
 * finalX. OnDestroy raises PenguinFreezed(false) once no penguin is found.
 */
using DG.Tweening;
using DragonBones;
using UnityEngine;

public class Penguin : Bullet {

    public ArmatureComponentRemoveScript feetObject;

    private UnityArmatureComponent _armatureComponent;
    [SerializeField]
    private DragonBones.Animation animator;
    [SerializeField]
    private const string DefaultState = "Penguin_Appear";
    [SerializeField]
    private const string LandState = "Penguin_RotationStart";
    [SerializeField]
    private const string WalkState = "Penguin_RotateLoop";
    private bool walk;

    public delegate void PenguinEvent(bool freez);
    public static event PenguinEvent PenguinFreezed;

    public override void Initialize(string nameOfWeapon)
    {
        base.Initialize(nameOfWeapon);
        // This is the right-hand limit in world x; FixedUpdate destroys the penguin once it is
        // past it.
        finalX = 9;
        _armatureComponent = GetComponent<UnityArmatureComponent>();
        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;
            if (animator != null)
            {
                animator.Play(DefaultState);
                PlayFeetAnimation();
                walk = false;
            }
            // The shake lasts 0.15 seconds at strength 1 and starts after 0.35 seconds; it runs
            // even when no animation was found.
            Camera.main.DOShakePosition(0.15f,1,50,500,true).SetDelay(0.35f);
            _armatureComponent.AddEventListener("loopComplete", AnimationEventHandler);
            _armatureComponent.AddEventListener("start", AnimationEventHandler);

        }
        // With the collider off and the collision and trigger overrides below left empty, the
        // penguin never reacts to contacts itself.
        coll.enabled = false;

        if (audioClip != null)
        {
            SFXManager.Instance.PlaySound(audioClip, false);
        }

    }

    /// <summary>
    /// "loopComplete" advances the state, so each step moves on once its animation has played;
    /// "start" advances nothing.
    /// </summary>
    private void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case "loopComplete":
                if (eventObject.animationState.name.Equals(DefaultState))
                {
                    animator.Play(LandState);
                    if (PenguinFreezed != null)
                    {
                        PenguinFreezed(true);
                    }
                }
                else if (eventObject.animationState.name.Equals(LandState))
                {
                    walk = true;
                    animator.Play(WalkState);
                }
                break;
            default:
                break;
        }
    }

    private void PlayFeetAnimation()
    {
        if (feetObject != null)
        {
            Vector2 pos = transform.position;
            ArmatureComponentRemoveScript _feet = Instantiate(feetObject, pos, Quaternion.identity);
            if (_feet != null)
            {
                // Parented so the feet follow the penguin.
                _feet.transform.SetParent(transform);
                _feet.Initialize(DefaultState);
            }
        }
    }

    /// <summary>
    /// Left empty, as is the trigger override, so the base Bullet contact handling does not run.
    /// </summary>
    protected override void OnCollisionEnter2D(Collision2D other)
    {
    }

    protected override void OnTriggerEnter2D(Collider2D other)
    {
    }

    protected override void OnGamePausedHandler()
    {
        base.OnGamePausedHandler();
        if(animator != null)
        {
            // Setting the armature's timeScale to zero stops the animation in step with the paused
            // movement.
            animator.timeScale = 0.0f;
        }
    }

    protected override void OnGameUnPausedHandler()
    {
        base.OnGameUnPausedHandler();
        if (animator != null)
        {
            animator.timeScale = 1.0f;
        }
    }

    protected override void FixedUpdate()
    {
        // A paused penguin neither moves nor reaches finalX.
        if (paused)
        {
            return;
        }
        if (walk)
        {
            Vector3 pos = transform.position;
            // Speed comes from the weapon's Damage: with Damage 3 it moves 3 units per second to
            // the right.
            pos += new Vector3((float)weaponRef.Damage, 0, 0) * Time.deltaTime;
            transform.position = pos;
            if (transform.position.x > finalX)
            {
                DestroyGameObject();
            }
        }
    }

    public override string ToString()
    {
        return "Penguin";
    }

    protected override void OnDestroy()
    {
        // PenguinFreezed(false) is raised only when FindObjectsOfType returns no Penguin at all;
        // while any penguin is found, the freeze is not lifted here.
        if (FindObjectsOfType(typeof(Penguin)) != null && (FindObjectsOfType(typeof(Penguin))).Length < 1 && PenguinFreezed != null)
        {
            PenguinFreezed(false);
        }
        base.OnDestroy();
    }
}
