using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One run of the game from the player's start: its own data folder and game server stand-in.</summary>
sealed class TestGame : IDisposable
{
    public readonly Stubs.GameServer Server;
    public readonly string Dir;
    readonly bool ownServer;
    readonly List<string> log = new List<string>();

    public TestGame(string dir = null, Stubs.GameServer server = null)
    {
        Dir = dir ?? Directory.CreateTempSubdirectory("game-test").FullName;
        Stubs.Engine.Reset();
        Stubs.Engine.DataDir = Dir;
        Stubs.Engine.LogSink = line => { lock (log) log.Add(line); };
        ownServer = server == null;
        Server = server ?? new Stubs.GameServer();
        Stubs.Network.BaseUrl = ownServer ? Server.Start() : Server.Url;
        Player.RegisterScenes();
        Stubs.SceneRegistry.Load("TitleScene", LoadSceneMode.Single);
    }

    /// <summary>A second start of the app on the same device (same data folder and server).</summary>
    public TestGame Restart() => new TestGame(Dir, Server);

    public string Scene => SceneManager.GetActiveScene().name;
    public string Show() => Player.Show();
    public void Do(string command) => Assert.Equal("", Player.Execute(command));
    public T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>Runs frames (with a little real time for the network) until the condition holds.</summary>
    public bool Until(Func<bool> condition, float seconds = 60f)
    {
        for (float t = 0; t < seconds; t += Stubs.Engine.FrameTime)
        {
            if (condition()) return true;
            Stubs.Engine.Step();
            Thread.Sleep(1);
        }
        return condition();
    }
    public void Wait(float seconds) => Until(() => false, seconds);
    /// <summary>Taps the named object once it is on screen.</summary>
    public void Tap(string name)
    {
        Assert.True(Until(() => Player.Find(name) != null), $"{name} never showed\n{Show()}");
        Stubs.Engine.Step(); // a finger comes a frame after the object shows, when its Start has run
        Do("tap " + name);
    }
    public string[] Log { get { lock (log) return log.ToArray(); } }

    public void Dispose()
    {
        if (ownServer) Server.Stop();
    }
}
