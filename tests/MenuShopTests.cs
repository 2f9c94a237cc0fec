/*
 * Drives the main menu, level map and shop through a Session and checks the screens against the
 * database and GameData, then tests Weapon's price rules on their own. Prepared builds a data
 * folder once: it marks levels cleared, sets the coins and the shop tutorial flag, and runs extra
 * SQL. MapSession and ShopSession open that folder and walk from the main menu to the map or the
 * shop. Several tests open a second session on the same folder to check what was saved.
 */
using System.Collections.Generic;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>
/// The main menu's sound toggles, the way from the menu on, the level map, the shop with its tutorial,
/// the loadout and the store purchases, driven through the player; then the price rules.
/// </summary>
public class MenuShopTests
{
    const string Map = "RootUI/LevelSelection";
    const string World = Map + "/Scroll View/Viewport/Content/World";
    const string Shop = "RootUI/ShopUI";
    const string Slots = Shop + "/Scroll View/Viewport/Content";
    const string Cards = Shop + "/EquipmentHandler/Scroll View/Viewport/Content";
    const string Info = Shop + "/ShopInfoPanel";

    /// <summary>A data folder where levels 1..cleared were won (stars 3, 2), with that many coins, then changed.</summary>
    static string Prepared(int cleared, int coins, int shopTutorial = -1, System.Action<Session> change = null)
    {
        return Session.Prepared(s =>
        {
            // Level id gets 4 - id stars: level 1 three and level 2 two.
            for (int id = 1; id <= cleared; id++)
                NodesManager.Instance.UpdateNode(id, true, 4 - id);
            GameData.Instance.Coins = coins;
            // A negative value leaves the key unset, which the first-visit test relies on to show
            // the shop tutorial.
            if (shopTutorial >= 0)
                PlayerPrefs.SetInt("ShopTutorial", shopTutorial);
            if (change != null)
                change(s);
        });
    }

    static Session MapSession(string data)
    {
        var s = new Session(data).ToMenu();
        s.Run("click RootUI/MainMenu/Start", "wait 2");
        return s;
    }

    /// <summary>The shop, opened by the level map's button (shown from user level 3).</summary>
    static Session ShopSession(string data)
    {
        var s = MapSession(data);
        s.Run("click " + Map + "/Shop", "wait 1");
        return s;
    }

    /// <summary>Selects the slot and clicks Buy (unlock, ammo or clip); then its Equip button if asked.</summary>
    static void Buy(Session s, string item, bool equip = false)
    {
        // The slot is selected first, then the info panel's Buy is clicked. Equip, a child of the
        // slot, is shown only once the item is owned.
        s.Run("click " + Slots + "/" + item, "wait 1.5", "click " + Info + "/Buy", "wait 1.5");
        if (equip)
            s.Run("click " + Slots + "/" + item + "/Equip", "wait 1");
    }

    static string State(Session s, string path) { return s.Get<Animator>(path).currentState; }

    static string Armature(Session s, string node)
    {
        // The node's DragonBones armature reports its state through the last played animation,
        // such as Played, Unlocked or Locked.
        return s.Get<UnityArmatureComponent>(World + "/" + node + "/Armature").animation.lastAnimationName;
    }

    static List<string> Children(Session s, string path)
    {
        var names = new List<string>();
        // Children come in hierarchy order, so list comparisons check the order of slots and cards
        // as well.
        foreach (Transform child in s.Find(path).transform)
            names.Add(child.name);
        return names;
    }

