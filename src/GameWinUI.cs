using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;

public delegate void GameWinUIEvent(int total);

/// <summary>
/// Description: This class is repsonsible for GameWin UI actions.
/// </summary>
public class GameWinUI : PopupBase {

	/// <summary>
	/// The event handler for DOUBELED_UP event of GameWinUI class.
	/// </summary>
	public static event GameWinUIEvent DOUBELED_UP;

	/// <summary>
	/// Reference of upgradeUI instance.
	/// </summary>
	[SerializeField]
	protected ShopUI upgradeUI;

	/// <summary>
	/// Reference of doubleUp button instance. 
	/// </summary>
	[SerializeField]
	protected Button doubleUp;

	/// <summary>
	/// Reference to gameInit script.
	/// </summary>
	[SerializeField]
	protected GameInit gameInit;

	/// <summary>
	/// Reference to fancy text for earning.
	/// </summary>
	[SerializeField]
	private FancyText earning;

	/// <summary>
	/// Reference to fancy text for bonus.
	/// </summary>
	[SerializeField]
	private FancyText bonus;

	/// <summary>
	/// Reference to fancy text for total.
	/// </summary>
	[SerializeField]
	private FancyText total;

	/// <summary>
	/// Reference of the total game score.
	/// </summary>
	protected int totalScore;

	/// <summary>
	/// Reference of star animation.
	/// </summary>
	[SerializeField]
	protected Animator starAnimation;

	/// <summary>
	/// Reference parameter for mainChar's health.
	/// </summary>
	protected double mainCharHealth;

	/// <summary>
	/// This method initializes all UI components of this particular script.
	/// </summary>
	protected override void InitializeUI() {
		base.InitializeUI();
		// The child names must match the hierarchy, or Find returns null and GetComponent throws.
		// These calls replace any FancyText assigned in the inspector.
		earning = new FancyText(transform.Find("earning").GetComponent<Image>());
		bonus = new FancyText(transform.Find("bonus").GetComponent<Image>());
		total = new FancyText(transform.Find("total").GetComponent<Image>());
		Transform t = base.transform.Find("Panel/DoubleUp");
		if (t != null) {
			doubleUp = t.GetComponent<Button>();
		}
	}

	/// <summary>
	/// This method initializes all event handlers of this particular script.
	/// </summary>
	protected override void InitializeEvents() {
		// Paired with the removals in RemoveEvents. The events are static, so a handler left
		// subscribed would outlive this popup.
		MainChar.GameWin += ShowPopup;
		CoinsDoubleUpUI.DOUBELED_UP_COINS += OnCoinsDoubledUpHandler;
	}
	/// <summary>
	/// Doubles the displayed earning, bonus and total when coins are doubled up.
	/// </summary>
	/// <param name="val">Value.</param>
	private void OnCoinsDoubledUpHandler(int val) {
		// The coins are credited from the total before it is doubled. Shown already added the
		// total once, so the player ends up with twice the total: with a total of 170, Shown adds
		// 170 and this adds 170 more. Keep this line above the doubling of total.
		earning.TextValue = earning.TextValue * 2;
		earning.UpdateText();
		GameData.Instance.Coins += total.TextValue;
		bonus.TextValue = bonus.TextValue * 2;
		bonus.UpdateText();
		total.TextValue = total.TextValue * 2;
		total.UpdateText();
	}
	/// <summary>
	/// This method shows popup with valid parameters.
	/// </summary>
	/// <param name="mainChar">Main char.</param>
	protected virtual void ShowPopup(MainChar mainChar) {

		if (starAnimation != null) {
			starAnimation.Play("StartAnimation");
		}
		mainCharHealth = mainChar.TotalHealth;
		earning.Reset();
		bonus.Reset();
		total.Reset();
		earning.TextValue = mainChar.CoinsEarned;
		bonus.TextValue = mainChar.BonusEarned;
		// The total before the round-end bonus. For example, 100 coins earned plus 20 bonus earned
		// gives 120.
		totalScore = mainChar.CoinsEarned + mainChar.BonusEarned;
		total.TextValue = totalScore;
		if (doubleUp != null) {
            // Collapses the button at once, so the later scale to 1 in DoubleUpCoinsAppear
            // animates up from zero.
            doubleUp.GetComponent<RectTransform>().DOScale (0.0f, 0.0f);
			doubleUp.gameObject.SetActive(false);
		}
		Show();
        earning.Appear();
        // Invoke finds the method by its string name, so renaming BonusAppear or the later steps
        // breaks the chain with no compile error. The reveal runs as earning at 0 s, bonus at 0.25
        // s, total at 0.75 s, then either double up at 1.75 s or the buttons.
        Invoke("BonusAppear",0.25f);
	}

	/// <summary>
	/// This method stores all code which gets executed when PopupBase reaches to its Static state.
	/// </summary>
	protected override void StaticState() {
		// The static state only forwards to Shown, where the payout is made.
		Shown();
	}

