using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using DragonBones;
using VoxelBusters.NativePlugins;
using UnityEngine.Analytics;

public delegate void LevelSelectionUIEvent(string targetAction);

/// <summary>
/// Description: This class is responsible for managing level selection screen.
/// Level selection screen is a main screen of the game.
/// </summary>
public class LevelSelectionUI : MonoBehaviour {

    /// <summary>
    /// The event handler for WheelOfFortuneDisplay event of the LevelSelectionUI class.
    /// </summary>
    public static event LevelSelectionUIEvent WheelOfFortuneDisplay;

	/// <summary>
	/// Must run before Show. The static GameData subscriptions here are released in OnDestroy.
	/// </summary>
	public void Initialize(RootUI rootUI) {
        this.rootUI = rootUI;
        bonus.onClick.AddListener(OnBonusButtonHandler);
        next.onClick.AddListener(OnNextButtonHandler);
        previous.onClick.AddListener(OnPreviousButtonHandler);
        GameData.CoinsChanged += OnCoinsChangedHandler;
        GameData.PotionsChanged += OnPotionsChangedHandler;
        if (_shareArmatureComponent == null) {
			_shareArmatureComponent = GetComponentInChildren<UnityArmatureComponent>();
		}
		animator = _shareArmatureComponent.armature.animation;
		
		// The check keeps repeated Initialize calls from registering the loop handler twice.
		if (!_shareArmatureComponent.HasEventListener(EventObject.LOOP_COMPLETE)) {
			_shareArmatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
		}
    }

   
    /// <summary>
    /// This method shows or updates total of coins in Level Selection UI.
    /// </summary>
    /// <param name="coins">Coins.</param>
    private void OnCoinsChangedHandler(int coins) {
        // The current text must parse as an integer, or int.Parse throws. Equal values skip the
        // tween.
        if (coinsText != null && int.Parse(coinsText.text) != coins) {
            coinsText.DOText(coins.ToString(), 0.25f, false, ScrambleMode.Numerals);
        }
    }
    /// <summary>
    /// This method shows or updates total potions.
    /// </summary>
    /// <param name="potions">Potions.</param>
    private void OnPotionsChangedHandler(int potions) {
        if (potionsText != null && int.Parse(potionsText.text) != potions) {
            potionsText.DOText(potions.ToString(), 0.25f, false, ScrambleMode.Numerals);
        }
    }

    /// <summary>
    /// Raises the bonus button handler.
    /// </summary>
    private void OnBonusButtonHandler() {
        
    }

    /// <summary>
    /// This method gives results on Next button handler
    /// </summary>
    private void OnNextButtonHandler() {
        SFXManager.Instance.PlaySoundTap();
        // Each press moves by three gaps, 1350 units with gap 450.
        Content.DOAnchorPosX(Content.anchoredPosition.x - 3 * gap, time).OnComplete(()=> {
            previous.interactable = Content.anchoredPosition.x < 0.0f;
            // Next stays enabled while x is at least -7050. Starting from 0 it goes -1350, -2700,
            // -4050, -5400, -6750, then -8100, where it disables.
            next.interactable =  Content.anchoredPosition.x >= -7050.0f;
        });
    }

