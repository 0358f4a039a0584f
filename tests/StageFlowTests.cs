/*
 * Tests drive the Game scene as a player would. Each test gets a reset engine and cleared
 * PlayerPrefs from EngineTest, loads a stage with StartStage, and then acts on it through Play:
 * touching the match box or sign post, hitting a trap, pressing popup buttons and firing animation
 * events. Engine.Run then advances time so timed steps can finish. Each test then checks the
 * animation names, popup text, GameData and LocalDataManager values, the active scene, or which
 * stage prefab sits first under Map.
 */
using Host;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>What happens on a stage's screen: the match box, death and restart, the sign post and the endings.</summary>
public class StageFlowTests : SceneTest
{
    [Fact]
    public void MatchBoxOpensTheAdPopupAndNoThanksCloses()
    {
        Survivor survivor = StartStage(1, 2);
        Play.Touch(survivor, "MatchBox");
        Assert.Equal("Open_Box", Animation(GameObject.Find("MatchBox").GetComponent<MatchBox>()));
        Assert.Equal("You can get up to 5 matches in your ad.\nWould you like to see your ad?", PopupText());
        // Button2 closes the popup without paying anything, so the count stays at the 0 left by
        // the cleared prefs.
        Play.Find<ButtonPopup>().Button2();
        Assert.Null(Play.Find<ButtonPopup>());
        Assert.Equal(0, Data.GetMatch());
    }

    [Fact]
    public void FailedAdPaysOneMatchAndSaysSo()
    {
        Survivor survivor = StartStage(1, 2);
        Play.Touch(survivor, "MatchBox");
        // No completed view was queued with CompleteNextView, so this press takes the failed-ad
        // path, which still pays one match.
        Play.Find<ButtonPopup>().Button1();
        Assert.Equal("Ad view failed. One match was paid.", PopupText());
        Assert.Equal(1, Data.GetMatch());
        // The saved copy in LocalDataManager is a string and is updated together with GameData.
        Assert.Equal("1", LocalDataManager.GetMatch());
        // The message popup closes by itself after about two seconds, and the HUD count shows the
        // new total afterwards.
        Engine.Run(2.1f);
        Assert.Null(Play.Find<MessagePopup>());
        Assert.Equal("1", Text("MatchCount"));
    }

    [Fact]
    public void CompletedAdPaysOneToFiveMatchesAndSaysHowMany()
    {
        Survivor survivor = StartStage(1, 2);
        Play.Touch(survivor, "MatchBox");
        // This queues a completed view before Button1 is pressed, which switches from the
        // failed-ad path to the random payout.
        Advertisement.CompleteNextView();
        Play.Find<ButtonPopup>().Button1();
        int paid = Data.GetMatch();
        // The payout is random, so the test checks the range and reuses the same number in the
        // expected message.
        Assert.InRange(paid, 1, 5);
        Assert.Equal("You have " + paid + " matches.", PopupText());
        Engine.Run(2.1f);
        Assert.Equal(paid + "", Text("MatchCount"));
    }

    [Fact]
    public void DeathShowsGameOverThenTheSameStageAgainAfterTwoSeconds()
    {
        Data.SetContinueStage(1, 3);
        Data.Clear();
        Survivor survivor = StartStage(2, 1);
        Play.Hit(survivor, "Trap");
        Assert.Equal("Die", Animation(survivor));
        Assert.True(Playing("Survivor_Die"));
        // The Die animation's "End" event is what brings up GameOver, so it is fired by hand.
        Play.Event(survivor.GetComponent<Spine.Unity.SkeletonAnimation>(), "End");
        GameObject gameOver = GameObject.Find("GameOver");
        Assert.NotNull(gameOver);
        // At 1.9 s the stage has not reloaded yet. By 3.4 s it has, and no Ending appears for a
        // death partway through a chapter.
        Engine.Run(1.9f);
        Assert.Null(Object.FindObjectOfType<Ending>());
        Engine.Run(1.5f);
        Assert.Equal("Stage_2_1", GameObject.Find("Map").transform.GetChild(0).name);
        Assert.Null(GameObject.Find("GameOver"));
        Assert.Null(Object.FindObjectOfType<Ending>());
    }

    [Fact]
    public void SignPostMovesOnAndTheNextStageLoads()
    {
        Survivor survivor = StartStage(2, 2);
        Play.Touch(survivor, "SignPost");
        Assert.Equal("Goal", Animation(GameObject.Find("SignPost").GetComponent<SignPost>()));
        // The next stage is saved as soon as the post is touched: "Stage_2_3" in GameData and
        // "2_3" in local data.
        Assert.Equal("Stage_2_3", Data.GetContinueStage());
        Assert.Equal("2_3", LocalDataManager.GetContinueStage());
        float x = survivor.transform.localPosition.x;
        // One frame is enough for the survivor to start walking right off the stage.
        Engine.Frame();
        Assert.True(survivor.transform.localPosition.x > x);
        Assert.Equal("Walk", Animation(survivor));
        Engine.Run(1.5f);
        Assert.Equal("Stage_2_3", GameObject.Find("Map").transform.GetChild(0).name);
    }

