/*
 * Shows the post-clear bonus offer, lets the player watch a rewarded video for it, and then either
 * plays a reveal of the bonus items or closes. Start fills the bonus text and wires the three
 * buttons. The video's finish callback runs Watched, while skip and failure both run Close. Both
 * paths clear the GameManager's _showingMovieReward flag that the Yes button sets.
 */
using Callerel;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ClearBonusDialog : MonoBehaviour
{
    [SerializeField] bool _isFirstClear = false;        // 初回クリアか

    [SerializeField] Transform[] _bonusItems = null;        // ボーナス

    [SerializeField] Text _bonusText1 = null;
    [SerializeField] Text _bonusText2 = null;
    [SerializeField] Text _bonusText3 = null;
    [SerializeField] GameObject _daiya = null;

    [SerializeField] Button _yesBtn = null;             // Yeah!!
    [SerializeField] Button _noBtn = null;             // Ok.....
    [SerializeField] Button _closeBtn = null;           // ×

    // ====================================================================================================
    private void Awake()
    {

    }

    private void Start()
    {
        // Only a first clear lists the diamond bonus and keeps the _daiya object shown; otherwise
        // _daiya is hidden.
        if (_isFirstClear) {
            _bonusText2.text = "・体力回復アイテム　2個\n・ヒントアイテム2個\n・ダイア3個（初回限定）";
        }
        else {
            _bonusText2.text = "・体力回復アイテム　2個\n・ヒントアイテム2個";
            _daiya.SetActive(false);
        }

        _yesBtn.onClick.AddListener(() => {
            GameManager.Instance._showingMovieReward = true;

            VideoAdManager.Instance.playMovie("rewardedVideo", Watched, Close, Close);

        });

        _noBtn.onClick.AddListener(() => {
            Close();
        });

        _closeBtn.onClick.AddListener(() => {
            Close();
        });
    }

    void Watched() {
        AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");

        GameManager.Instance._showingMovieReward = false;

        _yesBtn.gameObject.SetActive(false);
        _noBtn.gameObject.SetActive(false);

        _bonusText1.text = "ご視聴ありがとうございます！";
        _bonusText3.text = "上記のアイテムを付与しました！";

        //アイテムの表示
        Sequence sq = DOTween.Sequence();
        // Items scale up one after another at 0.25 s each after a 0.5 s delay, so with three items
        // the close button appears about 1.25 s after Watched runs.
        foreach(Transform t in _bonusItems) {
            sq.Append(t.DOScale(1f, 0.25f)).SetEase(Ease.OutBack);
        }
        sq.SetDelay(0.5f).OnComplete(() => {
            _closeBtn.gameObject.SetActive(true);
        });
    }

    void Close() {
        AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");

        GameManager.Instance._showingMovieReward = false;

        Destroy(gameObject);
    }

}
