/*
 * Plays the box-opening animation once, and the first Spine event it raises destroys the
 * animation's object.
 */
using Spine.Unity;
using UnityEngine;

public class MatchBox : Context
{
    public SkeletonAnimation animation; 

    public void Open()
    {
        // Each call to Open adds another handler.
        animation.state.Event += new Spine.AnimationState.TrackEntryEventDelegate(OnEvent);

        animation.loop = false;
        animation.AnimationName = "Open_Box";
    }

    private void OnEvent(Spine.TrackEntry entry, Spine.Event e)
    {
        Destroy(animation.gameObject);
    }
}
