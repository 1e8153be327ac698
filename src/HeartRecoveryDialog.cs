/*
 * Offers a full heart recovery in return for watching a rewarded video. A five-step countdown
 * swaps a random TV sprite each second and starts the video when it reaches zero. Yes starts it at
 * once, and No and Close destroy the dialog. The video's finish, skip and fail callbacks all
 * restore the game BGM, clear the reward flag and destroy the dialog. Only the finish callback
 * grants the fragment diamond count and full HP.
 */
using System;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using System.Collections.Generic;

public class HeartRecoveryDialog : MonoBehaviour {

    [SerializeField] SpriteAtlas _atlas = default;
    [SerializeField] int _count = 5;
    [SerializeField] Image _tvImage = default;
    [SerializeField] Text _countText = default;
    [SerializeField] Button _yesBtn = default;
    [SerializeField] Button _noBtn = default;
    [SerializeField] Button _btnClose = default;
    [SerializeField] RectTransform rtDialog = default;

    void Start() {
        // The list is indexed by _count from its start value down to 1, so it must hold at least
        // _count + 1 entries.
        List<int> randCharaNumbers = Common.GetRandNumbers(1, 8, 6);
        string name = "dialog_tv0" + randCharaNumbers[_count];
        Debug.Log(name);
        _tvImage.sprite = _atlas.GetSprite(name);

        // With _count 5, ticks at 1–4 s show 4, 3, 2 and 1 with new sprites, and the tick at 5 s
        // starts the video. Later ticks do nothing, and the timer ends when the object is
        // destroyed.
        Observable.Interval(TimeSpan.FromSeconds(1))
            .TakeUntilDestroy(this.gameObject)
            .Subscribe(_ => {
                _count--;
                if (_count >= 0) {
                    if (_count != 0) {
                        _countText.text = _count.ToString();
                        name = "dialog_tv0" + randCharaNumbers[_count];
                        Debug.Log(name);
                        _tvImage.sprite = _atlas.GetSprite(name);
                    } else {
                        ShowMovie();
                    }
                }
            });

        _yesBtn.onClick.AddListener(() => {
            ShowMovie();
        });

        _noBtn.onClick.AddListener(() => {
            Destroy(this.gameObject);
        });

        _btnClose.onClick.AddListener(() => {
            Destroy(this.gameObject);
        });

    }

    // Update is called once per frame
    void Update () {
		
	}

    void ShowMovie(){
        // If no video is ready, nothing happens and the dialog stays open.
        if (VideoAdManager.Instance.isReadyPlayMovie()) {
            // The flag stays set until one of the three callbacks clears it.
            GameManager.Instance._showingMovieReward = true;
            VideoAdManager.Instance.playMovie("rewardedVideo", () => {
                Debug.Log("FINISH");
                AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
                GameManager.Instance._showingMovieReward = false;
                Common.sendUnityAnalyze("movieHPRecovery", null);
                MovieAdsManager.Instance.AddFragmentDiamondCount();
                GameManager.Instance.SetHPFullRecovery();
                Destroy(this.gameObject);
            }, () => {
                AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
                GameManager.Instance._showingMovieReward = false;
                Debug.Log("SKIP");
                Destroy(this.gameObject);
            }, () => {
                AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
                GameManager.Instance._showingMovieReward = false;
                Debug.Log("FAILED");
                Destroy(this.gameObject);
            });
        }
	}

    void startAnimation() {
        float duration = 0.25f;

        rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
        rtDialog.DOMoveY(0, duration).SetEase(Ease.OutCirc);
        this.GetComponent<CanvasGroup>().DOFade(1, 0.25f);
    }

    public void endAnimation(Action action = null) {
        var g = this.GetComponent<CanvasGroup>();
        g.DOFade(0, 0.25f)
            .OnComplete(() => {
                if (action != null) action();
            });
    }

    void OnEnable() {
        startAnimation();
    }

    void OnDisable() {
        endAnimation();
    }
}
