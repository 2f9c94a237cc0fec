/*
 * Drives the shop's item detail panel. When a slot button raises its Selected event, the panel
 * stores the item's name and category, plays the matching armature animation, and fills in titles,
 * costs, level pips and the buy/upgrade buttons from WeaponsManager or NPCManager data. Buy and
 * upgrade clicks are routed by the stored category to routines that check GameData coins, deduct
 * the cost, change the item, and redraw through ShowInfo and DisplayButton. When coins fall short,
 * those routines raise NotEnoghCoins with a reason key instead. The weapon routines also read the
 * buy label's text back as state, so the label set on selection decides which branch a later click
 * takes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using DragonBones;

/// <summary>
/// Handlers receive a short key naming the action that lacked coins, such as "weapon_purchase" or
/// "npc_upgrade".
/// </summary>
public delegate void ShopInfoPanelEvent(string errorMsg);

public class ShopInfoPanel : MonoBehaviour {
    /// <summary>
    /// Selects which of the buy and upgrade buttons DisplayButton shows, and where it slides them.
    /// </summary>
    public enum ButtonState {
        OnlyBuy,
        OnlyUpgrade,
        Both,
        None
    }

    [SerializeField]
    private RectTransform baseRect;
    [SerializeField]
    private RectTransform levelBase;
    [SerializeField]
    protected Text titleText;
    [SerializeField]
    protected Text subTitleText;
    [SerializeField]
    protected Text quantityTitleText;
    [SerializeField]
    protected Text quantityText;
    [SerializeField]
    protected Text levelText;
    [SerializeField]
    protected Text descriptionText;
    [SerializeField]
    protected List<Animator> slots;
    [SerializeField]
    protected Button buyButton;
    [SerializeField]
    protected Button upgradeButton;
    [SerializeField]
    protected Text buyTitleText;
    [SerializeField]
    protected Text buyCostText;
    [SerializeField]
    protected Text upgradeCostText;
    [SerializeField]
    protected Text maxText;
    [SerializeField]
    private Animator buyShiningAnimation;
    [SerializeField]
    private Animator upgradeShiningAnimation;

    /// <summary>
    /// Category of the selected item: 0 and 1 are weapons, 2 NPCs, 3 extras. Both click handlers
    /// switch on it, so they act on the last selected item.
    /// </summary>
    private int _categorie;
    private string _itemName;

    [SerializeField]
    private ShopUI _shopUI;

    [SerializeField]
    private DragonBones.Animation animator;

    [SerializeField]
    private DragonBones.Animation effectAnimator;

    /// <summary>
    /// Static, so subscribers hear it from every panel instance. It is raised only when the current
    /// coin total is below the required cost.
    /// </summary>
    public static event ShopInfoPanelEvent NotEnoghCoins;

    //DRAGONBONES
    [SerializeField]
    private UnityArmatureComponent _armatureComponent;
    [SerializeField]
    private UnityArmatureComponent _effectArmatureComponent;

    /// <summary>
    /// Subscribes to the static SlotsButton.Selected event. OnDestroy removes the handler through
    /// RemoveEvent.
    /// </summary>
    void Awake() {
        SlotsButton.Selected += OnSlotSelected;
    }

    /// <summary>
    /// Reading returns the GameObject's active flag, but writing only tweens baseRect's scale
    /// (showing after a 0.1 s delay), so setting false shrinks the panel to zero without
    /// deactivating it and the getter's result does not change.
    /// </summary>
    public bool Activate {
        get {
            return gameObject.activeSelf;
        }
        set {
            if (value) {
                if (baseRect != null) {
                    baseRect.DOScale(1f, 0.25f).SetEase(Ease.InOutExpo).SetDelay(0.1f);
                }
            }
            else {
                if (baseRect != null) {
                    baseRect.DOScale(0f, 0.25f).SetEase(Ease.InOutExpo);
                }
            }
        }
    }

    private SlotsButton slot;

    /// <summary>
    /// Runs on every slot selection. If the DragonBones animation handles were not assigned in the
    /// inspector, they are taken from the armature components on the first call. At that point the
    /// effect armature is hidden, so the upgrade burst appears only once PlayEffectUpgrade turns it
    /// on.
    /// </summary>
    void OnSlotSelected(string itemName, int categorie, int index, SlotsButton slot) {
        // Clears any "Maximum" note left by the previous item before DisplayButton decides again.
        maxText.text = string.Empty;
        if(animator == null) {
            animator = _armatureComponent.armature.animation;
        }

        if (effectAnimator == null) {
            effectAnimator = _effectArmatureComponent.armature.animation;
            _effectArmatureComponent.gameObject.SetActive(false);
        }

        // Kept so a later unlock can notify this slot through OnItemUnlocked; it stays null until
        // a selection arrives.
        this.slot = slot;

        _categorie = categorie;
        _itemName = itemName;

        // The armature needs an animation whose name matches the item name exactly.
        animator.Play(_itemName);

        switch (categorie) {
            case 0: //Shop Weapons Primary
            case 1: //Shop Weapons Secondary
            bool isUnlocked = false;
            Weapon w = WeaponsManager.Instance.GetWeaponByName(itemName);
            isUnlocked = WeaponsManager.Instance.isUnlocked(w.Name);
            string quantityText = w.Count.ToString();
            // Id 1 marks the weapon whose buy action enlarges the clip; for it, ShowInfo shows the
            // quiver count instead of the ammo count.
            if (w.Id == 1) {
                buyTitleText.text = "Bigger Clip";
            }
            else {
                if (isUnlocked) {
                    buyTitleText.text = "Buy";
                }
                else {
                    buyTitleText.text = "Unlock";
                }
            }
            // A locked weapon only offers its unlock price; upgradeCostText is set to "0" while
            // the upgrade button stays hidden.
            if (!isUnlocked) {
                buyCostText.text = w.BuyCost.ToString();
                upgradeCostText.text = "0";
                DisplayButton(ButtonState.OnlyBuy, w.BuyCost);
            }
            else {
                buyCostText.text = w.RequiredCoinsForAmmoCountChange.ToString();
                upgradeCostText.text = w.RequiredCoinsForLevelupgrade.ToString();
                // The state comes from the ammo cost text and CanUpgradeLevel: "0" with no level
                // room gives None, "0" with room gives OnlyUpgrade, a nonzero cost without room
                // gives OnlyBuy, and anything else gives Both. For example, an ammo cost of 50
                // with CanUpgradeLevel false gives OnlyBuy.
                ButtonState bs = ButtonState.Both;
                if (buyCostText.text == "0" && !w.CanUpgradeLevel) {
                    bs = ButtonState.None;
                }
                else if (buyCostText.text == "0" && w.CanUpgradeLevel) {
                    bs = ButtonState.OnlyUpgrade;
                }
                else if(buyCostText.text != "0" && !w.CanUpgradeLevel) {
                    bs = ButtonState.OnlyBuy;
                }

                // When CanUpgradeCount is true the ammo count can still grow and the cost stays.
                // When it is false, the title and cost are blanked and DisplayButton receives
                // true, which shows "Maximum" and makes a visible buy button non-interactable.
                bool disablePurchase = w.CanUpgradeCount;
                if (disablePurchase) {
                    buyCostText.text = w.RequiredCoinsForAmmoCountChange.ToString();
                } else {
                    buyTitleText.text = string.Empty;
                    buyCostText.text = string.Empty;
                }
                DisplayButton(bs, w.RequiredCoinsForAmmoCountChange, w.RequiredCoinsForLevelupgrade, !disablePurchase);
            }
            // The quantity passed here is the local count string, not the field of the same name.
            ShowInfo(categorie, itemName, w.SubTitle, quantityText, w.CurrentLevel, w.Description);
            break;
            case 2: //Shop NPCs
            bool isNpcUnlocked = false;
            NPCCharacter npc = NPCManager.Instance.GetNpcCharacterByName(itemName);
            isNpcUnlocked = NPCManager.Instance.isUnlocked(itemName);
            if (isNpcUnlocked) {
                // NPC levels run from 0 to 5 and are shown as 1 to 6. Below 5 the BuyCost is
                // charged again for each upgrade.
                if (npc.Level < 5) {
                    DisplayButton(ButtonState.OnlyUpgrade, 0, npc.BuyCost);
                    upgradeCostText.text = npc.BuyCost.ToString();
                }
                else {
                    upgradeCostText.text = "0";
                    DisplayButton(ButtonState.None);
                }
            }
            else {
                buyTitleText.text = "Unlock";
                buyCostText.text = npc.BuyCost.ToString();
                DisplayButton(ButtonState.OnlyBuy, npc.BuyCost);
            }
            // The literal "NPC" as the quantity tells ShowInfo to center the level block and blank
            // the quantity labels.
            ShowInfo(categorie, itemName, npc.SubTitle, "NPC", npc.Level, npc.Description);
            break;
            case 3: //Extras
            break;
        }
    }

    /// <summary>
    /// Fills the text fields, slides the level block to x 0 for NPCs or x 142 otherwise, and lights
    /// level+1 upgrade pips. For example, with level 2 and six slots, slots 0 to 2 play the enabled
    /// state and slots 3 to 5 the disabled one. Weapon quantity is looked up by the stored
    /// _itemName rather than title, so _itemName must be set before calling.
    /// </summary>
    private void ShowInfo(int categorie, string title, string subTitle, string quantity, int level, string description) {
        titleText.text = title;
        subTitleText.text = subTitle;
        if (quantity == "NPC") {
            levelBase.DOAnchorPos(new Vector2(0, -15), 0.25f);
        }
        else {
            levelBase.DOAnchorPos(new Vector2(142f, -15), 0.25f);
        }
        // Levels are zero-based, so level 0 shows as "Level: 1".
        levelText.text = "Level: " + (level + 1);
        descriptionText.text = description;

        if (categorie == 0 || categorie == 1) {
            Weapon w = WeaponsManager.Instance.GetWeaponByName(_itemName);
            if (w.Id == 1) {
                quantityTitleText.text = "Quiver count";
                quantityText.text = w.TotalQuever.ToString();
            }
            else {
                quantityTitleText.text = "Quantity";
                quantityText.text = quantity;
            }
        }
        else {
            quantityTitleText.text = string.Empty;
            quantityText.text = string.Empty;
        }

        for (int i = 0; i < slots.Count; i++) {
            if (i <= level) {
                slots[i].Play("upgrade_slot_enabled");
            }
            else {
                slots[i].Play("upgrade_slot_disabled");
            }
        }
    }

    /// <summary>
    /// Wired as the buy button's callback; it routes by _categorie, so it acts on whichever item
    /// was selected last.
    /// </summary>
    public void OnBuyClick() {
        SFXManager.Instance.PlaySoundTap();
        switch (_categorie) {
            case 0:
            case 1:
            PurchaseWeapon();
            break;
            case 2:
            PurchaseNPC();
            break;
            case 3:
            PurchaseExtra();
            break;
        }
    }

    /// <summary>
    /// Punches the item armature's scale: the vector is added to the current scale and springs back
    /// over 0.2 s, with 10 vibrations and elasticity 1.
    /// </summary>
    private void PlayEffect() {
        _armatureComponent.gameObject.transform.DOPunchScale(new Vector3(120, 120), 0.2f, 10, 1);
    }

    [SerializeField]
    private AudioClip purchaseSound;

    /// <summary>
    /// Shows the effect armature and plays its animation once (play times 1). It then plays the
    /// purchase sound if one is assigned, and gives the item armature the same punch as PlayEffect.
    /// </summary>
    private void PlayEffectUpgrade() {
        _effectArmatureComponent.gameObject.SetActive(true);
        effectAnimator.Play("animtion0", 1);
        if (purchaseSound != null) {
            SFXManager.Instance.PlaySound(purchaseSound);
        }
        _armatureComponent.gameObject.transform.DOPunchScale(new Vector3(120, 120), 0.2f, 10, 1);
    }

    /// <summary>
    /// The buy label's text picks the action. "Unlock" pays BuyCost and unlocks the weapon; any
    /// label other than "Max" pays the ammo cost and calls UpdateCount; "Max" does nothing. After
    /// an unlock, DisplayButton is called without the fourth argument, so no "Maximum" note appears
    /// then.
    /// </summary>
    private void PurchaseWeapon() {
        Weapon w = WeaponsManager.Instance.GetWeaponByName(_itemName);
        if (buyTitleText.text == "Unlock") {
            // A cost equal to the balance is accepted and leaves zero coins.
            if (w.BuyCost <= GameData.Instance.Coins) {
                GameData.Instance.Coins -= w.BuyCost;
                WeaponsManager.Instance.UnlockWeapons(w, true);
                buyTitleText.text = "Buy";
                ShowInfo(_categorie, _itemName, w.SubTitle, w.Count.ToString(), w.CurrentLevel, w.Description);
                PlayEffect();
                buyCostText.text = w.RequiredCoinsForAmmoCountChange.ToString();
                upgradeCostText.text = w.RequiredCoinsForLevelupgrade.ToString();

                if(slot != null) {
                    slot.OnItemUnlocked();
                }

                ButtonState bs = ButtonState.Both;
                if (buyCostText.text == "0" && !w.CanUpgradeLevel) {
                    bs = ButtonState.None;
                }
                else if (buyCostText.text == "0" && w.CanUpgradeLevel) {
                    bs = ButtonState.OnlyUpgrade;
                }
                else if (buyCostText.text != "0" && !w.CanUpgradeLevel) {
                    bs = ButtonState.OnlyBuy;
                }
                DisplayButton(bs, w.RequiredCoinsForAmmoCountChange, w.RequiredCoinsForLevelupgrade);
            }
            else {
                if (NotEnoghCoins != null) {
                    NotEnoghCoins("weapon_purchase");
                }
            }
        }
        else if (buyTitleText.text != "Max") {
            if (w.RequiredCoinsForAmmoCountChange <= GameData.Instance.Coins) {
                GameData.Instance.Coins -= w.RequiredCoinsForAmmoCountChange;
                w.UpdateCount();
                bool showShinning = true;
                if (w.Id == 1) {
                    // For the clip weapon, an ammo cost of 0 after the update means no larger clip
                    // remains. The label becomes "Max", so later buy clicks skip both branches.
                    if (w.RequiredCoinsForAmmoCountChange == 0) {
                        buyTitleText.text = "Max";
                        showShinning = false;
                    }
                    else {
                        buyTitleText.text = "Bigger Clip";
                    }
                }
                else {
                    buyTitleText.text = "Buy";
                }
                buyCostText.text = w.RequiredCoinsForAmmoCountChange.ToString();

                ButtonState bs = ButtonState.Both;
                if (buyCostText.text == "0" && !w.CanUpgradeLevel) {
                    bs = ButtonState.None;
                }
                else if (buyCostText.text == "0" && w.CanUpgradeLevel) {
                    bs = ButtonState.OnlyUpgrade;
                }
                else if (buyCostText.text != "0" && !w.CanUpgradeLevel) {
                    bs = ButtonState.OnlyBuy;
                }

                bool disablePurchase = w.CanUpgradeCount;
                if (disablePurchase) {
                    buyCostText.text = w.RequiredCoinsForAmmoCountChange.ToString();
                } else {
                    buyTitleText.text = string.Empty;
                    buyCostText.text = string.Empty;
                }
                DisplayButton(bs, w.RequiredCoinsForAmmoCountChange, w.RequiredCoinsForLevelupgrade, !disablePurchase);
                // ShowInfo runs last, so the displayed count and level pips reflect UpdateCount.
                ShowInfo(_categorie, _itemName, w.SubTitle, w.Count.ToString(), w.CurrentLevel, w.Description);
            }
            else {
                if (NotEnoghCoins != null) {
                    NotEnoghCoins("weapon_purchase");
                }
            }
        }
    }

    /// <summary>
    /// Unlocks the NPC at BuyCost and calls ParseData(1) on the manager. It then switches to the
    /// upgrade button priced at that same BuyCost, matching what OnSlotSelected shows for an
    /// unlocked NPC below level 5.
    /// </summary>
    private void PurchaseNPC() {
        NPCCharacter npc = NPCManager.Instance.GetNpcCharacterByName(_itemName);
        if (npc.BuyCost <= GameData.Instance.Coins) {
            GameData.Instance.Coins -= npc.BuyCost;
            NPCManager.Instance.UnlockNPC(_itemName, true);
            NPCManager.Instance.ParseData(1);
            if(slot != null) {
                slot.OnItemUnlocked();
            }
            PlayEffect();
            upgradeCostText.text = npc.BuyCost.ToString();
            DisplayButton(ButtonState.OnlyUpgrade, 0, npc.BuyCost);
        }
        else {
            if (NotEnoghCoins != null) {
                NotEnoghCoins("npc_purchase");
            }
        }
    }

    private void PurchaseExtra() {

    }

    /// <summary>
    /// Wired as the upgrade button's callback; like OnBuyClick, it routes by the category stored on
    /// selection.
    /// </summary>
    public void OnUpgradeClick() {
        SFXManager.Instance.PlaySoundTap();
        switch (_categorie) {
            case 0:
            case 1:
            UpgradeWeapon();
            break;
            case 2:
            UpgradeNPC();
            break;
            case 3:
            UpgradeExtra();
            break;
        }
    }

    /// <summary>
    /// Pays RequiredCoinsForLevelupgrade, raises CurrentLevel and redraws. upgradeCostText is read
    /// after the increment, so it shows the next level's price.
    /// </summary>
    private void UpgradeWeapon() {
        Weapon w = WeaponsManager.Instance.GetWeaponByName(_itemName);
        if (w.RequiredCoinsForLevelupgrade <= GameData.Instance.Coins) {
            GameData.Instance.Coins -= w.RequiredCoinsForLevelupgrade;
            w.CurrentLevel++;
            PlayEffectUpgrade();
            string count = w.Count.ToString();
            if (w.Id == 1) {
                count = "∞";
            }
            upgradeCostText.text = w.RequiredCoinsForLevelupgrade.ToString();
            ShowInfo(_categorie, _itemName, w.SubTitle, count, w.CurrentLevel, w.Description);
            ButtonState bs = ButtonState.Both;
            // buyCostText may be blank when the ammo count is maxed, so the ammo cost of the new
            // level is put back before the test and blanked again at the end.
            buyCostText.text = w.RequiredCoinsForAmmoCountChange.ToString();
            if (buyCostText.text == "0" && !w.CanUpgradeLevel) {
                bs = ButtonState.None;
            }
            else if (buyCostText.text == "0" && w.CanUpgradeLevel) {
                bs = ButtonState.OnlyUpgrade;
            }
            else if (buyCostText.text != "0" && !w.CanUpgradeLevel) {
                bs = ButtonState.OnlyBuy;
            }
            // The buy cost is parsed back from the label; if parsing fails, buyCost is 0, which
            // keeps the buy shine off.
            int buyCost;
            int.TryParse(buyCostText.text, out buyCost);
            DisplayButton(bs, buyCost, w.RequiredCoinsForLevelupgrade, !w.CanUpgradeCount);
        }
        else {
            if (NotEnoghCoins != null) {
                NotEnoghCoins("weapon_upgrade");
            }
        }
        // This runs on both success and failure; a maxed ammo count keeps the label blank.
        buyCostText.text = w.CanUpgradeCount ? w.RequiredCoinsForAmmoCountChange.ToString() : string.Empty;
    }

    /// <summary>
    /// Charges BuyCost for each level and raises Level. When Level reaches 5, the upgrade cost
    /// shows "0" and both buttons are hidden. For example, a successful upgrade at Level 4 gives
    /// Level 5 and ButtonState.None.
    /// </summary>
    private void UpgradeNPC() {
        NPCCharacter npc = NPCManager.Instance.GetNpcCharacterByName(_itemName);
        if (npc.BuyCost <= GameData.Instance.Coins) {
            GameData.Instance.Coins -= npc.BuyCost;
            npc.Level++;
            PlayEffectUpgrade();
            // Runs before ShowInfo, in the same order PurchaseNPC uses after an unlock.
            NPCManager.Instance.ParseData(1);
            ShowInfo(_categorie, _itemName, npc.SubTitle, "NPC", npc.Level, npc.Description);
            if (npc.Level < 5) {
                DisplayButton(ButtonState.OnlyUpgrade, 0, npc.BuyCost);
                upgradeCostText.text = npc.BuyCost.ToString();
            }
            else {
                upgradeCostText.text = "0";
                DisplayButton(ButtonState.None);
            }
        }
        else {
            if (NotEnoghCoins != null) {
                NotEnoghCoins("npc_upgrade");
            }
        }
    }

    /// <summary>
    /// Turns off both shine effects and sets the "Maximum" note from disablePurchase, then places
    /// the buttons. A lone visible button slides to x 0, paired buttons sit at x -147 and 147, and
    /// hidden buttons still move to their paired spots. A shine plays only when its cost is above 0
    /// and affordable; for example, a cost of 200 with 150 coins shows the button without a shine.
    /// </summary>
    private void DisplayButton(ButtonState buttonState, int buyCost = 0, int upgradeCost = 0, bool disablePurchase = false) {
        buyShiningAnimation.gameObject.SetActive(false);
        upgradeShiningAnimation.gameObject.SetActive(false);

        if (disablePurchase) {
            maxText.text = "Maximum";
        } else {
            maxText.text = string.Empty;
        }
        switch (buttonState) {
            // Both buttons are deactivated here, so neither click handler can fire until another
            // state is shown.
            case ButtonState.None:
            buyButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-147f, -207), 0.25f);
            upgradeButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(147f, -207), 0.25f);
            buyButton.gameObject.SetActive(false);
            upgradeButton.gameObject.SetActive(false);
            break;
            case ButtonState.OnlyBuy:
            buyButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0f, -207), 0.25f);
            upgradeButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(147f, -207), 0.25f);
            buyButton.gameObject.SetActive(true);
            upgradeButton.gameObject.SetActive(false);
            // Buy is disabled only at the maximum; an unaffordable cost keeps it clickable so the
            // not-enough-coins event can fire.
            if (disablePurchase) {
                buyButton.interactable = false;
            } else {
                buyButton.interactable = true;
                if (buyCost > 0 && buyCost <= GameData.Instance.Coins && !disablePurchase) {
                    buyShiningAnimation.gameObject.SetActive(true);
                }
            }
            break;
            // The buy button's interactable flag is left as it was, since the button is hidden in
            // this state.
            case ButtonState.OnlyUpgrade:
            buyButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-147f, -207), 0.25f);
            upgradeButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0f, -207), 0.25f);
            buyButton.gameObject.SetActive(false);
            upgradeButton.gameObject.SetActive(true);
            if (upgradeCost > 0 && upgradeCost <= GameData.Instance.Coins) {
                upgradeShiningAnimation.gameObject.SetActive(true);
            }
            break;
            case ButtonState.Both:
            buyButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-147f, -207), 0.25f);
            upgradeButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(147f, -207), 0.25f);
            buyButton.gameObject.SetActive(true);
            upgradeButton.gameObject.SetActive(true);
            if (disablePurchase) {
                buyButton.interactable = false;
            } else {
                buyButton.interactable = true;
                if (buyCost > 0 && buyCost <= GameData.Instance.Coins && !disablePurchase) {
                    buyShiningAnimation.gameObject.SetActive(true);
                }
            }
            if (upgradeCost > 0 && upgradeCost <= GameData.Instance.Coins) {
                upgradeShiningAnimation.gameObject.SetActive(true);
            }
            break;
        }
    }

    private void UpgradeExtra() {

    }

    private void RemoveEvent() {
        SlotsButton.Selected -= OnSlotSelected;
    }

    /// <summary>
    /// Unsubscribing here keeps the static Selected event from calling into a destroyed panel.
    /// </summary>
    void OnDestroy() {
        RemoveEvent();
    }
}
