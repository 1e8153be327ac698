// VideoAdの支持
using Callerel;
using System;
using UnityEngine;
using DG.Tweening;
public class VideoAdManager : MonoBehaviour
{
    //動画広告の再生成功の際に呼ばれる
    private System.Action saveOnCloseAdAction;
    //動画再生がスキップされた場合に呼ばれる
    private System.Action saveSkipAction;
    //動画再生が失敗した場合に呼ばれる
    private System.Action saveFailedAction;

    private static VideoAdManager mInstance;
    /// <summary>
    /// Lazily creates a persistent GameObject on first access. Its Start then initializes both ad
    /// networks, so neither is initialized until something first touches Instance.
    /// </summary>
    public static VideoAdManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject go = new GameObject("VideoAdManager");
                mInstance = go.AddComponent<VideoAdManager>();
                DontDestroyOnLoad(go);
            }
            return mInstance;
        }
    }

    private void Start()
    {
        UnityAdsManager.Instance.InitializeAds();
        AdfurikunMovieRewardUtility.instance.initializeMovieReward();
    }

    void Update()
    {

    }

    public bool isReadyPlayMovie()
    {
        bool isReady = false;

        // The network chosen by CallerelManager only sets which source is tried first, and NONE is
        // treated as ADFURIKUN. The result is true if either source has a video ready.
        int networkType = CallerelManager.Instance.GetAdNetwork(AdType.VIDEO);
        //データ取れず
        if(networkType == (int)AdNetwork.NONE)
        {
            networkType = (int)AdNetwork.ADFURIKUN;
        }
        //動画確認
        if(networkType == (int)AdNetwork.ADFURIKUN)
        {
            if (AdfurikunMovieRewardUtility.instance.isPreparedMovieReward()) //adfu
            {
                return true;
            }
            else if (UnityAdsManager.Instance.UnityAdsCanPlay()) //UnityAds
            {
                return true;
            }
        }
        else
        {
            if (UnityAdsManager.Instance.UnityAdsCanPlay()) //UnityAds
            {
                return true;
            }
            else if (AdfurikunMovieRewardUtility.instance.isPreparedMovieReward()) //adfu
            {
                return true;
            }
        }
        return isReady;
    }

    public void playMovie(string placementId, Action finish, Action skip = null, Action failed = null)
    {
        // Uses the same ordering as isReadyPlayMovie: the preferred network is tried, then the
        // other. If neither is ready, only a log line is written and none of finish, skip or
        // failed is called.
        int networkType = CallerelManager.Instance.GetAdNetwork(AdType.VIDEO);
        //データ取れず
        if(networkType == (int)AdNetwork.NONE)
        {
            networkType = (int)AdNetwork.ADFURIKUN;
        }
        //動画を開始
        if (networkType == (int)AdNetwork.ADFURIKUN) {
            if (AdfurikunMovieRewardUtility.instance.isPreparedMovieReward())//adfu
            {
                Debug.Log("動画広告チェック：アドフリくん：開始");
                // The Adfurikun utility reports back through onCloseAd and onFailedPlaying, so the
                // caller's actions wait in fields until then. The handlers are assigned with =, so
                // each play replaces the previous registration instead of stacking.
                saveOnCloseAdAction = finish;
                saveSkipAction = skip;
                saveFailedAction = failed;
                AdfurikunMovieRewardUtility.instance.onCloseAd = this.onCloseAd;
                AdfurikunMovieRewardUtility.instance.onFailedPlaying = onFailedPlaying;
                AdfurikunMovieRewardUtility.instance.playMovieReward();
            }
            else
            {
                Debug.Log("動画広告チェック：アドフリくん：未準備");
                if (UnityAdsManager.Instance.UnityAdsCanPlay())//UnityAds
                {
                    // Using += on a null delegate yields just the logging lambda, so the Unity Ads
                    // path always receives non-null skip and failed callbacks.
                    if (skip == null)
                    {
                        skip += () => {
                            Debug.Log("動画広告チェック：UnityAds：skip渡し");
                        };
                    }
                    if (failed == null)
                    {
                        failed += () => {
                            Debug.Log("動画広告チェック：UnityAds：failed渡し");
                        };
                    }
                    UnityAdsManager.Instance.ShowRewardedVideo("rewardedVideo", finish, skip, failed);
                }
                else
                {
                    Debug.Log("動画広告チェック：UnityAds：未準備");
                }
            }

        }
        else
        {
            if (UnityAdsManager.Instance.UnityAdsCanPlay())//UnityAds
            {
                if (skip == null)
                {
                    skip += () => {
                        Debug.Log("動画広告チェック：UnityAds：skip渡し");
                    };
                }
                if (failed == null)
                {
                    failed += () => {
                        Debug.Log("動画広告チェック：UnityAds：failed渡し");
                    };
                }
                // The Unity Ads path invokes the callbacks directly from its result callback,
                // without the fields used for Adfurikun.
                UnityAdsManager.Instance.ShowRewardedVideo("rewardedVideo", finish, skip, failed);
            }
            else
            {
                Debug.Log("動画広告チェック：UnityAds：未準備");
                if (AdfurikunMovieRewardUtility.instance.isPreparedMovieReward())//adfu
                {
                    Debug.Log("動画広告チェック：アドフリくん：開始");
                    saveOnCloseAdAction = finish;
                    saveSkipAction = skip;
                    saveFailedAction = failed;
                    AdfurikunMovieRewardUtility.instance.onCloseAd = this.onCloseAd;
                    AdfurikunMovieRewardUtility.instance.onFailedPlaying = onFailedPlaying;
                    AdfurikunMovieRewardUtility.instance.playMovieReward();
                }
                else
                {
                    Debug.Log("動画広告チェック：アドフリくん：未準備");
                }
            }
        }
    }
    //ビデオ広告終了
    private void onCloseAd(string appId, string adnetworkKey)
    {
        // The finish action runs 0.25 s later through a DOTween delayed call that ignores time
        // scale. It is then cleared so a repeated close event does not run it twice.
        if (saveOnCloseAdAction != null)
        {
            DOVirtual.DelayedCall(0.25f, delegate {
                Debug.Log("動画広告チェック：アドフリくん：終了");
                saveOnCloseAdAction();
                saveOnCloseAdAction = null;
            }, true);
        }
    }
    private void onSkipAd(string appId, string adnetworkKey)
    {
        // Same run-once pattern for the skip action.
        if (saveSkipAction != null)
        {
            saveSkipAction();
            saveSkipAction = null;
        }
    }
    private void onFailedPlaying(string appId, string adnetworkKey)
    {
        // Runs the failed action at most once per play by clearing it after the call; the stored
        // finish action is left as it was.
        if (saveFailedAction != null)
        {
            saveFailedAction();
            saveFailedAction = null;
        }
    }
}
