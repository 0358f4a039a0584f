/*
 * Shared base for game components, supplying constants for scene names, pop-up kinds, pop-up
 * notification codes and the survivor's action codes. Action codes nest: each two-digit code has
 * the tens digit of the base action it refines, so ACTION_MOVE_CLIMB_UP (22) belongs to
 * ACTION_MOVE_CLIMB (2). The enums give the entry and exit styles, the control directions and the
 * survivor's move states.
 */
using UnityEngine;

public class Context : MonoBehaviour
{
    public const string STR_null = "null";

    /// <summary>
    /// Scene names. GameData.GetBGMName switches on SCENE_TITLE and SCENE_GAME to pick music.
    /// </summary>
    public const string SCENE_TITLE = "Title";
    public const string SCENE_CHAPTER = "Chapter";
    public const string SCENE_GAME = "Game";

    /// <summary>
    /// Pop-up kinds run from 0 to 9, and the notification codes below form a separate range from 0
    /// to 11. A bare number therefore means nothing without knowing which set it comes from.
    /// </summary>
    public const int POPUP_TYPE_EXIT = 0;
    public const int POPUP_TYPE_CONTINUE = 1;
    public const int POPUP_TYPE_RESTART = 2;
    public const int POPUP_TYPE_MATCH = 3;
    public const int POPUP_TYPE_PAUSE = 4;
    public const int POPUP_TYPE_CLOSE = 5;
    public const int POPUP_TYPE_REWARD = 6;
    public const int POPUP_TYPE_REVIEW = 7;
    public const int POPUP_TYPE_FAILADS = 8;
    public const int POPUP_TYPE_GOPRO = 9;

    public const int POPUP_NOTIFY_CLOSE = 0;
    public const int POPUP_NOTIFY_ADVERTISEMENT = 1;
    public const int POPUP_NOTIFY_START = 2;
    public const int POPUP_NOTIFY_RESTART = 3;
    public const int POPUP_NOTIFY_BACK = 4;
    public const int POPUP_NOTIFY_NOTHANKS = 5;
    public const int POPUP_NOTIFY_REWARD = 6;
    public const int POPUP_NOTIFY_REPLAY = 7;
    public const int POPUP_NOTIFY_EXIT = 8;
    public const int POPUP_NOTIFY_REVIEW = 9;
    public const int POPUP_NOTIFY_FAILADS = 10;
    public const int POPUP_NOTIFY_GOPRO = 11;

    /// <summary>
    /// GameManager resets its current move and action to ACTION_STAND when the active input is
    /// released.
    /// </summary>
    public const int ACTION_STAND = 0;
    public const int ACTION_MOVE = 1;
    /// <summary>
    /// Direction codes that GameManager.StartMove sends to the survivor. Control reuses 11 to 14,
    /// and State reuses 11 and 12.
    /// </summary>
    public const int ACTION_MOVE_LEFT = 11;
    public const int ACTION_MOVE_RIGHT = 12;
    public const int ACTION_MOVE_UP = 13;
    public const int ACTION_MOVE_DOWN = 14;
    public const int ACTION_MOVE_CLIMB = 2;
    public const int ACTION_MOVE_CLIMB_SLIDE = 21;
    public const int ACTION_MOVE_CLIMB_UP = 22;
    public const int ACTION_MOVE_CLIMB_DOWN = 23;
    /// <summary>
    /// CRAWL_LEFT is 31 and CRAWL_RIGHT is 33, the same values that State names CrawlingRight and
    /// CrawlingLeft.
    /// </summary>
    public const int ACTION_MOVE_CRAWL = 3;
    public const int ACTION_MOVE_CRAWL_LEFT = 31;
    public const int ACTION_MOVE_CRAWL_STOP = 32;
    public const int ACTION_MOVE_CRAWL_RIGHT = 33;
    public const int ACTION_MOVE_CRAWL_READY = 34;
    public const int ACTION_MOVE_CRAWL_STAND = 35;
    public const int ACTION_MOVE_LADDER = 4;
    public const int ACTION_MOVE_LADDER_UP = 41;
    public const int ACTION_MOVE_LADDER_DOWN = 42;
    public const int ACTION_MOVE_LADDER_STOP = 43;
    public const int ACTION_MOVE_LADDER_EDGE_UP = 44;
    public const int ACTION_MOVE_LADDER_EDGE_DOWN = 45;
    /// <summary>
    /// ACTION_HOLD, ACTION_HIDE and ACTION_MATCH (5, 6, 7) are the base codes
    /// GameManager.StartAction sends; the two-digit codes refine them.
    /// </summary>
    public const int ACTION_HOLD = 5;
    public const int ACTION_HOLD_PUSH_LEFT = 51;
    public const int ACTION_HOLD_PUSH_RIGHT = 52;
    public const int ACTION_HOLD_BOTH_PUSH_LEFT = 53;
    public const int ACTION_HOLD_BOTH_PUSH_RIGHT = 54;
    public const int ACTION_HOLD_BOTH_PULL_LEFT = 55;
    public const int ACTION_HOLD_BOTH_PULL_RIGHT = 56;
    public const int ACTION_HIDE = 6;
    public const int ACTION_HIDE_LEFT = 61;
    public const int ACTION_HIDE_RIGHT = 62;
    public const int ACTION_MATCH = 7;
    public const int ACTION_MATCH_LEFT = 71;
    public const int ACTION_MATCH_RIGHT = 72;
    /// <summary>
    /// ACTION_LAND has no refined codes, and State names the value 8 TouchDown.
    /// </summary>
    public const int ACTION_LAND = 8;

    /// <summary>
    /// StartPoint.appearType and SignPost.disappearType each hold one of these styles.
    /// </summary>
    public enum AppearType { Door, Left, Right, Drop }

    /// <summary>
    /// Directions as the survivor's sprite sees them: the Left key sends ACTION_MOVE_LEFT (11),
    /// which is Right here, and the survivor turns 180 degrees and walks the other way for it.
    /// </summary>
    public enum Control { None = 0, Right = 11, Left = 12, Up = 13, Down = 14 }

    /// <summary>
    /// The move codes Survivor.Update switches on; Right and Left are named as in Control.
    /// </summary>
    public enum State
    {
        /// <summary>
        /// Falling (9) is the only state with no matching ACTION constant. The others reuse action
        /// codes; for example, PushRightReady is 51, the same as ACTION_HOLD_PUSH_LEFT.
        /// </summary>
        Stand = 0, ClimbReady = 2, Hide = 6, TouchDown = 8, Falling = 9,
        WalkingRight = 11, WalkingLeft = 12, ClimbingSide = 21, ClimbingHeight = 22, ClimbIng = 23,
        CrawlingRight = 31, CrawlingLeft = 33, ClimbLadderUp = 41, ClimbLadderDown = 42,
        ClimbEdgeUp = 44, ClimbEdgeDown = 45, PushRightReady = 51, PushLeftReady = 52,
        PushRightIng = 53, PushLeftIng = 54, PullRightIng = 55, PullLeftIng = 56,
        HideWalkRight = 61, HideWalkLeft = 62, WalkingMatchRight = 71, WalkingMatchLeft = 72
    }

    /// <summary>
    /// This field is static and writable, so any script can change the shared size; it starts at 1.
    /// </summary>
    public static float ORTHOGRAPHICS_SIZE = 1f;
}
