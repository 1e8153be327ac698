/*
 * Runs one chat-style talk screen. It shows either a single-character talk (Param.GroupID is 0 and
 * Param.CharacterID picks the character) or a group talk (GroupID 1 or more). OnEnableScene loads
 * the saved block, choice and progress numbers, ShowCurrentTalk picks the JSON script and rebuilds
 * the message log through SetSingleTalks or SetTalks, and PostingSingleTalk or PostingGroupTalk
 * then add entries one at a time while Update turns taps into progress requests to the game
 * manager. SetUserChoiceMode, SetKeyboardToggle and OnChoice offer three choices, store the pick,
 * change affection and play effects, and SetNextBlock advances once a choice array is used up.
 * CurrentBlockNo, CurrentChoiceNo and CurrentProgressNo are shared by most methods and are
 * reloaded from the game manager's saved state before posting, before choice mode and before each
 * rebuild. Hurdle panels, hints, bad-end effects and tutorial stage values decide which buttons
 * respond.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;
using UnityEngine.U2D;
using UniRx;
using UniRx.Triggers;

public class TalkScene : MonoBehaviour
{
    //---------------
    //### ゲーム進行に関する変数 ###
    private GameManager gameManager;
    //キャラやグループのデータ
    public JSONNode group = null;
    /// <summary>
    /// In group mode character1 is the group's left member and character2 its right member, both
    /// read from the group node in ShowCurrentTalk. In single mode only character1 is set, from
    /// Param.CharacterID. SetFavRating and CreateTalkEndTitle read their Name and ShortName keys.
    /// </summary>
    public JSONNode character1 = null;
    public JSONNode character2 = null;

    //---------------
    //### SceneParameter ###
    public class Parameter
    {
        //0:個人 1:グループ
        public int IntTalkType;
        //1:ユメシュゾ 2:アークエネミー 3:マシンナイツ
        public int GroupID;
        //1〜12:キャラID
        public int CharacterID;

        public Parameter()
        {
        }
    }
    /// <summary>
    /// Selects what the scene shows. GroupID 0 means a single talk chosen by CharacterID, and any
    /// other GroupID means a group talk. Awake assigns a default of group 1 when nothing has set
    /// it, and OnEnableScene overwrites both IDs on every entry, so the default only matters before
    /// the first OnEnableScene.
    /// </summary>
    public Parameter Param = null;

    //---------------
    //### シーン情報に関する変数 ###
    [SerializeField]
    private SpriteAtlas _spriteAtlasLimeTalks;

    [SerializeField]
    private Image _imgBg;

    [SerializeField]
    private Image _imgBadEndEffect;
    /// <summary>
    /// True while the offered choice set contains an option whose last entry is a BadEnd.
    /// PlayBadEndEffect sets it and StopBadEndEffect clears it. OnChoice, OnToggle, the home button
    /// and ShowHintGroup each branch on it, so it must be cleared whenever the choice round ends.
    /// </summary>
    private bool isBadEndChoice = false;

    public ScrollRect ScrollRect;
    [SerializeField]
    private GameObject Content;

    //---------------
    //### ヘッダーに関する変数 ###
    [SerializeField]
    private Button ButtonBack;
    [SerializeField]
    private Button ButtonReset;

    [SerializeField]
    private Button _btnRedoingMovie;
    [SerializeField]
    private Image _RedoingMovieDialog;

    //---------------
    //### メインに関する変数 ###
    [SerializeField]
    private RectTransform ScrollView;
    /// <summary>
    /// スクロールビューのデフォルトのサイズ
    /// </summary>
    [SerializeField]
    private Vector2 DefalutSize;
    [SerializeField]
    private Scrollbar Scrollbar;
    [SerializeField]
    public Canvas Canvas;

    [SerializeField]
    private GameObject Groups;
    [SerializeField]
    private Image ImageBarLeft;
    [SerializeField]
    private Image ImageBarPin;
    [SerializeField]
    private Image ImageRootMarkMiddle;
    [SerializeField]
    private Image ImageRootMarkLeft;
    [SerializeField]
    private Image ImageRootMarkRight;
    [SerializeField]
    private Text TextLeftCharaName;
    [SerializeField]
    private Text TextRightCharaName;
    [SerializeField]
    private Image ImageLeftCharaIcon;
    [SerializeField]
    private Image ImageRightCharaIcon;

    [SerializeField]
    private GameObject Singles;
    [SerializeField]
    private Image ImageSingleCharaIcon;
    [SerializeField]
    private Text TextSingleCharaName;
    [SerializeField]
    private Image ImageSingleBar;
    [SerializeField]
    private Text TextSingleRate;

    [SerializeField]
    private Image _imgHurdle;
    [SerializeField]
    private Text _txtHurdleTitle;
    [SerializeField]
    private Text _txtHurdleItem;
    [SerializeField]
    private Text _txtHurdleItem2;
    [SerializeField]
    private Text _txtHurdlePayed;
    [SerializeField]
    private Text _txtHurdleMessage;
    [SerializeField]
    private Button _btnHurdle;

    /// <summary>
    /// Hurdle object of the current block, stored by IsHurdle or SetHurdle. OnHurdle and
    /// TalkSceneHurdleOpenCallback index it without a null check, so they rely on a hurdle having
    /// been seen in this visit. OnEnableScene returns early when it is still null.
    /// </summary>
    private JSONNode _hurdleInfo;

    /// <summary>
    /// 背景画像
    /// </summary>
    [SerializeField]
    private Image ImageKeyboard;

    [SerializeField]
    private Image ImageChoiceBG;

    [SerializeField]
    private RectTransform choiceStamps;
    [SerializeField]
    private Button ButtonStamp1;
    [SerializeField]
    private Button ButtonStamp2;
    [SerializeField]
    private Button ButtonStamp3;

    [SerializeField]
    private Image ImageStamp1;
    [SerializeField]
    private Image ImageStamp2;
    [SerializeField]
    private Image ImageStamp3;

    [SerializeField]
    private RectTransform choiceTexts;
    [SerializeField]
    private Button ButtonTextChoice1;
    [SerializeField]
    private Button ButtonTextChoice2;
    [SerializeField]
    private Button ButtonTextChoice3;

    [SerializeField]
    private Text TextChoice1;
    [SerializeField]
    private Text TextChoice2;
    [SerializeField]
    private Text TextChoice3;

    [SerializeField]
    private Button ButtonHint;

    [SerializeField]
    private Button ButtonToggle;

    [SerializeField]
    private Image ImageToggle;
    [SerializeField]
    private Button ButtonToggleInputText;

    [SerializeField]
    private Text _txtKeyboard;

    //---------------
    //### フッターに関する変数 ###
    [SerializeField]
    private Button _btnFooterHome;
    [SerializeField]
    private Button _btnFooterProfile;
    [SerializeField]
    private Button _btnFooterRetry;
    [SerializeField]
    private Button _btnFooterChart;
    [SerializeField]
    private Button _btnHelp;

    [SerializeField]
    private Image _TalkHelpDialog;
    public bool showedTutorialTalkHelpDialog = false;
    //---------------
    //### 演出系の変数 ###
    [SerializeField]
    private GameObject choiceGroupEffects = null;
    [SerializeField]
    private GameObject choiceSingleEffects = null;

    // 有料モードOFF時のヒント
    /// <summary>
    /// お金を使ってヒントを開く
    /// </summary>
    [SerializeField]
    private Image HintUseConfirmDialog;
    /// <summary>
    /// ダイヤを使ってヒントを開く
    /// </summary>
    [SerializeField]
    private Image HintDiaUseConfirmDialog;

    [SerializeField]
    private ParticleSystem glitterParticle = null;
    [SerializeField]
    private ParticleSystem lineParticle = null;
    [SerializeField]
    private ParticleSystem subLineParticle = null;

    [SerializeField]
    private Color leftColor;
    [SerializeField]
    private Color rightColor;
    [SerializeField]
    private Color goodColor;
    [SerializeField]
    private Color exColor;
    [SerializeField]
    private Color leftSubColor;
    [SerializeField]
    private Color rightSubColor;
    [SerializeField]
    private Color goodSubColor;
    [SerializeField]
    private Color exSubColor;

    [SerializeField]
    private Image _chartDialog;

    [SerializeField]
    private Image _TalkSingleTutorialDialog;
    [SerializeField]
    private Button _btnSingleTutorialClose;

    //---------------
    //### タイムラインやスロットに関する変数 ###
    [SerializeField]
    private float tmpTime = 0.0f;
    /// <summary>
    /// Update adds each frame's delta time to tmpTime and, when the sum reaches this one-second
    /// interval, increments counter and resets tmpTime to zero; counter is therefore a rough count
    /// of whole seconds since the scene started.
    /// </summary>
    private float interval = 1f;
    [SerializeField]
    private int counter = 0;
    //プレイの進行数

    public int CurrentBlockNo = 0;
    /// <summary>
    /// Position in the script. CurrentBlockNo selects talks["BlockN"], CurrentChoiceNo selects the
    /// "ChoiceN" array inside it (0 right after SetNextBlock, 1 to 3 after a pick), and
    /// CurrentProgressNo is the index of the next entry of that array to post. The posting methods
    /// reload all three from the game manager before using them.
    /// </summary>
    public int CurrentChoiceNo = 1;
    public int CurrentProgressNo = 0;

    /// <summary>
    /// Numbers for the part headers in the log. CreateTalkTitle prints the current value and then
    /// increments it, and CreateTalkEndTitle prints the value minus one. SetSingleTalks resets both
    /// counters to 1 before rebuilding so the headers are renumbered from the start.
    /// </summary>
    public int _talkPartNo = 1;
    public int _eventPartNo = 1;

    /// <summary>
    /// Keyboard's local y, recorded by SetKeyboardToggle(true) just before the slide-up and written
    /// back by SetKeyboardToggle(false); closing therefore returns to the position captured by the
    /// most recent open.
    /// </summary>
    private float YKeyboard;
    private float YScrollView;

    /// <summary>
    /// True while a choice set is on offer. OnChoice only records a pick and OnToggle only opens
    /// the keyboard when it is true. The posting methods set it at their start and clear it at
    /// their end, and OnChoice clears it after handling the pick.
    /// </summary>
    public bool IsChoiceMode = false;
    /// <summary>
    /// When true, a tap in Update asks the game manager for the next post, and the back, home,
    /// chart, retry, profile and help buttons return without acting. It is set at bad ends, at
    /// finished endings and on the last block. It is cleared when a bad-end or reset dialog
    /// appears.
    /// </summary>
    public bool IsAutoProgressMode = false;

    /// <summary>
    /// True for the length of the keyboard slide-up sequence. OnChoice ignores picks until the
    /// sequence's final callback clears it, so a tap on a still-moving button has no effect.
    /// </summary>
    public bool runningKeyboardAnimation = false;

    /// <summary>
    /// True from a group post that carries a Double entry until its delayed second panel has been
    /// added. Update does not call TapPostCheck while it is set, so the next post cannot overtake
    /// the second panel.
    /// </summary>
    public bool _isBrotherMode = false;

    /// <summary>
    /// _isLackLikablirity keeps IsHurdle from adding the end title twice for the same unmet hurdle.
    /// _showedLackLikablirityDialog keeps the lack-of-affection dialog from being queued twice.
    /// Both are cleared when a single-talk choice is picked and when Content is re-enabled.
    /// </summary>
    private bool _isLackLikablirity = false;
    private bool _showedLackLikablirityDialog = false;

    /// <summary>
    /// Last value given to SetSceneState, which is a TalkSceneStates member cast to int.
    /// </summary>
    public int sceneState = 0;

    private float timeleft; // Left time for current interval

    private Tween _tween;

    // -----------------------
    // ### 画面ごとの変数定義 ###
    // -----------------------

    public JSONNode talks = null;
    /// <summary>
    /// talks is the script of the active talk, one of the game manager's per-character or per-group
    /// JSON nodes chosen in ShowCurrentTalk. Its keys are "Block0", "Block1" and so on. Each block
    /// holds "ChoiceN" or "EndChoiceN" arrays of entries and may hold a "Hurdle" object.
    /// </summary>
    public JSONNode CurrentTalk = null;

    /// <summary>
    /// Set when a posted entry carries BadEnd. The next tap in Update clears the flag and starts
    /// showGroupBadEnd or showSingleBadEnd, so the bad-end title and dialog wait for the player to
    /// tap once more.
    /// </summary>
    private bool _showGroupBadEndEffect = false;
    private bool _showSingleBadEndEffect = false;

    //##################################################################
    //## AWAKE
    //##################################################################
    void Awake()
    {
        // Gives the scene a usable parameter when nothing assigned one before Awake: group 1,
        // character 0.
        if (Param == null)
        {
            Param = new Parameter();
            Param.GroupID = 1;
            Param.CharacterID = 0;
        }

        //シーンの状態を描画中にする
        SetSceneState((int)TalkSceneStates.SetUp);

        //ゲーム情報を取得
        gameManager = GameManager.Instance;
        // Kept false during setup. Start sets it back to true after the first render.
        gameManager.postCheckEnabled = false;

        // Listeners are added once here. The home button is wired in OnEnableScene instead, which
        // first removes earlier listeners so repeated entries do not stack handlers.
        ButtonBack.onClick.AddListener(() => OnBack());
        _btnHurdle.onClick.AddListener(() => OnHurdle());

        ButtonReset.onClick.AddListener(() => OnProfile());
        ButtonHint.onClick.AddListener(() => OnHint());

        ButtonToggle.onClick.AddListener(() => OnToggle());
        ButtonToggleInputText.onClick.AddListener(() => OnToggle());

        // Text and stamp buttons pass the same choice number 1 to 3. OnStampChoice only forwards
        // to OnChoice, so both keyboards share one path.
        ButtonTextChoice1.onClick.AddListener(() => OnChoice(1));
        ButtonTextChoice2.onClick.AddListener(() => OnChoice(2));
        ButtonTextChoice3.onClick.AddListener(() => OnChoice(3));

        ButtonStamp1.onClick.AddListener(() => OnStampChoice(1));
        ButtonStamp2.onClick.AddListener(() => OnStampChoice(2));
        ButtonStamp3.onClick.AddListener(() => OnStampChoice(3));

        // The chart button is made visible only in single mode by ShowCurrentTalk. Like the other
        // footer buttons it does nothing during auto-progress.
        _btnFooterChart.onClick.AddListener(() =>
        {
            if (IsAutoProgressMode)
                return;
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            Debug.Log("チャートボタン");
            OpenChartDialog();
        });

        _btnFooterRetry.onClick.AddListener(() =>
        {
            if (IsAutoProgressMode)
                return;
            // Group tutorial stage values 5 through 9 swallow the retry tap. Otherwise retry opens
            // the same chart dialog, but only for group talks, which is also the only mode in
            // which ShowCurrentTalk shows this button.
            if (gameManager.GetFinishedGroupTutorial() == 5
                || gameManager.GetFinishedGroupTutorial() == 6
                || gameManager.GetFinishedGroupTutorial() == 7
                || gameManager.GetFinishedGroupTutorial() == 8
                || gameManager.GetFinishedGroupTutorial() == 9
            )
            {
                Debug.Log("グループチュートリアル");
                return;
            }

            AudioManager.Instance.PlaySE("sounds/ses/button00");
            if (Param.GroupID >= 1)
            {
                Debug.Log("チャートボタン");
                OpenChartDialog();
            }
        });

        // Profile dialog depends on mode: the group profile for GroupID 1 or more, otherwise the
        // single profile for CharacterID, instantiated under this scene's Canvas.
        _btnFooterProfile.onClick.AddListener(() =>
        {
            if (IsAutoProgressMode)
                return;
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            Debug.Log("プロフィールボタン");
            if (Param.GroupID >= 1)
            {
                GameObject objProfileDialog = ProfileGroupDialogCreator.CreateDialog(Param.GroupID);
                Instantiate(objProfileDialog, Canvas.transform);
            }
            else
            {
                GameObject objProfileDialog = ProfileSingleDialogCreator.CreateDialog(Param.CharacterID);
                Instantiate(objProfileDialog, Canvas.transform);
            }
        });


        // Group talks use the help dialog already placed in the scene. Single talks build a common
        // dialog by key and parent it to the active scene canvas.
        _btnHelp.onClick.AddListener(() =>
        {
            if (IsAutoProgressMode)
                return;
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            Debug.Log("_btnHelp....!...!");
            if (Param.GroupID >= 1)
            {
                _TalkHelpDialog.gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("個人トークのHELP");
                GameObject obj = CommonDialogCreator.CreateDialog("SnigleLimeHelp");
                Instantiate(obj, Common.GetActiveSceneCanvas().transform);
            }
        }
        );

        // Clears any panels already under Content in the scene before the first render in Start.
        OnTalkReset();

        _btnRedoingMovie.onClick.AddListener(() =>
        {
            OnRedoingMovie();
        });
        // Stays hidden until ShowRedoingMovieButton decides to offer the video after a pick.
        _btnRedoingMovie.gameObject.SetActive(false);

        // Closing the single-talk tutorial dialog moves single tutorial stage 4 to 5 and shows the
        // hand on the home button. While that hand is visible, the home button's own handler
        // returns early.
        _btnSingleTutorialClose.onClick.AddListener(
            () =>
            {
                AudioManager.Instance.PlaySE("sounds/ses/cancell");
                if (gameManager.GetSingleTutorial() == 4)
                {
                    gameManager.SetSingleTutorial(5);
                }
                _btnFooterHome.transform.Find("imgSingleTutorialHand").gameObject.SetActive(true);

                _TalkSingleTutorialDialog.gameObject.SetActive(false);
            }
        );
        // Starts an endless fade of the tap prompt between full and half alpha at 0.6 s per leg.
        // Afterwards the prompt is only shown and hidden with SetActive.
        _txtKeyboard.DOFade(0.5f, 0.6f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        _txtKeyboard.gameObject.SetActive(false);
    }

    /// <summary>
    /// SetAsLastSibling draws the chart dialog above the canvas's other children. The
    /// "OpenChartDialog" and "CloseChartDialog" notifications registered in NotificationAdd also
    /// reach these two methods.
    /// </summary>
    private void OpenChartDialog()
    {
        _chartDialog.gameObject.SetActive(true);
        _chartDialog.transform.SetAsLastSibling();
    }

    private void CloseChartDialog()
    {
        _chartDialog.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the offer button and opens the retry-by-video dialog with its animation and button
    /// mode 1. When that dialog finishes, the "OnRedoingMovieCallback" notification redraws the
    /// talk.
    /// </summary>
    private void OnRedoingMovie()
    {
        AudioManager.Instance.PlaySE("sounds/ses/button00");
        Debug.Log("OnRedoingMovie");
        _btnRedoingMovie.gameObject.SetActive(false);
        _RedoingMovieDialog.gameObject.SetActive(true);
        _RedoingMovieDialog.GetComponent<RedoingMovieDialog>().startAnimation();
        _RedoingMovieDialog.GetComponent<RedoingMovieDialog>().SetButtonListener(1);
    }

    /// <summary>
    /// Full redraw after a talk part is reset. It hides the hurdle panel, closes an open keyboard,
    /// reloads the background, clears and rebuilds the log, and scrolls to the end.
    /// postCheckEnabled is off for the whole rebuild and is switched back on before the chart
    /// dialog is hidden.
    /// </summary>
    private void OnTalkPartReset()
    {
        gameManager.postCheckEnabled = false;
        ScrollView.offsetMin = DefalutSize;
        // The keyboard is hidden only together with a visible hurdle panel. IsHurdle shows it
        // again during the rebuild if the block has no hurdle left.
        if (_imgHurdle.gameObject.activeSelf)
        {
            ImageKeyboard.gameObject.SetActive(false);
            _imgHurdle.gameObject.SetActive(false);
        }
        _btnHurdle.interactable = false;
        
        Debug.Log("OnTalkPartReset");
        _btnRedoingMovie.gameObject.SetActive(false);

        IsChoiceMode = false;

        // Closes the keyboard only if a choice panel is open, so the restore uses a YKeyboard
        // value recorded by a real open.
        if (choiceStamps.gameObject.activeSelf || choiceTexts.gameObject.activeSelf)
        {
            SetKeyboardToggle(false);
        }

        SetBg();
        OnTalkReset();
        ShowCurrentTalk();

        ScrollBottom();

        gameManager.postCheckEnabled = true;

        _chartDialog.gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroys every panel under Content and stops the bad-end pulse. Destroy takes effect at the
    /// end of the frame, so callers can rebuild in the same frame without clashing with the old
    /// panels' removal.
    /// </summary>
    private void OnTalkReset()
    {
        foreach (Transform child in Content.transform)
        {
            Destroy(child.gameObject);
        }
        StopBadEndEffect();

        if (choiceStamps.gameObject.activeSelf || choiceTexts.gameObject.activeSelf)
        {
            SetKeyboardToggle(false);
        }
    }

    /// <summary>
    /// Builds the background path with a two-digit ID. Character 3 gives
    /// Talks/background/lime_bg_chara03.jpg, and group 2 gives
    /// Talks/background/lime_bg_group02.jpg.
    /// </summary>
    private void SetBg()
    {
        string tmpStr = string.Empty;
        if (Param.GroupID == 0)
        {
            tmpStr = "Talks/background/" + string.Format("lime_bg_chara{0:00}.jpg", Param.CharacterID);
        }
        else
        {
            tmpStr = "Talks/background/" + string.Format("lime_bg_group{0:00}.jpg", Param.GroupID);
        }

        _imgBg.sprite = FileManager.Instance.GetSpriteFromFile(tmpStr);
    }

    /// <summary>
    /// 次の会話の準備
    /// </summary>
    private void ShowCurrentTalk()
    {
        //ここでキャラに関する情報を取得してくる。
        Debug.Log("ShowCurrentTalk");

        // setFlg stays false only in single mode with CharacterID below 1. In that case the game
        // returns to TitleScene instead of rendering.
        bool setFlg = false;
        //グループ情報の取得
        if (Param.GroupID == 0)
        {
            //個人の場合
            Debug.Log("個人トーク" + Param.CharacterID);

            // Single mode shows the single affection bar and hides the group bar; the group branch
            // does the opposite.
            Singles.gameObject.SetActive(true);
            Groups.gameObject.SetActive(false);

            _btnFooterChart.gameObject.SetActive(true);
            _btnFooterRetry.gameObject.SetActive(false);

            //個人情報の取得
            if (Param.CharacterID >= 1)
            {
                setFlg = true;

                // Loads the character node, then fills the name, the atlas icon
                // single_name_charaNN and the affection meter.
                character1 = gameManager.GetCharacter(Param.CharacterID);

                TextSingleCharaName.text = (string)character1["Name"];
                string iconName = string.Format("single_name_chara{0:00}", Param.CharacterID);
                ImageSingleCharaIcon.sprite = _spriteAtlasLimeTalks.GetSprite(iconName);
                SetSingleFavRating();

                //会話内容
                switch (Param.CharacterID)
                {
                    // Character IDs 1 to 8 map to the game manager's fixed script nodes; any other
                    // ID leaves talks unchanged.
                    case 1:
                        talks = gameManager.single1Talks;
                        break;
                    case 2:
                        talks = gameManager.single2Talks;
                        break;
                    case 3:
                        talks = gameManager.single3Talks;
                        break;
                    case 4:
                        talks = gameManager.single4Talks;
                        break;
                    case 5:
                        talks = gameManager.single5Talks;
                        break;
                    case 6:
                        talks = gameManager.single6Talks;
                        break;
                    case 7:
                        talks = gameManager.single7Talks;
                        break;
                    case 8:
                        talks = gameManager.single8Talks;
                        break;
                }
            }
        }
        else
        {
            //グループトークの場合
            Debug.Log("グループトーク" + Param.GroupID);

            Singles.gameObject.SetActive(false);
            Groups.gameObject.SetActive(true);

            _btnFooterChart.gameObject.SetActive(false);
            _btnFooterRetry.gameObject.SetActive(true);


            //情報を取得
            setFlg = true;
            // The group node names its two members by ID under character1 and character2. They
            // become the left and right ends of the affection bar, and their icons come from
            // group_name_charaNN in the atlas.
            group = gameManager.GetGroup(Param.GroupID);
            character1 = gameManager.GetCharacter((int)group["character1"]);
            character2 = gameManager.GetCharacter((int)group["character2"]);

            TextLeftCharaName.text = (string)character1["Name"];
            TextRightCharaName.text = (string)character2["Name"];
            string spriteNameLeft = string.Format("group_name_chara{0:00}", (int)character1["ID"]);
            ImageLeftCharaIcon.sprite = _spriteAtlasLimeTalks.GetSprite(spriteNameLeft);
            string spriteNameRight = string.Format("group_name_chara{0:00}", (int)character2["ID"]);
            ImageRightCharaIcon.sprite = _spriteAtlasLimeTalks.GetSprite(spriteNameRight);
            SetFavRating();

            //会話内容
            switch (Param.GroupID)
            {
                // Group IDs 1 to 4 map to fixed script nodes; any other ID leaves talks unchanged.
                case 1:
                    talks = gameManager.group1Talks;
                    break;
                case 2:
                    talks = gameManager.group2Talks;
                    break;
                case 3:
                    talks = gameManager.group3Talks;
                    break;
                case 4:
                    talks = gameManager.group4Talks;
                    break;
            }
        }

        if (!setFlg)
        {
            //該当ユーザがなければタイトルに戻る
            SceneManager.LoadScene("TitleScene");
        }
        else
        {
            if (Param.GroupID == 0)
            {
                SetSingleTalks();
                // A zero-delay timer queues the scroll instead of running it inline, so it runs
                // after this method and the rebuild have returned.
                Observable.Timer(TimeSpan.FromMilliseconds(0)).Subscribe(_ =>
                {
                    ScrollBottom();
                });

                // After 10 ms, checks whether the saved state is a finished ending and opens the
                // matching dialog. A bad end shows its dialog only once the current choice array
                // has been posted to its end. With 4 entries and CurrentProgressNo 3, 3 + 1 >= 4
                // opens it; with CurrentProgressNo 1 it waits.
                Observable.Timer(TimeSpan.FromMilliseconds(10))
                .Subscribe(_ =>
                {
                    int ending = gameManager.GetCurrentSingleLimeEnding(Param.CharacterID);
                    if (ending == (int)SingleLimeEnding.BadEnd)
                    {
                        JSONArray choiceBad = talks["Block" + CurrentBlockNo]["Choice" + CurrentChoiceNo].AsArray;
                        if ((CurrentProgressNo + 1) >= choiceBad.Count)
                        {
                            GameObject obj = BadEndDialogCreator.CreateDialog(0, Param.CharacterID);
                            Instantiate(obj, Canvas.transform);
                            IsAutoProgressMode = false;
                            CreateTalkEndTitle(true);
                        }

                    }
                    else if (ending != (int)SingleLimeEnding.Playing
                        && gameManager.ShowedSingleEndEvent(Param.CharacterID)
                        && CurrentBlockNo > gameManager.GetSingleLimeMaxBlock(Param.CharacterID))
                    {
                        // Any other non-playing ending opens the reset dialog once the end event
                        // has been seen and the block number is past the last block. Every dialog
                        // path also turns auto-progress off and adds the end title.
                        GameObject obj = ResetDialogCreator.CreateDialog(0, Param.CharacterID);
                        Instantiate(obj, Canvas.transform);
                        IsAutoProgressMode = false;
                        CreateTalkEndTitle(true);
                    }

                });
            }
            else
            {
                // Group talks rebuild with SetTalks and run the same delayed check. It uses the
                // group ending, the group's max block and whether the group's event has been
                // shown.
                SetTalks();
                Observable.Timer(TimeSpan.FromMilliseconds(10))
                .Subscribe(_ =>
                {
                    int ending = gameManager.GetCurrentGroupLimeEnding(Param.GroupID);
                    if (ending == (int)GroupLimeEnding.BadEnd)
                    {
                        JSONArray choiceBad = talks["Block" + CurrentBlockNo]["Choice" + CurrentChoiceNo].AsArray;
                        if ((CurrentProgressNo + 1) >= choiceBad.Count)
                        {
                            GameObject obj = BadEndDialogCreator.CreateDialog(Param.GroupID, 0);
                            Instantiate(obj, Canvas.transform);
                            IsAutoProgressMode = false;
                            CreateTalkEndTitle(true);
                        }
                    }
                    else if (ending != (int)GroupLimeEnding.Playing
                        && CurrentBlockNo > gameManager.GetGroupLimeMaxBlock(Param.GroupID)
                        && gameManager.ShowedGroupNakabiEvent(Param.GroupID))
                    {
                        GameObject obj = ResetDialogCreator.CreateDialog(Param.GroupID, 0);
                        Instantiate(obj, Canvas.transform);
                        IsAutoProgressMode = false;
                        CreateTalkEndTitle(true);
                    }
                });
            }

        }
    }

    /// <summary>
    /// Notification handler used after a hint is unlocked by video. Toggling opens the keyboard for
    /// an active choice round, and opening also calls SetHintOpen(false) to draw the recorded hint.
    /// </summary>
    private void OnRedoingMovieDialogHintViewCallback()
    {
        Debug.Log("動画でヒント");
        OnToggle();
    }

    /// <summary>
    /// Redraw after the retry video. The log is cleared and rebuilt from saved state, any open
    /// keyboard is closed, and pending local notifications are cleared. postCheckEnabled is off
    /// during the rebuild.
    /// </summary>
    private void OnRedoingMovieCallback()
    {
        Debug.Log("動画でやり直し");
        gameManager.postCheckEnabled = false;
        OnTalkReset();
        ShowCurrentTalk();
        if (choiceTexts.gameObject.activeSelf || choiceStamps.gameObject.activeSelf)
        {
            SetKeyboardToggle(false);
        }
        gameManager.postCheckEnabled = true;
        LocalNotification.ClearNotifications();
    }

    //##################################################################
    //## START
    //##################################################################
    void Start()
    {
        // Sets the default bottom offset of the scroll view. Other methods restore
        // ScrollView.offsetMin to this value when no hurdle or keyboard panel occupies the bottom,
        // and SetHurdle compares the live offset with 173 to tell whether it is still the default.
        DefalutSize = new Vector2(0.0f, 173.0f);
        ScrollView.offsetMin = DefalutSize;

        SetBg();
        ShowCurrentTalk();
        gameManager.postCheckEnabled = true;


        // Each time Content is re-enabled, drops all short-lived UI state and redraws from saved
        // state with the same steps as OnTalkPartReset. That state covers the hurdle panel,
        // keyboard, bad-end pulse, tutorial hand, lack-of-affection flags and the stored tween.
        Content.OnEnableAsObservable().Subscribe(_ =>
        {
            _showedLackLikablirityDialog = false;
            _isLackLikablirity = false;
            SetKeyboardBtnEnable(false);
            StopBadEndEffect();
            _btnFooterHome.transform.Find("imgGroupTutorialHand").GetComponent<Image>().gameObject.SetActive(false);
            Debug.Log("Content . OnEnableAsObservable");
            // Completes the stored tween first so its end values are applied, then kills it.
            if (_tween != null)
            {
                _tween.Complete();
                _tween.Kill();
            }

            gameManager.postCheckEnabled = false;
            if (_imgHurdle.gameObject.activeSelf)
            {
                ImageKeyboard.gameObject.SetActive(false);
                _imgHurdle.gameObject.SetActive(false);
            }
            _btnHurdle.interactable = false;
            Debug.Log("OnEnableAsObservable");
            _btnRedoingMovie.gameObject.SetActive(false);

            IsChoiceMode = false;

            if (choiceStamps.gameObject.activeSelf || choiceTexts.gameObject.activeSelf)
            {
                SetKeyboardToggle(false);
            }

            OnTalkReset();
            // The default offset is assigned again before SetBg and ShowCurrentTalk so the rebuilt
            // log starts at the standard layout.
            DefalutSize = new Vector2(0.0f, 173.0f);
            ScrollView.offsetMin = DefalutSize;
            SetBg();
            ShowCurrentTalk();

            //リロードする
            gameManager.postCheckEnabled = true;
        });
    }

    /// <summary>
    /// Registers this component with NotificationCenter under names equal to methods of this class.
    /// OnEnableScene calls it on every entry.
    /// </summary>
    private void NotificationAdd()
    {
        NotificationCenter.DefaultCenter.AddObserver(this, "OpenChartDialog");
        NotificationCenter.DefaultCenter.AddObserver(this, "CloseChartDialog");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnTalkReset");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnTalkPartReset");
        NotificationCenter.DefaultCenter.AddObserver(this, "SetHintOpenDiaUse");
        NotificationCenter.DefaultCenter.AddObserver(this, "ScrollBottom");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnRedoingMovieCallback");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnRedoingMovieDialogHintViewCallback");
        //イベント終了時の演出
        NotificationCenter.DefaultCenter.AddObserver(this, "showSingleBadEnd");
        NotificationCenter.DefaultCenter.AddObserver(this, "TutorialSingleNewTalkOpenCommonDialogCallback");
        NotificationCenter.DefaultCenter.AddObserver(this, "TalkSceneHurdleOpenCallback");
        NotificationCenter.DefaultCenter.AddObserver(this, "ScenarioDialogFinishScenario");
        NotificationCenter.DefaultCenter.AddObserver(this, "ShowTutorialFirstBadEndPointDialog");
        NotificationCenter.DefaultCenter.AddObserver(this, "PanelLimeTalkFadeFinish");
    }


    /// <summary>
    /// HomeSceneからシーン呼び出し時に発動
    /// </summary>
    /// <param name="groupID">Group identifier.</param>
    /// <param name="characterID">Character identifier.</param>
    public void OnEnableScene(int groupID, int characterID)
    {
        // postCheckEnabled stays false for the whole entry setup. It is switched back on near the
        // end, but only on paths that do not return early.
        gameManager.postCheckEnabled = false;

        _txtKeyboard.gameObject.SetActive(false);

        // Kills running fades on both choice-effect groups and snaps them transparent and
        // inactive, so an effect left over from the previous visit does not show.
        choiceSingleEffects.GetComponent<CanvasGroup>().DOKill(false);
        choiceGroupEffects.GetComponent<CanvasGroup>().DOKill(false);
        choiceSingleEffects.GetComponent<CanvasGroup>().DOFade(0.0f, 0.0f);
        choiceGroupEffects.GetComponent<CanvasGroup>().DOFade(0.0f, 0.0f);
        choiceSingleEffects.gameObject.SetActive(false);
        choiceGroupEffects.gameObject.SetActive(false);

        NotificationAdd();

        // The IDs are stored before any lookup below, since every game manager call that follows
        // reads them from Param.
        Param.GroupID = groupID;
        Param.CharacterID = characterID;

        //ブロック数を確認
        JSONNode tmpLime = null;
        if (Param.GroupID == 0)
        {
            //単独
            tmpLime = gameManager.GetCurrentSingleLime(Param.CharacterID);
        }
        else
        {
            //グループ
            tmpLime = gameManager.GetCurrentGroupLime(Param.GroupID);
        }

        //現在のブロック
        CurrentBlockNo = (int)tmpLime["intBlockNo"];

        // Loads the saved position. Every later render and post starts from these three values.
        CurrentChoiceNo = (int)tmpLime["intChoiceNo"];

        CurrentProgressNo = (int)tmpLime["intProgress"];

        _btnFooterHome.transform.Find("imgSingleTutorialHand").gameObject.SetActive(false);

        // Group 1 skips the cache check. Groups 2 and up show a fade dialog, and when cache file
        // GroupID − 1 is missing they hand over to DownloadingScene and return. That return also
        // skips the home-button wiring and the postCheckEnabled reset below.
        if (Param.GroupID >= 1)
        {
            if (Param.GroupID >= 2)
            {
                GameObject obj = FadeDialogCreator.CreateDelayDialog(string.Empty, string.Empty, 0.0f, 0.2f, 0.0f, 1.0f, 1);
                Instantiate(obj, Common.GetActiveSceneCanvas().transform);
                int cacheid = Param.GroupID - 1;
                if (!CacheFileManager.Instance.Exists(cacheid))
                {
                    MultiSceneManager.Instance.DownloadingScene("TalkScene_Group", Param.GroupID, false, false, cacheid);
                    return;
                }
                else
                {
                    // The cache is present, so the fade dialog just created is removed through a
                    // notification.
                    NotificationCenter.DefaultCenter.PostNotification(this, "FadeDialogForceDestroy");
                }
            }
            // Prologue numbers are zero-based: group 1 uses prologue 0 and group 3 uses prologue
            // 2. An unread prologue opens its scenario dialog on top of the talk.
            int prologueNo = Param.GroupID - 1;
            bool isReadProlo = gameManager.IsReadScenario("prologue", prologueNo);
            if (!isReadProlo)
            {
                Canvas _canvas = Common.GetActiveSceneCanvas();
                GameObject obj = ScenarioDialogCreator.CreateDialog("prologue", prologueNo, 0, Param.GroupID, 0, 1);
                Instantiate(obj, _canvas.transform);
            }

            // A group ending other than Playing starts in auto-progress, so taps go to
            // TapPostCheck in Update instead of enabling choices.
            if (gameManager.GetCurrentGroupLimeEnding(Param.GroupID) != (int)GroupLimeEnding.Playing)
            {
                IsAutoProgressMode = true;
            }
            // Group tutorial stage 8 points the tutorial hand at the hint button.
            if (GameManager.Instance.GetFinishedGroupTutorial() == 8)
            {
                ButtonHint.transform.Find("imgHintTutorialHand").gameObject.SetActive(true);
            }
        }
        else
        {
            // Single talks always show the fade dialog. The cache check then uses the character's
            // own CacheFileID, and a missing file hands over to DownloadingScene and returns early
            // in the same way as groups.
            GameObject obj = FadeDialogCreator.CreateDelayDialog(string.Empty, string.Empty, 0.0f, 0.2f, 0.0f, 1.0f, 1);
            Instantiate(obj, Common.GetActiveSceneCanvas().transform);

            JSONNode tmpChara = gameManager.GetCharacter(Param.CharacterID);
            if (!CacheFileManager.Instance.Exists((int)tmpChara["CacheFileID"]))
            {
                MultiSceneManager.Instance.DownloadingScene(
                    "TalkScene_Single",
                    Param.CharacterID, false, false, (int)tmpChara["CacheFileID"]
                );
                return;
            }
            else
            {
                NotificationCenter.DefaultCenter.PostNotification(this, "FadeDialogForceDestroy");
                // Single tutorial stage 3 on a real character moves to 4, shows the tutorial
                // dialog and grants 300 coins and one key of each of the four colours. The stage
                // change stops this from running twice.
                if (gameManager.GetSingleTutorial() == 3)
                {
                    if (Param.CharacterID >= 1)
                    {
                        gameManager.SetSingleTutorial(4);
                        _TalkSingleTutorialDialog.gameObject.SetActive(true);
                        gameManager.AddCoinCount(300);
                        gameManager.AddKeyItemCount((int)KeyItemNo.Green, 1);
                        gameManager.AddKeyItemCount((int)KeyItemNo.Orange, 1);
                        gameManager.AddKeyItemCount((int)KeyItemNo.Blue, 1);
                        gameManager.AddKeyItemCount((int)KeyItemNo.Red, 1);
                    }
                }

                // Reads the current block from the game manager's single-talk data. A saved bad
                // end puts the scene into auto-progress.
                JSONNode limeInfo = gameManager.GetSingleLime(Param.CharacterID);
                JSONNode talk = limeInfo["Block" + CurrentBlockNo];

                if (gameManager.GetCurrentSingleLimeEnding(Param.CharacterID) == (int)SingleLimeEnding.BadEnd)
                {
                    IsAutoProgressMode = true;
                }

                // IsHurdle shows the hurdle panel when the block has an unmet hurdle. The code
                // after it needs _hurdleInfo, which IsHurdle stores, and it returns early when
                // none was stored, again skipping the home-button wiring.
                if (IsHurdle(talk))
                {
                    if (gameManager.GetSingleTutorial() == 5 ||
                    gameManager.GetSingleTutorial() == 6)
                    {
                        _btnFooterHome.transform.Find("imgSingleTutorialHand").gameObject.SetActive(true);
                    }
                    if (_hurdleInfo == null)
                    {
                        return;
                    }
                    JSONNode hurdleEvent = _hurdleInfo["Event"];
                    int hurdleNo = (int)_hurdleInfo["No"];
                    // For an opened hurdle whose event has not been read yet, the main event
                    // scenario opens right away.
                    bool isOpen = gameManager.IsSingleCharacterHurdleOpen(Param.CharacterID, hurdleNo);
                    if (isOpen)
                    {
                        //シナリオイベント追加確認
                        string tmpScenarioKey = (string)hurdleEvent["ScenarioKey"];
                        int tmpScenarioNo = (int)hurdleEvent["ScenarioNo"];
                        bool isRead = gameManager.IsSingleCharacterEventRead(Param.CharacterID, hurdleNo);
                        if (!isRead)
                        {
                            Canvas _canvas = Common.GetActiveSceneCanvas();
                            GameObject eventObj = ScenarioDialogCreator.CreateMainEventDialog(tmpScenarioKey, tmpScenarioNo, Param.CharacterID, 0, 1, hurdleNo);
                            Instantiate(eventObj, _canvas.transform);
                        }
                    }
                }
            }
        }

        gameManager.postCheckEnabled = true;

        // RemoveAllListeners keeps repeated scene entries from stacking home handlers.
        _btnFooterHome.onClick.RemoveAllListeners();

        // The home handler checks its guards in order: auto-progress, the single-tutorial hand, an
        // unfinished last block, tutorial stage values, and a stage 9 bad-end round. It moves only
        // if none of them applies.
        _btnFooterHome.onClick.AddListener(() =>
        {
            if (IsAutoProgressMode)
                return;
            if (_btnFooterHome.transform.Find("imgSingleTutorialHand").gameObject.activeSelf)
                return;
            // In a group talk the home button is inert on the last block until the talk is marked
            // finished. With max block 10, block 10 unfinished returns here and block 9 passes.
            // The single check below follows the same rule.
            if (Param.GroupID >= 1)
            {
                //## GROUP TALK ##
                // グループトークの場合
                // 会話を終了している状態のボタンか？
                if (CurrentBlockNo >= gameManager.GetGroupLimeMaxBlock(Param.GroupID) && !gameManager.IsGroupLimeFinish(Param.GroupID))
                {
                    //会話完了していなければボタン拒否
                    return;
                }
            }
            if (Param.CharacterID >= 1)
            {
                //## SINGLE TALK ##
                // 個人トークの場合
                // 会話を終了している状態のボタンか？
                if (CurrentBlockNo >= gameManager.GetSingleLimeMaxBlock(Param.CharacterID) && !gameManager.IsSingleLimeFinish(Param.CharacterID))
                {
                    //会話完了していなければボタン拒否
                    return;
                }
            }
            Debug.Log("個人チュートリアル" + gameManager.GetSingleTutorial());

            // Single tutorial stage 5 blocks leaving a single talk. Group tutorial stages 5 to 7
            // block leaving any talk.
            if (gameManager.GetSingleTutorial() == 5
                && Param.CharacterID >= 1)
            {
                // 個人トークが最初に行われた状態
                return;
            }
            if (gameManager.GetFinishedGroupTutorial() == 5
            || gameManager.GetFinishedGroupTutorial() == 6
            || gameManager.GetFinishedGroupTutorial() == 7
            )
            {
                //グループトーク開始用チュートリアル
                return;
            }

            // In group tutorial stage 9 the player cannot leave while a bad-end option is on
            // offer.
            if (gameManager.GetFinishedGroupTutorial() == 9
            && isBadEndChoice
            )
            {
                return;
            }
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            // Chooses the value passed to SceneMove. Characters 1 to 4 and groups 1 and 2 give 2,
            // characters 5 to 8 and groups 3 and 4 give 1, and any other ID keeps the default 1.
            int _movingScene = 1;
            if (Param.GroupID == 0)
            {
                //個人
                switch (Param.CharacterID)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        _movingScene = 2;
                        break;
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                        _movingScene = 1;
                        break;
                }
            }
            else
            {
                //グループ
                switch (Param.GroupID)
                {
                    case 1:
                    case 2:
                        _movingScene = 2;
                        break;
                    case 3:
                    case 4:
                        _movingScene = 1;
                        break;
                }
            }
            Debug.Log("ホームに戻る" + _movingScene + " G" + Param.GroupID + " C" + Param.CharacterID);

            // An open keyboard is closed before leaving, so the scroll view and keyboard position
            // are back to default.
            if (choiceTexts.gameObject.activeSelf || choiceStamps.gameObject.activeSelf)
            {
                SetKeyboardToggle(false);
            }
            MultiSceneManager.Instance.SceneMove("HomeScene", _movingScene);
        });

        //特定のオブジェクト削除
        Scene scene = SceneManager.GetActiveScene();
        // Root objects named "New Game Object" are the unnamed parts that CreateTalkEndTitle and
        // CreateTalkTitle build with new GameObject(). Only copies of them go under Content, and
        // this loop removes the originals left at the scene root.
        foreach (GameObject objGame in scene.GetRootGameObjects())
        {
            if (objGame.name.Equals("New Game Object"))
            {
                Destroy(objGame);
            }
        }
    }

    /// <summary>
    /// シナリオでのtapSkip時の演出
    /// </summary>
    /// <param name="note"></param>
    public void ScenarioDialogFinishScenario(NotificationCenter.Notification note)
    {
        // note.data is walked as DictionaryEntry pairs, so it must be a non-generic dictionary.
        // Keys other than the three read here are ignored, and missing ones keep the defaults: an
        // empty key, -1 and 0.
        if (note.data != null)
        {
            string scenarioGroupKey = string.Empty;
            int scenarioNumber = -1;
            int isEndEvent = 0;
            foreach (DictionaryEntry pair in note.data)
            {
                if (pair.Key.Equals("scenarioGroupKey"))
                {
                    scenarioGroupKey = (string)pair.Value;
                }
                else if (pair.Key.Equals("scenarioNo"))
                {
                    scenarioNumber = (int)pair.Value;
                }
                else if (pair.Key.Equals("isEndEvent"))
                {
                    isEndEvent = (int)pair.Value;
                }
            }

            // After a group prologue, groups above 1 show their profile once. The save key prof_g_
            // followed by the group ID records that it was shown.
            if (Param.GroupID >= 1 && scenarioGroupKey.Equals("prologue"))
            {
                if (Param.GroupID > 1)
                {
                    int showed = SaveData.GetInt("prof_g_" + Param.GroupID, 0);
                    if (showed == 0)
                    {
                        SaveData.SetInt("prof_g_" + Param.GroupID, 1);
                        GameObject obj = ProfileGroupDialogCreator.CreateDialog(Param.GroupID);
                        Instantiate(obj, Common.GetActiveSceneCanvas().transform);
                    }

                }
            }

            // isEndEvent 1 marks the scenario as an end event, so the end title is added to the
            // log.
            if (isEndEvent == 1)
            {
                CreateTalkEndTitle(true);
            }
        }
    }

    /// <summary>
    /// Counts through the choice array chosen by CurrentBlockNo and CurrentChoiceNo until it
    /// reaches index targetProg and returns that entry, or null when the array is shorter than
    /// targetProg + 1.
    /// </summary>
    public JSONNode GetTalk(int targetBlockNo, int targetChoiceNo, int targetProg)
    {
        JSONNode result = null;
        JSONNode talk = talks["Block" + CurrentBlockNo];
        var choiceArray = talk["Choice" + CurrentChoiceNo].AsArray;
        int count = 0;
        foreach (JSONNode tmp in choiceArray)
        {
            if (count == targetProg)
            {
                result = tmp;
                break;
            }
            count++;
        }
        return result;
    }

    /// <summary>
    /// Shows the hurdle panel in place of the keyboard, fills it with the hurdle's title and price,
    /// and colours each price red when the player has too little. isGM true skips the final scroll.
    /// </summary>
    private void SetHurdle(JSONNode hurdleInfo, bool isGM = false)
    {
        _hurdleInfo = hurdleInfo;
        ImageKeyboard.gameObject.SetActive(false);
        _imgHurdle.gameObject.SetActive(true);
        float hurdleBgy = _imgHurdle.transform.GetComponent<RectTransform>().sizeDelta.y;
        // Only a scroll view still at the default 173 is raised, to the hurdle height plus 100. A
        // 300-high panel gives an offset of 400, and an offset already changed by the keyboard is
        // left alone.
        if ((int)ScrollView.offsetMin.y == 173)
        {
            ScrollView.offsetMin = new Vector2(0.0f, (hurdleBgy + 100));
        }

        JSONNode hurdleEvent = _hurdleInfo["Event"];
        int hurdleNo = (int)_hurdleInfo["No"];

        int needCoin = (int)_hurdleInfo["NeedCoin"];
        int needKeyItem = (int)_hurdleInfo["NeedKeyItem"];
        string title = (string)_hurdleInfo["Title"];

        // The key item is tied to the character, and its name and count come from the game
        // manager. The coin count is a long, so it is compared with the int prices without
        // overflow.
        int keyItemID = gameManager.GetKeyItemID(Param.CharacterID);
        int keyItemCount = gameManager.GetKeyItemCount(keyItemID);
        long coinCount = gameManager.GetCoinCount();
        string itemName = gameManager.GetKeyItemName(keyItemID);
        bool isOpen = gameManager.IsSingleCharacterHurdleOpen(Param.CharacterID, hurdleNo);
        if ((coinCount >= needCoin && keyItemCount >= needKeyItem) || isOpen)
        {
            _btnHurdle.interactable = true;
        }
        else
        {
            _btnHurdle.interactable = false;
        }
        _btnHurdle.interactable = true;
        
        //コイン、鍵の値段が現在の持ち値未満かどうかで色変え
        _txtHurdleTitle.text = title;
        _txtHurdleItem.text = string.Format("{0}コイン", needCoin.ToString());
        _txtHurdleItem2.text = string.Format("{0}の鍵 × {1}", itemName, needKeyItem);
        // A price turns red when the player holds less than it: 250 coins against NeedCoin 300
        // shows red, and 300 against 300 shows black.
        if (coinCount < needCoin)
        {
            _txtHurdleItem.color = new Color(1.0f, 0.0f, 0.0f);
        }
        else
        {
            _txtHurdleItem.color = new Color(0.0f, 0.0f, 0.0f);
        }
        if (keyItemCount < needKeyItem)
        {
            _txtHurdleItem2.color = new Color(1.0f, 0.0f, 0.0f);
        }
        else
        {
            _txtHurdleItem2.color = new Color(0.0f, 0.0f, 0.0f);
        }
        // An already opened hurdle shows the paid label instead of the message and forces both
        // prices black, since nothing more is charged.
        if (isOpen)
        {
            _txtHurdlePayed.gameObject.SetActive(true);
            _txtHurdleMessage.gameObject.SetActive(false);
            _txtHurdleItem.color = new Color(0.0f, 0.0f, 0.0f);
            _txtHurdleItem2.color = new Color(0.0f, 0.0f, 0.0f);
        }
        else
        {
            _txtHurdlePayed.gameObject.SetActive(false);
            _txtHurdleMessage.gameObject.SetActive(true);
        }
        // Calls made with isGM true skip this scroll.
        if (!isGM)
        {
            ScrollBottom();
        }
    }

    /// <summary>
    /// Returns true when the block dict tmp has a hurdle that is not both opened and read, and
    /// otherwise false. Along the way it shows either the hurdle panel or the normal keyboard.
    /// SetUserChoiceMode stops when it returns true, so choices never appear over an unmet hurdle.
    /// </summary>
    public bool IsHurdle(JSONNode tmp, bool isGM = false)
    {
        // SimpleJSON returns a placeholder that compares equal to null for a missing key, so this
        // tests whether the block has a Hurdle at all.
        if (tmp["Hurdle"] != null)
        {
            JSONNode hurdleInfo = tmp["Hurdle"].AsObject;
            int hurdleNo = (int)hurdleInfo["No"];
            bool isOpen = gameManager.IsSingleCharacterHurdleOpen(Param.CharacterID, hurdleNo);
            bool isRead = gameManager.IsSingleCharacterEventRead(Param.CharacterID, hurdleNo);
            // If the talk condition is cleared, the purchase panel is offered. If not, the hurdle
            // is stored and, for isGM calls, the lack-of-affection path runs once.
            if (!isOpen || !isRead)
            {
                if (gameManager.IsClearSingleTalkCondition(Param.CharacterID, hurdleNo))
                {
                    SetHurdle(hurdleInfo, isGM);
                }
                else
                {
                    //カップ数足りなくてボタン押せないよ
                    _hurdleInfo = hurdleInfo;
                    // The first isGM call for an unmet condition adds the end title and shows the
                    // keyboard. It then queues the lack-of-affection dialog after 0.6 s and turns
                    // on auto-progress; the two flags keep each of these steps to once.
                    if (isGM && !_isLackLikablirity)
                    {
                        _isLackLikablirity = true;
                        CreateTalkEndTitle(true);
                        ImageKeyboard.gameObject.SetActive(true);
                        // 好感度が足りません表示する
                        if (!_showedLackLikablirityDialog)
                        {
                            _showedLackLikablirityDialog = true;
                            IsAutoProgressMode = true;
                            Observable.Timer(TimeSpan.FromSeconds(0.6f)).Subscribe(_ =>
                            {
                                GameObject obj = LackLikabilityDialogCreator.CreateDialog(Param.CharacterID, gameManager.GetSingleTalkCapClearCondition(Param.CharacterID, hurdleNo));
                                Instantiate(obj, Common.GetActiveSceneCanvas().transform);
                            });
                        }
                    }
                }
                // Returns true in every unmet case, whether the panel or the lack path ran.
                return true;
            }
            // An opened and read hurdle no longer blocks, so the keyboard comes back and the panel
            // is hidden, the same as for a block without a hurdle.
            ImageKeyboard.gameObject.SetActive(true);
            _imgHurdle.gameObject.SetActive(false);
        }
        else
        {
            ImageKeyboard.gameObject.SetActive(true);
            _imgHurdle.gameObject.SetActive(false);
        }
        // The default offset is restored only when no hurdle, text or stamp panel still needs
        // bottom space.
        if (!_imgHurdle.gameObject.activeSelf &&
            !choiceTexts.gameObject.activeSelf &&
            !choiceStamps.gameObject.activeSelf)
        {
            ScrollView.offsetMin = DefalutSize;
        }
        return false;
    }

    /// <summary>
    /// Only group tutorial stage 4 runs this: it moves to 5 and after 1.5 s opens the first bad-end
    /// hint dialog. The dialog opens only if none is already on the canvas and the stage is still
    /// 5. AddTo ties the timer to this component's lifetime.
    /// </summary>
    public void ShowTutorialFirstBadEndPointDialog()
    {
        if (gameManager.GetFinishedGroupTutorial() == 4)
        {
            gameManager.SetFinishedGroupTutorial(5);
            Observable.Timer(TimeSpan.FromSeconds(1.5f))
            .Subscribe(_ =>
            {
                // Update also opens this dialog on a tap in stage 5, so the name check keeps the
                // two paths from stacking copies.
                if (Common.GetActiveSceneCanvas().transform.Find("CommonDialog(Clone)") == null
                && gameManager.GetFinishedGroupTutorial() == 5)
                {
                    GameObject obj = CommonDialogCreator.CreateDialog("FirstBadEndPoint");
                    Instantiate(obj, Common.GetActiveSceneCanvas().transform);
                }

            }).AddTo(this);
        }
    }

    /// <summary>
    /// Marks the round as holding a bad-end option, then starts an endless red-overlay fade to 0.6
    /// alpha and a 1.05 keyboard pulse. Both loop until StopBadEndEffect kills them.
    /// </summary>
    public void PlayBadEndEffect()
    {
        isBadEndChoice = true;
        _imgBadEndEffect.DOFade(0.6f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        ImageKeyboard.transform.DOScale(1.05f, 0.6f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

        ShowTutorialFirstBadEndPointDialog();
    }

    /// <summary>
    /// Completes and kills both looping tweens, then writes the rest values explicitly: overlay
    /// alpha 0 and keyboard scale 1. Completing alone would leave a yoyo loop on whatever value it
    /// reached.
    /// </summary>
    public void StopBadEndEffect()
    {
        isBadEndChoice = false;
        _imgBadEndEffect.DOComplete();
        _imgBadEndEffect.DOKill();
        _imgBadEndEffect.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        ImageKeyboard.transform.DOComplete();
        ImageKeyboard.transform.DOKill();
        ImageKeyboard.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    /// <summary>
    /// Enters choice mode for block dict tmp. It reloads the saved position, updates the group
    /// tutorial hand, stops on a hurdle, enables the keyboard buttons, fills the three buttons and
    /// shuffles their positions.
    /// </summary>
    public void SetUserChoiceMode(JSONNode tmp)
    {
        bool finishFlg = false;
        JSONNode lime = null;
        if (Param.GroupID == 0)
        {
            //単独
            lime = gameManager.GetCurrentSingleLime(Param.CharacterID);
            if ((int)lime["intBlockNo"] >= gameManager.GetSingleLimeMaxBlock(Param.CharacterID))
            {
                finishFlg = true;
            }
        }
        else
        {
            //グループ
            lime = gameManager.GetCurrentGroupLime(Param.GroupID);
            if ((int)lime["intBlockNo"] >= gameManager.GetGroupLimeMaxBlock(Param.GroupID))
            {
                finishFlg = true;
            }
        }

        // The position comes from the saved state, not from the fields, so the choice round
        // matches what is stored.
        CurrentBlockNo = (int)lime["intBlockNo"];

        CurrentChoiceNo = (int)lime["intChoiceNo"];

        CurrentProgressNo = (int)lime["intProgress"];

        Image imgHandGroup = null;
        // Only for group 1 before the group tutorial starts. The toggle hand shows on block 1,
        // choice 0 while the text keyboard is closed and hides once it opens. Block 0 or choice 0
        // elsewhere hides it, and block ≥1 with choice ≥1 leaves it as it is.
        if (Param.GroupID == 1
        && gameManager.GetFinishedGroupTutorial() <= 0
        )
        {
            imgHandGroup = ButtonToggle.transform.Find("imgGroupTutorialHand").GetComponent<Image>();
            if (CurrentChoiceNo == 0 && CurrentBlockNo == 1)
            {
                if (!choiceTexts.gameObject.activeSelf)
                {
                    imgHandGroup.gameObject.SetActive(true);
                }
                else
                {
                    imgHandGroup.gameObject.SetActive(false);
                }

            }
            else if (!(CurrentChoiceNo >= 1 && CurrentBlockNo >= 1))
            {
                imgHandGroup.gameObject.SetActive(false);
            }
        }

        // A blocking hurdle ends the method before choice mode is entered.
        if (IsHurdle(tmp))
        {
            return;
        }
        SetSceneState((int)TalkSceneStates.UserChoice);
        // Only the first call of a choice round enables the keyboard buttons. Later calls while
        // IsChoiceMode is still true leave them as they are.
        if (!IsChoiceMode)
        {
            SetKeyboardBtnEnable(true, false);
        }
        IsChoiceMode = true;
        Debug.Log("選択肢もーーーーーーーーーーーどSetUserChoiceMode");

        // Each of Choice1 to Choice3 must have at least one entry, because the last entry of each
        // array is indexed with Count − 1 to look for BadEnd.
        JSONArray choice1 = tmp["Choice1"].AsArray;
        JSONArray choice2 = tmp["Choice2"].AsArray;
        JSONArray choice3 = tmp["Choice3"].AsArray;

        //	最後の文章にBadEndがあるかどうかをチェック
        if (choice1[choice1.Count - 1]["BadEnd"] != null ||
            choice2[choice2.Count - 1]["BadEnd"] != null ||
            choice3[choice3.Count - 1]["BadEnd"] != null)
        {
            Debug.Log("バッドエンド演出ありますよ");
            PlayBadEndEffect();
        }
        else
        {
            StopBadEndEffect();
        }

        // The first entry of Choice1 decides the mode: a Text key gives text buttons, otherwise a
        // Stamp key gives stamp sprites. Choice2 and Choice3 are read the same way.
        if (choice1[0]["Text"] != null)
        {
            // TEXT
            string text1 = (string)choice1[0]["Text"];
            string text2 = (string)choice2[0]["Text"];
            string text3 = (string)choice3[0]["Text"];
            TextChoice1.text = text1;
            TextChoice2.text = text2;
            TextChoice3.text = text3;

            // Shuffles the three buttons over their current positions. Each button gets a key of a
            // random digit 1 to 9 plus "+n", and SortedList orders the keys as strings. Draws 5, 2
            // and 5 give "2+2", "5+1", "5+3", so button 2 takes slot 0, button 1 slot 1 and button
            // 3 slot 2. The suffix keeps keys unique and breaks ties.
            System.Random rnd = new System.Random();
            SortedList<string, int> slist = new SortedList<string, int>();
            slist.Add(rnd.Next(1, 10) + "+1", 1);
            slist.Add(rnd.Next(1, 10) + "+2", 2);
            slist.Add(rnd.Next(1, 10) + "+3", 3);
            List<Vector3> posList = new List<Vector3>();
            posList.Add(ButtonTextChoice1.transform.localPosition);
            posList.Add(ButtonTextChoice2.transform.localPosition);
            posList.Add(ButtonTextChoice3.transform.localPosition);
            int index = 0;
            foreach (KeyValuePair<string, int> pair in slist)
            {
                if (pair.Value == 1)
                {
                    ButtonTextChoice1.transform.localPosition = posList[index];
                }
                else if (pair.Value == 2)
                {
                    ButtonTextChoice2.transform.localPosition = posList[index];
                }
                else if (pair.Value == 3)
                {
                    ButtonTextChoice3.transform.localPosition = posList[index];
                }
                index++;
            }
        }
        else if (choice1[0]["Stamp"] != null)
        {
            //	スタンプ
            ImageStamp1.sprite = _spriteAtlasLimeTalks.GetSprite((string)choice1[0]["Stamp"]);
            ImageStamp1.SetNativeSize();
            ImageStamp2.sprite = _spriteAtlasLimeTalks.GetSprite((string)choice2[0]["Stamp"]);
            ImageStamp2.SetNativeSize();
            ImageStamp3.sprite = _spriteAtlasLimeTalks.GetSprite((string)choice3[0]["Stamp"]);
            ImageStamp3.SetNativeSize();
            // The same string-key shuffle as for the text buttons, applied to the stamp buttons
            // after each stamp sprite is set to its native size.
            System.Random rnd = new System.Random();
            SortedList<string, int> slist = new SortedList<string, int>();
            slist.Add(rnd.Next(1, 10) + "+1", 1);
            slist.Add(rnd.Next(1, 10) + "+2", 2);
            slist.Add(rnd.Next(1, 10) + "+3", 3);
            List<Vector3> posList = new List<Vector3>();
            posList.Add(ButtonStamp1.transform.localPosition);
            posList.Add(ButtonStamp2.transform.localPosition);
            posList.Add(ButtonStamp3.transform.localPosition);
            int index = 0;
            foreach (KeyValuePair<string, int> pair in slist)
            {
                if (pair.Value == 1)
                {
                    ButtonStamp1.transform.localPosition = posList[index];
                }
                else if (pair.Value == 2)
                {
                    ButtonStamp2.transform.localPosition = posList[index];
                }
                else if (pair.Value == 3)
                {
                    ButtonStamp3.transform.localPosition = posList[index];
                }
                index++;
            }
        }
    }

    /// <summary>
    /// Adds one single-talk entry, param at index prog of the array choice, to the log. It also
    /// marks the entry posted and read in the save, advances the progress and, when the array runs
    /// out, moves to the next block. IsChoiceMode is true during the post and false after it.
    /// </summary>
    public void PostingSingleTalk(int charaID, JSONNode param, int prog, JSONArray choice)
    {
        IsChoiceMode = true;

        JSONNode lime = gameManager.GetCurrentSingleLime(Param.CharacterID);

        CurrentBlockNo = (int)lime["intBlockNo"];

        CurrentChoiceNo = (int)lime["intChoiceNo"];

        CurrentProgressNo = (int)lime["intProgress"];

        JSONNode talkInfo = gameManager.GetSingleTalkInfo(Param.CharacterID, CurrentBlockNo, CurrentChoiceNo, CurrentProgressNo);
        // An entry with BadEnd saves the bad ending and the block where it happened. The flag it
        // sets makes the next tap in Update start showSingleBadEnd.
        if (talkInfo["BadEnd"] != null)
        {
            gameManager.SetCurrentSingleLimeEnding(Param.CharacterID, (int)SingleLimeEnding.BadEnd);
            gameManager.SetIsBadEnd("Single", Param.CharacterID, CurrentBlockNo);
            _showSingleBadEndEffect = true;
        }

        // Auto-progress turns on when the script lacks the block two ahead, or the current block
        // itself. On block 8 of a script ending at Block9, Block10 is missing, so it turns on.
        var nextBlock = CurrentBlockNo + 2;
        if (talks != null)
        {
            if (talks["Block" + nextBlock] == null || talks["Block" + CurrentBlockNo] == null)
            {
                IsAutoProgressMode = true;
            }
        }


        // twoLine is non-zero for a non-bad-end text entry. In that case the character panel is
        // created with its text blanked and _postCheck off before being cloned into Content.
        int twoLine = 0;
        if (talkInfo["BadEnd"] == null && param["Text"] != null)
        {
            twoLine = 3;
        }

        // ここで投稿されてきたトークイベントを種別ごとに分けて投稿
        if (charaID == 0)
        {
            // Character ID 0 is the player, so the player-side panel is used.
            SetSceneState((int)TalkSceneStates.Posting);
            Debug.Log("主人公の投稿");
            GameObject postLimePanel = PanelLimeYouPartsCreator.CreateParts(charaID, string.Empty,
                CurrentBlockNo, CurrentChoiceNo, prog, param);
            Instantiate(postLimePanel, Content.transform);
            // Marks the entry posted and read in the save, so a later SetSingleTalks rebuild
            // includes it.
            gameManager.SetSingleLimeBlockChoiceProgPostedTime(Param.CharacterID, CurrentBlockNo, CurrentChoiceNo, prog);
            gameManager.SetSingleLimeBlockChoiceProgAlreadyRead(Param.CharacterID, CurrentBlockNo, CurrentChoiceNo, prog);

            //リッチメッセージを考慮して＋１で動作させる
            CurrentProgressNo += 1;

            //進行数が分岐数を超えた場合は、変数保持：0 と分岐変数を足して変更して上げる
            if (CurrentProgressNo >= choice.Count)
            {
                // A 3-entry array posted at prog 2 moves CurrentProgressNo to 3, which is ≥ 3, so
                // SetNextBlock runs. SetNextBlock itself leaves the position unchanged when the
                // array ends in BadEnd.
                SetNextBlock();
            }
            SetSceneState((int)TalkSceneStates.Wait);
            IsChoiceMode = false;
            ScrollBottom();
            SetSingleFavRating();
        }
        else
        {
            SetSceneState((int)TalkSceneStates.Posting);

            bool isWriting = true;

            if (twoLine > 0)
            {
                bool oneLine = true;
                int tmpProg = prog + 1;
                JSONNode tmpJson = choice[tmpProg];
                if (tmpJson != null)
                {
                    int nextChara = (int)tmpJson["CharacterID"];
                    if (charaID == nextChara)
                    {
                        oneLine = false;
                    }
                    int oldChara = 0;
                    tmpProg = prog - 1;
                    tmpJson = choice[tmpProg];
                    if (tmpJson != null)
                    {
                        oldChara = (int)tmpJson["CharacterID"];
                        if (nextChara == oldChara)
                        {
                            oneLine = false;
                        }
                    }
                    Debug.Log("次の投稿のキャラ" + nextChara + "前の投稿のキャラ" + oldChara);
                }

                GameObject obj = PanelLimeCharacterPartsCreator.CreateParts(charaID, 0,
                    CurrentBlockNo, CurrentChoiceNo, prog, param, isWriting
                    );
                // The panel component of the created object gets an empty text and _postCheck
                // false, and then that object is cloned into Content.
                PanelLimeCharacterParts panel = obj.GetComponent<PanelLimeCharacterParts>();
                Text TextContent = panel.ImageTextFrame.transform.Find("TextContent").GetComponent<Text>();
                TextContent.text = string.Empty;
                panel._postCheck = false;
                Instantiate(panel, Content.transform);
            }
            else
            {
                GameObject postLimePanel = PanelLimeCharacterPartsCreator.CreateParts(charaID, 0,
                    CurrentBlockNo, CurrentChoiceNo, prog, param, isWriting
                    );
                Instantiate(postLimePanel, Content.transform);
            }
            // Same save bookkeeping and progress step as the player branch.
            gameManager.SetSingleLimeBlockChoiceProgPostedTime(Param.CharacterID, CurrentBlockNo, CurrentChoiceNo, prog);
            gameManager.SetSingleLimeBlockChoiceProgAlreadyRead(Param.CharacterID, CurrentBlockNo, CurrentChoiceNo, prog);

            //リッチメッセージを考慮して＋１で動作させる
            CurrentProgressNo += 1;

            //進行数が分岐数を超えた場合は、変数保持：0 と分岐変数を足して変更して上げる
            if (CurrentProgressNo >= choice.Count)
            {
                SetNextBlock();
            }

            SetSceneState((int)TalkSceneStates.Wait);
            IsChoiceMode = false;
            ScrollBottom();
            SetSingleFavRating();
        }
        // Both branches end with IsChoiceMode false, so the retry-by-video button is hidden after
        // every post.
        if (!IsChoiceMode)
        {
            _btnRedoingMovie.gameObject.SetActive(false);
        }
        // The tap prompt appears near the end of an unfinished talk. With max block 10 it shows on
        // block 9 with choice 1 or more, or on block 10, but not on block 9 with choice 0.
        if ((CurrentBlockNo + 1) >= gameManager.GetSingleLimeMaxBlock(Param.CharacterID) && CurrentChoiceNo >= 1 ||
        CurrentBlockNo >= gameManager.GetSingleLimeMaxBlock(Param.CharacterID))
        {
            if (!gameManager.IsSingleLimeFinish(Param.CharacterID))
            {
                _txtKeyboard.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Plays the group bad end. The end title is queued at once and the bad-end dialog appears
    /// after 1 s. Both choice-effect groups fade out over 1 s and turn off, and auto-progress ends.
    /// AddTo cancels the timers if this component is destroyed first.
    /// </summary>
    public void showGroupBadEnd()
    {
        Observable.Timer(TimeSpan.FromSeconds(0)).Subscribe(_ =>
        {
            CreateTalkEndTitle(true);
        }).AddTo(this); 
        Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
        {
            GameObject obj = BadEndDialogCreator.CreateDialog(Param.GroupID, 0);
            Instantiate(obj, Canvas.transform);
            choiceGroupEffects.GetComponent<CanvasGroup>().DOFade(0.0f, 1.0f).SetEase(Ease.Linear).OnComplete(() =>
            {
                choiceGroupEffects.gameObject.SetActive(false);
            });
            choiceSingleEffects.GetComponent<CanvasGroup>().DOFade(0.0f, 1.0f).SetEase(Ease.Linear).OnComplete(() =>
            {
                choiceSingleEffects.gameObject.SetActive(false);
            });
            IsAutoProgressMode = false;
        }).AddTo(this);
    }

    /// <summary>
    /// Same sequence as showGroupBadEnd for a single talk, with the dialog after 2 s. It is also a
    /// notification target from NotificationAdd.
    /// </summary>
    public void showSingleBadEnd()
    {
        Observable.Timer(TimeSpan.FromSeconds(0)).Subscribe(_ =>
        {
            CreateTalkEndTitle(true);
        }).AddTo(this); 
        Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ =>
        {
            GameObject obj = BadEndDialogCreator.CreateDialog(0, Param.CharacterID);
            Instantiate(obj, Canvas.transform);
            choiceGroupEffects.GetComponent<CanvasGroup>().DOFade(0.0f, 1.0f).SetEase(Ease.Linear).OnComplete(() =>
            {
                choiceGroupEffects.gameObject.SetActive(false);
            });
            choiceSingleEffects.GetComponent<CanvasGroup>().DOFade(0.0f, 1.0f).SetEase(Ease.Linear).OnComplete(() =>
            {
                choiceSingleEffects.gameObject.SetActive(false);
            });
            IsAutoProgressMode = false;
        }).AddTo(this);
    }

    /// <summary>
    /// Notification handler that sets the single tutorial stage to 2 and shows the group tutorial
    /// hand on the home button. While stage 2 holds, OnBack and OnToggle return early.
    /// </summary>
    public void TutorialSingleNewTalkOpenCommonDialogCallback()
    {
        Debug.Log("------------------TutorialSingleNewTalkOpenCommonDialogCallback--------------------");
        gameManager.SetSingleTutorial(2);
        _btnFooterHome.transform.Find("imgGroupTutorialHand").GetComponent<Image>().gameObject.SetActive(true);
    }

    /// <summary>
    /// トークシーン中の会話を実装していく。
    /// </summary>
    /// <param name="charaID"></param>
    /// <param name="param"></param>
    /// <param name="prog"></param>
    /// <param name="choice"></param>
    public void PostingGroupTalk(int charaID, JSONNode param, int prog, JSONArray choice)
    {
        // Group counterpart of PostingSingleTalk with the same save, progress and next-block
        // steps. It differs in the next-block test, the first-block writing rule, the Double
        // second panel and the affection bar update.
        Debug.Log("PostingGroupTalk  ");
        IsChoiceMode = true;

        JSONNode lime = gameManager.GetCurrentGroupLime(Param.GroupID);

        CurrentBlockNo = (int)lime["intBlockNo"];

        CurrentChoiceNo = (int)lime["intChoiceNo"];

        CurrentProgressNo = (int)lime["intProgress"];

        // A BadEnd entry saves the group bad ending and its block. The next tap then starts
        // showGroupBadEnd.
        JSONNode talkInfo = gameManager.GetGroupTalkInfo(Param.GroupID, CurrentBlockNo, CurrentChoiceNo, CurrentProgressNo);
        if (talkInfo["BadEnd"] != null)
        {
            Debug.Log("ばっどえんどになりましたーーーーーーーーーーーーーー");
            gameManager.SetCurrentGroupLimeEnding(Param.GroupID, (int)GroupLimeEnding.BadEnd);
            gameManager.SetIsBadEnd("Group", Param.GroupID, CurrentBlockNo);
            _showGroupBadEndEffect = true;
        }

        // For groups the block one ahead is checked. On block 8 of a script ending at Block8,
        // Block9 is missing, so auto-progress turns on.
        var nextBlock = CurrentBlockNo + 1;
        Debug.Log("ブロック:" + CurrentBlockNo);
        int twoLine = 0;
        if (talks != null)
        {
            if (talks["Block" + nextBlock] == null || talks["Block" + CurrentBlockNo] == null)
            {
                IsAutoProgressMode = true;
            }
        }

        if (talkInfo["BadEnd"] == null && param["Text"] != null)
        {
            twoLine = 3;
        }

        //# グループトークの投稿
        // ここで投稿されてきたトークイベントを種別ごとに分けて投稿
        if (charaID == 0)
        {
            //主人公トーク
            SetSceneState((int)TalkSceneStates.Posting);
            Debug.Log("主人公の投稿");
            GameObject postLimePanel = PanelLimeYouPartsCreator.CreateParts(charaID, string.Empty,
                CurrentBlockNo, CurrentChoiceNo, prog, param);
            Instantiate(postLimePanel, Content.transform);

            // Marks the player's entry posted and read in the save, then steps the progress the
            // same way as the single talk.
            gameManager.SetGroupLimeBlockChoiceProgPostedTime(Param.GroupID, CurrentBlockNo, CurrentChoiceNo, prog);
            gameManager.SetGroupLimeBlockChoiceProgAlreadyRead(Param.GroupID, CurrentBlockNo, CurrentChoiceNo, prog);

            //リッチメッセージを考慮して＋1で
            CurrentProgressNo += 1;

            //進行数が分岐数を超えた場合は、変数保持：0 と分岐変数を足して変更して上げる
            if (CurrentProgressNo >= choice.Count)
            {
                SetNextBlock();
            }

            SetSceneState((int)TalkSceneStates.Wait);
            IsChoiceMode = false;
            ScrollBottom();
            SetFavRating();
        }
        else
        {
            //その他キャラトーク
            SetSceneState((int)TalkSceneStates.Posting);

            bool isWriting = true;
            // In group 1's Block0 every entry except the last is posted without the writing state.
            // With 4 entries, prog 0 to 2 give false and prog 3 keeps true, which matches
            // SetTalks' rebuild rule.
            if (Param.GroupID == 1 && CurrentBlockNo == 0 && (prog + 1) < choice.Count)
            {
                isWriting = false;
            }

            if (twoLine > 0)
            {
                bool oneLine = true;
                int tmpProg = prog + 1;
                JSONNode tmpJson = choice[tmpProg];
                if (tmpJson != null)
                {
                    int nextChara = (int)tmpJson["CharacterID"];
                    if (charaID == nextChara)
                    {
                        oneLine = false;
                    }
                    int oldChara = 0;
                    tmpProg = prog - 1;
                    tmpJson = choice[tmpProg];
                    if (tmpJson != null)
                    {
                        oldChara = (int)tmpJson["CharacterID"];
                        if (nextChara == oldChara)
                        {
                            oneLine = false;
                        }
                    }
                    Debug.Log("次の投稿のキャラ" + nextChara + "前の投稿のキャラ" + oldChara);
                }


                GameObject obj = PanelLimeCharacterPartsCreator.CreateParts(charaID, Param.GroupID,
                    CurrentBlockNo, CurrentChoiceNo, prog, param, isWriting
                    );
                PanelLimeCharacterParts panel = obj.GetComponent<PanelLimeCharacterParts>();
                Text TextContent = panel.ImageTextFrame.transform.Find("TextContent").GetComponent<Text>();
                TextContent.text = string.Empty;
                panel._postCheck = false;
                Instantiate(panel, Content.transform);

                // A Double entry adds a second character panel 0.2 s later from the nested object.
                // _isBrotherMode blocks tap posting in Update until the callback has added that
                // panel.
                if (param["Double"] != null)
                {
                    _isBrotherMode = true;
                    JSONNode doubleParam = param["Double"].AsObject;

                    Sequence sequence =
                    DOTween.Sequence()
                        .AppendInterval(0.2f)
                        .AppendCallback(() =>
                        {
                            GameObject objBrother = PanelLimeCharacterPartsCreator.CreateParts((int)doubleParam["CharacterID"], Param.GroupID,
                                CurrentBlockNo, CurrentChoiceNo, prog, doubleParam, isWriting
                            );
                            PanelLimeCharacterParts panelBrother = objBrother.GetComponent<PanelLimeCharacterParts>();
                            Text TextContentBrother = panelBrother.ImageTextFrame.transform.Find("TextContent").GetComponent<Text>();
                            TextContentBrother.text = string.Empty;
                            panelBrother._postCheck = false;
                            Instantiate(panelBrother, Content.transform);
                            // Cleared inside the callback, after the second panel exists.
                            _isBrotherMode = false;
                        });
                    sequence.Play();
                }
            }
            else
            {
                GameObject objPanel = PanelLimeCharacterPartsCreator.CreateParts(charaID, Param.GroupID,
                CurrentBlockNo, CurrentChoiceNo, prog, param, isWriting
                );
                Instantiate(objPanel, Content.transform);
            }

            // The save records only the main entry's index. The Double panel has no progress slot
            // of its own and is rebuilt from the same entry in SetTalks.
            gameManager.SetGroupLimeBlockChoiceProgPostedTime(Param.GroupID, CurrentBlockNo, CurrentChoiceNo, prog);
            gameManager.SetGroupLimeBlockChoiceProgAlreadyRead(Param.GroupID, CurrentBlockNo, CurrentChoiceNo, prog);

            //リッチメッセージを考慮して＋1で
            CurrentProgressNo += 1;

            //進行数が分岐数を超えた場合は、変数保持：0 と分岐変数を足して変更して上げる
            if (CurrentProgressNo >= choice.Count)
            {
                SetNextBlock();
            }

            SetSceneState((int)TalkSceneStates.Wait);
            IsChoiceMode = false;
            ScrollBottom();
            SetFavRating();
        }

        // Reaching the last block switches to auto-progress, so the remaining posts follow taps.
        if (CurrentBlockNo >= gameManager.GetGroupLimeMaxBlock(Param.GroupID))
        {
            IsAutoProgressMode = true;
        }
        if (!IsChoiceMode)
        {
            _btnRedoingMovie.gameObject.SetActive(false);
        }
        // Same tap-prompt rule as the single talk, using the group's max block and finished flag.
        if ((CurrentBlockNo + 1) >= gameManager.GetGroupLimeMaxBlock(Param.GroupID) && CurrentChoiceNo >= 1 ||
        CurrentBlockNo >= gameManager.GetGroupLimeMaxBlock(Param.GroupID))
        {
            if (!gameManager.IsGroupLimeFinish(Param.GroupID))
            {
                _txtKeyboard.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Advances to choice 0 of the next block in both the save and the fields, unless the current
    /// choice array's last entry is a BadEnd. In that case the position stays put so the bad-end
    /// state remains current.
    /// </summary>
    public void SetNextBlock()
    {
        bool endFlg = true;
        var choicesArray = talks["Block" + CurrentBlockNo]["Choice" + CurrentChoiceNo].AsArray;
        // The array is indexed at Count − 1, so it must not be empty.
        if (choicesArray[choicesArray.Count - 1]["BadEnd"] == null)
        {
            endFlg = false;
            if (Param.GroupID >= 1)
            {
                gameManager.SetGroupLimeNextBlock(Param.GroupID);
            }
            else
            {
                gameManager.SetSingleLimeNextBlock(Param.CharacterID);
            }
            CurrentBlockNo += 1;
            CurrentChoiceNo = 0;
            CurrentProgressNo = 0;
        }
    }

    private void OnDestroy()
    {
        Debug.Log("TalkScene.OnDestroy");
    }

    //##################################################################
    //## UPDATE
    //##################################################################
    void Update()
    {
        // Each frame, detects a new tap, works out whether the talk is at its end, runs tutorial
        // steps on the tap, and on a tap either starts a pending bad-end sequence or asks the game
        // manager for the next post.
        bool isShowEnd = false;
        bool doTap = false;

        // The editor uses the left mouse button and devices use a first touch in its Began phase,
        // so holding a finger down counts once.
        if (Application.isEditor)
        {
            if (Input.GetMouseButtonDown(0))
            {
                doTap = true;
            }
        }
        else
        {
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    doTap = true;
                }
            }
        }

        // Single end test: a saved bad end, or the last block reached. For max block 10 that means
        // block 9 with progress 1 or more, or block 10.
        if (Param.GroupID == 0)
        {
            if (gameManager.GetCurrentSingleLimeEnding(Param.CharacterID) == (int)SingleLimeEnding.BadEnd)
            {
                isShowEnd = true;
            }
            else if ((CurrentBlockNo + 1) >= gameManager.GetSingleLimeMaxBlock(Param.CharacterID) && CurrentProgressNo >= 1 ||
            CurrentBlockNo >= gameManager.GetSingleLimeMaxBlock(Param.CharacterID))
            {
                isShowEnd = true;
            }

            if (doTap)
            {
                // Single tutorial stage 6, once the character's first scenario has been read and
                // no scenario background dialog is open, moves to 7 on the next tap. It also hides
                // the home hand and opens the single help dialog.
                if (GameManager.Instance.GetSingleTutorial() == 6
                && GameManager.Instance.IsReadScenario(string.Format("chara{0:00}", Param.CharacterID), 0)
                && Common.GetActiveSceneCanvas().transform.Find("ScenarioBgDialog(Clone)") == null
                )
                {
                    GameManager.Instance.SetSingleTutorial(7);
                    _btnFooterHome.transform.Find("imgSingleTutorialHand").gameObject.SetActive(false);
                    GameObject obj = CommonDialogCreator.CreateDialog("SnigleLimeHelp");
                    Instantiate(obj, Common.GetActiveSceneCanvas().transform);
                }
            }
        }
        else
        {
            if (doTap)
            {
                // Group tutorial stage 1 opens the talk help on the first tap only. Stage 5
                // reopens the bad-end hint whenever no common dialog is present.
                if (GameManager.Instance.GetFinishedGroupTutorial() == 1)
                {
                    if (!showedTutorialTalkHelpDialog)
                    {
                        showedTutorialTalkHelpDialog = true;
                        _TalkHelpDialog.gameObject.SetActive(true);
                    }
                }
                else if (GameManager.Instance.GetFinishedGroupTutorial() == 5)
                {
                    if (Common.GetActiveSceneCanvas().transform.Find("CommonDialog(Clone)") == null)
                    {
                        GameObject obj = CommonDialogCreator.CreateDialog("FirstBadEndPoint");
                        Instantiate(obj, Common.GetActiveSceneCanvas().transform);
                    }
                }
            }
            // The group end test has the same shape as the single one, using the group ending and
            // max block.
            if (gameManager.GetCurrentGroupLimeEnding(Param.GroupID) == (int)GroupLimeEnding.BadEnd)
            {
                isShowEnd = true;
            }
            else if ((CurrentBlockNo + 1) >= gameManager.GetGroupLimeMaxBlock(Param.GroupID) && CurrentProgressNo >= 1 ||
            CurrentBlockNo >= gameManager.GetGroupLimeMaxBlock(Param.GroupID))
            {
                isShowEnd = true;
            }
        }

        if (doTap)
        {
            // A tap at an end state during auto-progress sets the game manager's tap-progress flag
            // and shows the prompt. Any other tap hides the prompt.
            if (IsAutoProgressMode && isShowEnd)
            {
                gameManager._isTapProgress = true;
                _txtKeyboard.gameObject.SetActive(true);
            }
            else
            {
                _txtKeyboard.gameObject.SetActive(false);
            }
        }

        // timeleft counts down by frame time and is refilled to 1 s whenever it reaches zero.
        timeleft -= Time.deltaTime;
        if (timeleft <= 0.0)
        {
            timeleft = 1f;
        }

        if (doTap)
        {
            // A pending bad-end flag is consumed by the first tap. At most one of the two runs per
            // tap, with the group one checked first.
            if (_showGroupBadEndEffect)
            {
                _showGroupBadEndEffect = false;
                showGroupBadEnd();
            }
            else if (_showSingleBadEndEffect)
            {
                _showSingleBadEndEffect = false;
                showSingleBadEnd();
            }
            // Posts are requested only while no fade dialog is on the canvas. Group posts also
            // wait while a Double second panel is pending.
            if (IsAutoProgressMode || gameManager._isTapProgress)
            {
                Debug.Log("isTapProgress");
                if (Param.GroupID == 0)
                {
                    if (Common.GetActiveSceneCanvas().transform.Find("FadeDialog(Clone)") == null)
                    {
                        gameManager.TapPostSingleCheck(Param.CharacterID);
                    }


                }
                else
                {
                    if (Common.GetActiveSceneCanvas().transform.Find("FadeDialog(Clone)") == null && !_isBrotherMode)
                    {
                        gameManager.TapPostCheck(Param.GroupID);
                    }
                }
            }
        }

        tmpTime += Time.deltaTime;
        if (tmpTime >= interval)
        {
            counter++;
            tmpTime = 0;
        }

        // Runs last, so a back press is handled after the frame's tap processing.
        androidBackAction();
    }

    /// <summary>
    /// On Android the Escape key stands for the system back button and goes through OnBack with all
    /// of its guards.
    /// </summary>
    private void androidBackAction()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            //戻るボタン
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBack();
                return;
            }
        }
    }

    public void SetSceneState(int state)
    {
        sceneState = state;
    }

    /// <summary>
    /// Notification handler that activates every child of Content, including panels that were added
    /// inactive.
    /// </summary>
    public void PanelLimeTalkFadeFinish()
    {
        foreach (Transform child in Content.transform)
        {
            child.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// タイトルを作成する。
    /// </summary>
    /// <param name="endFlg"></param>
    public void CreateTalkEndTitle(bool endFlg = false)
    {
        // Without endFlg the first part gets no end title: with _talkPartNo 1 it returns here.
        // With 3 it prints "LIME 2 End."
        if (_talkPartNo == 1 && !endFlg) { return; }

        // Builds a row with 35 px top and bottom padding that holds the title image with the text
        // over it. The parts are built at the scene root and copies are placed under Content.
        GameObject obj = new GameObject();
        obj.AddComponent<HorizontalLayoutGroup>();
        obj.GetComponent<HorizontalLayoutGroup>().padding.top = 35;
        obj.GetComponent<HorizontalLayoutGroup>().padding.bottom = 35;

        GameObject imgobj = new GameObject();
        imgobj.AddComponent<Image>();
        Image Image = imgobj.GetComponent<Image>();
        Image.sprite = _spriteAtlasLimeTalks.GetSprite("talk_title_01");
        Image.SetNativeSize();

        GameObject textObj = new GameObject();
        textObj.AddComponent<Text>();
        Text Title = textObj.GetComponent<Text>();
        if (!endFlg)
        {
            int preNo = (_talkPartNo - 1);
            Title.text = "LIME " + (preNo) + " End.";
        }
        else
        {
            Title.text = "End.";
            // Single talks name the saved ending. Any other value shows a text with the image
            // stretched to 1.4 wide and the text squeezed to 0.7, so the longer label fits.
            if (Param.CharacterID >= 1)
            {
                switch (gameManager.GetCurrentSingleLimeEnding(Param.CharacterID))
                {
                    case (int)SingleLimeEnding.BadEnd:
                        Title.text = "Bad End.";
                        Image.transform.localScale = new Vector3(1.0f, 1.0f);
                        break;
                    case (int)SingleLimeEnding.HappyEnd:
                        Title.text = "Happy End.";
                        Image.transform.localScale = new Vector3(1.0f, 1.0f);
                        break;
                    case (int)SingleLimeEnding.NormalEnd:
                        Title.text = "Normal End.";
                        Image.transform.localScale = new Vector3(1.0f, 1.0f);
                        break;
                    default:
                        Title.text = "好感度が足りません";
                        Title.transform.localScale = new Vector3(0.7f, 1.0f);
                        Image.transform.localScale = new Vector3(1.4f, 1.0f);
                        break;
                }
            }
            else
            {
                // Group endings are named by route. The left and right routes use the ShortName of
                // character1 and character2, and any other value reads Bad End.
                switch (gameManager.GetCurrentGroupLimeEnding(Param.GroupID))
                {
                    case (int)GroupLimeEnding.MiddleRoot:
                        Title.text = "Friend End.";
                        break;
                    case (int)GroupLimeEnding.LeftRoot:
                        Title.text = (string)character1["ShortName"] + " ルート";
                        break;
                    case (int)GroupLimeEnding.RightRoot:
                        Title.text = (string)character2["ShortName"] + " ルート";
                        break;
                    default:
                        Title.text = "Bad End.";
                        break;
                }
            }
        }
        Title.font = Resources.Load<Font>("Fonts/hiragino_maru_go_stdn_w6");
        Title.color = new Color(255, 255, 255);
        Title.fontSize = 20;
        Title.GetComponent<RectTransform>().sizeDelta = new Vector2(230, 40);
        Title.alignment = TextAnchor.MiddleCenter;
        // The text is cloned into the image before the image is cloned into the row, so each copy
        // carries its children. The row copy is what ends up in the log.
        Instantiate(Title, Image.transform);

        Instantiate(Image, obj.transform);
        Instantiate(obj, Content.transform);
        ScrollBottom();

        // An end title also brings the keyboard back into view.
        if (endFlg)
        {
            ImageKeyboard.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// パート区切りのタイトル生成
    /// </summary>
    private void CreateTalkTitle()
    {
        // Adds a part header "LIME n" to the log with the current _talkPartNo and then increments
        // it. Following CreateTalkEndTitle, two hurdles give "LIME 1", then "LIME 1 End." and
        // "LIME 2".
        GameObject imgobj = new GameObject();
        imgobj.AddComponent<Image>();
        Image Image = imgobj.GetComponent<Image>();
        Image.sprite = _spriteAtlasLimeTalks.GetSprite("talk_title_02");
        Image.SetNativeSize();

        GameObject textObj = new GameObject();
        textObj.AddComponent<Text>();
        Text Title = textObj.GetComponent<Text>();
        Title.text = "LIME " + _talkPartNo;
        Title.font = Resources.Load<Font>("Fonts/hiragino_maru_go_stdn_w6");
        Title.fontSize = 24;
        // The text is placed 200 units left and sized to its preferred width, so it sits
        // left-aligned in the header image.
        Title.transform.localPosition = new Vector2(-200, 0.0f);
        Title.GetComponent<RectTransform>().sizeDelta = new Vector2(
            Title.GetComponent<Text>().preferredWidth, 40);
        Title.alignment = TextAnchor.MiddleLeft;
        Instantiate(Title, Image.transform);

        Instantiate(Image, Content.transform);
        _talkPartNo++;
    }

    /// <summary>
    /// 個人トークをロードして表示する
    /// </summary>
    public bool SetSingleTalks(bool endingCheckFlg = false)
    {
        // Rebuilds the single-talk log from the save. Part numbering restarts at 1 because headers
        // are added again for every opened hurdle.
        _talkPartNo = 1;
        _eventPartNo = 1;

        //ブロック数を確認
        JSONNode tmpLime = gameManager.GetCurrentSingleLime(Param.CharacterID);

        //現在のブロック
        CurrentBlockNo = (int)tmpLime["intBlockNo"];
        //現在の分岐
        CurrentChoiceNo = (int)tmpLime["intChoiceNo"];
        //進行数
        CurrentProgressNo = (int)tmpLime["intProgress"];

        //ブロック数分ループさせて、表示を作る
        int start = 0;
        // Walks blocks 0 through the current block inclusive. In each block it takes the array for
        // the saved choice and adds one panel for each entry already posted.
        for (int i = CurrentBlockNo, j = start; j <= i; j++)
        {
            //現在のブロックの分岐状態の確認
            int tmpChoice = gameManager.GetSingleLimeBlogkChoice(Param.CharacterID, j);

            // Every block up to the current one must exist in talks, because talk is indexed for
            // Hurdle without a null check.
            JSONNode talk = talks["Block" + j];

            // A block whose hurdle is open starts a new part, so the log shows an end title for
            // the previous part and the next part's header.
            if (talk["Hurdle"] != null)
            {
                //ハードル設定があるか？
                int hurdleNo = (int)talk["Hurdle"]["No"];
                if (gameManager.IsSingleCharacterHurdleOpen(Param.CharacterID, hurdleNo))
                {
                    //分岐でバーをきざむ
                    CreateTalkEndTitle();
                    CreateTalkTitle();
                }
            }

            // A block may hold an EndChoiceN array for the saved choice. When present it replaces
            // ChoiceN.
            string keyLabel = "EndChoice" + tmpChoice;
            bool endChoiceFlg = Common.JSONNodeKeyExists(talk, keyLabel);

            JSONArray charaArray = new JSONArray();
            if (!endChoiceFlg)
            {
                charaArray = talk["Choice" + tmpChoice].AsArray;
            }
            else
            {
                charaArray = talk["EndChoice" + tmpChoice].AsArray;
            }

            if (charaArray != null)
            {
                int count = 0;
                foreach (JSONNode chara in charaArray)
                {
                    // Entries count as shown by their posted flag in the save, not by the current
                    // progress number.
                    JSONNode progThisTime = gameManager.GetSingleLimeBlockChoiceProgInfo(Param.CharacterID, j, tmpChoice, count);



                    // The first unposted entry ends the block's loop, so posts are assumed to
                    // happen in order without gaps.
                    if ((int)progThisTime["intPosted"] == 1)
                    {
                        int charaID = (int)chara["CharacterID"];
                        string text = (string)chara["Text"];

                        //投稿情報
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        foreach (JSONNode node in chara.Keys)
                        {
                            dic[node.ToString()] = (string)chara[node.ToString()];
                        }

                        // Player lines and character lines use different panel builders. Each
                        // entry is also marked read when its flag is not set yet.
                        if (charaID == 0)
                        {
                            //主人公トーク
                            GameObject obj = PanelLimeYouPartsCreator.CreateParts(charaID, text, j, tmpChoice, count, chara);
                            Instantiate(obj, Content.transform);

                            JSONNode tmp = gameManager.GetSingleLimeBlockChoiceProgInfo(Param.CharacterID, j, tmpChoice, count);
                            int tmpAlreadyRead = (int)tmp["intAlreadyRead"];
                            if (tmpAlreadyRead != 1)
                            {
                                gameManager.SetSingleLimeBlockChoiceProgAlreadyRead(Param.CharacterID, j, tmpChoice, count);
                            }
                        }
                        else
                        {
                            //その他キャラトーク
                            GameObject obj = PanelLimeCharacterPartsCreator.CreateBulkParts(charaID, 0, j, tmpChoice, count, chara, false);
                            // Rebuilt character panels pass false for the writing state, since
                            // they were already shown once.
                            Instantiate(obj, Content.transform);

                            JSONNode tmp = gameManager.GetSingleLimeBlockChoiceProgInfo(Param.CharacterID, j, tmpChoice, count);
                            int tmpAlreadyRead = (int)tmp["intAlreadyRead"];
                            if (tmpAlreadyRead != 1)
                            {
                                gameManager.SetSingleLimeBlockChoiceProgAlreadyRead(Param.CharacterID, j, tmpChoice, count);
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                    count++;
                }
            }
        }

        // After the rebuild the layout returns to default: Wait state, bottom offset 173, scrolled
        // to the end.
        SetSceneState((int)TalkSceneStates.Wait);
        DefalutSize = new Vector2(0.0f, 173.0f);
        ScrollView.offsetMin = DefalutSize;
        ScrollBottom();

        // Same near-end tap-prompt rule as PostingSingleTalk.
        if ((CurrentBlockNo + 1) >= gameManager.GetSingleLimeMaxBlock(Param.CharacterID) && CurrentChoiceNo >= 1 ||
        CurrentBlockNo >= gameManager.GetSingleLimeMaxBlock(Param.CharacterID))
        {
            if (!gameManager.IsSingleLimeFinish(Param.CharacterID))
            {
                _txtKeyboard.gameObject.SetActive(true);
            }
        }

        return true;
    }

    /// <summary>
    /// グループトークをロードして表示する
    /// </summary>
    public bool SetTalks(bool endingCheckFlg = false)
    {

        //ブロック数を確認
        JSONNode tmpLime = gameManager.GetCurrentGroupLime(Param.GroupID);

        //現在のブロック
        CurrentBlockNo = (int)tmpLime["intBlockNo"];
        //現在の分岐
        CurrentChoiceNo = (int)tmpLime["intChoiceNo"];
        //進行数
        CurrentProgressNo = (int)tmpLime["intProgress"];

        //ブロック数分ループさせて、表示を作る
        int start = 0;
        // Group version of SetSingleTalks. It skips a missing block instead of indexing it, adds
        // no hurdle headers and also rebuilds Double panels.
        int current = CurrentBlockNo;

        Debug.Log("今のブロックSetTalks" + current);

        for (int i = current, j = start; j <= i; j++)
        {
            //現在のブロックの分岐状態の確認
            int tmpChoice = gameManager.GetGroupLimeBlogkChoice(Param.GroupID, j);
            Debug.Log("ブロック-------------------------------" + j + "チョイス" + tmpChoice);
            JSONNode talk = talks["Block" + j];

            JSONArray charaArray = null;
            // A missing block leaves charaArray null, so that block adds nothing.
            if (talk != null)
            {
                charaArray = new JSONArray();
                string keyLabel = "EndChoice" + tmpChoice;
                bool endChoiceFlg = Common.JSONNodeKeyExists(talk, keyLabel);

                if (!endChoiceFlg)
                {
                    Debug.Log("Choice" + tmpChoice);
                    charaArray = talk["Choice" + tmpChoice].AsArray;
                }
                else
                {
                    Debug.Log("EndChoice" + tmpChoice);
                    charaArray = talk["EndChoice" + tmpChoice].AsArray;
                }
            }

            if (charaArray != null)
            {
                int count = 0;
                foreach (JSONNode chara in charaArray)
                {
                    JSONNode progThisTime = gameManager.GetGroupLimeBlockChoiceProgInfo(Param.GroupID, j, tmpChoice, count);



                    // As in the single rebuild, the first unposted entry ends the block.
                    if ((int)progThisTime["intPosted"] == 1)
                    {
                        int charaID = (int)chara["CharacterID"];
                        string text = (string)chara["Text"];

                        //投稿情報
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        foreach (JSONNode node in chara.Keys)
                        {
                            dic[node.ToString()] = (string)chara[node.ToString()];
                        }



                        if (charaID == 0)
                        {
                            //主人公トーク
                            GameObject obj = PanelLimeYouPartsCreator.CreateParts(charaID, text, j, tmpChoice, count, chara);
                            Instantiate(obj, Content.transform);

                            JSONNode tmp = gameManager.GetGroupLimeBlockChoiceProgInfo(Param.GroupID, j, tmpChoice, count);
                            int tmpAlreadyRead = (int)tmp["intAlreadyRead"];
                            if (tmpAlreadyRead != 1)
                            {
                                gameManager.SetGroupLimeBlockChoiceProgAlreadyRead(Param.GroupID, j, tmpChoice, count);
                            }
                        }
                        else
                        {
                            //その他キャラトーク
                            bool isWriting = false;
                            // Only the last entry of group 1's Block0, before the group tutorial
                            // starts, is rebuilt with the writing state, mirroring
                            // PostingGroupTalk's first-block rule.
                            if (Param.GroupID == 1 && j == 0 && (count + 1) >= charaArray.Count && gameManager.GetFinishedGroupTutorial() < 1)
                            {
                                isWriting = true;
                            }
                            GameObject obj = PanelLimeCharacterPartsCreator.CreateBulkParts(charaID, Param.GroupID, j, tmpChoice, count, chara, isWriting);
                            Instantiate(obj, Content.transform);

                            // The Double entry of a posted line is rebuilt right after its main
                            // panel with the same block, choice and index.
                            if (chara["Double"] != null)
                            {
                                JSONNode doubleTalk = chara["Double"].AsObject;
                                GameObject doubleObj = PanelLimeCharacterPartsCreator.CreateBulkParts(
                                (int)doubleTalk["CharacterID"], Param.GroupID, j, tmpChoice, count, doubleTalk, isWriting);
                                Instantiate(doubleObj, Content.transform);
                            }

                            JSONNode tmp = gameManager.GetGroupLimeBlockChoiceProgInfo(Param.GroupID, j, tmpChoice, count);
                            int tmpAlreadyRead = (int)tmp["intAlreadyRead"];
                            if (tmpAlreadyRead != 1)
                            {
                                gameManager.SetGroupLimeBlockChoiceProgAlreadyRead(Param.GroupID, j, tmpChoice, count);
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                    count++;
                }
            }
        }

        SetSceneState((int)TalkSceneStates.Wait);
        ScrollBottom();

        // The group rebuild tests CurrentProgressNo where the single rebuild tests
        // CurrentChoiceNo. With max block 10, block 9 at progress 1 shows the prompt.
        if ((CurrentBlockNo + 1) >= gameManager.GetGroupLimeMaxBlock(Param.GroupID) && CurrentProgressNo >= 1 ||
        CurrentBlockNo >= gameManager.GetGroupLimeMaxBlock(Param.GroupID))
        {
            if (!gameManager.IsGroupLimeFinish(Param.GroupID))
            {
                _txtKeyboard.gameObject.SetActive(true);
            }
        }

        return true;
    }

    /// <summary>
    /// 個人の好感度グラフ
    /// </summary>
    public void SetSingleFavRating()
    {
        // The meter shows the affection of the current talk part. The Talk value selects which
        // FavN key is read, and each part is compared with its own happy threshold constant.
        JSONNode decideInfo = gameManager.GetCurrentSingleTalkAndEventPartNo(Param.CharacterID);
        int talkPartNo = (int)decideInfo["Talk"];
        int rate = (int)decideInfo["Fav" + talkPartNo];
        // Part 1 and part 2 have their own thresholds, and part 3 or any later part uses the
        // third.
        int nextline = Const.TALK_SINGLE_HAPPY_CONDITION_HURDLE_3;
        switch (talkPartNo)
        {
            case 1:
                nextline = Const.TALK_SINGLE_HAPPY_CONDITION_HURDLE_1;
                break;
            case 2:
                nextline = Const.TALK_SINGLE_HAPPY_CONDITION_HURDLE_2;
                break;
            default:
                nextline = Const.TALK_SINGLE_HAPPY_CONDITION_HURDLE_3;
                break;
        }

        // At or above the threshold the meter switches to the filled sprite. With rate 45 the fill
        // is 0.45 and the label reads "45%".
        if (rate >= nextline)
        {
            ImageSingleBar.sprite = _spriteAtlasLimeTalks.GetSprite("single_meter_04");
        }
        else
        {
            ImageSingleBar.sprite = _spriteAtlasLimeTalks.GetSprite("single_meter_02");
        }

        ImageSingleBar.fillAmount = (float)rate / 100.0f;
        TextSingleRate.text = rate.ToString() + "%";
    }

    private void SetFavRating()
    {
        // The group bar stores only the left share; the right share is 100 minus it. With favLeft
        // 65 the fill is 0.65, the pin sits at x 206.7 of 318, and the labels read "65%" and
        // "35%".
        int favLeft = gameManager.GetGroupLimeCurrentFavLeft(Param.GroupID);
        int favRight = 100 - favLeft;

        float per = (float)favLeft / 100.0f;
        ImageBarLeft.fillAmount = per;
        ImageBarPin.transform.localPosition = new Vector3(318.0f * per, 0.0f);

        // 80 or more marks the left route, 20 or less the right route, and 21 to 79 the middle.
        if (favLeft >= 80)
        {
            ImageRootMarkLeft.gameObject.SetActive(true);
            ImageRootMarkRight.gameObject.SetActive(false);
            ImageRootMarkMiddle.gameObject.SetActive(false);
        }
        else if (favLeft <= 20)
        {
            ImageRootMarkLeft.gameObject.SetActive(false);
            ImageRootMarkRight.gameObject.SetActive(true);
            ImageRootMarkMiddle.gameObject.SetActive(false);
        }
        else
        {
            ImageRootMarkLeft.gameObject.SetActive(false);
            ImageRootMarkRight.gameObject.SetActive(false);
            ImageRootMarkMiddle.gameObject.SetActive(true);
        }

        TextLeftCharaName.text = (string)character1["Name"] + " " + favLeft + "%";
        TextRightCharaName.text = favRight + "% " + (string)character2["Name"];
    }

    //##################################################################
    //## EVENTS
    //##################################################################
    private void OnBack()
    {
        // Back goes to the talk list scene, passing 2 for single talks and 1 for groups. It
        // refuses during auto-progress, in single tutorial stage 2, in stage 5 inside a single
        // talk, and in group tutorial stages 8 and 9.
        if (IsAutoProgressMode)
            return;
        Debug.Log("個人チュートリアル" + gameManager.GetSingleTutorial());
        if (gameManager.GetSingleTutorial() == 2)
        {
            // 個人トーク開始前
            return;
        }
        if (gameManager.GetSingleTutorial() == 5
            && Param.CharacterID >= 1)
        {
            // 個人トークが最初に行われた状態
            return;
        }
        if (gameManager.GetFinishedGroupTutorial() == 9 || gameManager.GetFinishedGroupTutorial() == 8)
        {
            return;
        }
        AudioManager.Instance.PlaySE("sounds/ses/button00");
        int _movingScene = 1;
        if (Param.GroupID == 0)
        {
            //個人
            _movingScene = 2;
        }
        else
        {
            //グループ
            _movingScene = 1;
        }

        if (choiceTexts.gameObject.activeSelf || choiceStamps.gameObject.activeSelf)
        {
            SetKeyboardToggle(false);
        }
        MultiSceneManager.Instance.SceneMove("TalkListScene", _movingScene);
    }

    /// <summary>
    /// Hurdle button handler. For an opened hurdle it hides the panel and either marks the event
    /// read or plays its scenario. For an unopened one it opens the part-reset start dialog.
    /// </summary>
    private void OnHurdle()
    {
        AudioManager.Instance.PlaySE("sounds/ses/button00");
        _btnFooterHome.transform.Find("imgSingleTutorialHand").gameObject.SetActive(false);
        JSONNode hurdleEvent = _hurdleInfo["Event"];
        int needCoin = (int)_hurdleInfo["NeedCoin"];
        int needKeyItem = (int)_hurdleInfo["NeedKeyItem"];
        int hurdleNo = (int)_hurdleInfo["No"];
        bool isOpen = gameManager.IsSingleCharacterHurdleOpen(Param.CharacterID, hurdleNo);
        if (isOpen)
        {
            _imgHurdle.gameObject.SetActive(false);
            if (hurdleEvent == null)
            {
                gameManager.SetIsSingleCharacterEventRead(Param.CharacterID, hurdleNo, 1);
            }
            else
            {
                //ハードル通過しているイベントあり
                string tmpScenarioKey = (string)hurdleEvent["ScenarioKey"];
                int tmpScenarioNo = (int)hurdleEvent["ScenarioNo"];
                Canvas _canvas = Common.GetActiveSceneCanvas();
                GameObject obj = ScenarioDialogCreator.CreateMainEventDialog(tmpScenarioKey, tmpScenarioNo, Param.CharacterID, 0, 1, hurdleNo);
                Instantiate(obj, _canvas.transform);
            }
        }
        else
        {
            //リセットボタン的振る舞い
            GameObject obj = SingleTalkPartResetDialogCreator.CreateStartDialog(Param.CharacterID, hurdleNo + 1);
            // An unopened hurdle passes hurdleNo + 1 to the reset start dialog: hurdle 2 passes 3.
            Instantiate(obj, Common.GetActiveSceneCanvas().transform);
        }
    }

    /// <summary>
    /// Notification handler after a hurdle purchase. It does the same as OnHurdle for an opened
    /// hurdle, then rebuilds the log and restores keyboard and layout if the panel is gone.
    /// </summary>
    private void TalkSceneHurdleOpenCallback()
    {
        JSONNode hurdleEvent = _hurdleInfo["Event"];
        int needCoin = (int)_hurdleInfo["NeedCoin"];
        int needKeyItem = (int)_hurdleInfo["NeedKeyItem"];
        int hurdleNo = (int)_hurdleInfo["No"];
        bool isOpen = gameManager.IsSingleCharacterHurdleOpen(Param.CharacterID, hurdleNo);
        if (isOpen)
        {
            _imgHurdle.gameObject.SetActive(false);
            if (hurdleEvent == null)
            {
                gameManager.SetIsSingleCharacterEventRead(Param.CharacterID, hurdleNo, 1);
            }
            else
            {
                //ハードル通過しているイベントあり
                string tmpScenarioKey = (string)hurdleEvent["ScenarioKey"];
                int tmpScenarioNo = (int)hurdleEvent["ScenarioNo"];
                Canvas _canvas = Common.GetActiveSceneCanvas();
                GameObject obj = ScenarioDialogCreator.CreateMainEventDialog(tmpScenarioKey, tmpScenarioNo, Param.CharacterID, 0, 1, hurdleNo);
                Instantiate(obj, _canvas.transform);
            }
        }
        // If the hurdle is still unopened the panel stays and nothing is rebuilt.
        if (!_imgHurdle.gameObject.activeSelf)
        {
            OnTalkReset();
            ShowCurrentTalk();
            ImageKeyboard.gameObject.SetActive(true);
            ScrollView.offsetMin = DefalutSize;
            ScrollBottom();
        }

    }

    /// <summary>
    /// プロフィール確認ボタンを押したとき
    /// </summary>
    private void OnProfile()
    {
        AudioManager.Instance.PlaySE("sounds/ses/button00");
        if (Param.GroupID >= 1)
        {
            //GROUP
            GameObject result = ProfileGroupDialogCreator.CreateDialog(Param.GroupID);
            Instantiate(result, Canvas.transform);
        }
        else
        {
            //SINGLE
            GameObject result = ProfileSingleDialogCreator.CreateDialog(Param.CharacterID);
            Instantiate(result, Canvas.transform);
        }
    }

    /// <summary>
    /// ヒントボタンを押したとき
    /// </summary>
    private void OnHint()
    {
        // Hint button handler. With no choice panel open it opens the keyboard instead. Otherwise
        // an unlocked hint for this block is shown at once, and a locked one opens a purchase
        // confirmation.
        AudioManager.Instance.PlaySE("sounds/ses/button00");
        // Hint badges are cleared first, so an earlier block's hints never stay on the buttons.
        SetHintReset();
        //入力モードを確認
        bool isKeyboardTextMode = choiceTexts.gameObject.activeSelf;
        bool isKeyboardStampMode = choiceStamps.gameObject.activeSelf;

        if (!isKeyboardTextMode && !isKeyboardStampMode)
        {
            OnToggle();
            return;
        }

        bool isOpen = false;
        if (Param.GroupID == 0)
        {
            isOpen = gameManager.IsSingleCharacterHintOpen(Param.CharacterID, CurrentBlockNo);
        }
        else
        {
            // Unlock state is kept per block, for the character or the group. A group tap also
            // hides the hint tutorial hand and moves tutorial stage 7 to 8.
            isOpen = gameManager.IsGroupHintOpen(Param.GroupID, CurrentBlockNo);
            ButtonHint.transform.Find("imgHintTutorialHand").gameObject.SetActive(false);
            if (gameManager.GetFinishedGroupTutorial() == 7)
            {
                GameManager.Instance.SetFinishedGroupTutorial(8);
            }
        }



        // ヒント表示に使用
        if (!isOpen)
        {
            int itemCount = gameManager.GetItemCount((int)ItemNo.HintGlass);
            var diaCount = gameManager.GetPointCount("dia");

            // Holding at least one hint item opens the item confirmation; with none, the other
            // currency's confirmation opens.
            if (itemCount >= 1)
            {
                HintUseConfirmDialog.gameObject.SetActive(true);
            }
            else
            {
                HintDiaUseConfirmDialog.gameObject.SetActive(true);
            }
        }
        else
        {
            SetHintOpen();
        }
    }

    /// <summary>
    /// ヒントを表示する。
    /// </summary>
    private void SetHintOpenDiaUse()
    {
        // Notification handler for a confirmed purchase. Group tutorial stage 8 moves to 9, and
        // the hint is then shown as unlocked.
        if (GameManager.Instance.GetFinishedGroupTutorial() == 8)
        {
            GameManager.Instance.SetFinishedGroupTutorial(9);
        }
        SetHintOpen();
    }

    /// <summary>
    /// ヒントを表示する。
    /// </summary>
    private void SetHintOpen(bool forcedOpen = true)
    {
        // With forcedOpen false, nothing happens unless the block's hint is already unlocked,
        // which is how reopening the keyboard redraws a bought hint. With true, the block is
        // recorded as unlocked first. Either way the badges are then placed on the open panel's
        // buttons.
        if (!forcedOpen)
        {
            //強制的に表示を確認するかどうか
            bool isOpen = false;
            if (Param.GroupID == 0)
            {
                isOpen = gameManager.IsSingleCharacterHintOpen(Param.CharacterID, CurrentBlockNo);
            }
            else
            {
                isOpen = gameManager.IsGroupHintOpen(Param.GroupID, CurrentBlockNo);
            }
            if (!isOpen)
            {
                return;
            }
        }

        if (Param.GroupID == 0)
        {
            gameManager.SetIsSingleCharacterHintOpen(Param.CharacterID, CurrentBlockNo, 1);
        }
        else
        {
            gameManager.SetIsGroupHintOpen(Param.GroupID, CurrentBlockNo);
        }



        //リセットする
        SetHintReset();

        //入力モードに合わせて表示対象を変えていくんだよぉ～
        bool isSentenceMode = choiceTexts.gameObject.activeSelf;
        bool isStampMode = choiceStamps.gameObject.activeSelf;
        RectTransform objTarget1 = null;
        RectTransform objTarget2 = null;
        RectTransform objTarget3 = null;

        // Single and group badges are separate children of each button, and text and stamp buttons
        // each have both. This pick uses the open panel and the talk type.
        if (Param.GroupID == 0)
        {
            if (isSentenceMode)
            {
                objTarget1 = ButtonTextChoice1.transform.Find("SingleHintEffects").GetComponent<RectTransform>();
                objTarget2 = ButtonTextChoice2.transform.Find("SingleHintEffects").GetComponent<RectTransform>();
                objTarget3 = ButtonTextChoice3.transform.Find("SingleHintEffects").GetComponent<RectTransform>();
            }
            else
            {
                objTarget1 = ButtonStamp1.transform.Find("SingleHintEffects").GetComponent<RectTransform>();
                objTarget2 = ButtonStamp2.transform.Find("SingleHintEffects").GetComponent<RectTransform>();
                objTarget3 = ButtonStamp3.transform.Find("SingleHintEffects").GetComponent<RectTransform>();
            }
        }
        else
        {
            if (isSentenceMode)
            {
                objTarget1 = ButtonTextChoice1.transform.Find("GroupHintEffects").GetComponent<RectTransform>();
                objTarget2 = ButtonTextChoice2.transform.Find("GroupHintEffects").GetComponent<RectTransform>();
                objTarget3 = ButtonTextChoice3.transform.Find("GroupHintEffects").GetComponent<RectTransform>();
            }
            else
            {
                objTarget1 = ButtonStamp1.transform.Find("GroupHintEffects").GetComponent<RectTransform>();
                objTarget2 = ButtonStamp2.transform.Find("GroupHintEffects").GetComponent<RectTransform>();
                objTarget3 = ButtonStamp3.transform.Find("GroupHintEffects").GetComponent<RectTransform>();
            }
        }

        //ヒントを表示
        if (Param.GroupID == 0)
        {
            // Single hints come from each choice's first FavPoint, mapped by
            // GetSingleLimeChoiceFavPointType.
            var favPoint1 = (int)talks["Block" + CurrentBlockNo]["Choice1"][0]["FavPoint"];
            var favPoint2 = (int)talks["Block" + CurrentBlockNo]["Choice2"][0]["FavPoint"];
            var favPoint3 = (int)talks["Block" + CurrentBlockNo]["Choice3"][0]["FavPoint"];

            ShowHintSingle(objTarget1, GetSingleLimeChoiceFavPointType(favPoint1));
            ShowHintSingle(objTarget2, GetSingleLimeChoiceFavPointType(favPoint2));
            ShowHintSingle(objTarget3, GetSingleLimeChoiceFavPointType(favPoint3));
        }
        else
        {
            // Group hints are fixed by button rather than read from the script: group 1 shows
            // types 1, 2, 3 on buttons 1 to 3, and every other group shows them reversed.
            if (Param.GroupID == 1)
            {
                ShowHintGroup(objTarget1, 1);
                ShowHintGroup(objTarget2, 2);
                ShowHintGroup(objTarget3, 3);
            }
            else
            {
                ShowHintGroup(objTarget1, 3);
                ShowHintGroup(objTarget2, 2);
                ShowHintGroup(objTarget3, 1);
            }
        }
    }

    /// <summary>
    /// Maps a FavPoint to a badge type: -1 gives 1 (bad), 1 gives 2 (good), 2 gives 3 (excellent),
    /// and any other value stays 1.
    /// </summary>
    private int GetSingleLimeChoiceFavPointType(int favPoint)
    {
        int tmpFavPoint = 1;

        switch (favPoint)
        {
            case -1:
                tmpFavPoint = 1;
                break;
            case 1:
                tmpFavPoint = 2;
                break;
            case 2:
                tmpFavPoint = 3;
                break;
        }
        return tmpFavPoint;
    }

    /// <summary>
    /// Shows one group badge on the button and hides the rest. Type 1 is the left-up image, type 3
    /// the right-up image, and type 2 either KEEP or, in a bad-end round, the bad image. Other
    /// types only activate the container.
    /// </summary>
    private void ShowHintGroup(RectTransform target, int hintType)
    {
        Image odd = target.transform.Find("ImageOddUp").GetComponent<Image>();
        Image even = target.transform.Find("ImageEvenUp").GetComponent<Image>();
        Image keep = target.transform.Find("ImageKEEP").GetComponent<Image>();
        Image bad = target.transform.Find("ImageBad").GetComponent<Image>();

        switch (hintType)
        {
            case 1:
                odd.gameObject.SetActive(true);
                keep.gameObject.SetActive(false);
                bad.gameObject.SetActive(false);
                even.gameObject.SetActive(false);
                break;
            case 2:
                odd.gameObject.SetActive(false);
                even.gameObject.SetActive(false);
                if (!isBadEndChoice)
                {
                    keep.gameObject.SetActive(true);
                    bad.gameObject.SetActive(false);
                }
                else
                {
                    keep.gameObject.SetActive(false);
                    bad.gameObject.SetActive(true);
                }
                break;
            case 3:
                odd.gameObject.SetActive(false);
                keep.gameObject.SetActive(false);
                bad.gameObject.SetActive(false);
                even.gameObject.SetActive(true);
                break;
        }
        target.gameObject.SetActive(true);
    }

    /// <summary>
    /// Single counterpart: type 1 bad, 2 good, 3 excellent. The container is activated even for
    /// other types.
    /// </summary>
    private void ShowHintSingle(RectTransform target, int hintType)
    {
        Image good = target.transform.Find("ImageGood").GetComponent<Image>();
        Image excellent = target.transform.Find("ImageExcellent").GetComponent<Image>();
        Image bad = target.transform.Find("ImageBad").GetComponent<Image>();

        switch (hintType)
        {
            case 1:
                bad.gameObject.SetActive(true);
                good.gameObject.SetActive(false);
                excellent.gameObject.SetActive(false);
                break;
            case 2:
                bad.gameObject.SetActive(false);
                good.gameObject.SetActive(true);
                excellent.gameObject.SetActive(false);
                break;
            case 3:
                bad.gameObject.SetActive(false);
                good.gameObject.SetActive(false);
                excellent.gameObject.SetActive(true);
                break;
        }
        target.gameObject.SetActive(true);
    }

    /// <summary>
    /// ヒント表示をリセットする
    /// </summary>
    private void SetHintReset()
    {
        // Hides all twelve badge containers, single and group, on both text and stamp buttons.
        ButtonTextChoice1.transform.Find("SingleHintEffects").GetComponent<RectTransform>().gameObject.SetActive(false);
        ButtonTextChoice2.transform.Find("SingleHintEffects").GetComponent<RectTransform>().gameObject.SetActive(false);
        ButtonTextChoice3.transform.Find("SingleHintEffects").GetComponent<RectTransform>().gameObject.SetActive(false);
        ButtonStamp1.transform.Find("SingleHintEffects").GetComponent<RectTransform>().gameObject.SetActive(false);
        ButtonStamp2.transform.Find("SingleHintEffects").GetComponent<RectTransform>().gameObject.SetActive(false);
        ButtonStamp3.transform.Find("SingleHintEffects").GetComponent<RectTransform>().gameObject.SetActive(false);

        ButtonTextChoice1.transform.Find("GroupHintEffects").GetComponent<RectTransform>().gameObject.SetActive(false);
        ButtonTextChoice2.transform.Find("GroupHintEffects").GetComponent<RectTransform>().gameObject.SetActive(false);
        ButtonTextChoice3.transform.Find("GroupHintEffects").GetComponent<RectTransform>().gameObject.SetActive(false);
        ButtonStamp1.transform.Find("GroupHintEffects").GetComponent<RectTransform>().gameObject.SetActive(false);
        ButtonStamp2.transform.Find("GroupHintEffects").GetComponent<RectTransform>().gameObject.SetActive(false);
        ButtonStamp3.transform.Find("GroupHintEffects").GetComponent<RectTransform>().gameObject.SetActive(false);
    }

    private void ShowRedoingMovieButton()
    {
        // Offers the retry-by-video button only after the part-time group tutorial has ended, with
        // a frequency read from the ad manager.
        if (gameManager.IsPartTimeGroupTutorialEnd())
        {
            int frequency = CallerelManager.Instance.GetFrequency(Callerel.AdType.VIDEO, 1);
            // A returned -99 is replaced by 50, so the later -99 comparison can no longer reject
            // it.
            if (frequency == -99)
            {
                frequency = 50;
            }
            // Range(1, 100) with ints returns 1 to 99. With frequency 50 the button appears for
            // draws 1 to 50, about half the time, and only when a video is ready to play.
            var randomValue = UnityEngine.Random.Range(1, 100);
            Debug.Log("動画でやり直すか？ 確率" + frequency + " 乱数" + randomValue);
            if (randomValue <= frequency && frequency != -99 && VideoAdManager.Instance.isReadyPlayMovie())
            {
                _btnRedoingMovie.gameObject.SetActive(true);
                // The dialog records the current block as its target.
                _RedoingMovieDialog.GetComponent<RedoingMovieDialog>()._targetBlockID = CurrentBlockNo;
            }
            else
            {
                _btnRedoingMovie.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 選択肢を選んだときの処理
    /// </summary>
    /// <param name="choiceNo"></param>
    private void OnChoice(int choiceNo)
    {
        // 好感度最後の一個前のチュートリアル
        if (gameManager.GetFinishedGroupTutorial() == 7
        || gameManager.GetFinishedGroupTutorial() == 8
        )
        {
            // 好感度が悪く会うタイミング
            if (isBadEndChoice)
            {
                // Group tutorial stages 7 and 8 refuse any pick while a bad-end option is on
                // offer.
                return;
            }
        }
        // Stage 9 refuses choice 2 with an alert dialog, whatever else is on offer.
        if (gameManager.GetFinishedGroupTutorial() == 9 && choiceNo == 2)
        {
            GameObject obj = CommonDialogCreator.CreateDialog("FirstBadEndPointOnChoiceAlert");
            Instantiate(obj, Common.GetActiveSceneCanvas().transform);
            return;
        }


        // The choice handler. It dims the keyboard buttons, snaps both effect groups transparent,
        // then records the pick, writes the player's line, updates affection, plays effects and
        // advances. The steps differ for groups and single talks.
        SetKeyboardBtnEnable(false);
        //ベストフレンドになった場合、すぐに書きかえる
        choiceSingleEffects.GetComponent<CanvasGroup>().DOKill(false);
        choiceGroupEffects.GetComponent<CanvasGroup>().DOKill(false);
        choiceSingleEffects.GetComponent<CanvasGroup>().DOFade(0.0f, 0.0f);
        choiceGroupEffects.GetComponent<CanvasGroup>().DOFade(0.0f, 0.0f);

        if (Param.GroupID >= 1)
        {
            int ending = gameManager.GetCurrentGroupLimeEnding(Param.GroupID);
            // A group pick counts only in choice mode, after the keyboard animation has finished
            // and while the group has no ending yet.
            if (IsChoiceMode && !runningKeyboardAnimation && ending == (int)GroupLimeEnding.Playing)
            {
                //オートプログレスでメタな動作を防ぐためにエンドフラグを追加
                if (Param.GroupID == 1 && CurrentBlockNo == 1)
                {
                    // In group 1 block 1 before the tutorial starts, the pick begins tutorial
                    // stage 1 and queues the talk help 1.2 s later unless it was already shown.
                    if (gameManager.GetFinishedGroupTutorial() <= 0)
                    {
                        Observable.Timer(TimeSpan.FromSeconds(1.2f))
                        .Subscribe(_ =>
                        {
                            if (!showedTutorialTalkHelpDialog)
                            {
                                showedTutorialTalkHelpDialog = true;
                                _TalkHelpDialog.gameObject.SetActive(true);
                            }

                        });
                        gameManager.SetFinishedGroupTutorial(1);
                    }
                    else if (gameManager.GetFinishedGroupTutorial() == 9)
                    {
                        _btnFooterHome.transform.Find("imgGroupTutorialHand").GetComponent<Image>().gameObject.SetActive(true);
                    }
                    else
                    {
                        _btnFooterHome.transform.Find("imgGroupTutorialHand").GetComponent<Image>().gameObject.SetActive(false);
                    }
                }
                else if (Param.GroupID == 1 && isBadEndChoice)
                {
                    if (gameManager.GetFinishedGroupTutorial() == 9)
                    {
                        _btnFooterHome.transform.Find("imgGroupTutorialHand").GetComponent<Image>().gameObject.SetActive(true);
                    }
                }
                // The chosen number becomes the current choice, and entry 0 of that array is the
                // player's own line.
                CurrentChoiceNo = choiceNo;
                //この前の入力部分をパネルにして表示させる
                JSONNode talkInfo = gameManager.GetGroupTalkInfo(Param.GroupID, CurrentBlockNo, CurrentChoiceNo, 0);
                GameObject postLimePanel = PanelLimeYouPartsCreator.CreateParts(0, string.Empty, CurrentBlockNo, CurrentChoiceNo, 0, talkInfo);
                GameObject obj = Instantiate(postLimePanel, Content.transform);
                // Both the scrollbar and the scroll position are pushed to the end once the panel
                // exists.
                if (obj)
                {
                    Scrollbar.value = 0;
                    ScrollBottom();
                }

                //入力した物を記録しておく
                //それぞれのブロックにおいて、この回数の会話が行われている。
                gameManager.SetGroupLimeBlogkChoice(Param.GroupID, CurrentBlockNo, choiceNo);
                //まずは0番目の会話がチョイスされた状態に
                gameManager.SetGroupLimeBlockChoiceProgPostedTime(Param.GroupID, CurrentBlockNo, CurrentChoiceNo, 0);
                // Records the pick for this block and marks entry 0 as posted and read, since the
                // player's line was just added.
                gameManager.SetGroupLimeBlockChoiceProgAlreadyRead(Param.GroupID, CurrentBlockNo, CurrentChoiceNo, 0);

                // Both choice panels are hidden before SetKeyboardToggle(false). The closing call
                // then restores the keyboard's saved y and the default offset.
                choiceTexts.gameObject.SetActive(false);
                choiceStamps.gameObject.SetActive(false);
                SetKeyboardToggle(false);

                //セリフ中にBadEndを含んでいたら以下の処理中止
                JSONArray choiceBad = talks["Block" + CurrentBlockNo]["Choice" + choiceNo].AsArray;
                // A choice that ends in a BadEnd switches to auto-progress and shows the tap
                // prompt instead of the video offer.
                if (choiceBad[choiceBad.Count - 1]["BadEnd"] != null)
                {
                    IsAutoProgressMode = true;
                    _txtKeyboard.gameObject.SetActive(true);
                }
                else
                {
                    ShowRedoingMovieButton();
                }

                //選択肢を元に演出をおこなう
                int favLeft = gameManager.GetGroupLimeCurrentFavLeft(Param.GroupID);

                // FavCharacterID of the choice's first entry picks the side. 0 leaves the bar
                // alone, odd IDs push left and even IDs push right. With favLeft 95 and a left
                // step reaching 105, the stored value is 100; a right step going below 0 stores 0.
                int favCharaID = (int)talks["Block" + CurrentBlockNo]["Choice" + choiceNo][0]["FavCharacterID"];
                bool dispChoicesEffectFlg = false;
                if (favCharaID == 0)
                {
                    //演出いらない	変わらない
                }
                else if ((favCharaID % 2) == 1)
                {
                    //左寄りの演出
                    int tmp = favLeft + (int)GroupLimeFav.Left;
                    if (tmp >= 100)
                    {
                        tmp = 100;
                    }
                    gameManager.SetGroupLimeCurrentFavLeft(Param.GroupID, tmp);

                    AudioManager.Instance.PlaySE("sounds/ses/lime_good");
                }
                else
                {
                    //右寄りの演出
                    int tmp = favLeft + (int)GroupLimeFav.Right;
                    if (tmp <= 0)
                    {
                        tmp = 0;
                    }
                    gameManager.SetGroupLimeCurrentFavLeft(Param.GroupID, tmp);
                    AudioManager.Instance.PlaySE("sounds/ses/lime_good");
                }
                //演出
                ShowChoiceEffects(favCharaID, true);
                // The bar itself changes later, in the effect's completion callback, after the
                // particle reaches the icon.
                ScrollBottom();

                // After 1 s the scene returns to Wait and both effect groups fade out over 1 s and
                // deactivate. The null check skips this if the effect object is gone.
                IObservable<Unit> waitObservable = Observable.Return(Unit.Default)
                .Delay(TimeSpan.FromSeconds(1));
                waitObservable.Subscribe(_ =>
                {
                    if (choiceGroupEffects != null)
                    {
                        SetSceneState((int)TalkSceneStates.Wait);
                        IsChoiceMode = false;
                        choiceGroupEffects.GetComponent<CanvasGroup>().DOFade(0.0f, 1.0f).SetEase(Ease.Linear).OnComplete(() =>
                        {
                            choiceGroupEffects.gameObject.SetActive(false);
                        });
                        choiceSingleEffects.GetComponent<CanvasGroup>().DOFade(0.0f, 1.0f).SetEase(Ease.Linear).OnComplete(() =>
                        {
                            choiceSingleEffects.gameObject.SetActive(false);
                        });
                    }

                });

                // IsChoiceMode drops at once, so taps and toggles stop treating the round as open
                // before the delayed fade.
                IsChoiceMode = false;

                //セリフが1件しかなかった場合は、次に飛んで上げる
                if (choiceBad.Count == 1)
                {
                    // A choice with a single entry has nothing left to post, so the next block
                    // starts at once. It is skipped when that entry is a BadEnd.
                    SetNextBlock();
                }

                // Reaching the group's last block hands progress to taps.
                if (CurrentBlockNo >= gameManager.GetGroupLimeMaxBlock(Param.GroupID))
                {
                    IsAutoProgressMode = true;
                }
            }
        }
        else
        {
            // A single pick clears both lack-of-affection flags, so IsHurdle can report the next
            // unmet hurdle again.
            _showedLackLikablirityDialog = false;
            _isLackLikablirity = false;
            int ending = gameManager.GetCurrentSingleLimeEnding(Param.CharacterID);
            // The single path has the same guard: choice mode, no running keyboard animation, and
            // no ending yet.
            if (IsChoiceMode && !runningKeyboardAnimation && ending == (int)SingleLimeEnding.Playing)
            {
                //入力した物を記録しておく
                //それぞれのブロックにおいて、この回数の会話が行われている。
                CurrentChoiceNo = choiceNo;
                //この前の入力部分をパネルにして表示させる
                JSONNode talkInfo = gameManager.GetSingleTalkInfo(Param.CharacterID, CurrentBlockNo, CurrentChoiceNo, 0);
                // The player's line is built from entry 0 of the chosen array, as in the group
                // path.
                GameObject postLimePanel = PanelLimeYouPartsCreator.CreateParts(0, string.Empty, CurrentBlockNo, CurrentChoiceNo, 0, talkInfo);
                GameObject obj = Instantiate(postLimePanel, Content.transform);
                if (obj)
                {
                    Scrollbar.value = 0;
                    ScrollBottom();
                }


                // Records the pick for this block and marks entry 0 posted and read.
                gameManager.SetSingleLimeBlogkChoice(Param.CharacterID, CurrentBlockNo, choiceNo);
                gameManager.SetSingleLimeBlockChoiceProgPostedTime(Param.CharacterID, CurrentBlockNo, choiceNo, 0);
                gameManager.SetSingleLimeBlockChoiceProgAlreadyRead(Param.CharacterID, CurrentBlockNo, choiceNo, 0);

                choiceTexts.gameObject.SetActive(false);
                choiceStamps.gameObject.SetActive(false);
                SetKeyboardToggle(false);

                int favCurrent = gameManager.GetSingleLimeCurrentFav(Param.CharacterID);
                // FavPoint of the choice's first entry decides the reaction. Without a FavPoint
                // the whole scoring block below is skipped.
                int favType = (int)talks["Block" + CurrentBlockNo]["Choice" + choiceNo][0]["FavPoint"];
                if (talks["Block" + CurrentBlockNo]["Choice" + choiceNo][0]["FavPoint"] != null)
                {
                    // -1 stores category 0 with the bad sound, 1 stores 1 with the good sound, and
                    // any other value stores 2 with the top sound. Only the category is passed to
                    // SetSingleLimeBlockFav.
                    if (favType == -1)
                    {
                        //マイナス
                        int value = favCurrent + (int)SingleLimeFav.Bad;
                        if (value <= 0)
                        {
                            value = 0;
                        }
                        gameManager.SetSingleLimeBlockFav(Param.CharacterID, CurrentBlockNo, 0);
                        AudioManager.Instance.PlaySE("sounds/ses/lime_bad");
                    }
                    else if (favType == 1)
                    {
                        //プラス
                        int value = favCurrent + (int)SingleLimeFav.Good;
                        if (value >= 100)
                        {
                            value = 100;
                        }
                        gameManager.SetSingleLimeBlockFav(Param.CharacterID, CurrentBlockNo, 1);
                        AudioManager.Instance.PlaySE("sounds/ses/lime_good");
                    }
                    else
                    {
                        //大幅プラス
                        int value = favCurrent + (int)SingleLimeFav.Excelent;
                        if (value >= 100)
                        {
                            value = 100;
                        }
                        gameManager.SetSingleLimeBlockFav(Param.CharacterID, CurrentBlockNo, 2);
                        AudioManager.Instance.PlaySE("sounds/ses/lime_ex");
                    }

                    //セリフ中にBadEndを含んでいたら以下の処理中止
                    JSONArray choiceBad = talks["Block" + CurrentBlockNo]["Choice" + choiceNo].AsArray;
                    // A choice ending in BadEnd switches to auto-progress and shows the tap
                    // prompt.
                    if (choiceBad[choiceBad.Count - 1]["BadEnd"] != null)
                    {
                        IsAutoProgressMode = true;
                        _txtKeyboard.gameObject.SetActive(true);
                    }
                    else
                    {
                        //セリフ中にハードルがあったら以下の処理中止
                        bool showRedoingMovie = false;
                        // If the next block has a hurdle whose condition is not cleared,
                        // auto-progress turns on. The video offer only appears when no uncleared
                        // hurdle follows, and only for FavPoint -1 or 1.
                        var targetListBlockNo = CurrentBlockNo + 1;
                        JSONNode hurdle = talks["Block" + targetListBlockNo]["Hurdle"];
                        if (hurdle != null)
                        {
                            int hurdleNo = (int)hurdle["No"];
                            if (!gameManager.IsClearSingleTalkCondition(Param.CharacterID, hurdleNo))
                            {
                                IsAutoProgressMode = true;
                            }
                            else
                            {
                                showRedoingMovie = true;
                            }
                        }
                        else
                        {
                            showRedoingMovie = true;
                        }
                        if (showRedoingMovie)
                        {
                            if (favType == -1 || favType == 1)
                            {
                                ShowRedoingMovieButton();
                            }
                        }
                        
                    }

                    //演出
                    ShowChoiceEffects(favType, true);
                    ScrollBottom();

                    // Single effects stay 1.5 s, half a second longer than group ones, before the
                    // same fade-out.
                    IObservable<Unit> waitObservable = Observable.Return(Unit.Default)
                    .Delay(TimeSpan.FromMilliseconds(1500));
                    waitObservable.Subscribe(_ =>
                    {
                        if (choiceGroupEffects != null)
                        {
                            SetSceneState((int)TalkSceneStates.Wait);
                            IsChoiceMode = false;
                            choiceGroupEffects.GetComponent<CanvasGroup>().DOFade(0.0f, 1.0f).SetEase(Ease.Linear).OnComplete(() =>
                            {
                                choiceGroupEffects.gameObject.SetActive(false);
                            });
                            choiceSingleEffects.GetComponent<CanvasGroup>().DOFade(0.0f, 1.0f).SetEase(Ease.Linear).OnComplete(() =>
                            {
                                choiceSingleEffects.gameObject.SetActive(false);
                            });
                        }

                    });

                    IsChoiceMode = false;

                    //セリフが1件しかなかった場合は、次に飛んで上げる
                    if (choiceBad.Count == 1)
                    {
                        // As for groups, a one-entry choice moves straight to the next block
                        // unless that entry is a BadEnd.
                        SetNextBlock();
                    }
                }

                // Reaching the character's last block hands progress to taps.
                if (CurrentBlockNo >= gameManager.GetSingleLimeMaxBlock(Param.CharacterID))
                {
                    IsAutoProgressMode = true;
                }
            }

        }
        // These final steps run on every call, even when the guards above rejected the pick:
        // scroll, count one post in the game manager, and stop the bad-end pulse.
        ScrollBottom();
        gameManager.AddPostCount();
        StopBadEndEffect();
    }

    /// <summary>
    /// 演出を出す
    /// </summary>
    /// <param name="parametor"></param>
    private void ShowChoiceEffects(int parametor, bool isChoiceAfter = false)
    {
        // When called after a pick, a choice whose last entry is a BadEnd is always shown as the
        // bad reaction (-1), whatever parametor was passed.
        if (isChoiceAfter)
        {
            var choiceInfo = talks["Block" + CurrentBlockNo]["Choice" + CurrentChoiceNo];

            if (choiceInfo[choiceInfo.Count - 1]["BadEnd"] != null)
            {
                parametor = -1;
            }
        }

        // Single reactions: -1 shows the bad image and refreshes the meter at once. 1 and all
        // other values play particles that travel to the meter over 1.25 s and refresh it on
        // arrival, in good or top colours.
        if (Param.GroupID == 0)
        {
            //相手：SINGLE
            choiceSingleEffects.GetComponent<CanvasGroup>().DOFade(1.0f, 0.0f);

            Image imageBad = choiceSingleEffects.transform.Find("ImageBad").GetComponent<Image>();
            Image imageEx = choiceSingleEffects.transform.Find("ImageExcellent").GetComponent<Image>();
            Image imageGd = choiceSingleEffects.transform.Find("ImageGood").GetComponent<Image>();
            if (parametor == -1)
            {
                imageBad.gameObject.SetActive(true);
                imageEx.gameObject.SetActive(false);
                imageGd.gameObject.SetActive(false);
                SetSingleFavRating();
            }
            else if (parametor == 1)
            {
                imageBad.gameObject.SetActive(false);
                imageEx.gameObject.SetActive(false);
                imageGd.gameObject.SetActive(true);

                glitterParticle.Play();
                var main = lineParticle.main;
                var subMain = subLineParticle.main;
                main.startColor = goodColor;
                subMain.startColor = goodSubColor;
                lineParticle.Play();
                // On arrival the line particle stops and returns to its local origin, so the next
                // effect starts from the same place.
                lineParticle.transform.DOMove(ImageSingleBar.transform.position, 1.25f)
                .SetEase(Ease.Linear).OnComplete(() =>
                {
                    lineParticle.Stop();
                    lineParticle.transform.localPosition = Vector3.zero;
                    SetSingleFavRating();
                });
            }
            else
            {
                imageBad.gameObject.SetActive(false);
                imageEx.gameObject.SetActive(true);
                imageGd.gameObject.SetActive(false);

                glitterParticle.Play();
                var main = lineParticle.main;
                var subMain = subLineParticle.main;
                main.startColor = exColor;
                subMain.startColor = exSubColor;
                lineParticle.Play();
                lineParticle.transform.DOMove(ImageSingleBar.transform.position, 1.25f)
                .SetEase(Ease.Linear).OnComplete(() =>
                   {
                       lineParticle.Stop();
                       lineParticle.transform.localPosition = Vector3.zero;
                       SetSingleFavRating();
                   });
            }
            choiceSingleEffects.SetActive(true);
            choiceGroupEffects.SetActive(false);
        }
        else
        {
            //相手：GROUP
            choiceGroupEffects.GetComponent<CanvasGroup>().DOFade(1.0f, 0.0f);

            Image imageKeep = choiceGroupEffects.transform.Find("ImageKEEP").GetComponent<Image>();
            Image imageLeft = choiceGroupEffects.transform.Find("ImageOddUp").GetComponent<Image>();
            Image imageRight = choiceGroupEffects.transform.Find("ImageEvenUp").GetComponent<Image>();
            Image imageBad = choiceGroupEffects.transform.Find("ImageBadEnd").GetComponent<Image>();
            // Group reactions: -1 bad, 0 KEEP, odd values left side, even values right side. -1
            // must be tested first because -1 % 2 is -1 in C#, which would otherwise fall to the
            // right side.
            if (parametor == -1)
            {
                imageLeft.gameObject.SetActive(false);
                imageRight.gameObject.SetActive(false);
                imageKeep.gameObject.SetActive(false);
                imageBad.gameObject.SetActive(true);
            }
            else if (parametor == 0)
            {
                //KEEP
                imageLeft.gameObject.SetActive(false);
                imageRight.gameObject.SetActive(false);
                imageKeep.gameObject.SetActive(true);
                imageBad.gameObject.SetActive(false);
            }
            else if (parametor % 2 == 1)
            {
                //左寄りの演出
                imageLeft.gameObject.SetActive(true);
                // Only the left image stays on; the particle colours switch to the left pair.
                imageRight.gameObject.SetActive(false);
                imageKeep.gameObject.SetActive(false);
                imageBad.gameObject.SetActive(false);

                //演出部分
                glitterParticle.Play();
                var main = lineParticle.main;
                var subMain = subLineParticle.main;
                main.startColor = leftColor;
                subMain.startColor = leftSubColor;
                lineParticle.Play();

                // The particle follows a curve. It passes a point at world x −2.5 halfway in
                // height between its start and the bar pin, then ends on the left icon. The right
                // side mirrors this with x 2.5.
                Vector3[] positions = new Vector3[2];
                positions[0] = new Vector3(
                    -2.5f,
                    ((lineParticle.transform.position.y + ImageBarPin.transform.position.y) / 2),
                    ImageBarPin.transform.position.z
                );
                positions[1] = ImageLeftCharaIcon.transform.position;

                lineParticle.transform.DOPath(positions, 1.25f, PathType.CatmullRom, PathMode.Full3D, 10)
                .SetEase(Ease.Linear).OnComplete(() =>
                  {
                      lineParticle.Stop();
                      lineParticle.transform.localPosition = Vector3.zero;
                      SetFavRating();
                      // After the bar updates, the icon pulses to 1.15 and back over two
                      // half-second steps.
                      Sequence sequence =
                      DOTween.Sequence()
                          .Append(ImageLeftCharaIcon.transform.DOScale(1.15f, 0.5f))
                          .Append(ImageLeftCharaIcon.transform.DOScale(1.0f, 0.5f));
                      sequence.Play();
                  });
            }
            else
            {
                //右に寄ったとき
                imageLeft.gameObject.SetActive(false);
                imageRight.gameObject.SetActive(true);
                imageKeep.gameObject.SetActive(false);
                imageBad.gameObject.SetActive(false);
                //演出部分
                glitterParticle.Play();
                var main = lineParticle.main;
                var subMain = subLineParticle.main;
                main.startColor = rightColor;
                subMain.startColor = rightSubColor;

                lineParticle.Play();
                Vector3[] positions = new Vector3[2];
                positions[0] = new Vector3(
                   2.5f,
                   ((lineParticle.transform.position.y + ImageBarPin.transform.position.y) / 2),
                   ImageBarPin.transform.position.z);
                positions[1] = ImageRightCharaIcon.transform.position;

                lineParticle.transform.DOPath(positions, 1.25f, PathType.CatmullRom, PathMode.Full3D, 10)
                .SetEase(Ease.Linear).OnComplete(() =>
                   {

                       lineParticle.Stop();
                       lineParticle.transform.localPosition = Vector3.zero;
                       SetFavRating();
                       Sequence sequence =
                       DOTween.Sequence()
                           .Append(ImageRightCharaIcon.transform.DOScale(1.15f, 0.5f))
                           .Append(ImageRightCharaIcon.transform.DOScale(1.0f, 0.5f));
                       sequence.Play();
                   });
            }

            choiceSingleEffects.SetActive(false);
            choiceGroupEffects.SetActive(true);
        }

    }

    /// <summary>
    /// スタンプ入力モードで選択肢を選んだときの処理
    /// </summary>
    /// <param name="choiceNo"></param>
    private void OnStampChoice(int choiceNo)
    {
        // Stamp picks share OnChoice's full logic and guards.
        OnChoice(choiceNo);
    }

    /// <summary>
    /// キーボードボタンを反応可能に
    /// </summary>
    /// <param name="enable"></param>
    private void SetKeyboardBtnEnable(bool enable, bool animation = false)
    {

        // Enabled buttons are drawn at full white. Disabled ones are greyed to 0.7, the keyboard
        // to 0.9, and its scale is reset to 1, which also cancels a pulse left at another scale.
        if (enable)
        {
            ButtonToggle.transform.Find("ImageToggle").GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f);
            ButtonHint.transform.Find("Image").GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f);
            ImageKeyboard.color = new Color(1.0f, 1.0f, 1.0f);
        }
        else
        {
            ButtonToggle.transform.Find("ImageToggle").GetComponent<Image>().color = new Color(0.7f, 0.7f, 0.7f);
            ButtonHint.transform.Find("Image").GetComponent<Image>().color = new Color(0.7f, 0.7f, 0.7f);
            ImageKeyboard.color = new Color(0.9f, 0.9f, 0.9f);
            ImageKeyboard.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
    }

    /// <summary>
    /// キーボード開閉ボタンを押したとき
    /// </summary>
    private void OnToggle()
    {
        // Keyboard toggle handler. Single tutorial stage 2 blocks it, group tutorial stages 4 and
        // 5 block it for groups, and it only acts in choice mode with no ending set.
        if (gameManager.GetSingleTutorial() == 2)
        {
            Debug.Log("個人チュートリアル2");
            return;
        }
        SetHintReset();
        int touchCountGroupTutorial = -1;
        // Hint badges and the toggle tutorial hand are cleared on every accepted tap, before the
        // open-or-close decision.
        Image imgHandGroupTutorial = ButtonToggle.transform.Find("imgGroupTutorialHand").GetComponent<Image>();
        imgHandGroupTutorial.gameObject.SetActive(false);
        // グループチュートリアルの2回目以降の開閉無効時間
        bool noEnding = false;
        if (Param.GroupID == 0)
        {
            // 個人トークなのでグループチュートリアルは現れない
            int endFlgCharacter = gameManager.GetCurrentSingleLimeEnding(Param.CharacterID);
            // noEnding is true while no ending is set, and the keyboard only works in that state.
            if (endFlgCharacter == (int)SingleLimeEnding.Playing)
            {
                noEnding = true;
            }
        }
        else
        {
            int endFlgGroup = gameManager.GetCurrentGroupLimeEnding(Param.GroupID);
            if (endFlgGroup == (int)GroupLimeEnding.Playing)
            {
                noEnding = true;
            }
            if (gameManager.GetFinishedGroupTutorial() == 4 || gameManager.GetFinishedGroupTutorial() == 5)
            {
                // チュートリアルの位置を変更して演出が終わるまで放置
                return;
            }
        }

        //入力中ではなく、会話終了後でもなく、IsChoiceモード以外はキーボードORG以外はボタン動作不許可
        if (IsChoiceMode && noEnding)
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            //入力モードを確認
            bool isKeyboardTextMode = choiceTexts.gameObject.activeSelf;
            bool isKeyboardStampMode = choiceStamps.gameObject.activeSelf;

            // An open panel is closed and the buttons are re-enabled. In a bad-end round the
            // keyboard pulse restarts, since closing is how the player sees it again.
            if (isKeyboardTextMode || isKeyboardStampMode)
            {
                //入力モードを解除
                SetKeyboardToggle(false);
                SetKeyboardBtnEnable(true);
                if(isBadEndChoice){
                    ImageKeyboard.transform.DOScale(1.05f, 0.6f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                }
                
            }
            else
            {
                // Opening stops the pulse and resets scale first, so the slide starts from scale
                // 1. SetHintOpen(false) then redraws a hint bought earlier for this block.
                ImageKeyboard.transform.DOComplete();
                ImageKeyboard.transform.DOKill();
                ImageKeyboard.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                if (IsChoiceMode)
                {
                    // キーボードオープン
                    SetKeyboardToggle(true);
                    SetHintOpen(false);
                }
            }

            // 好感度マイナスほんブツ動作開始チュートリアル
            // ハートを押したら次に進める。
            if (gameManager.GetFinishedGroupTutorial() == 6 && isBadEndChoice)
            {
                // In group tutorial stage 6 during a bad-end round, a tap moves to 7, grants one
                // hint item and opens its description 1.5 s later. In stage 7 it points the hand
                // at the hint button.
                gameManager.SetFinishedGroupTutorial(7);
                gameManager.AddItemCount((int)ItemNo.HintGlass, 1);
                Observable.Timer(TimeSpan.FromSeconds(1.5f))
                .Subscribe(_ =>
                {
                    GameObject obj = CommonDialogCreator.CreateDialog("HintItemDescription");
                    Instantiate(obj, Common.GetActiveSceneCanvas().transform);
                });
            }
            else if (gameManager.GetFinishedGroupTutorial() == 7 && isBadEndChoice)
            {
                ButtonHint.transform.Find("imgHintTutorialHand").gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// キーボードの入力モードを開閉する
    /// </summary>
    public void SetKeyboardToggle(bool openFlg)
    {
        // Opens or closes the choice keyboard. Opening picks text or stamp mode from the current
        // block, slides the keyboard up by the choice background height minus 5 in 0.1 s and
        // raises the scroll view by the same amount. Closing hides both panels and restores
        // position, offset and toggle sprite.
        if (openFlg)
        {

            JSONNode talk = talks["Block" + CurrentBlockNo];
            JSONArray choices1 = talk["Choice1"].AsArray;
            // The mode rule matches SetUserChoiceMode: a Text key in Choice1's first entry means
            // text mode.
            if (choices1[0]["Text"] != null)
            {
                //テキスト入力モード
                choiceTexts.gameObject.SetActive(true);
                choiceStamps.gameObject.SetActive(false);
            }
            else
            {
                //スタンプ入力モード
                choiceTexts.gameObject.SetActive(false);
                choiceStamps.gameObject.SetActive(true);
            }

            // ヒントダイアログ解消まで矯正的に-5する
            float bgY = ImageChoiceBG.transform.GetComponent<RectTransform>().sizeDelta.y - 5;

            // The y before the slide is stored for the close path. The move is relative, so
            // opening twice without closing would move the keyboard twice.
            YKeyboard = ImageKeyboard.transform.localPosition.y;

            // Set before the sequence starts and cleared only in its last callback, about 0.11 s
            // later, so OnChoice ignores taps during the slide.
            runningKeyboardAnimation = true;
            ImageToggle.sprite = _spriteAtlasLimeTalks.GetSprite("keyboard_bt_open");


            Sequence sequence =
            DOTween.Sequence()
                .Append(ImageKeyboard.transform.GetComponent<RectTransform>().DOLocalMoveY(bgY, 0.1f).SetRelative())
                .AppendInterval(0.01f)
                .AppendCallback(() =>
                {
                    runningKeyboardAnimation = false;
                });

            sequence.Play();

            // After 0.05 s the bottom offset grows by bgY; the x component is added to itself,
            // which keeps 0 at 0. With a background 205 high, bgY is 200 and offset 173 becomes
            // 373.
            Observable.Timer(TimeSpan.FromSeconds(0.05f))
            .Subscribe(_ =>
            {
                ScrollView.offsetMin += new Vector2(ScrollView.offsetMin.x, bgY);
            });
        }
        else
        {
            // Closing forces both panels off and returns to the default offset, whatever earlier
            // additions were made.
            choiceTexts.gameObject.SetActive(false);
            choiceStamps.gameObject.SetActive(false);
            ImageKeyboard.transform.localPosition = new Vector3(0, YKeyboard);

            ScrollView.offsetMin = DefalutSize;
            ImageToggle.sprite = _spriteAtlasLimeTalks.GetSprite("keyboard_bt_close");
        }
        ScrollBottom();
    }

    void ScrollBottom()
    {
        // The delayed call runs only while this object is active, ignores time scale, and sets the
        // scrollbar to the end after 0.3 s. Panels added this frame are laid out by then.
        if (gameObject.activeInHierarchy)
        {
            DOVirtual.DelayedCall(0.3f, () => { Scrollbar.value = 0; }, true);
        }
        // The immediate set scrolls to the end right away; the delayed one catches growth in
        // content height from the new panels.
        ScrollRect.verticalNormalizedPosition = 0;
    }
}
