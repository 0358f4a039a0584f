/*
 * Drives a 2D player character built on Unity physics and a Spine skeleton animation. Input
 * arrives through Move, Stop and Action, which route by the private State into handlers that set a
 * motion code, moveType. Update then turns that code into per-frame translation and breath
 * changes. Multi-step moves such as climbing, crawling, ladder exits, hiding, lighting a match and
 * working traps or levers are advanced and finished by Spine animation events in OnEvent and
 * OnMatchEvent. Keys pressed during such a step are only recorded in currentMoveType, so the
 * step's end can resume walking that way. Collision and trigger callbacks register what can be
 * climbed or held, land or kill the character, pan the camera and start the stage-clear walk.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;

/// <summary>
/// Two layers of mode work together here: state decides which handler receives input, and moveType
/// decides what Update does each frame. The Control and State codes and the ACTION_* constants come
/// from Context.
/// </summary>
public class Survivor : Context
{
    /// <summary>
    /// Coarse mode of the character, separate from the numeric moveType. Move, Stop and Action
    /// switch on it first. Update treats Die, Appear and Clear specially, and every other value
    /// goes through the fall check and the moveType switch.
    /// </summary>
    private enum State
    {
        Wait            ,
        Appear          ,
        Stand           ,
        Walk            ,
        Hold            ,
        Hide            ,
        HideWalk        ,
        Ladder          ,
        Climb           ,
        Crawl           ,
        Drop            ,
        Match           ,
        Elevator        ,
        Clear           ,
        Die             ,
        Action          
    }

    /// <summary>
    /// Speeds in units per second, because Transfer scales them by Time.deltaTime; a WalkSpd of 2
    /// moves 0.04 units in a 0.02 s frame. WalkSpd also drives walking with a match, HideSpd the
    /// hidden walk, PushSpd both push phases and PullSpd pulling.
    /// </summary>
    public float WalkSpd;
    public float HideSpd;
    public float PushSpd;
    public float PullSpd;
    public float CrawlSpd;
    public float LadderSpd;

    /// <summary>
    /// Upward speeds for the vertical phase of a box climb, picked by climbCoefficientType: index 0
    /// for a one-level climb, 1 for two levels, 2 for three.
    /// </summary>
    private float[] climbCoefficient = { 0.58f, 0.77f, 0.86f }; // 높이별 등반 계수
    private GameManager gameMgr;

    // 이동
    private int moveType; // 현재 캐릭터 이동 Context

    // 등장
    private AppearType appearType;   // 캐릭터 등장 방식
    /// <summary>
    /// Target of the entrance walk; after a stage clear it is reused as the exit target, one unit
    /// beside the sign post.
    /// </summary>
    private Vector3 appearLoc;       // 캐릭터 등장 주표
    // 방향
    private int characterDirection;  // 캐릭터 방향

    // 이동
    private GameObject stage;
    /// <summary>
    /// Transform of the GameManager, moved directly as the camera by InitializeCameraPosition and
    /// UpdatePositionCamera.
    /// </summary>
    private Transform cam;
    /// <summary>
    /// Last speed passed to Transfer. The camera areas pan at this rate, and it is not reset when
    /// the character stops, so panning keeps the speed of the last move.
    /// </summary>
    private float characterSpeed;    // 캐릭터 이동 속도

    // 등반
    private int characterHeight;     // 캐릭터 높이
    /// <summary>
    /// Height level of the box last entered. BoxClimb subtracts characterHeight from it to choose
    /// the climb; characterHeight is 0 after touching Land-tagged ground and is raised at the end
    /// of each climb.
    /// </summary>
    private int climbHeight;         // 올라갈 수 있는 높이
    private bool canHold;            // 잡을 수 있는 오브젝트인지 체크
    /// <summary>
    /// Control code pointing from the character toward the object in reach. Stand, Hold, BoxClimb
    /// and Prostrate act only when characterDirection equals it.
    /// </summary>
    private int holdDirection;       // 캐릭터 방향과 오브젝트 방향 일치 체크
    private bool canClimb;           // 등반 가능 여부
    /// <summary>
    /// Holds one of the CLIMB_* codes below. The trigger callbacks set it to what is in reach (box,
    /// crawl gap, ladder or ladder top), and BoxClimb then replaces CLIMB_BOX with LOW, HIGH or
    /// JUMP for the climb in progress.
    /// </summary>
    private int climbType;           // 등반 타입
    /// <summary>
    /// Box climb codes. The End event of the climb animation raises characterHeight by 1 for LOW, 2
    /// for HIGH and 3 for JUMP.
    /// </summary>
    private const int CLIMB_BOX      = 0;  // 캐릭터 일어서서 가능
    private const int CLIMB_JUMP     = 1;  // 점프하여 꼭대기에 걸쳐서
    private const int CLIMB_HIGH     = 2;  // 캐릭터 일어서서 + 1
    private const int CLIMB_LOW      = 3;  // 캐릭터 일어서서 + 2

    /// <summary>
    /// Codes outside the box range. 10 makes Crawl call Prostrate, 20 lets Climb start the ladder,
    /// and 21, set at a ladder top, lets Crawl start the way down.
    /// </summary>
    private const int CLIMB_CRAWL    = 10; // 캐릭터 엎드려서 가능
    private const int CLIMB_LADDER   = 20; // 캐릭터 사다리를 가로로 잡고 아래로 내려간다.
    private const int CLIMB_LADDER_TOP = 21; // 캐릭터 사다리 떠난다.
    /// <summary>
    /// Index into climbCoefficient and into the three climb animation names; BoxClimb sets it to
    /// the height difference minus one.
    /// </summary>
    private int climbCoefficientType;

    /// <summary>
    /// Box or movable trap that Hold parents to holdPoint. It stays set while in reach and is
    /// cleared by Leave; while it is non-null, a lever trigger is not registered.
    /// </summary>
    private HoldObject holdObject;   // 등반 물체, 박스
    /// <summary>
    /// True while touching an Edge-tagged collider; LadderClimb refuses to start then.
    /// </summary>
    private bool isLadderEdge;       // 사다리 기어가기 시 연장물 체크용

    // 잡기 시 사용 index
    private int holdType;            // 잡은 오브젝트 타입
    /// <summary>
    /// Types 1 and 2 move an object along with the character through MoveHold. Types 3 to 6 play a
    /// one-shot animation whose events operate holdTrap, holdSideWall or holdLever.
    /// </summary>
    private const int HOLD_PUSHONLY = 1;
    private const int HOLD_PUSHANDPULL = 2;
    private const int HOLD_ACTION_TRAP = 3;
    private const int HOLD_ACTION_SIDEWALL = 4;
    private const int HOLD_LEVER_SWITCH = 5;
    private const int HOLD_LEVER_LEVER = 6; 

    /// <summary>
    /// Selects the looping move clip in MoveHoldSound; the field's default of 0 is the box clip.
    /// </summary>
    private int holdSoundType;       // 잡을 시 걷는 소리가 다름
    private const int HOLD_SOUND_BOX    = 0;
    private const int HOLD_SOUND_TRAP   = 1;

    /// <summary>
    /// Leaving an object's trigger clears only canHold, so these fields keep referring to the last
    /// trap, wall or lever met.
    /// </summary>
    private Trap holdTrap;           // 잡은 오브젝트 타입이 Trap 일 경우
    private SideWall holdSideWall;   // 잡은 오브젝트 타입이 SideWall 일 경우
    private Lever holdLever;         // 잡은 오브젝트 타입이 Lever 일 경우

    // 엘리베이터 시 사용 플래그
    private Elevator elevator;
    /// <summary>
    /// True while inside an elevator trigger. Up and Down then drive the elevator instead of
    /// climbing or crawling, and Drop is skipped.
    /// </summary>
    private bool isElevator;

    /// <summary>
    /// x of the ladder trigger, to which LadderClimb snaps the character when the climb starts.
    /// </summary>
    private float ladderLocX;

    /// <summary>
    /// Breath meter that SetBreathe keeps between 0 and 1 and passes to GameManager each frame;
    /// going above 1 forces Stand.
    /// </summary>
    private float breatheCnt;       // 숨 상태
    /// <summary>
    /// Direction key currently held, or Control.None after Stop. Animation end handlers read it to
    /// decide between walking on and standing.
    /// </summary>
    private int currentMoveType;    // 행동 예약을 위한 현재 이동 타입 캐싱

    // 캐릭터 상태
    private State state;            // 캐릭터 상태

    /// <summary>
    /// The transform field hides the inherited Component.transform, so every use in this class
    /// reads the reference cached in Awake.
    /// </summary>
    private Transform transform;
    private SkeletonAnimation animation;
    private PolygonCollider2D collider;
    private Rigidbody2D rigidbody;
    private SoundManager soundMgr;

    // 손 위치
    public GameObject holdPoint;

    // 성냥
    public SkeletonAnimation matchAnimation;

    /// <summary>
    /// Caches the components the rest of the class uses. The PolygonCollider2D is also searched for
    /// on child objects.
    /// </summary>
    void Awake () 
    {
        transform   = GetComponent<Transform>();
        animation   = GetComponent<SkeletonAnimation>();
        collider    = GetComponentInChildren<PolygonCollider2D>();
        rigidbody   = GetComponent<Rigidbody2D>();
        soundMgr = Singleton<SoundManager>.Instance;
    }

    // 피격자 초기 설정
    public void SetManager( GameManager mgr, GameObject stage, StartPoint startPoint ) 
    {
        // Puts the camera on the start point before anything moves. The start point's local
        // position becomes both the camera position and the walk-in target.
        cam = mgr.transform;
        appearType = startPoint.appearType;
        appearLoc = startPoint.transform.localPosition;
        InitializeCameraPosition( appearLoc );

        // 이벤트 할당
        animation.state.Event += new Spine.AnimationState.TrackEntryEventDelegate(OnEvent);
        // Both skeletons send their animation events to this class. These handlers are what
        // advance and finish climbs, crawls, ladder exits, hiding, matches and hold actions.
        matchAnimation.state.Event += new Spine.AnimationState.TrackEntryEventDelegate(OnMatchEvent);

        gameMgr = mgr;
        SetBreathe(0);
        this.stage = stage;
        state = State.Wait;
        // A sleeping body is not moved by physics during Wait and Appear; Update wakes it when the
        // entrance completes.
        rigidbody.Sleep();

        // Side entries start one unit off the target on the side they come from, already facing
        // and animating the walk, and Drop starts one unit above. Example: Left with appearLoc x =
        // 5 starts at x = 4 facing Left, and Update later walks it to 5.
        switch (appearType)
        {
            case AppearType.Door:
                transform.localPosition = new Vector3(appearLoc.x, appearLoc.y, appearLoc.z);
                break;

            case AppearType.Left:
                Direction((int)Context.Control.Left);              
                transform.localPosition = new Vector3(appearLoc.x - 1, appearLoc.y, appearLoc.z);
                Walk("Walk");
                break;

            case AppearType.Right:
                Direction((int)Context.Control.Right);                
                transform.localPosition = new Vector3(appearLoc.x + 1, appearLoc.y, appearLoc.z);
                Walk("Walk");
                break;

            case AppearType.Drop:
                transform.localPosition = new Vector3(appearLoc.x, appearLoc.y + 1, appearLoc.z);            
                break;
        }
    }

    /// <summary>
    /// Starts the entrance; Update carries it out according to appearType.
    /// </summary>
    public void Appear()
    {
        state = State.Appear;
    }

    // 이벤트 처리
    private void OnEvent (Spine.TrackEntry entry, Spine.Event e)
    {
        // Dispatches first on the track entry's text, compared with the animation names this class
        // plays, and then on the name of the event that fired.
        switch ( entry.ToString() )
        {
            case "Walk":
                switch ( e.Data.ToString() )
                {
				case "Sound_Walk":
					soundMgr.PlayEffectSound ("Survivor_Step_Foot");
					break;
                }
                break;

            case "Climb_High":
            case "Climb_Middle":
            case "Climb_Low":
                switch ( e.Data.ToString() )
                {
                    case "Y":
                        // Animation events switch the climb between vertical and horizontal
                        // motion, through the move codes Update uses for those phases.
                        moveType = (int)Context.State.ClimbingHeight;
                        break;
                    case "X":
                        moveType = (int)Context.State.ClimbingSide;
                        break;
                    // End raises characterHeight by the levels just climbed. Example: a climb from
                    // height 0 onto a level-2 box chose CLIMB_HIGH and leaves characterHeight at
                    // 2.
                    case "End":
                        switch ( climbType )
                        {
                            case CLIMB_JUMP:
                                characterHeight += 3;
                                break;
                            case CLIMB_HIGH:
                                characterHeight += 2;
                                break;
                            case CLIMB_LOW:
                                characterHeight++;
                                break;
                        }
                        EndBoxClimb();
                        break;
                }
                break;

            // Any event of Crawl_Ready puts the character into crawling. The looping Crawl
            // animation is set with timeScale 0, so it stays frozen until MoveCrawl sets timeScale
            // to 1.
            case "Crawl_Ready":
                state = State.Crawl;
                moveType = ACTION_MOVE_CRAWL_STOP;
                animation.loop = true;
                animation.AnimationName = "Crawl";
                animation.timeScale = 0;
                break;

            // Any event of the stand-up animation returns the character to Stand.
            case "Crawl_Stand":
                Stand();
                break;

            case "Climb_Ladder":
                switch ( e.Data.ToString() )
                {
				case "Sound_Clime_Ladder":
					soundMgr.PlayEffectSound ("Survivor_Step_Ladder");
					break;
                }
                break;

            // Leaving the top of a ladder: the collider turns solid again and the character stands
            // with climbType CLIMB_LADDER_TOP, so a later Down through Crawl starts the descent
            // from this spot.
            case "Climb_Ladder_Stand":
                collider.isTrigger = false;
                Stand();
                canClimb = true;
                climbType = CLIMB_LADDER_TOP;
                break;

            // Once the climb-down-from-top animation fires an event, the character is on the
            // ladder proper. If Down is still held it keeps descending; otherwise the looping
            // ladder animation is frozen with the ladder stop code.
            case "Climb_Ladder_Down":
                state = State.Ladder;
                collider.isTrigger = false;
                animation.loop = true;
                animation.AnimationName = "Climb_Ladder";

                switch ( currentMoveType ) 
                {
                    case (int)Context.Control.Down:
                        animation.timeScale = 1;
                        moveType = (int)Context.State.ClimbLadderDown;
                        break;

                    default:
                        animation.timeScale = 0;
                        moveType = ACTION_MOVE_LADDER_STOP;
                        break;
                }
                break;

            // Light_Match hands off to the separate match skeleton. Its End runs StopMatch, which
            // walks on with the light if a key is held or stands holding it.
            case "Light_Match":
                switch ( e.Data.ToString() )
                {
                    case "Light_Match":
                        matchAnimation.AnimationName = "Lighting";
                        break;
                    case "Sound_Match":
					soundMgr.PlayEffectSound ("Survivor_Match_Use");
                        break;
                    case "End":
                        StopMatch();
                        break;
                }
                break;

            // The breath-in and the looping heartbeat start on the animation's sound event. End
            // hands over to StopHide, which walks hidden or settles into Hide_Stop.
            case "Hide":
                switch ( e.Data.ToString() )
                {
				case "Sound_Hide":
					soundMgr.PlayEffectSound ("Survivor_Hide_Breathin");
					soundMgr.LoopEffectSound ("Survivor_Hide_HeartBeat");
					break;
                    case "End":
                        StopHide();
                        break;
                }
                break;

            // At the end of the landing animation, a held direction resumes walking with gravity
            // restored; otherwise the character stands.
            case "Land":
                switch ( e.Data.ToString() )
                {
                    case "End":
                        switch ( currentMoveType ) 
                        {
                            case (int)Context.Control.Right:
                                state = State.Walk;
                                rigidbody.gravityScale = 1;
                                Direction((int)Context.Control.Right);                        
                                Walk("Walk");               
                                moveType = (int)Context.Control.Right;
                                break;

                            case (int)Context.Control.Left:
                                state = State.Walk;
                                rigidbody.gravityScale = 1;
                                Direction((int)Context.Control.Left);                        
                                Walk("Walk");                       
                                moveType = (int)Context.Control.Left;
                                break;

                            default:
                                Stand();
                                break;
                        }
                        break;
                }
                break;

            // Game over is raised when the Die animation fires an event, not at the moment Die is
            // called.
            case "Die":
                gameMgr.GameOver();
                break;

            // Control_Trap changes the trap at the point in the animation where the event sits:
            // Trap_Open unlocks and Trap_Close locks.
            case "Trap_Open":
                switch ( e.Data.ToString() )
                {
                    case "Control_Trap":
                        holdTrap.Unlock();
                        break;
							
				case "Sound_Control_Trap":
					soundMgr.PlayEffectSound ("Effect_Trap_Catch");
					break;
							
                    case "End":
                        Stand();
                        break;
                }
                break;
        
            case "Trap_Close":
                switch ( e.Data.ToString() )
                {
                    case "Control_Trap":
                        holdTrap.Lock();
                        break;
							
				case "Sound_Control_Trap":
					soundMgr.PlayEffectSound ("Effect_Trap_Catch");
					break;
							
                    case "End":
                        Stand();
                        break;
                }
                break;

            case "Lever_Up":
                switch ( e.Data.ToString() )
                {
                    case "Control_Lever":
                        holdLever.Up();
                        break;
							
				case "Sound_Lever":
					soundMgr.PlayEffectSound ("Effect_Lever");
					break;
							
                    case "End":
                        Stand();
                        break;
                }
                break;

            case "Lever_Down":
                switch ( e.Data.ToString() )
                {
                    case "Control_Lever":
                        holdLever.Down();
                        break;
							
				case "Sound_Lever":
					soundMgr.PlayEffectSound ("Effect_Lever");
					break;
							
                    case "End":
					soundMgr.PlayEffectSound ("Effect_DoorControl");
                        Stand();
                        break;
                }
                break;

            // The switch toggles on the Control_Switch event: an open one is closed, and any other
            // is opened.
            case "Control_Switch":
                switch ( e.Data.ToString() )
                {
                    case "Control_Switch":
                        if ( holdLever.isOpen )
                            holdLever.Close();
                        else
                            holdLever.Open();
                        break;
							
				case "Sound_Switch":
					soundMgr.PlayEffectSound ("Effect_Switch");
					break;
							
                    case "End":
                        Stand();
                        break;
                }
                break;

            // The column is pushed on the animation's Push_Column event, and End returns to Stand.
            case "Push_WeakColumn":
                switch ( e.Data.ToString() )
                {
                    case "Push_Column":
                        holdSideWall.Push();
                        break;
                    case "End":
                        Stand();
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Handles the match skeleton. When its Lighting animation ends, it shows Lighting_Default and,
    /// unless the character has died, leaves the Match state by walking in the held direction or
    /// standing.
    /// </summary>
    private void OnMatchEvent(Spine.TrackEntry entry, Spine.Event e)
    {
        switch ( entry.ToString() )
        {
            case "Lighting":
                switch ( e.Data.ToString() )
                {
                    case "End":
                        matchAnimation.AnimationName = "Lighting_Default";

                        // A dead character keeps its Die animation and state.
                        if ( state == State.Die ) return;

                        switch ( currentMoveType )  
                        {
                            case (int)Context.Control.Right:
                                state = State.Walk;
                                Direction((int)Context.Control.Right);               
                                Walk("Walk");
                                moveType = (int)Context.Control.Right;
                                break;
                            case (int)Context.Control.Left:           
                                state = State.Walk;
                                Direction((int)Context.Control.Left);               
                                Walk("Walk");
                                moveType = (int)Context.Control.Left;
                                break;
                            default:
                                Stand();
                                break;
                        }

                        break;
                }
                break;
        }
    }

    // 숨기 상태 체크
    public bool IsHide()
    {
        // True in either hiding state. The zombie collisions use it to let the zombie pass instead
        // of attacking.
        return state == State.Hide || state == State.HideWalk;
    }

    // 이동 상태별 처리
	void Update ()
   	{
        // Outside Die, Appear and Clear, each frame first checks for a fall and then applies
        // moveType. Walking, climbing, crawling, ladder and push codes translate the character,
        // and each code also changes the breath meter through SetBreathe. For example, standing
        // lowers the meter by 0.15 per second.
        switch ( state )
        {
            case State.Die:
                break;

            case State.Appear:
                switch ( appearType )
                {
                    case AppearType.Left:
                    case AppearType.Right:
                        // MoveTowards with Time.deltaTime as the step moves one unit per second,
                        // so the one-unit entrance takes about a second. Within 0.05 on x the body
                        // wakes and the character stands.
                        transform.localPosition = Vector3.MoveTowards( transform.localPosition, appearLoc, Time.deltaTime );
                        AdjustZAxis();

                        if ( Tool.Abs(transform.localPosition.x - appearLoc.x) <= 0.05f )
                        {
                            rigidbody.WakeUp();
                            Stand();
                        }
                        break;
                    case AppearType.Door:
                        // Door entries stand at once. Drop entries wake the body and fall from one
                        // unit above appearLoc.
                        rigidbody.WakeUp();
                        Stand();
                        break;
                    case AppearType.Drop:
                        rigidbody.WakeUp();
                        Drop();
                        break;
                }
                break;

            // After a stage clear, the character keeps walking toward the exit target set at the
            // sign post; Door and Drop exits stay in place.
            case State.Clear:
                switch ( appearType )
                {
                    case AppearType.Left:
                    case AppearType.Right:
                        transform.localPosition = Vector3.MoveTowards( transform.localPosition, appearLoc, Time.deltaTime );
                        AdjustZAxis();
                        break;
                    case AppearType.Drop:
                        break;
                }
                break;

            default:
                CheckFall(); // 낙하 체크
                switch ( moveType ) 
                {
                    // ACTION_MATCH is the standing-with-match code set by Match and StopMatch; it
                    // recovers breath like standing.
                    case ACTION_MATCH:
                    case (int)Context.State.Stand:
                        SetBreathe( -0.3f );
                        break;

                    case (int)Context.State.WalkingRight:
                    case (int)Context.State.WalkingLeft:
                    case (int)Context.State.WalkingMatchRight:
                    case (int)Context.State.WalkingMatchLeft:
                        SetBreathe( -0.2f );
                        Transfer( Vector3.right, WalkSpd );
                        AdjustZAxis();
                        break;

                    case (int)Context.State.ClimbReady: // 옆으로 이동 Ing
                        break;

                    // The horizontal and vertical climb phases alternate through animation events.
                    // The vertical speed comes from climbCoefficient; for example, index 2 rises
                    // 0.86 units per second.
                    case (int)Context.State.ClimbingSide:
                        SetBreathe( -0.1f );
                        Transfer( Vector3.right, 0.7f );
                        break;

                    case (int)Context.State.ClimbingHeight:
                        SetBreathe( -0.1f );
                        Transfer( Vector3.up, climbCoefficient[climbCoefficientType] );
                        break;

                    case (int)Context.State.ClimbIng:
                        break;

                    case (int)Context.State.CrawlingRight:
                    case (int)Context.State.CrawlingLeft:
                        SetBreathe( -0.1f );
                        Transfer( Vector3.right, CrawlSpd );
                        break;

                    case (int)Context.State.ClimbLadderUp:
                        SetBreathe( -0.1f );
                        Transfer( Vector3.up, LadderSpd );
                        break;

                    case (int)Context.State.ClimbLadderDown:
                        SetBreathe( -0.1f );
                        Transfer( Vector3.down, LadderSpd );
                        break;

                    case (int)Context.State.ClimbEdgeUp:
                        SetBreathe( -0.1f );
                        Transfer( Vector3.up, 0.7f );
                        break;

                    case (int)Context.State.ClimbEdgeDown:
                        SetBreathe( -0.1f );
                        Transfer( Vector3.down, 0.7f );
                        break;

                    // Translate works in local space, so the rotation set by Direction decides
                    // which way along x Vector3.right goes. The Ready codes are used for push-only
                    // objects.
                    case (int)Context.State.PushRightReady:
                        SetBreathe( -0.05f );
                        Transfer( Vector3.right, PushSpd );
                        AdjustZAxis();
                        break;

                    case (int)Context.State.PushLeftReady:
                        SetBreathe( -0.05f );
                        Transfer( Vector3.right, PushSpd );
                        AdjustZAxis();
                        break;

                    case (int)Context.State.PushRightIng:
                    case (int)Context.State.PushLeftIng:
                        SetBreathe( -0.05f );
                        Transfer( Vector3.right, PushSpd );
                        AdjustZAxis();
                        break;

                    // Pulling faces away from the pressed key and moves along local left, giving
                    // the same world x travel as walking toward the key. Example: walking Right at
                    // rotation 180 moves toward smaller x, and pulling right faces Left (rotation
                    // 0), where local left is also toward smaller x.
                    case (int)Context.State.PullRightIng:
                    case (int)Context.State.PullLeftIng:
                        SetBreathe( -0.05f );
                        Transfer( Vector3.left, PullSpd );
                        AdjustZAxis();
                        break;

                    // Hiding raises the breath meter instead of lowering it, and faster while
                    // moving hidden (0.1 versus 0.15 per second).
                    case (int)Context.State.Hide:
                        SetBreathe( 0.2f );
                        break;

                    case (int)Context.State.HideWalkRight:
                    case (int)Context.State.HideWalkLeft:
                        SetBreathe( 0.3f );
                        Transfer( Vector3.right, HideSpd );
                        AdjustZAxis();
                        break;

                    case (int)Context.State.Falling:
                        break;
                }
                break;
        }
	}

    // 이동 10~19                
    public void Move( int type ) 
    {
        // Input from outside arrives here. Frozen states drop it, Climb and Action only remember
        // the key for when their animation ends, and the other states pass it to a handler for the
        // current mode.
        switch ( state ) 
        {
            case State.Wait:
            case State.Appear:
            case State.Drop:
            case State.Elevator:
            case State.Clear:
            case State.Die:
                break;

            case State.Climb:
            case State.Action:
                Reservation( type );
                break;

            case State.Crawl:
                MoveCrawl( type );
                break;

            case State.Ladder:
                MoveLadder( type );
                break;

            case State.Hold:
                MoveHold( type );
                break;

            case State.Hide:
                MoveHide( type );		
                break;

            case State.Match:
                MoveMatch( type );		
                break;

            default:                
                MoveDefault( type );		
                break;
        }
    }

    // 이동 관련 행위 예약
    private void Reservation( int type ) 
    {
        // Only records the key; the running animation's end event reads it later.
        currentMoveType = type;
    }

    // 이동
    private void MoveDefault( int type ) 
    {
        // Both fields take the raw control code: currentMoveType for later end handlers and
        // moveType for Update. Inside an elevator, Up and Down drive it; otherwise they try a
        // climb or a crawl, which fall back to Stand when canClimb is false.
        currentMoveType = type;
        moveType = type;

        switch ( type ) 
        {
            case (int)Context.Control.Right: // Right
                state = State.Walk;
                Direction((int)Context.Control.Right);
                Walk("Walk");
                break;

            case (int)Context.Control.Left: // Left
                state = State.Walk;
                Direction((int)Context.Control.Left);
                Walk("Walk");
                break;

            case (int)Context.Control.Up: // Up
                if ( isElevator )
                {
                    MoveElevator( type );
                }
                else
                {
                    Climb();
                }
                break;

            case (int)Context.Control.Down: // Down
                if ( isElevator )
                {
                    MoveElevator( type );
                }
                else
                {
                    Crawl();
                }
                break;
        }
    }

	// 이동
    // 캐릭터 엎드려 이동
    private void MoveCrawl( int type ) 
    {
        // Restarting the frozen Crawl animation with timeScale 1 moves the limbs while Update
        // translates at CrawlSpd. Up and Down are ignored while crawling.
        currentMoveType = type;

        switch ( type ) 
        {
            case (int)Context.Control.Right: // Right
                Direction((int)Context.Control.Right);                    
                animation.timeScale = 1;
                moveType = (int)Context.State.CrawlingRight;                
                break;

            case (int)Context.Control.Left: // Left
                Direction((int)Context.Control.Left);
                animation.timeScale = 1;
                moveType = (int)Context.State.CrawlingLeft;                
                break;
        }
    }

    // 이동
    // 캐릭터 사다리 이동
    private void MoveLadder( int type ) 
    {
        // Unfreezes the ladder animation and sets the climbing direction; Left and Right do
        // nothing on a ladder.
        currentMoveType = type;

        switch ( type ) 
        {
            case (int)Context.Control.Up: // Up
                animation.timeScale = 1;
                moveType = (int)Context.State.ClimbLadderUp;
                break;

            case (int)Context.Control.Down: // Down
                animation.timeScale = 1;
                moveType = (int)Context.State.ClimbLadderDown;
                break;
        }
    }

    // 이동
    // 캐릭터 잡고 이동
    private void MoveHold( int type ) 
    {
        currentMoveType = type;
        switch ( type ) 
        {
            case (int)Context.Control.Right: // Right
                switch ( holdType ) 
                {
                    case HOLD_PUSHONLY: // 무거운 오브젝트 미는 모션                            
                        // Push-only: pressing toward the object pushes it. Pressing away lets go
                        // through Leave, switches to Stand and calls Move again, which now reaches
                        // MoveDefault and walks away; the state change is what stops that call
                        // from coming back here.
                        if ( type == holdDirection ) 
                        {                                
                            MoveHoldSound(true);
                            Walk("Push_Heavy");
                            moveType = (int)Context.State.PushRightReady;
                        } else 
                        {
                            Leave();
                            state = State.Stand;
                            Move( type );
                        }
                        break;

                    case HOLD_PUSHANDPULL: // 밀고 당기기
                        // Push-and-pull: pressing toward the object pushes it while facing it.
                        // Pressing away pulls while still facing the object, because Direction
                        // turns to the side opposite the key.
                        if ( type == holdDirection ) 
                        {      
                            Direction((int)Context.Control.Right);  
                            MoveHoldSound(true);
                            Walk("Push");
                            moveType = (int)Context.State.PushRightIng;
                        } else 
                        {      
                            Direction((int)Context.Control.Left);                            
                            MoveHoldSound(true);
                            Walk("Pull");
                            moveType = (int)Context.State.PullRightIng;
                        }
                        break;
                }
                break;

            case (int)Context.Control.Left: // Left
                switch ( holdType ) 
                {
                    case HOLD_PUSHONLY: // 무거운 오브젝트 미는 모션   
                        if ( type == holdDirection ) 
                        {     
                            MoveHoldSound(true);
                            Walk("Push_Heavy");
                            moveType = (int)Context.State.PushLeftReady;
                        } else 
                        {
                            Leave();
                            state = State.Stand;
                            Move( type );
                        }
                        break;

                    case HOLD_PUSHANDPULL: // 밀고 당기기
                        if ( type == holdDirection ) 
                        {      
                            Direction((int)Context.Control.Left);
                            MoveHoldSound(true);
                            Walk("Push");
                            moveType = (int)Context.State.PushLeftIng;
                        } else 
                        {              
                            Direction((int)Context.Control.Right);
                            MoveHoldSound(true);
                            Walk("Pull");
                            moveType = (int)Context.State.PullLeftIng;
                        }
                        break;
                }
                break;
        }
    }

    //잡기 모션 사운드
    private void MoveHoldSound(bool isMove) 
    {
        // The same clip name both starts and stops the loop, so holdSoundType has to stay
        // unchanged between the two calls while an object is moving.
        string str = string.Empty;
        switch ( holdSoundType ) 
        {
            case HOLD_SOUND_BOX:
                str = "Survivor_Box_Move";
                break;
            case HOLD_SOUND_TRAP:
                str = "Effect_Trap_Move";
                break;
        }

        if ( isMove ) 
        {
            soundMgr.LoopEffectSound( str );
        } else 
        {
            soundMgr.StopEffectSound( str );
        }
    }

    // 이동
    // 캐릭터 숨어서 이동
    private void MoveHide( int type ) 
    {
        // Hidden walking keeps state Hide, so IsHide stays true while moving.
        currentMoveType = type;

        switch ( type ) 
        {
            case (int)Context.Control.Right:  // Right
                Direction((int)Context.Control.Right);
                Walk("Hide_Move");
                moveType = (int)Context.State.HideWalkRight;
                break;

            case (int)Context.Control.Left: // Left
                Direction((int)Context.Control.Left);
                Walk("Hide_Move");
                moveType = (int)Context.State.HideWalkLeft;
                break;
        }
    }

    // 이동
    // 캐릭터 성냥갑 이동
    private void MoveMatch( int type ) 
    {
        // Walking with a lit match keeps state Match, uses WalkSpd and plays its own walk
        // animation.
        currentMoveType = type;

        switch ( type ) 
        {
            case (int)Context.Control.Right: // Right
                Direction((int)Context.Control.Right);
                Walk("Walk_Light");
                moveType = (int)Context.State.WalkingMatchRight;
                break;

            case (int)Context.Control.Left: // Left
                Direction((int)Context.Control.Left);
                Walk("Walk_Light");
                moveType = (int)Context.State.WalkingMatchLeft;
                break;
        }
    }

    // 이동
    // 엘리베이터 조작
    private void MoveElevator( int type ) 
    {
        // The looping elevator clip started here is stopped in ElevatorArrive.
        switch ( type ) 
        {
            case (int)Context.Control.Up: // 위로 이동
				soundMgr.LoopEffectSound ("Effect_Elevator");
                elevator.MoveUp( this );
                break;
			 case (int)Context.Control.Down:  // 아래로 이동
				soundMgr.LoopEffectSound ("Effect_Elevator");
                elevator.MoveDown( this );
                break;
        }
    }    

    // 정지
    public void Stop( int type ) 
    {
        // The key has been released, so currentMoveType becomes None before dispatch; end handlers
        // that run afterwards then choose standing.
        currentMoveType = (int)Context.Control.None;

        switch ( state ) 
        {
            case State.Wait:
            case State.Appear:
            case State.Drop:
            case State.Elevator:
            case State.Clear:
            case State.Die:
                break;

            // Nothing is reserved on release, so a climb or action then ends standing.
            case State.Climb:
            case State.Action:
                break;

            case State.Crawl:
                StopCrawl( type );
                break;

            case State.Ladder:
                StopLadder( type );
                break;

            case State.Hold:
                StopHold( type );
                break;

            case State.Hide:
                StopHide();
                break;

            case State.Match:
                StopMatch();
                break;

            default:                
                StopDefault( type );	
                break;
        }
    }

    // 정지
    private void StopDefault( int type ) 
    {
        // Stands facing the released key; releasing Up or Down changes nothing here.
        switch ( type ) 
        {
            case (int)Context.Control.Right: // Right
                Direction((int)Context.Control.Right);
                Stand();
                break;

            case (int)Context.Control.Left: // Left
                Direction((int)Context.Control.Left);
                Stand();
                break;
        }
    }

    // 정지
    // 기어 갈때 멈췄을 경우
    private void StopCrawl( int type ) 
    {
        // Freezes the crawl animation in place instead of standing up; the character remains in
        // Crawl.
        switch ( type ) 
        {
            case (int)Context.Control.Right: // Right
                animation.timeScale = 0;
                moveType = ACTION_MOVE_CRAWL_STOP;                
                break;

            case (int)Context.Control.Left: // Left
                animation.timeScale = 0;
                moveType = ACTION_MOVE_CRAWL_STOP;                
                break;
        }
    }

    // 정지
    // 사다리 등반 중 멈췄을 경우
    private void StopLadder( int type ) 
    {
        // While leaving the ladder at the top or entering it from the top, releasing a
        // key must not freeze the scripted animation.
        if ( moveType == (int)Context.State.ClimbEdgeUp || moveType == (int)Context.State.ClimbEdgeDown ) return;

        // Releasing Up or Down freezes the ladder animation. The character hangs in place because
        // gravity was set to 0 on entering the ladder.
        switch ( type ) 
        {
            case (int)Context.Control.Up: // Up
                animation.timeScale = 0;
                moveType = ACTION_MOVE_LADDER_STOP;
                break;

            case (int)Context.Control.Down: // Down
                animation.timeScale = 0;
                moveType = ACTION_MOVE_LADDER_STOP;
                break;
        }
    }

    // 정지
    // 잡고 있다가 멈을 경우
    private void StopHold( int type ) 
    {
        // Only stops movement and its sound. The object stays parented to holdPoint, and the state
        // stays Hold until the action key is released.
        switch ( type )
        {
            case (int)Context.Control.Right: // Right
                MoveHoldSound(false);
                animation.loop = false;
                animation.AnimationName = "Hold";            
                moveType = ACTION_HOLD;                
                break;

            case (int)Context.Control.Left: // Left
                MoveHoldSound(false);
                animation.loop = false;
                animation.AnimationName = "Hold";           
                moveType = ACTION_HOLD;                
                break;
        }
    }

    // 정지
    // 숨기 Action Off 시
    private void StopHide() 
    {
        // Runs both at the end of the Hide animation and on key release. With a key held it walks
        // hidden; otherwise Hide_Stop plays with moveType Hide, which keeps raising the breath
        // meter.
        switch ( currentMoveType ) 
        {
            case (int)Context.Control.Right: // Right
                Direction((int)Context.Control.Right);                   
                Walk("Hide_Move");               
                moveType = (int)Context.State.HideWalkRight;
                break;

            case (int)Context.Control.Left: // Left
                Direction((int)Context.Control.Left);                   
                Walk("Hide_Move");               
                moveType = (int)Context.State.HideWalkLeft;
                break;

            default:
                moveType = (int)Context.State.Hide;
                animation.loop = false;
                animation.AnimationName = "Hide_Stop";
                break;
        }
    }

    // 정지
    // 성냥 Action Off 시
    private void StopMatch() 
    {
        // Runs at the end of Light_Match and on key release. Standing with the match uses moveType
        // ACTION_MATCH, which Update treats like standing.
        switch ( currentMoveType ) 
        {
            case (int)Context.Control.Right: // Right
                Direction((int)Context.Control.Right);                   
                Walk("Walk_Light");               
                moveType = (int)Context.State.WalkingMatchRight;
                break;

            case (int)Context.Control.Left: // Left
                Direction((int)Context.Control.Left);                   
                Walk("Walk_Light");               
                moveType = (int)Context.State.WalkingMatchLeft;
                break;

            default:
                animation.loop = true;
                animation.AnimationName = "Stand_Light";
                moveType = ACTION_MATCH;
                break;
        }
    }
    
    // 액션
    public void Action( int type, bool isStart ) 
    {
        // Only Stand, Walk, Hold, Hide and HideWalk accept actions; the listed states ignore them.
        // Hold and Hide react to both press and release, Match only to press.
        switch ( state ) 
        {
            case State.Ladder:  
            case State.Climb:  
            case State.Crawl:  
            case State.Drop:        
            case State.Match:       
            case State.Elevator:
            case State.Clear:
            case State.Die:
            case State.Action:         
            case State.Wait:   
            case State.Appear: 
                break;

            default:
                switch ( type ) 
                {
                    case ACTION_HOLD:
                        Hold( isStart );
                        break;

                    case ACTION_HIDE:
                        Hide( isStart );
                        break;

                    case ACTION_MATCH:
                        Match( isStart );
                        break;
                }
                break;
        }
    }
   
    // 캐릭터 동작에 관련한 Flag 초기화
    private void InitializeFlag() 
    {
        canHold = false;   
        canClimb = false;  
    }

    // 방향
    private void Direction( int type ) 
    {
        // Rotation 0 faces Left and 180 degrees about y faces Right. Because Transfer moves in
        // local space, this turn also flips the world x direction of Vector3.right: facing Left,
        // walking adds to x, and facing Right, it subtracts.
        switch ( type ) 
        {
            case (int)Context.Control.Right: // Right 
                characterDirection = (int)Context.Control.Right;         
                transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                break;

            case (int)Context.Control.Left: // Left
                characterDirection = (int)Context.Control.Left;     
                transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                break;
        }
    }

    // 정지
    private void Stand() 
    {
        // Reset shared by many end handlers. It restores gravity, shows Ready_Hold when facing
        // something holdable and sets the Stand move code.
        state = State.Stand;
        rigidbody.gravityScale = 1;
        
        if ( canHold && characterDirection == holdDirection ) 
        {
            animation.loop = true;
            animation.AnimationName = "Ready_Hold";            
        } else 
        {
            animation.loop = true;
            animation.AnimationName = "Stand";            
        }
        // Stand is the move code Update handles with breath recovery.
        moveType = (int)Context.State.Stand;
    }

    // 걷기
    private void Walk( string type ) 
    {
        // Only sets a looping animation; movement comes from moveType in Update.
        animation.loop = true;
        animation.AnimationName = type;        
    }

    // 이동
    private void Transfer( Vector3 direction, float spd ) 
    {
        // Moves by direction times speed times frame time, in the transform's own space, which is
        // Translate's default.
        characterSpeed = spd;
        direction *= Time.deltaTime * characterSpeed;
        transform.Translate( direction );
    }

    // z축 고정
    private void AdjustZAxis() 
    {   
        // Applied after horizontal moves to keep the character at z 0; the ladder and climb moves
        // do not call it.
        transform.localPosition = new Vector3( transform.localPosition.x, 
                                               transform.localPosition.y, 
                                               0 );
    }

    // 상자 등반
    private void Climb()
    {
        // With canClimb false, Up just stands. With a climb code other than box or ladder, such as
        // CLIMB_CRAWL or the ladder top, nothing happens.
        if ( canClimb ) 
        {
            switch ( climbType ) 
            {
                case CLIMB_BOX:
                    BoxClimb();
                    break;

                case CLIMB_LADDER:
                    LadderClimb();
                    break;

                default:
                    break;

            }
        } else 
        {
            Stand();
        }
    }

    private void BoxClimb()
    {
        // Acts only while facing the box. Example: climbHeight 2 and characterHeight 0 give
        // distance 2, CLIMB_HIGH, coefficient index 1 (0.77 units per second upward) and the
        // Climb_Middle animation.
        if ( characterDirection == holdDirection ) 
        {   
            int distance = climbHeight - characterHeight;

            switch ( distance ) 
            {
                case 1: // 3
                    climbType = CLIMB_LOW;
                    break;

                case 2: // 2
                    climbType = CLIMB_HIGH;
                    break;

                case 3: // 1
                    climbType = CLIMB_JUMP;
                    break;

                // Any other difference has no climb, so the survivor stands as at no box.
                default:
                    Stand();
                    return;
            }

            soundMgr.PlayEffectSound("Survivor_Box_Climb");
            // Maps the height difference 1, 2, 3 to index 0, 1, 2 of climbCoefficient and of the
            // animation name.
            climbCoefficientType = distance - 1;
            string str = string.Empty;
            switch ( climbCoefficientType ) 
            {
                case 0:
                    str = "Climb_Low";
                    break;
                case 1:
                    str = "Climb_Middle";
                    break;
                case 2:
                    str = "Climb_High";
                    break;
            }
            canHold = false; // 안하면 상자 밀기 상태로 이동 됨            
            // Gravity is off during the climb, so only the Y and X event phases move the body;
            // EndBoxClimb or Stand turns it back on.
            state = State.Climb;
            rigidbody.gravityScale = 0;
            animation.loop = false;
            animation.AnimationName = str;
        }
    }

    // 상자 등반 종료 시 현 명령 상태에 따른 애니메이션 처리
    private void EndBoxClimb() 
    {
        // Picks up the key held during the climb: a held direction walks on from the top, and
        // anything else stands.
        switch ( currentMoveType ) 
        {
            case (int)Context.Control.Right: // right
                rigidbody.gravityScale = 1;
                Direction((int)Context.Control.Right);                              
                Walk("Walk");
                moveType = (int)Context.Control.Right;
                state = State.Walk;
                break;

            case (int)Context.Control.Left: // left
                rigidbody.gravityScale = 1;
                Direction((int)Context.Control.Left);                              
                Walk("Walk");
                moveType = (int)Context.Control.Left;
                state = State.Walk;
                break;

            default:
                Stand();        
                break;
        }
    }

    // 사다리 등반
    private void LadderClimb()
    {
        // Touching an Edge collider prevents starting. Otherwise the character is aligned on the
        // ladder's x and lifted 0.1 before gravity is turned off.
        if ( isLadderEdge ) return;

        state = State.Ladder;
        moveType = (int)Context.State.ClimbLadderUp;
        transform.localPosition = new Vector3( ladderLocX, 
                                               transform.localPosition.y + 0.1f, 
                                               transform.localPosition.z );
        rigidbody.gravityScale = 0;
        animation.loop = true;
        animation.AnimationName = "Climb_Ladder";
    }

    // 캐릭터 엎드리기
    private void Crawl() 
    {        
        // Down uses the same canClimb flag as Up: a crawl gap leads to Prostrate and a ladder top
        // to LadderDown.
        if ( canClimb ) 
        {
            switch ( climbType ) 
            {
                case CLIMB_CRAWL:
                    Prostrate();
                    break;
                case CLIMB_LADDER_TOP:
                    LadderDown();
                    break;
            }
        } else 
        {
            Stand();
        }
    }

    // 캐릭터 엎드리기
    private void Prostrate()
    {
        // Enters state Climb, so keys pressed during Crawl_Ready are only reserved. When the
        // character is not facing the gap, nothing happens.
        if ( characterDirection == holdDirection ) 
        {
            state = State.Climb;
            moveType = ACTION_MOVE_CRAWL_READY;
            animation.loop = false;
            animation.AnimationName = "Crawl_Ready";
        }
    }

    // 사다리 끝에서 내려가기
    private void LadderDown()
    {
        // The collider becomes a trigger and gravity is off, so the body moves down through the
        // ladder top at 0.7 units per second until the animation's event switches to ladder
        // climbing.
        state = State.Action;
        moveType = (int)Context.State.ClimbEdgeDown;
        collider.isTrigger = true;
        rigidbody.gravityScale = 0;
        animation.loop = false;
        animation.AnimationName = "Climb_Ladder_Down";
    }

    // 물체 잡기
    // 가능 물체 : 상자, 트랩, 밀 수 있는 벽
    private void Hold( bool isStart ) 
    {
        // A press needs state Stand and facing the object. A release calls Release and Stand
        // whatever the held type.
        if ( isStart ) 
        {
            if ( state != State.Stand ) return;

            if ( canHold && characterDirection == holdDirection ) 
            {
                switch ( holdType )
                {
                    case HOLD_PUSHONLY: case HOLD_PUSHANDPULL: // 상자 밀기 : 당기기
                        if ( holdObject != null ) 
                        {   
                            soundMgr.PlayEffectSound ("Survivor_Hold");
                            state = State.Hold;
                            animation.loop = false;
                            animation.AnimationName = "Hold";
                            // Parenting to holdPoint carries the object along with the character's
                            // moves; Release and Leave set it back to Kinematic under the stage.
                            holdObject.rigidBody.bodyType = RigidbodyType2D.Dynamic;
                            holdObject.main.transform.SetParent(holdPoint.transform);
                        }   
                        break;

                    case HOLD_ACTION_TRAP: // 트랩
                        state = State.Action;
					    soundMgr.PlayEffectSound ("Survivor_Hold");
                        // A locked trap plays the opening animation; any other state plays the
                        // closing one.
                        if ( holdTrap.lockState == Trap.LockState.Lock ) 
                        {
                            animation.loop = false;
                            animation.AnimationName = "Trap_Open";
                        } else 
                        {
                            animation.loop = false;
                            animation.AnimationName = "Trap_Close";
                        }
                        break;

                    // Unlike the trap, switch and lever, the state is not changed here.
                    case HOLD_ACTION_SIDEWALL: // 밀 수 있는 벽
					    soundMgr.PlayEffectSound ("Survivor_Hold");
                        animation.loop = false;
                        animation.AnimationName = "Push_WeakColumn";
                        break;

                    case HOLD_LEVER_SWITCH: // 스위치
                        state = State.Action;
					    soundMgr.PlayEffectSound ("Survivor_Hold");
                        animation.loop = false;
                        animation.AnimationName = "Control_Switch";
                        break;

                    case HOLD_LEVER_LEVER: // 레버
                        state = State.Action;
					    soundMgr.PlayEffectSound ("Survivor_Hold");
                        if ( holdLever.isOpen ) 
                        {
                            animation.loop = false;
                            animation.AnimationName = "Lever_Up";
                        } else 
                        {
                            animation.loop = false;
                            animation.AnimationName = "Lever_Down";
                        }
                        break;
                }

            } 
        } else 
        {
            Release();
            Stand();
        }
    }

    // 잡기 해제 : 캐릭터만 행동 언제든지 이동 가능 상태로 변경
    private void Release() 
    {
        // Lets go of the object but keeps holdObject and canHold, so the same object can be
        // grabbed again while still in reach.
        if ( holdObject != null ) 
        {
            MoveHoldSound(false);
            holdObject.rigidBody.bodyType = RigidbodyType2D.Kinematic;
            holdObject.main.transform.SetParent(stage.transform);
        }
    }

    // 잡기 해제 : 캐릭터 및 캐릭터가 잡고 있는 Object 해제
    public void Leave() 
    {
       // Unlike Release, this also forgets the object and clears canHold. It runs when walking
       // away from a push-only object and when leaving a box trigger outside Hold.
       if ( holdObject != null ) 
       {
            canHold = false;
            MoveHoldSound(false);
            holdObject.rigidBody.bodyType = RigidbodyType2D.Kinematic;
            holdObject.main.transform.SetParent(stage.transform);
            holdObject = null;
       }
    }

    private void Hide( bool isStart ) 
    {
        // Hiding can start while walking. On release it plays the breath-out and then resumes
        // walking with the held key or stands.
        if ( isStart ) 
        {
            state = State.Hide;
            moveType = (int)Context.State.Hide;
            animation.loop = false;
            animation.AnimationName = "Hide";
        } else 
        {
			soundMgr.StopEffectSound ("Survivor_Hide_HeartBeat");
			soundMgr.PlayEffectSound ("Survivor_Hide_Breathout");
            switch ( currentMoveType ) 
            {
                case (int)Context.Control.Right: // Right
                    state = State.Walk;
                    Direction((int)Context.Control.Right);                              
                    Walk("Walk");
                    moveType = (int)Context.Control.Right;
                    break;

                case (int)Context.Control.Left: // Left
                    state = State.Walk;
                    Direction((int)Context.Control.Left);                              
                    Walk("Walk");
                    moveType = (int)Context.Control.Left;
                    break;

                default:
                    Stand();        
                    break;
            }
        }
    }
    
    // 성냥
    private void Match( bool isStart ) 
    {
        if ( isStart ) 
        {
            // Spends one match through GameData and then calls gameMgr.SetMatchCnt before the
            // lighting animation; with no matches left, the press does nothing.
            if ( Singleton<GameData>.Instance.GetMatch() > 0 ) 
            {
                moveType = ACTION_MATCH;
                Singleton<GameData>.Instance.SetMatch(-1);
                gameMgr.SetMatchCnt();

                state = State.Match;
                animation.loop = false;
			    animation.AnimationName = "Light_Match";
            }
        }
    }

    // 엘리베이터 탑승
    public void ElevatorStart()
    {
        // Gravity is raised to 3 while riding and restored to 1 in ElevatorArrive.
        state = State.Elevator;
        rigidbody.gravityScale = 3;        
		animation.loop = true;
		animation.AnimationName = "Stand";
    }

    // 엘리베이터 정지
    public void ElevatorArrive()
    {
		soundMgr.StopEffectSound ("Effect_Elevator");
        rigidbody.gravityScale = 1;
        Stand();        
    }

    // Object간 충돌 처리
    void OnCollisionEnter2D(Collision2D collision) 
    {
        // Fall damage is checked first: an impact whose relative y velocity is above 10 while
        // dropping kills. Because Die sets state Die, the Land and Box branches below then skip
        // the landing animation. Example: a relative y of 12 kills, and 8 lands.
        if ( state == State.Drop ) 
        {
            if ( collision.contacts[0].relativeVelocity.y > 10 ) 
            {
                Die();
            }
        }
        
        switch ( collision.gameObject.tag ) 
        {
            case "Edge":
                isLadderEdge = true;
                // Reaching the ladder edge while climbing up plays the climb-off animation;
                // the collider becomes a trigger so the body can pass the edge geometry.
                if ( moveType == (int)Context.State.ClimbLadderUp ) 
                {
                    state = State.Action;               
                    collider.isTrigger = true;
                    moveType = (int)Context.State.ClimbEdgeUp;
                    animation.loop = false;
                    animation.AnimationName = "Climb_Ladder_Stand";
                }
                break;

            // Ground resets the height level to 0 whether or not the character was falling.
            case "Land":
                if ( state == State.Drop ) 
                {
					soundMgr.PlayEffectSound ("Survivor_Landing");
                    moveType = (int)Context.State.TouchDown;
                    animation.loop = false;
                    animation.AnimationName = "Land";
                }
                characterHeight = 0;
                break;

            // Landing on a box sets the height level to that box's climbHeight, so a later
            // BoxClimb measures from its top.
            case "Box":
                if ( state == State.Drop ) 
                {
					soundMgr.PlayEffectSound ("Survivor_Landing");
                    moveType = (int)Context.State.TouchDown;
                    animation.loop = false;
                    animation.AnimationName = "Land";
                    characterHeight = collision.gameObject
                                               .GetComponentInChildren<Box>().climbHeight;
                }
                break;

            // Touching a trap body activates it and kills at once.
            case "Trap":
                collision.gameObject.GetComponent<Trap>().Activate();
                soundMgr.PlayEffectSound("Effect_Trap_Catch");
                Die();
                break;

            // A hidden character is let through. OnCollisionStay2D repeats this check, so coming
            // out of hiding while still in contact leads to the attack.
            case "Zombie":
                if ( IsHide() ) 
                {
                    collision.gameObject.GetComponent<Zombie>().CanPass(true);
                } else 
                {
                    collision.gameObject.GetComponent<Zombie>().Attack();
                    Die();
                }
                break;
        }
    }

    void OnCollisionStay2D(Collision2D collision) 
    {
        switch ( collision.gameObject.tag ) 
        {           
            case "Zombie":
                if ( IsHide() ) 
                {
                    collision.gameObject.GetComponent<Zombie>().CanPass(true);
                } else 
                {
                    collision.gameObject.GetComponent<Zombie>().Attack();
                    Die();
                }
                break;
        }
    }

    void OnCollisionExit2D(Collision2D collision)  
    {
        switch ( collision.gameObject.tag ) 
        {           
            case "Edge":
                isLadderEdge = false;
                break;
        }
    }

    // 캐릭터 잡기 시 방향 체크
    private void CheckHoldDirection( Transform t ) 
    {
        // An object at a larger x than the character gives Left, which matches Direction, since
        // facing Left moves toward larger x. Example: a box at x 3 and the character at x 1 give
        // Left.
        holdDirection = t.localPosition.x
                          >
                        transform.localPosition.x 
                        ? 
                        (int)Context.Control.Left 
                        : 
                        (int)Context.Control.Right;
    }

    // 충돌 감지
    // 박스 or 사다리 등반         : Box
    // 캐릭터 점프, 벽 뒤로 넘어가기 : Bottom
    // 함정 or 밀 수 있는 벽       : Object
    // 캐릭터 따라오기             : CameraArea
    // Tag = "Camera" 제외
	void OnTriggerEnter2D(Collider2D collider) 
    {
        // Camera areas are handled only in OnTriggerStay2D; for every other trigger, the Obstacle
        // component is read to choose the case.
        if (collider.tag.Equals("Camera")) 
        {
            return;
        }

        Obstacle obstacle = collider.GetComponent<Obstacle>();

        switch ( obstacle.obstacleType ) 
        {            
            case Obstacle.ObstacleType.Box:
                Box box = collider.GetComponent<Box>();
                // A box trigger can mark both a climb and a hold: climbType comes from its climb
                // kind with canClimb set, and canHold with holdObject comes from its push kind.
                // holdDirection comes from the position of the body that owns the trigger.
                climbHeight = box.climbHeight;

                if ( box.climbType == Box.ClimbType.Crawl ) 
                {
                    climbType = CLIMB_CRAWL;
                }
                
                switch ( box.climbType ) 
                {
                    case Box.ClimbType.Climb:
                        climbType = CLIMB_BOX;
                        break;
                    case Box.ClimbType.Crawl:
                        climbType = CLIMB_CRAWL;
                        break;
                }

                canClimb = true;

                switch ( box.pushType ) 
                {
                    case HoldObject.PushType.None:
                        canHold = false;
                        break;

                    case HoldObject.PushType.PushOnly:
                        holdSoundType = HOLD_SOUND_BOX;
                        canHold = true;
                        holdType = HOLD_PUSHONLY;
                        holdObject = box;
                        break;

                    case HoldObject.PushType.PushAndPull:
                        holdSoundType = HOLD_SOUND_BOX;
                        canHold = true;
                        holdType = HOLD_PUSHANDPULL;
                        holdObject = box;
                        break;
                }
                CheckHoldDirection( collider.GetComponentInParent<Rigidbody2D>().transform );
                break;

            case Obstacle.ObstacleType.Ladder:
                // Records the ladder's x for LadderClimb; entering while in state Stand changes
                // nothing.
                if ( state != State.Stand ) 
                {
                    canClimb = true;
                    climbType = CLIMB_LADDER;
                    ladderLocX = collider.transform.localPosition.x;
                }
                break;

            case Obstacle.ObstacleType.LadderTop:
                canClimb = true;
                climbType = CLIMB_LADDER_TOP;
                break;

            // Reaching a Bottom trigger while on a ladder ends the climb by standing.
            case Obstacle.ObstacleType.Bottom:
                if ( state == State.Ladder ) 
                {
                    Stand();
                }
                break;

            case Obstacle.ObstacleType.Trap:
                Trap trap = collider.GetComponent<Trap>();

                switch ( trap.trapType ) 
                {
                    case Trap.TrapType.LockAndUnlock:
                        holdType = HOLD_ACTION_TRAP;
                        canHold = true;
                        holdTrap = trap;
                        break;

                    case Trap.TrapType.Moveable:
                        holdSoundType = HOLD_SOUND_TRAP;
                        holdType = HOLD_PUSHANDPULL;
                        canHold = true;
                        holdObject = trap;
                        break;
                }
                // holdDirection is derived from the move code by arithmetic: its last decimal
                // digit plus 10, so 23 gives 13 and 11 stays 11. Hold and Stand compare the result
                // with characterDirection.
                holdDirection = moveType % 10 + 10;
                break;

            case Obstacle.ObstacleType.SideWall:
                holdSideWall = collider.GetComponent<SideWall>();                
                holdType = HOLD_ACTION_SIDEWALL;
                canHold = true;
                holdDirection = moveType % 10 + 10;
                break;

            case Obstacle.ObstacleType.Lever:
                // A box or trap already in reach keeps priority: with holdObject set, the lever is
                // not registered.
                if ( holdObject != null ) return;
                holdLever = collider.GetComponent<Lever>();
                canHold = true;

                switch ( holdLever.leverType ) 
                {
                    case Lever.LeverType.Switch:
                        holdType = HOLD_LEVER_SWITCH;
                        break;
                    case Lever.LeverType.Lever:
                        holdType = HOLD_LEVER_LEVER;
                        break;
                }
                holdDirection = moveType % 10 + 10;
                break;

            case Obstacle.ObstacleType.Zombie:
                break;
            
            case Obstacle.ObstacleType.SignPost:
                // Clears the stage. It marks the sign post, records the clear in GameData,
                // switches to Clear and sets an exit target one unit to the side named by
                // disappearType, facing toward it, before telling GameManager. Example: Left faces
                // Right and targets x - 1, since facing Right moves toward smaller x.
                SignPost signPost = collider.GetComponent<SignPost>();
                signPost.Arrive();
                soundMgr.PlayEffectSound("Effect_SignPost");
                Singleton<GameData>.Instance.Clear();

                state = State.Clear;
                appearType = signPost.disappearType;

                switch ( appearType )
                {
                    case AppearType.Door:
                        break;

                    case AppearType.Left:
                        Direction((int)Context.Control.Right);                          
                        appearLoc = new Vector3( transform.localPosition.x - 1, transform.localPosition.y, transform.localPosition.z);
                        Walk("Walk");
                        break;

                    case AppearType.Right:
                        Direction((int)Context.Control.Left);                    
                        appearLoc = new Vector3( transform.localPosition.x + 1, transform.localPosition.y, transform.localPosition.z);
                        Walk("Walk");
                        break;

                    case AppearType.Drop:
                        break;
                }

                gameMgr.ClearStage();
                break;

            case Obstacle.ObstacleType.Elevator:
            	// Inside the elevator trigger, Up and Down move the elevator and Drop is
            	// suppressed; the light sound plays on both entering and leaving.
            	elevator = collider.GetComponent<Elevator>();
            	elevator.OnElevator();
				soundMgr.PlayEffectSound("Effect_Elevator_Light");
            	isElevator = true;
            	break;

            case Obstacle.ObstacleType.Crawl:
                // End of a crawl passage. Only a crawling character starts the stand-up animation,
                // and it does so in state Climb, so keys are only reserved meanwhile.
                if ( state == State.Crawl ) 
                {
                    state = State.Climb;
                    moveType = ACTION_MOVE_CRAWL_STAND;
                    animation.loop = false;
                    animation.AnimationName = "Crawl_Stand";
                }
                break;

            case Obstacle.ObstacleType.MatchBox:
                MatchBox matchBox = collider.GetComponent<MatchBox>();
                matchBox.Open();

                gameMgr.OpenMatchBoxPopup();
                break;

            case Obstacle.ObstacleType.ZombieBody:
                break;

            // Walking into a lying zombie's trigger wakes the zombie that owns it.
            case Obstacle.ObstacleType.ZombieLie:
                Zombie zombie = collider.GetComponentInParent<Zombie>();
                zombie.WakeUp();
                break;
        }
    }
    private void OnTriggerStay2D(Collider2D collider) 
    {
        // The camera areas pan the camera on every physics step the character stays inside them.
        // There is no panning during Appear; during Drop, Area_Up is not handled and Area_Down
        // follows the fall speed instead of characterSpeed.
        switch ( collider.tag ) 
        {
            case "Camera":
                switch ( state )
                {
                    case State.Appear:
                        break;

                    case State.Drop:
                        switch ( collider.name ) 
                        {
                            case "Area_Left":
                                UpdatePositionCamera( 1, 0, characterSpeed );
                                break;

                            case "Area_Right":
                                UpdatePositionCamera( -1, 0, characterSpeed );
                                break;
                    
                            case "Area_Down":                         
                                // Falling velocity is negative, so negating it gives a positive
                                // pan speed. Example: a velocity y of -5 gives speed 5, and the
                                // camera drops by 5 times deltaTime.
                                UpdatePositionCamera( 0, 1, -rigidbody.velocity.y );
                                break;
                        }
                        break;				

                    default:
                        switch ( collider.name ) 
                        {
                            case "Area_Left":
                                UpdatePositionCamera( 1, 0, characterSpeed );
                                break;

                            case "Area_Right":
                                UpdatePositionCamera( -1, 0, characterSpeed );
                                break;

                            case "Area_Up":
                                UpdatePositionCamera( 0, -1, characterSpeed );
                                break;
                    
                            case "Area_Down":
                                UpdatePositionCamera( 0, 1, characterSpeed );
                                break;
                        }
                        break;
                }
                break;

            default:
                break;
        }
    }

    private void OnTriggerExit2D(Collider2D collider) 
    {
        if (collider.tag.Equals("Camera")) 
        {
            return;
        }

        // Leaving a box or Bottom trigger clears the climb flag except on a ladder, and lets go of
        // the object except while holding. Leaving a trap, wall or lever only clears canHold.
        Obstacle obstacle = collider.GetComponent<Obstacle>();

        switch ( obstacle.obstacleType ) 
        {
            case Obstacle.ObstacleType.Box:
            case Obstacle.ObstacleType.Bottom: 
                if ( state != State.Ladder ) 
                {
                    canClimb = false;
                }
                if ( state != State.Hold ) 
                {
                    Leave();
                }
                break;

            case Obstacle.ObstacleType.SignPost:      
            case Obstacle.ObstacleType.Ladder:
                break;

            case Obstacle.ObstacleType.LadderTop:
                canClimb = false;
                break;
                
            case Obstacle.ObstacleType.Trap:
            case Obstacle.ObstacleType.SideWall:
            case Obstacle.ObstacleType.Lever:
                canHold = false;
                break;

            case Obstacle.ObstacleType.Zombie:
                break;

            case Obstacle.ObstacleType.Elevator:
            	elevator = collider.GetComponent<Elevator>();
            	elevator.OutElevator();
				soundMgr.PlayEffectSound("Effect_Elevator_Light");
            	isElevator = false;
            	break;

            case Obstacle.ObstacleType.ZombieBody:
                collider.GetComponentInParent<Zombie>().Detect();
                // Leaving the body's trigger makes the zombie detect the survivor and turns that
                // collider solid.
                collider.GetComponent<PolygonCollider2D>().isTrigger = false;
                break;
        }
    }

    private Vector3 newLocalPos;

    // 카메라 위치 갱신
    private void UpdatePositionCamera( float xDir, float yDir, float spd ) 
    {      
        // The camera moves opposite to the signs given: xDir 1 subtracts speed times time from x.
        // Example: with speed 2 and deltaTime 0.02, Area_Left moves the camera 0.04 toward smaller
        // x.
        float moveX = xDir * spd * Time.deltaTime;
        float moveY = yDir * spd * Time.deltaTime;

        newLocalPos = cam.localPosition;
        newLocalPos.x -= moveX;
        newLocalPos.y -= moveY;

        cam.localPosition = newLocalPos;
    }

    // 카메라 초기 위치 설정
    private void InitializeCameraPosition( Vector3 v ) 
    { 
        // The start point's x and y become the camera position, with z set to 0.
        cam.localPosition = new Vector3( v.x, v.y, 0 );
    }	

    // 호흡 곤란 설정
    private void SetBreathe( float c ) 
    {
        // Changes the meter by c/2 per second and clamps it to 0..1. Going over 1 stops the
        // heartbeat, plays the breath-out and forces Stand, which ends hiding. Example:
        // hide-walking (c 0.3) from 0 reaches 1 after about 6.7 s, and standing (c -0.3) empties a
        // full meter in the same time.
        breatheCnt += Time.deltaTime * ( c / 2 );
        if ( breatheCnt > 1 ) 
        {
			soundMgr.StopEffectSound ("Survivor_Hide_HeartBeat");
			soundMgr.PlayEffectSound ("Survivor_Hide_Breathout");
            Stand();
            breatheCnt = 1;
        } else if ( breatheCnt < 0 ) 
        {
            breatheCnt = 0;
        }
        gameMgr.SetBreathe( breatheCnt );
    }
 
    // 캐릭터 낙하 체크
    private void CheckFall() 
    {       
       // A downward speed of more than 1 unit per second counts as a fall. The check runs every
       // frame in ordinary states, including while already dropping.
       if ( rigidbody.velocity.y < -1 ) 
       {
			Drop();
		}
    }

    // 캐릭터 낙하
    private void Drop() 
    {
		// Inside an elevator there is no fall, whatever the speed.
		if ( isElevator ) return;

        state = State.Drop;
        animation.loop = true;
        animation.AnimationName = "Fall";
    }

    // 캐릭터 사망
    private void Die() 
    {
        // Repeated calls, such as from OnCollisionStay2D against a zombie every physics step, play
        // the sound and the animation only once.
        if ( state == State.Die ) return;
		soundMgr.PlayEffectSound ("Survivor_Die");

        state = State.Die;      
        animation.loop = false;
        animation.AnimationName = "Die";
    }
}
