/*
 * Drives one level node on a map. Initialize fills in its label, star animation and up to three
 * icon animators from a Node, and picks a DragonBones armature state from the node's lock and
 * progress flags. Clicking its label button raises LEVEL_SELECTED. Awake resolves missing
 * references by child name and hooks the click, and Initialize must then be called before any
 * click, since the click handler reads the node. When an armature 'Unlocking' state finishes a
 * loop, the loop-complete listener switches it to 'Unlocked'.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;
using DragonBones;

public delegate void NodeUIEvent(Node node);

public class NodeUI : MonoBehaviour {
    public static event NodeUIEvent LEVEL_SELECTED;

    [SerializeField]
    protected DragonBones.Animation animator;

    [SerializeField]
    protected Animator _starAnim;

    [SerializeField]
    protected Animator _icon1, _icon2, _icon3;

    [SerializeField]
    protected UnityArmatureComponent _armatureComponent;

    [SerializeField]
    private Text textField;    

    /// <summary>
    /// Armature animation state names; Initialize sets openingState to one of these.
    /// </summary>
    private static string locked = "Locked";
    private static string unlocked = "Unlocked";
    private static string unlocking = "Unlocking";
    private static string complete = "Played";

    private Node node;
    private Button button;

    private string openingState;


    /// <summary>
    /// Inspector values win, and each missing reference is looked up by exact child name. The
    /// button is taken from the Text object, so textField has to be resolved before the button line
    /// runs.
    /// </summary>
    private void Awake() {
        if(_armatureComponent == null) {
            _armatureComponent = GetComponentInChildren<UnityArmatureComponent>();
        }

        if(_starAnim == null) {
            _starAnim = transform.Find("start_rating").GetComponent<Animator>();
        }

        if(_icon1 == null) {
            _icon1 = transform.Find("icon_1").GetComponent<Animator>();
        }
        if (_icon2 == null) {
            _icon2 = transform.Find("icon_2").GetComponent<Animator>();
        }
        if (_icon3 == null) {
            _icon3 = transform.Find("icon_3").GetComponent<Animator>();
        }

        if (textField == null) {
            textField = transform.Find("Text").GetComponent<Text>();
        }
        if(button == null) {
            button = textField.GetComponent<Button>();
        }

        button.onClick.AddListener(OnClickHandler);
    }

    /// <summary>
    /// Once a loop of the one-shot 'Unlocking' animation completes, this turns it into the
    /// 'Unlocked' state; other states and event types are ignored.
    /// </summary>
    protected virtual void AnimationEventHandler(string type, EventObject eventObject) {
        switch(type) {
            case "loopComplete":
                if (eventObject.animationState.name.Equals(unlocking)) {
                    animator.Play(unlocked);
                }
                break;
        }
    }

    /// <summary>
    /// Clicks on node 1 are swallowed while the user level is 2 or below: at level 2 nothing
    /// happens, at level 3 the click passes on. Otherwise only an unlocked node is announced.
    /// </summary>
    private void OnClickHandler() {
        if (GameData.Instance.UserLevel <= 2 && node.Id == 1) {
            return;
        }

        if (!node.Locked) {
            if (LEVEL_SELECTED != null) {
                LEVEL_SELECTED(node);
            }
        }
    }

    /// <summary>
    /// Without an armature component only the label text is set; the icon, star and state logic
    /// below runs only when one exists.
    /// </summary>
    public void Initialize(Node node) {
        this.node = node;
        if(textField != null) {
            textField.text = node.Level;
        }

        List<string> icons = new List<string>();

        if (_armatureComponent != null) {
            openingState = locked;
            if (string.IsNullOrEmpty(node.Icon)) {
                _icon1.gameObject.SetActive(false);
                _icon2.gameObject.SetActive(false);
                _icon3.gameObject.SetActive(false);
            } else {
                // The comma list maps position by position onto the three icons, and an empty
                // entry or a missing position hides that icon. For example, "a,,b" hides only icon
                // 2, and "a" keeps only icon 1. Icons are only hidden here, never re-enabled.
                icons = node.Icon.Split(',').ToList();
                if (icons != null && icons.Count == 1) {
                    if (string.IsNullOrEmpty(icons[0])) {
                        _icon1.gameObject.SetActive(false);
                    }
                    _icon2.gameObject.SetActive(false);
                    _icon3.gameObject.SetActive(false);
                } else if (icons.Count == 2) {
                    if (string.IsNullOrEmpty(icons[0])) {
                        _icon1.gameObject.SetActive(false);
                    }
                    if (string.IsNullOrEmpty(icons[1])) {
                        _icon2.gameObject.SetActive(false);
                    }
                    _icon3.gameObject.SetActive(false);
                } else if (icons.Count == 3) {
                    if (string.IsNullOrEmpty(icons[0])) {
                        _icon1.gameObject.SetActive(false);
                    }
                    if (string.IsNullOrEmpty(icons[1])) {
                        _icon2.gameObject.SetActive(false);
                    }
                    if (string.IsNullOrEmpty(icons[2])) {
                        _icon3.gameObject.SetActive(false);
                    }
                }
            }

            // Locked nodes, and unlocked nodes that were never played, show the LockIcon variant
            // of each visible icon; only a played node shows the raw icon name.
            if (node.Locked) {
                if (_icon1.gameObject.activeSelf) {
                    _icon1.Play(GameData.Instance.LockIcon(icons[0]));
                }
                if (_icon2.gameObject.activeSelf) {
                    _icon2.Play(GameData.Instance.LockIcon(icons[1]));
                }
                if (_icon3.gameObject.activeSelf) {
                    _icon3.Play(GameData.Instance.LockIcon(icons[2]));
                }
                
                _starAnim.Play("none");
                openingState = locked;
            } else {
                if (node.PlayedCount > 0) {
                    if (_icon1.gameObject.activeSelf) {
                        _icon1.Play(icons[0]);
                    }
                    if (_icon2.gameObject.activeSelf) {
                        _icon2.Play(icons[1]);
                    }
                    if (_icon3.gameObject.activeSelf) {
                        _icon3.Play(icons[2]);
                    }
                } else {
                    if (_icon1.gameObject.activeSelf) {
                        _icon1.Play(GameData.Instance.LockIcon(icons[0]));
                    }
                    if (_icon2.gameObject.activeSelf) {
                        _icon2.Play(GameData.Instance.LockIcon(icons[1]));
                    }
                    if (_icon3.gameObject.activeSelf) {
                        _icon3.Play(GameData.Instance.LockIcon(icons[2]));
                    }
                }

                
                // Cleared is checked first: a cleared node with StarRating 3 plays "animated_3".
                // An uncleared node with no plays or zero stars gets 'Unlocking' and no stars.
                // Otherwise, a rating of 2 for example plays "static_2" with 'Unlocked'.
                if (node.Cleared) {
                    openingState = complete;
                    _starAnim.Play("animated_" + node.StarRating);
                } else if(node.PlayedCount == 0 || node.StarRating == 0) {
                    openingState = unlocking;
                    _starAnim.Play("none");
                } else {                
                    openingState = unlocked;
                    _starAnim.Play("static_" + node.StarRating);
                }
            }         
            
            animator = _armatureComponent.armature.animation;
            // Removing the handler before adding it keeps repeated Initialize calls from stacking
            // duplicate loop-complete handlers.
            _armatureComponent.RemoveEventListener("loopComplete", AnimationEventHandler);
            _armatureComponent.AddEventListener("loopComplete", AnimationEventHandler);
            if (animator != null) {
                animator.Play(openingState, playTimes: 1);
            }            
        }
    }

    public Node Node {
        get {
            return node;
        }
    }
}
