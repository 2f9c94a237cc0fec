/*
 * Plays a one-shot DragonBones animation and destroys its GameObject once that animation completes
 * a loop. Initialize must run before Start. It stores the state name, takes the armature component
 * and subscribes to the pause events. Start then reads the armature's animation, listens for loop
 * completion and plays the state. Pausing sets the animation's time scale to 0 and unpausing sets
 * it to 1. OnDestroy removes each subscription and the listener.
 */
using DragonBones;
using UnityEngine;
using System.Collections;




public class ArmatureComponentRemoveScript : MonoBehaviour
{
    [SerializeField]
    protected UnityArmatureComponent _armatureComponent;

    [SerializeField]
    protected DragonBones.Animation animator;

    AudioClip audioClip;

    /// <summary>
    /// Empty until Initialize sets it. Start plays this state, and the loop handler compares
    /// completions against it.
    /// </summary>
    string destroyAfterState = string.Empty;

    //==========================================================
	public void Initialize(string destroyAfterState)
	{
        this.destroyAfterState = destroyAfterState;

        _armatureComponent = GetComponent<UnityArmatureComponent>();

        HudUI.GAME_PAUSED += OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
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
				animator.Play(destroyAfterState, -1);
			}

            if(audioClip != null)
            {
                SFXManager.Instance.PlaySound(audioClip);
            }
        }
	}

    protected virtual void AnimationEventHandler (string type, EventObject eventObject)
    {
        switch(type)
        {
            case EventObject.LOOP_COMPLETE:
        // Loop completions of any other state are ignored, so only the requested state ends the
        // object's life.
        if(eventObject.animationState.name == destroyAfterState)
        {
            StartCoroutine(RemoveMe());
        }
        break;
        }
    }


    IEnumerator RemoveMe()
    {
        // Destruction waits for the end of the frame instead of happening inside the armature's
        // event callback.
        yield return new WaitForEndOfFrame();
        StopAllCoroutines();
        Destroy(gameObject);
    }


    void OnGamePausedHandler()
    {
        if (animator != null)
        {
            animator.timeScale = 0f;
        }
    }

    void OnGameUnPausedHandler()
    {
        if (animator != null)
        {
            animator.timeScale = 1f;
        }
    }

    void OnDestroy()
    {
        HudUI.GAME_PAUSED -= OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
        if (_armatureComponent != null)
        {
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
    }
}
