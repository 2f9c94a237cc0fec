/*
 * A single shop slot. Initialize stores the item name, tab, position and unlock flag. Unlocked
 * items play a DragonBones armature animation named after the item, while locked items show the
 * Image with a Unity Animator state of that name. A click selects the slot and raises the static
 * Selected event, which makes every live slot hide its equip buttons. Once the armature loop
 * finishes on a clicked, unlocked slot, an equip or unequip button appears according to
 * EquipmentHandler. Those buttons raise the static Equiped event, and CardEquipButton.UnEquip with
 * a matching name resets the slot.
 */
using UnityEngine;
using System;
using DragonBones;
using BitStrap;
using UnityEngine.UI;

/// <summary>
/// categorie is the shop tab and index the slot's position within it.
/// </summary>
public delegate void SlotsButtonEvent(string itemName, int categorie, int index, SlotsButton slot);
public delegate void SlotsButtonExtendedEvent(string itemName, bool equiped);

public class SlotsButton : MonoBehaviour {
	[SerializeField]
	protected DragonBones.Animation _animator;
	[SerializeField]
	protected Animator _unityAnimator;
	[SerializeField]
	protected UnityArmatureComponent _armatureComponent;
	[SerializeField]
	RectTransform rect;
	[SerializeField] ShopUI _shopUI;
	private string itemName;
	private int categorie;
	private int index;
	/// <summary>
	/// Static events are shared by every slot and by ShopUI. Slots subscribe in Awake.
	/// </summary>
	public static event SlotsButtonEvent Selected;
	public static event SlotsButtonExtendedEvent Equiped;
	bool unlocked;
	/// <summary>
	/// Set only by ClickHandler, after Select has cleared it. The equip buttons therefore appear
	/// only after a real click, not after the select done by Initialize.
	/// </summary>
	bool isClick;
	[SerializeField]
	Button equipButton;
	[SerializeField]
	Button unEquipButton;

	public string openingState = "open";

	void Awake () {
		if(_armatureComponent == null){
			_armatureComponent = GetComponentInChildren<UnityArmatureComponent>();
		}

		if(rect == null){
			rect = GetComponent<RectTransform>();
		}
		// Static events are unhooked in Clear and again in OnDestroy.
		Selected += OnSlotSelected;
		CardEquipButton.UnEquip += CardEquipButton_UnEquip;
	}

	void CardEquipButton_UnEquip (string p_name)
	{
		// Only the slot whose item name matches reacts to an unequip raised elsewhere.
		if(p_name.Equals(itemName))
			OnUnEquipHandler();
	}
	public void OnItemUnlocked()
	{		
		// Shows the armature and runs the normal click path, so the newly unlocked item animates
		// and raises Selected.
		unlocked = true;
		_armatureComponent.gameObject.SetActive(unlocked);
		ClickHandler();
	}

	public void Initialize(ShopUI shop, string itemName, int categorie = 0, bool isUnlocked = true, int index = 0,bool selected = false){
		_shopUI =shop;
		this.itemName = itemName;
		this.categorie = categorie;
		this.index = index;
		unlocked = isUnlocked;
		// The GameObject takes the item name.
		name = this.itemName;
		isClick = false;
		if(_armatureComponent != null){
			_animator = _armatureComponent.armature.animation;
			// A listener is added on each Initialize and removed again in Clear.
			_armatureComponent.AddEventListener("loopComplete", AnimationEventHandler);
		}

		if(_unityAnimator == null)
		{
			_unityAnimator = GetComponent<Animator>();
		}

		// _animator is set only when an armature component exists. Without one, the slot gets no
		// initial animation.
		if(_animator != null)
		{		

			_armatureComponent.gameObject.SetActive(isUnlocked);
			// A locked but selected slot still goes through Select, which falls back to the Unity
			// animator because the slot is locked. Only the selected slot raises Selected.
			if(isUnlocked || selected)
			{
				Select(selected);
			}else{
				GetComponent<Image>().enabled = true;
				_unityAnimator.Play(itemName);
			}
		}

		equipButton.gameObject.SetActive(false);
		unEquipButton.gameObject.SetActive(false);
		
		// Clear removes these same listeners before destroying the slot.
		GetComponent<Button>().onClick.AddListener (ClickHandler);
		equipButton.onClick.AddListener(OnEquipHandler);
		unEquipButton.onClick.AddListener(OnUnEquipHandler);
	}