    [Fact]
    public void MenuTogglesSaveAndMuteTheSoundAndARestartShowsThem()
    {
        string data;
        using (var s = new Session())
        {
            data = s.Data;
            // The two menu toggles mute both audio sources and write False to GameSettings' music
            // and sfx columns.
            s.ToMenu().Run("click RootUI/MainMenu/Music", "click RootUI/MainMenu/Sfx");
            Assert.True(s.Get<AudioSource>("SoundManager").mute);
            Assert.True(s.Get<AudioSource>("SFXManager").mute);
            Assert.Equal("False/False", Session.Value("music || '/' || sfx", "GameSettings"));
        }
        using (var s = new Session(data))
        {
            // The show command lists each toggle with its state; after the restart both read off
            // and the music is still muted.
            string menu = s.ToMenu().Run("show");
            Assert.Contains("toggle RootUI/MainMenu/Music [off]", menu);
            Assert.Contains("toggle RootUI/MainMenu/Sfx [off]", menu);
            Assert.True(s.Get<AudioSource>("SoundManager").mute);
            // Turning sfx back on unmutes its source and writes True.
            s.Run("click RootUI/MainMenu/Sfx");
            Assert.False(s.Get<AudioSource>("SFXManager").mute);
            Assert.Equal("True", Session.Value("sfx", "GameSettings"));
        }
    }

    [Fact]
    public void StartOpensTheMapOnceLevelOneIsClearedAndTheShopWhileItsTutorialIsPending()
    {
        // With level 1 cleared, Start opens the map and no round starts.
        using (var s = MapSession(Prepared(1, 1000)))
        {
            Assert.True(s.Find(Map).activeInHierarchy);
            Assert.False(s.Find(Shop).activeInHierarchy);
            Assert.Null(Object.FindObjectOfType(typeof(MainChar)));
        }
        // A shop tutorial flag of 0 is pending, so Start on a two-level save goes straight to the
        // shop with its tutorial.
        using (var s = MapSession(Prepared(2, 1000, 0)))
        {
            Assert.True(s.Find(Shop + "/ShopTutorial").activeInHierarchy);
            Assert.False(s.Find(Map).activeInHierarchy);
        }
    }

    [Fact]
    public void LevelMapShowsEachNodeAndStartsOnlyAnUnlockedLevel()
    {
        using (var s = MapSession(Prepared(1, 1234)))
        {
            // Node 1 is played with three stars, node 2 is unlocked and unplayed with no stars,
            // and node 3 is still locked.
            Assert.Equal("Played", Armature(s, "Node_1"));
            Assert.Equal("animated_3", State(s, World + "/Node_1/start_rating"));
            Assert.Equal("Shotgun", State(s, World + "/Node_1/icon_1"));
            Assert.Equal("Unlocked", Armature(s, "Node_2"));
            Assert.Equal("none", State(s, World + "/Node_2/start_rating"));
            Assert.Equal("Crate", State(s, World + "/Node_2/icon_1"));
            Assert.Equal("Locked", Armature(s, "Node_3"));
            Assert.Equal("1234", s.Text(Map + "/Coins"));
            // Potions show 5, the new game's stock.
            Assert.Equal("5", s.Text(Map + "/Potions"));

            // Next and previous scroll the map by three nodes.
            RectTransform content = s.Get<RectTransform>(Map + "/Scroll View/Viewport/Content");
            s.Run("click " + Map + "/Next", "wait 1");
            // Three nodes move the content 1350 units, 450 each; Previous brings it back to 0.
            Assert.Equal(-1350f, content.anchoredPosition.x);
            Assert.True(s.Get<Button>(Map + "/Previous").interactable);
            s.Run("click " + Map + "/Previous", "wait 1");
            Assert.Equal(0f, content.anchoredPosition.x);

            // A locked node does nothing, nor does level 1 while the user level is 2.
            RootUI.selectedLevel = 1;
            // Neither click starts a round: the map stays up and no hero exists.
            s.Run("click " + World + "/Node_3/Text", "click " + World + "/Node_1/Text", "wait 1");
            Assert.True(s.Find(Map).activeInHierarchy);
            Assert.Null(Object.FindObjectOfType(typeof(MainChar)));

            // Node 2 sets selectedLevel to 2, hides the map and starts the round.
            s.Run("click " + World + "/Node_2/Text", "wait 2");
            Assert.Equal(2, RootUI.selectedLevel);
            Assert.False(s.Find(Map).activeInHierarchy);
            Assert.NotNull(Object.FindObjectOfType(typeof(MainChar)));
        }
    }

