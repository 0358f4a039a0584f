/*
 * Scene tests of stage objects, driven by survivor input and by Play, which fakes contacts and
 * animation events. A typical interaction walks into the object and holds Shift to start an action
 * animation. It then raises that animation's named events in order and checks state after each
 * one, releasing Shift before the next action. Zombie tests advance the clock with Engine.Run and
 * check state changes, animations, sound clips and positions over time.
 */
using System.Linq;
using Host;
using Spine.Unity;
using UnityEngine;
using Xunit;

/// <summary>Traps, levers, doors, walls, the elevator, zombies, the camera and the small objects of a stage.</summary>
public class LevelObjectTests : SurvivorTest
{
    /// <summary>
    /// The named object must exist in the loaded scene; a missing name leaves null and the
    /// GetComponent call fails.
    /// </summary>
    static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

    [Fact]
    public void TrapsLockAndUnlockByHoldAndCatchWhoStepsIn()
    {
        Trap trap = Get<Trap>("Trap");
        WalkInto("Trap");
        // The hold only starts the Trap_Close animation, and the trap changes state when the
        // "Control_Trap" event is raised.
        Hold(KeyCode.LeftShift, 0.1f);
        Assert.Equal("Trap_Close", anim.AnimationName);
        Event("Control_Trap");
        Event("Sound_Control_Trap");
        Assert.Equal(Trap.LockState.Lock, trap.lockState);
        Assert.Equal("Trap_Lock", trap.animation.AnimationName);
        // A locked trap disables its collider, so it catches nothing more until it is unlocked.
        Assert.False(trap.collider.enabled);
        Assert.True(Playing("Effect_Trap_Catch"));
        Event("End");
        // After "End" the survivor waits in Ready_Hold while Shift is still down; the key is
        // released and held again to start the next action.
        Assert.Equal("Ready_Hold", anim.AnimationName);
        Let(KeyCode.LeftShift);
        Hold(KeyCode.LeftShift, 0.1f);
        Assert.Equal("Trap_Open", anim.AnimationName);
        Event("Control_Trap");
        Assert.Equal(Trap.LockState.Unlock, trap.lockState);
        Assert.True(trap.collider.enabled);
        Event("End");
        Let(KeyCode.LeftShift);

        Zombie zombie = Get<Zombie>("Zombie");
        // A zombie hitting the unlocked trap lies down at x 12 and locks the trap.
        Play.Hit(zombie, "Trap");
        Assert.Equal(Zombie.State.Lie, zombie.state);
        Assert.Equal(12f, zombie.transform.localPosition.x);
        Assert.Equal(Trap.LockState.Lock, trap.lockState);

        trap.Unlock();
        // The survivor stepping into the unlocked trap dies and locks it, and movement input
        // afterwards leaves the Die animation in place.
        Play.Hit(s, "Trap");
        Assert.Equal("Die", anim.AnimationName);
        Assert.Equal(Trap.LockState.Lock, trap.lockState);
        Hold(KeyCode.D, 0.5f);
        Assert.Equal("Die", anim.AnimationName);
    }

    [Fact]
    public void ALockedDoorHoldsItsSwitchUntilTheLeverIsDown()
    {
        Lever sw = Get<Lever>("Switch"), lever = Get<Lever>("Lever");
        Door door = Get<Door>("Door");
        Assert.True(door.IsLock());
        WalkInto("Switch");
        Hold(KeyCode.LeftShift, 0.1f);
        Assert.Equal("Control_Switch", anim.AnimationName);
        Event("Control_Switch");
        // With the door locked, the switch event neither opens the switch nor animates the door.
        Assert.False(sw.isOpen);
        Assert.Null(door.animation.AnimationName);
        Event("End");
        Let(KeyCode.LeftShift);

        WalkInto("Lever");
        Hold(KeyCode.LeftShift, 0.1f);
        Assert.Equal("Lever_Down", anim.AnimationName);
        Event("Control_Lever");
        Event("Sound_Lever");
        Assert.True(lever.isOpen);
        Assert.Equal("Down", lever.animation.AnimationName);
        Assert.True(Playing("Effect_Lever"));
        Event("End");
        // The door-control effect starts at the end of the lever animation, and the door is
        // unlocked after the key is released.
        Assert.True(Playing("Effect_DoorControl"));
        Let(KeyCode.LeftShift);
        Assert.False(door.IsLock());

        WalkInto("Switch");
        Hold(KeyCode.LeftShift, 0.1f);
        Event("Control_Switch");
        Assert.True(sw.isOpen);
        Assert.Equal("On", sw.animation.AnimationName);
        Assert.Equal("Open", door.animation.AnimationName);
        Assert.True(Playing("Effect_Door"));
        // The door animation's own "End" stops the door effect.
        Play.Event(door.animation, "End");
        Assert.False(Playing("Effect_Door"));
        Event("End");
        Let(KeyCode.LeftShift);

        WalkInto("Lever");
        Hold(KeyCode.LeftShift, 0.1f);
        Assert.Equal("Lever_Up", anim.AnimationName);
        Event("Control_Lever");
        Assert.False(lever.isOpen);
        sw.Close();
        Assert.True(sw.isOpen);
        // With isReverse set, the door reports unlocked while the lever is up.
        door.isReverse = true;
        Assert.False(door.IsLock());
    }

