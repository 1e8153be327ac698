/*
 * Plays one scripted scenario as a text-adventure screen. Start loads the chosen scenario and its
 * lookup tables from JSON resources, then ShowText draws the line at currentScenarioProg (name,
 * text box, characters, background and filter, sound, screen effects) and types out its text.
 * Clicks and the skip button move through the lines, using the shared isRunning and isFinish flags
 * to decide whether to reveal, advance or end. Auto lines advance on timers tied to the current
 * index. Once the index passes the last line, the next click or skip calls FinishScenario, which
 * records progress in GameManager and loads another scenario or the talk, home or album scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System;
using SimpleJSON;
using UniRx;

public class ScenarioScene : MonoBehaviour
{
    private GameManager gameManager;
    #region 
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private Transform screenObj;
    [SerializeField]
    private Image ImageFade;
    [SerializeField]
    private Image ImageBg;
    [SerializeField]
    private Image ImageBgFilter;
    [SerializeField]
    private GameObject LeftCharacters;
    [SerializeField]
    private GameObject CenterCharacters;
    [SerializeField]
    private GameObject RightCharacters;
    [SerializeField]
    private Image ImageStill;
    [SerializeField]
    private Image ImageTextBox;
    [SerializeField]
    private Image ImageGlyph;
    [SerializeField]
    private Text text;
    [SerializeField]
    private Button ButtonSkip;
    [SerializeField]
    private Text TextName;
    [SerializeField]
    private Button button;
    [SerializeField]
    private Button ButtonLog;
    [SerializeField]
    private GameObject logs;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private RectTransform content;
    [SerializeField]
    private Text TextLog;
    [SerializeField]
    private Button ButtonLogClose;
    UnityEngine.U2D.SpriteAtlas targetAtlas;
    #endregion

    #region　テスト
    /// <summary>
    /// Inspector-only flag; OnValidate clears it as soon as it is set, and nothing else reads it.
    /// </summary>
    [SerializeField]
    private bool isTest = false;
    #endregion

    /// <summary>
    /// 置き換えパラメータ
    /// </summary>
    public Parameter Param;
    
    /// <summary>
    /// 置き換えパラメータクラス
    /// </summary>
    public class Parameter
    {
        /// <summary>
        /// シナリオ群ID
        /// </summary>
        public string scenarioGroupKey = "chara01";

        /// <summary>
        /// シナリオNO
        /// </summary>
        public int scenarioNo = 2;

        /// <summary>
        /// Passed to GameManager in FinishScenario as the group whose event is marked as shown.
        /// </summary>
        public int GroupID = 0;

        /// <summary>
        /// Passed to GameManager in FinishScenario as the character whose end event is marked as
        /// shown.
        /// </summary>
        public int CharacterID = 0;

        /// <summary>
        /// シナリオ終了時の遷移先
        /// 0ならToptopに、0以外ならフォトアルバムに戻す
        /// </summary>
        public int replaceSceneType;
    }

    #region JSON (mm~)
    
    /// <summary>
    /// シナリオ
    /// </summary>
    private JSONNode mmScenarios;

    /// <summary>
    /// キャラパターン
    /// </summary>
    private JSONNode mmCharacters;

    /// <summary>
    /// BGイメージ
    /// </summary>
    private JSONNode mmBgImgs;

    /// <summary>
    /// キャラ名
    /// </summary>
    private JSONNode mmDisplayNames;

    /// <summary>
    /// BGM
    /// </summary>
    private JSONNode mmBgms;

    /// <summary>
    /// SE
    /// </summary>
    private JSONNode mmSes;

    /// <summary>
    /// VOICE
    /// </summary>
    private JSONNode mmVoices;
    #endregion

    #region 変数

    /// <summary>
    /// 現在のシナリオ
    /// </summary>
    private JSONNode mmCurrentScenario;

    /// <summary>
    /// シナリオの進行度
    /// </summary>
    private int currentScenarioProg;
    #endregion

    #region 制御パラメータ
    //-------------
    // ここから制御系のパラメータです
    //-------------
    /// <summary>
    /// 文字表示アニメーション中かどうかを判定する
    /// </summary>
    private bool isRunning = false;

    /// <summary>
    /// シナリオが清算したかどうかを判定する
    /// </summary>
    private bool isFinish = false;
    #endregion

    #region SE,BGM関連
    /// <summary>
    /// Cached in Awake; ShowText plays each line's BGM, SE and voice ids through it.
    /// </summary>
    AudioManager audioManager = null;
    #endregion

    void Awake()
    {
        // Param stays null unless a scene-load handler has assigned it, so opening the scene on
        // its own plays group chara01, scenario 2, and leaves through the replaceSceneType 0 path.
        if (Param == null)
        {
            Param = new Parameter();
            Param.GroupID = 0;
            Param.CharacterID = 0;
            Param.scenarioGroupKey = "chara01";
            Param.scenarioNo = 2;
            Param.replaceSceneType = 0;
        }
        Debug.Log("ScenarioScene Awake" + Param.scenarioGroupKey);
        // Singletons are cached here so that Start, ShowText and FinishScenario do not look them
        // up again.
        gameManager = GameManager.Instance;
        audioManager = AudioManager.Instance;
    }
    
    void Start()
    {
        Debug.Log("シナリオキーは " + Param.scenarioGroupKey + " です。");
        #region mmScenario JSONを取得、変数に格納
        // ゲーム内設定を取得
        TextAsset file_scenario = Instantiate(Resources.Load("infos/mojimoji/scenario")) as TextAsset;
        JSONNode jsons_scenario = JSONNode.Parse(file_scenario.text);

        // The scenario file is keyed by group key, and each group holds its scenarios by number.
        // mmScenarios becomes the list of lines that ShowText walks by index.
        if(jsons_scenario[Param.scenarioGroupKey] != null)
        {
            mmScenarios = jsons_scenario[Param.scenarioGroupKey][Param.scenarioNo];
        }
        // An unknown group key or scenario number leaves mmScenarios null, and the scene requests
        // HomeScene instead.
        if(mmScenarios == null)
        {
            // シナリオが存在しない場合は、強制的にHomeSceneに遷移するようにしてみる
            SceneManager.LoadScene("HomeScene");
        }

        TextAsset file_mmCharacters = Instantiate(Resources.Load("infos/mojimoji/Characters")) as TextAsset;
        JSONNode jsons_mmCharacters = JSONNode.Parse(file_mmCharacters.text);
        mmCharacters = jsons_mmCharacters["character_pattern"].AsObject;

        TextAsset file_mmBgImgs = Instantiate(Resources.Load("infos/mojimoji/background_img")) as TextAsset;
        mmBgImgs = JSONNode.Parse(file_mmBgImgs.text);

        TextAsset file_mmDisplayNames = Instantiate(Resources.Load("infos/mojimoji/display_name")) as TextAsset;
        mmDisplayNames = JSONNode.Parse(file_mmDisplayNames.text);

        TextAsset file_mmBgms = Instantiate(Resources.Load("infos/mojimoji/bgm")) as TextAsset;
        mmBgms = JSONNode.Parse(file_mmBgms.text);

        TextAsset file_mmSes = Instantiate(Resources.Load("infos/mojimoji/sound_effect")) as TextAsset;
        mmSes = JSONNode.Parse(file_mmSes.text);

        TextAsset file_mmVoices = Instantiate(Resources.Load("infos/mojimoji/voice")) as TextAsset;
        mmVoices = JSONNode.Parse(file_mmVoices.text);
        #endregion

        #region ボタン登録
        button.onClick.AddListener(() => OnTextBoxClick());
        ButtonSkip.onClick.AddListener(() => OnSkip());
        ButtonLog.onClick.AddListener(() => OnLogClick());
        // Closing the log only hides the panel; its text keeps growing as ShowText appends lines.
        ButtonLogClose.onClick.AddListener(() => logs.gameObject.SetActive(false));
        #endregion

        //ログを初期化
        TextLog.text = string.Empty;

        #region シナリオ表示
        ShowText();
        #endregion

        #region DOTween設定（細かい動きをしないやつ）
        // Bobs the next-line glyph forever: it moves to local Y 40 and back, 0.4 s each way,
        // snapping to whole pixels.
        ImageGlyph.transform.DOLocalMoveY(40f, 0.4f, true).SetEase(Ease.Linear).SetLoops(-1,LoopType.Yoyo);
        #endregion
	}

    #region シナリオを表示する関数(ShowText)
    /*
     * シナリオを表示する関数です。
     * */
    private void ShowText()
    {
        //もうシナリオが無い場合は終わらせる
        if (mmScenarios[(currentScenarioProg)] == null)
        {
            // Nothing is drawn for the missing line; the next click or skip sees isFinish and
            // calls FinishScenario.
            isFinish = true;
            return;
        }
        mmCurrentScenario = mmScenarios[(currentScenarioProg)];

        //ログを記録しておく
        string beforeLogText = TextLog.text;

        text.text = string.Empty;
        // Stays true until the typing tween completes or ShowTextAll cuts it short; the click and
        // skip handlers branch on it.
        isRunning = true;

        // The glyph stays hidden while the text types and reappears when typing ends.
        ImageGlyph.gameObject.SetActive(false);

        //#→ 1.パーサーはキャラの名前表示で利用します。
        //つまり表示非表示

        int nameID = mmCurrentScenario["name_id"];
        // name_id is looked up as a string key in the display-name table; an id with no entry
        // hides the name plate for this line.
        if (mmDisplayNames[nameID.ToString()] == null)
        {
            TextName.gameObject.SetActive(false);
        }
        else
        {
            TextName.text = mmDisplayNames[nameID.ToString()];
            TextName.gameObject.SetActive(true);
        }

        bool isBoxVisible = mmCurrentScenario["is_box_visible"];
        ImageTextBox.gameObject.SetActive(isBoxVisible);

        #region キャラを破棄する
        //キャラを破棄する
        foreach (Transform child in LeftCharacters.transform)
        {
            // All three character slots are emptied on every line, so only the characters listed
            // in this line are drawn.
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

        #endregion

        #region 表現

        int effectID = mmCurrentScenario["effect_id"].AsInt;
        // An effect_id of 0 or a missing one skips both the fade and the effect-driven auto
        // advance; auto lines without an effect advance from the typing OnComplete instead.
        if (0 < effectID)
        {
            float duration = mmCurrentScenario["effect_duration"].AsFloat;

            //autoがtrueだったら次のシナリオを実施
            if (mmCurrentScenario["auto"])
            {
                // The timer is disposed with this object and does nothing once the line has already advanced.
                int scheduledProg = currentScenarioProg;
                Observable
                  .Timer(TimeSpan.FromSeconds(duration))
                  .Where(_ => scheduledProg == currentScenarioProg)
                  .Subscribe(_ =>
                  {
                      currentScenarioProg = currentScenarioProg + 1;
                      ShowText();
                  })
                  .AddTo(this); 
            }

            switch (effectID)
            {
                // Effects 1 and 3 fade a clear overlay to opaque (black or white), and 2 and 4
                // fade an opaque overlay to clear; each takes effect_duration seconds.
                case 1:
                    ImageFade.color = new Color(Color.black.r, Color.black.g, Color.black.b, 0);
                    ImageFade.DOFade(1, duration);
                    break;
                case 2:
                    ImageFade.color = new Color(Color.black.r, Color.black.g, Color.black.b, 1);
                    ImageFade.DOFade(0, duration);
                    break;
                case 3:
                    ImageFade.color = new Color(Color.white.r, Color.white.g, Color.white.b, 0);
                    ImageFade.DOFade(1, duration);
                    break;
                case 4:
                    ImageFade.color = new Color(Color.white.r, Color.white.g, Color.white.b, 1);
                    ImageFade.DOFade(0, duration);
                    break;
            }
        }

        // The note is searched for each marker in turn, so one line can trigger several of the
        // screen effects below.
        string note = mmCurrentScenario["note"];
        //#画面ふるえ
        if (0 <= note.IndexOf("画面揺れA"))
        {
            ScreenVibration();
        }
        //#垂直移動
        if (0 <= note.IndexOf("画面揺れB"))
        {
            // The jump always targets the center slot, whatever positions the line's characters
            // use.
            CharacterJump(CenterCharacters.transform);
        }

        //#画面微振動
        if (0 <= note.IndexOf("画面揺れC"))
        {
            ScreenMicroVibration();
        }
        //#めまい
        if (0 <= note.IndexOf("めまい"))
        {
            Dizzy();
        }


        #endregion

        #region #BGM
        //#BGM

        int bgm_id = mmCurrentScenario["bgm_id"].AsInt;
        // A bgm_id of 0 or a missing one leaves the current BGM playing.
        if (0 < bgm_id)
        {
            audioManager.PlayBgm(bgm_id);
        }

        #endregion

        #region #SOUND
        //#SE
        JSONNode ses = mmCurrentScenario["se"].AsArray;
        // Every SE listed for the line starts at the same moment, in array order; voices below
        // work the same way.
        for (int i = 0; i <= (ses.Count - 1); i++)
        {
            JSONNode se = ses[i].AsObject;
            int se_id = se["se_id"];
            Debug.Log("SE ID:" + se_id);
            audioManager.PlaySE(se_id);
        }

        //#VOICE
        JSONNode voices = mmCurrentScenario["voice"].AsArray;
        for (int i = 0; i <= (voices.Count - 1); i++)
        {
            JSONNode voice = voices[i].AsObject;
            int voice_id = voice["voice_id"];
            Debug.Log("VOICEID:" + voice_id);
            audioManager.PlayVoice(voice_id);
        }
        #endregion

        #region ポジション
        //#立ち絵
        //#宣言
        JSONNode characters = mmCurrentScenario["character"].AsArray;
        //配列分loop
        //1ポジションは2キャラまで表示可能
        for (int i = 0; i <= characters.Count - 1; i++)
        {
            JSONNode character = characters[i].AsObject;

            //パーサーを配置する
            //宣言
            int character_id = character["character_id"];
            int pattern_id = character["pattern_id"];
            // Position 1 is the left slot, 2 the center and 3 the right.
            int position = character["position"];
            bool grayscale = character["grayscale"];

            ScenarioCharacterParts parser = null;

            //３つしかpositionは無い
            switch (position)
            {
                case 1:
                    parser = LeftCharacters.GetComponent<ScenarioCharacterParts>();
                    // Side slots are drawn at 85% scale and the center at full size; a zero
                    // duration applies the scale at once.
                    parser.transform.GetComponent<RectTransform>().DOScale(0.85f, 0);
                    break;
                case 2:
                    parser = CenterCharacters.GetComponent<ScenarioCharacterParts>();
                    parser.transform.GetComponent<RectTransform>().DOScale(1f, 0);
                    break;
                case 3:
                    parser = RightCharacters.GetComponent<ScenarioCharacterParts>();
                    parser.transform.GetComponent<RectTransform>().DOScale(0.85f, 0);
                    break;
            }
            // Up to two characters can share a slot, so each character of the line is drawn
            // through the slot's parts component.
            parser.SetCharacter(character_id, pattern_id, grayscale);
        }
        #endregion

        #region 背景表示
        //#背景　指定されたものを前面に配置し、切り替える
        int bgNo = 0;
        // When several backgrounds are listed, each is loaded in turn and the last one stays. bgNo
        // keeps only the digits of the name, so a name such as bg_12.jpg gives 12; each name must
        // contain digits or int.Parse throws.
        JSONNode bgs = mmCurrentScenario["bg_id"].AsArray;
        for (int i = 0; i <= bgs.Count - 1; i++)
        {
            string bg_img = mmBgImgs[(string)bgs[i]];
            bg_img = bg_img.Replace(".jpg", String.Empty);
            ImageBg.sprite = Resources.Load<Sprite>("scenarios/bgs/" + bg_img);
            bgNo = int.Parse(System.Text.RegularExpressions.Regex.Replace(bg_img, @"[^0-9]+", ""));
        }

        //#背景色調
        switch (bgNo)
        {
            // bgNo selects a tint overlay: filter00, filter01, filter02 or filter03 for the listed
            // numbers. Number 13, any unlisted number, and 0 (no bg_id in the line) hide the
            // overlay.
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
            Sprite bgfilter_lightOrange = Resources.Load<Sprite>("scenarios/filter00");
            ImageBgFilter.sprite = bgfilter_lightOrange;
            ImageBgFilter.gameObject.SetActive(true);
            break;

            case 2:
            case 4:
            case 5:
            case 30:
            case 37:
                Sprite bgfilter_orange = Resources.Load<Sprite>("scenarios/filter01");
                ImageBgFilter.sprite = bgfilter_orange;
                ImageBgFilter.gameObject.SetActive(true);
                break;

            case 20:
            case 29:
            Sprite bgfilter_blue = Resources.Load<Sprite>("scenarios/filter02");
            ImageBgFilter.sprite = bgfilter_blue;
            ImageBgFilter.gameObject.SetActive(true);
            break;

            case 23:
            case 34:
            Sprite bgfilter_green = Resources.Load<Sprite>("scenarios/filter03");
            ImageBgFilter.sprite = bgfilter_green;
            ImageBgFilter.gameObject.SetActive(true);
            break;

            case 13:
            //フィルターはかけないので非表示にしておく。
            ImageBgFilter.gameObject.SetActive(false);
            
            break;

            default:
            ImageBgFilter.gameObject.SetActive(false);
            break;
        }
        #endregion
        #region テキスト表示
        // The raw text is read before the user-name placeholder is replaced; ShowTextAll repeats
        // the same replacement.
        string sText = mmCurrentScenario["text"];

        //#ユーザー名置き換え
        sText = Common.GetUserNameReplace(sText);

        //#テキスト表示
        //#ここはキャラ状態表示の後に記述しないと影響が出る
        text.DOText(sText, sText.Length * 0.07f).SetEase(Ease.Linear).OnComplete(() => 
        {
            Debug.Log("表示完了やで？");
            // Clearing isRunning here lets the next click advance instead of reveal.
            isRunning = false;

            //#グリフ表示
            ImageGlyph.gameObject.SetActive(true);
            // Auto lines without an effect wait the first character's duration, or 0 s when it is
            // absent. The same index guard as above drops the timer if the player has already
            // moved on.
            if (mmCurrentScenario["auto"] && effectID == 0)
            {
                float waitTime = 0;
                if (mmCurrentScenario["character"][0]["duration"] != null)
                {
                    waitTime = mmCurrentScenario["character"][0]["duration"];
                }
                int waitProg = currentScenarioProg;
                Observable
                  .Timer(TimeSpan.FromSeconds(waitTime))
                  .Where(_ => waitProg == currentScenarioProg)
                  .Subscribe(_ =>
                  {
                      currentScenarioProg = currentScenarioProg + 1;
                      ShowText();
                  })
                  .AddTo(this);
            }			
        });
        #endregion

        #region ログに記録する
        // Only lines shown in a visible text box and with non-empty text go into the log, as a
        // name line followed by a text line.
        if(isBoxVisible == true && !sText.Equals(string.Empty))
        {
            beforeLogText = beforeLogText + "\n" + TextName.text + "\n" + sText + "\n";
            TextLog.text = beforeLogText;

            //#スクロールバーを一番したへ持って行く
            TextLog.rectTransform.sizeDelta = new Vector2 (TextLog.rectTransform.sizeDelta.x, TextLog.preferredHeight);
            scrollRect.verticalNormalizedPosition = 0.1f;
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// show_text_allメソッド
    /// </summary>
    private void ShowTextAll()
    {
        // Killing without completing skips the typing tween's OnComplete. A line revealed this way
        // therefore starts no auto-advance timer from there and leaves isRunning and the glyph to
        // the lines below.
        text.DOKill(false);
        //#ユーザー名置き換え
        string sText = Common.GetUserNameReplace(mmCurrentScenario["text"]);
        text.text = sText;
        isRunning = false;

        //#グリフ表示
        ImageGlyph.gameObject.SetActive(true);
    }

    #region シナリオ終了イベント
    /// <summary>
    /// Runs once the index has passed the last line. It stores what was seen, then picks the next
    /// scene from Param.
    /// </summary>
    void FinishScenario()
    {
        //#グループにシナリオ再生設定を行う。
        gameManager.SetShowedGroupNakabiEvent(Param.GroupID, 1);
        //#SingleキャラにシナリオEND再生設定を行う。
        gameManager.SetShowedSingleEndEvent(Param.CharacterID, 1);
        Debug.Log("FinishScenarioキャラID:" + Param.CharacterID + " シナリオNO:" + Param.scenarioNo);

        // Removes chara and one digit, so chara05 leaves 5. Finishing scenario 0 of a character
        // group opens that single character in GameManager.
        if(Param.scenarioGroupKey.Contains("chara"))
        {
            //chara1などから数字部分を抜き取る
            string value = System.Text.RegularExpressions.Regex.Replace(Param.scenarioGroupKey, @"chara[0-9]", "");
            int num = int.Parse(value);
            if(num > 0 && Param.scenarioNo == 0)
            {
                gameManager.SetIsSingleCharacterOpen(num, 1);
            }
        }

        int nextScenarioNo = -1;
        string nextScenarioGroupKey = string.Empty;
        int nextCharacterID = 0;

        // Only group chara05 chains scenarios, branching on the stored choice: 2 leads to 4 when
        // choice is 1 and to 3 otherwise; 3 or 4 lead to 5, 6 or 7 for choice 1, 2 or other; 5 to
        // 7 lead to 9 for choice 1 and to 8 otherwise. Every other case leaves nextScenarioNo at
        // -1.
        if(Param.scenarioGroupKey.Equals("chara05"))
        {
            nextScenarioGroupKey = "chara05";
            nextCharacterID = 5;
            int choice = gameManager.GetSingleLimeBlogkChoice(5, 5);
            if(Param.scenarioNo == 2)
            {
                if(choice == 1)
                    nextScenarioNo = 4;
                else
                    nextScenarioNo = 3;
            }
            else if(Param.scenarioNo == 3 || Param.scenarioNo == 4)
            {
                if(choice == 1)
                    nextScenarioNo = 5;
                else if (choice == 2)
                    nextScenarioNo = 6;
                else
                    nextScenarioNo = 7;
            }
            else if (Param.scenarioNo == 5 || Param.scenarioNo == 6 || Param.scenarioNo == 7)
            {
                if (choice == 1)
                    nextScenarioNo = 9;
                else
                    nextScenarioNo = 8;
            }
        }

        // The chained scenario reloads this same scene and then hands the new instance its Param.
        if(0 <= nextScenarioNo)
        {
            // 次のシナリオがまだ残っている場合
            // シーンを再構築
            SceneManager.LoadSceneAsync("ScenarioScene")
                .AsObservable()
                .Subscribe(_ =>
                {
                    var scenarioScene = GameObject.FindObjectOfType<ScenarioScene>();
                    // GroupID and replaceSceneType are not set here, so they take their default of
                    // 0 in the next scenario.
                    scenarioScene.Param = new Parameter { scenarioGroupKey = nextScenarioGroupKey, scenarioNo = nextScenarioNo, CharacterID = nextCharacterID};
                });
        }
        else
        {
            if(Param.replaceSceneType == 0)
            {
                if(Param.scenarioGroupKey.Contains("group"))
                {
                    // Removes group and one digit, so group03 leaves 3, which becomes the
                    // TalkScene group.
                    string stored_value = System.Text.RegularExpressions.Regex.Replace(Param.scenarioGroupKey, @"group[0-9]", "");
                    int groupNo = int.Parse(stored_value);
                    SceneManager.LoadSceneAsync("TalkScene")
                    .AsObservable()
                    .Subscribe(_ =>
                    {
                        // postCheckEnabled is turned off while the TalkScene parameters are
                        // replaced and turned back on right after.
                        gameManager.postCheckEnabled = false;
                        var talkScene = GameObject.FindObjectOfType<TalkScene>();
                        talkScene.Param = new TalkScene.Parameter { GroupID = groupNo, CharacterID = 0};
                        gameManager.postCheckEnabled = true;
                    });
                }
                else
                {
                    SceneManager.LoadScene("HomeScene");
                }
            }
            else
            {
                // Any non-zero replaceSceneType returns to the album scene.
                SceneManager.LoadScene("AlbumStoryScene");
            }
        }
    }
    #endregion

    #region onSkipメソッド(スキップボタン)
    /// <summary>
    /// スキップボタンが押された場合の動作
    /// 
    /// [仕様]
    /// 　ストーリー終了の場合:
    /// 　　ストーリー終了処理を実施
    /// 
    /// 　ストーリー表示中の場合:
    /// 　　show_text_all()メソッド
    ///   実行し、表示されているメッセージを全部表示させる
    ///　
    /// 　ストーリー表示中ではない場合:
    /// 　　残りのシナリオ分↓と同じ処理を繰り返す 
    /// 　　currentScenarioProg += 1
    ///     showText()
    ///     show_text_all()
    /// </summary>
    void OnSkip()
    {
        //ストーリー終了処理を実施
        if (isFinish)
        {
            // The first press after the last line ends the scenario instead of skipping.
            FinishScenario();
            return;
        }

        //表示中ずーーーっと表示かかっているので
        //表示状態（ミニマム）
        if (isRunning)
        {
            // While text is typing, skip only reveals the whole current line, just as a click
            // does.
            ShowTextAll();
            return;
        }

        //実行中のtextアクションを終了する
        text.DOKill(false);

        isRunning = true;
        for (int i = currentScenarioProg; i <= mmScenarios.Count - 1; i++)
        {
            currentScenarioProg += 1;
            ShowText();
            ShowTextAll();
        }
        // Left false so the next press reaches the isFinish branch.
        isRunning = false;
    }
    #endregion

    #region onTextBoxClickメソッド

	/// <summary>
	/// テキストボックスクリック対応
	/// </summary>
	void OnTextBoxClick()
	{
        //ストーリー終了処理を実施
        if (isFinish)
        {
            FinishScenario();
            return;
        }

        //表示中ずーーーっと表示かかっているので
        //表示状態（ミニマム）
        if (isRunning)
        {
            ShowTextAll();
            return;
        }

        Debug.Log("OnTextBoxClick");
        // Reached only when typing has finished; it moves to the next line, or sets isFinish when
        // none is left.
        currentScenarioProg = currentScenarioProg + 1;
        ShowText();
	}
    #endregion

    #region onLogClickメソッド(ログ表示ボタン)
    void OnLogClick()
    {
        // Opening the log scrolls it to the bottom, where the newest lines are.
        logs.gameObject.SetActive(true);
        //スクロールバーを一番下に持って行く
        scrollRect.verticalNormalizedPosition = 0;
    }
    #endregion

    #region 演出

    void ScreenVibration()
    {
        // Shakes the whole screen for 0.24 s with strength 30 and 25 vibrations, then snaps it
        // back to the local origin.
        screenObj.DOShakePosition(0.24f, 30, 25, 90f, false, false).OnComplete(() => {
            screenObj.transform.localPosition = Vector3.zero;
        });
    }

    void CharacterJump(Transform character)
    {
        // Jumps to its own current position, so the character hops 30 units once in 0.175 s and
        // lands where it started.
        character.DOLocalJump(character.transform.localPosition, 30, 1, 0.175f);
    }

    void ScreenMicroVibration()
    {
        // A weaker, longer shake than ScreenVibration (strength 7 for 0.3 s), also reset to the
        // origin when done.
        screenObj.DOShakePosition(0.3f, 7, 15, 90f, false, false).OnComplete(() => {
            screenObj.transform.localPosition = Vector3.zero;
        });
    }

    void Dizzy()
    {
        ImageFade.color = new Color(Color.black.r, Color.black.g, Color.black.b, 0);
        // Starts from a clear black overlay, darkens it to 30% over 0.5 s, then clears it over 0.5
        // s with no hold.
        Fade(0.3f, 0.5f, 0f, 0.5f);
    }

    void Fade(float fadeInValue, float fadeInDuration, float fadeStay, float fadeOutDuration)
    {
        // The fade-out is appended after the fade-in, so fadeStay adds a pause between the two.
        DOTween.Sequence()
        .Append(FadeIn(fadeInValue, fadeInDuration))
        .Append(FadeOut(0, fadeOutDuration).SetDelay(fadeStay));
    }

    Tweener FadeIn(float value = 1, float duration = 1f)
    {
        return ImageFade.DOFade(value, duration);
    }

    Tweener FadeOut(float value = 0, float duration = 1f)
    {
        return ImageFade.DOFade(value, duration);
    }

    #endregion

    #region OnVlidate

    void OnValidate()
    {
        // Resetting here means the flag can never stay enabled in the inspector.
        if (isTest)
        {
            isTest = false;
        }
    }
    #endregion
}