    [Fact]
    public void ShopUnlocksBuysAndUpgradesForCoinsAndARestartKeepsThem()
    {
        // The tutorial flag of 1 marks the tutorial done, so the shop opens without it.
        string data = Prepared(2, 6000, 1);
        using (var s = MapSession(data))
        {
            // The map is scrolled before the shop opens; its map button comes back to it so.
            s.Run("click " + Map + "/Next", "wait 1", "click " + Map + "/Shop", "wait 1");
            // The shop opens on primary weapons, and the slots keep this order.
            Assert.Equal("Primary Weapons", s.Text(Shop + "/Title"));
            Assert.Equal(new List<string> { "Shotgun", "Mp5", "M29", "Handgun" }, Children(s, Slots));

            // Unlocking the Bee costs 1000; once it is owned, its Equip button shows.
            s.Run("click " + Shop + "/Secondary", "wait 1", "click " + Slots + "/Kamikaze Bee", "wait 1.5");
            Assert.Equal("Unlock", s.Text(Info + "/Buy/Title"));
            Assert.Equal("1000", s.Text(Info + "/Buy/Cost"));
            Buy(s, "Kamikaze Bee");
            Assert.True(s.Find(Slots + "/Kamikaze Bee/Equip").activeInHierarchy);

            // Moltov is owned from the start, so Buy adds ammo; Upgrade then raises it to level 2.
            Buy(s, "Moltov");
            s.Run("click " + Info + "/Upgrade", "wait 1");
            Assert.Equal("6", s.Text(Info + "/Quantity"));
            Assert.Equal("Level: 2", s.Text(Info + "/LevelBase/Level"));

            s.Run("click " + Shop + "/NPC", "wait 1");
            Buy(s, "Beaver");
            s.Run("click " + Info + "/Upgrade", "wait 1");
            Assert.Equal("Level: 2", s.Text(Info + "/LevelBase/Level"));

            // The owned Shotgun's Buy offers a bigger clip. After all these purchases, 900 of the
            // 6000 coins are left.
            s.Run("click " + Shop + "/Primary", "wait 1", "click " + Slots + "/Shotgun", "wait 1.5");
            Assert.Equal("Bigger Clip", s.Text(Info + "/Buy/Title"));
            Buy(s, "Shotgun");
            Assert.Equal("7", s.Text(Info + "/Quantity"));
            Assert.Equal("900", s.Text(Shop + "/Coins"));

            // The map comes back still scrolled, so Previous is enabled.
            s.Run("click " + Shop + "/Map", "wait 1");
            Assert.True(s.Find(Map).activeInHierarchy);
            Assert.True(s.Get<Button>(Map + "/Previous").interactable);
        }
        using (var s = ShopSession(data))
        {
            Assert.Equal("900", s.Text(Shop + "/Coins"));
            Assert.Equal("1", Session.Value("count(*)", "Unlocked_Weapon where name = @0", "Kamikaze Bee"));
            // The panel's "Level: 2" is stored as level 1 for both Moltov and the Beaver, so the
            // saved level is one below the shown one.
            Assert.Equal("6/1", Session.Value("counts || '/' || currentLevel", "Weapons where name = @0", "Moltov"));
            Assert.Equal("true/1", Session.Value("unlocked || '/' || level", "Npc where name = @0", "Beaver"));
            s.Run("click " + Slots + "/Shotgun", "wait 1.5");
            Assert.Equal("7", s.Text(Info + "/Quantity"));
            // With one clip bought, the next clip is priced at 1000.
            Assert.Equal("1000", s.Text(Info + "/Buy/Cost"));
        }
    }

