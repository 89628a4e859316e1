using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Game;
using Game.Data;
using Game.Logic;
using GameServer;
using StandIn;
using UnityEngine;

/// <summary>
/// Runs the game as the player does: the engine stand-in with the scene roster, and the server
/// stand-in, hosted here on a free port and reached through the proxy setting (a test's own
/// server on this machine is reached directly).
/// </summary>
public static class GameRun
{
    public static readonly GameServerStandIn Server = new GameServerStandIn();

    static GameRun()
    {
        Server.Start(0);
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + Server.Port, true);
        // The first request sets up the HTTP stack; made here, it does not eat into the game's
        // own request timeouts, which run on game time.
        new HttpClient().GetAsync("http://warm.up/").Wait();
    }

    /// <summary>
    /// A fresh program: a new data folder (or the last one again), nobody logged in, the scene
    /// loaded.
    /// </summary>
    public static void Start(string scene = "Title", bool sameData = false)
    {
        var data = sameData ? Engine.DataPath : Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Directory.SetCurrentDirectory(data);
        GameData.entryResult = null;
        GameInstance.FirstEntry = false;
        Engine.Start(scene, data);
    }

    /// <summary>
    /// Runs frames of 50 ms, a little slower than ten times real time so replies can arrive,
    /// until the condition holds; false if it still fails after the given game time.
    /// </summary>
    public static bool Until(Func<bool> condition, float seconds = 30)
    {
        for (var t = 0f; t < seconds; t += 0.05f)
        {
            if (condition()) { return true; }
            Thread.Sleep(5);
            Engine.Frame(0.05f);
        }
        return condition();
    }

    public static void Wait(float seconds)
    {
        Until(() => false, seconds);
    }

    /// <summary>
    /// Title logged in: the login reply has been shown.
    /// </summary>
    public static void StartLoggedIn(bool sameData = false)
    {
        Start("Title", sameData);
        if (!Until(() => Text("Canvas/UIDText").StartsWith("ID:"), 60)) { throw new TimeoutException("no login"); }
        Wait(0.1f);
    }

    /// <summary>
    /// A new game of the scenario with the kingdom given, started by the game's own code.
    /// </summary>
    public static GamePlay NewGamePlay(short kingdom = 1)
    {
        GameData.InitGame();
        global::Title.GameDifficultyCaChe = GameDifficulty.NORMAL;
        GameData.StartGamePlay(GameData.GetAllScenarios()[0]);
        var play = GameData.GetGamePlay();
        play.StartGame(GameData.GetKingdomById(kingdom));
        return play;
    }

    public static GameObject Find(string path) { return Engine.Find(path); }

    public static string Text(string path)
    {
        var go = Engine.Find(path);
        return go == null ? null : go.GetComponent<UnityEngine.UI.Text>().text;
    }

    public static void Click(string path)
    {
        var go = Engine.Find(path);
        if (go == null) { throw new ArgumentException("no active object at " + path); }
        Engine.Click(go);
    }

    public static object Call(string script, string method, string argument = null, string path = null)
    {
        return Engine.Call(path, script, method, argument);
    }

    public static bool Served(string request) { return Server.Requests.Any(r => r.Contains(request)); }

    /// <summary>
    /// What the game prints while the action runs.
    /// </summary>
    public static string Printed(Action action)
    {
        var console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try { action(); }
        finally { Console.SetOut(console); }
        return printed.ToString();
    }
}
