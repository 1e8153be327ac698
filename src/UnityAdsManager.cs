// UnityAdsの管理クラス
using Callerel;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Networking;

public class UnityAdsManager : MonoBehaviour
{
    private static UnityAdsManager mInstance;
    /// <summary>
    /// Created on first access as a new GameObject kept across scene loads; later accesses return
    /// the same component.
    /// </summary>
    public static UnityAdsManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject go = new GameObject("UnityAdsManager");
                mInstance = go.AddComponent<UnityAdsManager>();
                DontDestroyOnLoad(go);
            }
            return mInstance;
        }
    }
    public void InitializeAds()
    {
        // Repeated calls do nothing once ads are initialized, and nothing happens on unsupported
        // platforms.
        if (!Advertisement.isSupported || Advertisement.isInitialized){
            Debug.Log("UniAd:Could not initialize ads :isSupported->" + Advertisement.isSupported + " isInit:->" + Advertisement.isInitialized);
            return;
        }
        Debug.Log("UniAd:Initialized!!");

        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
    }
    public bool UnityAdsCanPlay()
    {
        Debug.Log("isSupported :" + Advertisement.isSupported);
        Debug.Log("IsReady     :" + Advertisement.IsReady());
        // Both conditions are logged first and then combined, so the result is false on
        // unsupported platforms regardless of readiness.
        return Advertisement.isSupported && Advertisement.IsReady();
    }
    public void ShowRewardedVideo(string placementId, System.Action finish, System.Action skip = null, System.Action failed = null)
    {
        Debug.Log("動画広告チェック：UnityAds：確認");

        // When no ad is ready, the method returns without calling finish, skip or failed, so
        // callers receive no callback at all.
        if (!Advertisement.IsReady()) {
            return;
        }

        Debug.Log("動画広告チェック：UnityAds：開始");
        //ビデオを再生
        Advertisement.Show(placementId, new ShowOptions {
            resultCallback = result => {
                // The reported result selects which single callback runs.
                switch (result) {
                    case ShowResult.Finished:
                        Debug.Log("動画広告→終わり");
                        // finish is called without a null check, so callers must pass one; skip
                        // and failed are optional.
                        finish();
                        break;
                    case ShowResult.Skipped:
                        Debug.Log("動画広告→飛ばし");
                        if (skip != null) skip();
                        break;
                    case ShowResult.Failed:
                        Debug.Log("動画広告→失敗");
                        if (failed != null) failed();
                        break;
                }
                Debug.Log("動画とりあえず通りますUnityAds");
            }
        });
    }
}
