/*
 * Plays the normal-ending result screen. Start shows the bonus-movie button when Unity Ads can
 * play, wires the back and retry buttons, then runs NormalEnd's DOTween sequence. That sequence
 * fades the scene in, fills and fades the title, then shows the ad object, the header and the
 * footer in turn. HappyEnd builds a similar sequence for a still image instead of the character.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ResultScene : MonoBehaviour
{
    [SerializeField]
    private GameObject Headder = null;
    [SerializeField]
    private GameObject Footer = null;

    [SerializeField]
    private GameObject Character = null;
    [SerializeField]
    private GameObject Still = null;

    [SerializeField]
    private Button _bonusMovieBtn = null;
    [SerializeField]
    private Button _backBtn = null;
    [SerializeField]
    private Button _retryBtn = null;

    [SerializeField]
    private Transform InfoBalloon = null;
    [SerializeField]
    private Image ImageTitle = null;
    [SerializeField]
    private Text TextTitle = null;
    [SerializeField]
    private Image ImageFade = null;

    [SerializeField]
    private GameObject _clearBonusDialog = null;

    [SerializeField]
    private GameObject _induceGachaDialog = null;

    [SerializeField]
    private GameObject ad = null;

    static UnityEngine.Events.UnityAction _unityAction;

    private void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // The bonus button and its listener are set up only when ads can play; otherwise the
        // button keeps its scene state.
        if (UnityAdsManager.Instance.UnityAdsCanPlay())
        {
            _bonusMovieBtn.gameObject.SetActive(true);

            _bonusMovieBtn.onClick.AddListener(() =>
            {
                // Dialogs are instantiated under the root of the header's hierarchy rather than
                // under the header itself.
                Instantiate(_clearBonusDialog, Headder.transform.root);
            });
        }

        // Both flags are true and stay true, so the back button takes the dialog branch.
        bool isClearNormal = true;
        bool isClearHappy = true;

        _backBtn.onClick.AddListener(() =>
        {
            if (isClearHappy && isClearNormal) {
                Instantiate(_induceGachaDialog, Headder.transform.root);
            } else {
                Debug.Log("Back");
            }
        });

        _retryBtn.onClick.AddListener(() =>
        {
            Debug.Log("Retry");
        });

        NormalEnd();
    }

    private void NormalEnd()
    {
        Character.SetActive(true);
        InfoBalloon.gameObject.SetActive(true);
        // The fade (1.5 s), character move (2 s) and title fill (1 s) run together for 2 s, and
        // the title fade then ends at 3 s. The ad shows at 3.5 s, the header at 3.75 s and the
        // footer at 4 s. After that the info balloon loops between its scale and 0.9 indefinitely.
        DOTween.Sequence()
            .Append((ImageFade.DOFade(0f, 1.5f)).SetEase(Ease.Linear))
            .Join(Character.transform.DOLocalMoveX(240, 2f).SetEase(Ease.Linear))
            .Join(ImageTitle.DOFillAmount(1, 1f).OnComplete(
                delegate ()
                {
                    TextTitle.text = "??? NORMAL END";
                }
            ))
            .Append(ImageTitle.DOFade(1, 1).SetEase(Ease.Linear))
            .Append(DOVirtual.DelayedCall(.5f, () => ShowAd()))
            .Append(DOVirtual.DelayedCall(.25f, () => Headder.SetActive(true)))
            .Append(DOVirtual.DelayedCall(.25f, () => Footer.SetActive(true)))
            .OnComplete(delegate ()
            {
                InfoBalloon.DOScale(0.9f, 1f).SetLoops(-1, LoopType.Yoyo);
            });
    }

    private void HappyEnd()
    {
        Still.SetActive(true);
        // Same steps without the character move, so the first group lasts 1.5 s and the ad, header
        // and footer appear at 3, 3.25 and 3.5 s; no balloon loop follows.
        DOTween.Sequence()
            .Append((ImageFade.DOFade(0f, 1.5f)).SetEase(Ease.Linear))
            .Join(ImageTitle.DOFillAmount(1, 1f).OnComplete(
                delegate ()
                {
                    TextTitle.text = "??? HAPPY END";
                }
            ))
            .Append(ImageTitle.DOFade(1, 1).SetEase(Ease.Linear))
            .Append(DOVirtual.DelayedCall(.5f, () => ShowAd()))
            .Append(DOVirtual.DelayedCall(.25f, () => Headder.SetActive(true)))
            .Append(DOVirtual.DelayedCall(.25f, () => Footer.SetActive(true)));
    }

    private void ShowAd()
    {
        ad.gameObject.SetActive(true);
    }
}
