/*
 * Plays the reward sequence opened by EquipmentHandler.Claim. Activate loads the rewards from
 * BonusDaysData, hides every card and deals the first; tapping it reveals coins. When ads are
 * available and more than one reward exists, a second card is dealt whose tap shows an ad and, if
 * the ad finishes, reveals one random other reward. sequence indexes the card in play and
 * currentTextField is its label, both shared by the deal, tap and ad-result steps. Close hands
 * control back to the handler, which re-enables the briefcase.
 */
using BitStrap;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class NotificationGift : MonoBehaviour {

	[SerializeField]
	private DragonBones.Animation animator;
	[SerializeField]
	private DragonBones.UnityArmatureComponent _armatureComponent;

	[SerializeField]
	private Image image;
	[SerializeField]
	public List<GameObject> cardFlipObjects;

	private int sequence;
	private EquipmentHandler equipmentHandler;

	private Dictionary<string, int> rewardData;
	private Text currentTextField;

	[SerializeField]
	private Button closeButton;

	private void Start() {
		if (_armatureComponent == null) {
			_armatureComponent = GetComponentInChildren<DragonBones.UnityArmatureComponent>();
		}
		animator = _armatureComponent.armature.animation;

		sequence = 0;
	}

	protected virtual void AnimationEventHandler(string type, DragonBones.EventObject eventObject) {
		switch (type) {
			case DragonBones.EventObject.LOOP_COMPLETE:
				print(eventObject.animationState.name);
				if (eventObject.animationState.name != "Back") {
					
				}
				break;
		}
	}

	/// <summary>
	/// Invoked by name after a delay; it relies on the handler stored by an earlier Activate call,
	/// since this call passes null.
	/// </summary>
	public void Close() {
		equipmentHandler.EnableBriefcase();
		Activate(null, false);
	}

	public void Activate(EquipmentHandler equipmentHandler , bool value ) {
		gameObject.SetActive(value);

		// A null argument keeps the stored handler, which is how Close can hide the popup without
		// losing it.
		if(equipmentHandler != null) {
			this.equipmentHandler = equipmentHandler;
		}

		if (value) {
			rewardData = BonusDaysData.Instance.GetNotificationRewards();

			if (_armatureComponent == null) {
				_armatureComponent = GetComponentInChildren<DragonBones.UnityArmatureComponent>();
			}
			animator = _armatureComponent.armature.animation;

			sequence = 0;

			foreach (var card in cardFlipObjects) {
				card.SetActive(false);
			}

			// Fades the backdrop to 0.8 alpha over 0.25 s behind the cards.
			image.DOFade(0.8f, 0.25f);

			animator.Play("3 Hourly_Open", 1);
			GenerateAndMoveCard();
		} else {

		}
	}

	/// <summary>
	/// Starts the card at the briefcase armature's position and grows it from scale 0 to 1 over
	/// 0.75 s. It moves to (0,150) for the first card or (300,150) for the second, which shows its
	/// Ads face instead of its back.
	/// </summary>
	private void GenerateAndMoveCard() {
		GameObject go = cardFlipObjects[sequence];
		go.gameObject.SetActive(true);
		RectTransform cardRect = go.GetComponent<RectTransform>();
		cardRect.position = _armatureComponent.gameObject.transform.position;

		

		Button button = go.GetComponent<Button>();
		button.interactable = false;

		DragonBones.UnityArmatureComponent armatureComponent = go.GetComponentInChildren<DragonBones.UnityArmatureComponent>();
		if (!armatureComponent.HasEventListener(DragonBones.EventObject.LOOP_COMPLETE)) {
			armatureComponent.AddEventListener(DragonBones.EventObject.LOOP_COMPLETE, AnimationEventHandler);
		}
		// This local animation belongs to the card and hides the briefcase field of the same name.
		DragonBones.Animation animator = armatureComponent.animation;

		currentTextField = cardRect.GetComponentInChildren<Text>();
		currentTextField.text = string.Empty;

		cardRect.DOScale(0, 0);

		float duration = 0.75f;

		cardRect.DOScale(1, duration);

		Vector2 targetPos = new Vector2(0, 150);

		if (sequence == 1) {
			targetPos = new Vector2(300, 150);
			animator.Play("Ads", 1);
		} else {
			animator.Play("Back", 1);
		}

		// The click listener is added only after the move ends, so a tap during the tween does
		// nothing; one left by a case closed before its card was tapped is removed first.
		cardRect.DOAnchorPos(targetPos, duration).OnComplete(() => {
			button.interactable = true;
			button.onClick.RemoveListener(OnButtonClickHandler);
			button.onClick.AddListener(OnButtonClickHandler);
		});
	}

	/// <summary>
	/// Handles a tap on the card at sequence; its listeners are removed at once, so the card cannot
	/// be tapped again.
	/// </summary>
	private void OnButtonClickHandler() {
		Button button = cardFlipObjects[sequence].GetComponent<Button>();
		button.interactable = false;
		button.onClick.RemoveAllListeners();

		DragonBones.UnityArmatureComponent armatureComponent = cardFlipObjects[sequence].GetComponentInChildren<DragonBones.UnityArmatureComponent>();
		DragonBones.Animation animator = armatureComponent.animation;

		if (sequence == 0) {
			if (rewardData != null) {

				if (rewardData.ContainsKey("Coins")) {
					string value = rewardData["Coins"].ToString();
					currentTextField.text = value;
					animator.Play("Coins", 1);
					// The close button is locked while the reward is saved, and SaveRewards
					// unlocks it again.
					closeButton.interactable = false;
					SaveRewards("Coins", int.Parse(value));

					// The first card slides out to x = -300 after 0.75 s, then sequence becomes 1
					// and the ad card is dealt; without ads or with only one reward, the popup
					// closes after 2 s.
					if(GameData.Instance.IsAdsAvailable && rewardData.Keys.Count > 1) {
						button.GetComponent<RectTransform>().DOAnchorPosX(-300, 0.25f).SetDelay(0.75f).OnComplete(() => {
							sequence++;
							GenerateAndMoveCard();
						});
					} else {
						Invoke("Close", 2);
					}
				}

			}
		} else {


			closeButton.interactable = false;
			ShowOptions options = new ShowOptions();
			options.resultCallback = OnWatchContinueHandler;
			// The result arrives in OnWatchContinueHandler, and the close button stays locked
			// until then.
			Advertisement.Show("replay", options);
		}
	}

	private void OnWatchContinueHandler(ShowResult result) {

		closeButton.interactable = true;
		if (result == ShowResult.Finished) {
			DragonBones.UnityArmatureComponent armatureComponent = cardFlipObjects[sequence].GetComponentInChildren<DragonBones.UnityArmatureComponent>();
			DragonBones.Animation animator = armatureComponent.animation;

			// Random.Range with ints excludes the upper bound, so with 3 keys the index is 1 or 2
			// and the key enumerated first is never picked.
			int index = UnityEngine.Random.Range(1, rewardData.Keys.Count);

			string rewardName = rewardData.Keys.ElementAt(index);
			string value = rewardData.Values.ElementAt(index).ToString();
			print(rewardName + ", value: " + value);

			// This reward name contains a space, so it is mapped to the animation name without it.
			if (rewardName == "Kamikaze Bee") {
				animator.Play("KamikazeBee", 1);
			}
			else {
				animator.Play(rewardName, 1);
			}

			currentTextField.text = rewardData[rewardName].ToString();
			SaveRewards(rewardName, int.Parse(value));

			// Reports the reward together with its source, the selected level and the app version.
			string eventName = "AdWateched";
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("from", "LocalNotification");
			data.Add("level", RootUI.selectedLevel);
			data.Add(rewardName, value);
			data.Add("version", Application.version);

			Analytics.CustomEvent(eventName, data);
		} else {
			print("something went wrong");
		}

		// The popup closes 2 s later whether or not the ad finished.
		Invoke("Close", 2);

	}

	/// <summary>
	/// Adds quantity to the matching counter: potions and coins in GameData, the listed weapons to
	/// their Count when found, and any other name is only logged. It also unlocks the close button.
	/// </summary>
	private void SaveRewards(string giveAwayName, int quantity = 0) {
		closeButton.interactable = true;
		Weapon weapon = null;
		switch (giveAwayName) {
			case "Potions":
				GameData.Instance.Potions += quantity;
				break;
			case "Coins":
				GameData.Instance.Coins += quantity;
				break;
			case "Shotgun":
				weapon = WeaponsManager.Instance.GetWeaponByName(giveAwayName);
				if (weapon != null) {
					weapon.Count += quantity;
				}
				break;
			case "Mp5":
				weapon = WeaponsManager.Instance.GetWeaponByName(giveAwayName);
				if (weapon != null) {
					weapon.Count += quantity;
				}
				break;
			case "M29":
				weapon = WeaponsManager.Instance.GetWeaponByName(giveAwayName);
				if (weapon != null) {
					weapon.Count += quantity;
				}
				break;
			case "Moltov":
				weapon = WeaponsManager.Instance.GetWeaponByName(giveAwayName);
				if (weapon != null) {
					weapon.Count += quantity;
				}
				break;
			case "Kamikaze Bee":
				weapon = WeaponsManager.Instance.GetWeaponByName(giveAwayName);
				if (weapon != null) {
					weapon.Count += quantity;
				}
				break;
			case "Penguin":
				weapon = WeaponsManager.Instance.GetWeaponByName(giveAwayName);
				if (weapon != null) {
					weapon.Count += quantity;
				}
				break;
			case "Handgun":
				weapon = WeaponsManager.Instance.GetWeaponByName(giveAwayName);
				if (weapon != null) {
					weapon.Count += quantity;
				}
				break;
		}
		print("saving reward: " + giveAwayName + ", count: " + quantity);
	}
}
