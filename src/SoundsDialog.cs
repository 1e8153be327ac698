/*
 * A volume and notification settings dialog that is hidden by deactivating its GameObject rather
 * than destroying it. Each slider writes its value to PlayerPrefs straight away and asks
 * AudioManager to reapply the volumes, so changes can be heard while dragging. The notification
 * button flips GameManager's local-notification flag, and the OFF image mirrors that flag. The
 * image is refreshed again whenever the app returns from the background. OnEnable plays the
 * opening tween every time the dialog is shown.
 */
using UnityEngine;

using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;


public class SoundsDialog : MonoBehaviour


{
    private GameManager gameManager;

    [SerializeField]
    private Button ButtonSoundsClose;
    [SerializeField]
    private Slider SlideBgm;
    [SerializeField]
    private Slider SliderSe;
    [SerializeField]
    private Slider SliderVoice;
    [SerializeField]
    private Button ButtonLimeNotification;
    [SerializeField]
    private Image ImageLimeOFF;

    [SerializeField]
    private RectTransform _rtDialog;

    private void SetSoundsVisual()
    {
        // When a key has never been saved, BGM and SE default to 0.5 and voice defaults to 1.
        SlideBgm.value = PlayerPrefs.GetFloat("sounds_bgm", 0.5f);

        SliderSe.value = PlayerPrefs.GetFloat("sounds_se", 0.5f);

        SliderVoice.value = PlayerPrefs.GetFloat("sounds_voice", 1f);
    }
    // Use this for initialization
    void Start()
    {

        // The sliders are set before their listeners are added, so loading saved values neither
        // writes them back nor calls SetVolume.
        SetSoundsVisual();

        SetLimeNotification();

        ButtonSoundsClose.onClick.AddListener(delegate ()
        {
            AudioManager.Instance.PlaySE ("sounds/ses/cancell");
            // Volumes are reapplied once more before the dialog is deactivated. Deactivation then
            // triggers OnDisable, whose endAnimation(null) does nothing.
            endAnimation (() => {
                AudioManager.Instance.SetVolume();
                gameObject.SetActive (false);
            });
        });

        SlideBgm.onValueChanged.AddListener((value =>
        {

            Debug.Log("BGM" + value);
            PlayerPrefs.SetFloat("sounds_bgm", value);
            // Save runs on every value change, so each drag step is written out.
            PlayerPrefs.Save();

            AudioManager.Instance.SetVolume();

        }));
        SliderSe.onValueChanged.AddListener((value =>
        {

            Debug.Log("SE" + value);

            PlayerPrefs.SetFloat("sounds_se", value);
            PlayerPrefs.Save();

            AudioManager.Instance.SetVolume();
        }));
        SliderVoice.onValueChanged.AddListener((value =>
        {

            Debug.Log("VOICE" + value);

            PlayerPrefs.SetFloat("sounds_voice", value);
            PlayerPrefs.Save();

            AudioManager.Instance.SetVolume();

        }));

        ButtonLimeNotification.onClick.AddListener(delegate ()
        {

            AudioManager.Instance.PlaySE ("sounds/ses/button00");

            // The button toggles the stored flag, and SetLimeNotification then redraws the OFF
            // image to match it.
            bool isLocalNotification = GameManager.Instance.IsLocalNotificationEnable ();
            if (isLocalNotification) {
                GameManager.Instance.SetIsLocalNotificationEnable (false);

                // ローカルプッシュを無効にする
            } else {
                // ローカルプッシュを有効にする
                GameManager.Instance.SetIsLocalNotificationEnable (true);
            }
            // ライフプッシュ用のフラグを操作
            SetLimeNotification();

        });

    }

    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
        {
            // バックグラウンドに入った
        }else{
            // バックグラウンドから復帰したよ
            Debug.Log("バックグラウンドから復帰したよ");
            // On resume the image is refreshed, because the flag may have changed while the app
            // was in the background.
            SetLimeNotification();
        }
    }

    /// <summary>
    /// ライフプッシュの設定が変わっていたら
    /// ビジュアルを設定し直す
    /// </summary>
    void SetLimeNotification()
    {
        // The OFF image is shown exactly when local notifications are disabled.
        bool isLocalNotification = GameManager.Instance.IsLocalNotificationEnable ();
        if (isLocalNotification) {
            ImageLimeOFF.gameObject.SetActive (false);
        } else {
            ImageLimeOFF.gameObject.SetActive (true);
        }
    }

    /**
	 *  開始時のアニメーション
	 */
    private void startAnimation()
    {
        // 72/255 is about 0.28, an opaque dark grey used for the blackout image.
        float PIXEL_VALUE = 72f / 255f;

        float moveBaseLineY = 0; // 待機場所

        float dialogAnimTime = 0.25f;    // アニメーションの時間

        Image imageBlackout = GetComponent<Image>();

        imageBlackout.DOColor(new Color(PIXEL_VALUE, PIXEL_VALUE, PIXEL_VALUE, 1), dialogAnimTime);

        // ダイアログ
        _rtDialog.SetLocalPositionY (-Common.GetActiveSceneCanvas ().GetComponent<RectTransform> ().sizeDelta.y / 2);   // CanvasがDestroyされたら怖いから動的に取る

        // The dialog starts half a canvas height below centre (a canvas 1920 high gives a local y
        // of -960). It then rises to world y 0 over 0.25 s with an OutCirc ease.
        _rtDialog.DOMoveY(moveBaseLineY,
                          dialogAnimTime
                         ).SetEase(Ease.OutCirc);

        CanvasGroup dialogCanvasGroup = GetComponent<CanvasGroup>();
        // The fade targets this object's CanvasGroup, so the object must have both an Image and a
        // CanvasGroup.
        dialogCanvasGroup.DOFade(1, 0.25f);
    }

    // 終了寝かせるアニメーション
    private void endAnimation(UnityAction action = null)
    {

        // No tween is played, so the callback runs immediately.
        if (action != null)
        {
            action();
        }

    }

    private void OnEnable()
    {
        // OnEnable runs on every activation, so reopening the dialog replays the intro. Start runs
        // only the first time.
        startAnimation();
    }

    private void OnDisable()
    {
        endAnimation(null);
    }

}