    /// <summary>
    /// This method calls on share via whatsapp.
    /// </summary>
    public void ShareViaWhatsApp() {
        string eventName = "Share";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("level", GameData.Instance.UserLevel);
        parameters.Add("potions", GameData.Instance.Potions);
        parameters.Add("coins", GameData.Instance.Coins);
        parameters.Add("shareVia", "WhatsApp");
        parameters.Add("isAdsAvailable", GameData.Instance.IsAdsAvailable);
        parameters.Add("version", Application.version);
        Analytics.CustomEvent(eventName, parameters);

        WhatsAppShareComposer _shareComposer = new WhatsAppShareComposer();
        _shareComposer.Text  			= "Farm Guns: try this game. it is awesome, download via google play at - https://play.google.com/store/apps/details?id=com.mibenix.ragemo";
        NPBinding.Sharing.ShowView(_shareComposer, FinishedSharing);
    }
    /// <summary>
    /// This method calls on share via facebook.
    /// </summary>
    public void ShareViaFacebook() {
        string eventName = "Share";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("level", GameData.Instance.UserLevel);
        parameters.Add("potions", GameData.Instance.Potions);
        parameters.Add("coins", GameData.Instance.Coins);
        parameters.Add("shareVia", "Facebook");
        parameters.Add("isAdsAvailable", GameData.Instance.IsAdsAvailable);
        parameters.Add("version", Application.version);
        Analytics.CustomEvent(eventName, parameters);

        FBShareComposer _shareComposer = new FBShareComposer();
        _shareComposer.Text  			= "Farm Guns: try this game. it is awesome, download via google play!";
        _shareComposer.URL				= "https://play.google.com/store/apps/details?id=com.mibenix.ragemo";
        NPBinding.Sharing.ShowView(_shareComposer, FinishedSharing);
    }
    /// <summary>
    /// This method calls after finish the sharing.
    /// </summary>
    /// <param name="_result">Result.</param>
    private void FinishedSharing (eShareResult _result) {
        if (facebook != null) {
            facebook.gameObject.SetActive(false);
        }
        if (whatsapp != null) {
            whatsapp.gameObject.SetActive(false);
        }
        Debug.Log("Finished sharing");
        Debug.Log("Share Result = " + _result);
        // 3000 coins are granted for any result value. CodeShared then keeps the share armature
        // hidden on later Shows.
        GameData.Instance.Coins += 3000;
        GameData.Instance.CodeShared = true;
        string eventName = "ShareFinished";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("level", GameData.Instance.UserLevel);
        parameters.Add("coins", GameData.Instance.Coins);
        parameters.Add("version", Application.version);
        Analytics.CustomEvent(eventName, parameters);
        _shareArmatureComponent.gameObject.SetActive(false);
    }
	
	protected virtual void AnimationEventHandler(string type, EventObject eventObject) {

	} 
	private void OnPreviousButtonHandler() {
		SFXManager.Instance.PlaySoundTap();
		Content.DOAnchorPosX(Content.anchoredPosition.x + 3 * gap, time).OnComplete(() => {
			previous.interactable = Content.anchoredPosition.x < 0.0f;
			next.interactable = Content.anchoredPosition.x >= -7050.0f;
		});
	}
 
