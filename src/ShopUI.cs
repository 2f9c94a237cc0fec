/*
 * A popup shop with four tabs: index 0 lists primary weapons, 1 secondary weapons, 2 NPC
 * characters, and 3 shows an extras buy panel instead of slots. Show refreshes the coin and potion
 * labels and reloads weapon data, then rebuilds the current tab through OnCategoriesClickHandler.
 * That handler clears the old slot buttons before DisplayContent creates new ones. The selected
 * slot position for each tab lives in selecteds and is updated through the static
 * SlotsButton.Selected event, so a rebuilt tab highlights the same slot again. Start hooks static
 * events and button clicks, and OnDestroy unhooks them.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using BitStrap;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class ShopUI : PopupBase
{
	#region Editor Variables
	[SerializeField]
	private RectTransform baseImage;
	[SerializeField]
	private int _lastOpenShopTabIndex;
	[SerializeField]
	private List<Button> _categories;
	[SerializeField]
	private Transform content;
	[SerializeField]
	private SqliteDatabase database;
	[SerializeField]
	private SlotsButton slotButtonRef;
	/// <summary>
	/// Maps a tab index to the position of the selected slot in that tab. DisplayContent indexes it
	/// with the tab, so every tab key must exist before the first Show.
	/// </summary>
	public Dictionary<int, int> selecteds;

	[SerializeField]
	private Button coinPurchase;
	[SerializeField]
	private Button potionPurchase;

	[SerializeField]
	private Text coinsText;
	[SerializeField]
	private Text titleText;
	[SerializeField]
	private Text potionText;
	[SerializeField]
	private ShopInfoPanel shopInfoPanel;
	[SerializeField]
	private BuyShopPanel buyShopPanel;
	[SerializeField]
	private NotEnoughCoinsPopup notEnoughCoins;

	[SerializeField]
	private PurchaseConfirmPopup purchaseConfirmPopup;

	[SerializeField]
	private ShopTutorial shopTutorial;
	#endregion
	#region Unity Callbacks
	protected override void Start()
	{
		base.Start();
		_armatureComponent = null;

		// Fallback when nothing is assigned: finds the scroll view's content by hierarchy path,
		// and throws if that path is absent.
		if(content == null){
			content = transform.Find("Scroll View/Viewport/Content").GetComponent<Transform>();
		}

		// Seeds keys 0 to 3 with position 0, so the first slot of each tab starts selected.
		selecteds = new Dictionary<int, int>();
		selecteds[0] = 0;
		selecteds[1] = 0;
		selecteds[2] = 0;
		selecteds[3] = 0;

		// These are static events, so they hold this instance until OnDestroy removes the
		// handlers.
		SlotsButton.Selected+=OnSlotSelected;
		GameData.CoinsChanged+=OnCoinsChanged;
		GameData.PotionsChanged+=OnPotionsChanged;

		coinPurchase.onClick.AddListener(ShowPurchaseTab);
		potionPurchase.onClick.AddListener(ShowPurchaseTab);
	}

	/// <summary>
	/// Both purchase buttons lead to the extras tab, and do nothing when it is already open.
	/// </summary>
	public void ShowPurchaseTab(){
		if (_lastOpenShopTabIndex != 3)
			Show("3");
	}

	void OnCoinsChanged(int coins)
	{
		// The label must hold integer text, or int.Parse throws. The tween is skipped when the
		// shown number already matches.
		if(coinsText != null && int.Parse(coinsText.text)!= coins)
		{
			// Scrambles digits for 0.25 seconds while rolling to the new value.
			coinsText.DOText(coins.ToString(), 0.25f, false, ScrambleMode.Numerals);
		}
	}

	void OnPotionsChanged(int potions)
	{
		if(potionText != null && int.Parse(potionText.text)!= potions)
		{
			potionText.DOText(potions.ToString(), 0.25f, false, ScrambleMode.Numerals);
		}
	}

	void OnSlotSelected(string itemName, int categorie, int index, SlotsButton slot)
	{
		// categorie is the slot's tab and index its position there. For example, clicking the
		// third secondary weapon sets selecteds[1] to 2.
		selecteds[categorie]= index;
	}

	public override void Show(string targetAction = null)
	{
		if(shopTutorial != null)
		{
			shopTutorial.Activate();
		}

		// Sub-popups left open from the last visit are closed before the shop shows again.
		notEnoughCoins.Hide();
		purchaseConfirmPopup.Hide();

		base.Show(targetAction);
	
		// Null or empty keeps the last tab; "3" opens Extras. Non-numeric text makes int.Parse
		// throw.
		if(!string.IsNullOrEmpty(targetAction))
		{		
			_lastOpenShopTabIndex = int.Parse(targetAction);
		}

		// Pushes the current totals into the labels; nothing animates if they are unchanged.
		OnCoinsChanged(GameData.Instance.Coins);
		OnPotionsChanged(GameData.Instance.Potions);

		// Weapon data is reloaded before the slots are built, so their unlock state is current.
		ParseWeaponsData();
		OnCategoriesClickHandler(_lastOpenShopTabIndex);

		#region Analytics
		Analytics.CustomEvent("shopOpen", new Dictionary<string, object>
			{
				{ "OpenShopTabIndex", _lastOpenShopTabIndex },
				{ "level", RootUI.selectedLevel},
				{ "potions", GameData.Instance.Potions},
				{ "coins", GameData.Instance.Coins},
				{ "version", Application.version}
			});
		#endregion
	}

	public void OnCategoriesClickHandler(int index)
	{
		_lastOpenShopTabIndex = index;
		// Old slots must be destroyed before new ones are added, or the tab would show both sets.
		ClearContent();
		DisplayContent();
		// Every category button needs an Animator with "active" and "enactive" states.
		for (int i = 0; i < _categories.Count; i++) {
			if (i != index) {
				_categories[i].GetComponent<Animator>().Play("enactive");
			} else {
				_categories[i].GetComponent<Animator>().Play("active");
			}
		}
		EquipmentHandler.Instance.Resize(index);
		// Runs after DisplayContent has set the buy panel active for tab 3.
		if(index == 3 && buyShopPanel != null)
		{
			buyShopPanel.Initialize();
		}
	}

	public void ParseWeaponsData()
	{
		WeaponsManager.Instance.ParseData();
		WeaponsManager.Instance.ParseMainCharWeapons();
	}


	#endregion

	#region Private Methods
	void DisplayContent()
	{
		if(database == null)
		{
			database =  new SqliteDatabase(GameData.DATABASE_NAME);	
		}

		int index = 0;
		Vector2 newsize = baseImage.sizeDelta;
		float delay = 0;

		// index counts the slots added, so each slot learns its position within the tab. The slot
		// whose position equals selecteds[tab] starts selected.
		switch (_lastOpenShopTabIndex) {
			case 0:
			case 1:
				{
					if(_lastOpenShopTabIndex == 0)
					{
						titleText.text = "Primary Weapons";
					}else{
						titleText.text = "Secondary Weapons";
					}

					// List tabs use a width of 828.5, while Extras widens to 1425.
					newsize = new Vector2(828.5f, newsize.y);
					if(shopInfoPanel != null)
					{
						shopInfoPanel.Activate = true;
					}

					if(buyShopPanel != null)
					{
						buyShopPanel.Activate = false;
					}

					// One loop serves both weapon tabs: IsPrimary decides which of tabs 0 and 1 a
					// weapon belongs to.
					foreach (Weapon w in WeaponsManager.Instance.Weapons) {
						if (w.IsPrimary && _lastOpenShopTabIndex == 0) {
							SlotsButton slot = Instantiate (slotButtonRef);
							slot.transform.SetParent (content, false);
							slot.Initialize (this,w.Name, _lastOpenShopTabIndex, WeaponsManager.Instance.isUnlocked (w.Name), index, index == selecteds [_lastOpenShopTabIndex]);
							index++;
						} else if (!w.IsPrimary && _lastOpenShopTabIndex == 1) {
							SlotsButton slot = Instantiate (slotButtonRef);
							slot.transform.SetParent (content, false);
							slot.Initialize (this,w.Name, _lastOpenShopTabIndex, WeaponsManager.Instance.isUnlocked (w.Name), index, index == selecteds [_lastOpenShopTabIndex]);
							index++;
						}							
					}
					break;
				}
			case 2:
				{
					titleText.text = "NPC Characters";
					if(shopInfoPanel != null)
					{
						shopInfoPanel.Activate = true;
					}

					if(buyShopPanel != null)
					{
						buyShopPanel.Activate = false;
					}

					newsize = new Vector2(828.5f, newsize.y);
					// NPC data is reloaded for the selected level before the slots are built.
					NPCManager.Instance.ParseData(RootUI.selectedLevel);

					foreach (NPCCharacter npc in NPCManager.Instance.AllNpcCharacters)
					{
						SlotsButton slot = Instantiate (slotButtonRef);
						slot.transform.SetParent (content, false);
						slot.Initialize (this,npc.Name,_lastOpenShopTabIndex, NPCManager.Instance.isUnlocked (npc.Name), index, index == selecteds [_lastOpenShopTabIndex]);
						index++;
					}

					break;
				}
			case 3:
				{
					titleText.text = "Extras";
					newsize = new Vector2(1425, newsize.y);
					delay =0.1f;
					if(shopInfoPanel != null)
					{
						shopInfoPanel.Activate = false;
					}

					if(buyShopPanel != null)
					{
						buyShopPanel.Activate = true;
					}
					break;	
				}
		}
		// Shrinks or grows the frame over 0.25 seconds. Extras waits 0.1 seconds first.
		baseImage.DOSizeDelta (newsize, 0.25f).SetDelay(delay).SetEase(Ease.InExpo);
	}

	void ClearContent()
	{
		// Every child must carry a SlotsButton. Clear calls Destroy, which Unity defers to frame
		// end, so the loop still sees every child.
		foreach (Transform child in content) {
			child.GetComponent<SlotsButton>().Clear();
		}
	}
	#endregion
	public void OnMapClick()
	{
		// Reloads weapon data before returning to level selection.
		SFXManager.Instance.PlaySoundTap();
		ParseWeaponsData();
		if(rootUI != null)
		{
			rootUI.ShowLevelSelection();
		}
	}

	protected override void OnDestroy()
	{
		// Removes the same handlers Start added.
		SlotsButton.Selected-=OnSlotSelected;
		GameData.CoinsChanged-=OnCoinsChanged;
		GameData.PotionsChanged-=OnPotionsChanged;
		coinPurchase.onClick.RemoveListener(ShowPurchaseTab);
		potionPurchase.onClick.RemoveListener(ShowPurchaseTab);

		base.OnDestroy();
	}
}
