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

    /// <summary>Taps a button once it is on screen, interactable and wired (listeners are added in Start).</summary>
    public void PressWhenInteractable(string name)
    {
        Assert.True(Until(() => Player.Find(name)?.GetComponent<UnityEngine.UI.Button>()?.interactable == true), name + " never ready\n" + Show());
        Wait(0.3f);
        Do("tap " + name);
    }

    /// <summary>Types a name into the name dialog's two fields and confirms it.</summary>
    public void EnterName(string lastName, string firstName)
    {
        Do("type InputFieldLastName " + lastName);
        Do("type InputFieldFirstName " + firstName);
        Tap("ButtonInputYes");
    }

    /// <summary>Skips the scenario on screen once it has loaded (its first line is being typed) and settled.</summary>
    public void SkipScenario()
    {
        Assert.True(Until(() => Show().Contains("text text: ")), Show());
        Wait(2);
        PressWhenInteractable("ButtonSkip");
    }

    /// <summary>A first start: past the title and the terms, on home (where the name dialog opens).</summary>
    public void StartAsNewPlayerAndReachHome()
    {
        Tap("_btnTapToStart");
        Tap("_btnYes");
        Assert.True(Until(() => Scene == "HomeScene"), Show());
    }

    /// <summary>A new player: past the title, given the offered name, prologue skipped, on home.</summary>
    public static TestGame NewPlayerAtHome()
    {
        var game = new TestGame();
        game.PlayFirstLaunchToHome();
        return game;
    }

    /// <summary>The first launch of a new player: the title and terms, the offered name, the prologue skipped.</summary>
    public void PlayFirstLaunchToHome()
    {
        StartAsNewPlayerAndReachHome();
        Wait(1); // taps during the scene change are dropped
        PressWhenInteractable("ButtonInputYes");
        PressWhenInteractable("ButtonNameYes");
        SkipScenario();
        Assert.True(Until(() => GameManager.Instance.IsReadScenario("prologue", 0)), Show());
    }

    /// <summary>The save of a player named ヤマダ はなこ, past the talk tutorials (group at step 12) and the terms;
    /// written at once, so set any other keys first.</summary>
    public static void SavePlayerPastTheTutorials()
    {
        SaveData.SetString("username_first_name", "はなこ");
        SaveData.SetString("username_last_name", "ヤマダ");
        SaveData.SetInt("gm_tutorial_group", 12);
        SaveData.SetInt("gm_tutorial_single", 8);
        SaveData.SetInt("PolicyAcceptKey", 1);
        SaveData.Save();
    }

    public void Dispose()
    {
        if (ownServer) Server.Stop();
    }
}
