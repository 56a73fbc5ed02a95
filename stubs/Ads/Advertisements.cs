// Stand-in for the Unity Ads SDK: one video that becomes ready on a later frame after Initialize
// and again after each show; no network, every shown video plays to the end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        const float ShowDuration = 0.5f;

        static bool initialized;
        static bool ready;

        static Advertisement()
        {
            // A reset drops pending callbacks, so the next launch must initialize again.
            Engine.OnReset += () =>
            {
                initialized = false;
                ready = false;
            };
        }

        public static void Initialize(string gameId, bool testMode = false)
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            Debug.Log("Unity Ads: initialize " + gameId + (testMode ? " (test mode)" : string.Empty));
            Engine.Later(0f, () =>
            {
                ready = true;
            });
        }

        public static bool IsReady(string placementId)
        {
            return ready;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            Action<ShowResult> callback = options == null ? null : options.resultCallback;
            if (!ready)
            {
                Engine.Later(0f, () =>
                {
                    callback?.Invoke(ShowResult.Failed);
                });
                return;
            }
            ready = false;
            Debug.Log("Unity Ads: showing " + placementId);
            Engine.Later(ShowDuration, () =>
            {
                callback?.Invoke(ShowResult.Finished);
                Engine.Later(0f, () =>
                {
                    ready = true;
                });
            });
        }
    }
}