    [Fact]
    public void ReviewPopupOpensOnceAfterTheFirstStage()
    {
        Survivor survivor = StartStage(1, 1);
        Play.Touch(survivor, "SignPost");
        Assert.Equal("BUTTON_7", Play.Find<ButtonPopup>().name);
        Play.Find<ButtonPopup>().Button1();
        // Button1 opens a URL built from Application.identifier, and the engine records it in
        // openedURLs.
        Assert.Equal("market://details?id=" + Application.identifier, Engine.openedURLs[0]);
        Engine.Run(1.5f);
        Assert.Equal("Stage_1_2", GameObject.Find("Map").transform.GetChild(0).name);

        // This Reset passes no argument and PlayerPrefs are not deleted, so the second clear of
        // stage 1_1 must not offer the popup again.
        Engine.Reset();
        survivor = StartStage(1, 1);
        Play.Touch(survivor, "SignPost");
        Assert.Null(Play.Find<ButtonPopup>());
        Engine.Run(1.5f);
        Assert.Equal("Stage_1_2", GameObject.Find("Map").transform.GetChild(0).name);
    }

    [Fact]
    public void LastStageOfAChapterPlaysItsEndingThenTheChapterSelect()
    {
        Survivor survivor = StartStage(1, 3);
        Play.Touch(survivor, "SignPost");
        Ending ending = Object.FindObjectOfType<Ending>();
        Assert.Equal("Ending_1_3", ending.name);
        Assert.True(Playing("BGM_MainTheme_1"));
        // The ending does not move on by time alone; two seconds later the Game scene is still
        // active until End() is called.
        Engine.Run(2f);
        Assert.Equal(Context.SCENE_GAME, Engine.activeScene);
        ending.End();
        Engine.Run(1f);
        Assert.Equal(Context.SCENE_CHAPTER, Engine.activeScene);
        // Finishing 1_3 moves the saved stage to 2_1, unlocks chapter 2's image and marks chapter
        // 1 cleared.
        Assert.Equal("Stage_2_1", Data.GetContinueStage());
        ChapterScene chapters = Play.Find<ChapterScene>();
        Assert.Equal("Chapter_2_Open", chapters.image_chapter_2.sprite.name);
        Assert.True(chapters.clear_chapter_1.activeSelf);
    }

    [Fact]
    public void BreathGaugeAndMatchCountShowTheSurvivorsState()
    {
        Data.SetMatch(2);
        Survivor survivor = StartStage(1, 2);
        Assert.Equal("2", Text("MatchCount"));
        UnityEngine.UI.Image gauge = GameObject.Find("BreatheGauge").GetComponent<UnityEngine.UI.Image>();
        Assert.Equal(0f, gauge.fillAmount);
        // Hiding for 2 s fills the gauge to 0.2, compared to two decimal places.
        survivor.Action(Context.ACTION_HIDE, true);
        Engine.Run(2f);
        Assert.Equal(0.2f, gauge.fillAmount, 2);
        survivor.Action(Context.ACTION_HIDE, false);
        // Lighting a match spends one, so the count goes from 2 to 1.
        survivor.Action(Context.ACTION_MATCH, true);
        Assert.Equal("1", Text("MatchCount"));
    }

    [Fact]
    public void SoundsPlayThroughTheSoundManager()
    {
        SoundManager sound = Singleton<SoundManager>.Instance;
        sound.LoopEffectSound("Effect_Door");
        // A looped effect is still playing after 2 s, while the one-shot UI_Touch stops within 1.1
        // s.
        Engine.Run(2f);
        Assert.True(Playing("Effect_Door"));
        sound.StopEffectSound("Effect_Door");
        Assert.False(Playing("Effect_Door"));
        sound.PlayEffectSound("UI_Touch");
        Assert.True(Playing("UI_Touch"));
        Engine.Run(1.1f);
        Assert.False(Playing("UI_Touch"));
        sound.PlayBGSound("BGM_Town");
        // Starting a new background track stops the old one at once; the new one is only checked
        // after 5 s.
        sound.PlayBGSound("BGM_Home");
        Assert.False(Playing("BGM_Town"));
        Engine.Run(5f);
        Assert.True(Playing("BGM_Home"));
        sound.StopBGSound();
        Assert.False(Playing("BGM_Home"));
        Assert.Same(sound, Singleton<SoundManager>.Instance);
    }
}
