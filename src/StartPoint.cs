/*
 * Marks where the survivor starts, together with the style it appears in.
 */
using UnityEngine;

public class StartPoint : Context
{
    public AppearType appearType;
}
