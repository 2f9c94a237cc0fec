using System;
using System.IO;
using UnityEngine;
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

    public GameObject Find(string path) { return GamePlayer.FindByPath(path); }

    public T Get<T>(string path) { return Find(path).GetComponent<T>(); }

    public string Log { get { return output.ToString(); } }

    public void Dispose()
    {
        var thrown = new System.Collections.Generic.List<Exception>(Host.Exceptions);
        Host.Reset();
        Console.SetOut(console);
        Assert.Empty(thrown);
    }
}
