using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The tests share the engine's static state and the lobby port, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty engine with no saved progress.</summary>
public abstract class EngineTest
{
    static EngineTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "game-tests-prefs.json"));
        Assets.Register();
    }

    protected EngineTest()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Engine.Reset(true);
    }

    protected static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

    protected static GameData Data { get { return Singleton<GameData>.Instance; } }
}
