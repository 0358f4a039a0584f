using Host;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SurvivorTests : SurvivorTest
{
    [Fact]
    public void KeysAndScreenButtonsDriveTheSurvivorAndTheDirectionImage()
    {
        Image direction = GameObject.Find("Direction").GetComponent<Image>();
        // Both arrow keys and WASD steer, and each key sets its own direction image.
        foreach (var (key, image) in new[] { (KeyCode.LeftArrow, "Left"), (KeyCode.D, "Right"), (KeyCode.UpArrow, "Up"), (KeyCode.S, "Down") })
        {
            Engine.Press(key);
            Engine.Frame();
            Assert.Equal("Direction_" + image, direction.sprite.name);
            Let(key);
            // Releasing the key sets the image back to None.
            Assert.Equal("Direction_None", direction.sprite.name);
        }
        ButtonArrow right = GameObject.Find("Right").GetComponent<ButtonArrow>();
        right.OnPointerDown(new PointerEventData());
        Engine.Run(1f);
        Assert.Equal("Walk", anim.AnimationName);
        // Walking covers about one unit per second, as the next test also shows: -1 after one
        // second to the left.
        Assert.True(X > 0.9f);
        right.OnPointerUp(new PointerEventData());
        Assert.Equal("Stand", anim.AnimationName);

        // LeftAlt and the Hide button both hide. Slash lights a match.
        Hold(KeyCode.LeftAlt, 0.1f);
        Assert.Equal("Hide", anim.AnimationName);
        Let(KeyCode.LeftAlt);
        Assert.Equal("Stand", anim.AnimationName);
        ButtonAction hide = GameObject.Find("Hide").GetComponent<ButtonAction>();
        hide.OnPointerDown(new PointerEventData());
        Assert.True(s.IsHide());
        hide.OnPointerUp(new PointerEventData());
        Assert.False(s.IsHide());
        Hold(KeyCode.Slash, 0.1f);
        Assert.Equal("Light_Match", anim.AnimationName);
    }

    [Fact]
    public void LeftAndRightWalkTheirWayAndReleaseStops()
    {
        Hold(KeyCode.A, 1f);
        Assert.Equal(-1f, X, 1);
        Assert.False(FacesRight);
        Assert.Equal("Walk", anim.AnimationName);
        Let(KeyCode.A);
        Assert.Equal("Stand", anim.AnimationName);
        float x = X;
        Engine.Run(0.5f);
        // After release the survivor does not drift.
        Assert.Equal(x, X);
        Hold(KeyCode.RightArrow, 2f);
        Assert.Equal(1f, X, 1);
        Assert.True(FacesRight);
        // The footstep sound is played by the animation's Sound_Walk event, not by the movement
        // itself.
        Event("Sound_Walk");
        Assert.True(Playing("Survivor_Step_Foot"));
    }

    [Fact]
    public void BoxesAreClimbedByHeightDifferenceThenTheHeldKeyDecides()
    {
        // Each tuple is the box, the climb animation and the height gained. Low rises 0.58, middle
        // 0.77, high 0.86. Every climb moves 0.7 forward.
        foreach (var (box, climb, coefficient) in new[] { ("Box_Low", "Climb_Low", 0.58f), ("Box_Middle", "Climb_Middle", 0.77f), ("Box_High", "Climb_High", 0.86f) })
        {
            // Each climb starts grounded at the origin so the height difference is the same every
            // time.
            Play.Hit(s, "Land");
            s.transform.localPosition = Vector3.zero;
            WalkInto(box + "_Trigger");
            Hold(KeyCode.W, 0f);
            Engine.Frame();
            Assert.Equal(climb, anim.AnimationName);
            // Gravity is off during the climb so the scripted Y and X steps are not pulled down.
            // End sets it back to 1.
            Assert.Equal(0, s.GetComponent<Rigidbody2D>().gravityScale);
            Assert.True(Playing("Survivor_Box_Climb"));
            Let(KeyCode.W);
            float x = X, y = Y;
            // The Y event lifts first and the X event moves forward after it. Each step completes
            // within a second.
            Event("Y");
            Engine.Run(1f);
            Assert.Equal(y + coefficient, Y, 1);
            Event("X");
            Engine.Run(1f);
            Assert.Equal(x + 0.7f, X, 1);
            Event("End");
            Assert.Equal("Stand", anim.AnimationName);
            Assert.Equal(1, s.GetComponent<Rigidbody2D>().gravityScale);
        }

        Play.Hit(s, "Land");
        s.transform.localPosition = Vector3.zero;
        WalkInto("Box_Low_Trigger");
        Hold(KeyCode.W, 0.1f);
        Assert.Equal("Climb_Low", anim.AnimationName);
        Let(KeyCode.W);
        // If D is still held when the climb ends, the survivor goes straight into Walk.
        Hold(KeyCode.D, 0.1f);
        Event("End");
        Assert.Equal("Walk", anim.AnimationName);
        Let(KeyCode.D);

        Play.Touch(s, "Box_Middle_Trigger");
        Hold(KeyCode.W, 0.1f);
        // Standing on the low box, the middle box is only a small step higher, so the low climb
        // plays.
        Assert.Equal("Climb_Low", anim.AnimationName);
        Let(KeyCode.W);
        // D is released before End, so the survivor stands instead of walking.
        Hold(KeyCode.D, 0.1f);
        Let(KeyCode.D);
        Event("End");
        Assert.Equal("Stand", anim.AnimationName);

        // A box as high as where the survivor stands is not climbed: it stands and can walk on.
        Play.Touch(s, "Box_Middle_Trigger");
        Hold(KeyCode.W, 0.1f);
        // At the same height the survivor gets ready to hold, and gravity stays on.
        Assert.Equal("Ready_Hold", anim.AnimationName);
        Assert.Equal(1, s.GetComponent<Rigidbody2D>().gravityScale);
        Let(KeyCode.W);
        Hold(KeyCode.D, 0.1f);
        Assert.Equal("Walk", anim.AnimationName);
    }

    [Fact]
    public void BoxesAreClimbedOnlyFacingThem()
    {
        // Facing left, the box trigger is ignored, and pressing W again changes nothing.
        Hold(KeyCode.A, 0.2f);
        Play.Touch(s, "Box_Low_Trigger");
        Let(KeyCode.A);
        Hold(KeyCode.W, 0.1f);
        Assert.Equal("Stand", anim.AnimationName);
        Let(KeyCode.W);
        Hold(KeyCode.W, 0.1f);
        Assert.Equal("Stand", anim.AnimationName);
    }

    [Fact]
    public void CrawlDownMoveBothWaysStopAndStandUpAtTheEnd()
    {
        WalkInto("Box_Crawl_Trigger");
        Hold(KeyCode.S, 0.1f);
        Assert.Equal("Crawl_Ready", anim.AnimationName);
        Let(KeyCode.S);
        Event("End");
        Assert.Equal("Crawl", anim.AnimationName);
        // While crawling, the animation is frozen at time scale 0 unless the survivor is moving.
        Assert.Equal(0, anim.timeScale);
        float x = X;
        Hold(KeyCode.D, 1f);
        // Crawling covers 0.5 units a second, half the walking speed.
        Assert.Equal(x + 0.5f, X, 1);
        Assert.Equal(1, anim.timeScale);
        Let(KeyCode.D);
        Assert.Equal(0, anim.timeScale);
        x = X;
        Engine.Run(0.5f);
        Assert.Equal(x, X);
        Hold(KeyCode.A, 1f);
        Assert.Equal(x - 0.5f, X, 1);
        Play.Touch(s, "Crawl_End");
        Assert.Equal("Crawl_Stand", anim.AnimationName);
        Event("End");
        Assert.Equal("Stand", anim.AnimationName);
    }

    [Fact]
    public void LadderUpDownStopTheEdgeAtTheTopAndDownAgain()
    {
        // The ladder is touched while walking. A ladder met standing still is not climbed.
        Engine.Press(KeyCode.D);
        Engine.Frame();
        Play.Touch(s, "Ladder");
        Let(KeyCode.D);
        Hold(KeyCode.W, 1f);
        Assert.Equal("Climb_Ladder", anim.AnimationName);
        // Climbing fixes x at exactly 10 in this stage.
        Assert.Equal(10f, X);
        Assert.Equal(1.1f, Y, 1);
        Let(KeyCode.W);
        float y = Y;
        Engine.Run(0.5f);
        Assert.Equal(y, Y);
        // Stopping on the ladder freezes both position and animation.
        Assert.Equal(0, anim.timeScale);
        Hold(KeyCode.S, 0.5f);
        // Climbing down covers 0.5 units in 0.5 seconds.
        Assert.Equal(y - 0.5f, Y, 1);
        Let(KeyCode.S);

        Hold(KeyCode.W, 0.1f);
        // Reaching the edge while climbing up switches to the stand-up climb, which rises 0.7.
        Play.Hit(s, "Ladder_Edge");
        Assert.Equal("Climb_Ladder_Stand", anim.AnimationName);
        Let(KeyCode.W);
        y = Y;
        Engine.Run(1f);
        Assert.Equal(y + 0.7f, Y, 1);
        Event("End");
        Assert.Equal("Stand", anim.AnimationName);

        // Holding S at the top climbs back onto the ladder.
        Hold(KeyCode.S, 1f);
        Assert.Equal("Climb_Ladder_Down", anim.AnimationName);
        Event("End");
        Assert.Equal("Climb_Ladder", anim.AnimationName);
        y = Y;
        Engine.Run(1f);
        Assert.Equal(y - 1f, Y, 1);
        Play.Touch(s, "Ladder_Bottom");
        // Touching the bottom ends the climb.
        Assert.Equal("Stand", anim.AnimationName);
    }

    [Fact]
    public void ALadderMetStandingStillIsNotClimbed()
    {
        Play.Touch(s, "Ladder");
        Hold(KeyCode.W, 0.5f);
        Assert.Equal("Stand", anim.AnimationName);
        Assert.Equal(0f, Y);
    }

    [Fact]
    public void APushOnlyBoxIsPushedAndPushingAwayLetsGo()
    {
        WalkInto("Box_Low_Trigger");
        Assert.Equal("Ready_Hold", anim.AnimationName);
        Transform box = GameObject.Find("Box_Low").transform;
        Hold(KeyCode.LeftShift, 0.1f);
        Assert.Equal("Hold", anim.AnimationName);
        // Holding makes the box a child of HoldPoint and turns it dynamic. Letting go returns it
        // to the stage and to kinematic.
        Assert.Equal("HoldPoint", box.parent.name);
        Assert.Equal(RigidbodyType2D.Dynamic, box.GetComponent<Rigidbody2D>().bodyType);
        float boxX = box.position.x;
        Hold(KeyCode.D, 1f);
        Assert.Equal("Push_Heavy", anim.AnimationName);
        // A heavy push moves the box 0.5 units a second.
        Assert.Equal(boxX + 0.5f, box.position.x, 1);
        Assert.True(Playing("Survivor_Box_Move"));
        Let(KeyCode.D);
        Assert.Equal("Hold", anim.AnimationName);
        Assert.False(Playing("Survivor_Box_Move"));
        float x = X;
        // Walking away from a push-only box lets it go.
        Hold(KeyCode.A, 0.5f);
        Assert.Equal("Walk", anim.AnimationName);
        Assert.True(X < x);
        Assert.Equal("Stage_1_2", box.parent.name);
        Assert.Equal(RigidbodyType2D.Kinematic, box.GetComponent<Rigidbody2D>().bodyType);
    }

    [Fact]
    public void APushAndPullBoxFollowsBothWaysAndGoesBackOnRelease()
    {
        WalkInto("Box_Middle_Trigger");
        Transform box = GameObject.Find("Box_Middle").transform;
        Hold(KeyCode.LeftShift, 0.1f);
        float boxX = box.position.x;
        Hold(KeyCode.D, 1f);
        Assert.Equal("Push", anim.AnimationName);
        Assert.Equal(boxX + 0.5f, box.position.x, 1);
        Let(KeyCode.D);
        Hold(KeyCode.A, 1f);
        Assert.Equal("Pull", anim.AnimationName);
        // Pulling keeps the survivor facing the box, to the right.
        Assert.True(FacesRight);
        Assert.Equal(boxX, box.position.x, 1);
        Let(KeyCode.A);
        Let(KeyCode.LeftShift);
        Assert.Equal("Ready_Hold", anim.AnimationName);
        Assert.Equal("Stage_1_2", box.parent.name);
        // After the push and pull, the released box sits at its starting x.
        Assert.Equal(boxX, box.position.x, 1);
    }

    [Fact]
    public void AMoveableTrapIsPushedLikeABox()
    {
        WalkInto("Trap_Moveable");
        Transform trap = GameObject.Find("Trap_Moveable").transform;
        Hold(KeyCode.LeftShift, 0.1f);
        Hold(KeyCode.D, 1f);
        Assert.Equal("Push", anim.AnimationName);
        Assert.True(Playing("Effect_Trap_Move"));
        // The trap is held on HoldPoint like a box and returned to the stage on release.
        Assert.Equal("HoldPoint", trap.parent.name);
        Let(KeyCode.LeftShift);
        Assert.Equal("Stage_1_2", trap.parent.name);
    }

    [Fact]
    public void HidingFillsTheBreathUntilItForcesTheSurvivorOut()
    {
        Hold(KeyCode.LeftAlt, 0f);
        Engine.Frame();
        Assert.Equal("Hide", anim.AnimationName);
        Event("Sound_Hide");
        Assert.True(Playing("Survivor_Hide_HeartBeat"));
        Engine.Run(2f);
        Image gauge = GameObject.Find("BreatheGauge").GetComponent<Image>();
        // Still and hidden, breath fills 0.1 a second.
        Assert.Equal(0.2f, gauge.fillAmount, 2);
        float x = X;
        Hold(KeyCode.D, 2f);
        Assert.Equal("Hide_Move", anim.AnimationName);
        Assert.True(s.IsHide());
        Assert.Equal(x + 1f, X, 1);
        // Moving hidden fills faster. It goes from 0.2 to 0.5 in two seconds, 0.15 a second.
        Assert.Equal(0.5f, gauge.fillAmount, 2);
        Let(KeyCode.D);
        Assert.Equal("Hide_Stop", anim.AnimationName);
        // Another 5.1 seconds still takes 0.5 past 1, and that forces the survivor out.
        Engine.Run(5.1f);
        Assert.InRange(gauge.fillAmount, 0.95f, 1f);
        Assert.False(s.IsHide());
        Assert.Equal("Stand", anim.AnimationName);
        Assert.False(Playing("Survivor_Hide_HeartBeat"));
        Assert.True(Playing("Survivor_Hide_Breathout"));
    }

    [Fact]
    public void AMatchIsLitOnlyWhileThereAreMatchesAndLightsTheWalk()
    {
        Hold(KeyCode.Z, 0.1f);
        Assert.Equal("Light_Match", anim.AnimationName);
        // The count reads 0 as soon as the light starts. With none left, the press below does
        // nothing.
        Assert.Equal("0", Text("MatchCount"));
        Assert.Equal("0", LocalDataManager.GetMatch());
        Event("Light_Match");
        Assert.Equal("Lighting", s.matchAnimation.AnimationName);
        Event("Sound_Match");
        Assert.True(Playing("Survivor_Match_Use"));
        Event("End");
        Assert.Equal("Stand_Light", anim.AnimationName);
        Hold(KeyCode.D, 1f);
        Assert.Equal("Walk_Light", anim.AnimationName);
        Assert.Equal(1f, X, 1);
        Let(KeyCode.D);
        Assert.Equal("Stand_Light", anim.AnimationName);
        // When the match burns out, the lit stand drops back to plain Stand.
        Play.Event(s.matchAnimation, "End");
        Assert.Equal("Lighting_Default", s.matchAnimation.AnimationName);
        Assert.Equal("Stand", anim.AnimationName);
        Let(KeyCode.Z);

        Hold(KeyCode.Z, 0.1f);
        Assert.Equal("Stand", anim.AnimationName);
        Assert.Equal(0, Data.GetMatch());
    }

    [Fact]
    public void FallingLandsOnGroundOrABoxAndAHardLandingKills()
    {
        Rigidbody2D body = s.GetComponent<Rigidbody2D>();
        Hold(KeyCode.D, 0.1f);
        // A downward speed alone is enough to switch to Fall.
        body.velocity = new Vector2(0, -3);
        Engine.Frame();
        Assert.Equal("Fall", anim.AnimationName);
        Let(KeyCode.D);
        Hold(KeyCode.D, 0.1f);
        body.velocity = new Vector2(0, 0);
        Play.Hit(s, "Land", 3f);
        Assert.Equal("Land", anim.AnimationName);
        Assert.True(Playing("Survivor_Landing"));
        Event("End");
        Assert.Equal("Stand", anim.AnimationName);
        Let(KeyCode.D);
        Hold(KeyCode.D, 0.1f);
        body.velocity = new Vector2(0, -3);
        Engine.Frame();
        body.velocity = new Vector2(0, 0);
        Play.Hit(s, "Land", 3f);
        // D held through the landing turns the end of Land into Walk.
        Event("End");
        Assert.Equal("Walk", anim.AnimationName);
        Let(KeyCode.D);

        body.velocity = new Vector2(0, -3);
        Engine.Frame();
        body.velocity = new Vector2(0, 0);
        // A box top counts as a landing surface.
        Play.Hit(s, "Box_Middle", 3f);
        Event("End");
        Assert.Equal("Stand", anim.AnimationName);
        WalkInto("Box_High_Trigger");
        Hold(KeyCode.W, 0.1f);
        // From on top of the middle box, the high box is only a low climb.
        Assert.Equal("Climb_Low", anim.AnimationName);
        Event("End");
        Let(KeyCode.W);

        body.velocity = new Vector2(0, -12);
        Engine.Frame();
        // After a -12 fall, a hit with 11 kills instead of landing.
        Play.Hit(s, "Land", 11f);
        Assert.Equal("Die", anim.AnimationName);
    }
}
