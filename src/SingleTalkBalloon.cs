using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SingleTalkBalloon : MonoBehaviour
{
    #region Instance Variables
    [SerializeField]
    private Image ImageBalloon;
    [SerializeField]
    private Text TextContent;
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private CanvasGroup canvasGroup;

    /// <summary>
    /// Built on the first Show and kept alive by SetAutoKill(false), so later calls can Restart it
    /// instead of building a new one.
    /// </summary>
    [SerializeField]
    private Sequence moveBalloonSeq;

    [SerializeField]
    private VerticalLayoutGroup layoutGroup;

    /// <summary>
    /// World position from the first Show, restored after each fade so the 25-unit rise starts from
    /// the same spot.
    /// </summary>
    Vector3 position;

    float delay;
    #endregion
    #region Public Functions
    public void Show(string text, float fadeDelay)
    {
        TextContent.text = text;

        gameObject.SetActive(true);
        // The pop-in scales up from zero to 1 with an OutBack overshoot.
        transform.localScale = Vector3.zero;

        delay = fadeDelay;

        if (moveBalloonSeq == null)
        {
            position = transform.position;

            moveBalloonSeq = DOTween.Sequence()
               .Append(transform.DOScale(1f, 0.25f).SetEase(Ease.OutBack))
               .Join(transform.DOLocalMoveY(25, 1.5f).SetRelative().SetEase(Ease.Linear))
               .OnComplete(() =>
               {
                   Fade();
               })
               .SetAutoKill(false);
        }
        else
        {
            // Stops a running fade by its id so it cannot hide the balloon that is being shown
            // again.
            DOTween.Kill("BalloonFade");
            canvasGroup.alpha = 1;
            // Restart rewinds scale and height to the sequence's start values.
            moveBalloonSeq.Restart();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OverrideSorting(bool value)
    {
        canvas.overrideSorting = value;
    }
    #endregion
    #region Private Functions
    void Fade()
    {
        canvasGroup.DOFade(0, 1)
           .SetDelay(0.5f)
           .OnComplete(()=> 
           { 
               // Once the balloon is hidden, reset its alpha and position for the next Show.
               gameObject.SetActive(false);
               canvasGroup.alpha = 1;
               transform.position = position;
           })
           .SetDelay(delay)
           .SetId("BalloonFade");
    }
    #endregion
}
