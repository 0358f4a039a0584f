/*
 * Moves an elevator platform between the positions in floor and carries a survivor. MoveUp and
 * MoveDown pick the target, call ElevatorStart on the survivor and set isMove. Update then slides
 * the platform toward the target until its y matches, and calls ElevatorArrive. currentFloor
 * counts from 1, so floor[currentFloor - 1] is the present stop.
 */
using UnityEngine;
using Spine.Unity;

public class Elevator : Context
{
    public SkeletonAnimation animation;
    public Transform[] floor;
    public Transform transform;
    public int currentFloor;

    private bool isMove;
    private Transform goalTransform;
    private Survivor survivor;

    public void OnElevator()
    {
        animation.AnimationName = "On";
    }
    public void OutElevator()
    {
        animation.AnimationName = "Off";
    }

    public void MoveUp(Survivor s)
    {
        // A move up needs a floor above. For example, with three floors and currentFloor 2, the
        // goal becomes floor[2] and currentFloor becomes 3; at 3, the call does nothing.
        if (currentFloor < floor.Length)
        {
            isMove = true;

            survivor = s;
            survivor.ElevatorStart();

            goalTransform = floor[currentFloor];

            currentFloor += 1;
        }
    }

    public void MoveDown(Survivor s)
    {
        // Floor 1 is the bottom. From floor 2, the goal is floor[0].
        if (currentFloor > 1)
        {
            isMove = true;

            survivor = s;
            survivor.ElevatorStart();

            goalTransform = floor[currentFloor - 2];

            currentFloor -= 1;
        }
    }

    private void Start()
    {
        isMove = false;
    }

    private void Update()
    {
        if (isMove)
        {
            // Moves at half a unit per second, whatever the frame rate.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, goalTransform.localPosition, Time.deltaTime / 2);

            // MoveTowards returns the exact target once it is within reach, so the exact
            // comparison of y ends the trip.
            if (transform.localPosition.y == goalTransform.localPosition.y)
            {
                isMove = false;

                survivor.ElevatorArrive();
            }
        }
    }
}
