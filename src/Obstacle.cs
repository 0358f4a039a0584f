/*
 * Tags a scene object with the kind of obstacle it is, chosen from ObstacleType.
 */
using UnityEngine;

public class Obstacle : Context
{
    public ObstacleType obstacleType;
    public enum ObstacleType {None,Box,Trap,SideWall,Zombie,SignPost,Lever,Ladder,Bottom,LadderTop,Elevator,Crawl,MatchBox,ZombieBody,ZombieLie }
}
