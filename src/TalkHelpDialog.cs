/*
 * Shows the help dialog during a talk, with a progress gauge fixed at 80 percent. Awake wires up
 * the close button and plays the entrance, and OnEnable plays it again on each activation. The
 * entrance darkens the background, fades the CanvasGroup in and slides the panel up from half a
 * canvas height below. Closing posts GroupTutorialTalkHelpDialogClose, plays a cancel sound and
 * deactivates the object rather than destroying it, so it can be shown again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// TalkHelpDialog.cs ProfileType : MonoBehaviour class
/// 恋愛中のヘルプダイアログを開く
/// </summary>
public class TalkHelpDialog : MonoBehaviour
{
    [SerializeField] private Button _btnHelpClose = null;
 
    [SerializeField] private Image ImageBarLeft;

    [SerializeField] private RectTransform _rtDialog = null;
    

    private void Awake()
    {
        // 閉じるボタンを押した
        _btnHelpClose.onClick.AddListener(() => {
            NotificationCenter.DefaultCenter.PostNotification(this, "GroupTutorialTalkHelpDialogClose");
            endAnimation();
        });

        startAnimation();
    }

    // Start is called before the first frame update
    void Start()
    {

        // 会話進行度，今回は80%
        int percent = 80;
        // 80データができていて残り20データです
        int remaining = 100 - percent;

        // ゲージを80%にする
        // 会話ゲージを一瞬で会話進捗度を合わせる処理
        ImageBarLeft.fillAmount = (float)percent / 100;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void startAnimation()
    {
        float animatoinRate = 0.25f;

        var image = GetComponent<Image>();
        image.DOColor(new Color(0.28235295f, 0.28235295f, 0.28235295f, 1.0f), animatoinRate);

        var canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.DOFade(1.0f, animatoinRate);

        _rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
        // The panel starts half the canvas height below and eases to Y 0 over 0.25 seconds,
        // alongside the color and fade tweens.
        _rtDialog.DOMoveY(0.0f, animatoinRate).SetEase(Ease.OutCirc);
    }

    void endAnimation()
    {
        // SE
        AudioManager.Instance.PlaySE("sounds/ses/cancell");

        this.gameObject.SetActive(false);
    }
    
    // アクティブ
    void OnEnable()
    {
        startAnimation();
    }

}
