// The start: does what the Unity player would do (the scene table, the frame loop in real time) and reads
// the player's commands from standard input: show, tap NAME, type NAME TEXT, key escape, wait SECONDS, quit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    /// <summary>Each scene that the code loads, with the classes on its root "GameObject".</summary>
    public static readonly Dictionary<string, Type[]> SceneTable = new Dictionary<string, Type[]>
    {
        ["TitleScene"] = new[] { typeof(TitleScene), typeof(TitleEffect) },
        ["EmptyLoadingScene"] = new[] { typeof(EmptyLoadingScene) },
        ["LoadingScene"] = new[] { typeof(LoadingScene) },
        ["HomeScene"] = new[] { typeof(HomeScene) },
        ["TalkScene"] = new[] { typeof(TalkScene) },
        ["TalkListScene"] = new[] { typeof(TalkListScene) },
        ["ShopScene"] = new[] { typeof(Shop.ShopScene) },
        ["GachaScene"] = new[] { typeof(Gacha.GachaScene) },
        ["MyPageScene"] = new[] { typeof(MyPageScene) },
        ["QuestScene"] = new[] { typeof(QuestScene) },
        ["AlbumStoryScene"] = new[] { typeof(AlbumStoryScene) },
        ["AlbumStillScene"] = new[] { typeof(AlbumStillScene) },
        ["PartTimeScene"] = new[] { typeof(PartTimeScene) },
    };

    /// <summary>What a scene holds beyond placeholders, where the code needs it (counts of children, objects
    /// the scene keeps hidden until the code shows them); run after the roots are made, before they wake.</summary>
    public static readonly Dictionary<string, Action<GameObject>> SceneSetup = new Dictionary<string, Action<GameObject>>
    {
    };

    /// <summary>Registers the scene table with the engine stand-in.</summary>
    public static void RegisterScenes()
    {
        foreach (var kv in SceneTable) Stubs.SceneRegistry.Register(kv.Key, kv.Value);
        Stubs.SceneRegistry.OnBuild = scene =>
        {
            if (SceneSetup.TryGetValue(scene.name, out var setup))
                setup(scene.GetRootGameObjects().First(g => g.name == "GameObject"));
        };
    }

    /// <summary>Starts the game server stand-in unless GAME_SERVER_URL names one; returns it (or null).</summary>
    public static Stubs.GameServer StartServer()
    {
        if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL"))) return null;
        var server = new Stubs.GameServer();
        Stubs.Network.BaseUrl = server.Start();
        return server;
    }

    static IEnumerable<GameObject> Live()
    {
        var all = new List<GameObject>();
        for (int i = 0; i < SceneManager.sceneCount; i++)
            foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects()) Walk(root, all);
        return all;
    }
    static void Walk(GameObject go, List<GameObject> all)
    {
        if (!go.activeInHierarchy) return;
        all.Add(go);
        foreach (Transform c in go.transform) Walk(c.gameObject, all);
    }
    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>Finds the active object called NAME (or ending in the path NAME), the newest first.</summary>
    public static GameObject Find(string name) =>
        Live().Where(g => g.name == name || PathOf(g.transform).EndsWith("/" + name))
              .OrderByDescending(g => g.GetComponent<Button>() != null).ThenByDescending(g => g.GetInstanceID()).FirstOrDefault();

    /// <summary>The active scene's texts and buttons, one a line.</summary>
    public static string Show()
    {
        var sb = new StringBuilder($"scene {SceneManager.GetActiveScene().name}\n");
        foreach (var go in Live().Where(g => g.scene == SceneManager.GetActiveScene() || g.scene.name == "DontDestroyOnLoad"))
        {
            var text = go.GetComponents<Text>().FirstOrDefault();
            if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append($"text {go.name}: {text.text.Replace("\n", " ")}\n");
            var input = go.GetComponents<InputField>().FirstOrDefault();
            if (input != null) sb.Append($"input {go.name}: {input.text}\n");
            var button = go.GetComponents<Button>().FirstOrDefault();
            if (button != null) sb.Append($"button {go.name}{(button.interactable ? "" : " (off)")}\n");
        }
        return sb.ToString();
    }

    /// <summary>Runs one command; returns what it prints. "quit" returns null.</summary>
    public static string Execute(string line)
    {
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return "";
        switch (parts[0])
        {
            case "show": return Show();
            case "tap":
            {
                var go = parts.Length > 1 ? Find(line.Trim().Substring(4).Trim()) : null;
                if (go == null) return "no such object\n";
                if (go.GetComponent<Button>() == null) Stubs.InputState.PressAt(go.transform.position);
                Stubs.UIInput.Click(go);
                return "";
            }
            case "type":
            {
                var go = parts.Length > 1 ? Find(parts[1]) : null;
                var input = go?.GetComponent<InputField>();
                if (input == null) return "no such input\n";
                input.text = parts.Length > 2 ? parts[2] : "";
                return "";
            }
            case "key": Stubs.InputState.PressEscape(); return "";
            case "quit": return null;
            default: return "commands: show, tap NAME, type NAME TEXT, key escape, wait SECONDS, quit\n";
        }
    }

    static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        var server = StartServer();
        RegisterScenes();
        Stubs.SceneRegistry.Load("TitleScene", LoadSceneMode.Single);
        var lines = new BlockingCollection<string>();
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
        double waitUntil = 0;
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!Stubs.Engine.QuitRequested)
        {
            if (clock.Elapsed.TotalSeconds >= waitUntil && lines.TryTake(out var line))
            {
                if (line.StartsWith("wait ")) waitUntil = clock.Elapsed.TotalSeconds + double.Parse(line.Substring(5), System.Globalization.CultureInfo.InvariantCulture);
                else
                {
                    var output = Execute(line);
                    if (output == null) break;
                    Console.Write(output);
                }
            }
            else if (lines.IsCompleted && clock.Elapsed.TotalSeconds >= waitUntil) break;
            Stubs.Engine.Step();
            Thread.Sleep((int)(Stubs.Engine.FrameTime * 1000));
        }
        Stubs.Engine.Broadcast("OnApplicationQuit");
        server?.Stop();
    }
}