    [Fact]
    public void TooFewCoinsOpenTheNotEnoughCoinsPopupWhoseBuyLeadsToTheExtras()
    {
        using (var s = ShopSession(Prepared(2, 1999, 1)))
        {
            // Mp5's price is more than 1999, so Buy opens the popup and nothing is spent or
            // unlocked.
            Buy(s, "Mp5");
            Assert.True(s.Find(Shop + "/NotEnoughCoinsPopup").activeInHierarchy);
            Assert.Equal(1999, GameData.Instance.Coins);
            Assert.Equal("0", Session.Value("count(*)", "Unlocked_Weapon where name = @0", "Mp5"));

            // The popup's Buy leads to the Extras page of the store.
            s.Run("click " + Shop + "/NotEnoughCoinsPopup/Buy", "wait 1");
            Assert.False(s.Find(Shop + "/NotEnoughCoinsPopup").activeInHierarchy);
            Assert.Equal("Extras", s.Text(Shop + "/Title"));
        }
        // After a weapon at its maximum, the Buy of one the coins do not reach still opens the popup.
        using (var s = ShopSession(Prepared(2, 999, 1, p => p.Sql("update Weapons set counts = @0 where name = @1", 28, "Moltov"))))
        {
            // 999 coins are one short of the Bee's 1000 unlock, right after the maxed Moltov was
            // selected.
            s.Run("click " + Shop + "/Secondary", "wait 1", "click " + Slots + "/Moltov", "wait 1.5");
            Buy(s, "Kamikaze Bee");
            Assert.True(s.Find(Shop + "/NotEnoughCoinsPopup").activeInHierarchy);
        }
    }

    [Fact]
    public void ShopTutorialShowsOnTheFirstVisitAndItsUpgradeRevealsTheMapButton()
    {
        // No tutorial key is set, so this is the first visit.
        string data = Prepared(2, 1000);
        using (var s = ShopSession(data))
        {
            // The map button stays hidden during the tutorial, whose upgrade costs 300.
            Assert.True(s.Find(Shop + "/ShopTutorial").activeInHierarchy);
            Assert.False(s.Find(Shop + "/Map").activeSelf);
            Assert.Equal("300", s.Text(Shop + "/ShopTutorial/Step1/Upgrade/Cost"));
            // The upgrade closes the tutorial, stores the Shotgun's level as 1 and takes 300 of
            // the 1000 coins, leaving 700.
            s.Run("click " + Shop + "/ShopTutorial/Step1/Upgrade", "wait 1");
            Assert.False(s.Find(Shop + "/ShopTutorial").activeSelf);
            Assert.Equal("1", Session.Value("currentLevel", "Weapons where name = @0", "Shotgun"));
            Assert.Equal(700, GameData.Instance.Coins);
            s.Run("click " + Shop + "/Map", "wait 1");
            Assert.True(s.Find(Map).activeInHierarchy);
        }
        using (var s = ShopSession(data))
        {
            // The key is saved as 1, so the tutorial stays closed on the next visit.
            Assert.Equal(1, PlayerPrefs.GetInt("ShopTutorial"));
            Assert.False(s.Find(Shop + "/ShopTutorial").activeSelf);
        }
    }

