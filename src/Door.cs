/*
 * A door driven by a Spine skeleton. Open and Close start a looping door sound and play the
 * matching animation, and the End event of that animation stops the sound. IsLock reports whether
 * the linked lever's state holds the door shut.
 */
using Spine.Unity;
using UnityEngine;

public class Door : MonoBehaviour
{
    public SkeletonAnimation animation;
    public Lever masterLever;
    public bool isReverse;

    private void Start()
    {
        animation.state.Event += new Spine.AnimationState.TrackEntryEventDelegate(OnEvent);
    }

    private void OnEvent(Spine.TrackEntry entry, Spine.Event e)
    {
		// Matches entry.ToString() against the Open and Close animation names, so End events from
		// any other track entry are ignored.
		switch (entry.ToString()) {
		case "Open":
		case "Close":
			switch (e.Data.ToString ()) {
			case "End":
				SoundManager.Instance.StopEffectSound("Effect_Door");
				break;
			}
			break;
		}
    }

    public bool IsLock()
    {
        if(masterLever == null)
        {
            return false;
        }

        // A normal door is locked while its lever is off, and a reversed door while it is on. For
        // example, isOpen false with isReverse false gives true.
        return (masterLever.isOpen && isReverse) || ((!masterLever.isOpen && !isReverse));
    }

    public void Open()
    {
        SoundManager.Instance.LoopEffectSound("Effect_Door");

        animation.AnimationName = "Open";
    }
    public void Close()
    {
        SoundManager.Instance.LoopEffectSound("Effect_Door");

        animation.AnimationName = "Close";
    }
}
