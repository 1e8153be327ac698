/*
 * Drives a dialog that offers a rewarded video ad to redo the reply choice at block
 * _targetBlockID, and then a second video that unlocks a hint for that block. SetButtonListener
 * starts each stage. It reads the group and character IDs from the active TalkScene, registers
 * this object for the two finish notifications, sets buttons and texts through SetAskState, and
 * rebinds the click handlers. A Yes click checks that an ad is ready and that the current block is
 * still _targetBlockID, hides the panel and plays the video. On finish a notification reaches the
 * matching callback, which updates game data after half a second and calls SetButtonListener with
 * the next stage (1, then 2, then 3). GameManager.postCheckEnabled is cleared while a video runs
 * and set again when the flow continues or in MovieFailed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 動画でやり直し
/// </summary>
public class RedoingMovieDialog : MonoBehaviour
{
    [SerializeField] private Button _btnClose = null;
    [SerializeField] private Button _btnRedoingMovieNo = null;
    [SerializeField] private Button _btnRedoingMovieYes = null;
    [SerializeField] private Button _btnHintYes = null;
    [SerializeField] private Button _btnHintNo = null;
    [SerializeField] private Text _txtTitle = null;
    [SerializeField] private Text _txtMessage = null;
    [SerializeField] private Button _btnCloseCenter = null;
    /// <summary>
    /// Inner panel. It is hidden while a video plays and shown again by SetButtonListener and
    /// MovieFailed, while closing deactivates the outer gameObject instead.
    /// </summary>
    [SerializeField] private RectTransform rtDialog = null;

    /// <summary>
    /// Filled by SetButtonListener from the TalkScene parameters. A groupID of 0 selects the
    /// single-character data paths; any other value selects the group paths.
    /// </summary>
    private TalkScene talkScene;
    private int groupID;
    private int characterID;

    /// <summary>
    /// Block whose choice and hint this dialog acts on. The Yes handlers compare it with the
    /// current block's intBlockNo before playing any video.
    /// </summary>
    public int _targetBlockID;

    /// <summary>
    /// Stage: 1 asks to redo the choice, 2 offers the hint video, and any other value shows the
    /// hint-unlocked thanks screen.
    /// </summary>
    public int _rewardType = 1;

    // 動画視聴状態
    public void SetAskState(int rewardType)
    {
        // This only sets visibility and texts; the click handlers for the same stage are bound by
        // SetAskState's caller, SetButtonListener.
        _rewardType = rewardType;

        switch (_rewardType)
        {
            case 1:  //動画でやり直し

                _btnRedoingMovieYes.gameObject.SetActive(true);
                _btnRedoingMovieNo.gameObject.SetActive(true);

                _btnHintNo.gameObject.SetActive(false);
                _btnHintYes.gameObject.SetActive(false);
                _btnCloseCenter.gameObject.SetActive(false);

                _txtTitle.text = "今の選択で後悔しませんか？";
                _txtMessage.text = "動画広告を見ると\n返事を送りなおすことが出来ます。\n\n動画を再生しますか？";

                break;

            case 2:

                // bShowing is true when the hint for _targetBlockID is already open. For example,
                // with an ad ready and the hint closed, Hint Yes/No are shown; with the hint open
                // or no ad ready, only the center close button remains.
                bool bShowing = false;
                if (groupID == 0)
                {
                    var limeObj = GameManager.Instance.GetCurrentSingleLime(characterID);
                    var blockNoTemp = (int)limeObj["intBlockNo"];

                    bShowing = GameManager.Instance.IsSingleCharacterHintOpen(characterID, _targetBlockID);
                }
                else
                {
                    var limeObj = GameManager.Instance.GetCurrentGroupLime(groupID);
                    var blockNoTemp = (int)limeObj["intBlockNo"];

                    bShowing = GameManager.Instance.IsGroupHintOpen(groupID, _targetBlockID);
                }

                //動画再生のレディが成ってたら
                if (VideoAdManager.Instance.isReadyPlayMovie() && !bShowing)
                {
                    _btnRedoingMovieYes.gameObject.SetActive(false);
                    _btnRedoingMovieNo.gameObject.SetActive(false);

                    _btnHintNo.gameObject.SetActive(true);
                    _btnHintYes.gameObject.SetActive(true);
                    _btnCloseCenter.gameObject.SetActive(false);

                    _txtTitle.text = "選択肢をリセットしました！";
                    _txtMessage.text = "つづけて動画を見ることで\n返信のヒントが表示されます。";
                }
                else　//まだ再生出来ない状態の場合
                {
                    _btnRedoingMovieNo.gameObject.SetActive(false);
                    _btnRedoingMovieYes.gameObject.SetActive(false);

                    _btnHintNo.gameObject.SetActive(false);
                    _btnHintYes.gameObject.SetActive(false);
                    _btnCloseCenter.gameObject.SetActive(true);

                    _txtTitle.text = "選択肢をリセットしました！";
                    _txtMessage.text = "ご視聴ありがとうございます";
                }

                break;

            // Reached with stage 3 after the hint callback, so only the center close button is
            // left.
            default:

                _btnRedoingMovieNo.gameObject.SetActive(false);
                _btnRedoingMovieYes.gameObject.SetActive(false);

                _btnHintNo.gameObject.SetActive(false);
                _btnHintYes.gameObject.SetActive(false);
                _btnCloseCenter.gameObject.SetActive(true);

                _txtTitle.text = "ヒントが開放されました！";
                _txtMessage.text = "ご視聴ありがとうございます";

                break;
        }
    }

    void Start()
    {
    }
    /// <summary>
    /// Each call shows the panel, registers for both finish notifications, sets the screen for
    /// rewardType and rebinds every button. RemoveAllListeners before each AddListener keeps
    /// repeated calls for stages 1, 2 and 3 from stacking handlers. Each Yes button gets a handler
    /// only at its own stage.
    /// </summary>
    public void SetButtonListener(int rewardType = 1)
    {
        rtDialog.gameObject.SetActive(true);
        // These notification names equal the callback method names below; ShowMovie and
        // ShowHintMovie post them when a video finishes.
        NotificationCenter.DefaultCenter.AddObserver(this, "RedoingShowMovieFinishCallback");

        NotificationCenter.DefaultCenter.AddObserver(this, "RedoingShowHintMovieFinishCallback");

        SetAskState(rewardType);

        talkScene = Common.GetActiveSceneManager<TalkScene>();
        groupID = talkScene.Param.GroupID;
        characterID = talkScene.Param.CharacterID;

        Debug.Log("動画でやり直しダイアログStart : " + groupID + " c" + characterID);

        // Every close or No path only deactivates the dialog object and plays a cancel sound; no
        // game data changes.
        _btnClose.onClick.RemoveAllListeners();
        _btnClose.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            gameObject.SetActive(false);
        });

        _btnCloseCenter.onClick.RemoveAllListeners();
        _btnCloseCenter.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            gameObject.SetActive(false);

        });

        _btnRedoingMovieNo.onClick.RemoveAllListeners();
        _btnRedoingMovieNo.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            gameObject.SetActive(false);
        });

        _btnRedoingMovieYes.onClick.RemoveAllListeners();

        if (_rewardType == 1)
        {
            _btnRedoingMovieYes.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlaySE("sounds/ses/button00");

                Debug.Log("ターゲットブロック:" + _targetBlockID);

                // blockMatch stops the video when the player has moved on. For example, a target
                // of 4 while the current intBlockNo is 5 just closes the dialog.
                var blockMatch = true;

                if (groupID == 0)
                {
                    var limeObj = GameManager.Instance.GetCurrentSingleLime(characterID);
                    var blockNoTemp = (int)limeObj["intBlockNo"];

                    if (blockNoTemp != _targetBlockID) blockMatch = false;
                }
                else
                {
                    var limeObj = GameManager.Instance.GetCurrentGroupLime(groupID);
                    var blockNoTemp = (int)limeObj["intBlockNo"];

                    if (blockNoTemp != _targetBlockID) blockMatch = false;
                }

                // 動画再生のレディが成ってたら
                if (VideoAdManager.Instance.isReadyPlayMovie() && blockMatch)
                {
                    // Only the panel is hidden, not this object, so the component stays active to
                    // receive the finish notification.
                    rtDialog.gameObject.SetActive(false);

                    ShowMovie();
                }
                else
                {
                    //動画が見られないときは特になにもする必要はない
                    gameObject.SetActive(false);
                }
            });
        }

        _btnHintNo.onClick.RemoveAllListeners();
        _btnHintNo.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            gameObject.SetActive(false);
        });

        _btnHintYes.onClick.RemoveAllListeners();

        // Same checks as the stage-1 handler, but this one plays the hint video.
        if (_rewardType == 2)
        {
            _btnHintYes.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlaySE("sounds/ses/button00");

                Debug.Log("ターゲットブロック:" + _targetBlockID);

                var blockMatch = true;

                if (groupID == 0)
                {
                    var limeObj = GameManager.Instance.GetCurrentSingleLime(characterID);
                    var blockNoTemp = (int)limeObj["intBlockNo"];

                    if (blockNoTemp != _targetBlockID) blockMatch = false;
                }
                else
                {
                    var limeObj = GameManager.Instance.GetCurrentGroupLime(groupID);
                    var blockNoTemp = (int)limeObj["intBlockNo"];

                    if (blockNoTemp != _targetBlockID) blockMatch = false;
                }

                // 動画再生のレディが成ってたら
                if (VideoAdManager.Instance.isReadyPlayMovie() && blockMatch)
                {
                    rtDialog.gameObject.SetActive(false);

                    ShowHintMovie();
                }
                else
                {
                    //動画が見られないときは特になにもする必要はない
                    gameObject.SetActive(false);
                }
            });
        }
    }



    /// <summary>
    /// Runs when the redo video finishes. It sends an analytics event, then after 0.5 s clears the
    /// target block's choice, reverses the group favour change, posts OnRedoingMovieCallback and
    /// moves to stage 2.
    /// </summary>
    public void RedoingShowMovieFinishCallback()
    {

        Common.sendUnityAnalyze("movieRedoingChoice", null);

        var seq = DOTween.Sequence()
        .AppendInterval(0.5f)
        .AppendCallback(() =>
        {
            // The work happens only if the dialog is still at stage 1 when the delay ends.
            if (_rewardType == 1)
            {
                //選択結果初期化
                if (groupID == 0)
                {
                    var limeObj = GameManager.Instance.GetCurrentSingleLime(characterID);
                    var blockNoTemp = (int)limeObj["intBlockNo"];
                    var choiceNoTemp = (int)limeObj["intChoiceNo"];
                    var progNoTemp = (int)limeObj["intProgress"];

                    // Choice 0 for the target block, plus progress 0 for the current choice
                    // number, reopen the block so the reply can be sent again.
                    GameManager.Instance.SetSingleLimeBlogkChoice(characterID, _targetBlockID, 0);
                    GameManager.Instance.ResetSingleLimeBlockChoiceProgAlreadyRead(characterID, _targetBlockID, choiceNoTemp, 0);

                    //ペケペケの表示も消す
                    GameManager.Instance.SetSingleLimeBlockFav(characterID, _targetBlockID, 0);
                }
                else
                {
                    var limeObj = GameManager.Instance.GetCurrentGroupLime(groupID);
                    var blockNoTemp = (int)limeObj["intBlockNo"];
                    var choiceNoTemp = (int)limeObj["intChoiceNo"];
                    var progNoTemp = (int)limeObj["intProgress"];

                    GameManager.Instance.SetGroupLimeBlogkChoice(groupID, _targetBlockID, 0);
                    GameManager.Instance.ResetGroupLimeBlockChoiceProgAlreadyRead(groupID, _targetBlockID, choiceNoTemp, 0);

                    GameManager GMInstance = GameManager.Instance;

                    //ここから好感度減算
                    var limeGroupData = GMInstance.GetGroupLime(groupID);
                    // currentFavLeft is one value shared by the whole group, and the removed
                    // choice's effect is undone by a fixed step of 5.
                    var currentFavLeft = GMInstance.GetGroupLimeCurrentFavLeft(groupID);

                    // The choice is looked up by the current block and choice numbers, using the
                    // first entry of that choice. FavCharacterID 0 changes nothing, odd values
                    // subtract 5 and even values add 5. For example, 3 with currentFavLeft 20
                    // stores 15, and 2 stores 25.
                    var FavCharacterTemp = (int)limeGroupData["Block" + blockNoTemp]["Choice" + choiceNoTemp][0]["FavCharacterID"];

                    if (FavCharacterTemp == 0) //どっちでもない場合は減算なし
                    {
                        //何もしない
                    }
                    else
                    {
                        bool minus = FavCharacterTemp % 2 == 1 ? true : false;

                        if (minus) //奇数番号(dogのマイナス)
                        {
                            int fav = currentFavLeft - 5; //ここ加算の場合、負の加算であるDOG選んだらcatプラスに
                            GMInstance.SetGroupLimeCurrentFavLeft(groupID, fav);
                        }
                        else
                        {
                            int fav = currentFavLeft + 5; //ここ加算の場合、負の加算であるDOG選んだらcatプラスに
                            GMInstance.SetGroupLimeCurrentFavLeft(groupID, fav);
                        }
                    }
                }

                NotificationCenter.DefaultCenter.PostNotification(this, "OnRedoingMovieCallback");

                // Moves to stage 2, which shows the hint offer when an ad is ready and the hint is
                // not yet open.
                SetButtonListener(2);

                // Restores the flag that ShowMovie cleared before the video.
                GameManager.Instance.postCheckEnabled = true;
            }
        });


    }

    /// <summary>
    /// Plays the rewarded video with finish, skip and failure callbacks. Each callback restores the
    /// game BGM and clears _showingMovieReward. Only finish posts the notification that continues
    /// the flow; skip and failure go to MovieFailed without any reward.
    /// </summary>
    public void ShowMovie()
    {
        GameManager.Instance.postCheckEnabled = false;

        //動画広告を見るかどうか
        GameManager.Instance._showingMovieReward = true;

        VideoAdManager.Instance.playMovie("rewardedVideo", () =>
        {
            Debug.Log("FINISH");
            AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");

            GameManager.Instance._showingMovieReward = false;
            NotificationCenter.DefaultCenter.PostNotification(this, "RedoingShowMovieFinishCallback");

        }, () =>
        {
            AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
            GameManager.Instance._showingMovieReward = false;
            Debug.Log("SKIP");

            MovieFailed();

        }, () =>
        {
            AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
            GameManager.Instance._showingMovieReward = false;
            Debug.Log("FAILED");
            MovieFailed();

        });
    }

    /// <summary>
    /// After 0.5 s this marks the hint for _targetBlockID open (single characters pass flag value
    /// 1), posts OnRedoingMovieDialogHintViewCallback, and moves to stage 3, the thanks screen.
    /// </summary>
    public void RedoingShowHintMovieFinishCallback()
    {
        var seq = DOTween.Sequence()
        .AppendInterval(0.5f)
        .AppendCallback(() =>
        {
            //hintの開放処理
            if (groupID == 0)
            {
                GameManager.Instance.SetIsSingleCharacterHintOpen(characterID, _targetBlockID, 1);
            }
            else
            {
                GameManager.Instance.SetIsGroupHintOpen(groupID, _targetBlockID);
            }

            NotificationCenter.DefaultCenter.PostNotification(this, "OnRedoingMovieDialogHintViewCallback");

            SetButtonListener(3);

            GameManager.Instance.postCheckEnabled = true;
        });

        seq.Play();

    }

    /// <summary>
    /// Same flow as ShowMovie, except that finish posts the hint notification.
    /// </summary>
    public void ShowHintMovie()
    {
        GameManager.Instance.postCheckEnabled = false;

        //動画広告を見るかどうか
        GameManager.Instance._showingMovieReward = true;

        VideoAdManager.Instance.playMovie("rewardedVideo", () =>
        {
            Debug.Log("FINISH");
            AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");

            GameManager.Instance._showingMovieReward = false;
            NotificationCenter.DefaultCenter.PostNotification(this, "RedoingShowHintMovieFinishCallback");

        }, () =>
        {
            Debug.Log("SKIP");
            AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
            GameManager.Instance._showingMovieReward = false;

            MovieFailed();

        }, () =>
        {
            Debug.Log("FAILED");
            AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
            GameManager.Instance._showingMovieReward = false;

            MovieFailed();

        });
    }

    /// <summary>
    /// Shows the panel again for the next time the dialog opens, closes the dialog, and re-enables
    /// postCheckEnabled, which the Show methods cleared.
    /// </summary>
    public void MovieFailed()
    {
        rtDialog.gameObject.SetActive(true);

        gameObject.SetActive(false);

        GameManager.Instance.postCheckEnabled = true;
    }



    /// <summary>
    /// Places the panel half the canvas height below, moves it to y 0 in 0.25 s with an ease-out,
    /// and fades the CanvasGroup to full opacity.
    /// </summary>
    public void startAnimation()
    {
        float c = 72.0f / 255;

        float duration = 0.25f;

        rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
        rtDialog.DOMoveY(0, duration).SetEase(Ease.OutCirc);


        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.DOFade(1.0f, 0.25f);
    }
    /// <summary>
    /// Fades the CanvasGroup to zero in 0.25 s and then runs action if one is given; it deactivates
    /// nothing itself.
    /// </summary>
    public void endAnimation(System.Action action = null)
    {
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.DOFade(0, 0.25f)
                   .OnComplete(() => { if (action != null) action(); });
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    void OnEnable()
    {

    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    void OnDisable()
    {

    }
}
