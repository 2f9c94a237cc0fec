using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game through the player, on a fresh data folder: commands go in as a player types
/// them, and what the game prints comes back.
/// </summary>
public sealed class Session : IDisposable
{
    public readonly string Data;
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    public Session(string data = null)
    {
        Data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Console.SetOut(output);
        // A new process starts with no game singletons: drop the ones a previous run left.
        foreach (Type t in typeof(GameData).Assembly.GetTypes())
            foreach (var f in t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
                if (f.Name == "instance" || f.Name == "_instance")
                    f.SetValue(null, null);
        GamePlayer.Boot(Data);
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string c in commands)
            GamePlayer.Execute(c);
        return output.ToString().Substring(start);
    }

    /// <summary>Boots past the splash and opens the game scene's main menu.</summary>
    public Session ToMenu()
    {
        Run("wait 10");
        return this;
    }

    /// <summary>From the main menu, starts level 1 of a new game and shoots its tutorial Minion (three taps).</summary>
    public Session PlayPastTheTutorial()
    {
        Run("click RootUI/MainMenu/Start", "wait 4", "tap 5.37 -0.80", "wait 0.5", "tap 5.37 -0.80", "wait 0.5", "tap 5.37 -0.80");
        return this;
    }

    /// <summary>A data folder as earlier play left it: a new game brought to the main menu, then changed.</summary>
    public static string Prepared(Action<Session> change)
    {
        using (Session s = new Session().ToMenu())
        {
            change(s);
            return s.Data;
        }
    }

    /// <summary>Runs the statement on the game's database, its values bound to @0, @1, ..., as earlier play would have changed it.</summary>
    public Session Sql(string statement, params object[] values)
    {
        var parameters = new Dictionary<string, object>();
        for (int i = 0; i < values.Length; i++)
            parameters["@" + i] = values[i];
        new SqliteDatabase(GameData.DATABASE_NAME).ExecuteNonQuery(statement, parameters);
        return this;
    }

    /// <summary>
    /// The first row's value of the column (or an expression of columns), as stored, its values bound to
    /// @0, @1, ...; null stays null.
    /// </summary>
    public static string Value(string column, string from, params object[] values)
    {
        string path = Path.Combine(Application.persistentDataPath, GameData.DATABASE_NAME);
        using (var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString()))
        using (SqliteCommand command = connection.CreateCommand())
        {
            connection.Open();
            command.CommandText = "select " + column + " from " + from;
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@" + i, values[i]);
            object value = command.ExecuteScalar();
            return value is DBNull ? null : value.ToString();
        }
    }

    /// <summary>The command that taps the world point.</summary>
    public static string Tap(Vector3 p)
    {
        return string.Format(CultureInfo.InvariantCulture, "tap {0:0.00} {1:0.00}", p.x, p.y);
    }

    public GameObject Find(string path) { return GamePlayer.FindByPath(path); }

    public T Get<T>(string path) { return Find(path).GetComponent<T>(); }

    public string Text(string path) { return Get<Text>(path).text; }

    public string Log { get { return output.ToString(); } }

    public void Dispose()
    {
        var thrown = new System.Collections.Generic.List<Exception>(Host.Exceptions);
        Host.Reset();
        Console.SetOut(console);
        Assert.Empty(thrown);
    }
}
