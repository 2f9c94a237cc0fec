// The shop side of the game scene (part of GameScene): ShopUI with its panels and popups, the equipment
// panel with the gift case, and the mini shop.
using System.Collections.Generic;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScene
{
    /// <summary>
    /// ShopUI (child of RootUI, active at build so its Start runs; RootUI.Initialize parks and hides it):
    /// tabs, slot list, ShopInfoPanel, BuyShopPanel, EquipmentHandler, NotEnoughCoins / PurchaseConfirm popups
    /// and the ShopTutorial.
    /// </summary>
    static ShopUI BuildShop(RootUI rootUI, Transform root)
    {
        // The shop is made with a non-null parent, so it becomes a UI child of root with a
        // RectTransform, a background Image and ShopUI, not a registered scene root. Its buttons
        // list starts empty and is replaced further down by the seven shop buttons.
        ShopUI shop = SceneKit.Popup<ShopUI>("ShopUI", root);
        Transform t = shop.transform;

        // Base gets no components of its own; only its RectTransform is handed to the shop as
        // baseImage.
        GameObject baseImage = SceneKit.UI("Base", t);
        Text title = SceneKit.Text("Title", t, "Primary Weapons");
        Text coins = SceneKit.Text("Coins", t, "0");
        Button coinPurchase = SceneKit.Button("CoinPurchase", t);
        Text potions = SceneKit.Text("Potions", t, "0");
        Button potionPurchase = SceneKit.Button("PotionPurchase", t);

        // Tabs: 0 primary weapons, 1 secondary weapons, 2 NPC characters, 3 extras. Each has an Animator
        // (states "active" / "enactive").
        string[] tabNames = { "Primary", "Secondary", "NPC", "Extras" };
        // The list order is the tab index. The same Button objects become the shop's _categories
        // and are also appended to its buttons list after Map, CoinPurchase and PotionPurchase.
        List<Button> categories = new List<Button>();
        for (int i = 0; i < tabNames.Length; i++)
        {
            // The copy matters. A lambda that captured the loop variable i would see its final
            // value, 4, on every click. With the per-iteration copy, the four tabs pass 0, 1, 2
            // and 3 to OnCategoriesClickHandler.
            int index = i;
            Button tab = SceneKit.Button(tabNames[i], t, () => shop.OnCategoriesClickHandler(index));
            tab.gameObject.AddComponent<Animator>();
            SceneKit.Text("Text", tab.transform, tabNames[i]);
            categories.Add(tab);
        }

        // Scroll View and Viewport are bare RectTransforms with no scroll or mask component added.
        // Only Content is handed to the shop, as its content field.
        GameObject scroll = SceneKit.UI("Scroll View", t);
        GameObject viewport = SceneKit.UI("Viewport", scroll.transform);
        GameObject content = SceneKit.UI("Content", viewport.transform);

        // The method group binds OnMapClick to this shop instance, which already exists from the
        // Popup call above.
        Button map = SceneKit.Button("Map", t, shop.OnMapClick);
        SceneKit.Text("Text", map.transform, "Map");

        // Slot prefab: Image + Button + Animator (locked look), an armature child, equip / unequip buttons.
        GameObject slotGo = SceneKit.UI("SlotButton", SceneKit.Prefabs, typeof(Image), typeof(Button), typeof(Animator), typeof(SlotsButton));
        // The template lives under the inactive Prefabs root, so it never runs in the hierarchy
        // itself; the shop receives it only as slotButtonRef.
        SlotsButton slotRef = slotGo.GetComponent<SlotsButton>();
        UnityArmatureComponent slotArm = SceneKit.Armature("Armature", slotGo.transform);
        Button equip = SceneKit.Button("Equip", slotGo.transform);
        Button unEquip = SceneKit.Button("UnEquip", slotGo.transform);
        // These fields are set on the template. The _shopUI reference points outside the
        // template's hierarchy, so Instantiate keeps it pointing at the scene's shop, while the
        // references to the slot's own children are remapped to each clone's.
        SceneKit.Set(slotRef, "_armatureComponent", slotArm);
        SceneKit.Set(slotRef, "_unityAnimator", slotGo.GetComponent<Animator>());
        SceneKit.Set(slotRef, "rect", slotGo.GetComponent<RectTransform>());
        SceneKit.Set(slotRef, "_shopUI", shop);
        // Equip and UnEquip get no listeners here; only their references are stored.
        SceneKit.Set(slotRef, "equipButton", equip);
        SceneKit.Set(slotRef, "unEquipButton", unEquip);

        ShopInfoPanel info = BuildShopInfoPanel(shop, t);
        BuyShopPanel buy = BuildBuyShopPanel(t);
        BuildEquipmentHandler(rootUI, t);

        // Popups inside the shop: active at build so their Start runs; ShopUI.Show hides them.
        NotEnoughCoinsPopup notEnough = SceneKit.Popup<NotEnoughCoinsPopup>("NotEnoughCoinsPopup", t);
        SceneKit.Text("Title", notEnough.transform, "Not enough coins");
        Button okay = SceneKit.Button("Okay", notEnough.transform);
        Button buyCoins = SceneKit.Button("Buy", notEnough.transform);
        SceneKit.Set(notEnough, "okay", okay);
        SceneKit.Set(notEnough, "buy", buyCoins);
        SceneKit.Set(notEnough, "shopUI", shop);
        SceneKit.Buttons(notEnough, okay, buyCoins);

        PurchaseConfirmPopup confirm = ConfirmPopup<PurchaseConfirmPopup>("PurchaseConfirmPopup", t);

        // Shop tutorial (first shop visit): step 1 is a stand-in upgrade button over the real one; the
        // Map button (actual object) stays hidden until the step is done.
        GameObject tutorialGo = SceneKit.UI("ShopTutorial", t, typeof(ShopTutorial));
        ShopTutorial tutorial = tutorialGo.GetComponent<ShopTutorial>();
        GameObject step1 = SceneKit.UI("Step1", tutorialGo.transform);
        Button tutorialUpgrade = SceneKit.Button("Upgrade", step1.transform);
        // UnityEvent listeners run in the order they were added. A click first performs the real
        // upgrade through the info panel and only then completes step 1.
        tutorialUpgrade.onClick.AddListener(info.OnUpgradeClick);
        tutorialUpgrade.onClick.AddListener(() => tutorial.CompleteStep(1));
        Text tutorialCost = SceneKit.Text("Cost", tutorialUpgrade.transform, "0");
        SceneKit.Text("Hint", step1.transform, "Upgrade your Shotgun!");
        GameObject step2 = SceneKit.UI("Step2", tutorialGo.transform);
        // Only Step1 starts visible. Step2 stays inactive until the tutorial shows it.
        step2.SetActive(false);
        // The objects list index is the step order: 0 is Step1, 1 is Step2. actualObjects holds
        // only the Map button's GameObject, not the Button component.
        SceneKit.Set(tutorial, "objects", new List<GameObject> { step1, step2 });
        SceneKit.Set(tutorial, "actualObjects", new List<GameObject> { map.gameObject });
        SceneKit.Set(tutorial, "upgradeButtonText", tutorialCost);
        tutorialGo.SetActive(false);

        // From here on the shop's fields are filled, after every object they refer to has been
        // created.
        SceneKit.Set(shop, "baseImage", baseImage.GetComponent<RectTransform>());
        SceneKit.Set(shop, "_categories", categories);
        SceneKit.Set(shop, "content", content.transform);
        SceneKit.Set(shop, "slotButtonRef", slotRef);
        SceneKit.Set(shop, "coinPurchase", coinPurchase);
        SceneKit.Set(shop, "potionPurchase", potionPurchase);
        SceneKit.Set(shop, "coinsText", coins);
        SceneKit.Set(shop, "titleText", title);
        SceneKit.Set(shop, "potionText", potions);
        SceneKit.Set(shop, "shopInfoPanel", info);
        SceneKit.Set(shop, "buyShopPanel", buy);
        SceneKit.Set(shop, "notEnoughCoins", notEnough);
        SceneKit.Set(shop, "purchaseConfirmPopup", confirm);
        SceneKit.Set(shop, "shopTutorial", tutorial);
        // The shop's buttons list ends up with seven entries: Map, CoinPurchase, PotionPurchase,
        // then the Primary, Secondary, NPC and Extras tabs.
        List<Button> shopButtons = new List<Button> { map, coinPurchase, potionPurchase };
        shopButtons.AddRange(categories);
        SceneKit.Buttons(shop, shopButtons.ToArray());
        // RootUI reaches the shop through this field.
        SceneKit.Set(rootUI, "shopUI", shop);
        return shop;
    }

    static ShopInfoPanel BuildShopInfoPanel(ShopUI shop, Transform parent)
    {
        // The ShopInfoPanel component is added with the object, so it already exists when the Buy
        // and Upgrade listeners below bind to its methods.
        GameObject go = SceneKit.UI("ShopInfoPanel", parent, typeof(ShopInfoPanel));
        ShopInfoPanel info = go.GetComponent<ShopInfoPanel>();
        Transform t = go.transform;

        UnityArmatureComponent arm = SceneKit.Armature("Armature", t);
        UnityArmatureComponent effect = SceneKit.Armature("Effect", t);
        Text title = SceneKit.Text("Title", t, "");
        Text subTitle = SceneKit.Text("SubTitle", t, "");
        Text quantityTitle = SceneKit.Text("QuantityTitle", t, "");
        Text quantity = SceneKit.Text("Quantity", t, "");
        GameObject levelBase = SceneKit.UI("LevelBase", t);
        Text level = SceneKit.Text("Level", levelBase.transform, "");
        List<Animator> slots = new List<Animator>();
        // Six level pips, Slot_1 to Slot_6, all under LevelBase. List index 0 is Slot_1.
        for (int i = 1; i <= 6; i++)
            slots.Add(SceneKit.Animator("Slot_" + i, levelBase.transform));
        Text description = SceneKit.Text("Description", t, "");

        // The Buy button is wired at creation to info.OnBuyClick. Its Title Text is kept as
        // buyTitleText, but the Upgrade button's Title at 726 is not stored anywhere.
        Button buy = SceneKit.Button("Buy", t, info.OnBuyClick);
        Text buyTitle = SceneKit.Text("Title", buy.transform, "Buy");
        Text buyCost = SceneKit.Text("Cost", buy.transform, "");
        Animator buyShining = SceneKit.Animator("Shining", buy.transform);
        Button upgrade = SceneKit.Button("Upgrade", t, info.OnUpgradeClick);
        SceneKit.Text("Title", upgrade.transform, "Upgrade");
        Text upgradeCost = SceneKit.Text("Cost", upgrade.transform, "");
        Animator upgradeShining = SceneKit.Animator("Shining", upgrade.transform);
        Text max = SceneKit.Text("Max", t, "");

        SceneKit.Set(info, "baseRect", go.GetComponent<RectTransform>());
        SceneKit.Set(info, "levelBase", levelBase.GetComponent<RectTransform>());
        SceneKit.Set(info, "titleText", title);
        SceneKit.Set(info, "subTitleText", subTitle);
        SceneKit.Set(info, "quantityTitleText", quantityTitle);
        SceneKit.Set(info, "quantityText", quantity);
        SceneKit.Set(info, "levelText", level);
        SceneKit.Set(info, "descriptionText", description);
        SceneKit.Set(info, "slots", slots);
        SceneKit.Set(info, "buyButton", buy);
        SceneKit.Set(info, "upgradeButton", upgrade);
        SceneKit.Set(info, "buyTitleText", buyTitle);
        SceneKit.Set(info, "buyCostText", buyCost);
        SceneKit.Set(info, "upgradeCostText", upgradeCost);
        SceneKit.Set(info, "maxText", max);
        SceneKit.Set(info, "buyShiningAnimation", buyShining);
        SceneKit.Set(info, "upgradeShiningAnimation", upgradeShining);
        SceneKit.Set(info, "_shopUI", shop);
        SceneKit.Set(info, "_armatureComponent", arm);
        SceneKit.Set(info, "_effectArmatureComponent", effect);
        // SceneKit.Clip returns a fresh, silent one-second clip named "purchase". The buy panel
        // below gets its own separate clip with the same name.
        SceneKit.Set(info, "purchaseSound", SceneKit.Clip("purchase"));
        return info;
    }

    /// <summary>The extras tab: one PurchaseSlot per InAppPurchase row (6).</summary>
    static BuyShopPanel BuildBuyShopPanel(Transform parent)
    {
        GameObject go = SceneKit.UI("BuyShopPanel", parent, typeof(BuyShopPanel));
        BuyShopPanel panel = go.GetComponent<BuyShopPanel>();
        GameObject content = SceneKit.UI("Content", go.transform);
        List<PurchaseSlot> slots = new List<PurchaseSlot>();
        // Six purchase buttons, Slot_1 to Slot_6, under Content. Their list order is the order
        // handed to the panel.
        for (int i = 1; i <= 6; i++)
            slots.Add(PurchaseSlotObj("Slot_" + i, content.transform));
        SceneKit.Set(panel, "baseRect", go.GetComponent<RectTransform>());
        SceneKit.Set(panel, "content", content.GetComponent<RectTransform>());
        SceneKit.Set(panel, "slots", slots);
        SceneKit.Set(panel, "purchaseSound", SceneKit.Clip("purchase"));
        return panel;
    }

    /// <summary>A purchase button: Button + PurchaseSlot, with Cost and Quantity texts.</summary>
    static PurchaseSlot PurchaseSlotObj(string name, Transform parent)
    {
        // The Button comes with the UI object; PurchaseSlot is added only after the two texts
        // exist, and its fields are then set by name.
        GameObject go = SceneKit.UI(name, parent, typeof(Button));
        Text cost = SceneKit.Text("Cost", go.transform, "");
        Text quantity = SceneKit.Text("Quantity", go.transform, "");
        PurchaseSlot slot = go.AddComponent<PurchaseSlot>();
        SceneKit.Set(slot, "button", go.GetComponent<Button>());
        SceneKit.Set(slot, "costText", cost);
        SceneKit.Set(slot, "quantityText", quantity);
        return slot;
    }

    /// <summary>
    /// The equipment panel (inside the shop): equipped cards list, the timed briefcase and the gift case.
    /// </summary>
    static void BuildEquipmentHandler(RootUI rootUI, Transform parent)
    {
        // The EquipmentHandler component is not added here. It is added further down, once the
        // briefcase and gift it refers to have been built.
        GameObject go = SceneKit.UI("EquipmentHandler", parent);
        Transform t = go.transform;
        GameObject scroll = SceneKit.UI("Scroll View", t);
        GameObject viewport = SceneKit.UI("Viewport", scroll.transform);
        GameObject content = SceneKit.UI("Content", viewport.transform);

        // The briefcase is a Button with an armature and a Timer text. Its click cannot be wired
        // to Claim until the handler exists, which is why that listener is added last.
        Button briefcase = SceneKit.Button("BrifcaseHolder", t);
        UnityArmatureComponent briefcaseArm = SceneKit.Armature("Armature", briefcase.transform);
        Text timer = SceneKit.Text("Timer", briefcase.transform, "");

        // Equip card prefab: Button + Animator + CardEquipButton; its click removes the card (Remove).
        GameObject card = SceneKit.UI("EquipButton", SceneKit.Prefabs, typeof(Button), typeof(Animator), typeof(CardEquipButton));
        Button cardButton = card.GetComponent<Button>();
        CardEquipButton cardEquip = card.GetComponent<CardEquipButton>();
        // Instantiate re-points listeners aimed at the prefab's own components to the clone's.
        cardButton.onClick.AddListener(cardEquip.Remove);

        NotificationGift gift = BuildNotificationGift(t);

        // Added last: its Awake reads briefcaseButton.
        EquipmentHandler handler = go.AddComponent<EquipmentHandler>();
        SceneKit.Set(handler, "rectTransform", go.GetComponent<RectTransform>());
        SceneKit.Set(handler, "content", content.GetComponent<RectTransform>());
        // The handler gets the template's Button rather than its CardEquipButton. The template
        // itself sits under the inactive Prefabs root.
        SceneKit.Set(handler, "equipButton", cardButton);
        SceneKit.Set(handler, "briefcaseButton", briefcase);
        // The equipped-items list starts empty.
        SceneKit.Set(handler, "equipedItems", new List<string>());
        SceneKit.Set(handler, "_armatureComponent", briefcaseArm);
        SceneKit.Set(handler, "timerText", timer);
        SceneKit.Set(handler, "notificationGift", gift);
        SceneKit.Set(handler, "rootUI", rootUI);
        briefcase.onClick.AddListener(handler.Claim);
    }

    /// <summary>The gift case: background Image, case armature, two flip cards (coins, ad) and a close button.</summary>
    static NotificationGift BuildNotificationGift(Transform parent)
    {
        GameObject go = SceneKit.UI("NotificationGift", parent, typeof(Image), typeof(NotificationGift));
        NotificationGift gift = go.GetComponent<NotificationGift>();
        UnityArmatureComponent caseArm = SceneKit.Armature("Case", go.transform);
        List<GameObject> cards = new List<GameObject>();
        for (int i = 1; i <= 2; i++)
        {
            // Each flip card is a Button with an Armature and a Text child. No listener is
            // attached here, and cardFlipObjects stores the GameObjects in order Card_1, Card_2.
            Button c = SceneKit.Button("Card_" + i, go.transform);
            SceneKit.Armature("Armature", c.transform);
            SceneKit.Text("Text", c.transform, "");
            cards.Add(c.gameObject);
        }
        // Close is bound to this gift instance's Close method. The gift component already exists
        // from the UI call above.
        Button close = SceneKit.Button("Close", go.transform, gift.Close);
        SceneKit.Set(gift, "_armatureComponent", caseArm);
        SceneKit.Set(gift, "image", go.GetComponent<Image>());
        // cardFlipObjects is assigned directly rather than through SceneKit.Set, so it must be a
        // field the code can reach.
        gift.cardFlipObjects = cards;
        SceneKit.Set(gift, "closeButton", close);
        return gift;
    }

    /// <summary>MiniShopUI (child of RootUI): three potion packs, opened from ContinueUI.</summary>
    static void BuildMiniShop(RootUI rootUI, Transform root)
    {
        // The mini shop is a child of root like the ShopUI. Its three slots come from the same
        // PurchaseSlotObj helper the extras tab uses.
        MiniShopUI mini = SceneKit.Popup<MiniShopUI>("MiniShopUI", root);
        SceneKit.Text("Title", mini.transform, "Potions");
        GameObject slotsGo = SceneKit.UI("Slots", mini.transform);
        List<PurchaseSlot> slots = new List<PurchaseSlot>();
        for (int i = 1; i <= 3; i++)
            slots.Add(PurchaseSlotObj("Slot_" + i, slotsGo.transform));
        Button close = SceneKit.Button("Close", mini.transform, mini.Closepopup);
        SceneKit.Set(mini, "slots", slots);
        // The popup's buttons list holds only Close; the three purchase slots' Buttons are not
        // part of it.
        SceneKit.Buttons(mini, close);
        SceneKit.Set(rootUI, "miniShopUI", mini);
    }
}
