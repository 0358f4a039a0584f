/*
 * Declares an Obstacle subclass that adds no members beyond those it inherits.
 */
using UnityEngine;

public class Badak : Obstacle
{
}
