/*
 * Seeds a Session through SQL on GameSettings, Node and BonusData before the menu loads. It then
 * drives the UI with Run's click and wait steps and checks both the screen and the values read
 * back from the database. Amounts snapshots balances before and after an action, so each credited
 * reward can be matched to its count. Player must run before ToMenu so the stored dates are in
 * place when bonus data loads. Handlers hooked onto the static BonusDaysData.BonusDay and
 * RootUI.TIMER_TICK events are removed after use so they don't record other calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Rewards through the player: the daily bonus, the briefcase gift, sharing, the wheel of fortune and the
/// level-design jump, for a returning player whose stored dates are moved before the boot; then the rules
/// they rest on (the streak, the gift's timing and draw, the notification).
/// </summary>
public class RewardTests
{
    /// <summary>
    /// Ends in a slash so the briefcase and gift-card names can be appended directly.
    /// </summary>
    const string Equipment = "RootUI/ShopUI/EquipmentHandler/";

    /// <summary>
    /// Formats a day offset from now the way last_played is stored and compared, e.g. Day(-1) is
    /// yesterday's yyyy-MM-dd.
    /// </summary>
    static string Day(int days) { return DateTime.Now.AddDays(days).ToString("yyyy-MM-dd"); }

    /// <summary>
    /// Full timestamp as last_notification is stored; Time(-4) is four hours ago, past the
    /// three-hour gift interval.
    /// </summary>
    static string Time(double hours) { return DateTime.Now.AddHours(hours).ToString("yyyy-MM-dd HH:mm:ss"); }

    /// <summary>Coins, potions and every weapon's count, as stored.</summary>
    static Dictionary<string, int> Amounts()
    {
        var amounts = new Dictionary<string, int>();
        // Value returns the column as text, so each amount is parsed to an int.
        amounts["Coins"] = int.Parse(Session.Value("coins", "GameSettings"));
        amounts["Potions"] = int.Parse(Session.Value("potions", "GameSettings"));
        // Weapon counts sit in the same dictionary as Coins and Potions, so a reward line naming
        // either a currency or a weapon is looked up the same way.
        foreach (DataRow row in new SqliteDatabase(GameData.DATABASE_NAME).ExecuteQuery("select name, counts from Weapons").Rows)
            amounts[row["name"].ToString()] = Convert.ToInt32(row["counts"]);
        return amounts;
    }

    /// <summary>
    /// A session on a fresh data folder at the given user level (the levels below it cleared), its
    /// BonusData set before any frame runs (lastPlayed null = first run).
    /// </summary>
    static Session Player(int level, string lastPlayed, string lastGift, int streak = 1)
    {
        // Levels below the given one become unlocked and cleared with three stars and one play;
        // the level itself is only unlocked. coalesce keeps the stored date when null is passed.
        return new Session().Sql("UPDATE GameSettings SET userLevel = @0", level)
            .Sql("UPDATE Node SET locked = @0, cleared = @1, playCount = @2, starRating = @3 WHERE id < @4", "False", "True", 1, 3, level)
            .Sql("UPDATE Node SET locked = @0 WHERE id = @1", "False", level)
            .Sql("UPDATE BonusData SET successive_played_days = @0, last_played = coalesce(@1, last_played), last_notification = coalesce(@2, last_notification)",
                streak, lastPlayed, lastGift);
    }

    static Session ToMap(int level, string lastPlayed, string lastGift)
    {
        // Start from the menu leads to level selection, which the later clicks rely on.
        Session s = Player(level, lastPlayed, lastGift).ToMenu();
        s.Run("click RootUI/MainMenu/Start", "wait 1");
        return s;
    }

    [Fact]
    public void DailyBonusShowsTheStreakDayAndCreditsItsRewards()
    {
        // Yesterday as last play with streak 1 means Start should raise the streak to 2; Time(-1)
        // keeps the gift an hour short of due.
        using (Session s = Player(3, Day(-1), Time(-1)).ToMenu())
        {
            // Taken before Start, because the daily bonus is credited when Start is clicked.
            Dictionary<string, int> before = Amounts();
            s.Run("click RootUI/MainMenu/Start", "wait 1");
            Assert.Equal("Day 2", s.Get<Text>("RootUI/DailyBonusUI/Day").text);
            // Each line reads "<count> <name>"; "250 Coins" means 250 added to Coins.
            string[] lines = s.Get<Text>("RootUI/DailyBonusUI/Rewards").text.Split('\n');
            Assert.Equal(2, lines.Length);
            Dictionary<string, int> after = Amounts();
            foreach (string line in lines)
            {
                // The limit of 2 keeps names with spaces, such as "Kamikaze Bee", whole.
                string[] parts = line.Split(new[] { ' ' }, 2);
                Assert.Equal(before[parts[1]] + int.Parse(parts[0]), after[parts[1]]);
                // Folding each checked change into before lets the final equality prove that
                // nothing but the listed rewards moved.
                before[parts[1]] = after[parts[1]];
            }
            Assert.Equal(before, after);
            // The concatenated expression reads both the stored date and the streak in one query:
            // today and 2.
            Assert.Equal(Day(0) + " 2", Session.Value("last_played || ' ' || successive_played_days", "BonusData"));

            s.Run("click RootUI/DailyBonusUI/Close", "wait 1");
            Assert.False(s.Find("RootUI/DailyBonusUI").activeSelf);
        }
    }

    [Fact]
    public void BriefcaseGiftGivesCoinsAndAnAdRewardThenTimesTheNextGift()
    {
        // The last gift four hours back is past the three-hour interval, so the timer shows
        // "Open".
        using (Session s = ToMap(3, Day(0), Time(-4)))
        {
            s.Run("click RootUI/LevelSelection/Shop", "wait 1");
            Assert.Equal("Open", s.Get<Text>(Equipment + "BrifcaseHolder/Timer").text);
            Dictionary<string, int> before = Amounts();

            // Card_1 reveals the coin reward; the wait lets the card finish before its text is
            // read.
            s.Run("click " + Equipment + "BrifcaseHolder", "wait 1", "click " + Equipment + "NotificationGift/Card_1", "wait 2");
            int coins = int.Parse(s.Get<Text>(Equipment + "NotificationGift/Card_1/Text").text);
            Assert.InRange(coins, 350, 399);
            Assert.Equal(before["Coins"] + coins, Amounts()["Coins"]);

            // Card_2 is the ad card; what it pays is visible only in the log.
            string log = s.Run("click " + Equipment + "NotificationGift/Card_2", "wait 3");
            // Group 1 is the item name and group 2 the count, e.g. "saving reward: Potions, count:
            // 2" means Potions rose by 2.
            Match reward = Regex.Match(log, "saving reward: (.+), count: (\\d+)");
            Assert.Equal(before[reward.Groups[1].Value] + int.Parse(reward.Groups[2].Value), Amounts()[reward.Groups[1].Value]);
            Assert.Contains("[Notification] ScheduleLocalNotification", log);
            Assert.False(s.Find(Equipment + "NotificationGift").activeSelf);
            // The next gift is three hours out, so a few seconds later the countdown reads 02:59.
            Assert.StartsWith("02:59:", s.Get<Text>(Equipment + "BrifcaseHolder/Timer").text);
            DateTime stamped = DateTime.Parse(Session.Value("last_notification", "BonusData"), CultureInfo.InvariantCulture);
            // last_notification is restamped to the moment of taking the gift, within a minute.
            Assert.InRange((DateTime.Now - stamped).TotalSeconds, 0, 60);
        }
        // Closed at the ad card and opened again when the next gift is due (at once here), one tap shows one ad.
        using (Session s = Player(3, Day(0), Time(-4)).Sql("UPDATE BonusData SET notification_time_seconds = @0", 0).ToMenu())
        {
            string[] open = { "click " + Equipment + "BrifcaseHolder", "wait 1", "click " + Equipment + "NotificationGift/Card_1", "wait 2" };
            s.Run("click RootUI/MainMenu/Start", "wait 1", "click RootUI/LevelSelection/Shop", "wait 1");
            s.Run(open);
            s.Run("click " + Equipment + "NotificationGift/Close", "wait 3");
            s.Run(open);
            // Exactly one "Show replay" match, although the gift was opened twice.
            Assert.Single(Regex.Matches(s.Run("click " + Equipment + "NotificationGift/Card_2", "wait 3"), "Show replay"));
        }
    }

    [Fact]
    public void SharingAddsCoinsSavesItAndHidesTheShareButtons()
    {
        // Time(-1) keeps the briefcase out of the way, so only the share reward changes coins.
        using (Session s = ToMap(3, Day(0), Time(-1)))
        {
            int coins = Amounts()["Coins"];
            Assert.True(s.Find("RootUI/LevelSelection/Share").activeInHierarchy);
            s.Run("click RootUI/LevelSelection/Share/Facebook", "wait 1");
            // Sharing pays a flat 3000 coins, and code_shared is stored as the text "True".
            Assert.Equal(coins + 3000, Amounts()["Coins"]);
            Assert.Equal("True", Session.Value("code_shared", "GameSettings"));
            Assert.False(s.Find("RootUI/LevelSelection/Share").activeInHierarchy);
        }
    }

    [Fact]
    public void WheelOfFortuneOpensFromTheBonusButtonAndCloses()
    {
        using (Session s = ToMap(3, Day(0), Time(-1)))
        {
            s.Run("click RootUI/LevelSelection/Bonus", "wait 1");
            Assert.True(s.Find("RootUI/WheelOfFortune").activeSelf);
            s.Run("click RootUI/WheelOfFortune/Close", "wait 1");
            Assert.False(s.Find("RootUI/WheelOfFortune").activeSelf);
        }
    }

    [Fact]
    public void LevelDesignJumpIsRefusedAndTheGameGoesOn()
    {
        using (Session s = ToMap(3, Day(0), Time(-1)))
        {
            // Kept so that Assert.Same can show the failed scene load did not replace the running
            // RootUI.
            RootUI root = s.Get<RootUI>("RootUI");
            string log = s.Run("click RootUI/LevelSelection/BonusLevels", "wait 1");
            Assert.Contains("Scene 'level_design' couldn't be loaded", log);
            Assert.Same(root, s.Get<RootUI>("RootUI"));
            Assert.True(s.Find("RootUI/LevelSelection").activeInHierarchy);
            s.Run("click RootUI/LevelSelection/Shop", "wait 1");
            Assert.True(s.Find("RootUI/ShopUI").activeInHierarchy);
        }
    }

    /// <summary>Loads the bonus data stored as given, drawing with the seed; returns the raised streak (0: none) and what is stored.</summary>
    static string Streak(string lastPlayed, int streak, out int raised, int seed = 1)
    {
        // The menu is never loaded here; Initialize is called directly on the seeded data.
        using (Session s = Player(1, lastPlayed, Time(-1), streak))
        {
            // Seeding Unity's random makes each reward draw repeat for a given seed; callers vary
            // the seed to reach other draws.
            UnityEngine.Random.InitState(seed);
            int shown = 0;
            Dictionary<string, int> rewards = null;
            // If BonusDay never fires, shown stays 0, which is how "no streak raised" is reported.
            BonusDaysDataEvent handler = (days, r) => { shown = days; rewards = r; };
            BonusDaysData.BonusDay += handler;
            try
            {
                // Initialize is expected to return true only on a first run, when no last_played
                // was given.
                Assert.Equal(lastPlayed == null, BonusDaysData.Instance.Initialize());
            }
            finally
            {
                // Removed in finally so a failed assert doesn't leave the handler writing into
                // later calls' locals.
                BonusDaysData.BonusDay -= handler;
            }
            if (rewards != null)
            {
                // One draw per entry.
                Assert.InRange(rewards["Coins"], 250, 299);
                Assert.Equal(2, rewards.Count);
            }
            raised = shown;
            return Session.Value("last_played || ' ' || successive_played_days", "BonusData");
        }
    }

    [Fact]
    public void StreakGrowsAfterYesterdayRestartsAfterAGapAndPaysOncePerDay()
    {
        int raised;
        // Yesterday with streak 4 becomes today with 5, and the event reports day 5.
        Assert.Equal(Day(0) + " 5", Streak(Day(-1), 4, out raised));
        Assert.Equal(5, raised);
        // A three-day gap restarts at 1, and day 1 is still paid.
        Assert.Equal(Day(0) + " 1", Streak(Day(-3), 4, out raised));
        Assert.Equal(1, raised);
        // The same day, or a clock set back, pays and writes nothing.
        Assert.Equal(Day(0) + " 4", Streak(Day(0), 4, out raised));
        Assert.Equal(0, raised);
        // Tomorrow as the last play stands for a clock set back.
        Assert.Equal(Day(1) + " 4", Streak(Day(1), 4, out raised));
        Assert.Equal(0, raised);
        // The first run stores today with no streak and pays nothing.
        Assert.Equal(Day(0) + " 0", Streak(null, 4, out raised));
        Assert.Equal(0, raised);
        // Every key of an entry can be drawn, the last one too.
        var drawn = new HashSet<string>();
        // Runs beside Streak's own handler and gathers keys over 20 seeds of the same day-2 draw.
        BonusDaysDataEvent seen = (days, r) => drawn.UnionWith(r.Keys);
        BonusDaysData.BonusDay += seen;
        for (int i = 0; i < 20; i++)
            Streak(Day(-1), 1, out raised, i);
        BonusDaysData.BonusDay -= seen;
        Assert.Contains("Kamikaze Bee", drawn);
    }

    [Fact]
    public void GiftIsDueThreeHoursAfterTheLastAndIsDrawnByUserLevel()
    {
        // A fixed past timestamp makes the due time exact: 10:00 plus three hours is 13:00.
        using (Session s = Player(2, Day(0), "2020-05-01 10:00:00"))
        {
            // GameData is loaded first, and again after userLevel changes, because the gift draw
            // follows the user level.
            GameData.Instance.Initialize();
            BonusDaysData.Instance.Initialize();
            Assert.Equal(new DateTime(2020, 5, 1, 13, 0, 0), BonusDaysData.Instance.NextNotificationTime);

            Dictionary<string, int> rewards = BonusDaysData.Instance.GetNotificationRewards();
            Assert.InRange(rewards["Coins"], 250, 299);
            Assert.Equal(2, rewards.Count);

            // Every key of an entry can be drawn, the last ones too.
            var drawn = new HashSet<string>();
            for (int i = 0; i < 20; i++)
                drawn.UnionWith(BonusDaysData.Instance.GetNotificationRewards().Keys);
            Assert.Contains("Penguin", drawn);

            BonusDaysData.Instance.UpdateNotificationDates();
            DateTime stamped = DateTime.Parse(Session.Value("last_notification", "BonusData"), CultureInfo.InvariantCulture);
            // 10800 seconds is the three-hour interval counted from the new stamp.
            Assert.Equal(stamped.AddSeconds(10800), BonusDaysData.Instance.NextNotificationTime);

            // A user level with no entry draws nothing.
            s.Sql("UPDATE GameSettings SET userLevel = @0", 9);
            GameData.Instance.Initialize();
            Assert.Null(BonusDaysData.Instance.GetNotificationRewards());
        }
    }

    [Fact]
    public void RestartDuringTheShopTutorialLoadsAndTicksTheGiftTimer()
    {
        using (Session s = Player(3, Day(0), Time(-1)))
        {
            // With ShopTutorial at 0, Start goes to the shop with its tutorial showing.
            PlayerPrefs.SetInt("ShopTutorial", 0);
            s.ToMenu().Run("click RootUI/MainMenu/Start", "wait 1");
            Assert.True(s.Find("RootUI/ShopUI/ShopTutorial").activeInHierarchy);
            Text timer = s.Get<Text>(Equipment + "BrifcaseHolder/Timer");
            // The gift is due an hour after the two-hour mark set by Time(-1), so the timer reads
            // 01:59 and the briefcase can't be tapped yet.
            Assert.StartsWith("01:59:", timer.text);
            Assert.False(s.Get<Button>(Equipment + "BrifcaseHolder").interactable);
            // Counts RootUI.TIMER_TICK over two seconds; 2 to 3 allows for where the wait falls
            // against the tick.
            int ticks = 0;
            TimerEvent count = () => ticks++;
            RootUI.TIMER_TICK += count;
            s.Run("wait 2");
            RootUI.TIMER_TICK -= count;
            Assert.InRange(ticks, 2, 3);
        }
    }

    [Fact]
    public void GiftWithoutAdsClosesAfterTheCoinsAndLevelOneGetsNoNotification()
    {
        using (Session s = Player(3, Day(0), Time(-4)))
        {
            // With ad_choice "False", Card_1 closes the gift and the ad card never shows.
            s.Sql("UPDATE GameSettings SET ad_choice = @0", "False").ToMenu().Run("click RootUI/MainMenu/Start", "wait 1", "click RootUI/LevelSelection/Shop", "wait 1",
                "click " + Equipment + "BrifcaseHolder", "wait 1", "click " + Equipment + "NotificationGift/Card_1", "wait 3");
            Assert.False(s.Find(Equipment + "NotificationGift").activeSelf);
            Assert.False(s.Find(Equipment + "NotificationGift/Card_2").activeSelf);
        }
        // A first run at user level 1 schedules no notification.
        using (Session s = Player(1, null, null))
        {
            // Null dates leave the fresh data as stored, so this is a first run, logged with
            // today's date.
            string log = s.ToMenu().Run("click RootUI/MainMenu/Start", "wait 1");
            Assert.Contains("first day: " + Day(0), log);
            Assert.DoesNotContain("ScheduleLocalNotification", log);
        }
    }
}
