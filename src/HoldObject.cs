using Spine.Unity;
using UnityEngine;

public class HoldObject : Context
{
    public GameObject main;
    public Rigidbody2D rigidBody;
    public PushType pushType;

    public enum PushType { None, PushOnly, PushAndPull }

    /// <summary>
    /// Putting the body to sleep at start keeps it still until something wakes it.
    /// </summary>
    private void Start()
    {
        // 제거할 때 문제가 있기에 해당 함수를 호출
        if (rigidBody != null)
        {
            rigidBody.Sleep();
        }
    }
}
