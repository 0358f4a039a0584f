/*
 * Scene base class whose coroutines load a scene in the background and hold it back from
 * activating until it is ready. One overload also waits for a fade-out first.
 */
using UnityEngine;
using System.Collections;

public class DefaultScene : Context {

    [HideInInspector] public SoundManager soundMgr;

    public IEnumerator ChangeScene(string scene)
    {
        // If the call returns null, the coroutine ends without switching scenes.
        AsyncOperation async = Application.LoadLevelAsync(scene);
        if (async == null) yield break;
        async.allowSceneActivation = false;
        while (async.progress < 0.9f) yield return 0;
        async.allowSceneActivation = true;
        yield return async;
    }

    public IEnumerator ChangeScene(string scene, Fade fade)
    {
        AsyncOperation async = Application.LoadLevelAsync(scene);
        if (async == null) yield break;
        async.allowSceneActivation = false;
        while (async.progress < 0.9f) yield return 0;
        // Activation waits for the whole fade-out, so the new scene appears only after the screen
        // has faded.
        yield return StartCoroutine(fade.FadeOut());
        async.allowSceneActivation = true;
        yield return async;
    }
}
