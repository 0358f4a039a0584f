using System.Collections;
using TORLATIA.Tool;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// The Game scene: loads the continue stage, shows the gauges and popups, and after a clear or a
/// game over moves on to the next scene.
/// </summary>
public class GameScene : DefaultScene, PopupListener
{
    public Fade fade;
    public PopupManager popupMgr;
    public GameManager gameMgr;
    public Image preLoading;
    public Image breatheGauge;
    public Text matchCnt;

    // The stage this scene was loaded for; a clear moves GameData past it, a game over does not.
    private string loadedStage;
    private bool cleared;

    void Awake()
    {
        soundMgr = Singleton<SoundManager>.Instance;
        fade.Initialize();
        popupMgr.SetPopupManager();
        loadedStage = Singleton<GameData>.Instance.GetContinueStage();
        gameMgr.SetStage(this);
        SetMatchCnt();
    }

    IEnumerator Start()
    {
        GameData data = Singleton<GameData>.Instance;
        preLoading.sprite = Resources.Load<Sprite>("PreLoading/" + data.GetPreLoading());
        preLoading.gameObject.SetActive(true);
        yield return StartCoroutine(Tool.Waitamoment(data.GetPreLoadingTime()));
        preLoading.gameObject.SetActive(false);
        soundMgr.PlayBGSound(data.GetBGMName(SCENE_GAME));
        yield return StartCoroutine(fade.FadeIn());
        gameMgr.StartStage();
    }

    public void SetMatchCnt()
    {
        matchCnt.text = Singleton<GameData>.Instance.GetMatch() + "";
    }

    public void SetBreathe(float c)
    {
        breatheGauge.fillAmount = c;
    }

    public void OpenMatchBoxPopup()
    {
        popupMgr.OpenButtonPopup(POPUP_TYPE_MATCH, this);
    }

    /// <summary>
    /// After a clear: the chapter's ending, the review popup once, or the next stage. After a game
    /// over the same stage loads again.
    /// </summary>
    public void Clear()
    {
        GameData data = Singleton<GameData>.Instance;
        if (data.GetContinueStage() == loadedStage)
        {
            NextStage();
            return;
        }
        cleared = true;
        if (!string.IsNullOrEmpty(data.GetEnding()))
        {
            GameObject ending = Instantiate(Resources.Load(data.GetEnding())) as GameObject;
            ending.GetComponent<Ending>().EndingStart(this);
            soundMgr.PlayBGSound(data.GetBGMName("Ending"));
        }
        else if (data.IsOpenReviewPopup())
        {
            LocalDataManager.SetExposeReview();
            popupMgr.OpenButtonPopup(POPUP_TYPE_REVIEW, this);
        }
        else
        {
            NextStage();
        }
    }

    public void EndingFinish()
    {
        StartCoroutine(ChangeScene(SCENE_CHAPTER, fade));
    }

    private void NextStage()
    {
        StartCoroutine(ChangeScene(SCENE_GAME, fade));
    }

    public void Notify(int type)
    {
        switch (type)
        {
            case POPUP_NOTIFY_CLOSE:
                popupMgr.ClosePopup();
                // Closing the review popup goes on to the next stage.
                if (cleared) NextStage();
                break;
            case POPUP_NOTIFY_ADVERTISEMENT:
                popupMgr.ClosePopup();
                ShowOptions options = new ShowOptions();
                options.resultCallback = AdFinished;
                Advertisement.Show(options);
                break;
            case POPUP_NOTIFY_NOTHANKS:
                popupMgr.ClosePopup();
                break;
            case POPUP_NOTIFY_REWARD:
            case POPUP_NOTIFY_FAILADS:
                popupMgr.ClosePopup();
                SetMatchCnt();
                break;
            case POPUP_NOTIFY_REVIEW:
                popupMgr.ClosePopup();
                Application.OpenURL("market://details?id=" + Application.identifier);
                NextStage();
                break;
        }
    }

    /// <summary>
    /// A completed view pays 1 to 5 matches; a failed or skipped one pays a single match.
    /// </summary>
    private void AdFinished(ShowResult result)
    {
        int reward = result == ShowResult.Finished ? XTool.Rand(1, 5) : 1;
        Singleton<GameData>.Instance.SetMatch(reward);
        SetMatchCnt();
        popupMgr.OpenMessagePopup(result == ShowResult.Finished ? POPUP_TYPE_REWARD : POPUP_TYPE_FAILADS, reward, this);
    }
}