    [Fact]
    public void AWeakSideWallFallsWhenPushed()
    {
        SideWall wall = Get<SideWall>("SideWall");
        WalkInto("SideWall");
        Hold(KeyCode.LeftShift, 0.1f);
        Assert.Equal("Push_WeakColumn", anim.AnimationName);
        // The "Push_Column" event starts the wall's Fall and disables its side trigger; the
        // breakdown effect waits for the wall animation's End.
        Event("Push_Column");
        Assert.Equal("Fall", wall.animation.AnimationName);
        Assert.False(wall.sideTrigger.enabled);
        Play.Event(wall.animation, "End");
        Assert.True(Playing("Effect_Column_Breakdown"));
        Event("End");
        Assert.Equal("Ready_Hold", anim.AnimationName);
    }

    [Fact]
    public void TheElevatorLightsCarriesBetweenFloorsAndLetsTheSurvivorStand()
    {
        Elevator elevator = Get<Elevator>("Elevator");
        Play.Touch(s, "Elevator");
        Assert.Equal("On", elevator.animation.AnimationName);
        Assert.True(Playing("Effect_Elevator_Light"));
        Hold(KeyCode.W, 0.1f);
        Let(KeyCode.W);
        // Pressing W boards the lit elevator: gravity scale becomes 3 and the ride effect plays.
        // The following D hold is expected to leave X at 0 to one decimal place.
        Assert.Equal(3, s.GetComponent<Rigidbody2D>().gravityScale);
        Assert.True(Playing("Effect_Elevator"));
        Hold(KeyCode.D, 1f);
        Assert.Equal(0f, X, 1);
        Let(KeyCode.D);
        // Five seconds bring the car to y 3 on floor 2, where gravity scale returns to 1 and the
        // ride effect stops; W there starts no new ride.
        Engine.Run(5f);
        Assert.Equal(3f, elevator.transform.localPosition.y, 3);
        Assert.Equal(2, elevator.currentFloor);
        Assert.Equal(1, s.GetComponent<Rigidbody2D>().gravityScale);
        Assert.False(Playing("Effect_Elevator"));
        Hold(KeyCode.W, 0.1f);
        Let(KeyCode.W);
        Assert.Equal(1, s.GetComponent<Rigidbody2D>().gravityScale);
        // S sends the car back down, and six seconds bring it to y 0 on floor 1.
        Hold(KeyCode.S, 0.1f);
        Let(KeyCode.S);
        Engine.Run(6f);
        Assert.Equal(0f, elevator.transform.localPosition.y, 3);
        Assert.Equal(1, elevator.currentFloor);
        Play.Leave(s, "Elevator");
        Assert.Equal("Off", elevator.animation.AnimationName);
        // After leaving the elevator, a downward velocity gives the Fall animation on the next
        // frame.
        s.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -3);
        Engine.Frame();
        Assert.Equal("Fall", anim.AnimationName);
    }

    [Fact]
    public void AZombieRestsRoamsDetectsChasesHesitatesAndAttacks()
    {
        // A fresh engine loads stage 1_2, so this zombie starts from that stage's layout and not
        // the fixture's.
        Engine.Reset();
        Data.SetContinueStage(1, 2);
        UnityEngine.SceneManagement.SceneManager.LoadScene(Context.SCENE_GAME);
        Engine.Frame();
        Zombie zombie = Get<Zombie>("Zombie");
        SkeletonAnimation z = zombie.GetComponent<SkeletonAnimation>();
        Survivor survivor = Play.Find<Survivor>();
        Assert.Equal("Stand", z.AnimationName);
        Assert.Equal("Zombie_0", zombie.audio.clip.name);
        Assert.True(zombie.audio.isPlaying);
        // After about a second of standing, the zombie roams, and one second of walking takes it
        // to x 23.5.
        Engine.Run(1.1f);
        Assert.Equal(Zombie.State.Roaming, zombie.state);
        Assert.Equal("Walk", z.AnimationName);
        Engine.Run(1f);
        Assert.Equal(23.5f, zombie.transform.localPosition.x, 1);

        // Contact with the survivor's body gives Detect with clip Zombie_1; without further
        // contact the zombie rests after about a second.
        Play.Touch(zombie, "SurvivorBody");
        Assert.Equal(Zombie.State.Detect, zombie.state);
        Assert.Equal("LookAround", z.AnimationName);
        Assert.Equal("Zombie_1", zombie.audio.clip.name);
        Engine.Run(1.1f);
        Assert.Equal(Zombie.State.Rest, zombie.state);

        // With the survivor at x 21 and in range, the zombie chases after about a second at 1 unit
        // per second: x drops by 0.5 in 0.5 s.
        survivor.transform.localPosition = new Vector3(21, 0, 0);
        Play.Stay(zombie, "SurvivorBody");
        Engine.Run(1.1f);
        Assert.Equal(Zombie.State.Chase, zombie.state);
        Assert.Equal("Run", z.AnimationName);
        Assert.Equal("Zombie_2", zombie.audio.clip.name);
        float x = zombie.transform.localPosition.x;
        Engine.Run(0.5f);
        Assert.Equal(x - 0.5f, zombie.transform.localPosition.x, 1);

        // Hiding makes it hesitate, and a hit while the survivor hides turns the zombie's body
        // into a kinematic trigger.
        survivor.Action(Context.ACTION_HIDE, true);
        Engine.Frame();
        Assert.Equal(Zombie.State.Hesitate, zombie.state);
        Play.Hit(survivor, "Zombie");
        Assert.True(zombie.GetComponentInChildren<PolygonCollider2D>().isTrigger);
        Assert.Equal(RigidbodyType2D.Kinematic, zombie.GetComponent<Rigidbody2D>().bodyType);
        survivor.Action(Context.ACTION_HIDE, false);
        Engine.Frame();
        Assert.Equal(Zombie.State.Chase, zombie.state);
        // Leaving its range makes it hesitate, then it rests after about a second.
        Play.Leave(zombie, "SurvivorBody");
        Assert.Equal(Zombie.State.Hesitate, zombie.state);
        Engine.Run(1.1f);
        Assert.Equal(Zombie.State.Rest, zombie.state);

        // A hit while the survivor is not hiding starts the attack and kills the survivor.
        Play.Hit(survivor, "Zombie");
        Assert.Equal(Zombie.State.Attack, zombie.state);
        Assert.Equal("Attack", z.AnimationName);
        Assert.Equal("Zombie_3", zombie.audio.clip.name);
        Assert.Equal(RigidbodyType2D.Kinematic, zombie.range.bodyType);
        Assert.Equal("Die", survivor.GetComponent<SkeletonAnimation>().AnimationName);
    }

    [Fact]
    public void ALyingZombieIgnoresTheSurvivorUntilWokenThenRests()
    {
        Zombie lying = Get<Zombie>("Zombie_Lying");
        SkeletonAnimation z = lying.GetComponent<SkeletonAnimation>();
        // The sleeping range body is why touching the survivor leaves the zombie in Lie.
        Assert.True(lying.range.IsSleeping());
        Play.Touch(lying, "SurvivorBody");
        Assert.Equal(Zombie.State.Lie, lying.state);
        // Touching "Lie" starts a delayed wake-up: no animation at 1.4 s, and "Wake up" by 1.6 s.
        Play.Touch(s, "Lie");
        Engine.Run(1.4f);
        Assert.Null(z.AnimationName);
        Engine.Run(0.2f);
        Assert.Equal("Wake up", z.AnimationName);
        Play.Event(z, "End");
        Assert.False(lying.range.IsSleeping());
        Assert.Equal(Zombie.State.Rest, lying.state);
        Assert.Equal("Stand", z.AnimationName);
        // Once awake and resting, the zombie roams between about 25 and exactly 27 over 12
        // seconds.
        var (min, max) = Roam(lying, 12f);
        Assert.InRange(min, 24.9f, 25.2f);
        Assert.Equal(27f, max);
    }

    /// <summary>Runs the stage and gives the lowest and highest x the zombie reached.</summary>
    static (float, float) Roam(Zombie zombie, float seconds)
    {
        // Positions are sampled every 0.1 s, so extremes between samples are missed; 12 seconds
        // give about 120 samples.
        float min = zombie.transform.localPosition.x, max = min;
        for (float t = 0; t < seconds; t += 0.1f)
        {
            Engine.Run(0.1f);
            min = System.Math.Min(min, zombie.transform.localPosition.x);
            max = System.Math.Max(max, zombie.transform.localPosition.x);
        }
        return (min, max);
    }

    [Fact]
    public void ARoamingZombieComesBackFromItsGoalAndPatrolsItsRange()
    {
        // Over 25 seconds this zombie goes back from its goal and patrols between about 22 and 26.
        var (min, max) = Roam(Get<Zombie>("Zombie"), 25f);
        Assert.InRange(min, 21.9f, 22.2f);
        Assert.InRange(max, 25.8f, 26.1f);
    }

    [Fact]
    public void LeavingALyingZombiesBodyMakesItSolidAndTheZombieDetectsTheSurvivor()
    {
        Zombie lying = Get<Zombie>("Zombie_Lying");
        PolygonCollider2D body = lying.GetComponentInChildren<PolygonCollider2D>();
        // Exiting the lying zombie's body collider makes the body solid and sets Detect with
        // LookAround.
        s.SendMessage("OnTriggerExit2D", body);
        Assert.False(body.isTrigger);
        Assert.Equal(Zombie.State.Detect, lying.state);
        Assert.Equal("LookAround", lying.GetComponent<SkeletonAnimation>().AnimationName);
    }

    [Fact]
    public void CameraAreasMoveTheCameraAgainstTheirSide()
    {
        Transform cam = GameObject.Find("Main Camera").transform;
        Hold(KeyCode.D, 0.5f);
        // Each row gives an area and a direction; staying in the area moves the camera one
        // deltaTime step that way, so Area_Right adds (deltaTime, 0, 0).
        foreach (var (area, dx, dy) in new[] { ("Area_Right", 1f, 0f), ("Area_Left", -1f, 0f), ("Area_Up", 0f, 1f), ("Area_Down", 0f, -1f) })
        {
            Vector3 before = cam.localPosition;
            Play.Stay(s, area);
            Assert.Equal(before + new Vector3(dx, dy, 0) * Time.deltaTime, cam.localPosition);
        }
        Let(KeyCode.D);
        // While falling at 6 per second, staying in Area_Down and then Area_Up leaves the camera
        // 6·deltaTime lower in all.
        s.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -6);
        Engine.Frame();
        Vector3 start = cam.localPosition;
        Play.Stay(s, "Area_Down");
        Play.Stay(s, "Area_Up");
        Assert.Equal(start - new Vector3(0, 6 * Time.deltaTime, 0), cam.localPosition);

        GameManager mgr = Play.Find<GameManager>();
        // With arguments 1, 0 and 2, the camera's x drops by 2·deltaTime.
        mgr.UpdatePositionCamera(1, 0, 2);
        Assert.Equal(start.x - 2 * Time.deltaTime, cam.localPosition.x, 4);
        SpriteRenderer background = new GameObject("Background").AddComponent<SpriteRenderer>();
        background.sprite = new Sprite("Background", 2000, 1000);
        // A 2000 by 1000 background sets the camera to (-3.6, -1.9, 0).
        mgr.InitializeCameraPosition(background);
        Assert.Equal(new Vector3(-3.6f, -1.9f, 0), cam.localPosition);
    }

    [Fact]
    public void SmallObjectsDropBreakOpenAndSleep()
    {
        Rigidbody2D boxBody = GameObject.Find("Box_Middle").GetComponent<Rigidbody2D>();
        Assert.True(boxBody.IsSleeping());
        // The box sleeps until it is hit. After that, a slow drop of -0.05 makes it kinematic and
        // a drop of -1 makes it dynamic again.
        Play.Hit(boxBody, "Land", 3f);
        boxBody.velocity = new Vector2(0, -0.05f);
        Engine.Frame();
        Assert.Equal(RigidbodyType2D.Kinematic, boxBody.bodyType);
        boxBody.velocity = new Vector2(0, -1f);
        Engine.Frame();
        Assert.Equal(RigidbodyType2D.Dynamic, boxBody.bodyType);
        // Landing at speed 0.4 keeps the box and 0.6 destroys it, so the break limit lies between
        // the two.
        Play.Hit(boxBody, "Land", 0.4f);
        Assert.NotNull(GameObject.Find("Box_Middle"));
        Play.Hit(boxBody, "Land", 0.6f);
        Assert.Null(GameObject.Find("Box_Middle"));

        MatchBox box = Get<MatchBox>("MatchBox");
        // Open removes the match box only when its animation reaches End.
        box.Open();
        Assert.NotNull(GameObject.Find("MatchBox"));
        Play.Event(box.animation, "End");
        Assert.Null(GameObject.Find("MatchBox"));

        SignPost post = Get<SignPost>("SignPost");
        post.animation.loop = true;
        // Arrive plays Goal once and turns looping off.
        post.Arrive();
        Assert.Equal("Goal", post.animation.AnimationName);
        Assert.False(post.animation.loop);
    }
}
