// Host entry: boots the game (home scene with the main menu) and runs the commands read from stdin,
// one a line ("> command" echoed, then what it printed), until end of input, quit, or Application.Quit.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Game.Boot();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            string result = Game.Execute(line);
            if (result.Length > 0) Console.Write(result.EndsWith("\n") ? result : result + "\n");
            Console.Out.Flush();
            if (Game.QuitRequested || EngineLoop.QuitRequested) break;
        }
        return 0;
    }
}
