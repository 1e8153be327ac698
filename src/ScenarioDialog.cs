/*
 * Plays one scripted story scene line by line from JSON tables, drawing the background, character
 * slots, fades, shakes, sound, voice and typed text for each line, and keeping a scrollable log.
 * Init spawns a backdrop dialog and Start spawns a fade dialog; the two notification handlers then
 * drive the scene, with the start handler calling Loading and the finish handler sending the
 * result and destroying this object. Loading parses the tables, wires the buttons and either calls
 * ShowText or hands missing character atlases to a scene download. ShowText, the tween callbacks
 * and the click handlers share the progress index and the flags isRunning, isFinish and the two
 * effect-finished flags. FinishScenario either chains a follow-up scenario through Loading2 or
 * posts the fade-out notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SimpleJSON;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Text.RegularExpressions;
using UnityEngine.U2D;

/// <summary>
/// Drives a single scenario run; one instance plays one key and number, plus any follow-ups that
/// FinishScenario chains onto it.
/// </summary>
public class ScenarioDialog : MonoBehaviour
{
    GameManager gameManager;

    //背景
    [SerializeField] Transform screenObj;
    [SerializeField] Image ImageFade;//フェード用
    [SerializeField] Image _imgBlur;//エフェクト用ぼかし
    [SerializeField] Image ImageBg;//背景
    /// <summary>
    /// Only used by the chara06 number 2 background cross-fade in ShowText.
    /// </summary>
    [SerializeField] Image ImageBgDammy;//背景（バイト舞姫用ぼかし）
    [SerializeField] Image ImageHaizakiBgFilter;//カウンターフィルター（バイト舞姫用ぼかし）
    [SerializeField] Image ImageBgFilter;//背景フィルター
    /// <summary>
    /// Overlay with child images "imgFilter" and "imgBg", shown only during the chara03 number 2
    /// opening lines.
    /// </summary>
    [SerializeField] Image _imgSashiharaOriginal;//編集済み（指原）
    //キャラ
    [SerializeField] GameObject _characters;//キャラ
    /// <summary>
    /// Slot for position 1 in a line's character list; position 2 uses CenterCharacters and
    /// position 3 uses RightCharacters.
    /// </summary>
    [SerializeField] GameObject LeftCharacters;//キャラ
    [SerializeField] GameObject CenterCharacters;//キャラ
    [SerializeField] GameObject RightCharacters;//キャラ
    [SerializeField] Image ImageStill;//CG
    [SerializeField] Image ImageTextBox;//テキストボックス枠
    [SerializeField] Image ImageGlyph;
    [SerializeField] Text text;//テキスト
    [SerializeField] Button ButtonSkip;//スキップ
    [SerializeField] Text _txtRuby;//上の読み仮名
    [SerializeField] Text TextName;//上のキャラ名
    [SerializeField] Button button;

    [SerializeField] Button ButtonLog;
    [SerializeField] GameObject logs;
    [SerializeField] RectTransform RectTransformMenus;
    [SerializeField] Button ButtonMenu;
    [SerializeField] Button ButtonSound;
    [SerializeField] Button ButtonFull;
    [SerializeField] RectTransform RectTransformSoundsDialog;
    [SerializeField] ScrollRect scrollRect;
    [SerializeField] RectTransform content;
    [SerializeField] Text TextLog;
    [SerializeField] Button ButtonLogClose;

    [SerializeField] Image _imgLoading;
    [SerializeField] Text _txtLoading;

    SpriteAtlas targetAtlas;
    /// <summary>
    /// Reset to false by OnValidate whenever it is set in the inspector.
    /// </summary>
    [SerializeField] bool isTest = false;
    /// <summary>
    /// Top-level key into the scenario table; FinishScenario reads a character number from keys
    /// containing "chara".
    /// </summary>
    public string scenarioGroupKey = "chara01";
    /// <summary>
    /// Index into the array under scenarioGroupKey; FinishScenario overwrites it when it chains a
    /// follow-up.
    /// </summary>
    public int scenarioNo = 2;
    /// <summary>
    /// A value of 1 or more selects the group paths (group talk scene, group result dialog);
    /// otherwise CharacterID is used.
    /// </summary>
    public int GroupID = 0;
    public int CharacterID = 0;
    /// <summary>
    /// Stored by Init, but not read anywhere in this class.
    /// </summary>
    public int replaceSceneType = 0;
    /// <summary>
    /// Whole parsed scenario table; kept so Loading2 can pick a new number without parsing again.
    /// </summary>
    private JSONNode scenarios;
    /// <summary>
    /// Array of lines for the current key and number; reading past its end gives a node equal to
    /// null, which marks the end of the scenario.
    /// </summary>
    private JSONNode mmScenarios;
    private JSONNode mmCharacters;
    private JSONNode mmBgImgs;
    private JSONNode mmDisplayNames;
    private JSONNode mmBgms;
    private JSONNode mmSes;
    private JSONNode mmVoices;

    /// <summary>
    /// Line currently on screen; the tween callbacks read its "auto", "finish" and "text" fields
    /// after ShowText returns.
    /// </summary>
    private JSONNode mmCurrentScenario;

    /// <summary>
    /// False while an auto line's effect_duration timer is still running; clicks cannot advance
    /// until it turns true.
    /// </summary>
    public bool isCurrentBoxEffectFinish = true;//現在ウィンドウに適応されるエフェクトが完了
    /// <summary>
    /// False while a character's appear duration is running; set by each character's timer in
    /// ShowText.
    /// </summary>
    public bool isCurrentBoxCharacterEffectFinish = true;

    /// <summary>
    /// Index of the current line in mmScenarios; incremented before each advancing call to
    /// ShowText.
    /// </summary>
    private int currentScenarioProg = 0;
    //ハードルNO
    public int _hurdleNo = 0;

    /// <summary>
    /// True while the typing tween for the current line is running; a click in that state shows the
    /// full text instead of advancing.
    /// </summary>
    private bool isRunning = false;
    /// <summary>
    /// When true, the next text-box click calls FinishScenario instead of advancing.
    /// </summary>
    private bool isFinish = false;
    /// <summary>
    /// Set once FinishScenario has sent the fade-start notification, so later calls return at once.
    /// </summary>
    private bool isDestroy = false;

    /// <summary>
    /// Set by OnSkip; it is passed on in both finish notifications and makes chained follow-ups
    /// finish at once.
    /// </summary>
    private bool isSkip = false;

    /// <summary>
    /// Passed to GetNanishiHairColorChoice, whose result picks the chara05 follow-up; Init resets
    /// it to 0.
    /// </summary>
    public int nanishiType = 0;

    /// <summary>
    /// Passed to CreateDialog in Start together with isStartFade.
    /// </summary>
    [NonSerialized] public int isBlack = 0;

    //ロード時にストーリー開始フェード入れるか専用
    [NonSerialized] public int isStartFade = 1;
    /// <summary>
    /// When 1, Loading and Loading2 fade out the loading image and hide its text; FinishScenario
    /// sets it to 0 before chaining.
    /// </summary>
    public int _loadingShow = 1;
    /// <summary>
    /// Only forwarded in the final ScenarioDialogFinishScenario notification.
    /// </summary>
    public int isEndEvent = 0;
    /// <summary>
    /// Marks an ending episode: it sets the shown flags and opens the result dialog after the scene
    /// closes.
    /// </summary>
    public bool _endEvent = false;

    /// <summary>
    /// Per-line timer that runs for effect_duration; it is killed and rebuilt on every ShowText.
    /// </summary>
    private Sequence _timerAction1;
    /// <summary>
    /// Holds only the most recently started character timer, since ShowText overwrites it for each
    /// character.
    /// </summary>
    private Sequence _timerAction2;

    private AudioManager audioManager;
    /// <summary>
    /// Tracks whether the side menu is slid in; flipped on each menu button press.
    /// </summary>
    private bool _isMenuOpen;

    /// <summary>
    /// Runs before Init and Start, so the observers and the hidden, unscaled screen are in place
    /// before any dialog is spawned.
    /// </summary>
    void Awake()
    {
        // Registers for the two notifications whose names match the public handler methods below.
        NotificationCenter.DefaultCenter.AddObserver(this, "ScenarioBgDialogStartFadeComplete");
        NotificationCenter.DefaultCenter.AddObserver(this, "ScenarioBgDialogFinishFadeComplete");

        // Keeps the stage invisible until the scenario has loaded.
        screenObj.GetComponent<CanvasGroup>().alpha = 0;
        gameManager = GameManager.Instance;
        audioManager = AudioManager.Instance;

        screenObj.transform.localScale = new Vector2(1, 1);
    }

    /// <summary>
    /// Must be called right after the component is created, before Start runs, because Start and
    /// Loading read the values stored here. It spawns the backdrop dialog and stops the current BGM
    /// at once.
    /// </summary>
    public void Init(string key, int no, int charaId, int groupId, int replaceSceneType, bool endEvent = false, int loadingShow = 1)
    {
        GameObject prefab = ScenarioBgDialogCreator.CreateBackDialog();

        // PartTimeSceneのときはDiary直下に生成する
        if (MultiSceneManager.Instance._activeScene.Equals("PartTimeScene"))
        {
            Instantiate(prefab, Common.GetActiveSceneCanvas().transform.Find("Diary").transform);//..Instance / Diary
        }
        else if(MultiSceneManager.Instance._activeScene.Equals("GachaScene")) {
            Instantiate(prefab, Common.GetActiveSceneCanvas().transform.Find("ScenarioCanvas").transform);
        }
        else
        {
            Instantiate(prefab, Common.GetActiveSceneCanvas().transform);
        }
        AudioManager.Instance.StopBgm(0f);

        Debug.Log("ScenarioDialog Init");
        scenarioGroupKey = key;
        scenarioNo = no;
        CharacterID = charaId;
        GroupID = groupId;
        this.replaceSceneType = replaceSceneType;
        _endEvent = endEvent;
        _loadingShow = loadingShow;

        // Resets the value used to choose the chara05 follow-up scenario.
        nanishiType = 0;

    }

    // Use this for initialization
    void Start()
    {
        GameObject prefab = ScenarioBgDialogCreator.CreateDialog(isStartFade, isBlack);

        // PartTimeSceneのときはDiary直下に生成する
        if (MultiSceneManager.Instance._activeScene.Equals("PartTimeScene"))
        {
            Instantiate(prefab, Common.GetActiveSceneCanvas().transform.Find("Diary").transform);//..Instance / Diary
        }
        else if (MultiSceneManager.Instance._activeScene.Equals("GachaScene"))
        {
            Instantiate(prefab, Common.GetActiveSceneCanvas().transform.Find("ScenarioCanvas").transform);
        }
        else
        {
            Instantiate(prefab, Common.GetActiveSceneCanvas().transform);
        }
        prefab.transform.SetAsLastSibling();

        GetComponent<CanvasGroup>().DOFade(0, 0);

        gameManager.postCheckEnabled = false;
    }

    /// <summary>
    /// Start handler: it shows the dialog, clears the log, enables Skip only after 1.2 seconds and
    /// calls Loading on a 1 ms timer.
    /// </summary>
    public void ScenarioBgDialogStartFadeComplete()
    {
        GetComponent<CanvasGroup>().DOFade(1, 0);

        Debug.Log("ScenarioDialog Start");
        Debug.Log(scenarioGroupKey + " param");

        TextLog.text = string.Empty;
        ButtonSkip.interactable = false;
        // TakeUntilDestroy drops the timer if the dialog is destroyed first, and the null check
        // guards the button itself.
        Observable.Timer(TimeSpan.FromSeconds(1.2f)).TakeUntilDestroy(gameObject).Subscribe(_ =>
            {
                if (ButtonSkip != null)
                {
                    ButtonSkip.interactable = true;
                }
            }
        );

        Observable.Timer(TimeSpan.FromMilliseconds(1f)).Subscribe(_ =>
        {
            Loading();
        });
    }

    /// <summary>
    /// Finish handler, run after the closing fade. For an ending episode it records the shown flags
    /// and opens a result dialog only if none exists yet. It always posts
    /// ScenarioDialogFinishScenario and destroys this dialog.
    /// </summary>
    public void ScenarioBgDialogFinishFadeComplete()
    {
        //エンティングイベントだったら選択UI
        if(_endEvent){
            Debug.Log("エンディングイベントなのでーーーーー");
            gameManager.SetShowedGroupNakabiEvent(GroupID, 1);
            gameManager.SetShowedSingleEndEvent(CharacterID, 1);
            //エンドエピソードを見終わった後でエンド選択UIを表示する
            if (Common.GetActiveSceneCanvas().transform.Find("ResultDialogCreator(Clone)") == null)
            {
                // A CharacterID of 1 or more opens the single-character result; otherwise the
                // group result for GroupID is opened.
                if (CharacterID >= 1)
                {
                    var canvas = Common.GetActiveSceneCanvas();
                    GameObject prefab = ResultDialogCreator.CreateDialog(CharacterID, 0);
                    Instantiate(prefab, canvas.transform);
                }
                else
                {
                    var canvas = Common.GetActiveSceneCanvas();
                    GameObject prefab = ResultDialogCreator.CreateGroupDialog(GroupID, 0);
                    Instantiate(prefab, canvas.transform);
                }
            }
        }

        Hashtable param = new Hashtable();
        param.Add("scenarioGroupKey", scenarioGroupKey);
        param.Add("scenarioNo", scenarioNo);
        param.Add("isSkip", isSkip);
        param.Add("isEndEvent", isEndEvent);

        NotificationCenter.DefaultCenter.PostNotification(this, "ScenarioDialogFinishScenario", param);
        Destroy(gameObject);
    }

    /// <summary>
    /// Parses the scenario table and the lookup tables from Resources, wires every button and then
    /// either starts the first line or switches to a download scene.
    /// </summary>
    public void Loading()
    {
        TextAsset file = Instantiate(Resources.Load("infos/mojimoji/scenario")) as TextAsset;
        scenarios = JSONNode.Parse(file.text);

        // SimpleJSON reports missing keys as equal to null, so an unknown key or an out-of-range
        // number leaves mmScenarios null and the dialog destroys itself without playing.
        if (scenarios[scenarioGroupKey] != null)
        {
            mmScenarios = scenarios[scenarioGroupKey][scenarioNo];
        }

        if (mmScenarios == null)
        {
            Destroy(gameObject);
            return;
        }

        TextAsset file2 = Instantiate(Resources.Load("infos/mojimoji/Characters")) as TextAsset;
        // Only the "character_pattern" object of the character table is kept.
        mmCharacters = JSONNode.Parse(file2.text)["character_pattern"].AsObject;

        TextAsset file3 = Instantiate(Resources.Load("infos/mojimoji/background_img")) as TextAsset;
        mmBgImgs = JSONNode.Parse(file3.text);

        TextAsset file4 = Instantiate(Resources.Load("infos/mojimoji/display_name")) as TextAsset;
        mmDisplayNames = JSONNode.Parse(file4.text);

        TextAsset file5 = Instantiate(Resources.Load("infos/mojimoji/bgm")) as TextAsset;
        mmBgms = JSONNode.Parse(file5.text);

        TextAsset file6 = Instantiate(Resources.Load("infos/mojimoji/sound_effect")) as TextAsset;
        mmSes = JSONNode.Parse(file6.text);

        TextAsset file7 = Instantiate(Resources.Load("infos/mojimoji/voice")) as TextAsset;
        mmVoices = JSONNode.Parse(file7.text);

        // Listeners are cleared before they are added, so calling Loading again does not make one
        // click fire twice.
        button.onClick.RemoveAllListeners();
        ButtonSkip.onClick.RemoveAllListeners();
        ButtonLog.onClick.RemoveAllListeners();
        ButtonLogClose.onClick.RemoveAllListeners();

        button.onClick.AddListener(() =>
         {
             OnTextBoxClick();
         });

        ButtonSkip.onClick.AddListener(() =>
        {
            OnSkip();
        });

        ButtonLog.onClick.AddListener(() =>
        {
            OnLogClick();
        });

        ButtonLogClose.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            logs.gameObject.SetActive(false);
        });

        ButtonSound.onClick.RemoveAllListeners();
        ButtonSound.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            RectTransformSoundsDialog.gameObject.SetActive(true);
            RectTransformSoundsDialog.SetAsLastSibling();
        });

        ButtonFull.onClick.RemoveAllListeners();
        ButtonFull.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            ImageTextBox.gameObject.SetActive(false);
            RectTransformMenus.gameObject.SetActive(false);
            ButtonMenu.gameObject.SetActive(false);
            // The coroutine restores the text box and menus on the next mouse-button release.
            StartCoroutine(checkFullFinished());

        });

        ButtonMenu.onClick.RemoveAllListeners();
        ButtonMenu.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");

            // vectorX scales the menu width when working out where the menu slides to. For
            // example, with a 1920-wide canvas (half is 960) and a 400-wide menu, opening gives
            // 960 + 400 × -1 = 560 and closing gives 960 + 0 = 960, the right edge.
            float vectorX = 1.0f;
            if (_isMenuOpen)
            {

                vectorX = 0.0f;
            }
            else
            {
                vectorX = -1.0f;
            }

            //スマホ以外のCanvasサイズ取得
            RectTransform rectTransform = Common.GetActiveSceneCanvas().GetComponent<RectTransform>();
            float canvasSizeX = rectTransform.sizeDelta.x / 2.0f;

            RectTransformMenus.DOLocalMoveX(canvasSizeX + RectTransformMenus.sizeDelta.x * vectorX, 0.5f).SetEase(Ease.OutCubic);;

            //フラグを反転させる。
            _isMenuOpen = !_isMenuOpen;
        });

        //各リソースのダウンロードチェック一致の場合、ダウンロード不要なのでフェードして始める
        int[] keys = NotExistsResources();

        if (keys.Length == 0)
        {
            if (_loadingShow == 1)
            {
                _imgLoading.DOFade(0f, 0.8f);
                _txtLoading.gameObject.SetActive(false);

            }

            ShowText();
            // Bounces the next-line glyph up and down without end, on a 0.4 second yoyo loop.
            ImageGlyph.transform.DOLocalMoveY(40, 0.4f, true).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {

            // When files are missing, the scene to reload after the download is chosen from the
            // active scene, with a scene parameter.
            string activeScene = MultiSceneManager.Instance._activeScene;
            string loadNext = "HomeScene";

            var sceneParam = 1;
            //アルバムからはアルバム画面、通常ストーリーは元キャラセル画面、関係性ストーリーはキャラ＆ジャケットセル画面、ホームはホーム画面、バイトはバイト画面
            if (activeScene.Equals("AlbumStoryScene"))
            {
                loadNext = "AlbumStoryScene";
                sceneParam = 1;
            }
            else if (activeScene.Equals("PartTimeScene"))
            {
                loadNext = "PartTimeScene";
                sceneParam = 1;

                // For part-time and gacha scenes, the key, number and a loading flag are saved in
                // PlayerPrefs under the names shown.
                PlayerPrefs.SetString("parttime_scenario_key", scenarioGroupKey);
                PlayerPrefs.SetInt("parttime_scenario_no", scenarioNo);
                PlayerPrefs.SetInt("parttime_scenario_loading", 1);
            }
            else if (activeScene.Equals("GachaScene"))
            {
                loadNext = "GachaScene";
                sceneParam = 1;

                PlayerPrefs.SetString("gacha_scenario_key", scenarioGroupKey);
                PlayerPrefs.SetInt("gacha_scenario_no", scenarioNo);
                PlayerPrefs.SetInt("gacha_scenario_loading", 1);
            }
            else
            {
                AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
                //scenesの方
                if (GroupID >= 1)
                {
                    loadNext = "TalkScene_Group";
                    sceneParam = GroupID;
                }
                else
                {
                    loadNext = "TalkScene_Single";
                    sceneParam = CharacterID;
                }

            }

            MultiSceneManager.Instance.DownloadingScene(loadNext, sceneParam, false, false, keys);
        }
    }


    public void Loading2()
    {
        if (scenarios[scenarioGroupKey] != null)
        {
            mmScenarios = scenarios[scenarioGroupKey][scenarioNo];
        }

        if (mmScenarios == null)
        {
            Destroy(gameObject);
            return;
        }

        if (_loadingShow == 1)
        {
            _imgLoading.DOFade(0f, 0.8f);
            _txtLoading.gameObject.SetActive(false);
        }

        ShowText();
        ImageGlyph.transform.DOLocalMoveY(40, 0.4f, true).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Waits one frame first, because the release of the click that hid the UI would otherwise
    /// restore it at once. After that, the first mouse-button release shows the text box and menus
    /// again.
    /// </summary>
    IEnumerator checkFullFinished()
    {
        yield return null;
        while (true)
        {
            if (Input.GetMouseButtonUp(0))
            {
                Debug.Log("やめっろ");
                ImageTextBox.gameObject.SetActive(true);
                RectTransformMenus.gameObject.SetActive(true);
                ButtonMenu.gameObject.SetActive(true);
                StopCoroutine(checkFullFinished());
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Walks every line of the current scenario and checks each distinct character_id once against
    /// the cache. It collects the non-zero missing-file IDs without duplicates. For example,
    /// characters 3, 3 and 5 are checked twice in all, and if both checks return 12 the result is
    /// [12].
    /// </summary>
    private int[] NotExistsResources()
    {
        Debug.Log("ScenarioDialog NotExistsResources");

        JSONObject imgExistsCache = new JSONObject();
        JSONObject imgGetList = new JSONObject();

        for (int i = 0; i < mmScenarios.Count; i++)
        {
            Debug.Log("シナリオのリソースチェックID" + i);

            //キャラクター
            JSONObject jscenarios = mmScenarios[i].AsObject;
            JSONNode characters = jscenarios["character"].AsArray;
            for (int c = 0; c <= characters.Count - 1; c++)
            {
                JSONNode character = characters[c].AsObject;
                int character_id = (int)character["character_id"];

                // imgExistsCache stops the same character from being checked twice across lines.
                if (imgExistsCache[character_id.ToString()] == null)
                {
                    int notExistsCacheID = FileManager.Instance.GetNotExistsCacheFileIDOfSpriteAtlas("SpriteAtlas/character" + character_id);
                    imgExistsCache.Add(character_id.ToString(), new JSONNumber(notExistsCacheID));
                    Debug.Log(character_id + "のCheck" + notExistsCacheID);
                    if (notExistsCacheID >= 1)
                    {
                        // Keying by the ID merges characters that report the same missing file.
                        imgGetList.Add(notExistsCacheID.ToString(), new JSONNumber(notExistsCacheID));
                    }
                }
            }
        }

        //チェック
        int[] retList = new int[imgGetList.Count];
        int li = 0;
        foreach (JSONNode id in imgGetList.Keys)
        {
            retList[li] = (int)id;
            li++;
        }

        Debug.Log("DLカウント" + imgGetList.Count);
        return retList;
    }

    private string message = string.Empty;

    /// <summary>
    /// Sets up the line at currentScenarioProg: name and reading, text box, slots, effect timer,
    /// blur, fade, shakes, BGM, SE, voice, characters, special backgrounds, filter, typed text and
    /// log. When the index is past the end it only sets isFinish. It is re-entered from the effect
    /// timer, the typing completion and clicks.
    /// </summary>
    private void ShowText()
    {
        isCurrentBoxEffectFinish = true;
        isCurrentBoxCharacterEffectFinish = true;

        if (mmScenarios[currentScenarioProg] == null)
        {
            isFinish = true;
            return;
        }

        if (ImageGlyph == null)
            return;

        //ボイス停止
        AudioManager.Instance.StopVoice();

        //レイヤーの作成
        Debug.Log("ShowText:::::" + currentScenarioProg);
        mmCurrentScenario = mmScenarios[currentScenarioProg];
        var currentTextLog = TextLog.text;
        // DOKill(false) stops any typing still running without firing its OnComplete, so the old
        // line cannot advance the new one.
        text.text = string.Empty;
        text.DOKill(false);
        isRunning = true;

        ImageGlyph.gameObject.SetActive(false);
        _txtRuby.text = string.Empty;

        int name_id = (int)mmCurrentScenario["name_id"];
        // A name_id with no display name hides the name plate; the known IDs also set a fixed
        // reading text above it.
        if (mmDisplayNames[name_id.ToString()] == null)
        {
            TextName.gameObject.SetActive(false);
        }
        else
        {
            TextName.text = (string)mmDisplayNames[name_id.ToString()];


            TextName.gameObject.SetActive(true);

            switch (name_id)
            {
                case 2:
                    _txtRuby.text = "カ キ ウ チ  マ サ キ";
                    break;
                case 3:
                    _txtRuby.text = "サ  シ  ハ  ラ    トオル";
                    break;
                case 4:
                    _txtRuby.text = "タ チ カ ワ  タ  ス  ケ";
                    break;
                case 5:
                    _txtRuby.text = "ナ  ニ  シ   ト モ ア キ";
                    break;
                case 6:
                    _txtRuby.text = "ハイザキ   スバル";
                    break;
                case 7:
                    _txtRuby.text = "マ  ミ  ヤ    ユ    キ    オ";
                    break;
                case 8:
                    _txtRuby.text = " ヤ    イ    ダ    タクミ";
                    break;
              default:
                  break;
            }
        }

        var visiable = (bool)mmCurrentScenario["is_box_visible"];
        ImageTextBox.gameObject.SetActive(visiable);

        //キャラクターリセット
        foreach (Transform child in LeftCharacters.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in CenterCharacters.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in RightCharacters.transform)
        {
            Destroy(child.gameObject);
        }
       

        int effectID = mmCurrentScenario["effect_id"].AsInt;

        //画面演出中の場合は演出完了後に次へ
        float currentBoxEffectDuration = mmCurrentScenario["effect_duration"].AsFloat;
        // On auto lines a positive effect_duration blocks clicks until the timer ends. An
        // effect_id of 0 becomes 99, which matches no fade case and keeps the typing completion
        // from advancing, so the timer callback advances instead.
        if ((bool)mmCurrentScenario["auto"])
        {
            if (currentBoxEffectDuration > 0)
            {
                isCurrentBoxEffectFinish = false;
            }

            if (effectID == 0)
            {
                effectID = 99;
            }
        }
        else
        {
            isCurrentBoxEffectFinish = true;
        }

        if (_timerAction1 != null)
        {
            _timerAction1.Kill();
        }
        // When effect_duration has passed, the effect flag is cleared. An auto line whose text has
        // finished typing, or is empty, then moves to the next line. An auto line flagged "finish"
        // ends the scenario.
        _timerAction1 = DOTween.Sequence().AppendInterval(currentBoxEffectDuration).AppendCallback(() =>
         {
             bool isAutoFinish = (bool)mmCurrentScenario["auto"] && (bool)mmCurrentScenario["finish"];
             isCurrentBoxEffectFinish = true;
             if (string.IsNullOrEmpty((string)mmCurrentScenario["text"]))
             {
                 isRunning = false;
             }

             if (!isRunning)
             {
                 ImageGlyph.gameObject.SetActive(true);
             }

             if ((bool)mmCurrentScenario["auto"] && !isRunning)
             {
                 currentScenarioProg++;
                 ShowText();
             }
             else if (mmScenarios[currentScenarioProg] == null)
             {
                 isFinish = true;
             }

             if (isAutoFinish)
             {
                 isFinish = true;
                 FinishScenario();
             }
         });
        _timerAction1.Play();


        //ぼかし（メインカメラフィルター・これの解除は黒もしくは白フェード入った時．）
        string note = (string)mmCurrentScenario["note"];
        // Tags such as ぼかしIN_0.5 in the note start the blur; ShowBlurEffect has the details.
        ShowBlurEffect(note);

        //フェード効果
        Debug.Log("フェード Scenario " + effectID);
        // Effect 1 fades black in to the value from GetFadeEndValue, 2 fades black out, 3 fades
        // white in and 4 fades white out, each over effect_duration.
        switch (effectID)
        {
            case 1://黒フェードIN
                var fadeEndValue = GetFadeEndValue(note);

                ImageFade.color = new Color(Color.black.r, Color.black.g, Color.black.b, 0f);
                ImageFade.DOFade(fadeEndValue, currentBoxEffectDuration);
                break;
            case 2://黒フェードOUT
                ImageFade.color = new Color(Color.black.r, Color.black.g, Color.black.b, 1f);
                ImageFade.DOFade(0f, currentBoxEffectDuration);
                break;
            case 3://白フェードIN
                ImageFade.color = new Color(Color.white.r, Color.white.g, Color.white.b, 0f);
                ImageFade.DOFade(1f, currentBoxEffectDuration);
                break;
            case 4://白フェードOUT
                ImageFade.color = new Color(Color.white.r, Color.white.g, Color.white.b, 1f);
                ImageFade.DOFade(0f, currentBoxEffectDuration);
                break;
        }

        //画面演出
        if (0 <= note.IndexOf("画面揺れA"))
        {
            if (scenarioGroupKey.Equals("chara05") && scenarioNo == 9 && currentScenarioProg == 13 || scenarioGroupKey.Equals("chara05") && scenarioNo == 10 && currentScenarioProg == 13)
            {
                //最初のEPの時の地響きのSEは先にならすようにする
                if (isSkip == false)
                {
                    DOVirtual.DelayedCall(1f, () =>
                    {
                        AudioManager.Instance.StopSE();
                        ScreenVibration();
                    }, true);
                }
            }
            else
            {
                ScreenVibration();
            }
        }
        if (0 <= note.IndexOf("画面揺れB"))
        {
            CharacterJump(CenterCharacters.transform);
        }

        if (0 <= note.IndexOf("画面揺れC"))
        {
            ScreenMicroVibration();
        }

        if (0 <= note.IndexOf("めまい"))
        {
            Dizzy();
        }

        //BGM
        int bgm_id = mmCurrentScenario["bgm_id"].AsInt;
        // A bgm_id of 0 or less keeps the current BGM.
        if (bgm_id >= 1)
        {
            audioManager.PlayBgm(bgm_id);
        }

        //SE
        JSONNode ses = mmCurrentScenario["se"].AsArray;
        for (int s = 0; s <= ses.Count - 1; s++)
        {
            JSONNode se = ses[s].AsObject;
            int se_id = (int)se["se_id"];
            Debug.Log("SE ID:" + se_id);
            audioManager.PlaySE(se_id);

            //バイブ
            if (se_id == 11 || se_id == 21)
            {
                Handheld.Vibrate();
            }
        }

        //VOICE
        JSONNode voices = mmCurrentScenario["voice"].AsArray;
        for (int v = 0; v <= voices.Count - 1; v++)
        {
            JSONNode voice = voices[v].AsObject;
            int voice_id = (int)voice["voice_id"];
            Debug.Log("VOICEID:" + voice_id.ToString());
            audioManager.PlayVoice(voice_id);
        }

        //キャラ表示
        JSONNode character = mmCurrentScenario["character"].AsArray;
        for (int c = 0; c <= character.Count - 1; c++)
        {
            JSONNode ch = character[c].AsObject;
            int characterId = (int)ch["character_id"];
            int patternId = (int)ch["pattern_id"];
            int position = (int)ch["position"];
            int animation = (int)ch["animation"];
            // duration is how long this character blocks advancing; see the timer below.
            float duration = (float)ch["duration"];
            bool grayscale = (bool)ch["grayscale"];
            string tcNote = string.Empty;
            if ((string) ch["tc_note"] != null) {
                tcNote = (string)ch["tc_note"];
            }
            bool isShake = true;

            ScenarioCharacterParts parts = null;
            // Only positions 1, 2 and 3 map to a slot. Only the center slot is passed isShake
            // true, and each slot's scale is reset to 1 at once.
            switch (position)
            {
                case 1:
                    parts = LeftCharacters.GetComponent<ScenarioCharacterParts>();
                    parts.transform.GetComponent<RectTransform>().DOScale(1,  0);                
                    isShake = false;
                    break;
                case 2:
                    parts = CenterCharacters.GetComponent<ScenarioCharacterParts>();
                    parts.transform.GetComponent<RectTransform>().DOScale(1, 0);
                    break;
                case 3:
                    parts = RightCharacters.GetComponent<ScenarioCharacterParts>();
                    parts.transform.GetComponent<RectTransform>().DOScale(1, 0);
                    isShake = false;
                    break;
                default:
                    break;
            }

            parts.SetCharacter(characterId, patternId, grayscale, tcNote, animation, duration, isShake);
            if (!grayscale)
            {
                // Characters that are not greyed out move to sibling index 2, above lower
                // siblings.
                parts.transform.SetSiblingIndex(2);
            }

            if (0 <= tcNote.IndexOf("画面揺れB"))
            {
                CharacterJump(parts.transform);
            }

            // Each character starts its own timer, and any of them sets the flag back to true when
            // it ends, so the shortest duration decides when clicks work again.
            isCurrentBoxCharacterEffectFinish = false;
            _timerAction2 = DOTween.Sequence().AppendInterval(duration).AppendCallback(() =>
            {
                isCurrentBoxCharacterEffectFinish = true;
            });
            _timerAction2.Play();
        }

        //背景演出（バイト舞姫）
        if (scenarioGroupKey.Equals("chara06") && scenarioNo == 2)
        {
            if (currentScenarioProg == 6)
            {
                ImageBgDammy.color = new Color(1f, 1f, 1f, 0);
                ImageBgDammy.gameObject.SetActive(true);
                ImageHaizakiBgFilter.color = new Color(1f, 1f, 1f, 0);
                ImageHaizakiBgFilter.gameObject.SetActive(true);

                DOVirtual.DelayedCall(0.6f, () =>
                {
                    ImageBgDammy.DOFade(1f, 1f);
                    ImageBgFilter.DOFade(0f, 1.0f);
                    ImageHaizakiBgFilter.DOFade(1f, 1.0f);
                }, true);
            }
            else
            {
                ImageBgDammy.gameObject.SetActive(false);
                ImageHaizakiBgFilter.gameObject.SetActive(false);
                ImageBgFilter.color = new Color(1f, 1f, 1f, 1f);
            }
        }

        //背景演出（指原）
        if (scenarioGroupKey.Equals("chara03") && scenarioNo == 2)
        {
            if (currentScenarioProg == 0)
            {
                var imgFilter = _imgSashiharaOriginal.transform.Find("imgFilter").GetComponent<Image>();
                var imgBg = _imgSashiharaOriginal.transform.Find("imgBg").GetComponent<Image>();
                _imgSashiharaOriginal.GetComponent<CanvasGroup>().alpha = 1;
                imgFilter.color = new Color(1f, 1f, 1f, 0);
                imgBg.color = new Color(0f, 0f, 0f, 0);

                _imgSashiharaOriginal.gameObject.SetActive(true);

                DOVirtual.DelayedCall(1f, () =>
                {
                    imgFilter.DOFade(1f, 1f);
                    imgBg.DOFade(0.25f, 1f);

                    
                }, true);
            }
            else if (currentScenarioProg >= 3)
            {
                _imgSashiharaOriginal.gameObject.SetActive(false);
            }

        }
        else
        {
            _imgSashiharaOriginal.gameObject.SetActive(false);
        }


        //背景（真ん中）
        JSONNode bg_ids = mmCurrentScenario["bg_id"].AsArray;
        int bgID = 0;//背景アニメ表示用
        // With several bg_id entries the last one sets both the sprite and bgID.
        for (int b = 0; b <= bg_ids.Count - 1; b++)
        {
            string fileName = (string)mmBgImgs[(string)bg_ids[b]];
            fileName = fileName.Replace(".jpg", string.Empty);
            Sprite sprite = FileManager.Instance.GetSpriteFromFile("scenarios/bgs/" + fileName);


            ImageBg.sprite = sprite;

            // The number used to choose the filter comes from the digits in the file name, so
            // "bg12" gives 12; a name with no digits makes int.Parse throw.
            string bgimgID = Regex.Replace(fileName, "[^0-9]+", string.Empty);
            bgID = int.Parse(bgimgID);
        }

        //フィルター演出
        switch (bgID)
        {
            case 1:
            case 3:
            case 6:
            case 7:
            case 8:
            case 9:
            case 12:
            case 14:
            case 16:
            case 17:
            case 18:
            case 19:
            case 21:
            case 24:
            case 28:
            case 33:
            case 35:
            case 36:
            case 38:
                ImageBgFilter.sprite = Resources.Load<Sprite>("scenarios/filter00");
                ImageBgFilter.gameObject.SetActive(true);
                break;
            case 2:
            case 4:
            case 5:
            case 30:
            case 37:
                ImageBgFilter.sprite = Resources.Load<Sprite>("scenarios/filter01");
                ImageBgFilter.gameObject.SetActive(true);
                break;
            case 20:
            case 29:
                ImageBgFilter.sprite = Resources.Load<Sprite>("scenarios/filter02");
                ImageBgFilter.gameObject.SetActive(true);
                break;
            case 23:
            case 34:
                ImageBgFilter.sprite = Resources.Load<Sprite>("scenarios/filter03");
                ImageBgFilter.gameObject.SetActive(true);
                break;
            case 13:
                ImageBgFilter.gameObject.SetActive(false);
                break;
            default:
                ImageBgFilter.gameObject.SetActive(false);
                break;
        }

        message = (string)mmCurrentScenario["text"];
        // Name placeholders are replaced before typing, so the typing speed and the log use the
        // replaced text.
        message = Common.GetUserNameReplace(message);


        // Types at 0.07 seconds per character, so 50 characters take 3.5 seconds.
        text.DOText(message, message.Length * 0.07f).SetEase(Ease.Linear).OnComplete(() => {
            Debug.Log("表示完了やで？");
            isRunning = false;
            // The glyph appears only once the effect and character timers have also ended.
            if (isCurrentBoxEffectFinish && isCurrentBoxCharacterEffectFinish)
            {
                ImageGlyph.gameObject.SetActive(true);
            }
            // Only auto lines with effect_id 0 continue on their own, and only when the text is
            // not empty; other lines only check whether this was the last line.
            if ((bool)mmCurrentScenario["auto"] && effectID == 0)
            {
                if (isCurrentBoxEffectFinish && isCurrentBoxCharacterEffectFinish && message.Length > 0)
                {
                    currentScenarioProg++;
                    ShowText();
                }
            }
            else
            {
                Debug.Log("ノットオート進行");
                if (mmScenarios[currentScenarioProg + 1] == null)
                {
                    isFinish = true;
                }
            }
        });

        // The log gets the name line, when the name plate is shown, and the text, but only for
        // visible boxes with text.
        if (visiable && !message.Equals(string.Empty))
        {
            string tmpText = string.Empty;

            if (TextName.gameObject.activeSelf)
            {
                tmpText = TextName.text + "\n";
            }

            currentTextLog = currentTextLog + "\n" + tmpText + message + "\n";
            TextLog.text = currentTextLog;

            // The log text is resized to its preferred height so the scroll view can scroll
            // through all of it.
            TextLog.rectTransform.sizeDelta = new Vector2(TextLog.rectTransform.sizeDelta.x, TextLog.preferredHeight);

            scrollRect.verticalNormalizedPosition = 0.1f;
        }
    }

    /// <summary>
    /// Reads an end alpha from a tag such as 黒フェード_0.5, giving 0.5, and defaults to 1 (fully
    /// opaque). The value needs a fractional part, so "1.0" matches while "1" does not. Parsing
    /// uses the invariant culture, so the decimal point is always '.'.
    /// </summary>
    private float GetFadeEndValue(string note)
    {
        float fade_end_value = 1f;

        Regex regex = new Regex(@"\b黒フェード_(?<Value>([1-9]\d*|0)(\.\d+))+\b", RegexOptions.IgnoreCase);
        Match m = regex.Match(note);
        if (m.Success)
        {
            fade_end_value = float.Parse(m.Groups["Value"].ToString(), CultureInfo.InvariantCulture);
        }

        return fade_end_value;
    }

    /// <summary>
    /// ぼかしIN_x fades the blur image in from clear over x seconds, and ぼかしOUT_x fades it out from
    /// opaque and then hides it. When both tags are present, only IN is used.
    /// </summary>
    private void ShowBlurEffect(string note)
    {
        Regex regex = new Regex(@"\bぼかしIN_(?<Value>([1-9]\d*|0)(\.\d+))+\b", RegexOptions.IgnoreCase);
        Match m = regex.Match(note);

        Regex regex2 = new Regex(@"\bぼかしOUT_(?<Value>([1-9]\d*|0)(\.\d+))+\b", RegexOptions.IgnoreCase);
        Match m2 = regex2.Match(note);

        if (m.Success)
        {
            _imgBlur.color = new Color(1f, 1f, 1f, 0f);
            _imgBlur.gameObject.SetActive(true);
            var val = float.Parse(m.Groups["Value"].ToString(), CultureInfo.InvariantCulture);
            _imgBlur.DOFade(1f, val);
        }
        else if (m2.Success)
        {
            _imgBlur.color = new Color(1f, 1f, 1f, 1f);
            _imgBlur.gameObject.SetActive(true);
            var val = float.Parse(m2.Groups["Value"].ToString(), CultureInfo.InvariantCulture);
            DOTween.Sequence().Append(_imgBlur.DOFade(0f, val)).AppendCallback(() =>
            {
                _imgBlur.gameObject.SetActive(false);
            }).Play();
        }
    }

    /// <summary>
    /// 全部表示
    /// </summary>
    private void ShowTextAll()
    {
        Debug.Log("ShowTextAll");

        // Because the typing tween is killed without completing, its OnComplete never runs, so
        // this method sets the running flag, the glyph and the finish check itself.
        text.DOKill(false);
        text.text = Common.GetUserNameReplace((string)mmCurrentScenario["text"]);
        isRunning = false;
        ImageGlyph.gameObject.SetActive(true);

        if (mmScenarios[currentScenarioProg + 1] == null)
        {
            isFinish = true;
        }
    }

    /// <summary>
    /// シナリオ終了
    /// </summary>
    private void FinishScenario()
    {
        if (isDestroy)
        {
            return;
        }

        AudioManager.Instance.StopVoice();

        gameManager.SetIsSingleCharacterEventRead(CharacterID, _hurdleNo, 1);
        gameManager.SetIsReadScenario(scenarioGroupKey, scenarioNo, 1);
        Debug.Log("FinishScenarioキャラID:" + CharacterID + " シナリオNO:" + scenarioNo + " ハードルNO:" + _hurdleNo);

        //キャラクター開放？
        if (scenarioGroupKey.Contains("chara"))
        {
            // Removes "chara" and the digit after it, so "chara05" becomes "5". Character 5 is
            // then opened only after scenario 0.
            string chara_id = Regex.Replace(scenarioGroupKey, "chara[0-9]", String.Empty);
            int id = int.Parse(chara_id);
            if (id > 0 && scenarioNo == 0)
            {
                gameManager.SetIsSingleCharacterOpen(id, 1);
            }
        }

        //追加シナリオ再生
        int nextPlayScenarioNo = -1;
        string nextPlayScenarioKey = string.Empty;
        int hurdleNo = 0;

        //奈仁士
        if (scenarioGroupKey.Equals("chara05"))
        {
            nextPlayScenarioKey = "chara05";
            hurdleNo = 5;

            int nanishiHair = gameManager.GetNanishiHairColorChoice(nanishiType);

            if (scenarioNo == 3)
            {

                if (nanishiHair == 1)
                {
                    nextPlayScenarioNo = 5; //白？
                }
                else
                {
                    nextPlayScenarioNo = 4;//基本
                }
            }
            else if (scenarioNo == 4 || scenarioNo == 5)
            {

                switch (nanishiHair)
                {
                    case 1:
                        nextPlayScenarioNo = 6; //白
                        break;
                    case 2:
                        nextPlayScenarioNo = 7; //グレー
                        break;
                    default:
                        nextPlayScenarioNo = 8;//黒
                        break;
                }
            }
            else if (scenarioNo == 6 || scenarioNo == 7 || scenarioNo == 8)
            {
                if (nanishiHair == 1)
                {

                    nextPlayScenarioNo = 10; //白？
                }
                else
                {
                    nextPlayScenarioNo = 9;//基本
                }
            }
            else
            {
                //処理なし
            }


        }

        //ここまででナニシトモアキが入っているか？
        if (nextPlayScenarioNo >= 0)
        {
            //初期化を付与
            scenarioNo = nextPlayScenarioNo;
            _loadingShow = 0;
            text.DOKill(false);
            currentScenarioProg = 0;
            isRunning = false;
            isFinish = false;
            text.text = string.Empty;
            Loading2();

            // While skipping, each follow-up is finished at once in turn, so a skip at number 3
            // goes through the chain until a number with no follow-up is reached.
            if (isSkip)
            {
                isSkip = true;
                isFinish = true;
                isRunning = false;
                FinishScenario();
                text.DOKill(false);
            }


        }
        else
        {
            if (_endEvent)
            {
                Debug.Log("エンディングイベントなのでーーーーー");
                gameManager.SetShowedGroupNakabiEvent(GroupID, 1);
                gameManager.SetShowedSingleEndEvent(CharacterID, 1);
            }
            isDestroy = true;
            _timerAction1.Kill();
            _timerAction2.Kill();
            gameManager.postCheckEnabled = true;

            if (!MultiSceneManager.Instance._activeScene.Equals("PartTimeScene"))
            {
                AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
            }

            AudioManager.Instance.StopSE();
            AudioManager.Instance.StopVoice();

            Hashtable param = new Hashtable();
            param.Add("scenarioGroupKey", scenarioGroupKey);
            param.Add("scenarioNo", scenarioNo);
            param.Add("isSkip", isSkip);

            NotificationCenter.DefaultCenter.PostNotification(this, "ScenarioDialogFinishScenarioFadeStart", param);
        }
    }

    /// <summary>
    /// スキップ
    /// </summary>
    private void OnSkip()
    {
        if (isSkip)
        {
            return;
        }

        Debug.Log("OnSkip");
        AudioManager.Instance.PlaySE("sounds/ses/button00");

        isSkip = true;
        isFinish = true;
        isRunning = false;
        FinishScenario();
        text.DOKill(false);
    }

    /// <summary>
    /// テキストボックスクリック
    /// </summary>
    void OnTextBoxClick()
    {
        if (logs.gameObject.activeSelf)
        {
            // 全文 Log表示中の場合
            return;
  
        }

        Debug.Log("OnTextBoxClick");

        if (isFinish)
        {
            FinishScenario();
        }
        else if (isRunning)
        {
            ShowTextAll();
            isRunning = false;
        }
        else
        {
            Debug.Log("OnTextBoxClick");
            if (!isRunning && isCurrentBoxCharacterEffectFinish && isCurrentBoxEffectFinish)
            {
                ImageGlyph.gameObject.SetActive(true);
                currentScenarioProg++;
                ShowText();
            }

        }

    }

    /// <summary>
    /// Logクリック
    /// </summary>
    void OnLogClick()
    {
        AudioManager.Instance.PlaySE("sounds/ses/button00");
        logs.gameObject.SetActive(true);
        // Starts the log scrolled to the bottom, at the newest entries.
        scrollRect.verticalNormalizedPosition = 0.0f;

    }

    /// <summary>
    /// 画面演出
    /// </summary>
    void ScreenVibration()
    {
        Vector3 pos = Vector3.zero;
        screenObj.transform.DOShakePosition(0.24f, 30f, 25, 90f).OnComplete(() =>
        {
            screenObj.transform.localPosition = pos;
       });
    }

    void CharacterJump(Transform character)
    {
        // One 30-unit hop that lands back at its current position, in 0.175 seconds.
        character.transform.DOLocalJump(character.transform.localPosition, 30, 1, 0.175f);
    }

    /// <summary>
    /// A lighter, longer shake than ScreenVibration (0.3 seconds, strength 7), also ending at the
    /// origin.
    /// </summary>
    void ScreenMicroVibration()
    {
        Vector3 pos = Vector3.zero;
        screenObj.transform.DOShakePosition(0.3f, 7f, 15, 90f).OnComplete(() =>
        {
            screenObj.transform.localPosition = pos;
        });
    }

    /// <summary>
    /// Darkens the fade image to 0.3 alpha over 0.5 seconds and clears it over 0.5 seconds with no
    /// pause between.
    /// </summary>
    void Dizzy()
    {
        ImageFade.color = new Color(Color.black.r, Color.black.g, Color.black.b, 0f);
        Fade(0.3f, .50f, 0, 0.50f);
    }

    void Fade(float fadeInValue, float fadeInDuration, float fadeStay, float fadeOutDuration)
    {
        // The fade-out starts after the fade-in, with fadeStay added as a delay in between.
        DOTween.Sequence().Append(FadeIn(fadeInValue, fadeInDuration)).Append(FadeOut(0, fadeOutDuration).SetDelay(fadeStay));
    }

    Tweener FadeIn(float value = 1.0f, float duration = 1.0f)
    {
        return ImageFade.DOFade(value, duration);
    }

    Tweener FadeOut(float value = 0.0f, float duration = 1.0f)
    {
        return ImageFade.DOFade(value, duration);
    }

    void OnValidate()
    {
        if (isTest)
        {
            isTest = false;
        }
    }
}
