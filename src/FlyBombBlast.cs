/*
 * Plays its blast animation as soon as the object starts, plays an optional sound, and destroys
 * the object when that animation completes a loop.
 */
using UnityEngine;
using DragonBones;

public class FlyBombBlast : MonoBehaviour
{
    [SerializeField]
    private UnityArmatureComponent _armatureComponent;

    [SerializeField]
    private DragonBones.Animation animator;

    [SerializeField]
    const string DefaultState = "animtion0";

    [SerializeField]
    AudioClip audioClip;

    /// <summary>
    /// Unity calls Start, so a placed or instantiated blast runs without any outside call to
    /// Initialize.
    /// </summary>
    void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        _armatureComponent = GetComponent<UnityArmatureComponent>();

        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;
            if (animator != null)
            {
                animator.Play(DefaultState);
            }
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);

            // The sound sits inside the armature check, so without a UnityArmatureComponent no
            // sound plays either.
            if (audioClip != null)
                SFXManager.Instance.PlaySound(audioClip);
        }
    }

    void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                if (eventObject.animationState.name.Equals(DefaultState))
                {
                    Destroy(gameObject);
                }
                break;
        }
    }

    public override string ToString()
    {
        return "FlyBombCharacter";
    }
}
