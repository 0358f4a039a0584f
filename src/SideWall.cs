/*
 * A wall that falls when pushed. Push plays Fall and disables sideTrigger, and the End event of
 * the Fall animation plays the breakdown sound.
 */
using UnityEngine;
using Spine.Unity;

public class SideWall : Context {

	public SkeletonAnimation animation;
	public BoxCollider2D sideTrigger;

	private void Start()
	{
		animation.state.Event += new Spine.AnimationState.TrackEntryEventDelegate(OnEvent);
	}

	private void OnEvent(Spine.TrackEntry entry, Spine.Event e)
	{
		switch (entry.ToString ()) {
		case "Fall":
			switch (e.Data.ToString ()) {
			case "End":
				SoundManager.Instance.PlayEffectSound("Effect_Column_Breakdown");
				break;
			}
			break;
		}
	}

	public void Push()
    {
        animation.AnimationName = "Fall";

        // Turning the trigger off keeps it from firing again after the fall.
        sideTrigger.enabled = false;
    }
}
