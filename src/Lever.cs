/*
 * A lever or switch that plays the On and Off animations and opens or closes its linked door. Open
 * and Close do nothing while that door's IsLock is true. Up and Down change the animation and
 * isOpen without touching the door.
 */
using UnityEngine;
using Spine.Unity;

public class Lever : Context
{
	public SkeletonAnimation animation;
	public LeverType leverType;
	public Door door;

	[HideInInspector]
	public bool isOpen;

    public enum LeverType {Switch, Lever};

	public void Open()
	{
		// door.IsLock reads the door's masterLever, which may be this lever or another one.
		if(door != null && door.IsLock())
		{
			return;
		}

		animation.AnimationName = "On";
		isOpen = true;

		if(door != null)
		{
			door.Open();
		}
	}
	public void Close()
	{
		if (door != null && door.IsLock())
		{
			return;
		}

		animation.AnimationName = "Off";
		isOpen = false;

		if(door != null)
		{
			door.Close();
		}
	}

	public void Up()
	{
		animation.AnimationName = "Up";
		isOpen = false;
	}
	public void Down()
	{
		animation.AnimationName = "Down";
		isOpen = true;
	}
}
