/*
 * Keeps the player's progress in PlayerPrefs: the match count, cleared chapter and continue stage
 * as text under fixed keys, and the review flag as an int. Each setter writes and then flushes at
 * once, so a later quit does not lose the change. Getters fall back to defaults when a key was
 * never saved.
 */
using UnityEngine;

/// <summary>
/// The saved progress, kept as text in PlayerPrefs.
/// </summary>
public static class LocalDataManager
{
    private const string KEY_MATCH = "Match";
    private const string KEY_CLEAR_CHAPTER = "ClearChapter";
    private const string KEY_CONTINUE_STAGE = "ContinueStage";
    private const string KEY_REVIEW = "ExposeReview";

    public static void SetMatch(string match)
    {
        Save(KEY_MATCH, match);
    }
    public static string GetMatch()
    {
        // With nothing saved, the count reads as "0".
        return PlayerPrefs.GetString(KEY_MATCH, "0");
    }

    public static void SetClearChapter(string chapter)
    {
        Save(KEY_CLEAR_CHAPTER, chapter);
    }
    public static string GetClearChapter()
    {
        return PlayerPrefs.GetString(KEY_CLEAR_CHAPTER, "0");
    }

    /// <summary>
    /// The stage as "chapter_stage", for example "2_3".
    /// </summary>
    public static void SetContinueStage(string stage)
    {
        Save(KEY_CONTINUE_STAGE, stage);
    }
    public static string GetContinueStage()
    {
        // With nothing saved, play starts at chapter 1, stage 1.
        return PlayerPrefs.GetString(KEY_CONTINUE_STAGE, "1_1");
    }

    /// <summary>
    /// True once the review popup has been shown.
    /// </summary>
    public static bool ExposeReview()
    {
        // Any stored value other than 1 counts as not yet shown.
        return PlayerPrefs.GetInt(KEY_REVIEW, 0) == 1;
    }
    public static void SetExposeReview()
    {
        PlayerPrefs.SetInt(KEY_REVIEW, 1);
        PlayerPrefs.Save();
    }

    private static void Save(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }
}
