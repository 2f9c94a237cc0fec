/*
 * Starts a new game from the menu and plays level 1 through Session's clicks, taps and waits,
 * reading HUD texts and live enemies back from the scene. The later tests call EnemyManager,
 * HudUI, TutorialHandler and EnemyCharacter directly inside the same running session. Enemies
 * finds the round's live copies by their parent, and ShootAll keeps tapping the hittable ones, so
 * a test can clear the field without knowing positions. Static events are subscribed before the
 * session and removed in finally, so recorded lists hold only the current test's events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Playing a round: level 1 of a new game through the player — the tutorial, tapping to
/// shoot, the HUD, the attack on the hero and the win — then the rules these rest on.
/// </summary>
public class RoundTests
{
    /// <summary>The live enemies of the round (copies under EnemyManager/enemies).</summary>
    static List<EnemyCharacter> Enemies()
    {
        // Only active objects under a parent named "enemies" with an EnemyCharacter count; the
        // list is rebuilt on every call, so a destroyed enemy drops out on the next call.
        return Host.AllObjects.Where(o => o.activeInHierarchy && o.transform.parent != null && o.transform.parent.name == "enemies")
            .Select(o => o.GetComponent<EnemyCharacter>()).Where(e => e != null).ToList();
    }

    /// <summary>Level 1 of a new game, up to the tutorial Minion standing still under its hint.</summary>
    static Session StartLevel1()
    {
        Session s = new Session().ToMenu();
        // Four seconds lets the tutorial Minion walk in and stop under its hint.
        s.Run("click RootUI/MainMenu/Start", "wait 4");
        return s;
    }

    /// <summary>Taps every enemy that can be hit, once a second, until none is left or time is up.</summary>
    static void ShootAll(Session s, float seconds, Func<bool> done)
    {
        // done is checked before each one-second round, so ShootAll(s, 5, ...) taps for at most
        // five rounds.
        for (float t = 0; t < seconds && !done(); t += 1f)
        {
            // A disabled collider marks an enemy that can't be hit, such as one already killed, so
            // it is skipped.
            foreach (EnemyCharacter e in Enemies().Where(e => e.CharCollider.enabled))
                s.Run(Session.Tap(e.transform.position));
            s.Run("wait 1");
        }
    }

    [Fact]
    public void Level1_ShowsItsTitle_AndTheTutorialHoldsTheHeroAndTheSpawnerOnTheFirstMinion()
    {
        using (Session s = new Session().ToMenu())
        {
            // A short wait catches the Minion still entering from the right, around x 7 to 8.
            s.Run("click RootUI/MainMenu/Start", "wait 0.1");
            Assert.Equal("Level 1", s.Text("RoundInfo/TitleText"));
            Assert.Equal("First wave", s.Text("RoundInfo/DescriptionText"));
            EnemyCharacter minion = Assert.Single(Enemies());
            Assert.Equal("Minion", minion.name);
            Assert.InRange(minion.transform.position.x, 6.9f, 8f);
            // Pos[0] is the first lane's y, compared to two decimals.
            Assert.Equal(EnemyManager.Instance.Pos[0], minion.transform.position.y, 2);

            // The hero is held: a tap before the Minion stops fires nothing.
            s.Run("wait 1", Session.Tap(minion.transform.position), "wait 1");
            // The clip is still full, so the tap did not fire.
            Assert.Equal("5/5", s.Text("HudUI/Panel/QuiverText"));

            s.Run("wait 2");
            Assert.Equal("Tap an enemy to shoot it", s.Text("TutorialHandler/Hint/Text"));
            Assert.True(s.Find("TutorialHandler/Hint").activeInHierarchy);
            Vector3 stopped = minion.transform.position;
            // Stopped between x 4.5 and 6, which is where the hint appears.
            Assert.InRange(stopped.x, 4.5f, 6f);

            // The Minion stands and no other enemy comes while the hint is up.
            s.Run("wait 5");
            // Exact equality: the Minion hasn't moved at all during the five seconds.
            Assert.Equal(stopped, minion.transform.position);
            Assert.Single(Enemies());
            Assert.Equal("100/100", s.Text("HudUI/Panel/HealthText"));
        }
    }

    [Fact]
    public void TappingAnEnemy_FiresTheShotgun_EmptiesAndRefillsTheClip_AndAKillPaysItsCoins()
    {
        using (Session s = StartLevel1())
        {
            EnemyCharacter minion = Enemies()[0];
            Assert.Equal("5/5", s.Text("HudUI/Panel/QuiverText"));

            // One shot uses one of five slots. The Minion, which starts at 20 health, is hurt but
            // alive, and its Base is still shown.
            s.Run(Session.Tap(minion.transform.position), "wait 0.5");
            Assert.Equal("4/5", s.Text("HudUI/Panel/QuiverText"));
            Assert.InRange(minion.Health, 0.5, 19.5);
            Assert.True(minion.transform.Find("Base").gameObject.activeSelf);
            Assert.Equal("0", s.Text("HudUI/Panel/CoinsText"));

            // minion == null uses Unity's destroyed-object equality, so the loop ends once the
            // Minion is destroyed or at 0 health.
            ShootAll(s, 5, () => minion == null || minion.Health <= 0);
            Assert.Equal("10", s.Text("HudUI/Panel/CoinsText"));
            // The kill's 10 coins also appear as a pooled message in the "show" scene dump.
            Assert.Contains("text   MessagePool/Message(Clone)/Text = \"10\"", s.Run("show"));

            // Tutorial 1 is done: saved, its hint gone, and the spawner goes on.
            Assert.False(s.Find("TutorialHandler/Hint").activeInHierarchy);
            // Tutorial 1 is stored as finished in the Tutorial table, as the text "True".
            Assert.Equal("True", Session.Value("finished", "Tutorial where id = @0", 1));
            Assert.Null(TutorialHandler.Instance.GetUnfinishedTutorialById(1));

            // Five seconds later the clip is refilled and the spawner has sent more enemies.
            s.Run("wait 5");
            Assert.Equal("5/5", s.Text("HudUI/Panel/QuiverText"));
            Assert.NotEmpty(Enemies());
        }
    }

    [Fact]
    public void AnEnemyThatReachesTheHero_LowersHisHealthBar()
    {
        using (Session s = StartLevel1())
        {
            EnemyCharacter minion = Enemies()[0];
            ShootAll(s, 5, () => minion.Health <= 0);
            // Waits up to 30 s (60 × 0.5) for the first hit on the hero.
            for (int i = 0; i < 60 && s.Text("HudUI/Panel/HealthText") == "100/100"; i++)
                s.Run("wait 0.5");
            // One hit costs 5 of 100 health. The attacker is the leftmost enemy, standing at x
            // −5.5 to −5, and the bar fill is 95/100 = 0.95.
            Assert.Equal("95/100", s.Text("HudUI/Panel/HealthText"));
            EnemyCharacter attacker = Enemies().OrderBy(e => e.transform.position.x).First();
            Assert.InRange(attacker.transform.position.x, -5.5f, -5f);
            Assert.Equal(0.95f, s.Get<Image>("HudUI/Panel/HealthBar").fillAmount, 3);
        }
    }

    [Fact]
    public void WaveTokens_CountTheEnemies_SpawnInLanes_AndHoldUntilTheFieldIsClear()
    {
        // Level 1 "1,-1,0,1>5,-3|2,1_1,-1": after the tutorial Minion dies, one Minion with 5 more health,
        // then two in one tick 3 s later, then nothing while they live.
        var born = new List<KeyValuePair<float, IEnemyCharacter>>();
        // Stamps each birth with Time.time so the spacing between spawns can be measured.
        EnemyCharacterEvent onBorn = e => born.Add(new KeyValuePair<float, IEnemyCharacter>(Time.time, e));
        EnemyCharacter.EnemyBorn += onBorn;
        try
        {
            using (Session s = StartLevel1())
            {
                EnemyManager m = EnemyManager.Instance;
                // Four enemies in level 1: the tutorial Minion plus the three that follow.
                Assert.Equal(4, m.TotalEnemy);
                EnemyCharacter tutorial = Enemies()[0];
                ShootAll(s, 5, () => tutorial.Health <= 0);
                // Drops the tutorial Minion's birth so that only the wave is left.
                born.Clear();
                s.Run("wait 12");
                Assert.Equal(3, born.Count);
                // 25 is the Minion's base 20 plus the boost of 5; the next one has no boost and
                // keeps 20.
                Assert.Equal(25, born[0].Value.Health);
                Assert.Equal(20, born[1].Value.Health);
                // Three seconds apart to one decimal, and the third enemy is born in the same tick
                // as the second.
                Assert.Equal(3f, born[1].Key - born[0].Key, 1);
                Assert.Equal(born[1].Key, born[2].Key);
                Assert.False(m.AllSpawned);
                // The unconsumed "-1" token is left in LevelData while the field still has living
                // enemies.
                Assert.Equal(new[] { "-1" }, m.LevelData);

                // "2,0,1>0>1,-3|3,2_1,-1,-2|-1|50,6,3>0|4|1,-2|5|2,-5,-1,-4,7>0>2_2,-1": 8 enemies, one empty tick.
                m.ParseData(2);
                Assert.Equal(8, m.TotalEnemy);
                Assert.Equal(9, m.Stats.Total);
                Assert.Equal(130, m.Stats.Coins);
                m.ParseData(3);
                Assert.Equal(6, m.TotalEnemy);
                Assert.Contains(" : 4\n", m.Stats.ToString());
                // Ground lanes cycle on from the first spawn's lane 0; flyers enter at (10, 0).
                Assert.Equal(new[] { -1.35f, -2f, -0.75f, -1.35f }, Enumerable.Range(0, 4).Select(k => m.GetRandomPosition().y).ToArray());
                Assert.InRange(m.GetRandomPosition().x, 7f, 8f);
                Assert.Equal(new Vector3(10f, 0f, 0f), m.GetRandomPosition(true));
                // A boost without a lane.
                s.Sql("UPDATE LevelData SET data = @0 WHERE node_id = @1", "1|4,2|3|1", 1);
                // ParseData rereads LevelData from the database, so it parses the row just
                // written.
                m.ParseData(1);
                Assert.Equal(2, m.TotalEnemy);
            }
        }
        finally { EnemyCharacter.EnemyBorn -= onBorn; }
    }

    [Fact]
    public void Clip_EmptiesOneSlotAShot_RefillsByTheReload_AndBlocksTheShotWhenEmpty()
    {
        using (Session s = new Session().ToMenu())
        {
            // 40 Mp5 rounds and an unlocked row let the test switch to Mp5 later.
            s.Sql("update Weapons set counts = @0 where name = @1", 40, "Mp5").Sql("insert into Unlocked_Weapon (id, name) values (@0, @1)", 2, "Mp5");
            s.Run("click RootUI/MainMenu/Start", "wait 4");
            HudUI hud = s.Get<HudUI>("HudUI");
            Weapon shotgun = WeaponsManager.Instance.GetWeaponByName("Shotgun");

            // The Shotgun never runs out: a shot keeps its count and empties a slot, down to 0.
            for (int k = 0; k < 6; k++)
                shotgun.Count -= 1;
            // Six shots leave the count at 999, while the five-slot clip empties and stops at 0.
            Assert.Equal(999, shotgun.Count);
            Assert.Equal(0, hud.QuiverCounter);
            Assert.Equal("0/5", s.Text("HudUI/Panel/QuiverText"));
            s.Run(Session.Tap(Enemies()[0].transform.position));
            // With an empty clip, the tap creates no bullet anywhere in the scene.
            Assert.DoesNotContain(Host.AllObjects, o => o.name == "Bullet(Clone)");
            for (int k = 0; k < 7; k++)
                hud.QuiverFiller();
            // Seven refills from 0 still stop at the maximum of 5.
            Assert.Equal(5, hud.QuiverCounter);

            // Clip upgrades add slots: level 2 gives 5 + 4.
            ((Dictionary<string, object>)shotgun.ExtraData["secondary_weapon"])["current_level"] = 2;
            // ResetQuiver recomputes the maximum from the upgrade level just written into
            // ExtraData, so it becomes 9, with nine slot icons showing.
            hud.ResetQuiver();
            Assert.Equal(9, hud.MaxQuiver);
            Assert.Equal(9, s.Find("HudUI/Panel/Shotgun").transform.Cast<Transform>().Count(c => c.gameObject.activeSelf));

            // Mp5 reloads a whole magazine, but no more than its count.
            hud.OnWeaponsSwitchedHandler("Mp5");
            Assert.Equal("30/30", s.Text("HudUI/Panel/QuiverText"));
            // Switching to Mp5 hides the Shotgun's slot icons and shows a 30-round magazine.
            Assert.False(s.Find("HudUI/Panel/Shotgun").activeSelf);
            Weapon mp5 = WeaponsManager.Instance.GetWeaponByName("Mp5");
            for (int k = 0; k < 30; k++)
                mp5.Count -= 1;
            Assert.Equal(10, mp5.Count);
            Assert.Equal(0, hud.QuiverCounter);
            // Thirty shots take the count from 40 to 10; the refill is capped by it, min(30, 10) =
            // 10.
            hud.QuiverFiller();
            Assert.Equal("10/30", s.Text("HudUI/Panel/QuiverText"));
        }
    }

    [Fact]
    public void Damage_LowersHealthAndTheBar_KillsOnce_AndSparesEnemiesOffScreen()
    {
        int kills = 0;
        EnemyKilledEvent onKill = (e, w, p) => kills++;
        EnemyCharacter.Enemykilled += onKill;
        try
        {
            using (Session s = StartLevel1())
            {
                Weapon shotgun = WeaponsManager.Instance.GetWeaponByName("Shotgun");
                EnemyCharacter minion = Enemies()[0];
                minion.HitEnemy(shotgun);
                // The Minion starts at 20 health; the wait lets the hit and the bar update apply.
                s.Run("wait 0.5");
                Assert.Equal(20 - shotgun.Damage, minion.Health);
                Assert.Equal(shotgun.Damage / 20f, minion.transform.Find("Base/Scaler").localScale.x, 3);

                for (int k = 0; k < 6; k++)
                    minion.HitEnemy(shotgun);
                s.Run("wait 0.2");
                // Six more hits overshoot the remaining health, yet the kill is counted once.
                Assert.Equal(1, kills);
                Assert.False(minion.CharCollider.enabled);
                Assert.False(minion.transform.Find("Base").gameObject.activeSelf);
                Assert.Equal("10", s.Text("HudUI/Panel/CoinsText"));
                s.Run("wait 1.5");
                // After 1.5 s the Minion's object has been destroyed.
                Assert.True(minion == null);

                // A flyer enters at x 10, outside the view: hits are ignored until it is seen.
                EnemyCharacter bomb = UnityEngine.Object.Instantiate(EnemyManager.Instance.GetEnemyByID(6));
                bomb.Create();
                bomb.HitEnemy(shotgun);
                Assert.Equal(15, bomb.Health);
                s.Run("wait 1");
                Assert.False(bomb.isImmortal);
                bomb.HitEnemy(shotgun);
                Assert.Equal(15 - shotgun.Damage, bomb.Health);
            }
        }
        finally { EnemyCharacter.Enemykilled -= onKill; }
    }

    [Fact]
    public void Tutorial_ShowsOnlyUnfinishedHints_AndCompletesOnceWithPairedEvents()
    {
        var events = new List<string>();
        // Each handler records the flag its event passes, so the list shows both the order and the
        // values.
        TutorialEvent onStart = p => events.Add("START " + p), onEnd = p => events.Add("END " + p);
        TutorialHandler.START += onStart;
        TutorialHandler.END += onEnd;
        try
        {
            using (Session s = new Session().ToMenu())
            {
                TutorialHandler t = TutorialHandler.Instance;
                GameObject hint = s.Find("TutorialHandler/Hint");
                Assert.Null(t.GetUnfinishedTutorialById(99));

                t.DisplayUI(5, new Vector3(1f, 2f, 0f));
                Assert.True(hint.activeSelf);
                Assert.Equal(new Vector3(1f, 2f, 0f), hint.transform.position);
                Assert.Equal("Tap the bubble to collect a gift", s.Text("TutorialHandler/Hint/Text"));
                t.Hide(6);
                // Hiding a different tutorial's id leaves this hint up.
                Assert.True(hint.activeSelf);
                t.Complete(5);
                t.Complete(5);
                Assert.False(hint.activeSelf);
                // Completing twice raises END only once.
                Assert.Equal(new[] { "START True", "END False" }, events);

                // Finished in the database; a finished tutorial shows nothing and drops the item.
                Assert.Equal("True", Session.Value("finished", "Tutorial where id = @0", 5));
                GameObject item = new GameObject("item");
                t.DisplayUI(5, Vector3.zero, item.transform);
                // The wait lets Unity's deferred Destroy take effect on the item.
                s.Run("wait 0.1");
                Assert.False(hint.activeSelf);
                Assert.True(item == null);

                // A tutorial completed without being shown raises no END.
                t.Complete(6);
                Assert.Null(t.GetUnfinishedTutorialById(6));
                // Still two events: tutorial 6 is marked finished with no END raised.
                Assert.Equal(2, events.Count);
            }
        }
        finally
        {
            TutorialHandler.START -= onStart;
            TutorialHandler.END -= onEnd;
        }
    }

    [Fact]
    public void EveryEnemyType_DiesFromTaps_AndABrokenShieldLeavesItsDrillerCarWhereItBroke()
    {
        var born = new List<string>();
        var killed = new List<string>();
        bool won = false;
        EnemyCharacterEvent onBorn = e => born.Add(((Component)e).name);
        EnemyKilledEvent onKill = (e, w, p) => killed.Add(((Component)e).name + (w == null ? "" : " by " + w.Name));
        MainCharEvent onWin = m => won = true;
        EnemyCharacter.EnemyBorn += onBorn;
        EnemyCharacter.Enemykilled += onKill;
        MainChar.GameWin += onWin;
        try
        {
            using (Session s = new Session().ToMenu())
            {
                // A fully upgraded Shotgun; level 1 sends one enemy of each type, each once the last is gone.
                s.Sql("update Weapons set currentLevel = @0 where name = @1", 6, "Shotgun")
                    .Sql("update LevelData set data = @0 where node_id = @1", "1,-1,2,-1,3,-1,4,-1,5,-1,6,-1,7,-1,8,-1", 1);
                s.Run("click RootUI/MainMenu/Start", "wait 4");
                float shieldX = 0f, carX = 0f;
                // At most 300 half-second steps (150 s) before GameWin must have fired.
                for (int t = 0; t < 300 && !won; t++)
                {
                    List<EnemyCharacter> live = Enemies();
                    foreach (EnemyCharacter e in live.Where(e => e.name == "DrillerCarShielded"))
                        shieldX = e.transform.position.x;
                    if (carX == 0f && born.Count > 3)
                        carX = live.Single(e => e.name == "DrillerCar").transform.position.x;
                    // Only enemies left of x 5.5 are tapped, so flyers still outside the view are
                    // left alone.
                    EnemyCharacter target = live.FirstOrDefault(e => e.CharCollider.enabled && e.transform.position.x < 5.5f);
                    if (target != null)
                        s.Run(Session.Tap(target.transform.position));
                    s.Run("wait 0.5");
                }
                Assert.True(won);
                Assert.Equal(new[] { "Minion", "DrillerCar", "DrillerCarShielded", "DrillerCar", "Gunner", "FlyChar", "FlyBomb", "LarvaRider", "FloatingBoss" }, born);
                // DrillerCarShielded is born but never killed: its DrillerCar is the enemy that
                // dies.
                Assert.Equal(new[] { "Minion", "DrillerCar", "DrillerCar", "Gunner", "FlyChar", "FlyBomb", "LarvaRider", "FloatingBoss" }.Select(n => n + " by Shotgun"), killed);
                // The broken shield's DrillerCar goes on from where the shield broke, not from the lane start.
                Assert.InRange(carX, shieldX - 1f, shieldX + 0.5f);
            }
        }
        finally
        {
            EnemyCharacter.EnemyBorn -= onBorn;
            EnemyCharacter.Enemykilled -= onKill;
            MainChar.GameWin -= onWin;
        }
    }
}