    [Fact]
    public void LoadoutKeepsTwoWeaponsAndTheGadgetsAndHelpersAsCards()
    {
        string data = Prepared(2, 10000, 1);
        using (var s = ShopSession(data))
        {
            Buy(s, "Mp5", true);
            Buy(s, "M29", true);
            // Two primary weapons at most: the newest takes the second place.
            Assert.Equal("M29", Session.Value("primary_weapon_2", "Player"));
            Assert.Equal(new List<string> { "Shotgun", "M29" }, Children(s, Cards));
            Assert.Equal("M29", State(s, Cards + "/M29"));
            // Clicking the Shotgun's card does not remove it; it remains the first primary.
            s.Run("click " + Cards + "/Shotgun", "wait 1");
            Assert.Equal("Shotgun", Session.Value("primary_weapon_1", "Player"));

            // The secondary cards hold the starting Moltov plus both new gadgets, in equip order.
            s.Run("click " + Shop + "/Secondary", "wait 1");
            Buy(s, "Kamikaze Bee", true);
            Buy(s, "Penguin", true);
            Assert.Equal(new List<string> { "Moltov", "Kamikaze Bee", "Penguin" }, Children(s, Cards));
            // Clicking the Bee's card unequips it: its Player column is cleared, the card goes,
            // and its Equip button returns.
            s.Run("click " + Cards + "/Kamikaze Bee", "wait 1");
            Assert.Null(Session.Value("secondary_weapon_2", "Player"));
            Assert.Equal(new List<string> { "Moltov", "Penguin" }, Children(s, Cards));
            Assert.True(s.Find(Slots + "/Kamikaze Bee/Equip").activeInHierarchy);

            s.Run("click " + Shop + "/NPC", "wait 1");
            Buy(s, "Beaver", true);
            Assert.Equal(new List<string> { "Beaver" }, Children(s, Cards));
        }
        using (var s = ShopSession(data))
        {
            // After a restart each tab shows the same cards.
            Assert.Equal(new List<string> { "Shotgun", "M29" }, Children(s, Cards));
            s.Run("click " + Shop + "/Secondary", "wait 1");
            Assert.Equal(new List<string> { "Moltov", "Penguin" }, Children(s, Cards));
            s.Run("click " + Shop + "/NPC", "wait 1");
            Assert.Equal(new List<string> { "Beaver" }, Children(s, Cards));

            // Unequipping the first of two weapons keeps the second.
            s.Sql("UPDATE Player SET primary_weapon_1 = @0, primary_weapon_2 = @1", "Mp5", "M29");
            // Unequipping Mp5 moves M29 into the first slot and the current weapon, and clears the
            // second slot.
            s.Run("click " + Shop + "/Primary", "wait 1", "click " + Cards + "/Mp5", "wait 1");
            Assert.Equal("M29 M29", Session.Value("current_weapon || ' ' || primary_weapon_1", "Player"));
            Assert.Null(Session.Value("primary_weapon_2", "Player"));
        }
    }

    [Fact]
    public void StoreAnswersUnpaidAndAPaidPurchaseCreditsItsProduct()
    {
        string data = Prepared(2, 1000, 1);
        const string Extras = Shop + "/BuyShopPanel/Content";
        using (var s = MapSession(data))
        {
            // The map's AddCoins button opens the shop on its Extras page.
            s.Run("click " + Map + "/AddCoins", "wait 1");
            Assert.Equal("Extras", s.Text(Shop + "/Title"));

            // Without PayNextPurchase the purchase fails and the coins stay at 1000.
            s.Run("click " + Extras + "/Slot_1", "wait 1");
            Assert.Equal("Failed", s.Text(Shop + "/PurchaseConfirmPopup/Title"));
            Assert.Equal(1000, GameData.Instance.Coins);
            s.Run("click " + Shop + "/PurchaseConfirmPopup/Okay", "wait 1");

            // Each paid purchase needs its own PayNextPurchase call. Slot_4 takes the potions from
            // 5 to 15, and Slot_2 takes the coins from 1000 to 8500, 7500 more.
            Billing.PayNextPurchase();
            s.Run("click " + Extras + "/Slot_4", "wait 1");
            Assert.Equal("Thank you for purahsing 10 Potions!", s.Text(Shop + "/PurchaseConfirmPopup/Description"));
            s.Run("click " + Shop + "/PurchaseConfirmPopup/Okay", "wait 1");
            Billing.PayNextPurchase();
            s.Run("click " + Extras + "/Slot_2", "wait 1");
            Assert.Equal("8500", s.Text(Shop + "/Coins"));
            Assert.Equal("15", s.Text(Shop + "/Potions"));
        }
        using (var s = new Session(data).ToMenu())
        {
            // Both credits are saved and read back by a new session.
            Assert.Equal(8500, GameData.Instance.Coins);
            Assert.Equal(15, GameData.Instance.Potions);
        }
    }

