// The start: plays the engine's part (frames, key presses, contacts, animation events) and a
// player's (the clicks a button would make), printing one line per step.
using System;
using Host;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    static void Step(string line) { Console.WriteLine("> " + line); }

    /// <summary>
    /// Reads whichever active object named "Text" the lookup meets first, so it relies on the open
    /// popup's label being the only active object with that name.
    /// </summary>
    static string PopupText() { return GameObject.Find("Text").GetComponent<Text>().text; }

    static void Main()
    {
        Assets.Register();
        using Lobby lobby = new Lobby();

        NetManager net = Singleton<NetManager>.Instance;
        net.lobbyHost = "127.0.0.1";
        net.Req_Connect();
        // Polls up to 100 times at 50 ms, about 5 s, for the login to give a user key. On timeout
        // the run goes on and the step prints an empty key.
        for (int i = 0; i < 100 && net.GetUserKey() == null; i++) System.Threading.Thread.Sleep(50);
        Step("lobby login: user key " + net.GetUserKey() + ", name " + net.GetUserName());

        SceneManager.LoadScene(Context.SCENE_CHAPTER);
        Engine.Run(1f);
        ChapterScene chapter = Play.Find<ChapterScene>();
        Step("scene " + Engine.activeScene + ": chapter 2 shows " + chapter.image_chapter_2.sprite.name
             + ", chapter 3 shows " + chapter.image_chapter_3.sprite.name);

        chapter.GoChapter2();
        Step("chapter 2: popup says \"" + PopupText() + "\"");
        Engine.Run(2.2f);
        Step("store page opened: " + string.Join(", ", Engine.openedURLs));

        chapter.GoChapter1();
        Step("chapter 1: popup says \"" + PopupText().Replace("\n", " ") + "\"");
        Play.Find<ButtonPopup>().Button1();
        Engine.Run(2f);
        Step("scene " + Engine.activeScene + ": stage " + Singleton<GameData>.Instance.GetContinueStage()
             + ", preloading image " + GameObject.Find("PreLoading").GetComponent<Image>().sprite.name);

        // GameScene.Start waits out the preloading time and the fade before StartStage, so the
        // survivor is looked up only after this longer run.
        Engine.Run(8f);
        Survivor survivor = Play.Find<Survivor>();
        SkeletonAnimation body = survivor.GetComponent<SkeletonAnimation>();
        Step("survivor appeared at " + survivor.transform.localPosition + ", playing " + body.AnimationName);

        Engine.Press(KeyCode.RightArrow);
        Engine.Run(1f);
        Step("right arrow held 1 s: survivor at " + survivor.transform.localPosition + ", playing " + body.AnimationName);
        Engine.Release(KeyCode.RightArrow);
        // One frame lets the release be seen before the animation is read.
        Engine.Frame();
        Step("released: playing " + body.AnimationName);

        Play.Touch(survivor, "MatchBox");
        Step("match box reached: popup says \"" + PopupText().Replace("\n", " ") + "\"");
        // No CompleteNextView call precedes this, so any ad shown here reports Failed, and
        // AdFinished pays a single match and opens the failed-ads message.
        Play.Find<ButtonPopup>().Button1();
        Step("watch ad: popup says \"" + PopupText() + "\"");
        Engine.Run(2.2f);
        Step("match count shown: " + GameObject.Find("MatchCount").GetComponent<Text>().text);

        Play.Touch(survivor, "SignPost");
        Step("sign post reached: stage moves on to " + Singleton<GameData>.Instance.GetContinueStage()
             + ", survivor playing " + body.AnimationName);
        ButtonPopup review = Play.Find<ButtonPopup>();
        // GameScene.Clear opens the review popup only when the stage has no ending and GameData
        // asks for it, so the popup may be absent here.
        if (review != null)
        {
            Step("review popup says \"" + PopupText().Replace("\n", " ") + "\"");
            review.Button2();
        }
        Engine.Run(2f);
        Transform map = GameObject.Find("Map").transform;
        Step("scene " + Engine.activeScene + " loaded with " + map.GetChild(0).name);
        Application.Quit();
    }
}
