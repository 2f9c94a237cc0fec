/*
 * Base popup that slides a panel on and off screen and animates it in one of two ways. With a
 * DragonBones armature, an opening state is played and its loop completion leads to the stay state
 * and then StaticState; without one, a background fade leads straight to StaticState. StaticState
 * reveals and enables the buttons and calls the Shown hook. Hide disables and shrinks the
 * controls, then either plays the closing state, whose loop completion calls HidePopup, or calls
 * HidePopup directly. HidePopup calls Closed, and the panel is then moved off screen and
 * deactivated.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using DragonBones;

public class PopupBase : MonoBehaviour {
	#region FIELD AND PROPERTIES
	#region INSPECTOR

    [Header("Common Settings")]
	[SerializeField]
	protected Image background;

    protected Image backgroundImage;

	[SerializeField]
	protected RectTransform rectTrans;

	[SerializeField]
	protected DragonBones.Animation animator;

	[SerializeField]
	protected UnityArmatureComponent _armatureComponent;

	[SerializeField]
	protected RootUI rootUI;

	[SerializeField]
	protected List<Button> buttons;

	[SerializeField]
	protected List<UnityEngine.Transform> extraHidingPool;

	[SerializeField]
	protected List<Toggle> toggles;
    #endregion

    #region FIELD

    /// <summary>
    /// Subclasses set lastAction when a button is pressed, and Start clears it; targetAction holds
    /// whatever the caller passed to Show.
    /// </summary>
    protected string lastAction;
	protected string targetAction;
	#endregion

	#region ANIMATION STATES
	public string openingState = "open";
	public string closingState = "close";
	public string stayState = "stay";

    #endregion
    #endregion

    #region INHERITANCE

    /// <summary>
    /// Start always replaces background and rectTrans with this object's own components, whatever
    /// the Inspector held. Buttons and toggles are gathered from direct children only, and only
    /// when the list is null. Controls start at zero scale and disabled.
    /// </summary>
    protected virtual void Start () {
		if(_armatureComponent == null) {
			_armatureComponent = GetComponentInChildren<UnityArmatureComponent>();
		}

		background = GetComponent<Image>();
		rectTrans = GetComponent<RectTransform>();

		if(buttons == null) {
			buttons = new List<Button>();
			foreach(UnityEngine.Transform child in transform) {
				Button button = child.GetComponent<Button>();
				if(button != null) {
					buttons.Add(button);
				}
			}
		}

		if(toggles == null) {
			toggles = new List<Toggle>();
			foreach(UnityEngine.Transform child in transform) {
				Toggle toggle = child.GetComponent<Toggle>();
				if(toggle != null) {
					toggles.Add(toggle);
				}
			}
		}

		InitializeEvents();
		DisplayButtons(false, 0f);
		lastAction = string.Empty;
	}

	/// <summary>
	/// This derrived method will be called everytime the popup showing up
	/// to update related database.
	/// </summary>
	protected virtual void UpdateDatabase() {

	}

	public void Initialize(RootUI rootUI) {
		this.rootUI = rootUI;
		
		// A zero-length tween parks the panel 1500 units to the left and deactivates it on
		// completion.
		rectTrans.DOAnchorPosX(-1500f, 0f).OnComplete(DisableMe);

		InitializeUI();
	}

	protected virtual void AnimationEventHandler(string type, EventObject eventObject) {
		switch(type) {
			case "loopComplete":
				// Each state plays once. The end of the opening state triggers the stay state and
				// the button reveal; the end of the closing state hides the armature and finishes
				// the close.
				if(eventObject.animationState.name == openingState) {
					if (!string.IsNullOrEmpty(stayState)) {
						PlayState(stayState);
					}
					StaticState();
				} else if(eventObject.animationState.name == closingState) {
                    _armatureComponent.gameObject.SetActive(false);
					HidePopup();                    
				}
				break;
		}
	}

	protected virtual void InitializeUI() {

	}

	protected virtual void InitializeEvents() {
		
	}

	protected virtual void Shown() {
	}

	public virtual void Show(string targetAction = null) {
		this.targetAction = targetAction;

		UpdateDatabase();

		if(extraHidingPool != null && extraHidingPool.Count > 0) {
			foreach(UnityEngine.Transform child in extraHidingPool) {
				child.gameObject.SetActive(true);
			}
		}
		
        gameObject.SetActive(true);

        // With an armature, the slide is instant and the background stops at 0.75 alpha. Without
        // one, the background fades to full alpha over 0.25 s and the panel slides in over the
        // same time.
        float slideDuration = 0.25f;
        if (_armatureComponent != null) {
            slideDuration = 0f;
            background.DOFade(0.75f, 0.25f);
            _armatureComponent.gameObject.SetActive(true);
            animator = _armatureComponent.armature.animation;            
            // Checking first keeps repeated Show calls from adding the handler more than once.
            if(!_armatureComponent.HasEventListener("loopComplete")) {
                _armatureComponent.AddEventListener("loopComplete", AnimationEventHandler);
            }
            PlayState(openingState);
        } else {
            background.DOFade(1f, 0.25f).OnComplete(StaticState);
            if(backgroundImage != null) {
                backgroundImage.GetComponent<RectTransform>().DOPunchScale(Vector2.one, 0.25f, 10, 1f);
            }
        }


        rectTrans.DOAnchorPosX(0, slideDuration);
	}

    protected virtual void StaticState() {
		DisplayButtons(true, 0.05f);
		Shown();
	}

    /// <summary>
    /// Hooks are matched by name in the order open, stay, close, so if two state names are equal
    /// the first match wins.
    /// </summary>
    private void PlayState(string stateName) {
        if(animator != null) {
            animator.Play(stateName, playTimes: 1);
        }
        
        if(stateName.Equals(openingState)) {
            OnOpenStateStart();
        } else if(stateName.Equals(stayState)) {
            OnStayStateStart();
        } else if(stateName.Equals(closingState)) {
            OnClosingStateStart();
        }
    }

    protected virtual void OnOpenStateStart() {

    }

    protected virtual void OnStayStateStart() {

    }

    protected virtual void OnClosingStateStart() {

    }

    /// <summary>
    /// Closed runs right away, while the 0.25 s background fade is still going; the slide away and
    /// deactivation happen only after the fade.
    /// </summary>
    private void HidePopup() {
        background.DOFade(0f, 0.25f).OnComplete(HideBackground);
        if(backgroundImage != null) {
            backgroundImage.GetComponent<RectTransform>().DOPunchScale(Vector2.zero, 0.25f, 10, 1f);
        }
        Closed();
    }

    private void HideBackground() {
        rectTrans.DOAnchorPosX(-1500f, 0f).OnComplete(DisableMe);
    }

	public virtual void Hide() {
		ActivateButtons(false);
		DisplayButtons(false);

		if(extraHidingPool != null && extraHidingPool.Count > 0) {
			foreach(UnityEngine.Transform child in extraHidingPool) {
				child.gameObject.SetActive(false);
			}
		}

		Closing();
	}

	private void Closing() {		
		if(_armatureComponent != null) {
			PlayState(closingState);
		} else {
			HidePopup();
		}
	}

	protected virtual void Closed() {
	}

	/// <summary>
	/// Buttons have both enabled and interactable set; toggles only have interactable set.
	/// </summary>
	protected virtual void ActivateButtons(bool state = false) {
		if(buttons != null && buttons.Count > 0) {
			foreach(Button button in buttons) {
				button.enabled = state;
				button.interactable = state;
			}
		}

		if(toggles != null && toggles.Count > 0) {
			foreach(Toggle toggle in toggles) {
				toggle.interactable = state;
			}
		}
	}

	/// <summary>
	/// Scales every button and toggle to 1 or 0 over the given time and turns button Animators on
	/// or off to match, then enables or disables the controls.
	/// </summary>
	protected virtual void DisplayButtons(bool show, float time = 0.25f) {
		Vector3 scale = show ? Vector3.one : Vector3.zero;
		if(buttons != null && buttons.Count > 0) {
			foreach(Button button in buttons) {
				Animator anim = button.GetComponent<Animator>();
                if(anim != null) {
                    anim.enabled = show;
                }
                button.GetComponent<RectTransform>().DOScale(scale, time);
			}
		}

		if(toggles != null && toggles.Count > 0) {
			foreach(Toggle toggle in toggles) {
				toggle.GetComponent<RectTransform>().DOScale(scale, time);
			}
		}

		ActivateButtons(show);
	}

	protected virtual void RemoveEvents() {		
		if(_armatureComponent != null) {
            _armatureComponent.RemoveEventListener("loopComplete", AnimationEventHandler);
        }
	}

	protected virtual void OnDestroy() {
		RemoveEvents();		
	}

	protected virtual void DisableMe() {
		gameObject.SetActive(false);
	}
	#endregion
}
