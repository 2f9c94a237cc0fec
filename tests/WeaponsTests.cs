using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Weapons and pick-ups in a round: switching weapons, the secondary weapons dragged onto the field, the
/// give-away bubbles, the coin pouch, multikills and the card of a weapon found in a round.
/// </summary>
public class WeaponsTests
{
    /// <summary>A new game whose tutorials are finished.</summary>
    static Session Finished() => new Session().Sql("UPDATE Tutorial SET finished = @0", "True");

    /// <summary>A new game whose second secondary slot holds that many of the weapon.</summary>
    static Session Equipped(string weapon, int id, int count) => new Session()
        .Sql("INSERT INTO Unlocked_Weapon VALUES (@0, @1)", id, weapon)
        .Sql("UPDATE Weapons SET counts = @0 WHERE name = @1", count, weapon)
        .Sql("UPDATE Player SET secondary_weapon_2 = @0", weapon);

    static int Count(string weapon) => int.Parse(Session.Value("counts", "Weapons where name = @0", weapon));

    static int Coins(Session s) => int.Parse(s.Text("HudUI/Panel/CoinsText"));

    /// <summary>The touchable objects with that tag a player sees on the field.</summary>
    static List<GameObject> Seen(string tag) => Host.AllObjects.Where(g => g.activeInHierarchy && g.tag == tag
        && g.GetComponent<Collider2D>() != null && g.GetComponent<Collider2D>().enabled
        && Math.Abs(g.transform.position.x) < 9.5f && Math.Abs(g.transform.position.y) < 5.3f).ToList();

    static string Tap(GameObject g) => Session.Tap(g.transform.position);

    static string Gift(GameObject bubble) => bubble.GetComponentInChildren<GiveAwayWeapon>(true).name;

    /// <summary>Taps every enemy in sight each half second until the condition holds (at most a minute).</summary>
    static void FightUntil(Session s, Func<bool> done)
    {
        for (int i = 0; i < 120 && !done(); i++)
        {
            foreach (GameObject enemy in Seen("enemy"))
                s.Run(Tap(enemy));
            s.Run("wait 0.5");
        }
        Assert.True(done());
    }

    /// <summary>
    /// Level 1 of a new game: the tutorial's minion is shot, and 9 s later three minions walk in, two of them
    /// side by side near x 4.8 and one at x 2.7.
    /// </summary>
    static void LevelOneWave(Session s)
    {
        s.PlayPastTheTutorial().Run("wait 9.5");
        Assert.Equal(3, Seen("enemy").Count);
    }

    [Fact]
    public void IconClickAndSlotPressSwitchTheWeaponAndSaveIt()
    {
        using (var s = Finished().Sql("INSERT INTO Unlocked_Weapon VALUES (@0, @1)", 7, "Handgun")
            .Sql("UPDATE Weapons SET counts = @0 WHERE name = @1", 24, "Handgun").Sql("UPDATE Player SET primary_weapon_2 = @0", "Handgun").ToMenu())
        {
            s.Run("click RootUI/MainMenu/Start", "wait 4");
            Assert.Equal("5/5", s.Text("HudUI/Panel/QuiverText"));

            s.Run("click Game/WeaponsUI/base_2/Handgun");
            Assert.Equal("12/12", s.Text("HudUI/Panel/QuiverText"));
            Assert.Equal("Handgun", Session.Value("current_weapon", "Player"));

            // A press on one slot released over another switches nothing; a press and release on a slot does.
            s.Run("drag -8.6 -4.5 -7.4 -4.5");
            Assert.Equal("Handgun", Session.Value("current_weapon", "Player"));
            s.Run("tap -8.6 -4.5");
            Assert.Equal("5/5", s.Text("HudUI/Panel/QuiverText"));
            Assert.Equal("Shotgun", Session.Value("current_weapon", "Player"));
        }
        // A redraw replaces the first slot's icon, whichever weapon it is.
        using (var s = Finished().Sql("UPDATE Player SET primary_weapon_1 = @0, primary_weapon_2 = @1", "M29", "Shotgun").ToMenu())
        {
            s.Run("click RootUI/MainMenu/Start", "wait 4", "click HudUI/Panel/Pause", "wait 1", "click RootUI/PauseUI/Replay", "wait 3");
            Assert.Equal(2, s.Find("Game/WeaponsUI/base_1").transform.childCount);
        }
    }

