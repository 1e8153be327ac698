/*
 * Shows two mini character images with lines of dialogue, alongside review and bug-report buttons.
 * The review and bug buttons only write a log line, and the close button destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

public class ReviewDialog : MonoBehaviour
{
    [SerializeField] private SpriteAtlas _miniCharaAtlas;
    [SerializeField] private Image _charaLImage;
    [SerializeField] private Image _charaRImage;
    [SerializeField] private Text _charaLText;
    [SerializeField] private Text _charaRText;
    [SerializeField] private Button _reviewBtn;
    [SerializeField] private Button _bugBtn;
    [SerializeField] private Button _closeBtn;

    static UnityEngine.Events.UnityAction ss;
    static UnityEngine.Events.UnityAction st;

    void Start()
    {
        // With both values set to 1, the sprites requested are "mini_chara01_2" for the left and
        // "mini_chara01" for the right. Because the format hardcodes the leading "0", a value of
        // 10 would produce "mini_chara010".
        var charaL = 1;
        var charaR = 1;
        
        // キャラ画像
        _charaLImage.sprite = _miniCharaAtlas.GetSprite(string.Format("mini_chara0{0}_2", charaL));
        _charaRImage.sprite = _miniCharaAtlas.GetSprite(string.Format("mini_chara0{0}", charaR));
        _charaLImage.SetNativeSize();
        _charaRImage.SetNativeSize();

        // Index 1 selects one line from each of the two serif tables in Const.
        _charaLText.text = Const.REVIEW_SERIF[charaR];
        _charaRText.text = Const.BUG_SERIF[charaR];

        // レビューボタン
        _reviewBtn.onClick.AddListener(() => {
            Debug.Log("REVIEW");
        });

        // バグ報告フォームボタン
        _bugBtn.onClick.AddListener(() => {
            Debug.Log("BUG");
        });

        // 閉じるボタン
        _closeBtn.onClick.AddListener(() => {
        Destroy(gameObject);
        });

    }
}
