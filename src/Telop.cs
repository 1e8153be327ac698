using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// テロップ: a banner that fades in, stays 2 s and fades out.
/// </summary>
public class Telop : MonoBehaviour
{
    [SerializeField]
    private Text _txtTelop;
    [SerializeField]
    private CanvasGroup _canvasGroup;

    private Sequence _seq;

    public void ShowTelop(string text)
    {
        if (_seq != null)
        {
            _seq.Kill();
        }
        _txtTelop.text = text;
        _canvasGroup.alpha = 0f;
        gameObject.SetActive(true);
        _seq = DOTween.Sequence()
            .Append(_canvasGroup.DOFade(1f, 0.3f))
            .AppendInterval(2f)
            .Append(_canvasGroup.DOFade(0f, 0.3f));
    }
}
