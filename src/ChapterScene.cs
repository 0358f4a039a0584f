/*
 * Runs the chapter-select screen. It sets up the fade, popups and sound, shows each chapter as
 * locked or cleared from GameData's clear count, and handles the popup replies. Chapter 1 goes
 * through a restart confirmation before the game scene loads. Chapters 2 and 3 only open an
 * upgrade message.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterScene : DefaultScene,PopupListener{
	
	public Fade fade;
	
	public PopupManager popupMgr;
	SoundManager soundMgr;
	public Image image_chapter_2;
	public Image image_chapter_3;
	public Sprite[] sprite_chapter_2;
	public Sprite[] sprite_chapter_3;
	public GameObject clear_chapter_1;
	public GameObject clear_chapter_2;
	public GameObject clear_chapter_3;

	bool canChapter_2;
	bool canChapter_3;
	/// <summary>
	/// The chapter that the restart confirmation applies to. It is set before the popup opens and
	/// read when the RESTART notification comes back.
	/// </summary>
	int chosenChapter;

	void Awake () {
		ApplicationStateManager.AfterApplicationFocus += AfterApplicationFocus;
		fade.Initialize ();
		popupMgr.SetPopupManager ();
		soundMgr = Singleton<SoundManager>.Instance;
		SetChapter ();
	}

	void Start(){
		StartCoroutine (fade.FadeIn ());
	}

	void AfterApplicationFocus (bool focus){
	}

	/// <summary>
	/// The sprite index is 0 when a chapter is unlocked and 1 when it is locked. For example, a
	/// clear count of 2 unlocks chapters 2 and 3 and shows the clear marks for chapters 1 and 2,
	/// but not for chapter 3.
	/// </summary>
	void SetChapter(){
		int chapter = Singleton<GameData>.Instance.GetClearChapter ();
		canChapter_2 = chapter >= 1;
		canChapter_3 = chapter >= 2;
		image_chapter_2.sprite = sprite_chapter_2[canChapter_2 ? 0 : 1];
		image_chapter_3.sprite = sprite_chapter_3[canChapter_3 ? 0 : 1];
		clear_chapter_1.SetActive (canChapter_2);
		clear_chapter_2.SetActive (canChapter_3);
		clear_chapter_3.SetActive (chapter >= 3);
	}

	public void BackToTitle(){
		soundMgr.PlayEffectSound ("UI_Touch");
		// The focus handler is removed before the scene changes, so the event no longer points at
		// this scene once it is gone.
		ApplicationStateManager.AfterApplicationFocus -= AfterApplicationFocus;
		StartCoroutine (ChangeScene (SCENE_TITLE, fade));
	}

	public void GoChapter1(){
		soundMgr.PlayEffectSound ("UI_Touch");
		chosenChapter = 1;
		popupMgr.OpenButtonPopup (POPUP_TYPE_RESTART,this);
	}

	public void GoChapter2(){
		soundMgr.PlayEffectSound ("UI_Touch");
		// Opens the upgrade message whatever canChapter_2 says. Chapter 3 does the same.
		popupMgr.OpenMessagePopup (POPUP_TYPE_GOPRO, 0, this);
	}

	public void GoChapter3(){
		soundMgr.PlayEffectSound ("UI_Touch");
		popupMgr.OpenMessagePopup (POPUP_TYPE_GOPRO, 0, this);
	}

	public void Notify(int type){
		switch(type){
		case POPUP_NOTIFY_CLOSE:
			popupMgr.ClosePopup ();
			break;
		case POPUP_NOTIFY_RESTART:
			popupMgr.ClosePopup ();
			ApplicationStateManager.AfterApplicationFocus -= AfterApplicationFocus;
			Singleton<GameData>.Instance.SetContinueStage (chosenChapter, 1);
			soundMgr.StopBGSound ();
			soundMgr.PlayEffectSound ("UI_StartGame");
			StartCoroutine (ChangeScene (SCENE_GAME, fade));
			break;
		case POPUP_NOTIFY_GOPRO:
			popupMgr.ClosePopup ();
			// Opens a store page through Application.OpenURL after closing the popup.
			string url = "market://details?id=com.lanridex.SilentWorldPro";
			Application.OpenURL (url);
			break;
		}
	}

}
