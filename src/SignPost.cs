/*
 * A stage goal marker. Arrive plays the Goal animation once, and disappearType holds an exit
 * style.
 */
using UnityEngine;
using Spine.Unity;

public class SignPost : Context
{
	public SkeletonAnimation animation;
    public AppearType disappearType;

    public void Arrive()
    {
        animation.loop = false;
        animation.AnimationName = "Goal";
    }
}
