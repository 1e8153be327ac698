/*
 * Shows the home help tips in one of two modes chosen by SetPagePoint. Mode 0 is a paged view with
 * page dots and arrows. Any other value is a single view with its own message. Update re-runs
 * SetPagePoint after each primary button release so the dots, arrows, close button and message
 * follow the current page. Start also starts an endless looping demo of tapping to fill power
 * icons. OnDisable stops that demo and, early in the tutorial, advances the tutorial group and
 * opens the start-dash dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;

public class HomeHelpDialog : MonoBehaviour {

    [SerializeField] TurnPage _tips = default;
    [SerializeField] Image _imgMask = default;
    [SerializeField] Image _imgMask2 = default;
    [SerializeField] GameObject _pagePoints = default;
    [SerializeField] Button _btnPageRight = default;
    [SerializeField] Button _btnPageLeft = default;
    [SerializeField] Button _btnClose = default;
    [SerializeField] Text _txtMessage = default;
    [SerializeField] RectTransform rtDialog = default;


    /// <summary>
    /// Defaults to 0 until SetPagePoint stores a value; SetPagePoint itself defaults to 1.
    /// </summary>
    public int dialogType;

    void Start() {
        _btnClose.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            // チュートリアル
            if (GameManager.Instance.GetFinishedGroupTutorial() == 12) {
                NotificationCenter.DefaultCenter.PostNotification(this, "TutorialFinishBonusDialogOpen");
            }
            this.gameObject.SetActive(false);
        });

        _btnPageRight.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            _tips.Next();
        });

        _btnPageLeft.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            _tips.Back();
        });

        // tip2の説明アニメーション
        Image[] power = _tips.transform.Find("imgTip2/Power").GetComponentsInChildren<Image>();
        // Each power image is paired with the gauge image at the same index, so Gauge needs at
        // least as many images as Power, and each needs at least four.
        Image[] gauge = _tips.transform.Find("imgTip2/Gauge").GetComponentsInChildren<Image>();
        Transform finger = _tips.transform.Find("imgTip2/Finger").GetComponent<Transform>();
        Transform circle = _tips.transform.Find("imgTip2/imgTapCircle").GetComponent<Transform>();
        var atlas = Resources.Load<SpriteAtlas>("SpriteAtlas/home");
        Sprite powerOn = atlas.GetSprite("icon_power1");
        Sprite powerOff = atlas.GetSprite("icon_power2");
        Sprite gaugeOn = atlas.GetSprite("home_gauge01");
        Sprite gaugeOff = atlas.GetSprite("home_gauge02");
        int count = 0;
        // Ticks every second on unscaled time. Ticks with count 0–3 light power[count] and empty
        // gauge[count]. The tick with count 4 resets all icons and sets count back to 0, so one
        // cycle takes five seconds.
        DOVirtual.DelayedCall(1f, () => {
        
            if(count > 3)
            {
                for (int i = 0; i < power.Length; i++)
                {
                    power[i].sprite = powerOff;
                    gauge[i].sprite = gaugeOn;
                }
                count = 0;
            }
            else {
                // Turns the finger to 0 and shrinks it to 0.9, then grows the tap circle and snaps
                // it back to 0. After 0.5 s the finger returns to scale 1 at 12 degrees.
                DOTween.Sequence()
                    .Append(finger.DOLocalRotate(Vector3.zero, 0.05f))
                    .Join(finger.DOScale(0.9f, 0.05f)
                        .OnComplete(() => {
                            // タップサークル
                            circle.DOScale(1f, 0.25f)
                                .OnComplete(() => {
                                    circle.SetLocalScaleXY(0);
                                });
                            DOVirtual.DelayedCall(0.5f, () => {
                                finger.SetLocalScaleXY(1f);
                                finger.SetEulerAnglesZ(12);
                            }, true);
                            power[count].sprite = powerOn;
                            gauge[count].sprite = gaugeOff;
                            // count advances inside the completion callback, 0.05 s after the
                            // tick, not at the tick itself.
                            count++;
                        })
                    );
            }
        
        }, true).SetLoops(-1).SetId("HomeHelp");

        // Paired with the flag reset in OnDisable and OnDestroy. OnEnable sets it again when the
        // object is shown again.
        GameManager.Instance.setIsThereDialog(true);
    }

    /// <summary>
    /// Kill uses the "HomeHelp" id set on the loop, and the loop is created only in Start, so it
    /// does not start again on re-enable.
    /// </summary>
    void OnDisable() {
        GameManager.Instance.setIsThereDialog(false);

        if (_tips != null) {
            GameObject.Destroy(_tips.GetComponent<ObservableEventTrigger>());
            DOTween.Kill("HomeHelp");
        }
        // On the first close before tutorial group 3, this removes the block wait time, records
        // group 3 as finished, posts ShowStartDash and places the start-dash dialog under the
        // active canvas.
        if (GameManager.Instance.GetFinishedGroupTutorial() < 3) {
            // ドロシーのLIMEブロック待ち時間をなくす
            GameManager.Instance.SetGroupLimeBlockLatency(1, 1, 63);
            GameManager.Instance.SetFinishedGroupTutorial(3);
            NotificationCenter.DefaultCenter.PostNotification(this, "ShowStartDash");
            var startDialog = CommonDialogCreator.CreateDialog("StartDashStart");
            GameObject.Instantiate(startDialog, Common.GetActiveSceneCanvas().transform);
        }
        endAnimation();
    }

    public void SetPagePoint(int dType = 1) {
        dialogType = dType;

        Debug.Log("dialogType: " + dialogType);
        // Mode 0 shows the first mask, page dots and both arrows; any other mode shows the second
        // mask and hides the dots and arrows.
        if (dialogType == 0) {
            _imgMask.gameObject.SetActive(true);
            _imgMask2.gameObject.SetActive(false);
            _pagePoints.gameObject.SetActive(true);
            _btnPageLeft.gameObject.SetActive(true);
            _btnPageRight.gameObject.SetActive(true);
        } else {
            _imgMask.gameObject.SetActive(false);
            _imgMask2.gameObject.SetActive(true);
            _pagePoints.gameObject.SetActive(false);
            _btnPageLeft.gameObject.SetActive(false);
            _btnPageRight.gameObject.SetActive(false);
        }
        int currentPage = _tips.GetCurrentPage();
        // Every child of _tips needs a matching "imgPage" + i dot with an "imgCurrent" child. Page
        // numbers here start at 1.
        for (int i = 1; i <= _tips.transform.childCount; i++) {
            Image page = _pagePoints.transform.Find("imgPage" + i).GetComponent<Image>();
            Image current = page.transform.Find("imgCurrent").GetComponent<Image>();
            if (i == currentPage) {
                current.gameObject.SetActive(true);
            } else {
                current.gameObject.SetActive(false);
            }
        }

        // Close appears only on page 2 or in the single view, so the paged view must be read to
        // the end before it can be closed.
        if (currentPage == 2 || _imgMask2.gameObject.activeSelf) {
            _btnClose.gameObject.SetActive(true);
        } else {
            _btnClose.gameObject.SetActive(false);
        }

        if (_imgMask2.gameObject.activeSelf) {
            _txtMessage.text = "時間が経つと、ほかのグループからも\nメッセージが届きます！\n♡を使うとすぐに始めることができるので\nきになるペアはタップしてみましょう。";
        } else {
            // Page 1 hides the left arrow and page 2 hides the right arrow; other pages keep the
            // current text.
            switch (currentPage) {
                case 1:
                    _btnPageLeft.gameObject.SetActive(false);
                    _txtMessage.text = "しばらく待つと、カレから返事が届きます。\n今すぐ返事がほしいときは、もっている「♡」を\n使って進めましょう。";
                    break;
                case 2:
                    _btnPageRight.gameObject.SetActive(false);
                    _txtMessage.text = "タップで♡をいっぱいにしましょう。\nゲージを満タンにすると、すぐに返事が届きます！\n♡は15秒に1つ回復します。";
                    break;
            }
        }
    }

    /// <summary>
    /// Polls each frame and refreshes the page state on every primary button release, whatever was
    /// clicked.
    /// </summary>
    void Update() {
        if (Input.GetMouseButtonUp(0)) {
            SetPagePoint(dialogType);
        }
    }

    /// <summary>
    /// Places the panel half a canvas height down, then moves it to Y 0 and fades it in over 0.25
    /// s.
    /// </summary>
    void startAnimation() {
        float duration = 0.25f;

        rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
        rtDialog.DOMoveY(0, duration).SetEase(Ease.OutCirc);
        this.GetComponent<CanvasGroup>().DOFade(1, 0.25f);
    }

    /// <summary>
    /// Fades out over 0.25 s, then runs the optional action.
    /// </summary>
    public void endAnimation(Action action = null) {
        var g = this.GetComponent<CanvasGroup>();
        g.DOFade(0, 0.25f)
            .OnComplete(() => {
                if (action != null) action();
            });
    }

    void OnEnable() {
        GameManager.Instance.setIsThereDialog(true);
        startAnimation();
    }

    void OnDestroy() {
        GameManager.Instance.setIsThereDialog(false);
    }
}
