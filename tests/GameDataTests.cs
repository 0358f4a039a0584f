/*
 * Tests for the static Data progress API and how it saves through LocalDataManager and
 * PlayerPrefs. The tests cover stage names, the preload scene and time, and music for each
 * continue stage, and chapter endings and saved progress on Clear. They also cover the review
 * popup, parsing of saved strings, match counting across an engine reset, and the text suffix
 * chosen from the UI culture.
 */
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

public class GameDataTests : EngineTest
{
    [Fact]
    public void StageNamesPreloadingAndMusicFollowTheContinueStage()
    {
        // Each row gives chapter, stage, the expected preloading scene, its seconds and the
        // game-scene music. The first stage of chapters 1 to 3 preloads "Chapter_n" for 7 seconds,
        // while later stages preload "Default" for 1 second. Chapter 4 gets an empty music name.
        var rows = new[]
        {
            (1, 1, "Chapter_1", 7f, "BGM_Forest"), (1, 3, "Default", 1f, "BGM_Home"), (2, 1, "Chapter_2", 7f, "BGM_Forest"),
            (2, 4, "Default", 1f, "BGM_Cemetery"), (3, 1, "Chapter_3", 7f, "BGM_Town"), (3, 6, "Default", 1f, "BGM_Subway"),
            (4, 1, "Default", 1f, "")
        };
        foreach (var (chapter, stage, preloading, seconds, bgm) in rows)
        {
            Data.SetContinueStage(chapter, stage);
            Assert.Equal("Stage_" + chapter + "_" + stage, Data.GetContinueStage());
            Assert.Equal(preloading, Data.GetPreLoading());
            Assert.Equal(seconds, Data.GetPreLoadingTime());
            Assert.Equal(bgm, Data.GetBGMName(Context.SCENE_GAME));
            // IsCleared is expected to be true from chapter 2 on, that is, once at least one
            // chapter lies behind the continue stage.
            Assert.Equal(chapter > 1, Data.IsCleared());
        }
        Assert.Equal("BGM_MainTheme_1", Data.GetBGMName("Ending"));
        // Title music is picked among three themes, so 50 draws only check that every pick is
        // theme 1, 2 or 3.
        for (int i = 0; i < 50; i++) Assert.Matches("^BGM_MainTheme_[123]$", Data.GetBGMName(Context.SCENE_TITLE));
    }

    [Fact]
    public void ClearMovesOnEndsChaptersAfterThreeFiveAndEightAndSaves()
    {
        // Each row gives chapter, stage, the next stage, the ending scene and the saved clear
        // chapter. For example, clearing 1_3 moves on to 2_1, sets "Ending_1_3" and saves "1". The
        // last row clears 1_3 after 3_8, and the saved clear chapter stays "3".
        var rows = new[] { (1, 1, "1_2", "", "0"), (1, 3, "2_1", "Ending_1_3", "1"), (2, 5, "3_1", "", "2"), (3, 7, "3_8", "", "2"), (3, 8, "4_1", "Ending_3_8", "3"), (1, 3, "2_1", "Ending_1_3", "3") };
        foreach (var (chapter, stage, next, ending, cleared) in rows)
        {
            Data.SetContinueStage(chapter, stage);
            Data.Clear();
            Assert.Equal("Stage_" + next, Data.GetContinueStage());
            Assert.Equal(ending, Data.GetEnding());
            // LocalDataManager keeps the stage without the "Stage_" prefix that
            // Data.GetContinueStage adds.
            Assert.Equal(next, LocalDataManager.GetContinueStage());
            Assert.Equal(cleared, LocalDataManager.GetClearChapter());
        }
    }

    [Fact]
    public void ReviewPopupIsDueOnceAfterTheFirstStage()
    {
        Data.SetContinueStage(1, 2);
        Assert.True(Data.IsOpenReviewPopup());
        // Once the review has been exposed, the popup is no longer due.
        LocalDataManager.SetExposeReview();
        Assert.False(Data.IsOpenReviewPopup());
        // Wiping the prefs removes the exposed flag, yet stage 1_3 is still not due, so the popup
        // is tied to stage 1_2.
        PlayerPrefs.DeleteAll();
        Data.SetContinueStage(1, 3);
        Assert.False(Data.IsOpenReviewPopup());
    }

    [Fact]
    public void SetLocalDataReadsChapterStageAndMatchesAndNeedsTheUnderscore()
    {
        Data.SetLocalData("2", "3_4", "7");
        Assert.Equal(2, Data.GetClearChapter());
        Assert.Equal("Stage_3_4", Data.GetContinueStage());
        Assert.Equal(7, Data.GetMatch());
        // A stage string without an underscore throws ArgumentOutOfRangeException, and a
        // non-numeric chapter throws FormatException.
        Assert.Throws<ArgumentOutOfRangeException>(() => Data.SetLocalData("1", "34", "0"));
        Assert.Throws<FormatException>(() => Data.SetLocalData("x", "3_4", "0"));
    }

    [Fact]
    public void MatchesAddUpAndProgressSurvivesARestart()
    {
        Data.SetMatch(3);
        // SetMatch adds its argument to the stored count: 3 and then -1 give 2.
        Data.SetMatch(-1);
        Assert.Equal(2, Data.GetMatch());
        Data.SetContinueStage(1, 3);
        Data.Clear();

        // After the reset, the match count, continue stage and clear chapter are read back as
        // saved, and the suffix is "E" under the test run's culture.
        Engine.Reset(true);
        Assert.Equal(2, Data.GetMatch());
        Assert.Equal("Stage_2_1", Data.GetContinueStage());
        Assert.Equal(1, Data.GetClearChapter());
        Assert.Equal("E", Data.language_suffix);
    }

    [Fact]
    public void KoreanSystemsGetKoreanText()
    {
        // The UI culture is restored in finally so that later tests still get the "E" suffix.
        CultureInfo before = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("ko-KR");
            Assert.Equal("K", Data.language_suffix);
        }
        finally { CultureInfo.CurrentUICulture = before; }
    }
}
