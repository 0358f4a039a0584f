/*
 * Opens popups from Resources prefabs, one at a time. Each popup sits over a pooled dimming cover
 * and is stacked in matching array slots. SetPopupManager must run first, because it creates the
 * cover pool. OpenPopup places the cover and the popup at index curPopupNo and then advances it,
 * and ClosePopup steps back to destroy that same pair.
 */
using UnityEngine;
using TORLATIA.Lang;

public class PopupManager : Context {

	XObjectPool coverPool;
	GameObject[] covers;
	DefaultPopup[] popupOrder = new DefaultPopup[9];
	/// <summary>
	/// Makes both public open methods do nothing while a popup is showing. ClosePopup clears it.
	/// </summary>
	bool isPopupOpen;
	int curPopupNo;

	public void SetPopupManager(){
		int count = 5;
		coverPool = new XObjectPool (Tool.LoadPrefabs("Cover"),count,"Cover");
		covers = new GameObject[count];
	}

	public void OpenButtonPopup(int popupType,PopupListener listener){
		if (isPopupOpen) {
			return;
		}
		isPopupOpen = true;
		GameObject prefab = Resources.Load("ButtonPopup",typeof(GameObject)) as GameObject;
		GameObject popup = Instantiate (prefab, prefab.transform.position, prefab.transform.rotation);
		popup.GetComponent<ButtonPopup> ().SetButtonPopup (popupType, listener);
		OpenPopup ("BUTTON_"+popupType, popup,true);
	}


	public void OpenMessagePopup(int popupType,int cnt,PopupListener listener){
		if (isPopupOpen) {
			return;
		}
		isPopupOpen = true;
		GameObject prefab = Resources.Load("MessagePopup",typeof(GameObject)) as GameObject;
		GameObject popup = Instantiate (prefab, prefab.transform.position, prefab.transform.rotation);
		popup.GetComponent<MessagePopup> ().SetMessagePopup (popupType, cnt, listener);
		OpenPopup ("MESSAGE_"+popupType, popup,true);
	}




	/// <summary>
	/// The cover is placed before curPopupNo advances, so the cover and the popup share a slot. For
	/// example, opening from 0 fills covers[0] and popupOrder[0] and leaves curPopupNo at 1.
	/// </summary>
	void OpenPopup(string name,GameObject obj,bool isCover){
		Cover (isCover);
		obj.name = name;
		obj.transform.SetParent (this.gameObject.transform);
		obj.transform.localScale = new Vector3 (1f, 1f, 1f);
		DefaultPopup defaultPopup = obj.GetComponent<DefaultPopup> ();
		defaultPopup.Init ();
		Singleton<SoundManager>.Instance.PlayEffectSound ("UI_Popup");
		popupOrder [curPopupNo] = defaultPopup;
		curPopupNo++;
	}

	void Cover(bool isCover){
		covers [curPopupNo] = coverPool.ActivateObj ();
		covers [curPopupNo].transform.SetParent (this.gameObject.transform);
		if (isCover) {
			covers [curPopupNo].transform.localPosition = new Vector3 (0, 0, 0);
		} else {
			// When no cover is wanted, the pooled cover is still activated but placed at y 1280
			// instead of the center.
			covers [curPopupNo].transform.localPosition = new Vector3 (0, 1280, 0);
		}
		covers [curPopupNo].transform.localScale = new Vector3 (1f, 1f, 1f);
		// The first cover gets alpha 200/255 (about 0.78) and later ones 170/255 (about 0.67).
		// Unity converts the Vector4 to a Color.
		covers[curPopupNo].GetComponent<UnityEngine.UI.Image> ().color = new Vector4 (0f, 0f, 0f,curPopupNo == 0 ? 200f / 255f : 170f/255f);
	}

	public void ClosePopup(){
		isPopupOpen = false;
		if (popupOrder [curPopupNo - 1] != null) {
			Destroy (popupOrder [curPopupNo - 1].gameObject);
		}
		Singleton<SoundManager>.Instance.PlayEffectSound ("UI_Popup");
		// Decrementing before deactivating points curPopupNo back at the slot where the matching
		// cover was stored.
		curPopupNo--;
		coverPool.Deactivate (covers [curPopupNo]);
	}

	/// <summary>
	/// Closes from the top slot down until none remain. Each step clears isPopupOpen and plays the
	/// popup sound.
	/// </summary>
	public void CloseAllPopup(){
		while (curPopupNo > 0) {
			ClosePopup ();
		}
	}
}
