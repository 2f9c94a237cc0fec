// Entry point of the player: boots the game and reads one command a line from standard input.
using System;

/// <summary>
/// Starts the game (splash scene first) with the data folder from the first argument, then runs the
/// commands read from standard input until end of input or "quit".
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        GamePlayer.Boot(args.Length > 0 ? args[0] : null);
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
                continue;
            Console.Out.WriteLine("> " + line.Trim());
            if (!GamePlayer.Execute(line))
                break;
        }
        Console.Out.Flush();
        return 0;
    }
}
