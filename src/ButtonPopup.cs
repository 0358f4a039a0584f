/*
 * Sets up a two-button confirmation popup: one text label and two button images are laid out for a
 * chosen popup type and language, and each button is tied to the notify code the listener gets.
 * SetButtonPopup reads the language suffix from GameData. It calls SetText to pick the font, then
 * fills in the message, positions and sprites, and stores the two notify codes and the listener.
 * Button1, Button2 and ButtonClose then forward those codes to the listener through Notify.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonPopup : DefaultPopup
{		
	/// <summary>
	/// Receives every button notification. It is assigned only at the end of SetButtonPopup, so
	/// that call must run before any button handler.
	/// </summary>
	PopupListener listener;

	/// <summary>
	/// The notify codes that Button1 and Button2 send. They depend only on the popup type, not on
	/// the language.
	/// </summary>
	int btn1_type;
	int btn2_type;
    /// <summary>
    /// Fonts that SetText puts on the label, one per supported language suffix.
    /// </summary>
    public Font EnglishFont;
    public Font KoreanFont;

	/// <summary>
	/// The label and the two button images. Every branch of SetButtonPopup overwrites their
	/// content, size and position.
	/// </summary>
	public Text text;
	public Image btn1;
	public Image btn2;


	/// <summary>
	/// Uses an outer switch on popup type and an inner switch on language suffix. With a suffix
	/// other than "E" or "K", the label and sprites keep their previous look, but the notify codes
	/// are still assigned. With an unknown popup type nothing is changed except the listener, so
	/// the button codes keep their old values (0 on a fresh instance).
	/// </summary>
	public void SetButtonPopup(int popupType,PopupListener l)
	{	
		switch(popupType){
		case POPUP_TYPE_EXIT:
			// The suffix is read once, when the popup is set up, so a language change afterwards
			// does not update a popup that is already showing.
			switch (Singleton<GameData>.Instance.language_suffix) {
	            case "E":
	                SetText("E");
					text.text = "Do you want to exit Silent World?";
					// English text is stretched to 1.2 times its width, while Korean text keeps a
					// scale of 1. Each message gets its own width in sizeDelta but always a height
					// of 30.
					text.rectTransform.sizeDelta = new Vector2 (440, 30);
					text.rectTransform.localScale = new Vector3 (1.2f, 1f, 1f);
					text.rectTransform.localPosition = new Vector3 (32f, 42f, 0f);
					btn1.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Exit_E");
					btn1.rectTransform.localPosition = new Vector3 (-49f, -89f, 0);
					// SetNativeSize must come after the sprite is assigned, because it resizes the
					// image to the new sprite's pixel size. Called earlier, it would keep the old
					// sprite's size.
					btn1.SetNativeSize ();
					btn2.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Continue_E");
					btn2.rectTransform.localPosition = new Vector3 (192f, -87f, 0);
					btn2.SetNativeSize ();
	                break;
	            case "K":
	                SetText("K");
					text.text = "정말 사일런트 월드에서 나가시겠습니까?";
					text.rectTransform.sizeDelta = new Vector2 (540, 30);
					text.rectTransform.localScale = new Vector3 (1f, 1f, 1f);
					// For a UI Text, transform and rectTransform are the same component, so the
					// Korean branches move the label the same way the English ones do.
					text.transform.localPosition = new Vector3 (0f, 34f, 0f);
					btn1.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Exit_K");
					btn1.rectTransform.localPosition = new Vector3 (4f, -81, 0);
					btn1.SetNativeSize ();
					btn2.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Play_K");
					btn2.rectTransform.localPosition = new Vector3 (205f, -81, 0);
					btn2.SetNativeSize ();
	                break;
	        }
			// For the exit prompt, button 2 sends the same close code as ButtonClose.
			btn1_type = POPUP_NOTIFY_EXIT;
			btn2_type = POPUP_NOTIFY_CLOSE;
			break;
		case POPUP_TYPE_CONTINUE:
			switch (Singleton<GameData>.Instance.language_suffix) {
	            case "E":
	                SetText("E");
					text.text = "Continue to the last stage.\nYou can get up to 5 matches in your ad.\nWould you like to see your ad?";
					text.rectTransform.sizeDelta = new Vector2 (490, 30);
					text.rectTransform.localScale = new Vector3 (1.2f, 1f, 1f);
					text.rectTransform.localPosition = new Vector3 (10f, 35f, 0f);
					btn1.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Watch_E");
					btn1.rectTransform.localPosition = new Vector3 (21f, -120f, 0);
					btn1.SetNativeSize ();
					btn2.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Continue_E");
					btn2.rectTransform.localPosition = new Vector3 (234f, -122f, 0);
					btn2.SetNativeSize ();
	                break;
	            case "K":
	                SetText("K");
	                text.text = "마지막 스테이지를 이어합니다.\n광고를 보시면 최대 5개의 성냥을 더 받을 수 있습니다.\n광고를 보시겠습니까?";
					text.rectTransform.sizeDelta = new Vector2 (714, 30);
					text.rectTransform.localScale = new Vector3 (1f, 1f, 1f);
					text.transform.localPosition = new Vector3 (0f, 35f, 0f);
					btn1.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Watch_K");
					btn1.rectTransform.localPosition = new Vector3 (70f, -114, 0);
					btn1.SetNativeSize ();
					btn2.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Continue_K");
					btn2.rectTransform.localPosition = new Vector3 (283f, -115f, 0);
					btn2.SetNativeSize ();
	                break;
	        }
			// Continue prompt: button 1 asks for an advertisement and button 2 starts play.
			btn1_type = POPUP_NOTIFY_ADVERTISEMENT;
			btn2_type = POPUP_NOTIFY_START;
			break;
		case POPUP_TYPE_RESTART:
			switch (Singleton<GameData>.Instance.language_suffix) {
	            case "E":
	                SetText("E");
					text.text = "When you go through a new chapter\nThe existing data is erased,\nThe new chapter will be restarted from the beginning.\nDo you want to proceed to a new chapter?";
					text.rectTransform.sizeDelta = new Vector2 (640, 30);
					text.rectTransform.localScale = new Vector3 (1.2f, 1f, 1f);
					text.rectTransform.localPosition = new Vector3 (-1f, 33f, 0f);
					btn1.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Start_E");
					btn1.rectTransform.localPosition = new Vector3 (117f, -143, 0);
					btn1.SetNativeSize ();
					btn2.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Cancle_E");
					btn2.rectTransform.localPosition = new Vector3 (313f, -143f, 0);
					btn2.SetNativeSize ();					
	                break;
	            case "K":
	                SetText("K");
	                text.text = "기존에 플레이 했던 데이타는 사라지게 됩니다.\n이 챕터를 처음부터 다시 플레이 하시겠습니까?";
					text.rectTransform.sizeDelta = new Vector2 (620, 30);
					text.rectTransform.localScale = new Vector3 (1f, 1f, 1f);
					text.transform.localPosition = new Vector3 (-5f, 34f, 0f);
					btn1.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Start_K");
					btn1.rectTransform.localPosition = new Vector3 (58f, -81, 0);
					btn1.SetNativeSize ();
					btn2.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Cancle_K");
					btn2.rectTransform.localPosition = new Vector3 (243f, -81, 0);
					btn2.SetNativeSize ();					
	                break;
	        }
			// Restart prompt: button 1 confirms the restart and button 2 only closes the popup.
			btn1_type = POPUP_NOTIFY_RESTART;
			btn2_type = POPUP_NOTIFY_CLOSE;
			break;
		case POPUP_TYPE_MATCH:
    		switch (Singleton<GameData>.Instance.language_suffix) {
	            case "E":
	                SetText("E");
					text.text = "You can get up to 5 matches in your ad.\nWould you like to see your ad?";
					text.rectTransform.sizeDelta = new Vector2 (490, 30);
					text.rectTransform.localScale = new Vector3 (1.2f, 1f, 1f);
					text.rectTransform.localPosition = new Vector3 (10f, 35f, 0f);
					btn1.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Watch_E");
					btn1.rectTransform.localPosition = new Vector3 (21f, -114, 0);
					btn1.SetNativeSize ();
					btn2.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Dump_E");
					btn2.rectTransform.localPosition = new Vector3 (234f, -122f, 0);
					btn2.SetNativeSize ();
	                break;
	            case "K":
	                SetText("K");
	                text.text = "광고를 보시면 최대 5개의 성냥을 더 받을 수 있습니다.\n광고를 보시겠습니까?";
					text.rectTransform.sizeDelta = new Vector2 (714, 30);
					text.rectTransform.localScale = new Vector3 (1f, 1f, 1f);
					text.transform.localPosition = new Vector3 (0f, 35f, 0f);
					btn1.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Watch_K");
					btn1.rectTransform.localPosition = new Vector3 (70f, -82, 0);
					btn1.SetNativeSize ();
					btn2.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Dump_K");
					btn2.rectTransform.localPosition = new Vector3 (283f, -83, 0);
					btn2.SetNativeSize ();
	                break;
	        }
			// Match prompt: button 1 asks for an advertisement and button 2 declines it.
			btn1_type = POPUP_NOTIFY_ADVERTISEMENT;
			btn2_type = POPUP_NOTIFY_NOTHANKS;
			break;
		case POPUP_TYPE_PAUSE:
			switch (Singleton<GameData>.Instance.language_suffix) {
	            case "E":
	                SetText("E");
					text.text = "Do you want to start the game again\nfrom the beginning?";
					text.rectTransform.sizeDelta = new Vector2 (440, 30);
					text.rectTransform.localScale = new Vector3 (1.2f, 1f, 1f);
					text.rectTransform.localPosition = new Vector3 (-5f, 42f, 0f);
					btn1.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Title_E");
					btn1.rectTransform.localPosition = new Vector3 (-49f, -89f, 0);
					btn1.SetNativeSize ();
					btn2.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Replay_E");
					btn2.rectTransform.localPosition = new Vector3 (192f, -93f, 0);
					btn2.SetNativeSize ();
	                break;
	            case "K":
	                SetText("K");
	                text.text = "게임을 처음부터 다시 시작하시겠습니까?";
					text.rectTransform.sizeDelta = new Vector2 (540, 30);
					text.rectTransform.localScale = new Vector3 (1f, 1f, 1f);
					text.transform.localPosition = new Vector3 (0f, 34f, 0f);
					btn1.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Title_K");
					btn1.rectTransform.localPosition = new Vector3 (4f, -81, 0);
					btn1.SetNativeSize ();
					btn2.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Replay_K");
					btn2.rectTransform.localPosition = new Vector3 (205f, -81, 0);
					btn2.SetNativeSize ();
	                break;
	        }
			// Pause prompt: button 1 goes back and button 2 replays.
			btn1_type = POPUP_NOTIFY_BACK;
			btn2_type = POPUP_NOTIFY_REPLAY;
			break;
		case POPUP_TYPE_REVIEW:
			switch (Singleton<GameData>.Instance.language_suffix) {
	            case "E":
	                SetText("E");
					text.text = "There may still be survivors left in the world.\nPlease write a review to find other survivors.";
					text.rectTransform.sizeDelta = new Vector2 (540, 30);
					text.rectTransform.localScale = new Vector3 (1.2f, 1f, 1f);
					text.rectTransform.localPosition = new Vector3 (0f, 20f, 0f);
					btn1.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Write_E");
					btn1.rectTransform.localPosition = new Vector3 (42f, -102, 0);
					btn1.SetNativeSize ();
					btn2.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Cancle_E");
					btn2.rectTransform.localPosition = new Vector3 (257f, -102, 0);
					btn2.SetNativeSize ();
	                break;
	            case "K":
	                SetText("K");
	                text.text = "아직 세상에 남은 생존자가 있을수도 있습니다.\n다른 생존자들을 찾을 수 있도록 리뷰를 남겨주세요.";
					text.rectTransform.sizeDelta = new Vector2 (670, 30);
					text.rectTransform.localScale = new Vector3 (1f, 1f, 1f);
					text.transform.localPosition = new Vector3 (0f, 20f, 0f);
					btn1.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Write_K");
					btn1.rectTransform.localPosition = new Vector3 (81f, -102, 0);
					btn1.SetNativeSize ();
					btn2.sprite = Resources.Load<Sprite> ("PopupBtn/Btn_Cancle_K");
					btn2.rectTransform.localPosition = new Vector3 (296f, -102, 0);
					btn2.SetNativeSize ();
	                break;
	        }
			// Review prompt: button 1 asks for a review and button 2 closes the popup.
			btn1_type = POPUP_NOTIFY_REVIEW;
			btn2_type = POPUP_NOTIFY_CLOSE;
			break;
		}
		// The listener is assigned after the switch, so it is stored for every popup type,
		// including unknown ones.
		listener = l;
	}

	/// <summary>
	/// Both languages use size 32. Korean gets line spacing 1.45 against 0.9 for English, which
	/// leaves room for the taller Hangul glyphs. An unknown suffix leaves the font untouched.
	/// </summary>
	void SetText(string language_suffix) {
        switch (language_suffix) {
            case "E":
                text.font = EnglishFont;
                text.fontSize = 32;
                text.lineSpacing = 0.9f;
                break;
            case "K":
                text.font = KoreanFont;
                text.fontSize = 32;
                text.lineSpacing = 1.45f;
                break;
        }
    }

    /// <summary>
    /// Sends the close code whatever the popup type is, unlike Button1 and Button2.
    /// </summary>
    public void ButtonClose(){
		listener.Notify (POPUP_NOTIFY_CLOSE);
	}

	public void Button1(){
		listener.Notify (btn1_type);
	}

	public void Button2(){
		listener.Notify (btn2_type);
	}
}
