/*
 * Shows a message dialog whose title, text, font size, text offset and optional image come from a
 * JSON resource entry chosen by key, with extra talk-chart visuals and tutorial hooks for certain
 * keys. Init loads the entry, and Awake wires the close button and fills the forced-alert text.
 * OnEnable slides and fades the dialog in, and Start builds the talk-chart images and spinning
 * light. The close button reads key at click time to choose which notifications to post or which
 * tutorial group to record.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using DG.Tweening;
using SimpleJSON;
using System;

public class CommonDialog : MonoBehaviour
{

    [SerializeField] Text _txtTitle;
    [SerializeField] Text _txtMessage;
    [SerializeField] Button _btnClose;
    [SerializeField] public int param;
    //枠の中の画像
    [SerializeField] Image _img;
    [SerializeField] Image _img2;
    //回る画像
    [SerializeField] Transform _transLight;
    [SerializeField] public string key;

    [SerializeField] RectTransform rtDialog;

    private object mInstance;
    // Use this for initialization
    void Start()
    {
        Debug.Log("CommonDialog Start");

        _img2.gameObject.SetActive(false);

        // This branch re-sets _img after Init. It replaces any JSON image with the talk-chart
        // background at scale 1.5 and moves the message to y = -9, overriding TextPosY.
        if (key.Equals("TutorialSingleNewTalkOpen") || key.Equals("TutorialSingleNewTalkOpen_Tutorial"))
        {
            //CAFEに来来た時のメッセージ

            _txtMessage.transform.localPosition = new Vector3(0, -9f);


            AudioManager.Instance.PlaySE("sounds/ses/se_cafe_getkey", null);

            string pntext = string.Format("icon_chara{0:00}", param);

            string backtext = "talk_chart_pink";
            //setで表示切り替え
            switch (param)
            {
                case 1:
                    pntext = "talk_chart_pink01";
                    break;
                case 2:
                    pntext = "talk_chart_blue01";
                    backtext = "talk_chart_blue";
                    break;
                case 3:
                    pntext = "talk_chart_pink02";
                    break;
                case 4:
                    pntext = "talk_chart_blue02";
                    backtext = "talk_chart_blue";
                    break;
                case 5:
                    pntext = "talk_chart_pink03";
                    break;
                case 6:
                    pntext = "talk_chart_blue03";
                    backtext = "talk_chart_blue";
                    break;
                case 7:
                    pntext = "talk_chart_pink04";
                    break;
                default:
                    pntext = "talk_chart_blue04";
                    backtext= "talk_chart_blue";
                    break;
            }

            _img.sprite = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/talkChart").GetSprite(backtext);
            _img.transform.localPosition = new Vector3(0, 30);
            _img.SetNativeSize();
            _img.transform.localScale = new Vector3(1.5f, 1.5f);
            _img.gameObject.SetActive(true);

            _img2.sprite = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/talkChart").GetSprite(pntext);
            _img2.SetNativeSize();
            _img2.gameObject.SetActive(true);

            _transLight.gameObject.SetActive(true);
            _transLight.SetEulerAnglesZ(0);

            // Each loop turns the light 1 degree about z in 0.025 s and the incremental loop never
            // ends, so it spins at about 40 degrees per second. The id tags the tween for DOTween
            // calls that look it up by that name.
            _transLight.DOLocalRotate(Vector3.forward, 0.025f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetId("RotateCommonDialog");
        }
        else
        {
            _transLight.gameObject.SetActive(false);
        }
    }
    //引数で画像を渡したらします
    public void Init(string key, int param)
    {
        Debug.Log("CommonDialog Init key:" + key);
        this.key = key;
        this.param = param;

        //メッセージの一覧が纏めてあるJSON
        TextAsset textAsset = Instantiate(Resources.Load("infos/CommonDialog")) as TextAsset;
        JSONNode infos = JSONNode.Parse(textAsset.text);
        JSONNode info = infos[key];

        _txtTitle.text = info["Title"];
        _txtMessage.text = info["Message"];

        // The position is reset first so that an offset left by a previous Init does not carry
        // over when this entry has no TextPosY.
        _txtMessage.transform.localPosition = new Vector3(0, 0);

        if (info["MessageSize"] != null)
        {
            _txtMessage.fontSize = (System.Int32)info["MessageSize"];
        }

        if (info["TextPosY"] != null)
        {
            _txtMessage.transform.localPosition = new Vector3(0, (Single)info["TextPosY"]);
        }

        _img.gameObject.SetActive(false);

        // An entry with an Image object places a sprite from the limeTalks atlas at its PosX/PosY
        // with scale 1.15. Without one, the image stays hidden at scale 1.
        if (info["Image"] != null)
        {
            JSONNode img = info["Image"];
            string imageName = img["Name"];
            float posX = img["PosX"];
            float posY = img["PosY"];
            _img.gameObject.SetActive(true);

            _img.transform.localPosition = new Vector3(posX, posY);
            SpriteAtlas atlas = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/limeTalks");
            _img.sprite = atlas.GetSprite(imageName);
            _img.SetNativeSize();
            _img.transform.localScale = new Vector3(1.15f, 1.15f);
        }
        else
        {
            _img.transform.localScale = new Vector3(1f, 1f);
        }
    }
    /// <summary>
    /// Starts the dialog half a canvas height below centre, then moves it to y 0 over 0.25 s while
    /// fading the CanvasGroup to 1. With a canvas 1334 high, it starts at -667. OnEnable calls
    /// this, so each re-enable replays the entrance.
    /// </summary>
    private void startAnimation()
    {
        //画面半分の高さを下に下げておいてから移動させる

        //移動させる時間
        float time = 0.25f;

        //中心座標から画面外まで移動
        rtDialog.SetLocalPositionY ( -Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);

        //メッセージウインドウを真ん中に移動させる
        rtDialog.DOMoveY(0, time).SetEase(Ease.OutCirc);

        CanvasGroup canvasGroup = base.GetComponent<CanvasGroup>();
        canvasGroup.DOFade(1, 0.25f);

    }

    /// <summary>
    /// Fades the CanvasGroup to 0 over 0.25 s and runs action only after the fade completes;
    /// OnDisable calls it with no action.
    /// </summary>
    public void endAnimation(Action action = null)
    {
        CanvasGroup canvasGroup = base.GetComponent<CanvasGroup>();
        canvasGroup.DOFade(0.0f, 0.25f).OnComplete(()=> {
            if (action != null)
            {
                action();
            }
        });
    }
    // Use this for initialization
    void Awake()
    {
        Debug.Log("CommonDialog Awake");
        // The listener reads key when clicked, not when added, so it follows whatever Init stored.
        _btnClose.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell", null);
            //チュートリアルだった場合
            if (key.Equals("TutorialSingleNewTalkOpen_Tutorial"))
            {
                NotificationCenter.DefaultCenter.PostNotification(null, "TutorialSingleNewTalkOpenCommonDialogCallback");
            }
            if (key.Equals("HintItemDescription"))
            {
                NotificationCenter.DefaultCenter.PostNotification(null, "TutorialHintItemDescription");
            }
            if (key.Equals("FirstBadEndPoint"))
            {
                GameManager.Instance.SetFinishedGroupTutorial(6);
            }

            if (key.Equals("StartDashEnd"))
            {
                // StartDashEnd advances the group tutorial only from 3 to 4. At any other stage,
                // closing just destroys the dialog without posting.
                if (GameManager.Instance.GetFinishedGroupTutorial() == 3)
                {
                    GameManager.Instance.SetFinishedGroupTutorial(4);
                    NotificationCenter.DefaultCenter.PostNotification(this, "StartDashEndUIHidden");
                    //バッドエンドポイントの解説文を表示
                    NotificationCenter.DefaultCenter.PostNotification(null, "ShowTutorialFirstBadEndPointDialog");
                }
            }

            Destroy(gameObject);
        });

        // This check uses key as it is when Awake runs, and a later Init call overwrites
        // _txtMessage.text from the JSON.
        if (key.Equals("TutorialSingleForceAlert"))
        {
            string text = "カレがあなたを待っています\nホームで「{0}」をタップしましょう";
            string charaName = "カズイ";
            // Picks the first open character from 1 to 8, and the break after the switch leaves
            // the loop. If none is open, the name for character 1 is kept.
            for (int i = 1; i <= 8; i++)
            {
                if (GameManager.Instance.IsSingleCharacterOpen(i))
                {
                    switch (i)
                    {
                        case 1:
                            charaName = "カズイ";
                            break;
                        case 2:
                            charaName = "カキウチ";
                            break;
                        case 3:
                            charaName = "サシハラ";
                            break;
                        case 4:
                            charaName = "タチカワ";
                            break;
                        case 5:
                            charaName = "ナニシ";
                            break;
                        case 6:
                            charaName = "ハイザキ";
                            break;
                        case 7:
                            charaName = "マミヤ";
                            break;
                        default:
                            charaName = "ヤイダ";
                            break;
                    }
                    break;
                }
            }
            _txtMessage.text = string.Format(text, charaName);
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
