using System;
using System.IO;
using System.Reflection;
using Core;
using FairyGUI;
using Model;
using Mono;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does (main camera, the start object) on a fresh save folder, and
/// drives it frame by frame.
/// </summary>
public static class TestGame
{
    public static void Clean(string dataPath = null, SystemLanguage language = SystemLanguage.English)
    {
        // The main loop's context is made current first, as on Unity's main thread: the test
        // runner waits for every async void method begun under its own context.
        typeof(EngineLoop).GetMethod("Install", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        Game.Instance.Dispose();
        EngineLoop.Reset();
        // A new process starts with fresh singletons; the saved data stays in the folder.
        ResetSingleton<PlayerPrefsServices>();
        ResetSingleton<EventManager>();
        typeof(AnyThinkAds.Api.ATRewardedVideo).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Application.persistentDataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "arena-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
        Application.systemLanguage = language;
        Define.AIModel = false;
        Define.Pause = false;
    }

    /// <summary>
    /// Boots through the start and runs until the main menu and the backdrop match are up.
    /// </summary>
    public static void Start(string dataPath = null, SystemLanguage language = SystemLanguage.English)
    {
        Clean(dataPath, language);
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>().orthographic = true;
        new GameObject("Init").AddComponent<Init>();
        RunUntil(() => UIManager.Instance?.GetComponent<MainUIComponent>()?.isShow == true
            && GamePlayComponent.Instance.allRoleComponents.Count == Define.RoleCount && !GamePlayComponent.Instance.inLocking, 600);
    }

    public static GComponent Menu => UIManager.Instance.GetComponent<MainUIComponent>().mainView;

    public static PlayerBaseData Profile => PlayerPrefsServices.sharedInstance.playerBaseData;

    public static GamePlayComponent Play => GamePlayComponent.Instance;

    public static RoleComponent Player => GamePlayComponent.Instance.roleComponent;

    /// <summary>
    /// Boots and presses Start on the menu, then runs until the match is built.
    /// </summary>
    public static void StartMatch(string dataPath = null)
    {
        Start(dataPath);
        Click(Menu, "b1");
        RunUntil(() => !Define.AIModel && !GamePlayComponent.Instance.inLocking && UIManager.Instance.GetComponent<MainUIComponent>() == null, 600);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Step();
        }
    }

    public static void Seconds(float seconds) => Frames((int)(seconds * 60));

    public static void RunUntil(Func<bool> done, int maxFrames = 3600)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            EngineLoop.Step();
        }
        Assert.True(done(), "condition not reached in " + maxFrames + " frames");
    }

    public static GObject Find(GComponent view, string path)
    {
        GObject found = view;
        foreach (string name in path.Split('/'))
        {
            found = found.asCom.GetChild(name);
            Assert.True(found != null, "no child " + name + " in " + path);
        }
        return found;
    }

    public static void Click(GComponent view, string path)
    {
        Find(view, path).onClick.Call();
        Frames(1);
    }

    private static void ResetSingleton<T>() where T : class, new()
    {
        typeof(Singleton<T>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }
}
