/*
 * Shows the result popup after a character's ending is cleared. Start chooses the ending from save
 * data unless Init supplied a nonzero override. From that ending and the character ID it fills the
 * title, quote, face, unlock markers and name. It then slides the panel in. Either close button
 * fades the panel out and destroys it, and may open the Happy End recommendation popup. Init must
 * run before Start, which ClearDialogCreator does on the prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UniRx;
using DG.Tweening;
using System;

public class ClearDialog : MonoBehaviour
{
    private GameManager gameManager;
    /// <summary>
    /// Public, so Unity serializes it and Instantiate copies the value set on the prefab by Init
    /// into each new instance; _forceEnding below works the same way.
    /// </summary>
    public int _characterID = 0;
    public int _forceEnding = 0;

    [SerializeField] private Text _txtTitle;
    [SerializeField] private Text _txtDescription;
    [SerializeField] private Button _btnClose;
    [SerializeField] private Button _btnCenterClose;
    [SerializeField] private Image _imgHappy;
    [SerializeField] private Image _imgNormal;
    [SerializeField] private ScenarioCharacterParts _characters;
    [SerializeField] private Text _txtRomaji;
    [SerializeField] private Text _txtName;
    [SerializeField] private RectTransform _rtDialog;

    /// <summary>
    /// Only stores the two values; Start reads them, so this must run before Start (or on the
    /// prefab before it is instantiated).
    /// </summary>
    public void Init(int characterID, int forceEnding)
    {
        _characterID = characterID;
        _forceEnding = forceEnding;
    }

    void Start()
    {
        gameManager = GameManager.Instance;

        // A nonzero _forceEnding replaces the saved ending; 0 means use the saved one.
        var ending = gameManager.GetCurrentSingleLimeEnding(_characterID);
        if (_forceEnding != 0)
        {
            ending = _forceEnding;
        }
        var characterCG = 0;

        // Only HappyEnd gets the Happy title; every other ending value gets the Normal title.
        if (ending == (int)SingleLimeEnding.HappyEnd)
        {
            _txtTitle.text = "Happy Endをクリアしました";
            characterCG = _characterID * 2 - 1;
        }
        else
        {
            _txtTitle.text = "Normal Endをクリアしました";
            characterCG = _characterID * 2 - 2;
        }

        if (characterCG == 0)
        {
            characterCG = 1;
        }

        // Character IDs outside 1–8 match no case, leaving face at 0 and the description empty.
        var description = string.Empty;
        var face = 0;
        // Each case picks a face index for SetCharacter and a two-line quote, using the
        // happy-branch pair for any ending that is not NormalEnd.
        switch (_characterID)
        {
            case 1:
                if (ending != (int)SingleLimeEnding.NormalEnd)
                {
                    face = 113;
                    description = "〇〇〇…うん。\nこれから呼び慣れてく";
                }
                else
                {
                    face = 87;
                    description = "姉弟でいられるなら、\nそれでいっか…";
                }
                break;
            case 2:
                if (ending != (int)SingleLimeEnding.NormalEnd)
                {
                    face = 65;
                    description = "俺だけのあなたで\nいてください";
                }
                else
                {
                    face = 42;
                    description = "まだまだ時間がかかる\nかな…";
                }
                break;
            case 3:
                if (ending != (int)SingleLimeEnding.NormalEnd)
                {
                    face = 7;
                    description = "ひどい先輩に好かれて\nきみ、可哀そうだね？";
                }
                else
                {
                    face = 8;
                    description = "チョコでしょ、グミ…\nあっ俺の好物ばっかり";
                }
                break;
            case 4:
                if (ending != (int)SingleLimeEnding.NormalEnd)
                {
                    face = 70;
                    description = "ここにふたりきりで\nよかった";
                }
                else
                {
                    face = 18;
                    description = "たまには洋食も\n頑張ってみようかな…";
                }
                break;
            case 5:
                if (ending != (int)SingleLimeEnding.NormalEnd)
                {
                    // Character 5's happy quote and face also depend on the saved choice read
                    // here: 1 gives face 115, any other value gives face 8.
                    var nanishiHairColorChoice = gameManager.GetNanishiHairColorChoice(0);
                    if (nanishiHairColorChoice == 1)
                    {
                        face = 115;
                        description = "俺たち、やっと一緒に\nなれるんだ…";
                    }
                    else
                    {
                        face = 8;
                        description = "俺たち、やっと一緒に\nなれるんだね";
                    }
                }
                else
                {
                    face = 13;
                    description = "水族館限定パーカー…\nお揃いで着ちゃう！？";
                }
                break;
            case 6:
                if (ending != (int)SingleLimeEnding.NormalEnd)
                {
                    face = 19;
                    description = "お前が楽しそうだと\n俺も楽しい";
                }
                else
                {
                    face = 3;
                    description = "ていうかペンペンに\n性別ってあんのかな";
                }
                break;
            case 7:
                if (ending != (int)SingleLimeEnding.NormalEnd)
                {
                    face = 90;
                    description = "今日はめいっぱい\n楽しみましょう？";
                }
                else
                {
                    face = 7;
                    description = "〇〇〇をからかう\nのは楽しいわぁ";
                }
                break;
            case 8:
                if (ending != (int)SingleLimeEnding.NormalEnd)
                {
                    face = 74;
                    description = "カップル限定パフェ…\nなんてどう？";
                }
                else
                {
                    face = 10;
                    description = "たまには雨もいいかも\nね…♪";
                }
                break;
        }
        // The quote goes through Common.GetUserNameReplace before display, as some quotes contain
        // a 〇〇〇 placeholder.
        _txtDescription.text = Common.GetUserNameReplace(description);

        // If the Happy route has not been reached, the marker is recolored and its child "image"
        // is hidden; the Normal marker below is handled the same way.
        var happyOpen = gameManager.IsSingleCharacterEndingRoot(_characterID, (int)SingleLimeEnding.HappyEnd);
        if (happyOpen == false)
        {
            _imgHappy.color = new Color(255, 255, 255, 255);
            var openImage = _imgHappy.transform.Find("image").GetComponent<Image>();
            openImage.gameObject.SetActive(false);
        }

        var normalOpen = gameManager.IsSingleCharacterEndingRoot(_characterID, (int)SingleLimeEnding.NormalEnd);
        if (normalOpen == false)
        {
            _imgNormal.color = new Color(255, 255, 255, 255);
            var openImage = _imgNormal.transform.Find("image").GetComponent<Image>();
            openImage.gameObject.SetActive(false);
        }

        // Character 1's name is prefixed with the saved "username_last_name" and a space; if that
        // key is absent, the name starts with a single space.
        var character = gameManager.GetCharacter(_characterID);
        _txtName.text = (string)character["Name"];
        if (_characterID == 1)
        {
            _txtName.text = SaveData.GetString("username_last_name", string.Empty) + " " + (string)character["Name"];
        }
        _txtRomaji.text = (string)character["Romaji"];

        // The portrait setup runs in a 1 ms timer callback instead of directly in Start. It uses
        // the face chosen above, turns blinking off and scales the portrait to 0.6 instantly. Only
        // character 8 is raised by 30 units.
        Observable
            .Timer(TimeSpan.FromMilliseconds(1))
            .Subscribe(_ =>
            {
                _characters._isBlink = false;
                _characters.SetCharacter(_characterID, face, false);
                _characters.transform.DOScale(0.6f, 0);
                var yValue = 0f;
                if (_characterID == 8)
                {
                    yValue = 30f;
                }
                _characters.transform.localPosition = new Vector3(
                    _characters.transform.localPosition.x,
                    _characters.transform.localPosition.y + yValue
                );
                return;
            });
        // Both close buttons behave the same. They play the cancel sound and fade out. After a
        // Normal End with the Happy route still unreached, they spawn the Happy End recommendation
        // on the active canvas before this object is destroyed. ending and happyOpen are captured
        // from Start.
        _btnClose.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            endAnimation(() => {
                if (ending == (int)SingleLimeEnding.NormalEnd && happyOpen == false)
                {
                    var nowCanvas = Common.GetActiveSceneCanvas();
                    var dialog = HappyEndRecommendDialogCreator.CreateDialog();
                    Instantiate(dialog, nowCanvas.transform);
                }
            });
        });
        _btnCenterClose.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            endAnimation(() => {
                if (ending == (int)SingleLimeEnding.NormalEnd && happyOpen == false)
                {
                    var nowCanvas = Common.GetActiveSceneCanvas();
                    var dialog = HappyEndRecommendDialogCreator.CreateDialog();
                    Instantiate(dialog, nowCanvas.transform);
                }
            });
        });

        startAnimation();
    }

    /// <summary>
    /// Tweens the full-screen background Image to opaque gray (72/255) over 0.25 s. It also drops
    /// the panel half the canvas height below centre and slides it to Y 0 with OutCirc; a 1334-high
    /// canvas starts it at -667.
    /// </summary>
    private void startAnimation()
    {
        var backgroundGray = 72f/255f;
        var animationDuration = 0.25f;
        var background = gameObject.GetComponent<Image>();
        background.DOColor(new Color(backgroundGray, backgroundGray, backgroundGray, 1), animationDuration);

        var windowHeight = Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y;
        _rtDialog.SetLocalPositionY((-windowHeight) / 2);
        _rtDialog.DOMoveY(0, animationDuration).SetEase(Ease.OutCirc);
    }

    /// <summary>
    /// Fades the CanvasGroup to 0 over 0.25 s, then runs finishAction and only then destroys the
    /// object, so the callback can still spawn a follow-up dialog while this one exists.
    /// </summary>
    private void endAnimation(Action finishAction = null)
    {
        var canvasGroup = gameObject.GetComponent<CanvasGroup>();
        canvasGroup.DOFade(0, 0.25f).OnComplete(() => {
            if (finishAction != null)
            {
                finishAction();
            }
            Destroy(gameObject);
        });
    }
}
