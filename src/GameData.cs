/*
 * A singleton that holds the player's progress: the chapter last cleared, the chapter and stage to
 * continue from, and the total match count. Awake loads these from LocalDataManager strings. Clear
 * advances the continue point, records a newly cleared chapter and saves both, and SetMatch saves
 * the updated count. The remaining methods map the continue point to resource and music names; for
 * example, chapter 2 stage 3 is "Stage_2_3".
 */
using UnityEngine;

public class GameData : Singleton<GameData>
{
    private int matchCnt;

    private int clearChapter;
    private int continueChapter;
    private int continueStage;

    private string endingStr;

    // Language
    public string language_suffix = string.Empty;

    /// <summary>
    /// Restores the saved progress and picks the text language ("K" for Korean, else "E") when the
    /// instance is made.
    /// </summary>
    private void Awake()
    {
        SetLocalData(LocalDataManager.GetClearChapter(), LocalDataManager.GetContinueStage(), LocalDataManager.GetMatch());
        language_suffix = Application.systemLanguage == SystemLanguage.Korean ? "K" : "E";
    }

    /// <summary>
    /// Adds match to the count instead of replacing it, so a negative value spends matches. The new
    /// total is saved as text.
    /// </summary>
    public void SetMatch(int match)
    {
        matchCnt += match;
        LocalDataManager.SetMatch(matchCnt + "");
    }
    public int GetMatch()
    {
        return matchCnt;
    }

    public void SetClearChapter(int chapter)
    {
        this.clearChapter = chapter;
    }
    public int GetClearChapter()
    {
        return clearChapter;
    }

    public void SetContinueStage(int chapter, int stage)
    {
        this.continueChapter = chapter;
        this.continueStage = stage;
    }

    /// <summary>
    /// True once the continue point has reached chapter 2 or later.
    /// </summary>
    public bool IsCleared()
    {
        return continueChapter > 1;
    }

    public string GetContinueStage()
    {
        return "Stage_" + continueChapter + "_" + continueStage;
    }

    /// <summary>
    /// stage must hold the chapter and stage around an underscore: "2_3" sets continueChapter 2 and
    /// continueStage 3. Every part goes through int.Parse, so a part that is not a number throws.
    /// </summary>
    public void SetLocalData(string chapter, string stage, string match)
    {
        clearChapter = int.Parse(chapter);
        chapter = stage.Substring(0, stage.IndexOf("_"));
        stage = stage.Substring(stage.IndexOf("_") + 1);
        continueChapter = int.Parse(chapter);
        continueStage = int.Parse(stage);

        matchCnt = int.Parse(match);
    }

    /// <summary>
    /// A chapter's first stage returns that chapter's preload name, for example "Chapter_2" for
    /// 2_1. Every other point, including chapter 4, returns "Default".
    /// </summary>
    public string GetPreLoading()
    {
        switch (continueChapter)
        {
            case 1:
                switch (continueStage)
                {
                    case 1:
                        return "Chapter_1";
                    case 2:
                    case 3:
                        return "Default";
                }
                break;
            case 2:
                switch (continueStage)
                {
                    case 1:
                        return "Chapter_2";
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                        return "Default";
                }
                break;
            case 3:
                switch (continueStage)
                {
                    case 1:
                        return "Chapter_3";
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                        return "Default";
                }
                break;
        }

        return "Default";
    }

    /// <summary>
    /// The first stages of chapters 1 to 3 get 7 seconds; every other stage gets 1.
    /// </summary>
    public float GetPreLoadingTime()
    {
        float time = 1f;

        switch (GetContinueStage())
        {
            case "Stage_1_1":
            case "Stage_2_1":
            case "Stage_3_1":
                time = 7f;
                break;
        }

        return time;
    }

    /// <summary>
    /// Chapters 1, 2 and 3 have 3, 5 and 8 stages. The last stage of a chapter rolls over to stage
    /// 1 of the next, and clearing 3_8 moves to chapter 4, where a further Clear changes neither
    /// value. endingStr is set only after 1_3 and 3_8 and is empty otherwise.
    /// </summary>
    public void Clear()
    {
        endingStr = string.Empty;

        switch (continueChapter)
        {
            case 1:
                if (continueStage == 3)
                {
                    endingStr = "Ending_1_3";
                    continueChapter = 2;
                    continueStage = 1;
                }
                else
                {
                    continueStage += 1;
                }
                break;
            case 2:
                if (continueStage == 5)
                {
                    continueChapter = 3;
                    continueStage = 1;
                }
                else
                {
                    continueStage += 1;
                }
                break;
            case 3:
                if (continueStage == 8)
                {
                    endingStr = "Ending_3_8";
                    continueChapter = 4;
                    continueStage = 1;
                }
                else
                {
                    continueStage += 1;
                }
                break;
        }

        // 클리어 챕터 증가 및 저장
        if (continueChapter - 1 > clearChapter)
        {
            SetClearChapter(continueChapter - 1);
            LocalDataManager.SetClearChapter((continueChapter - 1) + "");
        }

        // Saved in the same "chapter_stage" form that SetLocalData parses.
        LocalDataManager.SetContinueStage(continueChapter + "_" + continueStage);
    }

    public string GetEnding()
    {
        return endingStr;
    }

    /// <summary>
    /// True only when LocalDataManager.ExposeReview returns false and play continues from
    /// Stage_1_2.
    /// </summary>
    public bool IsOpenReviewPopup()
    {
        return !LocalDataManager.ExposeReview()
            && GetContinueStage().Equals("Stage_1_2");
    }

    public string GetBGMName(string scene)
    {
        string name = string.Empty;

        switch (scene)
        {
            case Context.SCENE_TITLE:
                // With int arguments, Random.Range excludes the upper bound, so this picks 1, 2 or
                // 3.
                int rand = Random.Range(1, 4);
                name = "BGM_MainTheme_" + rand;
                break;
            case Context.SCENE_GAME:
                // Stage names not listed below, such as those of chapter 4, leave the name empty.
                switch (GetContinueStage())
                {
                    case "Stage_1_1":
                    case "Stage_1_2":
                    case "Stage_2_1":
                    case "Stage_2_2":
			            name = "BGM_Forest";
                        break;
                    case "Stage_1_3":
                        name = "BGM_Home";
                        break;
                    case "Stage_2_3":
                        name = "BGM_Cabin";
                        break;
                    case "Stage_2_4":
                    case "Stage_2_5":
                        name = "BGM_Cemetery";
                        break;
                    case "Stage_3_1":
                    case "Stage_3_3":
                    case "Stage_3_8":
                        name = "BGM_Town";
                        break;
                    case "Stage_3_2":
                        name = "BGM_ShoppingMall";
                        break;
                    case "Stage_3_4":
                    case "Stage_3_5":
                        name = "BGM_Hospital";
                        break;
                    case "Stage_3_6":
                        name = "BGM_Subway";
                        break;
                    case "Stage_3_7":
                        name = "BGM_Valley";
                        break;
                }
                break;
            case "Ending":
                name = "BGM_MainTheme_1";
                break;
        }

        return name;
    }
}
