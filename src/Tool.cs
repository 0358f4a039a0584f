/*
 * Small static helpers: a coroutine that waits the given seconds, a float absolute value, and a
 * prefab loaded from Resources by path.
 */
using System.Collections;
using UnityEngine;

public static class Tool
{
    public static IEnumerator Waitamoment(float seconds)
    {
        yield return new WaitForSeconds(seconds);
    }

    public static float Abs(float value)
    {
        return value < 0 ? -value : value;
    }

    public static GameObject LoadPrefabs(string path)
    {
        return Resources.Load<GameObject>(path);
    }
}
