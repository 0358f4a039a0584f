// Stand-in for what the Unity editor holds: the scenes "Chapter", "Game" and "Title" and the
// prefabs the scripts load, built in code with only the objects, components, tags and field links
// that the scripts look up, and blank placeholder sprites, fonts and sound clips for the names the
// code loads. No game logic lives here.
using System;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Assets
    {
        static bool registered;

        static readonly string[] Sounds =
        {
            "Effect_Column_Breakdown", "Effect_Door", "Effect_DoorControl", "Effect_Elevator", "Effect_Elevator_Light",
            "Effect_Lever", "Effect_SignPost", "Effect_Switch", "Effect_Trap_Catch", "Effect_Trap_Move",
            "Survivor_Box_Climb", "Survivor_Box_Move", "Survivor_Die", "Survivor_Hide_Breathin", "Survivor_Hide_Breathout",
            "Survivor_Hide_HeartBeat", "Survivor_Hold", "Survivor_Landing", "Survivor_Match_Use", "Survivor_Step_Foot",
            "Survivor_Step_Ladder", "UI_Popup", "UI_StartGame", "UI_Touch",
            "BGM_MainTheme_1", "BGM_MainTheme_2", "BGM_MainTheme_3", "BGM_Forest", "BGM_Home", "BGM_Cabin",
            "BGM_Cemetery", "BGM_Town", "BGM_ShoppingMall", "BGM_Hospital", "BGM_Subway", "BGM_Valley"
        };

        static readonly string[] Buttons =
        {
            "Cancle_E", "Cancle_K", "Continue_E", "Continue_K", "Dump_E", "Dump_K", "Exit_E", "Exit_K", "Play_K",
            "Replay_E", "Replay_K", "Start_E", "Start_K", "Title_E", "Title_K", "Watch_E", "Watch_K", "Write_E", "Write_K"
        };

        // The stage names GameData can give: chapters of 3, 5 and 8 stages, and 4_1 after the last one.
        static readonly int[] StagesPerChapter = { 3, 5, 8, 1 };

        /// <summary>Registers every scene and asset once.</summary>
        public static void Register()
        {
            if (registered) return;
            registered = true;
            foreach (string s in Sounds) Engine.RegisterAsset("Sound/" + s, () => new AudioClip(s, 1f));
            foreach (string b in Buttons) Engine.RegisterAsset("PopupBtn/Btn_" + b, () => new Sprite(b, 180, 64));
            foreach (string p in new[] { "Chapter_1", "Chapter_2", "Chapter_3", "Default" })
                Engine.RegisterAsset("PreLoading/" + p, () => new Sprite(p, 1280, 720));
            Engine.RegisterAsset("Cover", () => Obj("Cover").AddComponent<Image>().gameObject);
            Engine.RegisterAsset("ButtonPopup", ButtonPopupPrefab);
            Engine.RegisterAsset("MessagePopup", MessagePopupPrefab);
            Engine.RegisterAsset("Character", Character);
            foreach (string e in new[] { "Ending_1_3", "Ending_3_8" })
                Engine.RegisterAsset(e, () => Obj(e).AddComponent<Ending>().gameObject);
            for (int c = 1; c <= StagesPerChapter.Length; c++)
                for (int s = 1; s <= StagesPerChapter[c - 1]; s++)
                {
                    string name = "Stage_" + c + "_" + s;
                    Engine.RegisterAsset(name, () => Stage(name));
                }
            Engine.RegisterScene(Context.SCENE_TITLE, () => Obj("Main Camera"));
            Engine.RegisterScene(Context.SCENE_CHAPTER, ChapterScene);
            Engine.RegisterScene(Context.SCENE_GAME, GameScene);
        }

        public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, string tag = null)
        {
            GameObject g = new GameObject(name);
            if (parent != null) g.transform.SetParent(parent);
            g.transform.localPosition = new Vector3(x, y, 0);
            if (tag != null) g.tag = tag;
            return g;
        }

        static T Add<T>(string name, Transform parent, float x = 0, float y = 0, string tag = null) where T : Component
        {
            return Obj(name, parent, x, y, tag).AddComponent<T>();
        }

        // An obstacle is found by the trigger the survivor touches.
        static Obstacle Obstacle(GameObject g, Obstacle.ObstacleType type)
        {
            Obstacle o = g.AddComponent<Obstacle>();
            o.obstacleType = type;
            g.AddComponent<BoxCollider2D>().isTrigger = true;
            return o;
        }

        static Fade Fade(Transform canvas)
        {
            Fade fade = Add<Fade>("Fade", canvas);
            fade.image = Add<Image>("Image", fade.transform);
            return fade;
        }

        static GameObject ButtonPopupPrefab()
        {
            GameObject g = Obj("ButtonPopup");
            ButtonPopup p = g.AddComponent<ButtonPopup>();
            p.popupOpener = g.AddComponent<Animator>();
            p.openType = DefaultPopup.OpenType.None;
            p.EnglishFont = new Font("Font_E");
            p.KoreanFont = new Font("Font_K");
            p.text = Add<Text>("Text", g.transform);
            p.btn1 = Add<Image>("Button1", g.transform);
            p.btn2 = Add<Image>("Button2", g.transform);
            return g;
        }

        static GameObject MessagePopupPrefab()
        {
            GameObject g = Obj("MessagePopup");
            MessagePopup p = g.AddComponent<MessagePopup>();
            p.popupOpener = g.AddComponent<Animator>();
            p.openType = DefaultPopup.OpenType.None;
            p.EnglishFont = new Font("Font_E");
            p.KoreanFont = new Font("Font_K");
            p.text = Add<Text>("Text", g.transform);
            return g;
        }

        static GameObject Character()
        {
            GameObject g = Obj("Character");
            g.AddComponent<SkeletonAnimation>();
            g.AddComponent<Rigidbody2D>();
            Survivor s = g.AddComponent<Survivor>();
            s.WalkSpd = 1f; s.HideSpd = 0.5f; s.PushSpd = 0.5f; s.PullSpd = 0.5f; s.CrawlSpd = 0.5f; s.LadderSpd = 1f;
            Add<PolygonCollider2D>("SurvivorBody", g.transform, tag: "Survivor");
            s.holdPoint = Obj("HoldPoint", g.transform, -0.3f, 0.5f);
            s.matchAnimation = Add<SkeletonAnimation>("Match", g.transform);
            return g;
        }

        static Box Box(string name, Transform stage, float x, int height, Box.ClimbType climb, HoldObject.PushType push)
        {
            GameObject root = Obj(name, stage, x, 0, "Box");
            Rigidbody2D body = root.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            GameObject trigger = Obj(name + "_Trigger", root.transform);
            Obstacle(trigger, global::Obstacle.ObstacleType.Box);
            Box box = trigger.AddComponent<Box>();
            box.climbHeight = height; box.climbType = climb; box.pushType = push;
            box.main = root; box.rigidBody = body;
            return box;
        }

        static Trap Trap(string name, Transform stage, float x, Trap.TrapType type)
        {
            GameObject g = Obj(name, stage, x, 0, "Trap");
            Obstacle(g, global::Obstacle.ObstacleType.Trap);
            Trap t = g.AddComponent<Trap>();
            t.animation = g.AddComponent<SkeletonAnimation>();
            t.collider = g.AddComponent<PolygonCollider2D>();
            t.trapType = type;
            t.lockState = global::Trap.LockState.Unlock;
            t.main = g;
            t.rigidBody = g.AddComponent<Rigidbody2D>();
            t.rigidBody.bodyType = RigidbodyType2D.Kinematic;
            return t;
        }

        static Zombie Zombie(string name, Transform stage, float x, Zombie.State state)
        {
            GameObject g = Obj(name, stage, x, 0, "Zombie");
            g.AddComponent<SkeletonAnimation>();
            g.AddComponent<Rigidbody2D>();
            Zombie z = g.AddComponent<Zombie>();
            z.state = state;
            z.RoamingRange = 2f; z.RestCycle = 2f; z.RestTime = 1f; z.DetectTime = 1f; z.Exceptionally = 0f;
            z.audio = g.AddComponent<AudioSource>();
            z.zombieSounds = new AudioClip[4];
            for (int i = 0; i < 4; i++) z.zombieSounds[i] = new AudioClip("Zombie_" + i, 1f);
            GameObject body = Obj("Body", g.transform);
            body.AddComponent<PolygonCollider2D>();
            Obstacle(body, state == global::Zombie.State.Lie ? global::Obstacle.ObstacleType.ZombieBody : global::Obstacle.ObstacleType.Zombie);
            GameObject range = Obj("Range", g.transform);
            z.range = range.AddComponent<Rigidbody2D>();
            range.AddComponent<BoxCollider2D>().isTrigger = true;
            if (state == global::Zombie.State.Lie)
            {
                GameObject lie = Obj("Lie", g.transform, 1.5f);
                Obstacle(lie, global::Obstacle.ObstacleType.ZombieLie);
            }
            return z;
        }

        /// <summary>One small stage holding each kind of level object once, along the x axis.</summary>
        static GameObject Stage(string name)
        {
            Transform stage = Obj(name).transform;
            Add<StartPoint>("StartPoint", stage).appearType = Context.AppearType.Left;
            Add<BoxCollider2D>("Land", stage, 15, -0.5f, "Land");
            Box("Box_Low", stage, 2, 1, global::Box.ClimbType.Climb, HoldObject.PushType.PushOnly);
            Box("Box_Middle", stage, 4, 2, global::Box.ClimbType.Climb, HoldObject.PushType.PushAndPull).main.AddComponent<BoxBody>();
            Box("Box_High", stage, 6, 3, global::Box.ClimbType.Climb, HoldObject.PushType.None);
            Box("Box_Crawl", stage, 8, 1, global::Box.ClimbType.Crawl, HoldObject.PushType.None);
            Obstacle(Obj("Crawl_End", stage, 9), global::Obstacle.ObstacleType.Crawl);
            Obstacle(Obj("Ladder", stage, 10), global::Obstacle.ObstacleType.Ladder);
            Obstacle(Obj("Ladder_Top", stage, 10, 3), global::Obstacle.ObstacleType.LadderTop);
            Obstacle(Obj("Ladder_Bottom", stage, 10), global::Obstacle.ObstacleType.Bottom);
            Add<BoxCollider2D>("Ladder_Edge", stage, 10, 3, "Edge");
            Trap("Trap", stage, 12, global::Trap.TrapType.LockAndUnlock);
            Trap("Trap_Moveable", stage, 13, global::Trap.TrapType.Moveable);

            Door door = Add<Door>("Door", stage, 16);
            door.animation = door.gameObject.AddComponent<SkeletonAnimation>();
            Lever sw = Lever("Switch", stage, 14, global::Lever.LeverType.Switch);
            sw.door = door;
            door.masterLever = Lever("Lever", stage, 15, global::Lever.LeverType.Lever);

            GameObject wall = Obj("SideWall", stage, 17);
            Obstacle(wall, global::Obstacle.ObstacleType.SideWall);
            SideWall side = wall.AddComponent<SideWall>();
            side.animation = wall.AddComponent<SkeletonAnimation>();
            side.sideTrigger = wall.GetComponent<BoxCollider2D>();

            GameObject lift = Obj("Elevator", stage, 19);
            Obstacle(lift, global::Obstacle.ObstacleType.Elevator);
            Elevator elevator = lift.AddComponent<Elevator>();
            elevator.animation = lift.AddComponent<SkeletonAnimation>();
            elevator.transform = lift.transform;
            elevator.floor = new[] { Obj("Floor_1", stage, 19, 0).transform, Obj("Floor_2", stage, 19, 3).transform };
            elevator.currentFloor = 1;

            GameObject matchBox = Obj("MatchBox", stage, 21);
            Obstacle(matchBox, global::Obstacle.ObstacleType.MatchBox);
            matchBox.AddComponent<MatchBox>().animation = matchBox.AddComponent<SkeletonAnimation>();

            Zombie("Zombie", stage, 24, global::Zombie.State.Rest);
            Zombie("Zombie_Lying", stage, 27, global::Zombie.State.Lie);

            GameObject post = Obj("SignPost", stage, 30);
            Obstacle(post, global::Obstacle.ObstacleType.SignPost);
            SignPost signPost = post.AddComponent<SignPost>();
            signPost.animation = post.AddComponent<SkeletonAnimation>();
            signPost.disappearType = Context.AppearType.Right;

            foreach (string area in new[] { "Area_Left", "Area_Right", "Area_Up", "Area_Down" })
                Add<BoxCollider2D>(area, stage, tag: "Camera").isTrigger = true;
            return stage.gameObject;
        }

        static Lever Lever(string name, Transform stage, float x, Lever.LeverType type)
        {
            GameObject g = Obj(name, stage, x);
            Obstacle(g, global::Obstacle.ObstacleType.Lever);
            Lever l = g.AddComponent<Lever>();
            l.animation = g.AddComponent<SkeletonAnimation>();
            l.leverType = type;
            return l;
        }

        static PopupManager Canvas(out Fade fade)
        {
            Transform canvas = Obj("Canvas").transform;
            fade = Fade(canvas);
            return Add<PopupManager>("PopupManager", canvas);
        }

        static void ChapterScene()
        {
            Obj("Main Camera");
            Add<ApplicationStateManager>("ApplicationState", null);
            ChapterScene scene = Obj("ChapterScene").AddComponent<ChapterScene>();
            scene.popupMgr = Canvas(out scene.fade);
            Transform canvas = scene.popupMgr.transform.parent;
            scene.image_chapter_2 = Add<Image>("Chapter_2", canvas);
            scene.image_chapter_3 = Add<Image>("Chapter_3", canvas);
            scene.sprite_chapter_2 = new[] { new Sprite("Chapter_2_Open", 400, 300), new Sprite("Chapter_2_Lock", 400, 300) };
            scene.sprite_chapter_3 = new[] { new Sprite("Chapter_3_Open", 400, 300), new Sprite("Chapter_3_Lock", 400, 300) };
            scene.clear_chapter_1 = Obj("Clear_1", canvas);
            scene.clear_chapter_2 = Obj("Clear_2", canvas);
            scene.clear_chapter_3 = Obj("Clear_3", canvas);
        }

        static void GameScene()
        {
            GameManager mgr = Add<GameManager>("Main Camera", null);
            mgr.map = Obj("Map");
            GameScene scene = Obj("GameScene").AddComponent<GameScene>();
            scene.gameMgr = mgr;
            scene.popupMgr = Canvas(out scene.fade);
            Transform canvas = scene.popupMgr.transform.parent;
            scene.preLoading = Add<Image>("PreLoading", canvas);
            scene.breatheGauge = Add<Image>("BreatheGauge", canvas);
            scene.matchCnt = Add<Text>("MatchCount", canvas);
            mgr.gameOver = Obj("GameOver", canvas);
            mgr.gameOver.SetActive(false);
            mgr.btnMgr = Obj("Direction", canvas).AddComponent<ButtonManager>();
            mgr.btnMgr.sprite = mgr.btnMgr.gameObject.AddComponent<Image>();
            mgr.btnMgr.buttons = new Sprite[5];
            string[] arrows = { "Left", "Right", "Up", "Down" };
            mgr.btnMgr.buttons[0] = new Sprite("Direction_None", 200, 200);
            for (int i = 0; i < 4; i++)
            {
                mgr.btnMgr.buttons[i + 1] = new Sprite("Direction_" + arrows[i], 200, 200);
                Add<ButtonArrow>(arrows[i], canvas).mgr = mgr;
            }
            foreach (string action in new[] { "Hold", "Hide", "Match" }) Add<ButtonAction>(action, canvas).mgr = mgr;
        }
    }
}