    [Fact]
    public void MoltovSetsTheEnemiesWhereItIsReleasedOnFireAndTheirDeathsPayAMultikill()
    {
        using (var s = new Session().ToMenu())
        {
            LevelOneWave(s);
            int coins = Coins(s);
            s.Run("drag -5.9 -4.5 4.0 -1.3", "wait 0.7");
            List<GameObject> burning = Seen("enemy").Where(e => e.GetComponentInChildren<FireArms>() != null).ToList();
            Assert.Equal(2, burning.Count);
            // The two beside the release point burn; the one 2 units away does not.
            Assert.All(burning, e => Assert.InRange(e.transform.position.x, 3.5f, 4.5f));
            Assert.Equal(2, Count("Moltov"));
            Assert.Equal("2", s.Text("Game/WeaponsUI/secondary_base_1/Moltov"));

            // The fire hurts each of them 5 a half second: both die by its fourth step.
            s.Run("wait 2.5");
            Assert.Single(Seen("enemy"));
            // Two kills of 10 coins and the multikill's GameData.Multikill (50).
            Assert.Equal(coins + 10 + 10 + 50, Coins(s));
        }
    }

    [Fact]
    public void KamikazeBeeBlastsTheEnemiesWhereItIsReleased()
    {
        using (var s = Equipped("Kamikaze Bee", 5, 2).ToMenu())
        {
            LevelOneWave(s);
            int coins = Coins(s);
            s.Run("drag -4.7 -4.5 4.8 -1.3", "wait 1");
            Assert.Single(Seen("enemy"));
            Assert.Equal(coins + 10 + 10 + 50, Coins(s));
            Assert.Equal("Kamikazi_Drop", s.Get<DragonBones.UnityArmatureComponent>("Game/Front").armature.animation.lastAnimationName);
            Assert.Equal(1, Count("Kamikaze Bee"));
        }
    }

    /// <summary>How far the enemies in sight walk in the next half second (the farthest of them).</summary>
    static float Walked(Session s)
    {
        Dictionary<GameObject, float> x = Seen("enemy").ToDictionary(e => e, e => e.transform.position.x);
        s.Run("wait 0.5");
        return x.Keys.Where(e => e != null).Max(e => x[e] - e.transform.position.x);
    }

    static int Penguins() => Host.AllObjects.Count(g => g.GetComponent<Penguin>() != null && g.activeInHierarchy);

    [Fact]
    public void PenguinFreezesTheEnemiesUntilTheLastPenguinLeaves()
    {
        using (var s = Equipped("Penguin", 6, 2).ToMenu())
        {
            LevelOneWave(s);
            Assert.InRange(Walked(s), 0.35f, 0.45f);
            // A penguin appears, then lands, a second each: the enemies freeze only when it lands.
            s.Run("drag -4.7 -4.5 0 0");
            Assert.InRange(Walked(s), 0.35f, 0.45f);
            s.Run("wait 1", "drag -4.7 -4.5 0 0");
            Assert.Equal(0, Count("Penguin"));
            Assert.InRange(Walked(s), 0f, 0.1f);
            // The first penguin walks off at x 9 about 5.6 s after it was dropped; the second is still there.
            s.Run("wait 4");
            Assert.Equal(1, Penguins());
            Assert.InRange(Walked(s), 0f, 0.1f);
            s.Run("wait 1");
            Assert.InRange(Walked(s), 0.35f, 0.45f);

            // An empty weapon's icon is dimmed: it cannot be dragged out.
            s.Run("drag -4.7 -4.5 0 0");
            Assert.Equal(0, Penguins());
            Assert.Equal(0, Count("Penguin"));
        }
    }

