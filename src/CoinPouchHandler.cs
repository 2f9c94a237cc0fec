/*
 * A coin pouch that flies linearly from x=10 to x=-10 over ten seconds. When shot, Reveal awards
 * coins, shows a popup and plays the "Shot" animation, and the pouch is removed after that
 * animation's loop completes. Initialize must precede Start so the pause, death, round, card and
 * menu subscriptions exist. If tutorial 6 is unfinished, the pouch waits, then pauses and presents
 * the tutorial. Every exit goes through Remove, which completes the tutorial and destroys the
 * object.
 */
using UnityEngine;
using DragonBones;
using DG.Tweening;

public delegate void CoinPouchEvent(int coins);

public class CoinPouchHandler : MonoBehaviour
{
    [SerializeField]
    protected UnityArmatureComponent _armatureComponent;

    [SerializeField]
    protected DragonBones.Animation animator;

    [SerializeField]
    AudioClip defaultClip;
    
    [SerializeField]
    AudioClip revealClip;

    [SerializeField]
    Collider2D coll;

    Tutorial tutorial;
    Tweener tweener;

    string defaultState = "Coinfly";

    string collectedState = "Shot";

    public static event CoinPouchEvent CoinChanged;

    public void Initialize()
    {
        _armatureComponent = GetComponent<UnityArmatureComponent>();

        HudUI.GAME_PAUSED += OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
        MainChar.Killed += OnMainCharacterKilledHandler;
        MainChar.RoundOver += OnMainCharacterKilledHandler;
        CardFoundHandler.GAME_PAUSED += CardFoundHandler_GAME_PAUSED;
        PauseUI.SHOW_MAIN_MENU += Remove;
        PauseUI.REPLAY += Remove;
    }

    /// <summary>
    /// Card-found pauses freeze the flight tween and disable shooting.
    /// </summary>
    void CardFoundHandler_GAME_PAUSED(bool c_paused)
    {
        if(c_paused)
        {
            tweener.Pause();
            coll.enabled = false;
        }
        else
        {
            tweener.Play();
            // A pouch already shot stays out of reach.
            coll.enabled = animator == null || animator.lastAnimationName != collectedState;
        }
    }

    protected virtual void OnMainCharacterKilledHandler(MainChar mainChar)
    {
        Remove();
    }

    void Start()
    {
        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;

            // Add a event listener for loop complete event.
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);

            if (animator != null)
            {
                animator.Play(defaultState, -1);
            }

            if(defaultClip != null)
            {
                SFXManager.Instance.PlaySound(defaultClip);
            }

            // Spawns just off the right edge at a random height between 0 and 2.
            transform.position = new Vector3(10f, Random.Range(0f, 2f), 0f);
            // At 2 units per second, reaching x=-10 removes the pouch without awarding coins.
            tweener = transform.DOMoveX(-10f, 10f).SetEase(Ease.Linear).OnComplete(Remove);
            coll = GetComponent<Collider2D>();

            tutorial = null;
            tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(6);

            // The collider stays off until DisplayTutorial runs 2.5 s later, so the pouch cannot
            // be shot early.
            if(tutorial != null)
            {
                coll.enabled = false;
                Invoke("DisplayTutorial", 2.5f);
            }
        }
    }

    void DisplayTutorial()
    {
        if(tutorial != null)
        {
            // The pouch stops in place, shooting is re-enabled, and the box collider is tripled to
            // make it easier to hit while the tutorial shows.
            tweener.Pause();
            coll.enabled = true;
            (coll as BoxCollider2D).size = (coll as BoxCollider2D).size * 3f;

            // The tutorial UI is anchored half a unit right of and below the pouch.
            Vector3 pos = new Vector3(transform.position.x + .5f, transform.position.y - .5f, transform.position.z);
            TutorialHandler.Instance.DisplayUI(6, pos);
        }
    }

    public void Reveal()
    {
        // With selectedLevel 3, the result is 30 plus a value from -5 to 9, so between 25 and 39.
        int coins = (RootUI.selectedLevel * 10) + Random.Range(-5, 10);

        if(coll != null)
        {
            coll.enabled = false;
        }

        if(tutorial != null)
        {
            TutorialHandler.Instance.Complete(6);
        }

        tutorial = null;

        CallBackScript scriptShown = MessagePool.Instance.GetPooledObject();
        scriptShown.transform.position = transform.position;

        // On a cleared level the reward is integer-divided; with a divider of 3, 31 becomes 10.
        coins = RootUI.cleared ? coins / GameData.Instance.ReplayCoinsDevider : coins;
        
        if (CoinChanged != null)
        {
            CoinChanged(coins);
        }

        scriptShown.Tween(coins.ToString());

        // Stops the flight so the pouch stays where it was shot while "Shot" plays. Removal then
        // comes from that animation's loop completion.
        transform.DOKill();
        
        if(animator != null)
        {
            animator.Play(collectedState, -1);
        }

        if(revealClip != null)
        {
            SFXManager.Instance.PlaySound(revealClip);
        }
    }

    protected virtual void AnimationEventHandler (string type, EventObject eventObject)
    {
        switch(type)
        {
            case EventObject.LOOP_COMPLETE:
        // Loops of the default flying state are ignored here.
        if(eventObject.animationState.name == collectedState)
        {
            Remove();
        }
        break;
        }
    }

    /// <summary>
    /// Pausing the transform's tweens includes the flight tween started in Start.
    /// </summary>
    void OnGamePausedHandler()
    {
        transform.DOPause();
    }

    void OnGameUnPausedHandler()
    {
        transform.DOPlay();
    }

    /// <summary>
    /// Reached from the tween end, the "Shot" loop completion, character death, round over, main
    /// menu and replay. Completing tutorial 6 here keeps it from being shown again.
    /// </summary>
    void Remove()
    {
        if(tutorial != null)
        {
            TutorialHandler.Instance.Complete(6);
        }
        tutorial = null;

        if(coll != null)
        {
            coll.enabled = false;
        }

        transform.DOKill();
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        HudUI.GAME_PAUSED -= OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
        MainChar.Killed -= OnMainCharacterKilledHandler;
        MainChar.RoundOver -= OnMainCharacterKilledHandler;
        CardFoundHandler.GAME_PAUSED -= CardFoundHandler_GAME_PAUSED;
        PauseUI.SHOW_MAIN_MENU -= Remove;
        PauseUI.REPLAY -= Remove;

        if (_armatureComponent != null)
        {
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
    }
}
