/*
 * Holds a tappable container that presents a GiveAwayWeapon. Initialize puts the drop, hidden,
 * under placeHolder, plays Appear, subscribes to the player-killed event and raises Added. It can
 * also start an auto-close timer and gate taps behind tutorial 5. Reveal credits the drop and
 * plays Tap. The end of a Tap or Disappear loop destroys the holder, and OnDestroy then completes
 * the tutorial, unsubscribes and raises Removed.
 */
using UnityEngine;
using DragonBones;
using System.Collections;

public delegate void GiveAwayWeaponHolderEvent(Weapon weapon);

[RequireComponent(typeof(Collider2D))]
public class GiveAwayWeaponHolder : MonoBehaviour {

	public static event GiveAwayWeaponHolderEvent Added;
	public static event GiveAwayWeaponHolderEvent Removed;

	[SerializeField] private GiveAwayWeapon gaw;
	private Collider2D coll;
	[SerializeField] private UnityArmatureComponent _armatureComponent;
	[SerializeField] private DragonBones.Animation animator;
	[SerializeField] private Transform placeHolder;
    [SerializeField] protected AudioClip revealSound;
    /// <summary>
    /// Only whether this is positive matters; CloseMe always waits a fixed 4 seconds.
    /// </summary>
    private int autoCloseTime = 5;
    private Tutorial tutorial;

    // ! -----------------------------------------
    // !  PUBLIC METHODS
    // ! -----------------------------------------

	public void Initialize(GiveAwayWeapon gaw, int time = 0) {
        
		this.gaw = gaw;
        autoCloseTime = time;
		this.coll = GetComponent<Collider2D>();
		this._armatureComponent = GetComponent<UnityArmatureComponent>();

		if (this._armatureComponent != null) {
			this.animator = _armatureComponent.armature.animation;
			animator.Play("Appear");
			_armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
		}
		if (this.gaw != null) {
			// Passing false keeps the drop's local transform, so it sits exactly at the
			// placeholder.
			gaw.transform.SetParent(placeHolder, false);
			gaw.Enable = false;
		}
        if (autoCloseTime > 0) {
            StartCoroutine("CloseMe");
        }
		MainChar.Killed += OnMainCharacterKilledHandler;
        // Added receives null for Coin, Health and Potions drops, because they have no weapon.
        if (Added != null) Added(this.gaw.WeaponInstance);
        this.tutorial = null;
        tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(5);
        // While tutorial 5 is unfinished, taps are blocked for 1 second. DisplayTutorial then
        // re-enables the collider and shows the tutorial UI 0.5 units right of and below the
        // holder.
        if (tutorial != null) {
            coll.enabled = false;
            Invoke("DisplayTutorial", 1f);
        }
	}

    private void DisplayTutorial() {
        if (tutorial != null) {
            coll.enabled = true;
            Vector3 pos = new Vector3(transform.position.x + 0.5f, transform.position.y - 0.5f, transform.position.z);
            TutorialHandler.Instance.DisplayUI(5, pos);
        }
    }

    

    protected virtual void OnMainCharacterKilledHandler(MainChar mainChar) {
        if (animator != null) {
            // The collider is disabled so the holder cannot be revealed while it plays Disappear.
            coll.enabled = false;
            this.animator.Play("Disappear");
        }
        
	}

    /// <summary>
    /// The coroutine is started by name so that StopCoroutine("CloseMe") can stop it.
    /// </summary>
    private IEnumerator CloseMe() {
        yield return new WaitForSeconds(4.0f);
        if (animator != null) {
            coll.enabled = false;
            this.animator.Play("Disappear");
        }
    }
	
	/// <summary>
	/// UpdateDataBase runs before Enable. For weapon drops it detaches the drop, so the drop is not
	/// destroyed along with the holder when Tap finishes. NPC drops get no flying icon.
	/// </summary>
	public void Reveal() {
		animator.Play("Tap");
        if (tutorial != null) {
            TutorialHandler.Instance.Complete(5);
        }
        tutorial = null;
		this.gaw.UpdateDataBase();
		this.coll.enabled = false;
		string name = this.gaw.name;
        if (revealSound != null) SFXManager.Instance.PlaySound(revealSound);
        if (name.Equals("Beaver") || name.Equals("Chicken") || name.Equals("Pig")) {
            print("not showing icon for NPC " + name);
        }
        else {
            this.gaw.Enable = true;	
        }
                                                           
	}

	
	/// <summary>
	/// Appear leads to Float; the end of a Tap or Disappear loop destroys the holder.
	/// </summary>
	private void AnimationEventHandler(string type, EventObject eventObject) {
        switch (type) {
            case EventObject.LOOP_COMPLETE:
                if (animator != null) {
                                if (eventObject.animationState.name.Equals("Appear")) {
                    this.animator.Play("Float");
                }
                if (eventObject.animationState.name.Equals("Tap")) {
                    StopCoroutine("CloseMe");
                    Destroy(this.gameObject);
                }
                if (eventObject.animationState.name.Equals("Disappear")) {
                    StopCoroutine("CloseMe");
                    Destroy(this.gameObject);
                }
                }
                
                break;
                
            default:
                break;
            }
	}

	
	void OnDestroy() {
        if (tutorial != null) {
            TutorialHandler.Instance.Complete(5);
        }
        tutorial = null;
        MainChar.Killed -= OnMainCharacterKilledHandler;
        // Removed fires whether the holder was tapped, timed out or closed because the player
        // died.
        if (Removed != null) Removed(this.gaw.WeaponInstance);
        if (_armatureComponent != null) _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
	}

	
}