	/// <summary>
	/// This method calculates all score, stars and displays it.
	/// </summary>
	protected override void Shown() {
		base.Shown();
		int stars = 0;

		//Calculate stars and bonus
		Node node = NodesManager.Instance.GetNodeById(RootUI.selectedLevel);
		// x holds the bonus coins and y the star count.
		Vector2 bonusAndStars = node.RoundEndData.GetBonusCoins(mainCharHealth);
		stars = (int)bonusAndStars.y;
		int bonusAmount = (int)bonusAndStars.x;
		// A cleared node pays a reduced bonus through integer division. For example, 250 with a
		// divider of 2 gives 125. The divider must not be zero.
		bonusAmount = node.Cleared ? bonusAmount / GameData.Instance.ReplayCoinsDevider : bonusAmount;
		if (starAnimation != null) {
			starAnimation.SetInteger("param", stars);
		}
		// The round-end bonus is added on top of the bonus already shown from the run. Earned 100,
		// bonus 20 and round-end 50 give a total of 170, which is credited below.
		bonus.TextValue += bonusAmount;
		bonus.UpdateText();
		total.TextValue += bonusAmount;
		total.UpdateText();
		GameData.Instance.Coins += total.TextValue;
		print("got stars: " + stars + ", bonus: " + bonusAmount + ", total " + total.TextValue + ", game Coins: "+ GameData.Instance.Coins);
		// Only a win reaches here, so cleared is always true from this path.
		updateDB(true, stars);
	}
	/// <summary>
	/// This method updates all DB related data
	/// </summary>
	/// <param name="cleared">If set to <c>true</c> cleared.</param>
	/// <param name="stars">Stars.</param>
	protected virtual void updateDB(bool cleared = false, int stars = 0) {
		RootUI.cleared = cleared;
		NodesManager.Instance.UpdateNode(RootUI.selectedLevel, cleared, stars);
		string eventName = cleared ? "gameWin" : "gameLose";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("level", RootUI.selectedLevel);
		parameters.Add("potions", GameData.Instance.Potions);
		parameters.Add("coins", GameData.Instance.Coins);
		parameters.Add("stars", stars);
		parameters.Add("cleared", cleared);
		parameters.Add("isAdsAvailable", GameData.Instance.IsAdsAvailable);
		parameters.Add("version", Application.version);
		Analytics.CustomEvent(eventName, parameters);
	}
	/// <summary>
	/// This method performs action for bonus text appear.
	/// </summary>
	private void BonusAppear() {
		bonus.Appear();
        Invoke("TotalAppear",0.5f);
	}

    /// <summary>
    /// This method performe actions on total button appear.
    /// </summary>
	private void TotalAppear() {
		total.Appear();
		// The double-up offer appears only when the button exists and ads are available. Otherwise
		// the normal buttons show straight away.
		if (doubleUp != null && GameData.Instance.IsAdsAvailable) {
            Invoke("DoubleUpCoinsAppear", 1.0f);
		} else {
			DisplayButtons(true, 0.25f);
		}
	}

    /// <summary>
    /// This method performes actions on double up coins appear.
    /// </summary>
    private void DoubleUpCoinsAppear() {
		earning.MoveUp();
		bonus.MoveUp();
		total.MoveUp();
        doubleUp.gameObject.SetActive(true);
        doubleUp.interactable = true;
        doubleUp.GetComponent<RectTransform>().DOScale (1.0f, 0.25f);
        Invoke("EnableButtons", 0.5f);
	}

    /// <summary>
    /// This method reacts on double up handler.
    /// </summary>
    public void OnDoubleUpClick() {
        SFXManager.Instance.PlaySoundTap();
        // Blocks a second tap while the ad is requested, and shrinks the button so it is not
        // offered again.
        doubleUp.interactable = false;
        doubleUp.GetComponent<RectTransform>().DOScale (0.0f, 0.25f);
		ShowOptions options = new ShowOptions();
		options.resultCallback = DoubledUp;
		Advertisement.Show("game_win",options);
	}
	private void DoubledUp(ShowResult result) {
		// Only a finished ad raises the event. Any other result leaves the rewards as they are.
		if (result == ShowResult.Finished) {
			if (DOUBELED_UP != null) {
				DOUBELED_UP(total.TextValue);
			}

            string eventName = "AdWateched";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("from","gameWin");
            parameters.Add("level", RootUI.selectedLevel);
            parameters.Add("potions", GameData.Instance.Potions);
            parameters.Add("coins", GameData.Instance.Coins);
            // Logged as half the displayed total. For a doubled total of 340 this records 170.
            parameters.Add("coinsEarned", total.TextValue / 2);
            parameters.Add("version", Application.version);
            Analytics.CustomEvent(eventName, parameters);
        }
	}

    /// <summary>
    /// Enabled the buttons.
    /// </summary>
    private void EnableButtons() {
		DisplayButtons(true, 0.25f);
	}
    /// <summary>
    /// Hides the UI method.
    /// </summary>
    public virtual void HideUI() {
        RootUI.cleared = false;
        // At user level 2 the next screen is level selection rather than the upgrade shop.
        if (GameData.Instance.UserLevel == 2) {
            // lastAction is read in Closed once the hide has finished.
            lastAction = "level_selection";
        } else {
            lastAction = "play";
        }
        Hide();
    }