    [Fact]
    public void BubblesOfLevelTwoPayCoinsAndFindKamikazeBeeWhoseCardHoldsPlay()
    {
        using (var s = new Session().Sql("UPDATE Tutorial SET finished = @0 WHERE id = @1", "True", 1).Sql("UPDATE GameSettings SET userLevel = @0", 2)
            .Sql("UPDATE Node SET cleared = @0, playCount = @1, starRating = @2 WHERE id = @3", "True", 1, 3, 1)
            .Sql("UPDATE Node SET locked = @0 WHERE id = @1", "False", 2).ToMenu())
        {
            s.Run("click RootUI/MainMenu/Start", "wait 3", "click RootUI/LevelSelection/Scroll View/Viewport/Content/World/Node_2/Text", "wait 4");
            FightUntil(s, () => Seen("giveaway").Count > 0);
            GameObject bubble = Seen("giveaway")[0];
            Assert.Equal("Coin", Gift(bubble));
            int coins = Coins(s);
            s.Run(Tap(bubble));
            Assert.Equal(coins + 50, Coins(s));

            FightUntil(s, () => Seen("giveaway").Count > 0);
            bubble = Seen("giveaway")[0];
            Assert.Equal("Kamikaze Bee", Gift(bubble));
            Assert.Equal(0, Count("Kamikaze Bee"));
            s.Run(Tap(bubble));
            Assert.Equal(2, Count("Kamikaze Bee"));
            Assert.Equal("Kamikaze Bee", Session.Value("name", "Unlocked_Weapon where id = @0", 5));
            Assert.Equal("Kamikaze Bee", Session.Value("secondary_weapon_2", "Player"));
            Assert.Equal("2", s.Text("Game/WeaponsUI/secondary_base_2/Kamikaze Bee"));

            // The card plays its 1 s loop while play holds, then hides and play goes on.
            Assert.True(s.Find("CardFoundHandler").activeSelf);
            Assert.Equal(0f, Walked(s));
            s.Run("wait 0.6");
            Assert.False(s.Find("CardFoundHandler").activeSelf);
            Assert.True(Walked(s) > 0.1f);
        }
    }

    [Fact]
    public void BubblesGiveTheirGiftWhenTappedAndCloseByThemselvesOtherwise()
    {
        // A level of bubbles after a 12 s wait: potions, health, the Beaver helper.
        using (var s = Finished().Sql("UPDATE LevelData SET data = @0 WHERE id = @1", "-3|12,-2|-3|2,-3|2,-2|-2|30,-3|2,-2|50|1,-3|2,1,-1", 1).ToMenu())
        {
            s.Run("click RootUI/MainMenu/Start", "wait 3");
            // No shipped level gives a bubble a closing time (-2|G|N>T): one is made as such a token would.
            ((WeaponsUI)UnityEngine.Object.FindObjectOfType(typeof(WeaponsUI))).GenerateGiveAwayWeaponHolder("Potions", 2, 1);
            Assert.Equal("Potions", Gift(Seen("giveaway").Single()));
            s.Run("wait 5.5");
            Assert.Empty(Seen("giveaway"));
            Assert.Equal("5", Session.Value("potions", "GameSettings"));

            foreach (string gift in new[] { "Potions", "Health", "Beaver" })
            {
                FightUntil(s, () => Seen("giveaway").Count > 0);
                GameObject bubble = Seen("giveaway").Single();
                Assert.Equal(gift, Gift(bubble));
                s.Run(Tap(bubble));
            }
            Assert.Equal("7", Session.Value("potions", "GameSettings"));
            Assert.Equal("130/100", s.Text("HudUI/Panel/HealthText"));
            Assert.Equal("true", Session.Value("unlocked", "Npc where name = @0", "Beaver"));
            Assert.True(s.Find("CardFoundHandler").activeSelf);
        }
        // A replay draws the gift among the unlocked weapons: the Shotgun alone gives none.
        using (var s = Finished().Sql("DELETE FROM Unlocked_Weapon WHERE name = @0", "Moltov").Sql("UPDATE Node SET playCount = @0 WHERE id = @1", 1, 1).Sql("UPDATE LevelData SET data = @0 WHERE id = @1", "-2|5|2,1,-1", 1).ToMenu())
        {
            s.Run("click RootUI/MainMenu/Start", "wait 3");
            Assert.Empty(Seen("giveaway"));
            Assert.Equal(new[] { "-1" }, EnemyManager.Instance.LevelData);
        }
    }

