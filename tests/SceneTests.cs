/*
 * Each test sets the saved progress through Data, loads a scene by its Context name, and advances
 * simulated time with Engine.Run or Engine.Frame. Scene objects are reached with Play.Find, and
 * sound and animation state are checked with Playing and Animation. Two tests change the
 * appearType of the StartPoint in the Stage_1_2 prefab from Resources, and later scene loads pick
 * up that change. They restore Left in finally so other tests start from the same state.
 */
using System.Linq;
using Host;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The screens from the chapter select to a cleared stage, loaded as the program loads them.</summary>
public class SceneTests : SceneTest
{
    [Fact]
    public void ChapterImagesAndClearMarksFollowTheClearCount()
    {
        // For each clear count: chapter 2 opens at 1, chapter 3 opens at 2, and clear mark i shows
        // once count is at least i. For example, count 2 opens both chapters and shows marks 1 and
        // 2.
        for (int count = 0; count <= 3; count++)
        {
            Data.SetClearChapter(count);
            SceneManager.LoadScene(Context.SCENE_CHAPTER);
            ChapterScene scene = Play.Find<ChapterScene>();
            Assert.Equal(count >= 1 ? "Chapter_2_Open" : "Chapter_2_Lock", scene.image_chapter_2.sprite.name);
            Assert.Equal(count >= 2 ? "Chapter_3_Open" : "Chapter_3_Lock", scene.image_chapter_3.sprite.name);
            Assert.Equal(new[] { count >= 1, count >= 2, count >= 3 },
                new[] { scene.clear_chapter_1, scene.clear_chapter_2, scene.clear_chapter_3 }.Select(g => g.activeSelf));
        }
    }

    [Fact]
    public void ChapterOneAsksThenCancelClosesAndStartLoadsStageOne()
    {
        // The saved stage 2-4 must survive a cancel and be replaced only when the player confirms.
        Data.SetContinueStage(2, 4);
        SceneManager.LoadScene(Context.SCENE_CHAPTER);
        Singleton<SoundManager>.Instance.PlayBGSound("BGM_MainTheme_2");
        ChapterScene scene = Play.Find<ChapterScene>();
        scene.GoChapter1();
        Assert.Equal("BUTTON_2", Play.Find<ButtonPopup>().name);
        // Button2 cancels, closing the popup and leaving the continue stage as it was.
        Play.Find<ButtonPopup>().Button2();
        Assert.Null(Play.Find<ButtonPopup>());
        Assert.Equal("Stage_2_4", Data.GetContinueStage());

        scene.GoChapter1();
        Play.Find<ButtonPopup>().Button1();
        Assert.Equal("Stage_1_1", Data.GetContinueStage());
        // Confirming stops the chapter music, plays the start sound, and loads the game scene
        // after a one-second run.
        Assert.False(Playing("BGM_MainTheme_2"));
        Assert.True(Playing("UI_StartGame"));
        Engine.Run(1f);
        Assert.Equal(Context.SCENE_GAME, Engine.activeScene);
    }

    [Fact]
    public void LaterChaptersShowTheFreeVersionNoticeThenTheStorePage()
    {
        SceneManager.LoadScene(Context.SCENE_CHAPTER);
        Play.Find<ChapterScene>().GoChapter3();
        // The notice is a message popup. It does nothing for 1.9 s, then by 2.1 s it has closed
        // and opened exactly one store URL.
        Assert.Equal("The free version can play up to chapter 1.", PopupText());
        Engine.Run(1.9f);
        Assert.Empty(Engine.openedURLs);
        Engine.Run(0.2f);
        Assert.Null(Play.Find<MessagePopup>());
        Assert.StartsWith("market://details?id=", Engine.openedURLs.Single());
        // The store id in the URL is not the app's own identifier.
        Assert.NotEqual("market://details?id=" + Application.identifier, Engine.openedURLs.Single());
    }

    [Fact]
    public void BackToTitleLoadsTheTitleScene()
    {
        SceneManager.LoadScene(Context.SCENE_CHAPTER);
        Engine.Run(1f);
        Play.Find<ChapterScene>().BackToTitle();
        Engine.Run(1f);
        Assert.Equal(Context.SCENE_TITLE, Engine.activeScene);
        Assert.Null(Play.Find<ChapterScene>());
    }