    /// <summary>
    /// Replay this instance.
    /// </summary>
    public void Replay() {
        lastAction = "replay";
        Hide();
    }

    /// <summary>
    /// The method Hide.
    /// </summary>
    public override void Hide() {
		if (doubleUp != null) {
            doubleUp.GetComponent<RectTransform>().DOScale (0.0f, 0.25f);
		}
		DisplayButtons(false, 0.25f);
		earning.Disappear();
		bonus.Disappear();
		total.Disappear();
		base.Hide();
	}

	/// <summary>
	/// This method performs action on popup closed status.
	/// </summary>
	protected override void Closed() {
		base.Closed();
		// A lastAction matching no case closes the popup with no follow-up.
		switch(lastAction) {
		case "play":
                if (upgradeUI != null ){
                    SFXManager.Instance.PlaySoundTap();
				    upgradeUI.Show();
				    // Advances to the next level only when the upgrade screen was shown.
				    RootUI.selectedLevel++;
			    }
			    break;
		case "replay":
			if (gameInit != null) {
				SFXManager.Instance.PlaySoundTap();
				gameInit.StartRound();
			}
			break;
            case "level_selection":
                if (rootUI != null) {
                    SFXManager.Instance.PlaySoundTap();
                    rootUI.ShowLevelSelection();
                }
                break;
		}
	}
	/// <summary>
	/// This method removes all event handlers.
	/// </summary>
	protected override void RemoveEvents() {
		base.RemoveEvents();
		MainChar.GameWin -= ShowPopup;
		CoinsDoubleUpUI.DOUBELED_UP_COINS -= OnCoinsDoubledUpHandler;
	}
	#region Fancy Text

	/// <summary>
	/// Description: This class handles all logic related to fancy text.
	/// </summary>
	[System.Serializable]
	private class FancyText
	{
		/// <summary>
		/// Reference of the text image.
		/// </summary>
		[SerializeField]
		private Image image;
		/// <summary>
		/// Reference of the transform rect.
		/// </summary>
		[SerializeField]
		private RectTransform rect;
		/// <summary>
		/// Reference of the default starting position.
		/// </summary>
		[SerializeField]
		private Vector2 initPos;
		/// <summary>
		/// Reference of the default end position.
		/// </summary>
		[SerializeField]
		private Vector2 finalPos;
		/// <summary>
		/// Reference of the textfield.
		/// </summary>
		[SerializeField]
		private Text textField;
		/// <summary>
		/// Reference of the text value.
		/// </summary>
		public int TextValue;
		/// <summary>
		/// Reference of the canvasGroup.
		/// </summary>
		[SerializeField]
        private CanvasGroup canvasGroup;
        /// <summary>
        /// Initializes a new instance of the <see cref="T:GameWinUI+FancyText"/> class.
        /// </summary>
        /// <param name="textImage">Text image.</param>
        public FancyText (Image textImage)
		{
            canvasGroup = textImage.GetComponent<CanvasGroup>();
			image = textImage;
			this.rect = image.rectTransform;
			finalPos = this.rect.anchoredPosition;
			// The int overload excludes the upper bound, so side is 0 or 1. Each text starts 300
			// units to the left or right of its resting spot.
			int side = Random.Range(0,2);
			if (side == 0) {
				initPos = new Vector2(finalPos.x - 300, finalPos.y);
			} else {
				initPos = new Vector2(finalPos.x + 300, finalPos.y);
			}
			InitUI();
			// Starts off-position and fading out, so Appear always slides in from the side.
			Reset();
		}
		/// <summary>
		/// Initializes the user interface.
		/// </summary>
		private void InitUI() {
			textField = image.rectTransform.Find("Image/Text").GetComponent<Text>();
			textField.text = "0";
		}

		/// <summary>
		/// Reset this instance.
		/// </summary>
		public void Reset() {
            rect.anchoredPosition = initPos;
            canvasGroup.DOFade(0.0f, 0.25f);
        }

		/// <summary>
		/// Appear this instance.
		/// </summary>
		public void Appear() {
            canvasGroup.DOFade(1.0f, 0.25f);
            // The number is written only once the slide-in finishes.
            rect.DOAnchorPos(finalPos, 0.25f).OnComplete(UpdateText);
		}
		/// <summary>
		/// Moves up.
		/// </summary>
		public void MoveUp() {
			// Lifts the text 100 units to make room for the double-up button. It re-applies
			// TextValue on arrival.
			rect.DOAnchorPos(new Vector2(finalPos.x, finalPos.y + 100), 0.25f).OnComplete(UpdateText);
		}

		/// <summary>
		/// This method updates score in UI text.
		/// </summary>
		public void UpdateText() {
			textField.DOText(TextValue.ToString(), 0.25f, true, ScrambleMode.Numerals);
		}
		/// <summary>
		/// Disappear this instance.
		/// </summary>
		public void Disappear() {
            canvasGroup.DOFade(0.0f, 0.25f);
            // Leaves upward, 200 units above the resting spot, while fading out.
            rect.DOAnchorPos(new Vector2(finalPos.x, finalPos.y + 200), 0.25f);
		}
	}
	#endregion
}