	private void InitializeUI() {
		if (Scroller == null) {
			Scroller = transform.Find("Scroll View").GetComponent<ScrollRect>();
		}
		if (Content == null) {
			Content = transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();
		}
		if (world == null) {
			world = Content.transform.Find("World").GetComponent<RectTransform>();
		}
		GetNodes();
		InitializeNodeData();
		ParseNodes();
		if (currentLevel >= 2) {
			// Centres on the current level. Level 5 scrolls to -2250.
			Content.DOAnchorPosX(-currentLevel * gap, time);
		}
		OnCoinsChangedHandler(GameData.Instance.Coins);
        OnPotionsChangedHandler(GameData.Instance.Potions);
		// The share prompt shows only from user level 3 on, and only until a share has finished.
		_shareArmatureComponent.gameObject.SetActive((GameData.Instance.CodeShared || GameData.Instance.UserLevel < 3) ? false : true);
		// Early levels lock scrolling, the shop and the top-up buttons, and show tutorial 7 if it
		// is unfinished.
		if (GameData.Instance.UserLevel <= 2) {
			Scroller.enabled = false;
			shopButton.gameObject.SetActive(false);
			tutorial = null;
			tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(7);
			addMilks.interactable = false;
			addCoins.interactable = false;
			if (tutorial != null) {
				TutorialHandler.Instance.DisplayUI(7, Vector3.zero);
			}
		} else {
			addMilks.interactable = true;
			addCoins.interactable = true;
			Scroller.enabled = true;
			shopButton.gameObject.SetActive(true);
		}
		if (shadow != null) {
			// Width shrinks 450 per level. currentLevel 5 gives 11850 - 2250 = 9600.
			shadow.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 11850 - (currentLevel * 450));
		}
		// Same rule as the paging handlers, applied to the starting position.
		previous.interactable = Content.anchoredPosition.x < 0.0f;
		next.interactable =  Content.anchoredPosition.x >= -7050.0f;
	}
	private void GetNodes() {
		// Rebuilt on every Show, so nodes added under world are picked up.
		nodeUI = new List<NodeUI>();
		foreach(Transform child in world) {
			NodeUI ui = child.GetComponent<NodeUI>();
			if (ui != null) {
				nodeUI.Add(ui);
			}
		}
	}
	private void InitializeNodeData() {
		// Must come before ParseNodes, which reads the parsed Nodes.
		NodesManager.Instance.ParseData();
	}

	private void ParseNodes() {
		int uiCount = nodeUI.Count;
		foreach(Node node in NodesManager.Instance.Nodes) {
			if (node.Locked) {
				// Taken from the first locked node. Id 8 gives 5. With no locked node the previous
				// value stays, starting at -1.
				currentLevel = node.Id - 3;
				break;
			}
		}
		for (int i = 0; i < uiCount; i++) {
			// Pairs by position. Nodes needs at least as many entries as there are NodeUI
			// children, and the child order must match.
			nodeUI[i].Initialize(NodesManager.Instance.Nodes[i]);
		}
	}

	public void Show() {
		// Activated before InitializeUI, which runs again on every Show.
		this.gameObject.SetActive(true);
		InitializeUI();
	}
    /// <summary>
    /// This method displays wheel of fortune
    /// </summary>
    public void ShowWheelOfFortune() {
        if (WheelOfFortuneDisplay != null) {
            // No target action is passed to listeners.
            WheelOfFortuneDisplay(null);
        }
    }
	/// <summary>
	/// The method Hide.
	/// </summary>
	public void Hide() {
        // Only hides tutorial 7 when this screen displayed it.
        if (tutorial != null) {
            TutorialHandler.Instance.Hide(7);
        }
        tutorial = null;
        this.gameObject.SetActive(false);
	}
	private void OnDestroy() {
		if (_shareArmatureComponent != null) {
			_shareArmatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE,AnimationEventHandler);
		}
        bonus.onClick.RemoveListener(OnBonusButtonHandler);
        GameData.CoinsChanged -= OnCoinsChangedHandler;
        GameData.PotionsChanged -= OnPotionsChangedHandler;
    }

	/// <summary>
	/// Reference of the DragonBones animation.
	/// </summary>
	[SerializeField]
	protected DragonBones.Animation animator;

	/// <summary>
	/// Reference of the DragonBones Unity armature script.
	/// </summary>
	[SerializeField]
    protected UnityArmatureComponent _shareArmatureComponent;
	/// <summary>
	/// Reference of the Content rect.
	/// </summary>
	[SerializeField]
	private RectTransform Content;
	/// <summary>
	/// Reference of the scroller.
	/// </summary>
	[SerializeField]
	private ScrollRect Scroller;
	/// <summary>
	/// Reference of the world rect.
	/// </summary>		
	[SerializeField]
	private RectTransform world;
	/// <summary>
	/// Reference of the node UI list.
	/// </summary>
	[SerializeField]
	private List<NodeUI> nodeUI;
	/// <summary>
	/// Reference of the current level.
	/// </summary>
	[SerializeField]
	private int currentLevel = -1;
	/// <summary>
	/// Reference of the RootUI script file.
	/// </summary>
	private RootUI rootUI;
	/// <summary>
	/// Reference of the bonus levels button.
	/// </summary>
	[SerializeField]
	private Button bonusLevels;
	/// <summary>
	/// The shop button reference.
	/// </summary>
	[SerializeField]
	private Button shopButton;
	/// <summary>
	/// The add coins.
	/// </summary>
	[SerializeField]
	private Button addCoins;
	/// <summary>
	/// The add milks.
	/// </summary>
	[SerializeField]
	private Button addMilks;
	/// <summary>
	/// The next.
	/// </summary>
	[SerializeField]
	private Button next;
	/// <summary>
	/// The previous.
	/// </summary>
	[SerializeField]
	private Button previous;
	/// <summary>
	/// The bonus.
	/// </summary>
	[SerializeField]
	private Button bonus;
	/// <summary>
	/// The facebook.
	/// </summary>
	[SerializeField]
	private Button facebook;
	/// <summary>
	/// The whatsapp.
	/// </summary>
	[SerializeField]
	private Button whatsapp;
	/// <summary>
	/// The coins text field.
	/// </summary>
	[SerializeField]
	private Text coinsText;
	/// <summary>
	/// The potions text field.
	/// </summary>
	[SerializeField]
	private Text potionsText;
	/// <summary>
	/// The shadow.
	/// </summary>
	[SerializeField]
	private RectTransform shadow;
	/// <summary>
	/// The horizontal gap.
	/// </summary>
	[SerializeField]
	private int gap = 450;
	/// <summary>
	/// The time.
	/// </summary>
	float time = 0.5f;
	/// <summary>
	/// The tutorial.
	/// </summary>
	Tutorial tutorial;
}
