/*
 * Data for a holdable box: whether it can be climbed, crawled or both, how high, and whether it
 * breaks.
 */
using Spine.Unity;
using UnityEngine;

public class Box : HoldObject
{
    public ClimbType climbType;

    public enum ClimbType { Climb, Crawl, ClimbAndCrawl }

    public int climbHeight;

    public BreakType breakType;

    public enum BreakType { Breakable, NonBreakble }
}
