/*
 * Runs a two-page tutorial about character pairs chatting and about the diary. Init loads face
 * patterns for two characters from a JSON resource, wires the arrow and close buttons, and opens
 * page 1. Each page change flips between Page1 and Page2. Page1 loops speech-bubble tweens under
 * the id "Diary1", and Page2 ends those tweens and spins a light under the id "Rotate". Closing
 * kills the bubble loop, runs the comp callback and destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using SimpleJSON;
using UniRx;
using UniRx.Triggers;

public class TutorialGroupDialog : MonoBehaviour
{
    /// <summary>
    /// Starts false, so the first changePage call in Init lands on page 1.
    /// </summary>
    private bool isPage1;

    [SerializeField] private GameObject objPage1;
    [SerializeField] private GameObject objPage2;
    [SerializeField] private Kare chara4 = default;
    [SerializeField] private Kare chara5 = default;
    [SerializeField] private JSONNode face4;
    [SerializeField] private JSONNode face5;
    [SerializeField] private Transform _transBody4;
    [SerializeField] private Transform _transBody5;
    [SerializeField] private Animator animChara4;
    [SerializeField] private Animator animChara5;
    [SerializeField] private Text txtTitle = default;
    [SerializeField] private Text txtMessage = default;
    [SerializeField] private Transform _transLight;
    [SerializeField] private Image _imgBalloonL;
    [SerializeField] private Image _imgBalloonR;
    [SerializeField] private Image _imgPage1;
    [SerializeField] private Image _imgPage2;
    [SerializeField] private Button _btnArrowL;
    [SerializeField] private Button _btnArrowR;
    [SerializeField] private Button close = default;
    [SerializeField] private ParticleSystem tapFxL = default;
    [SerializeField] private ParticleSystem tapFxR = default;

    public void Init(Action comp)
    {
        var target = Resources.Load<TextAsset>("infos/mojimoji/Characters");
        var characterInfo = JSONNode.Parse(target.text);
        // The keys are built by string concatenation, so they read "204" and "205".
        face4 = characterInfo["character_pattern"]["20" + 4];
        face5 = characterInfo["character_pattern"]["20" + 5];

        Action changePage = () =>
        {
            isPage1 = !isPage1;
            // Only the arrow that leads to the other page is enabled: the right arrow on page 1
            // and the left arrow on page 2.
            _btnArrowL.interactable = !isPage1;
            _btnArrowR.interactable = isPage1;

            // Swaps the colors of the two page indicators so the highlight follows the current
            // page.
            var temp = _imgPage1.color;
            _imgPage1.color = _imgPage2.color;
            _imgPage2.color = temp;
            objPage1.SetActive(isPage1);
            objPage2.SetActive(!isPage1);
            if (isPage1) Page1();
            else Page2();
        };

        _btnArrowL.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            changePage.Invoke();
        });

        _btnArrowR.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            changePage.Invoke();
        });

        close.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySEOneShot("sounds/ses/cancell", null);
            // The loop is killed without completing, and its OnKill still hides the bubbles and
            // moves them back.
            DOTween.Kill("Diary1", false);
            comp.Invoke();
            Destroy(gameObject);
        });

        changePage.Invoke();
    }

    private void Page1()
    {
        DOTween.Kill("Rotate", false);
        txtTitle.text = "カレとカレとのおしゃべり";
        txtMessage.text = "彼らは稀にふたり連れだって来店することも。\nカレとカレとの秘密の”おしゃべり”を\nのぞき見できるかも？";
        chara4.Face(face4["5"]);
        chara5.Face(face5["3"]);

        // The start positions are saved so that OnKill can return the bubbles after their relative
        // moves.
        var posiL = _imgBalloonL.transform.position;
        var posiR = _imgBalloonR.transform.position;
        // Each sequence pulses a body up to 1.05 scale in 0.125s and snaps it back. It then raises
        // that body's bubble 50 units over 2s while fading it in for 1s and out for 1s.
        var seq1 = 
            DOTween.Sequence()
            .Append(_transBody4.DOScale(1.05f, 0.125f).OnComplete(() =>
            {
                _transBody4.localScale = Vector3.one;
            }))
            .Append(_imgBalloonL.transform.DOLocalMoveY(50, 2).SetRelative().SetEase(Ease.Linear))
            .Join(DOTween.Sequence().Append(_imgBalloonL.DOFade(1, 1))
                .Append(_imgBalloonL.DOFade(0, 1))
            );
        var seq2 =
            DOTween.Sequence()
            .Append(_transBody5.DOScale(1.05f, 0.125f).OnComplete(() =>
            {
                _transBody5.localScale = Vector3.one;
            }))
            .Append(_imgBalloonR.transform.DOLocalMoveY(50, 2).SetRelative().SetEase(Ease.Linear))
            .Join(DOTween.Sequence().Append(_imgBalloonR.DOFade(1, 1))
                .Append(_imgBalloonR.DOFade(0, 1))
            );
        // Within the joined loop, seq2 starts 1s after seq1, and the loop repeats without end
        // until it is killed by its id.
        DOTween.Sequence()
            .Append(seq1)
            .Join(seq2.SetDelay(1))
            .SetLoops(-1)
            .OnKill(() =>
            {
                var color = _imgBalloonL.color;
                var colorR = _imgBalloonR.color;
                color.a = 0;
                colorR.a = 0;
                _imgBalloonL.color = color;
                _imgBalloonR.color = colorR;
                _imgBalloonL.transform.position = posiL;
                _imgBalloonR.transform.position = posiR;
            })
            .SetId("Diary1");

        animChara4.SetTrigger(Const.MOTION_STATES.Default.ToString());
        animChara5.SetTrigger(Const.MOTION_STATES.Default.ToString());
    }

    private void Page2()
    {
        // Completing the loop before killing it still runs OnKill, which sets the bubble alpha to
        // 0 and restores their positions.
        DOTween.Kill("Diary1", true);
        // Stops the light spin once the dialog's object is disabled.
        gameObject.OnDisableAsObservable().First().Subscribe(_ =>
        {
            DOTween.Kill("Rotate", false);
        }).AddTo(gameObject);
        _transLight.SetEulerAnglesZ(0);
        // Each loop adds one degree every 0.025s, about 40 degrees per second, starting from the
        // reset angle of 0.
        _transLight.DOLocalRotate(Vector3.forward, 0.025f, RotateMode.Fast)
            .SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Incremental)
            .SetId("Rotate");
        tapFxL.Play();
        tapFxR.Play();
        txtTitle.text = "ダイアリー";
        txtMessage.text = "おしゃべりログは\n「ダイアリー」から確認できます。\nコンプリートを目指しましょう♪";
        chara4.Face(face4["4"]);
        chara5.Face(face5["24"]);
        animChara4.SetTrigger(Const.MOTION_STATES.Unique.ToString());
        animChara5.SetTrigger(Const.MOTION_STATES.Unique.ToString());
    }
}
