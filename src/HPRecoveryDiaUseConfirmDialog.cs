/*
 * Confirms spending diamonds on a full HP recovery. Start wires the buttons and shows the cost and
 * current balance; that refresh runs again on every later enable and swaps Yes for a Shop button
 * when the balance is short. Yes checks the connection, the balance and whether HP is already full
 * before it deducts. HP is restored only in the deduction's callback. Enabling and disabling set
 * and clear the GameManager dialog flag and play the slide-in and fade animations.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class HPRecoveryDiaUseConfirmDialog : MonoBehaviour {

    private GameManager gameManager;

    [SerializeField] Text _txtTitle = default;
    [SerializeField] Text _txtMessage = default;
    [SerializeField] Text _txtDia = default;
    [SerializeField] Text _txtAlert = default;
    [SerializeField] Button _btnClose = default;
    [SerializeField] Button _btnShop = default;
    [SerializeField] Button _btnYes = default;
    [SerializeField] Button _btnNo = default;
    [SerializeField] RectTransform rtDialog = default;

    void Start () {
        gameManager = GameManager.Instance;

        // Close and No both play the cancel sound and hide the dialog, which runs OnDisable and
        // clears the dialog flag.
        _btnClose.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            this.gameObject.SetActive(false);
        });

        _btnNo.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            this.gameObject.SetActive(false);
        });

        // Shop is visible only when the balance is short. It moves to the shop scene and hides the
        // dialog.
        _btnShop.onClick.AddListener(() => {
            MultiSceneManager.Instance.SceneMove("ShopScene", 1);
            this.gameObject.SetActive(false);
        });

        _btnYes.onClick.AddListener(() => {
            // While point requests are not allowed or a request is in flight, an error dialog is
            // placed under the active canvas and the balance is left untouched.
            if (!CallerelManager.Instance.CanPointRequest() || CallerelManager.Instance._isConnecting) {
                AudioManager.Instance.PlaySE("sounds/res/ng");
                var errorDialog = CommonDialogCreator.CreateDialog("CallerelConnectingError");
                GameObject.Instantiate(errorDialog, Common.GetActiveSceneCanvas().transform);
                return;
            }
            int pointCount = gameManager.GetPointCount("dia");
            // The balance is read again here rather than relying on Yes being hidden when diamonds
            // are short.
            if (pointCount >= Const.HP_RECOVERY_DIA_COST) {
                int hp = gameManager.GetHP();
                if (hp >= gameManager.GetPlayerMaxHP()) {
                    AudioManager.Instance.PlaySE("sounds/ses/cancell");
                    _txtAlert.text = "体力MAXです";
                    _txtAlert.gameObject.SetActive(true);
                } else {
                    AudioManager.Instance.PlaySE("sounds/ses/button00");
                    Common.sendUnityAnalyze("diaHPRecovery", null);
                    // HP is filled only when the deduction's callback runs, but the dialog hides
                    // at once without waiting for it.
                    gameManager.MinusPointCount(Const.HP_RECOVERY_DIA_COST, "dia", 1, () => {
                        gameManager.SetHPFullRecovery();
                    });
                    this.gameObject.SetActive(false);
                }
            } else {
                AudioManager.Instance.PlaySE("sounds/ses/cancell");
            }
        });
        // The enable subscription below is made after the first OnEnable has already fired, so
        // this direct call fills in the first showing. Later showings refresh through the
        // subscription.
        SetCurrentDia();
        this.OnEnableAsObservable().Subscribe(_ => {
            SetCurrentDia();
        });
    }

    // ダイアログ表示時にダイヤ所持状況も確認を行う
    private void SetCurrentDia() {
        _txtAlert.gameObject.SetActive(false);
        int possessionDia = gameManager.GetPointCount("dia");
        _txtDia.text = string.Format("消費ダイヤ：{0}\n所持数　　：{1}", Const.HP_RECOVERY_DIA_COST, possessionDia);

        // Example: with one diamond less than the cost, the shortage alert shows, Yes is hidden
        // and Shop is shown.
        if (possessionDia >= Const.HP_RECOVERY_DIA_COST) {
            _btnYes.gameObject.SetActive(true);
            _btnShop.gameObject.SetActive(false);
        } else {
            _txtAlert.text = "ダイヤが不足しています";
            _txtAlert.gameObject.SetActive(true);
            _btnYes.gameObject.SetActive(false);
            _btnShop.gameObject.SetActive(true);
        }
    }

    void startAnimation() {
        float duration = 0.25f;

        // Places the panel half a canvas height down, then moves it to Y 0 over 0.25 s with an
        // OutCirc ease while the CanvasGroup fades in.
        rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
        rtDialog.DOMoveY(0, duration).SetEase(Ease.OutCirc);
        var g = this.GetComponent<CanvasGroup>();
        g.DOFade(1, 0.25f);
    }

    /// <summary>
    /// Fades the CanvasGroup out over 0.25 s, then runs the optional action.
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
    void OnDisable() {
        GameManager.Instance.setIsThereDialog(false);
        endAnimation();
    }
}
