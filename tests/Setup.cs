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

/// <summary>A stage whose survivor has walked in, driven by keys, screen buttons, contacts and animation events.</summary>
public abstract class SurvivorTest : SceneTest
{
    protected readonly Survivor s;
    protected readonly SkeletonAnimation anim;

    protected SurvivorTest()
    {
        Data.SetMatch(1);
        s = StartStage(1, 2);
        anim = s.GetComponent<SkeletonAnimation>();
    }

    protected float X { get { return s.transform.localPosition.x; } }
    protected float Y { get { return s.transform.localPosition.y; } }
    protected bool FacesRight { get { return (s.transform.rotation * Vector3.right).x > 0; } }

    protected static void Hold(KeyCode key, float seconds) { Engine.Press(key); Engine.Run(seconds); }
    protected static void Let(KeyCode key) { Engine.Release(key); Engine.Frame(); }
    protected void Event(string name) { Play.Event(anim, name); }

    /// <summary>Walks right (facing what lies ahead) into the named object, then stops.</summary>
    protected void WalkInto(string other)
    {
        Hold(KeyCode.D, 0.2f);
        Play.Touch(s, other);
        Let(KeyCode.D);
    }
}
