/*
 * Shows a progress chart dialog for the talk scene that is currently active. On first activation
 * Unity runs OnEnable before Start, so Start loads the character and part numbers and fills the
 * title and item counts directly, then subscribes so that the same load and fill runs on every
 * later re-enable. OnEnable slides the background in, fades the group in, and shows exactly one of
 * four scroll views (group, character 1, or single). OnDisable hides all four views and resets
 * alpha. A character ID of 0 means group mode: no per-character chart is loaded, and the title
 * comes from the group data instead.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;
using UniRx;
using UniRx.Triggers;
using UnityEngine.SceneManagement;

public class ChartDialog : MonoBehaviour
{
    // ゲームに必要なインスタンスをキャッシュ
    private GameManager gameManager;

    [SerializeField] CanvasGroup _canvasGroup;
    [SerializeField] Image _imgChartBg;
    [SerializeField] Button _btnClose;
    [SerializeField] ScrollRect _scrollRectChart;
    [SerializeField] RectTransform _contentChart;
    [SerializeField] ScrollRect _scrollSingleKazui;
    [SerializeField] ScrollRect _scrollSingle;
    [SerializeField] ScrollRect _scrollGroup;
    [SerializeField] Text _txtChartTitle;
    [SerializeField] Transform _keyItems;
    [SerializeField] Text _txtCoin;
    [SerializeField] SingleTalkPartResetDialog SingleTalkPartResetDialog;

    // キャラクター関連情報
    private int _characterID;
    private int _talkPartNo;
    private int _eventPartNo;
    private JSONNode _partInfo;
    private JSONNode _chart; // キャラクターの進行度ChartJson情報

    // デバッグ
    [SerializeField] Button _btnDebugHappy1;
    [SerializeField] Button _btnDebugHappy2;
    [SerializeField] Button _btnDebugHappy3;

    private void Start()
    {
        // Must be assigned before LoadChartInfo and SetChart run below, since both read it.
        gameManager = GameManager.Instance;

        // ダイアログを閉じるボタン
        _btnClose.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            // OnEnable sets interactable back to true, so the dialog is usable again the next time
            // it is shown.
            _canvasGroup.interactable = false;
            gameObject.SetActive(false);
        });

        _canvasGroup.alpha = 0;

        LoadChartInfo();

        // ダイアログのSetActiveが切り替わったら、チャートの情報を更新する
        SetChart();
        // This subscription cannot see the first enable, because that enable happened before Start
        // ran. The direct calls above cover it, and each later SetActive(true) triggers this
        // reload.
        this.OnEnableAsObservable()
            .Subscribe(_ =>
            {
                Debug.Log("チャートダイアログSetChart");
                LoadChartInfo();
                SetChart();
            });

        _btnDebugHappy1.onClick.AddListener(() => OnDebugHappy(1));
        _btnDebugHappy2.onClick.AddListener(() => OnDebugHappy(2));
        _btnDebugHappy3.onClick.AddListener(() => OnDebugHappy(3));
    }

    private void LoadChartInfo()
    {
        var rootObjs = SceneManager.GetActiveScene().GetRootGameObjects();
        TalkScene sceneManager = null;
        foreach (var rootObj in rootObjs)
        {
            // The TalkScene is taken from the first root object named exactly "GameObject".
            if (rootObj.name.Equals("GameObject"))
            {
                sceneManager = rootObj.GetComponent<TalkScene>();
                break;
            }
        }
        // When the character ID is non-zero, the scene's part number read on the next line is
        // replaced by GameManager's value further down. In group mode it remains the scene's
        // value.
        _characterID = sceneManager.Param.CharacterID;
        _talkPartNo = sceneManager._talkPartNo; // INFO 注意：_talkPartNoは現在のトークパートNoであり、表示用のトークパートNoではありません
        // Group mode stops here, so _chart, _partInfo and _eventPartNo keep whatever values they
        // had from an earlier load.
        if (_characterID == 0)
        {
            return;
        }

        // The file name is zero-padded to two digits. For example, character 3 gives
        // "infos/PersonChart03".
        TextAsset textAsset = Instantiate(Resources.Load(string.Format("infos/PersonChart{0:00}", _characterID))) as TextAsset;
        _chart = JSON.Parse(textAsset.text);
        // The returned node is read for its "Talk" and "Event" integers.
        _partInfo = gameManager.GetCurrentSingleTalkAndEventPartNo(_characterID);
        _talkPartNo = (int)_partInfo["Talk"];
        _eventPartNo = (int)_partInfo["Event"];
        Debug.Log("TalkPartNo:" + _talkPartNo.ToString() + " eventPartNo:" + _eventPartNo.ToString());
    }

    private void SetItemCount()
    {
        // The "#,0" format adds thousands separators. For example, 12345 is shown as "12,345".
        _txtCoin.text = gameManager.GetCoinCount().ToString("#,0");
        // Each child is matched by name to a key item colour. A child whose name matches none of
        // the four shows 0.
        foreach (Transform keyItem in _keyItems)
        {
            string keyName = keyItem.name;
            int itemCount = 0;
            Text keyItemCountText = keyItem.Find("txtKeyItemCount").GetComponent<Text>();
            if (keyName.Equals("keyItemBase1"))
            {
                itemCount = gameManager.GetKeyItemCount((int)KeyItemNo.Green);
            }
            else if (keyName.Equals("keyItemBase2"))
            {
                itemCount = gameManager.GetKeyItemCount((int)KeyItemNo.Orange);
            }
            else if (keyName.Equals("keyItemBase3"))
            {
                itemCount = gameManager.GetKeyItemCount((int)KeyItemNo.Blue);
            }
            else if (keyName.Equals("keyItemBase4"))
            {
                itemCount = gameManager.GetKeyItemCount((int)KeyItemNo.Red);
            }
            keyItemCountText.text = itemCount.ToString();
        }
    }

    private void SetChart()
    {
        // Registers this object as an observer of the "SetItemCount" notification, so that posts
        // of that name reach this dialog.
        NotificationCenter.DefaultCenter.AddObserver(this, "SetItemCount");
        SetItemCount();
        if (_characterID == 0)
        {
            // In group mode the title uses the group's "Name" field; otherwise it uses the
            // character's "ShortName".
            JSONNode groupInfo = gameManager.GetGroup(Common.GetActiveSceneManager<TalkScene>().Param.GroupID);
            _txtChartTitle.text = (string)groupInfo["Name"] + "進行度";
        }
        else
        {
            JSONNode characterInfo = gameManager.GetCharacter(_characterID);
            _txtChartTitle.text = (string)characterInfo["ShortName"] + "進行度";
        }        
    }

    private void OnEnable()
    {
        RectTransform chartBgRect = _imgChartBg.transform.GetComponent<RectTransform>();
        // Moving the top offset down to -1136 and then tweening it to -170.4 over 0.5 s with
        // OutQuint makes the background slide upward into place.
        chartBgRect.offsetMax = new Vector2(chartBgRect.offsetMax.x, -1136f);

        DOTween.To(() => chartBgRect.offsetMax,
                    n => chartBgRect.offsetMax = n,
                    new Vector2(chartBgRect.offsetMax.x, -170.40001f),
                    0.5f)
               .SetEase(Ease.OutQuint);
        _canvasGroup.DOFade(1f, 0.25f);
        _canvasGroup.interactable = true;

        TalkScene sceneManager = Common.GetActiveSceneManager<TalkScene>();
        // The group check comes first, so a scene with GroupID of 1 or more gets the group view
        // even when CharacterID is 1.
        if (sceneManager.Param.GroupID >= 1)
        {
            // グループトークのチャートをアクティブにする
            _scrollRectChart.gameObject.SetActive(false);
            _scrollSingleKazui.gameObject.SetActive(false);
            _scrollGroup.gameObject.SetActive(true);
            _scrollSingle.gameObject.SetActive(false);
        }
        else if(sceneManager.Param.CharacterID == 1)
        {
            // アクティブ制御を切り替え
            _scrollRectChart.gameObject.SetActive(false);
            _scrollSingleKazui.gameObject.SetActive(true);
            _scrollGroup.gameObject.SetActive(false);
            _scrollSingle.gameObject.SetActive(false);
        }
        else
        {
            // シングルトークのチャートをアクティブにする
            _scrollRectChart.gameObject.SetActive(false);
            _scrollSingleKazui.gameObject.SetActive(false);
            _scrollGroup.gameObject.SetActive(false);
            _scrollSingle.gameObject.SetActive(true);
        }
    }

    private void OnDisable()
    {
        RectTransform chartBgRect = _imgChartBg.transform.GetComponent<RectTransform>();
        
        // 全てのアクティブ制御を設定前の状態に戻す
        _canvasGroup.alpha = 0;
        // All four views are hidden here, so the choice made in OnEnable always starts from an
        // all-hidden state.
        _scrollRectChart.gameObject.SetActive(false);
        _scrollSingleKazui.gameObject.SetActive(false);
        _scrollGroup.gameObject.SetActive(false);
        _scrollSingle.gameObject.SetActive(false);
    }

    private void OnReset(int resetTalkNo)
    {
        AudioManager.Instance.PlaySE("sounds/ses/button00");
        Debug.Log("OnReset オンリセット" + resetTalkNo.ToString());

        // The creator returns a dialog object for this character and talk number, which is then
        // cloned under the active scene's canvas.
        GameObject _dialog = SingleTalkPartResetDialogCreator.CreateResetDialog(_characterID, resetTalkNo);
        Instantiate(_dialog, Common.GetActiveSceneCanvas().transform);
    }

    private void OnDebugHappy(int happyTalkNo)
    {
        // The fade and scene change happen only when the debug call reports success.
        if (GameManager.Instance.DebugModeHappySingleTalk(_characterID, happyTalkNo))
        {
            _canvasGroup.interactable = false;
            // With a zero-length fade, OnComplete fires as soon as the tween completes. It posts
            // "OnTalkReset", hides this dialog and moves to HomeScene.
            _canvasGroup.DOFade(0f, 0f).OnComplete(() =>
            {
                // 情報の更新を行った後、HomeSceneに遷移し、
                // さらにチャートダイアログを閉じる
                NotificationCenter.DefaultCenter.PostNotification(this, "OnTalkReset");
                gameObject.SetActive(false);
                MultiSceneManager.Instance.SceneMove("HomeScene");
            });
        }
    }

    // キーボタンをジャンプさせる処理
    private void RunJump(Transform transform)
    {
        // DOKill(true) completes any running tweens first, so resetting Y to 72 gives the looping
        // jump a fixed baseline. The relative jump has height 5, one jump per 1-second cycle, and
        // repeats forever.
        transform.DOKill(true);
        transform.SetLocalPositionY(72f);
        transform.DOLocalJump(new Vector3(0, 0), 5f, 1, 1f, false)
            .SetRelative()
            .SetLoops(-1, LoopType.Restart)
            .Play();
    }
}
