/*
 * Fills the group talk progress panel each time the panel is enabled. SetContent fetches
 * GameManager and loads the group data: the group ID from the TalkScene, the current ending, both
 * character IDs, the group chart JSON and the "badends" array from the Quest JSON. It then calls
 * one view method per panel section. Each view method finds named children under its transform and
 * toggles gray overlays, buttons, images and text according to progress flags read from
 * GameManager. Start wires the read and retry buttons to open a read-again dialog and a group
 * reset dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.U2D;

public class ChartGroupContents : MonoBehaviour
{
    /// <summary>
    /// These public values are overwritten by LoadChartInfo on every enable.
    /// </summary>
    public int _groupID;
    public int _character1ID;
    public int _character2ID;
    public int _currentEnding;
    private JSONNode _chart;      // キャラクターの進行度ChartJson情報
    /// <summary>
    /// Holds every bad-end entry from the Quest JSON; SetBadEndView filters it down to this group.
    /// </summary>
    private JSONArray badEndInfos;

    private SpriteAtlas _atlasItem;

    [SerializeField] Button _btnRead1;
    [SerializeField] Button _btnRetry1;

    [SerializeField] Image _imgEvent1;
    [SerializeField] Image _imgTalk1;
    [SerializeField] Image _imgBadBase1;
    [SerializeField] Image _imgBadBase2;
    [SerializeField] Image _imgEventFriendEnd;
    [SerializeField] Image _imgEventLeftRoot;
    [SerializeField] Image _imgEventRightRoot;

    // ゲーム情報
    private GameManager gameManager;

    private void Awake()
    {

    }

    // Start is called before the first frame update
    private void Start()
    {
        // 再読込ボタン
        _btnRead1.onClick.AddListener(() => OnRead());
        // Reset opens a dialog built for the whole group, not for a single talk part.
        _btnRetry1.onClick.AddListener(() => OnReset());
    }

    /// <summary>
    /// リセットダイアログを開く
    /// </summary>
    private void OnReset()
    {
        AudioManager.Instance.PlaySE("sounds/ses/button00");
        var _dialog = GroupResetDialogCreator.CreateDialog(_groupID);
        Instantiate(_dialog, Common.GetActiveSceneCanvas().transform);
    }

    /// <summary>
    /// 読み込みダイアログを開く
    /// </summary>
    private void OnRead()
    {
        AudioManager.Instance.PlaySE("sounds/ses/button00");
        var canvas = Common.GetActiveSceneCanvas();
        // The prologue index is the group ID minus one. For example, group 2 gives prologue 1, the
        // same index the views check with IsReadScenario.
        var dialog = ScenarioDialogCreator.CreateReadAgainmDialog("prologue", _groupID - 1, 0, _groupID, 1, 1);
        Instantiate(dialog, canvas.transform);
    }

    private void OnEnable()
    {
        // Because this runs on every enable, the panel always reflects progress as of when it was
        // shown.
        SetContent();
    }

    private void LoadChartInfo()
    {
        TalkScene sceneManager = Common.GetActiveSceneManager<TalkScene>();
        _groupID = sceneManager.Param.GroupID; // ※ _groupIDはキャラ1のIDと同義
        // SetTalkView compares this value with GroupLimeEnding.Playing to decide whether the
        // current marker and the affection display are visible.
        _currentEnding = gameManager.GetCurrentGroupLimeEnding(_groupID);

        JSONNode groupInfo = gameManager.GetGroup(_groupID);
        _character1ID = (int)groupInfo["character1"];
        _character2ID = (int)groupInfo["character2"];

        // The file name is zero-padded. For example, group 1 gives "infos/GroupChart01".
        TextAsset textAsset = Instantiate(Resources.Load(string.Format("infos/GroupChart{0:00}", _groupID))) as TextAsset;
        _chart = JSON.Parse(textAsset.text);

        // Bad End
        textAsset = (Instantiate(Resources.Load("infos/Quest")) as TextAsset);
        badEndInfos = JSON.Parse(textAsset.text)["badends"].AsArray;
    }

    private void SetContent()
    {
        // ゲーム情報
        gameManager = GameManager.Instance;
        
        // チャート情報読込
        LoadChartInfo();
        Debug.Log("ChartSingleContents.groupID" + _groupID.ToString());

        // コンテンツの内容を一通りコードで動的に反映する
        SetEventView(_imgEvent1.transform, 1);
        SetTalkView(_imgTalk1.transform, 1);
        SetBadEndView(_imgBadBase1.transform, 1);
        SetBadEndView(_imgBadBase2.transform, 2);
        SetRootEndView(_imgEventLeftRoot.transform, leftRoot: true);
        SetRootEndView(_imgEventRightRoot.transform, leftRoot: false);
        SetFriendEndView(_imgEventFriendEnd.transform);
    }

    private void SetEventView(Transform transformBase, int param)
    {
        // チャートより、イベント内容部分の情報を取り出す
        JSONArray events = _chart["Events"].AsArray;
        // Only the first "Events" entry is used. The param argument does not affect which entry is
        // chosen.
        JSONObject eventPart = events[0].AsObject;

        // 情報更新
        bool isRead = gameManager.IsReadScenario("prologue", _groupID - 1);
        Text title = transformBase.Find("txtTitle").GetComponent<Text>();
        Text message = transformBase.Find("txtMessage").GetComponent<Text>();
        Image imgGray = transformBase.Find("imgGray").GetComponent<Image>();
        Button btnRead = transformBase.Find("btnRead1").GetComponent<Button>();
        // Once the prologue is read, the name and description are shown and the read button
        // appears. Otherwise only the label "Prologue" remains, under a gray overlay.
        if (isRead)
        {
            title.text = "Prologue：" + (string)eventPart["Name"];
            message.text = (string)eventPart["Description"];
            imgGray.gameObject.SetActive(false);
            btnRead.gameObject.SetActive(true);
        }
        else
        {
            title.text = "Prologue";
            message.text = string.Empty;
            imgGray.gameObject.SetActive(true);
            btnRead.gameObject.SetActive(false);
        }
    }

    private void SetTalkView(Transform transformBase, int param)
    {
        // 自分でプロローグパートを攻略しているかどうかで攻略状態が決まる
        bool clear = gameManager.IsReadScenario("prologue", _groupID - 1);
        bool isReadNow = false;
        // isReadNow always ends up equal to clear.
        if (clear) isReadNow = true;

        // 情報更新
        Text title = transformBase.Find("txtTitle").GetComponent<Text>();
        Text message = transformBase.Find("txtMessage").GetComponent<Text>();
        Image imgGray = transformBase.Find("imgGray").GetComponent<Image>();
        Image itemLabel = transformBase.Find("labelItem").GetComponent<Image>();
        Image imgFav = transformBase.Find("imgFav").GetComponent<Image>();
        Text txtFavLeft = imgFav.transform.Find("txtFavLeft").GetComponent<Text>();
        Text txtFavRight = imgFav.transform.Find("txtFavRight").GetComponent<Text>();
        Image imgNow = transformBase.Find("imgNow").GetComponent<Image>();
        // The button name carries the param as a suffix. For example, param 1 looks up
        // "btnRetry1".
        Button btnRetry = transformBase.Find("btnRetry" + param).GetComponent<Button>();
        if (isReadNow)
        {
            title.text = string.Format("LIME{0}", param);
            message.text = "なし";
            imgGray.gameObject.SetActive(false);
            itemLabel.gameObject.SetActive(true);
            btnRetry.gameObject.SetActive(true);
        }
        else
        {
            title.text = string.Format("LIME{0}", param);
            message.text = string.Empty;
            imgGray.gameObject.SetActive(true);
            itemLabel.gameObject.SetActive(false);
            btnRetry.gameObject.SetActive(false);
        }
        if (_currentEnding == (int)GroupLimeEnding.Playing)
        {
            imgNow.gameObject.SetActive(true);
            imgFav.gameObject.SetActive(true);
        }
        else
        {
            imgNow.gameObject.SetActive(false);
            imgFav.gameObject.SetActive(false);
        }
        // The percentages are written even when the affection image is hidden. The right side is
        // always 100 minus the left; for example, 30 gives "30%" and "70%".
        int leftValue = gameManager.GetGroupLimeCurrentFavLeft(_groupID);
        int rightValue = 100 - leftValue;
        txtFavLeft.text = leftValue.ToString() + "%";
        txtFavRight.text = rightValue.ToString() + "%";
    }

    // BadEndビュー

    private void SetBadEndView(Transform transformBase, int param)
    {
        // チャートより、Bad部分の情報を取り出す
        JSONArray badEnds = _chart["BadEnds"].AsArray;
        // param is 1-based. Bad End 2 reads badEnds[1].
        JSONObject badEndPart = badEnds[param - 1].AsObject;

        // データを参照して、BadEond部分が達成されたことになっているか調べる
        bool hit = false;
        int cnt = 0;

        // Counts only "Group" entries whose Val equals this group, and checks only the param-th
        // one. For example, param 2 skips the first matching entry, tests the second entry's Block
        // with IsBadEnd, then stops. If fewer than param entries match, hit stays false.
        foreach (JSONNode badEndInfo in badEndInfos) {
            var type = (string)badEndInfo["Type"];
            if (!type.Equals("Group"))
            {
                continue;
            }

            var groupId = (int)badEndInfo["Val"];
            if (groupId != _groupID) {
                continue;
            }

            cnt++;
            if (cnt != param)
            {
                continue;
            }

            var block = (int)badEndInfo["Block"];
            if (gameManager.IsBadEnd(type, groupId, block)) {
                hit = true;
            }

            break;
        }

        // 情報更新
        Text title = transformBase.Find("txtTitle").GetComponent<Text>();
        Image imgGray = transformBase.Find("imgGray").GetComponent<Image>();
        if (hit)
        {
            // The bad end's name is revealed only after that bad end has been reached.
            title.text = string.Format("Bad End{0}：", param) + (string)badEndPart["Name"];
            imgGray.gameObject.SetActive(false);
        }
        else
        {
            title.text = string.Format("Bad End{0}", param);
            imgGray.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// リミットエンドビュー
    /// </summary>
    /// <param name="transformBase"></param>
    /// <param name="leftRoot"></param>
    private void SetRootEndView(Transform transformBase, bool leftRoot = true)
    {
        // データを参照して、イベント部分がクリアしているか調べる
        bool hit = false;

        Image imgEndCharacter = transformBase.Find("imgEndCharacter").GetComponent<Image>();
        Image imgGray = transformBase.Find("imgGray").GetComponent<Image>();

        // グループイベントの場合
        string resourcesPath = string.Empty;
        // The left root pairs LeftRoot with a pink sprite, and the right root pairs RightRoot with
        // a blue one. The sprite name is zero-padded; for example, group 3 gives
        // "talk_chart_pink03".
        if (leftRoot)
        {
            hit = gameManager.IsGroupEndingRoot(_groupID, (int)GroupLimeEnding.LeftRoot);
            resourcesPath = string.Format("talk_chart_pink{0:00}", _groupID);
        }
        else
        {
            hit = gameManager.IsGroupEndingRoot(_groupID, (int)GroupLimeEnding.RightRoot);
            resourcesPath = string.Format("talk_chart_blue{0:00}", _groupID);
        }
        // The sprite is assigned whether or not the ending is reached; the hit flag below only
        // controls visibility.
        imgEndCharacter.sprite = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/talkChart").GetSprite(resourcesPath);

        if (hit)
        {
            imgEndCharacter.gameObject.SetActive(true);
            imgGray.gameObject.SetActive(false);
        }
        else
        {
            imgEndCharacter.gameObject.SetActive(false);
            imgGray.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// フレンドエンドビュー
    /// </summary>
    /// <param name="transformBase"></param>
    private void SetFriendEndView(Transform transformBase)
    {
        // チャートより、Event部分の情報を取り出す
        JSONArray events = _chart["Ends"].AsArray;
        // Only the first entry of the chart's "Ends" array supplies the friend end's name and
        // description.
        JSONObject eventPart = events[0].AsObject;

        // データを参照して、イベント部分がクリアしているか調べる
        bool hit = false;
        // The friend end counts as reached when GameManager reports the MiddleRoot ending for this
        // group.
        hit = gameManager.IsGroupEndingRoot(_groupID, (int)GroupLimeEnding.MiddleRoot);

        // 情報更新
        Text title = transformBase.Find("txtTitle").GetComponent<Text>();
        Text message = transformBase.Find("txtMessage").GetComponent<Text>();
        Image imgGray = transformBase.Find("imgGray").GetComponent<Image>();
        if (hit)
        {
            title.text = "Friend End：" + (string)eventPart["Name"];
            message.text = (string)eventPart["Description"];
            imgGray.gameObject.SetActive(false);
        }
        else
        {
            title.text = "Friend End";
            message.text = string.Empty;
            imgGray.gameObject.SetActive(true);
        }
    }
}
