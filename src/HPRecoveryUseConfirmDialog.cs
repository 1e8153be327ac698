/*
 * Confirms using one owned HP recovery item. Yes fills HP and removes one item unless HP is
 * already at maximum. Every showing refreshes the held-count preview and hides the alert, and
 * enabling and disabling toggle the GameManager dialog flag and play the slide and fade
 * animations.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;

public class HPRecoveryUseConfirmDialog : MonoBehaviour {

    private GameManager gameManager;

    [SerializeField] Text _txtTitle = default;
    [SerializeField] Text _txtVariationPossessionNO = default;
    [SerializeField] Text _txtMessage = default;
    [SerializeField] Text _txtAlert = default;
    [SerializeField] Button _btnClose = default;
    [SerializeField] Button _btnYes = default;
    [SerializeField] Button _btnNo = default;
    [SerializeField] RectTransform rtDialog = default;

    void Start () {
        gameManager = GameManager.Instance;

        // Close and No both hide the dialog after the cancel sound.
        _btnClose.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            this.gameObject.SetActive(false);
        });

        _btnNo.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            this.gameObject.SetActive(false);
        });

        // Only full HP blocks the use. The alert keeps the text set on the prefab.
        _btnYes.onClick.AddListener(() => {
            int hp = gameManager.GetHP();
            if (hp >= gameManager.GetPlayerMaxHP()) {
                AudioManager.Instance.PlaySE("sounds/ses/cancell");
                _txtAlert.gameObject.SetActive(true);
            } else {
                AudioManager.Instance.PlaySE("sounds/ses/button00");
                Common.sendUnityAnalyze("itemHPRecovery", null);
            
                // HP is filled before one HP recovery item is subtracted, then the dialog hides.
                gameManager.SetHPFullRecovery();
                gameManager.MinusItemCount((int)ItemNo.HPRecovery, 1);
                this.gameObject.SetActive(false);
            }
        });
        // The subscription is made after the first OnEnable, so the first showing is filled by
        // this direct call.
        SetCurrentItemCount();
        this.OnEnableAsObservable().Subscribe(_ => {
            SetCurrentItemCount();
            _txtAlert.gameObject.SetActive(false);
        });
    }

    // ダイアログ表示時に回復アイテムの所持を確認する
    private void SetCurrentItemCount() {
        int possessionNo = gameManager.GetItemCount((int)ItemNo.HPRecovery);
        // Shows the count before and after one use. For example, 3 held reads "3→2".
        _txtVariationPossessionNO.text = string.Format("所持数:{0}→{1}", possessionNo, possessionNo - 1);
    }
    void startAnimation() {
        float duration = 0.25f;

        rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
        rtDialog.DOMoveY(0, duration).SetEase(Ease.OutCirc);
        var g = this.GetComponent<CanvasGroup>();
        g.DOFade(1, 0.25f);
    }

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
