/*
 * Builds a dialog offering a store review or an inquiry, whose pictures and lines depend on the
 * stored review_group value. Awake picks two sprite indices and two texts from that value, fills
 * the images and labels, wires the three buttons, and then sets review_group to -1. Enabling
 * slides the dialog up and fades its CanvasGroup in, and disabling fades it out.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class ReviewInquiryDialog : MonoBehaviour
{
    [SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private Button _btnClose;

    [SerializeField]
    private Image _imgLeft;
    [SerializeField]
    private Text _txtLeft;
    [SerializeField]
    private Button _btnReview;

    [SerializeField]
    private Image _imgRight;
    [SerializeField]
    private Text _txtRight;
    [SerializeField]
    private Button _btnInquiry;

    [SerializeField]
    private RectTransform rtDialog;

    void  Awake()
    {
        Debug.Log("ReviewInquiryDialog Awake");

        var atlas = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/miniCharas");

        int img_left = 1;
        int img_right = 2;
        string txt_left = string.Empty;
        string txt_right = string.Empty;

        // Only values 2 to 4 have their own pair; 0 (the fallback when nothing is stored), 1, -1
        // and any other value use the default pair 1 and 2.
        switch (PlayerPrefs.GetInt("review_group", 0))
        {
            case 2:
                img_left = 3;
                img_right = 4;
                txt_left = "これからも\nいっぱい遊んでくれる？";
                txt_right = "楽しんでもらえるように\n尽力するからな";
                break;
            case 3:
                img_left = 5;
                img_right = 6;
                txt_left = "きみが気に入る男はいた？\n教えてくれると嬉しいな";
                txt_right = "悪いとこ\n直すから言ってほしい…";
                break;
            case 4:
                img_left = 7;
                img_right = 8;
                txt_left = "〇〇〇の応援があれば\nもっと頑張れちゃうわ";
                txt_right = "なんか困ってる？\nよかったら教えて♪";
                break;
            default:
                img_left = 1;
                img_right = 2;
                txt_left = "ねーちゃん、\n次は俺らとどこ行きたい？";
                txt_right = "〇〇〇さんのために\nがんばりますね！";
                break;
        }

        _txtLeft.text = Common.GetUserNameReplace(txt_left);
        _txtRight.text = Common.GetUserNameReplace(txt_right);

        // Indices are zero-padded to two digits, so img_left 3 gives mini_chara03_2 and img_right
        // 4 gives mini_chara04; only the left sprite name gets the _2 suffix.
        _imgLeft.sprite = atlas.GetSprite(string.Format("mini_chara{0:00}_2", img_left));
        _imgRight.sprite = atlas.GetSprite(string.Format("mini_chara{0:00}", img_right));

        _btnReview.onClick.AddListener(() => {
            Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
        });

        _btnInquiry.onClick.AddListener(() => {
            // The contact dialog is created under the active scene canvas, and this dialog is not
            // closed here.
            var ContactDialog = ContactDialogCreator.CreateDialog();
            Instantiate(ContactDialog, Common.GetActiveSceneCanvas().transform);
        });

        _btnClose.onClick.AddListener(() => {
            Destroy(this.gameObject);
        });

        // Written after setup, so the next Awake reads -1 and shows the default pair unless a new
        // group is stored first.
        PlayerPrefs.SetInt("review_group", -1);
    }

    // Use this for initialization
    void Start()
    {
        Debug.Log("ReviewInquiryDialog Start");
    }

    private void startAnimation()
    {
        float ratio = 0.28235295f;
        float duration = 0.25f;

        //Y座標初期化
        rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2f);

        //上マスが出現するアニメーション
        rtDialog.DOMoveY(0, duration).SetEase(Ease.OutCirc);

        //背景をフェードしてくるアニメーション
        var cg = this.GetComponent<CanvasGroup>();
        cg.DOFade(1, 0.25f);
    }

    public void endAnimation(System.Action action = null)
    {
        CanvasGroup cg = this.GetComponent<CanvasGroup>();
        // The optional callback runs only after the 0.25 second fade completes.
        cg.DOFade(0f, 0.25f).OnComplete(delegate {
            if (action != null)
            {
                action();
            }
        });
    }

    void OnEnable()
    {
        this.startAnimation();
    }

    void OnDisable()
    {
        this.endAnimation();
    }
}
