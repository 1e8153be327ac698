/*
 * Shows the player's account details once, in Start: user key, app version, coin and ticket
 * counts, and the dia total with its paid and free split. The intro tween slides the dialog up
 * from below and fades it in. The close button runs endAnimation, whose callback plays the cancel
 * sound and destroys the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class UserInfoDialog : MonoBehaviour {
    [SerializeField]
    private Button _btnClose;
    [SerializeField]
    private Text _txtUserID;
    [SerializeField]
    private Text _txtVersion;
    [SerializeField]
    private Text _txtCoin;
    [SerializeField]
    private Text _txtTicket;
    [SerializeField]
    private Text _txtDiaTotal;
    [SerializeField]
    private Text _txtDia;
    [SerializeField]
    private RectTransform _rtDialog;

	// Use this for initialization
	void Start () {
        _txtUserID.text = CallerelManager.Instance.GetUserKey();
        _txtVersion.text = "Ver " + Application.version;

        // The "#,0" format adds thousands separators, so 1234567 becomes "1,234,567", with the
        // separator depending on the current culture.
        _txtCoin.text = GameManager.Instance.GetCoinCount().ToString("#,0") + "枚";
        _txtTicket.text = GameManager.Instance.GetPointCount("ticket").ToString("#,0") + "枚";
        long totalDia = GameManager.Instance.GetPointCount("dia");
        _txtDiaTotal.text = totalDia.ToString("#,0") + "個";
        // The total comes from GameManager while the paid and free parts come from
        // CallerelManager, and nothing here checks that they add up.
        long freeDia = CallerelManager.Instance.GetFreePoint("dia");
        long paidDia = CallerelManager.Instance.GetPaidPoint("dia");
        _txtDia.text = "（有償　" + paidDia.ToString("#,0") + "/無償　" + freeDia.ToString("#,0") + "）";


        _btnClose.onClick.AddListener(delegate () {

            endAnimation(() => {
                    AudioManager.Instance.PlaySE ("sounds/ses/cancell");
                Destroy(gameObject);
            });
        });

        startAnimation();
    }

    /**
     *  開始時のアニメーション
     */
    private void startAnimation () {
        // 72/255 is about 0.28, an opaque dark grey used for the blackout image.
        float PIXEL_VALUE = 72f / 255f;

        float moveBaseLineY = 0; // 待機場所

        float dialogAnimTime = 0.25f;    // アニメーションの時間

        Image imageBlackout = GetComponent<Image> ();

        imageBlackout.DOColor (new Color (PIXEL_VALUE, PIXEL_VALUE, PIXEL_VALUE, 1), dialogAnimTime);

        // ダイアログ
        _rtDialog.SetLocalPositionY (-Common.GetActiveSceneCanvas ().GetComponent<RectTransform> ().sizeDelta.y / 2);   // CanvasがDestroyされたら怖いから動的に取る
        // The dialog starts half a canvas height below centre and rises to world y 0 over 0.25 s
        // with an OutCirc ease.
        _rtDialog.DOMoveY (moveBaseLineY,
            dialogAnimTime
        ).SetEase (Ease.OutCirc);

        CanvasGroup dialogCanvasGroup = GetComponent<CanvasGroup> ();
        dialogCanvasGroup.DOFade (1, 0.25f);
    }

    // 終了寝かせるアニメーション
    private void endAnimation (System.Action action = null) {

        // No tween is played, so the sound and the Destroy call run immediately.
        if (action != null) {
            action ();
        }

    }
}