    [Fact]
    public void PricesFollowTheLevel()
    {
        var mp5 = new Weapon(2, "Mp5", true, "", "", 540, 2, 0, 0, 0, 0, 0, 0, 0, 400, 800, 1200, 1600, 2000, 2400, 0,
            "{\"0\":5,\"1\":5,\"2\":6}", 600, 60, false, 0, 2000, "{}");
        Assert.Equal(360, mp5.RequiredCoinsForAmmoCountChange);
        Assert.Equal(1200, mp5.RequiredCoinsForLevelupgrade);
        Assert.True(mp5.CanUpgradeCount);
        var full = new Weapon(2, "Mp5", true, "", "", 541, 6, 0, 0, 0, 0, 0, 0, 0, 400, 800, 1200, 1600, 2000, 2400, 0,
            "{\"0\":5}", 600, 60, false, 0, 2000, "{}");
        Assert.Equal(60, full.RequiredCoinsForAmmoCountChange);
        Assert.Equal(0, full.RequiredCoinsForLevelupgrade);
        Assert.False(full.CanUpgradeCount);

        // The Shotgun sells a bigger clip from its own price list.
        string extra = "{\"secondary_weapon\":{\"current_level\":\"2\",\"prices\":\"500,1000,2000\",\"data\":{\"2\":4}}}";
        var shotgun = new Weapon(1, "Shotgun", true, "", "", 999, 0, 0, 0, 0, 0, 0, 0, 0, 300, 600, 900, 1200, 1500, 1800, 0,
            "", 999, 0, false, 5, 0, extra);
        Assert.Equal(2000, shotgun.RequiredCoinsForAmmoCountChange);
        Assert.True(shotgun.CanUpgradeCount);
        Assert.Equal(9, shotgun.TotalQuever);
    }

    [Fact]
    public void ShopButtonsStopAtTheMaximum()
    {
        // Moltov starts at 28 and the Pig is unlocked at level 4.
        string data = Prepared(2, 20000, 1, p => p.Sql("update Weapons set counts = @0 where name = @1", 28, "Moltov")
            .Sql("update Npc set unlocked = @0, level = @1 where name = @2", "true", 4, "Pig"));
        using (var s = ShopSession(data))
        {
            // Moltov: 28 + 3 would pass its maximum of 30, so buying ammo is closed.
            s.Run("click " + Shop + "/Secondary", "wait 1", "click " + Slots + "/Moltov", "wait 1.5");
            Assert.Equal("Maximum", s.Text(Info + "/Max"));
            Assert.False(s.Get<Button>(Info + "/Buy").interactable);

            // The Shotgun's clip grows three times, then only the upgrade is left.
            s.Run("click " + Shop + "/Primary", "wait 1");
            // The clips cost 500, 1000 and 2000 in turn, 3500 in all.
            for (int i = 0; i < 3; i++)
                Buy(s, "Shotgun");
            Assert.Equal(20000 - 3500, GameData.Instance.Coins);
            Assert.Equal("Maximum", s.Text(Info + "/Max"));
            // At the maximum, Buy is hidden rather than disabled as it is for Moltov.
            Assert.False(s.Find(Info + "/Buy").activeSelf);
            // A level upgrade keeps the clip at its maximum.
            s.Run("click " + Info + "/Upgrade", "wait 1");
            Assert.Equal("Maximum", s.Text(Info + "/Max"));
            Assert.False(s.Find(Info + "/Buy").activeSelf);
            // The cost label is emptied along with the hidden Buy.
            Assert.Equal("", s.Text(Info + "/Buy/Cost"));

            // A helper at level 4 takes one last upgrade to 5, its maximum, then shows no buttons, selected again too.
            s.Run("click " + Shop + "/NPC", "wait 1", "click " + Slots + "/Pig", "wait 1.5", "click " + Info + "/Upgrade", "wait 1");
            Assert.Equal("5", Session.Value("level", "Npc where name = @0", "Pig"));
            // At the maximum the upgrade cost reads 0 and both buttons are hidden.
            Assert.Equal("0", s.Text(Info + "/Upgrade/Cost"));
            Assert.False(s.Find(Info + "/Upgrade").activeSelf);
            Assert.False(s.Find(Info + "/Buy").activeSelf);
            // Selecting another helper and then the Pig again builds its panel afresh; the upgrade
            // stays hidden.
            s.Run("click " + Slots + "/Beaver", "wait 1.5", "click " + Slots + "/Pig", "wait 1.5");
            Assert.False(s.Find(Info + "/Upgrade").activeSelf);
        }
    }
}
