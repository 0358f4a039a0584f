// Stand-in for the ad service: it shows nothing here and reports a failed view. Only a test's own
// call to CompleteNextView makes the next view report as completed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool completeNext;

        public static void CompleteNextView() { completeNext = true; }

        public static void Show(ShowOptions options)
        {
            ShowResult result = completeNext ? ShowResult.Finished : ShowResult.Failed;
            completeNext = false;
            options?.resultCallback?.Invoke(result);
        }
    }
}