    [Fact]
    public void TappedCoinPouchPaysTheRoundAndItsCoinsAreSavedWithTheWin()
    {
        using (var s = new Session().Sql("UPDATE Tutorial SET finished = @0 WHERE id = @1", "True", 1).Sql("UPDATE LevelData SET data = @0 WHERE id = @1", "-5,-3|4,1,-1", 1).ToMenu())
        {
            s.Run("click RootUI/MainMenu/Start", "wait 6");
            // The first pouch waits for the coin pouch tutorial, about x 5.
            GameObject pouch = Seen("CoinPouch").Single();
            s.Run(Tap(pouch));
            int paid = Coins(s);
            Assert.InRange(paid, 5, 19);

            FightUntil(s, () => s.Find("RootUI/GameWin").activeInHierarchy);
            s.Run("wait 3");
            // The win adds the pouch to the bonus (with the level's own bonus, 100 to 150 at full health).
            Assert.Equal("10", s.Text("RootUI/GameWin/earning/Image/Text"));
            Assert.InRange(int.Parse(s.Text("RootUI/GameWin/bonus/Image/Text")), paid + 100, paid + 150);
            Assert.Equal(1000 + int.Parse(s.Text("RootUI/GameWin/total/Image/Text")), int.Parse(Session.Value("coins", "GameSettings")));
        }
    }

    [Fact]
    public void MultikillPaysTwoKillsOfOneShotOfShotgunBeeOrMoltovButNotTheSameShotTwice()
    {
        using (var s = Finished().ToMenu())
        {
            s.Run("click RootUI/MainMenu/Start", "wait 4");
            MainChar hero = (MainChar)UnityEngine.Object.FindObjectOfType(typeof(MainChar));
            var detect = typeof(MainChar).GetMethod("DetectMultiKill", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Action<string, int> kill = (weapon, shot) =>
            {
                Weapon w = WeaponsManager.Instance.GetWeaponByName(weapon);
                w.signature = shot;
                detect.Invoke(hero, new object[] { w, Vector3.zero });
            };
            int coins = Coins(s);
            kill("Handgun", 7);
            kill("Handgun", 7);
            kill("Moltov", 8);
            Assert.Equal(coins, Coins(s));
            kill("Moltov", 8);
            Assert.Equal(coins + 50, Coins(s));
            // Kills of the shot last paid for pay nothing more; those of another shot do.
            kill("Kamikaze Bee", 8);
            kill("Kamikaze Bee", 8);
            kill("Shotgun", 9);
            Assert.Equal(coins + 50, Coins(s));
            kill("Shotgun", 9);
            Assert.Equal(coins + 100, Coins(s));
        }
    }

    [Fact]
    public void AWeaponUnlocksOnceAndAShopUnlockPlaysNoCard()
    {
        using (var s = new Session().ToMenu())
        {
            WeaponsManager.Instance.ParseData();
            Weapon penguin = WeaponsManager.Instance.GetWeaponByName("Penguin");
            Assert.True(WeaponsManager.Instance.UnlockWeapons(penguin, true));
            Assert.False(WeaponsManager.Instance.UnlockWeapons(penguin));
            Assert.False(s.Find("CardFoundHandler").activeSelf);
            Assert.Equal("1", Session.Value("count(*)", "Unlocked_Weapon where name = @0", "Penguin"));
            Assert.Contains("Penguin", WeaponsManager.Instance.UnlockedWeapons);
        }
    }
}
