/*
 * Shows a one-line message popup and reports it to the listener on its own timer, without needing
 * a button press. SetMessagePopup picks the text, layout and notify code for the popup type and
 * language, and puts the match count into the reward message. Update counts down and sends the
 * stored code to the listener when the timer runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessagePopup : DefaultPopup {

    PopupListener listener;
    public Font EnglishFont;
    public Font KoreanFont;

	public Text text;

	int notifyType;
	/// <summary>
	/// Seconds before the first automatic notification.
	/// </summary>
	float closeTime = 2f;


	/// <summary>
	/// The match count is used only in the reward text. Unlike the button popup, this method never
	/// sets sizeDelta, so the label keeps the prefab's size. An unknown popup type leaves
	/// notifyType at its current value.
	/// </summary>
	public void SetMessagePopup(int popupType,int match,PopupListener l)
	{
		switch(popupType){
		case POPUP_TYPE_CLOSE:
			switch (Singleton<GameData>.Instance.language_suffix) {
	            case "E":
	                SetText("E");
					text.text = "You must clear the previous chatper.";
					text.rectTransform.localScale = new Vector3 (1.2f, 1f, 1f);
					text.rectTransform.localPosition = new Vector3 (0f, 5f, 0f);
	                break;
	            case "K":
	                SetText("K");
					text.text = "이전 챕터를 클리어 해야합니다.";
					text.rectTransform.localScale = new Vector3 (1f, 1f, 1f);
					text.transform.localPosition = new Vector3 (0f, -2f, 0f);
	                break;
	        }
			notifyType = POPUP_NOTIFY_CLOSE;
			break;
		case POPUP_TYPE_REWARD:
			switch (Singleton<GameData>.Instance.language_suffix) {
	            case "E":
	                SetText("E");
					// For example, a match count of 3 gives "You have 3 matches.".
					text.text = "You have "+match+" matches.";
					text.rectTransform.localScale = new Vector3 (1.2f, 1f, 1f);
					text.rectTransform.localPosition = new Vector3 (0f, 5f, 0f);
	                break;
	            case "K":
	                SetText("K");
					text.text = "성냥을 "+match+"개 획득하였습니다.";
					text.rectTransform.localScale = new Vector3 (1f, 1f, 1f);
					text.transform.localPosition = new Vector3 (0f, -2f, 0f);
	                break;
	        }
			notifyType = POPUP_NOTIFY_REWARD;
			break;
		case POPUP_TYPE_FAILADS:
			switch (Singleton<GameData>.Instance.language_suffix) {
	            case "E":
	                SetText("E");
					text.text = "Ad view failed. One match was paid.";
					text.rectTransform.localScale = new Vector3 (1.2f, 1f, 1f);
					text.rectTransform.localPosition = new Vector3 (0f, 5f, 0f);
	                break;
	            case "K":
	                SetText("K");
					text.text = "광고 보기가 실패하였습니다. 성냥 1개만 지급되었습니다.";
					text.rectTransform.localScale = new Vector3 (1f, 1f, 1f);
					text.transform.localPosition = new Vector3 (0f, -2f, 0f);
	                break;
	        }
			notifyType = POPUP_NOTIFY_FAILADS;
			break;
		case POPUP_TYPE_GOPRO:
			switch (Singleton<GameData>.Instance.language_suffix) {
	            case "E":
	                SetText("E");
					text.text = "The free version can play up to chapter 1.";
					text.rectTransform.localScale = new Vector3 (1.2f, 1f, 1f);
					text.rectTransform.localPosition = new Vector3 (0f, 5f, 0f);
	                break;
	            case "K":
	                SetText("K");
					text.text = "무료 버전은 챕터 1까지 플레이 가능합니다.";
					text.rectTransform.localScale = new Vector3 (1f, 1f, 1f);
					text.transform.localPosition = new Vector3 (0f, -2f, 0f);
	                break;
	        }
			notifyType = POPUP_NOTIFY_GOPRO;
			break;
		}
		listener = l;
	}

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
	/// Counts down by frame time. After about 2 seconds it notifies once and resets the timer to
	/// 10, so if the listener does not close the popup, the notification repeats every 10 seconds.
	/// </summary>
	void Update(){
		closeTime -= Time.deltaTime;
		if (closeTime< 0) {
			closeTime = 10f;
			listener.Notify (notifyType);
		}
	}

}
