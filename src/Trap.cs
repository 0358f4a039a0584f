/*
 * A holdable trap with a Spine animation and a collider. Lock shows Trap_Lock and turns the
 * collider off; Unlock shows Trap_Default and turns it back on. Activate does the same as Lock,
 * but first calls Leave on any Survivor that GetComponentInParent finds on this object or its
 * ancestors.
 */
using UnityEngine;
using Spine.Unity;

public class Trap : HoldObject
{
    public SkeletonAnimation animation;
    public PolygonCollider2D collider;
    public TrapType trapType;

    public LockState lockState;

    public void Activate()
    {
        Survivor survivor = GetComponentInParent<Survivor>();
        if (survivor != null)
        {
            survivor.Leave();
        }

        lockState = LockState.Lock;
        animation.AnimationName = "Trap_Lock";
        collider.enabled = false;
    }
    public void Lock()
    {
        lockState = LockState.Lock;
        animation.AnimationName = "Trap_Lock";
        collider.enabled = false;
    }
    public void Unlock()
    {
        lockState = LockState.Unlock;
        animation.AnimationName = "Trap_Default";
        collider.enabled = true;
    }

    public enum TrapType { LockAndUnlock, Moveable }
    public enum LockState { Lock, Unlock }
}