	void OnSlotSelected(string itemName, int categorie, int index, SlotsButton slot)
	{
		// Every slot runs this, including the sender, so only one slot can show equip buttons at a
		// time.
		equipButton.gameObject.SetActive(false);
		unEquipButton.gameObject.SetActive(false);
	}

	void OnEquipHandler()
	{
		equipButton.gameObject.SetActive(false);
		unEquipButton.gameObject.SetActive(true);

		if(Equiped != null)
		{
			Equiped(itemName, true);
		}
	}

	void OnUnEquipHandler()
	{
		if(equipButton!=null)
			equipButton.gameObject.SetActive(true);
		if(unEquipButton != null)
			unEquipButton.gameObject.SetActive(false);
		
		if(Equiped != null)
		{
			Equiped(itemName, false);
		}
	}

	void Select(bool raise = true)
	{			
		isClick = false;
		equipButton.gameObject.SetActive(false);
		unEquipButton.gameObject.SetActive(false);
			
		
		if(unlocked)
		{
			GetComponent<Image>().enabled = false;
			// This item's animation name differs from its display name by the missing space.
			if(itemName == "Kamikaze Bee")
			{
				_animator.Play("KamikazeBee", 1);
			}else{
				// The second argument plays the animation once, so its loopComplete event fires
				// when it finishes.
				_animator.Play(itemName, 1);
			}
		}else{
			GetComponent<Image>().enabled = true;
			_unityAnimator.Play(itemName);
		}

		if (raise && Selected != null) {
			Selected(itemName, categorie, index, this);
		}
	}

	void ClickHandler() {

		Select();
		// Set after Select, because Select resets it.
		isClick = true;
		SFXManager.Instance.PlaySoundTap();
	}

	protected virtual void AnimationEventHandler(string type, EventObject eventObject) {
		switch (type) {
			case EventObject.LOOP_COMPLETE:
			{
				bool isEquiped = EquipmentHandler.Instance.isEquiped(itemName);
				// "Shotgun" never shows equip buttons. For the others, the equip state decides
				// which of the two buttons appears.
				if(itemName != "Shotgun" && unlocked && isClick)
				{
					if(isEquiped)
					{
						equipButton.gameObject.SetActive(false);
						unEquipButton.gameObject.SetActive(true);
					}
					else{
						equipButton.gameObject.SetActive(true);
						unEquipButton.gameObject.SetActive(false);
					}
				}
				// The static Image comes back once the animation loop ends.
				GetComponent<Image>().enabled = true;
				break;
			}
		}
	}

	public void Clear()
	{
		if(_armatureComponent != null){
			_armatureComponent.RemoveEventListener("loopComplete", AnimationEventHandler);
		}
		GetComponent<Button>().onClick.RemoveListener (ClickHandler);
		equipButton.onClick.RemoveListener(OnEquipHandler);
		unEquipButton.onClick.RemoveListener(OnUnEquipHandler);
		// Destroy takes effect at frame end, so the static events can still be unhooked
		// afterwards.
		Destroy(gameObject);
		SlotsButton.Selected -= OnSlotSelected;
		CardEquipButton.UnEquip -= CardEquipButton_UnEquip;
	}

	void OnDestroy()
	{
		Selected -= OnSlotSelected;
		CardEquipButton.UnEquip -= CardEquipButton_UnEquip;
	}
}
