/*
 * Base class for popups. Init fills the static network and sound managers shared by all popups,
 * then calls the overridable Setting. By default, Setting calls Open, which either raises the
 * popup at once or plays the opening animation for the chosen style.
 */
using UnityEngine;

public class DefaultPopup : Context {

	public Animator popupOpener;
	public OpenType openType;
	/// <summary>
	/// Static fields, so every popup instance shares them and each Init overwrites them.
	/// </summary>
	[HideInInspector]public static NetManager netMgr;
	[HideInInspector]public static SoundManager soundMgr;

	public enum OpenType{
		None,
		Bounce,
		SlideDown,
		Spin
	}

	public void Init(){
		netMgr = Singleton<NetManager>.Instance;
		soundMgr = Singleton<SoundManager>.Instance;
		Setting ();
	}

	public virtual void Setting(){
		Open ();
	}

	public void Open(){
		switch (openType) {
		// With no animation, Raise runs at once. The animated styles only start an Animator state
		// here.
		case OpenType.None:
			Raise ();
			break;
		case OpenType.Bounce:
			popupOpener.Play ("Open_Bounce");
			break;
		case OpenType.SlideDown:
			popupOpener.Play ("Open_SlideDown");
			break;
		case OpenType.Spin:
			popupOpener.Play ("Open_Spin");
			break;
		}
	}

	public virtual void Raise(){}
	public virtual void ClosePopup(){}
}
