/*
 * Plays whole rounds through a Session, which runs scripted taps, clicks and waits, then checks
 * the screens, the game's singletons and the Node rows each outcome leaves. Each test makes its
 * own Session. Tests that check what is saved read s.Data before playing, then open a second
 * Session on that data to see what a restart keeps. The static helpers poll in half-second steps
 * until a button can be clicked, read numbers off the win screen and query the Node table, so no
 * test depends on one fixed timing.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>
/// The end of a round and the pause menu, through the player: the win screen and its double up, the
/// continue offer (potions, ad, mini shop), the lose screen, the pause menu and its settings.
/// </summary>
public class EndOfRoundTests
{
    /// <summary>Level 1 of a new game after its tutorial Minion, shooting every enemy as it comes.</summary>
    const string WinScript = "wait 3.5|tap 7.47 -1.34|wait 0.5|tap 7.02 -1.33|wait 0.5|tap 6.56 -1.32|wait 0.5|" +
        "tap 6.11 -1.31|wait 0.5|tap 5.66 -1.30|wait 0.5|tap 5.20 -1.28|tap 7.48 -1.99|tap 7.64 -0.75|wait 0.5|" +
        "tap 4.64 -1.27|tap 6.92 -1.95|tap 7.08 -0.76|wait 0.5|tap 6.36 -1.91|tap 6.52 -0.77|wait 0.5|" +
        "tap 5.85 -1.87|tap 6.01 -0.78|wait 0.5|tap 5.35 -1.83|tap 5.50 -0.79|wait 0.5|tap 4.84 -1.79|" +
        "tap 5.00 -0.80|wait 0.5|tap 4.34 -1.75|tap 4.49 -0.81|wait 0.5|tap 3.83 -1.71|tap 3.98 -0.82|wait 0.5|" +
        "tap 3.48 -0.83|wait 0.5|tap 3.02 -0.84|wait 0.5|tap 2.57 -0.85|wait 0.5|tap 2.12 -0.86";

    /// <summary>
    /// Path of level 2's node on the level map; clicking its Text child starts that level.
    /// </summary>
    const string Node2 = "RootUI/LevelSelection/Scroll View/Viewport/Content/World/Node_2/Text";

    /// <summary>Runs the frame loop until the button can be clicked.</summary>
    static void WaitFor(Session s, string button, float seconds)
    {
        // The check comes before each wait, so a button that is already clickable costs no frames.
        // t counts simulated seconds, and the assert fails once t reaches the limit: with seconds
        // 20 that allows 40 waits of 0.5 before the failing check.
        for (float t = 0; !Clickable(s, button); t += 0.5f)
        {
            Assert.True(t < seconds, "timed out waiting for " + button);
            s.Run("wait 0.5");
        }
    }

    /// <summary>
    /// The fancy name picks the win-screen child, so "total" reads RootUI/GameWin/total/Image/Text;
    /// int.Parse throws if the label is not a plain integer.
    /// </summary>
    static int Number(Session s, string fancy) { return int.Parse(s.Text("RootUI/GameWin/" + fancy + "/Image/Text")); }

    static bool Shown(Session s, string path) { return s.Find(path).activeInHierarchy; }

    /// <summary>
    /// A button can be interactable while hidden, or shown before it turns interactable, so both
    /// are required.
    /// </summary>
    static bool Clickable(Session s, string path) { return Shown(s, path) && s.Get<Button>(path).interactable; }

    /// <summary>
    /// Unity's FindObjectOfType returns null when no active MainChar exists, which the tests use to
    /// see that a round has been torn down.
    /// </summary>
    static MainChar Hero() { return (MainChar)UnityEngine.Object.FindObjectOfType(typeof(MainChar)); }

    /// <summary>
    /// The column comes back as text, so booleans compare as "True"/"False" and numbers as strings.
    /// </summary>
    static string Db(string column, int node) { return Session.Value(column, "Node where id = @0", node); }

    /// <summary>Wins level 1 of a new game, waits for the win screen's buttons and returns the total shown.</summary>
    static int WinLevelOne(Session s)
    {
        // Splitting on '|' hands the script over as one command per wait or tap.
        s.ToMenu().PlayPastTheTutorial().Run(WinScript.Split('|'));
        WaitFor(s, "RootUI/GameWin/Next", 20);
        return Number(s, "total");
    }

    /// <summary>Waits for the continue offer: left alone after the tutorial, the enemies kill the hero.</summary>
    static void WaitForContinue(Session s) { WaitFor(s, "ContinueUI/Buy", 60); }

    /// <summary>Kills the enemies standing at the hero.</summary>
    static void ShootAtHero(Session s, int shots)
    {
        for (int i = 0; i < shots; i++)
            s.Run("tap -5.27 -1.00", "wait 0.3");
    }

    [Fact]
    public void WinShowsTheEarningsSavesTheCoinsAndUnlocksTheNextLevel()
    {
        // Taken before anything is played, so the second session opens the same data this one then
        // writes to.
        string data;
        int total;
        using (var s = new Session())
        {
            data = s.Data;
            total = WinLevelOne(s);
            // Level 1 pays 40 plus a bonus, and the new game's 1000 coins gain the whole total: a
            // bonus of 60 would give total 100 and 1100 coins.
            Assert.Equal(40, Number(s, "earning"));
            Assert.Equal(40 + Number(s, "bonus"), total);
            Assert.Equal(1000 + total, GameData.Instance.Coins);
            // The clear, three stars and the first play land in level 1's Node row, and the user
            // level moves to 2.
            Assert.Equal("True", Db("cleared", 1));
            Assert.Equal("3", Db("starRating", 1));
            Assert.Equal("1", Db("playCount", 1));
            Assert.Equal(2, GameData.Instance.UserLevel);

            s.Run("click RootUI/GameWin/Next", "wait 2");
            Assert.True(Shown(s, "RootUI/LevelSelection"));
        }
        using (var s = new Session(data))
        {
            // With level 1 cleared, Start opens the level map, where the saved coins and node 2's
            // unlock are read back.
            s.ToMenu().Run("click RootUI/MainMenu/Start", "wait 2");
            Assert.Equal((1000 + total).ToString(), s.Text("RootUI/LevelSelection/Coins"));
            Assert.False(NodesManager.Instance.GetNodeById(2).Locked);
            Assert.Equal(3, NodesManager.Instance.GetNodeById(1).StarRating);
        }
    }

    [Fact]
    public void DoubleUpWatchesAnAdAndSavesTheDoubledTotal()
    {
        string data;
        int total;
        using (var s = new Session())
        {
            data = s.Data;
            total = WinLevelOne(s);
            // The string s.Run returns is the log of what it ran; the ad request shows there with
            // the game_win name.
            string log = s.Run("click RootUI/GameWin/Panel/DoubleUp", "wait 4");
            Assert.Contains("[Ads] Show game_win", log);
            // The doubled total replaces the shown total, and the coins become 1000 plus twice the
            // total: total 100 gives 1200.
            Assert.Equal((2 * total).ToString(), s.Text("RootUI/CoinsDoubleUpUI/Score"));
            Assert.Equal(2 * total, Number(s, "total"));
            Assert.Equal(1000 + 2 * total, GameData.Instance.Coins);
        }
        using (var s = new Session(data))
        {
            s.ToMenu();
            Assert.Equal(1000 + 2 * total, GameData.Instance.Coins);
        }
    }

    [Fact]
    public void APotionContinuesTheRoundWhichThenEnds()
    {
        string data;
        using (var s = new Session())
        {
            data = s.Data;
            // Nothing is tapped after the tutorial, so the hero dies and the continue offer comes
            // up.
            s.ToMenu().PlayPastTheTutorial();
            WaitForContinue(s);
            // The first continue costs one potion; the new game's 5 drop to 4.
            Assert.Equal("1", s.Text("ContinueUI/Buy/BuyCost"));
            s.Run("click ContinueUI/Buy", "wait 1");
            Assert.Equal(4, GameData.Instance.Potions);
            // Continuing restores full health and closes the offer.
            Assert.Equal("100/100", s.Text("HudUI/Panel/HealthText"));
            Assert.False(Shown(s, "ContinueUI"));
            // The hero fell to the last wave, which the continue clears: the round is won.
            WaitFor(s, "RootUI/GameWin/Next", 15);
        }
        using (var s = new Session(data))
        {
            s.ToMenu();
            // The spent potion is saved, not just held in memory.
            Assert.Equal(4, GameData.Instance.Potions);
        }
    }

    [Fact]
    public void AnAdContinuesOnceWithoutPotions()
    {
        using (var s = new Session())
        {
            s.ToMenu().PlayPastTheTutorial();
            WaitForContinue(s);
            // The ad pays for the continue: AdsUsed is set on the hero and all 5 potions remain.
            // With AdsUsed already set, a later offer hides Watch, as the cost test further on
            // shows.
            string log = s.Run("click ContinueUI/Watch", "wait 1");
            Assert.Contains("[Ads] Show replay", log);
            Assert.True(Hero().AdsUsed);
            Assert.Equal(5, GameData.Instance.Potions);
            Assert.Equal("100/100", s.Text("HudUI/Panel/HealthText"));
        }
    }

    [Fact]
    public void ShortOfPotionsTheMiniShopOpensTheUnpaidPurchaseFailsAndTheMeterRunsOut()
    {
        using (var s = new Session())
        {
            s.ToMenu().PlayPastTheTutorial();
            // Zeroing the potions after the round starts makes the one-potion Buy unaffordable, so
            // it opens the mini shop instead of continuing.
            GameData.Instance.Potions = 0;
            WaitForContinue(s);
            s.Run("click ContinueUI/Buy", "wait 1");
            Assert.True(Shown(s, "RootUI/MiniShopUI"));
            // The meter is sampled while the mini shop is open. Six seconds later it has not
            // moved, so the countdown holds while the shop is open, even through a failed
            // purchase.
            Image meter = s.Get<Image>("ContinueUI/Meter");
            float held = meter.fillAmount;
            // Without Billing.PayNextPurchase the store answers this purchase as failed.
            s.Run("click RootUI/MiniShopUI/Slots/Slot_1", "wait 6");
            Assert.Equal(held, meter.fillAmount);
            Assert.Equal("Failed", s.Text("RootUI/PotionPurchaseConfirmPopup/Title"));
            Assert.Equal(0, GameData.Instance.Potions);

            // Once the popup is dismissed and the shop closed, the meter runs again; when it
            // empties, the lose screen appears within 6 seconds.
            s.Run("click RootUI/PotionPurchaseConfirmPopup/Okay", "click RootUI/MiniShopUI/Close", "wait 1");
            Assert.True(meter.fillAmount < held);
            WaitFor(s, "RootUI/GameLose/Replay", 6);
        }
    }

    [Fact]
    public void LoseRecordsThePlayAndReplayStartsTheLevelAgain()
    {
        using (var s = new Session())
        {
            s.ToMenu().PlayPastTheTutorial();
            WaitForContinue(s);
            // Kept so the replay can be shown to build a new hero rather than reuse this one.
            MainChar lost = Hero();
            // The offer is left alone, so its meter runs out and the lose screen follows.
            WaitFor(s, "RootUI/GameLose/Replay", 7);
            // A loss still counts a play for level 1 but leaves it uncleared and spends no
            // potions.
            Assert.Contains("CustomEvent gameLose {level=1,", s.Log);
            Assert.Equal("False", Db("cleared", 1));
            Assert.Equal("1", Db("playCount", 1));
            Assert.Equal(5, GameData.Instance.Potions);
            Assert.False(Shown(s, "HudUI/Panel"));

            s.Run("click RootUI/GameLose/Replay", "wait 1");
            // The lose music's second clip does not cut in on the replayed round's music.
            Assert.Equal("normal", s.Get<AudioSource>("SoundManager").clip.name);
            Assert.False(Shown(s, "RootUI/GameLose"));
            Assert.True(Shown(s, "HudUI/Panel"));
            // Replay makes a different MainChar from the one that died.
            Assert.NotNull(Hero());
            Assert.NotSame(lost, Hero());
        }
    }

    [Fact]
    public void PauseStopsTheRoundResumesAndReplays()
    {
        using (var s = new Session())
        {
            s.ToMenu().PlayPastTheTutorial();
            // Six seconds into the round so that an enemy is on the field to watch.
            s.Run("wait 6", "click HudUI/Panel/Pause", "wait 1");
            Assert.True(Shown(s, "RootUI/PauseUI"));
            // Quitting stays off until level 1 is cleared.
            Assert.False(s.Get<Button>("RootUI/PauseUI/LevelSelection").interactable);
            // Any active enemy will do; three paused seconds must leave its position exactly as it
            // was.
            Transform enemy = ((EnemyCharacter)UnityEngine.Object.FindObjectOfType(typeof(EnemyCharacter))).transform;
            Vector3 at = enemy.position;
            s.Run("wait 3");
            Assert.Equal(at, enemy.position);

            s.Run("click RootUI/PauseUI/Resume", "wait 1");
            Assert.False(Shown(s, "RootUI/PauseUI"));
            // After Resume the enemy moves again, toward smaller x.
            Assert.True(enemy.position.x < at.x);

            MainChar first = Hero();
            // Replay from the pause menu builds a new hero and starts the round's coins over at 0.
            s.Run("click HudUI/Panel/Pause", "wait 1", "click RootUI/PauseUI/Replay", "wait 1");
            Assert.NotSame(first, Hero());
            Assert.Equal("0", s.Text("HudUI/Panel/CoinsText"));
        }
    }

    [Fact]
    public void SettingsFromThePauseMenuAreSavedAndQuitGoesToTheMainMenu()
    {
        const string Set = "RootUI/GameSettingsUI/";
        string data;
        using (var s = new Session())
        {
            data = s.Data;
            // Winning level 1 turns on the pause menu's LevelSelection button, so the round paused
            // here is level 2.
            WinLevelOne(s);
            s.Run("click RootUI/GameWin/Next", "wait 2", "click " + Node2, "wait 3", "click HudUI/Panel/Pause", "wait 1");
            s.Run("click RootUI/PauseUI/Settings", "wait 1");
            Assert.True(s.Get<Toggle>(Set + "Music").isOn);
            // Each click flips a toggle from on to off, and GameData's flags and the mute on both
            // audio sources follow at once.
            s.Run("click " + Set + "Music", "click " + Set + "Sfx", "click " + Set + "Vibration", "click " + Set + "Ads");
            Assert.False(GameData.Instance.IsSoundOn);
            Assert.False(GameData.Instance.IsSfxOn);
            Assert.False(GameData.Instance.IsVibrationOn);
            Assert.False(GameData.Instance.IsAdsOn);
            Assert.True(s.Get<AudioSource>("SoundManager").mute);
            Assert.True(s.Get<AudioSource>("SFXManager").mute);

            s.Run("click " + Set + "Close", "wait 1");
            Assert.False(Shown(s, "RootUI/GameSettingsUI"));
            Assert.True(Shown(s, "RootUI/PauseUI"));

            // Now enabled, LevelSelection leads to the main menu, hides the HUD and removes the
            // hero.
            s.Run("click RootUI/PauseUI/LevelSelection", "wait 2");
            Assert.True(Shown(s, "RootUI/MainMenu"));
            Assert.False(Shown(s, "HudUI/Panel"));
            Assert.Null(Hero());
        }
        using (var s = new Session(data))
        {
            // A new session on the same data reaches the settings panel through level 2 again, and
            // all four toggles read off.
            s.ToMenu().Run("click RootUI/MainMenu/Start", "wait 2", "click " + Node2, "wait 3", "click HudUI/Panel/Pause", "wait 1", "click RootUI/PauseUI/Settings", "wait 1");
            foreach (string toggle in new[] { "Music", "Sfx", "Vibration", "Ads" })
                Assert.False(s.Get<Toggle>(Set + toggle).isOn);
        }
    }

    [Fact]
    public void StarsAndBonusFollowTheHeroHealthAtTheWin()
    {
        using (var s = new Session())
        {
            s.ToMenu().PlayPastTheTutorial();
            // 23.5 idle seconds let the enemies wear the hero down; the 12 shots then clear the
            // field, so the round ends as a win with part of the health left.
            s.Run("wait 23.5");
            ShootAtHero(s, 12);
            WaitFor(s, "RootUI/GameWin/Next", 10);
            // The health label reads "current/max"; the part before '/' is the current value.
            int health = int.Parse(s.Text("HudUI/Panel/HealthText").Split('/')[0]);
            Assert.InRange(health, 41, 70);
            // Health in this band earns two stars, and the bonus is read from the win's log line.
            Assert.Equal("2", Db("starRating", 1));
            int bonus = int.Parse(Regex.Match(s.Log, @"got stars: 2, bonus: (\d+)").Groups[1].Value);
            Assert.InRange(bonus, 50, 99);
        }
    }

    [Fact]
    public void AReplayedLevelPaysADividedShareAndNextMayLeadToTheShop()
    {
        using (var s = new Session())
        {
            WinLevelOne(s);
            int coins = GameData.Instance.Coins;
            // Replaying from the win screen plays level 1 again, now as an already cleared level.
            s.Run("click RootUI/GameWin/Replay", "wait 16");
            ShootAtHero(s, 6);
            // A minion's 10 coins divided by replay_coins_divider (5).
            Assert.Equal("2", s.Text("HudUI/Panel/CoinsText"));
            s.Run("wait 18");
            ShootAtHero(s, 12);
            WaitFor(s, "RootUI/GameWin/Next", 10);
            // 8 is the first win's 40 divided by the same divider of 5.
            Assert.Equal(8, Number(s, "earning"));
            // The log also holds the first win's line; the last match is the replay's.
            MatchCollection wins = Regex.Matches(s.Log, @"got stars: 3, bonus: (\d+), total (\d+)");
            Match won = wins[wins.Count - 1];
            Assert.InRange(int.Parse(won.Groups[1].Value), 20, 29);
            // The replay's logged total is added to the coins held after the first win.
            Assert.Equal(coins + int.Parse(won.Groups[2].Value), GameData.Instance.Coins);
            Assert.Equal("2", Db("playCount", 1));

            // Past user level 2, Next opens the shop for the next level.
            GameData.Instance.UserLevel = 3;
            s.Run("click RootUI/GameWin/Next", "wait 2");
            Assert.True(Shown(s, "RootUI/ShopUI"));
            // selectedLevel already names the next level, 2, when the shop opens.
            Assert.Equal(2, RootUI.selectedLevel);
        }
    }

    [Fact]
    public void EachContinueCostsMorePotionsAndAPaidPackCoversTheShortfall()
    {
        using (var s = new Session())
        {
            s.ToMenu().PlayPastTheTutorial();
            // Set before the hero dies, so the offer prices a second attempt with the ad already
            // spent. The costs seen run 1, 3, 5 for attempts 0, 1, 2.
            Hero().AttemptCount = 1;
            Hero().AdsUsed = true;
            WaitForContinue(s);
            Assert.Equal("3", s.Text("ContinueUI/Buy/BuyCost"));
            Assert.False(Shown(s, "ContinueUI/Watch"));
            s.Run("click ContinueUI/Buy");
            // 5 potions less the 3-potion continue leaves 2.
            Assert.Equal(2, GameData.Instance.Potions);

            // The continue clears the round to a win. Replay then brings a new hero, whose attempt
            // count is set to 2.
            WaitFor(s, "RootUI/GameWin/Replay", 15);
            s.Run("click RootUI/GameWin/Replay", "wait 1");
            Hero().AttemptCount = 2;
            WaitForContinue(s);
            Assert.Equal("5", s.Text("ContinueUI/Buy/BuyCost"));
            s.Run("click ContinueUI/Buy", "wait 1");
            Assert.True(Shown(s, "RootUI/MiniShopUI"));
            // Makes the next store purchase succeed. Slot_1 adds 10 potions, then the 5-potion
            // continue is taken from them: 2 + 10 - 5 = 7.
            Billing.PayNextPurchase();
            s.Run("click RootUI/MiniShopUI/Slots/Slot_1", "wait 1");
            Assert.Equal(2 + 10 - 5, GameData.Instance.Potions);
            Assert.Equal("Success", s.Text("RootUI/PotionPurchaseConfirmPopup/Title"));
            Assert.Equal("100/100", s.Text("HudUI/Panel/HealthText"));
        }
    }

    [Fact]
    public void ALostRoundSpawnsNoMoreWavesAndTheMapButtonShowsTheMap()
    {
        using (var s = new Session())
        {
            // Level 2 is started from the map after the first win, and its hero dies with nothing
            // tapped.
            WinLevelOne(s);
            s.Run("click RootUI/GameWin/Next", "wait 2", "click " + Node2);
            WaitForContinue(s);
            WaitFor(s, "RootUI/GameLose/LevelMap", 7);
            // Twenty more seconds on the lose screen bring back no enemy, so no further wave is
            // spawned.
            s.Run("wait 20");
            Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(EnemyCharacter)));
            // The map button returns to level selection and the hero is gone.
            s.Run("click RootUI/GameLose/LevelMap", "wait 2");
            Assert.True(Shown(s, "RootUI/LevelSelection"));
            Assert.Null(Hero());
        }
    }
}
