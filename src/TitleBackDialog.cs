/*
 * Shows a message whose only button loads TitleScene, sliding the panel up and fading it in when
 * enabled and fading it out when disabled. The button listener is attached in Start, so it exists
 * only once the object has been active for its first frame.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TitleBackDialog : MonoBehaviour
{
    [SerializeField]
    private Text _txtMessage;

    [SerializeField]
    private Button _btnClose;

    [SerializeField]
    private RectTransform rtDialog;

    static UnityEngine.Events.UnityAction tm;

    void Start()
    {
        _btnClose.onClick.AddListener(() =>
        {
            SceneManager.LoadScene("TitleScene");
        });
    }

    /// <summary>
    /// Start at minus half the canvas height in local Y, tween world Y to 0 over 0.25 s and fade
    /// the CanvasGroup to 1, the same entry as the error dialog.
    /// </summary>
    void startAnimation()
    {
        float duration = 0.25f;

        rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2f);
        rtDialog.DOMoveY(0f, duration).SetEase(Ease.OutCirc);

        var cg = this.GetComponent<CanvasGroup>();
        cg.DOFade(1.0f, duration);
    }
    /// <summary>
    /// action runs only after the 0.25 s fade to 0 completes.
    /// </summary>
    public void endAnimation(System.Action action = null)
    {
        var cg = this.GetComponent<CanvasGroup>();
        cg.DOFade(0f, 0.25f).OnComplete(() =>
        {
            if (action != null)
                action();
        });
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
