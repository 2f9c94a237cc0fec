/*
 * Checks the helper animals in play by counting the static game events a fight raises. Events
 * subscribes its handlers when built and removes them in Dispose. Each test opens it in a using
 * block inside the Session's, so the log holds only that test's round. Play and Shoot drive the
 * round by tapping targets found in Host.AllObjects. Set-ups edit the Npc and Weapons tables
 * through SQL, or unlock through NPCManager, before Start, so the round is built with those
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BitStrap;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Helper animals: the NPC card bar charges with the elixir of the enemies killed, a click
/// summons the helper, which walks to the enemies, hits them, takes their blows and dies; it pauses
/// with the game, and NPCManager keeps the unlocks and levels in the database.
/// </summary>
public class HelperTests
{
    /// <summary>Records the helper and enemy events of a round, one line each.</summary>
    sealed class Events : IDisposable
    {
        /// <summary>
        /// One line per event in the order raised; tests count lines by prefix and print the whole
        /// log when an assert fails.
        /// </summary>
        public readonly List<string> Log = new List<string>();
        readonly NPCCharacterHitEvent hit;
        readonly EnemyCharacterEventNPC attack;
        readonly NPCCharacterEvent killed;
        readonly EnemyKilledEvent enemyKilled;
        readonly BulletEvents shot;

        public Events()
        {
            // Each handler is kept in a field because Dispose has to remove the very delegates
            // added here.
            hit = (e, n) => Log.Add("hit by " + Name(n));
            attack = (e, n) => Log.Add("attack " + Name(n));
            killed = n => Log.Add("killed " + Name(n));
            // A null weapon is logged as the helper's kill; any other kill names the weapon.
            enemyKilled = (e, w, p) => Log.Add("enemy killed by " + (w == null ? "helper" : w.Name));
            shot = (o, w) => Log.Add("shot " + o.name + " " + w.Name);
            NPCCharacter.Hit += hit;
            EnemyCharacter.EnemyAttackNPC += attack;
            NPCCharacter.Killed += killed;
            EnemyCharacter.Enemykilled += enemyKilled;
            Bullet.Hit += shot;
        }

        /// <summary>
        /// Senders are cast to Component for their GameObject name; a sender that is not a
        /// Component throws InvalidCastException.
        /// </summary>
        static string Name(object o) { return ((Component)o).name; }

        /// <summary>
        /// Matching is by prefix. "killed" matches only helper deaths such as "killed Beaver",
        /// because enemy deaths begin with "enemy".
        /// </summary>
        public int Count(string prefix) { return Log.Count(l => l.StartsWith(prefix)); }

        /// <summary>
        /// The events are static, so handlers left subscribed would keep writing to this log in
        /// later tests.
        /// </summary>
        public void Dispose()
        {
            NPCCharacter.Hit -= hit;
            EnemyCharacter.EnemyAttackNPC -= attack;
            NPCCharacter.Killed -= killed;
            EnemyCharacter.Enemykilled -= enemyKilled;
            Bullet.Hit -= shot;
        }
    }

    static NPCCharacter Helper(string name)
    {
        // Only active objects tagged NPC count, so a helper that is no longer active reads as
        // null.
        GameObject go = Host.AllObjects.FirstOrDefault(o => o.name == name && o.tag == "NPC" && o.activeInHierarchy);
        return go == null ? null : go.GetComponent<NPCCharacter>();
    }

    /// <summary>
    /// Every half second taps a give-away bubble, or else the front enemy, until the condition holds.
    /// </summary>
    static bool Play(Session s, Func<bool> until)
    {
        // At most 120 turns of half a second, 60 simulated seconds, then the condition's value at
        // that point is returned.
        for (int i = 0; i < 120 && !until(); i++)
        {
            // A give-away bubble goes first. Otherwise the tap goes to the active enemy under an
            // "enemies" parent with the smallest x below 8.
            GameObject e = Host.AllObjects.Where(o => o.activeInHierarchy && o.GetComponent<GiveAwayWeapon>() != null).FirstOrDefault()
                ?? Host.AllObjects.Where(o => o.activeInHierarchy && o.tag == "enemy" && o.transform.parent != null
                    && o.transform.parent.name == "enemies" && o.transform.position.x < 8).OrderBy(o => o.transform.position.x).FirstOrDefault();
            if (e != null)
                s.Run(Session.Tap(e.transform.position));
            s.Run("wait 0.5");
        }
        return until();
    }

    static void Shoot(Session s, Events ev, int kills)
    {
        // The goal is relative to kills already logged: one earlier kill and kills 2 give a goal
        // of 3.
        int goal = ev.Count("enemy killed") + kills;
        Assert.True(Play(s, () => ev.Count("enemy killed") >= goal), "enemies killed: " + ev.Count("enemy killed"));
    }

    /// <summary>Starts level 1 with the helpers but the Pig unlocked at cost 1, shoots one enemy and summons the Beaver.</summary>
    static void SummonBeaver(Session s, Events ev)
    {
        // Pig's row is left untouched, so its card stays hidden while the others cost one elixir.
        s.Sql("UPDATE Npc SET unlocked = @0, cost = @1 WHERE name <> @2", "True", 1, "Pig");
        s.Run("click RootUI/MainMenu/Start", "wait 4");
        // One kill charges a one-elixir card, so the Beaver's card can be clicked.
        Shoot(s, ev, 1);
        s.Run("click HudUI/NPCHudUI/Beaver", "wait 1");
    }

    static bool WaitFor(Session s, Func<bool> done, float seconds)
    {
        // Unlike the win-screen WaitFor, this one reports the outcome instead of failing, so
        // callers can attach the event log to their assert.
        for (float t = 0; t < seconds && !done(); t += 0.5f)
            s.Run("wait 0.5");
        return done();
    }

    [Fact]
    public void CardChargesWithKillsAndSummonsABeaverThatFightsTheEnemy()
    {
        using (var s = new Session().ToMenu())
        using (var ev = new Events())
        {
            // Unlocked before Start so the round builds the Beaver's card.
            NPCManager.Instance.UnlockNPC("Beaver");
            s.Run("click RootUI/MainMenu/Start", "wait 4");
            Button card = s.Get<Button>("HudUI/NPCHudUI/Beaver");
            Assert.True(card.gameObject.activeInHierarchy);
            // The card starts uncharged and shows its cost of 3.
            Assert.False(card.interactable);
            Assert.False(s.Find("HudUI/NPCHudUI/Pig").activeInHierarchy);
            Assert.Equal("3", s.Get<Text>("HudUI/NPCHudUI/Beaver/Text").text);

            // Two kills leave it uncharged; the third reaches the cost of 3.
            Shoot(s, ev, 2);
            Assert.False(card.interactable);
            Shoot(s, ev, 1);
            Assert.True(card.interactable);
            s.Run("click HudUI/NPCHudUI/Beaver");
            NPCCharacter beaver = Helper("Beaver");
            // A summoned helper is parented under NPCManager/npcs and placed at a fixed spawn
            // point.
            Assert.Equal(s.Find("NPCManager/npcs").transform, beaver.transform.parent);
            Assert.Equal(new Vector3(-5f, -1.35f, 0f), beaver.transform.position);
            // Summoning spends the charge, so the card is disabled again.
            Assert.False(card.interactable);

            s.Run("wait 2");
            // Two seconds later the Beaver is right of its spawn point, walking toward the
            // enemies.
            Assert.True(beaver.transform.position.x > -4.5f);
            Assert.True(WaitFor(s, () => ev.Count("enemy killed by helper") > 0, 20), string.Join("\n", ev.Log));
            Assert.True(ev.Count("hit by Beaver") >= 1);
            Assert.True(ev.Count("attack Beaver") >= 1);
        }
    }

    [Fact]
    public void GiveAwayOfLevel3UnlocksTheBeaverWhoseCardThenCharges()
    {
        // Every node is unlocked, and levels 1 and 2 (id below 3) are cleared and played once, so
        // Start opens the map and node 3 can be started.
        string data = Session.Prepared(s => s.Sql("UPDATE Node SET locked = @0", "False").Sql("UPDATE Node SET cleared = @0, playCount = @1 WHERE id < @2", "True", 1, 3));
        using (var s = new Session(data).ToMenu())
        using (var ev = new Events())
        {
            s.Run("click RootUI/MainMenu/Start", "wait 2", "click RootUI/LevelSelection/Scroll View/Viewport/Content/World/Node_3/Text", "wait 4");
            // The Beaver is still locked, so it has no card until the give-away found in level 3
            // is tapped. The unlock is written in lower case.
            Assert.False(s.Find("HudUI/NPCHudUI/Beaver").activeInHierarchy);
            Assert.True(Play(s, () => NPCManager.Instance.isUnlocked("Beaver")));
            Assert.Equal("true", Session.Value("unlocked", "Npc where name = @0", "Beaver"));
            Button card = s.Get<Button>("HudUI/NPCHudUI/Beaver");
            Assert.True(card.gameObject.activeInHierarchy);
            Assert.False(card.interactable);

            // Further kills charge the new card until it can be clicked.
            Assert.True(Play(s, () => card.interactable));
            s.Run("click HudUI/NPCHudUI/Beaver");
            Assert.NotNull(Helper("Beaver"));
        }
    }

    [Theory]
    [InlineData("Beaver")]
    [InlineData("Chicken")]
    [InlineData("Pig")]
    public void HelperFightsTheMinionsUntilTheirBlowsKillIt(string name)
    {
        using (var s = new Session().ToMenu())
        using (var ev = new Events())
        {
            // The Pig's shots do no harm here, so the minions reach it.
            s.Sql("UPDATE Npc SET unlocked = @0, cost = @1, health = @2", "True", 1, 12).Sql("UPDATE Weapons SET damage_level_0 = @0 WHERE name = @1", 0, "M29");
            s.Run("click RootUI/MainMenu/Start", "wait 4");
            Shoot(s, ev, 1);
            s.Run("click HudUI/NPCHudUI/" + name);
            NPCCharacter helper = Helper(name);
            Assert.NotNull(helper);

            // The Pig shoots the M29, so its fight shows as Bullet.Hit lines; the others raise
            // NPCCharacter.Hit.
            Assert.True(WaitFor(s, () => ev.Count("killed") > 0, 40), string.Join("\n", ev.Log));
            Assert.True(ev.Count(name == "Pig" ? "shot Minion M29" : "hit by " + name) >= 1);
            // A minion's blow takes 5 of its 12: the third kills it.
            Assert.Equal(3, ev.Log.TakeWhile(l => !l.StartsWith("killed")).Count(l => l.StartsWith("attack " + name)));
            // The helper dies once, and its collider is switched off at death.
            Assert.Equal(1, ev.Count("killed " + name));
            Assert.False(helper.GetComponent<Collider2D>().enabled);

            // Two seconds later the helper is gone, and no second death was raised.
            s.Run("wait 2");
            Assert.Null(Helper(name));
            Assert.Equal(1, ev.Count("killed"));
        }
    }

    [Fact]
    public void HelperStopsWhileTheGameIsPausedOrACardIsFound()
    {
        using (var s = new Session().ToMenu())
        using (var ev = new Events())
        {
            SummonBeaver(s, ev);
            Transform beaver = Helper("Beaver").transform;

            float x = beaver.position.x;
            // While paused the helper's x stays put; after Resume it advances.
            s.Run("click HudUI/Panel/Pause", "wait 2");
            Assert.Equal(x, beaver.position.x);
            s.Run("click RootUI/PauseUI/Resume", "wait 1");
            Assert.True(beaver.position.x > x);

            // A give-away helper found during the round plays its card and holds the game meanwhile.
            x = beaver.position.x;
            // Unlocking mid-round starts the card-found animation at once.
            NPCManager.Instance.UnlockNPC("Pig");
            Assert.True(Singleton<CardFoundHandler>.Instance.AnimationRunning);
            // While the animation runs the helper holds still; once it ends, the helper walks on.
            s.Run("wait 0.3");
            Assert.Equal(x, beaver.position.x);
            s.Run("wait 2");
            Assert.True(beaver.position.x > x);
        }
    }

    [Fact]
    public void ReplayRemovesTheHelpersAndTheCardsStartEmptyAndPayOncePerClick()
    {
        using (var s = new Session().ToMenu())
        using (var ev = new Events())
        {
            SummonBeaver(s, ev);
            Assert.NotNull(Helper("Beaver"));

            // Replay empties the npcs container of every helper.
            s.Run("click HudUI/Panel/Pause", "wait 1", "click RootUI/PauseUI/Replay", "wait 3");
            Assert.Null(Helper("Beaver"));
            Assert.Equal(0, s.Find("NPCManager/npcs").transform.childCount);
            Button card = s.Get<Button>("HudUI/NPCHudUI/Beaver");
            Assert.True(card.gameObject.activeInHierarchy && s.Find("HudUI/NPCHudUI/Chicken").activeInHierarchy);
            Assert.False(card.interactable);
            // A grayscale fill of 1 is an empty charge.
            Assert.Equal(1f, s.Get<Image>("HudUI/NPCHudUI/Beaver/grayScale").fillAmount);

            // Two kills hold two summons of a one-elixir helper: each click pays its cost once.
            Shoot(s, ev, 2);
            s.Run("click HudUI/NPCHudUI/Beaver");
            // After the first summon one charge is left, so the card stays clickable. The second
            // summon empties it, and two Beavers stand.
            Assert.True(card.interactable);
            s.Run("click HudUI/NPCHudUI/Beaver");
            Assert.False(card.interactable);
            Assert.Equal(2, s.Find("NPCManager/npcs").transform.childCount);
            // The Chicken's card paid for both clicks, and its next charge makes it ready again.
            Shoot(s, ev, 1);
            Assert.True(s.Get<Button>("HudUI/NPCHudUI/Chicken").interactable);
        }
    }

    [Fact]
    public void ManagerSavesAnUnlockOnceRefusesAnUnknownHelperAndKeepsTheLevel()
    {
        string data;
        using (var s = new Session().ToMenu())
        {
            NPCManager m = NPCManager.Instance;
            // The equipment panel writes lower-case 'true'.
            s.Sql("UPDATE Npc SET unlocked = @0 WHERE name = @1", "true", "Pig");
            // Reloads the helpers from the Npc table, so the Pig's SQL change is picked up.
            m.ParseData(1);
            // The repeated Chicken unlock adds no second entry and the unknown Dragon is skipped;
            // the list keeps the unlock order.
            m.UnlockNPC("Chicken", true);
            m.UnlockNPC("Chicken", true);
            m.UnlockNPC("Dragon");
            Assert.Equal(new[] { "Pig", "Chicken" }, m.UnlockedNpcList);
            Assert.Equal("true", Session.Value("unlocked", "Npc where name = @0", "Chicken"));
            // Only the Level setter is used here, yet the second session reads 2, so setting the
            // level saves it.
            m.GetNpcCharacterByName("Beaver").Level = 2;
            data = s.Data;
        }
        using (var s = new Session(data).ToMenu())
        {
            Assert.Equal(2, NPCManager.Instance.GetNpcCharacterByName("Beaver").Level);
            Assert.Equal(new[] { "Pig", "Chicken" }, NPCManager.Instance.UnlockedNpcList);
        }
    }
}
