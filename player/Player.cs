// The player: does the engine's part for the game's scripts. It starts the engine stand-in, loads
// the first scene ("Title"), runs frames in real time and, while they run, turns lines typed on
// standard input into what a player's mouse and keys would do:
//   click PATH                        a click on the active object at PATH (NAME#N: the N-th of that name)
//   call [PATH] Script.Method [ARG]   what a button wired in the editor does
//   key NAME                          a key or mouse button (Escape, Mouse0, Mouse1) for one frame
//   wait SECONDS                      let the game run before the next line
//   show [PATH]                       the active objects under PATH with their texts and buttons
//   quit                              end; so does the end of input
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using StandIn;

public static class Player
{
    public static void Main(string[] args)
    {
        var dataPath = Environment.GetEnvironmentVariable("PLAYER_DATA") ?? Path.Combine(Path.GetTempPath(), "player-data");
        Directory.CreateDirectory(dataPath);
        Directory.SetCurrentDirectory(dataPath);
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) { lines.Add(line); }
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Engine.Start("Title", dataPath);
        var clock = Stopwatch.StartNew();
        var last = 0.0;
        var waitUntil = 0.0;
        while (!Engine.QuitRequested)
        {
            Thread.Sleep(15);
            var now = clock.Elapsed.TotalSeconds;
            Engine.Frame((float)(now - last));
            last = now;
            string command;
            if (now < waitUntil) { continue; }
            if (lines.IsCompleted) { break; }
            if (!lines.TryTake(out command)) { continue; }
            try
            {
                waitUntil = now + Run(command.Trim());
            }
            catch (Exception e)
            {
                Console.WriteLine("> " + command + ": " + (e.InnerException ?? e).Message);
            }
        }
    }

    /// <summary>
    /// Runs one command and returns how long to wait before the next.
    /// </summary>
    private static double Run(string command)
    {
        var parts = command.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) { return 0; }
        var rest = parts.Length > 1 ? parts[1].Trim() : null;
        switch (parts[0])
        {
            case "click":
                var target = Engine.Find(rest);
                if (target == null) { throw new ArgumentException("no active object at " + rest); }
                Engine.Click(target);
                return 0;
            case "call":
                var words = rest.Split(' ');
                // Script.Method is the first word with a dot; the path before it may hold spaces.
                var at = Array.FindIndex(words, w => w.Contains("."));
                var path = at > 0 ? string.Join(" ", words, 0, at) : null;
                var method = words[at].Split('.');
                var argument = words.Length > at + 1 ? string.Join(" ", words, at + 1, words.Length - at - 1) : null;
                var result = Engine.Call(path, method[0], method[1], argument);
                if (result != null) { Console.WriteLine("> " + result); }
                return 0;
            case "key":
                Engine.PressKey(rest);
                return 0;
            case "wait":
                return double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture);
            case "show":
                Console.WriteLine(Engine.Show(rest));
                return 0;
            case "quit":
                Engine.QuitRequested = true;
                return 0;
        }
        throw new ArgumentException("unknown command");
    }
}
