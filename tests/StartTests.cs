using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The first rule the build runs, the shipped database, and the start of the game through the player.
/// </summary>
public class StartTests
{
    [Fact]
    public void BonusCoinsFollowTheHealthThresholds()
    {
        UnityEngine.Random.InitState(1);
        var data = new GameEndBonusData("{\"data\":{\"70\":{\"min\":100,\"max\":101},\"40\":{\"min\":50,\"max\":51},\"0\":{\"min\":20,\"max\":21}}}");
        Assert.Equal(new Vector2(100, 3), data.GetBonusCoins(80));
        Assert.Equal(new Vector2(50, 2), data.GetBonusCoins(70));
        Assert.Equal(new Vector2(20, 1), data.GetBonusCoins(1));
        // Below every threshold nothing matches, and the previous result comes back.
        Assert.Equal(new Vector2(20, 1), data.GetBonusCoins(0));
        Assert.Equal(Vector2.zero, new GameEndBonusData("").GetBonusCoins(90));
    }

    [Fact]
    public void ShippedDatabaseLoadsAndClearingLevelOneUnlocksLevelTwo()
    {
        using (var session = new Session())
        {
            GameData.Instance.Initialize();
            Assert.Equal(1, GameData.Instance.UserLevel);
            Assert.True(GameData.Instance.IsSoundOn);

            NodesManager.Instance.ParseData();
            Assert.False(NodesManager.Instance.GetNodeById(1).Locked);
            Assert.True(NodesManager.Instance.GetNodeById(2).Locked);
            Assert.True(NodesManager.Instance.GetNodeById(3).Locked);

            NodesManager.Instance.UpdateNode(1, true, 3);

            Assert.Equal(2, GameData.Instance.UserLevel);
            var database = new SqliteDatabase(GameData.DATABASE_NAME);
            List<DataRow> nodes = database.ExecuteQuery("select * from Node").Rows;
            Assert.Equal("True", nodes[0]["cleared"]);
            Assert.Equal(1, nodes[0]["playCount"]);
            Assert.Equal(3, nodes[0]["starRating"]);
            Assert.Equal("False", nodes[1]["locked"]);
            Assert.Equal("True", nodes[2]["locked"]);
            Assert.Equal(2, database.ExecuteQuery("select userLevel from GameSettings").Rows[0]["userLevel"]);
        }
    }

    [Fact]
    public void BootShowsTheMainMenuAndStartBeginsLevelOne()
    {
        using (var session = new Session())
        {
            session.Run("wait 3");
            Assert.Null(session.Find("RootUI"));

            string menu = session.Run("wait 7", "show");
            Assert.Contains("button RootUI/MainMenu/Start", menu);
            Assert.Contains("toggle RootUI/MainMenu/Music [on]", menu);
            Assert.Contains("toggle RootUI/MainMenu/Sfx [on]", menu);

            string missing = session.Run("click RootUI/MainMenu/Nowhere", "frobnicate");
            Assert.Contains("no such object: RootUI/MainMenu/Nowhere", missing);
            Assert.Contains("unknown command: frobnicate", missing);

            session.Run("click RootUI/MainMenu/Start", "wait 3");
            Assert.Equal(1, RootUI.selectedLevel);
            Assert.False(session.Find("RootUI/MainMenu").activeInHierarchy);
            Assert.False(session.Find("RootUI/LevelSelection").activeInHierarchy);
            Assert.NotNull(Object.FindObjectOfType(typeof(MainChar)));
        }
    }
}
