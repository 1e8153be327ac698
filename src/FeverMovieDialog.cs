/*
 * Offers a rewarded video after a fever that grants the same coin amount again. Show resets the
 * dialog to the confirm panel and rebinds Yes to the new amount. Yes runs the ShowMovie delegate
 * built in Awake, which plays the ad and then switches to the complete or failed panel. The first
 * ad callback also grants the extra coins through GameManager. OnEnable slides the frame in, and
 * Close does nothing until that slide ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class FeverMovieDialog : MonoBehaviour
{
    [SerializeField]
    private bool isAnimaiton;
    private Action<int> ShowMovie;
    #region ui
    [SerializeField] private CanvasGroup frame = default;
    [SerializeField] private GameObject confirm = default;
    [SerializeField] private GameObject complete = default;
    [SerializeField] private GameObject failed = default;

    [SerializeField] private Text _txtTitle = default;
    [SerializeField] private Text _txtFeverMovie = default;
    [SerializeField] private Button _btnYes = default;
    [SerializeField] private Button _btnNo = default;

    [SerializeField] private Text _txtEndTitle = default;
    [SerializeField] private Text _txtEnd = default;
    [SerializeField] private Button _btnClose = default;

    [SerializeField] private Button background = default;
    #endregion

    #region animator
    [SerializeField] private Transform lightTrans = default;
    #endregion

    #region private
    #endregion

    #region public

    #region MonoBehaviour

    private void Awake()
    {
        _btnNo.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            Close();
        });
        _btnClose.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            Close();
        });

        _btnYes.SetScaleAnimation(gameObject);
        _btnNo.SetScaleAnimation(gameObject);
        _btnClose.SetScaleAnimation(gameObject);

        // Built once in Awake and reused by every Yes binding; the coin amount comes in from Show.
        // While the ad plays, GameManager's _showingMovieReward is true, and each of the three
        // callbacks clears it and restarts the cafe BGM.
        ShowMovie = (coin) =>
        {
            if (VideoAdManager.Instance.isReadyPlayMovie())
            {
                GameManager.Instance._showingMovieReward = true;
                // The first callback shows the complete panel and adds the coins as a local gift.
                // The second callback hides the whole dialog. The third callback shows the failed
                // panel.
                VideoAdManager.Instance.playMovie("rewardedVideo", () =>
                {
                    AudioManager.Instance.PlayBgm("sounds/bgms/bgm_cafe");
                    GameManager.Instance._showingMovieReward = false;
                    confirm.SetActive(false);
                    complete.SetActive(true);
                    _txtEnd.text = $"さらに{coin}コイン入手しました！";
                    GameManager.Instance.AddLocalGift(string.Empty, (int)LocalGiftItemID.Coin, coin, DateTimeServer.GetNowTimeStr(), (int)CallerelManager.PointGiveReason.MOVIE_REWARD, "Fever後の動画リワード");
                },
                () =>
                {
                    AudioManager.Instance.PlayBgm("sounds/bgms/bgm_cafe");
                    GameManager.Instance._showingMovieReward = false;
                    gameObject.SetActive(false);
                },
                () =>
                {
                    AudioManager.Instance.PlayBgm("sounds/bgms/bgm_cafe");
                    GameManager.Instance._showingMovieReward = false;
                    confirm.SetActive(false);
                    failed.SetActive(true);
                });
            }
            else
            {
                // When no ad is ready, this goes straight to the failed panel and leaves the flag
                // and the BGM untouched.
                confirm.SetActive(false);
                failed.SetActive(true);
            }
        };
    }

    private void OnEnable()
    {
        isAnimaiton = true;
        // The frame starts half a canvas height below and tweens to Y 0 in 0.25s. isAnimaiton
        // stays true until that tween completes.
        frame.transform.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
        frame.transform.DOMoveY(0, 0.25f).OnComplete(() => { isAnimaiton = false; }).SetEase(Ease.OutCirc);
    }
    #endregion

    /// <summary>
    /// フィーバー後々確認ダイアログ
    /// </summary>
    public void Show(int coin)
    {
        confirm.SetActive(true);
        complete.SetActive(false);
        failed.SetActive(false);

        gameObject.SetActive(true);
        // For example, a coin value of 50 gives "50コイン入手しました" and offers another 50.
        _txtTitle.text = $"{coin}コイン入手しました";
        _txtFeverMovie.text = $"動画広告を見て\nさらに{coin}コインを入手しますか？";

        // Clearing the listeners first leaves exactly one Yes listener, bound to the latest coin
        // value, however many times Show is called.
        _btnYes.onClick.RemoveAllListeners();
        _btnYes.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            ShowMovie.Invoke(coin);
        });
    }

    #region animator
    private void Update()
    {
        lightTrans.AddEulerAnglesZ(1);
    }
    #endregion

    #region private

    private void Close(Action compAct = null)
    {
        // Taps that land during the slide-in are ignored, so the dialog stays open and compAct
        // does not run.
        if (isAnimaiton) return;
        gameObject.SetActive(false);
        compAct?.Invoke();
    }
    #endregion

    #region public
    #endregion
    #region coroutine
    #endregion
    #endregion
}
