using System;
using System.IO;
using System.Linq;
using Host;
using Spine.Unity;
using UnityEngine.SceneManagement;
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

/// <summary>Helpers for tests that play a scene.</summary>
public abstract class SceneTest : EngineTest
{
    protected static bool Playing(string clip)
    {
        return Singleton<SoundManager>.Instance.GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);
    }

    protected static string PopupText() { return Text("Text"); }

    /// <summary>Loads the Game scene for a stage and waits until the survivor has walked in.</summary>
    protected static Survivor StartStage(int chapter, int stage)
    {
        Data.SetContinueStage(chapter, stage);
        SceneManager.LoadScene(Context.SCENE_GAME);
        Engine.Run(Data.GetPreLoadingTime() + 2f);
        return Play.Find<Survivor>();
    }

    protected static string Animation(Component c) { return c.GetComponent<SkeletonAnimation>().AnimationName; }
}
