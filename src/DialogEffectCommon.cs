/*
 * Plays a dialog's entry effect each time its GameObject is enabled. The Image on this object
 * tweens to opaque grey 72/255 (about 0.28), the panel moves from half a canvas height down back
 * up, and the CanvasGroup fades in, all over 0.25 seconds. Disabling calls endAnimation, which
 * only invokes its callback (null here).
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DialogEffectCommon : MonoBehaviour
{
    [SerializeField] private RectTransform _rtDialog;

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void startAnimation(System.Action onStartAction = null)
    {
        if(onStartAction != null)
        {
            onStartAction();
        }
        
        // 背景を暗くする
        var color = 72f/255f;
        const float fadeDuration = 0.25f;

        var imgBg = GetComponent<Image>();
        imgBg.DOColor(new Color(color, color, color, 1f), fadeDuration);

        //ダイアログ登場演出
        _rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y/2);
        _rtDialog.DOMoveY(0, fadeDuration).SetEase(Ease.OutCirc);

        //ダイアログ表示
        GetComponent<CanvasGroup>().DOFade(1f, fadeDuration);
    }

    public void endAnimation(System.Action action = null)
    {
        if(action != null)
        {
            action();
        }
    }

    private void OnEnable()
    {
        startAnimation();
    }

    private void OnDisable()
    {
        endAnimation();
    }
}
