/*
 * Recommends a character's ticket gacha. Start reads the summary text from the GachaProductList
 * JSON resource and loads a per-character picture. The Yes button switches to the gacha scene,
 * while No and Close only fade out. Each path ends in endAnimation, which destroys the object.
 * _characterID must be set by Init before Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using SimpleJSON;
using UniRx;
using System;
using DG.Tweening;

public class GachaRecommendDialog : MonoBehaviour
{
    private GameManager gameManager;
    public int _characterID;

    [SerializeField] private Image _imgCharacter;
    [SerializeField] private Text _txtCharacter;
    [SerializeField] private Button _btnYes;
    [SerializeField] private Button _btnNo;
    [SerializeField] private Button _btnClose;
    [SerializeField] private RectTransform _rtDialog;

    public void Init(int characterID)
    {
        _characterID = characterID;
    }

    void Start()
    {
        gameManager = GameManager.Instance;

        var productListText = Instantiate(Resources.Load("infos/GachaProductList")) as TextAsset;
        JSONNode productListJson = JSONNode.Parse(productListText.text);
        var ticketGacha = productListJson["Ticket_Gacha"];
        // Ticket_Gacha is indexed from 0 while character IDs start at 1, so character 3 reads
        // entry 2.
        var product = ticketGacha[_characterID - 1];
        _txtCharacter.text = product["Info"]["Summary"];
        // The ID is zero-padded to two digits, so character 3 loads
        // "resultHappyRecommends/dialog_gacha_pic03".
        _imgCharacter.sprite = FileManager.Instance.GetSpriteFromFile("resultHappyRecommends/dialog_gacha_pic" + _characterID.ToString("00"));

        // Yes starts the GachaScene load and fades this dialog out at the same time; unlike No and
        // Close it plays no cancel sound.
        _btnYes.onClick.AddListener(() => {
            MultiSceneManager.Instance.EmptySceneLoad("GachaScene", 1, 1);
            endAnimation();
        });
        _btnNo.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            endAnimation();
        });
        _btnClose.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            endAnimation();
        });

        startAnimation();
    }

    private void startAnimation()
    {
        var startBackgroundAlpha = 72f/255f;
        var animationSpeed = 0.25f;
        var background = gameObject.GetComponent<Image>();
        background.DOColor(new Color(startBackgroundAlpha, startBackgroundAlpha, startBackgroundAlpha, 1), animationSpeed);

        var windowHeight = Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y;
        _rtDialog.SetLocalPositionY((-windowHeight) / 2);
        _rtDialog.DOMoveY(0, animationSpeed).SetEase(Ease.OutCirc);
    }

    /// <summary>
    /// Fades the CanvasGroup out over 0.25 s, runs the optional callback, then destroys the dialog.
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
