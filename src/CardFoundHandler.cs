/*
 * Plays a one-shot card-found animation over the game and pauses play while it runs. Initialize
 * must be called first: it caches the armature's animation and hooks its loopComplete event.
 * Without that, ShowAnimation does nothing and the handler never hides itself. ShowAnimation
 * raises GAME_PAUSED(true), and the loopComplete callback hides the object, which raises
 * GAME_PAUSED(false).
 */
using BitStrap;
using DragonBones;
using UnityEngine;

public delegate void CardFoundEvent(bool paused);

public class CardFoundHandler : Singleton<CardFoundHandler> {

    [SerializeField]
    protected DragonBones.Animation animator;

    [SerializeField]
    protected UnityArmatureComponent _armatureComponent;
    private bool animationRunning = false;

    [SerializeField]
    protected AudioClip CardFoundSound;

    public static event CardFoundEvent GAME_PAUSED;

    public void Initialize()
    {
        if (_armatureComponent != null)
        {
            _armatureComponent.gameObject.SetActive(true);
            animator = _armatureComponent.armature.animation;
            _armatureComponent.AddEventListener("loopComplete", AnimationEventHandler);
        }
        // Hide also raises GAME_PAUSED(false) when anyone is subscribed, so initializing clears
        // any pause.
        Hide();
    }

    protected virtual void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case "loopComplete":
                animationRunning = false;
                Hide();
                break;
            default:
                break;
        }
    }

    public void ShowAnimation(string charName, bool fromShop = false)
    {
        // A call from the shop shows nothing and leaves the game unpaused.
        if (animator != null && !fromShop)
        {
            Show();
            // A playTimes of 1 makes loopComplete fire after a single play, which is what ends the
            // pause.
            animator.Play(charName,1);
            animationRunning = true;

            if (CardFoundSound != null)
            {
                SFXManager.Instance.PlaySound(CardFoundSound, false);
            }
            if(GAME_PAUSED != null)
            {
                GAME_PAUSED(true);
            }
        }
    }

    private void Show()
    {
        gameObject.SetActive(true);
    }

    private void Hide()
    {
        if(GAME_PAUSED != null)
        {
            GAME_PAUSED(false);
            animationRunning = false;
        }
        gameObject.SetActive(false);
    }

    public bool AnimationRunning
    {
        get
        {
            return animationRunning;
        }
    }
}
