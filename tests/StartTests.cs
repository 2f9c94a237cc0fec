/*
 * Checks the end-of-round bonus table read from JSON, then plays a fresh game through a Session
 * from boot, past the splash, to the start of level 1.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The first rule the build runs, and the start of the game through the player.
/// </summary>
public class StartTests
{
    [Fact]
    public void BonusCoinsFollowTheHealthThresholds()
    {
        // A fixed seed makes each run draw the same coins; each expected coin count is its band's
        // min.
        UnityEngine.Random.InitState(1);
        var data = new GameEndBonusData("{\"data\":{\"70\":{\"min\":100,\"max\":101},\"40\":{\"min\":50,\"max\":51},\"0\":{\"min\":20,\"max\":21}}}");
        Assert.Equal(new Vector2(100, 3), data.GetBonusCoins(80));
        // Health 70 falls to the 40 band, not the 70 one: a band needs health strictly above its
        // key.
        Assert.Equal(new Vector2(50, 2), data.GetBonusCoins(70));
        Assert.Equal(new Vector2(20, 1), data.GetBonusCoins(1));
        // Below every threshold nothing matches: no coins and no rank.
        Assert.Equal(Vector2.zero, data.GetBonusCoins(0));
        // An empty string gives no bands, so any health pays zero.
        Assert.Equal(Vector2.zero, new GameEndBonusData("").GetBonusCoins(90));
    }

    [Fact]
    public void BootShowsTheMainMenuAndStartBeginsLevelOne()
    {
        using (var session = new Session())
        {
            session.Run("wait 3");
            // Three seconds in, the splash still shows and the menu's RootUI is not loaded yet.
            Assert.Null(session.Find("RootUI"));

            // Ten seconds in all, as in ToMenu, reach the main menu.
            string menu = session.Run("wait 7", "show");
            Assert.Contains("button RootUI/MainMenu/Start", menu);
            Assert.Contains("toggle RootUI/MainMenu/Music [on]", menu);
            Assert.Contains("toggle RootUI/MainMenu/Sfx [on]", menu);

            session.Run("click RootUI/MainMenu/Start", "wait 3");
            Assert.Equal(1, RootUI.selectedLevel);
            Assert.False(session.Find("RootUI/MainMenu").activeInHierarchy);
            Assert.False(session.Find("RootUI/LevelSelection").activeInHierarchy);
            Assert.NotNull(Object.FindObjectOfType(typeof(MainChar)));
        }
    }
}
