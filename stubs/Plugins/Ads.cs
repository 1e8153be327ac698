// Stand-in for the video ad SDKs: Unity Ads (UnityEngine.Advertisements) and Adfurikun (AdfurikunMovieRewardUtility).
// Once initialised an ad is ready; a shown video "plays" for VideoSeconds of unscaled engine time, then reports finished.
using System;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId)
        {
            isInitialized = true;
            Debug.Log("Unity Ads stand-in: initialised " + gameId);
        }

        /// <summary>
        /// Ready as soon as Initialize has been called in this stub, whereas Unity Ads reports
        /// ready only once an ad for the placement has loaded.
        /// </summary>
        public static bool IsReady() => isInitialized;

        public static void Show(string placementId, ShowOptions options)
        {
            bool ready = IsReady();
            Debug.Log("Unity Ads stand-in: show " + placementId + (ready ? "" : " (not ready)"));
            Stubs.Plugins.After(ready ? AdfurikunMovieRewardUtility.VideoSeconds : 0f,
                () => options?.resultCallback?.Invoke(ready ? ShowResult.Finished : ShowResult.Failed));
        }
    }
}

public class AdfurikunMovieRewardUtility
{
    internal const float VideoSeconds = 1f;
    const string AppId = "adfurikun-stand-in";

    static AdfurikunMovieRewardUtility current;
    public static AdfurikunMovieRewardUtility instance => current ??= new AdfurikunMovieRewardUtility();

    public Action<string, string> onCloseAd;
    public Action<string, string> onFailedPlaying;

    bool initialized;

    public void initializeMovieReward()
    {
        initialized = true;
        Debug.Log("Adfurikun stand-in: initialised");
    }

    public bool isPreparedMovieReward() => initialized;

    public void playMovieReward()
    {
        Debug.Log("Adfurikun stand-in: play" + (initialized ? "" : " (not prepared)"));
        if (initialized) Stubs.Plugins.After(VideoSeconds, () => onCloseAd?.Invoke(AppId, "stand-in"));
        else Stubs.Plugins.After(0f, () => onFailedPlaying?.Invoke(AppId, "none"));
    }
}
