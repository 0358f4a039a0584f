/*
 * Extends Context with references to the stage, camera, Spine skeleton, collider, rigidbody, hold
 * point and a match animation, and defines no methods.
 */
using Spine.Unity;
using UnityEngine;

public class Character : Context
{
    private GameManager gameMgr;
    private GameObject stage;
    private Transform camera, transform;

    private SkeletonAnimation animation;
    private PolygonCollider2D collider;
    private Rigidbody2D rigidbody;

    public GameObject holdPoint;

    public SkeletonAnimation matchAnimation;
}