    [Fact]
    public void GameSceneLoadsTheStageAndCharacterShowsPreloadingThenTheSurvivorWalksIn()
    {
        Data.SetContinueStage(1, 1);
        SceneManager.LoadScene(Context.SCENE_GAME);
        Transform map = GameObject.Find("Map").transform;
        // Loading the game scene places the continue stage and then the Character under Map, in
        // that order.
        Assert.Equal(new[] { "Stage_1_1", "Character" }, map.Cast<Transform>().Select(t => t.name));
        Image preloading = GameObject.Find("PreLoading").GetComponent<Image>();
        // The preloading image receives its chapter sprite only after one frame.
        Engine.Frame();
        Assert.Equal("Chapter_1", preloading.sprite.name);
        Survivor survivor = Play.Find<Survivor>();
        Assert.Equal(-1f, survivor.transform.localPosition.x, 3);
        Assert.Equal("Walk", Animation(survivor));

        // The survivor stays at x -1 while preloading shows. By 7.5 s preloading has gone and the
        // forest music plays, and by 9 s the survivor has walked to x 0 and stands.
        Engine.Run(6.5f);
        Assert.True(preloading.gameObject.activeSelf);
        Assert.Equal(-1f, survivor.transform.localPosition.x, 3);
        Engine.Run(1f);
        Assert.False(preloading.gameObject.activeSelf);
        Assert.True(Playing("BGM_Forest"));
        Engine.Run(1.5f);
        Assert.Equal(0f, survivor.transform.localPosition.x, 1);
        Assert.Equal("Stand", Animation(survivor));
        survivor.Move(Context.ACTION_MOVE_RIGHT);
        Assert.Equal("Walk", Animation(survivor));
    }

    [Fact]
    public void AppearTypesPlaceTheSurvivor()
    {
        StartPoint start = Resources.Load<GameObject>("Stage_1_2").GetComponentInChildren<StartPoint>();
        try
        {
            // Each case gives the expected start position and facing. Right starts at x 1 facing
            // left, Door at the origin facing right, Drop at y 1 facing right.
            foreach (var (type, x, y, facesRight) in new[] { (Context.AppearType.Right, 1f, 0f, false), (Context.AppearType.Door, 0f, 0f, true), (Context.AppearType.Drop, 0f, 1f, true) })
            {
                start.appearType = type;
                Data.SetContinueStage(1, 2);
                SceneManager.LoadScene(Context.SCENE_GAME);
                Survivor survivor = Play.Find<Survivor>();
                Assert.Equal(new Vector3(x, y, 0), survivor.transform.localPosition);
                // Facing is read from where the rotation sends the right vector, so a flipped
                // survivor gives a negative x.
                Assert.Equal(facesRight, (survivor.transform.rotation * Vector3.right).x > 0);
                Assert.Equal(Vector3.zero, GameObject.Find("Main Camera").transform.localPosition);
            }
            // The last case is Drop. After 3 s the survivor is still at y 1, because time alone
            // does not land it.
            Engine.Run(3f);
            Assert.Equal(new Vector3(0, 1, 0), Play.Find<Survivor>().transform.localPosition);
        }
        finally { start.appearType = Context.AppearType.Left; }
    }

    [Fact]
    public void DoorAndDropStartsGiveControl()
    {
        StartPoint start = Resources.Load<GameObject>("Stage_1_2").GetComponentInChildren<StartPoint>();
        try
        {
            start.appearType = Context.AppearType.Door;
            // A Door start hands over control at once: the survivor stands and can walk straight
            // away.
            Survivor survivor = StartStage(1, 2);
            Assert.Equal("Stand", Animation(survivor));
            survivor.Move(Context.ACTION_MOVE_RIGHT);
            Assert.Equal("Walk", Animation(survivor));

            start.appearType = Context.AppearType.Drop;
            survivor = StartStage(1, 2);
            Assert.Equal("Fall", Animation(survivor));
            // A Drop start stays in Fall until a Land hit and the animation's End event, and only
            // then stands and accepts movement.
            Play.Hit(survivor, "Land", 3f);
            Play.Event(survivor.GetComponent<SkeletonAnimation>(), "End");
            Assert.Equal("Stand", Animation(survivor));
            survivor.Move(Context.ACTION_MOVE_RIGHT);
            Assert.Equal("Walk", Animation(survivor));
        }
        finally { start.appearType = Context.AppearType.Left; }
    }
}
