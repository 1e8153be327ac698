/*
 * Builds one chat bubble for a message from another character or group member, out of a JSON talk
 * entry. Init picks one display mode from the first key present among Text, Tell, Stamp and Image,
 * fills the icon, bubble or picture, and sizes the panel's RectTransform. Init also decides
 * whether the entry first appears as being typed. Start then wires the buttons and either plays a
 * dotted typing animation for a delay based on message length before ShowText writes the message,
 * or shows the content at once. Both the ShowText path and the no-text path post ScrollBottom and
 * set gameManager.postCheckEnabled back to true.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using SimpleJSON;
using System.Collections.Generic;
using UniRx;
using UniRx.Examples;
using System.Linq;
using System;
using UnityEngine.U2D;

public class PanelLimeCharacterParts : MonoBehaviour
{
  /// <summary>
  /// アイコン親
  /// </summary>
  [SerializeField]
  RectTransform Parts;

  /// <summary>
  /// アイコン
  /// </summary>
  [SerializeField]
  Image ImageCharacterIcon;

  /// <summary>
  /// アイコンボタン
  /// </summary>
  [SerializeField]
  Button ButtonIcon;

  /// <summary>
  /// 名前
  /// </summary>
  [SerializeField]
  Text TextName;

  /// <summary>
  /// テキストフレーム
  /// </summary>
  public Image ImageTextFrame;

  /// <summary>
  /// スタンプ
  /// </summary>
  [SerializeField]
  Image ImageStamp;

  /// <summary>
  /// 小さい画像横長
  /// </summary>
  [SerializeField]
  Image ImageMiniStill;

  /// <summary>
  /// 小さい画像横長ボタン
  /// </summary>
  [SerializeField]
  Button ButtonMiniStill;

  /// <summary>
  /// 小さい画像縦長
  /// </summary>
  [SerializeField]
  Image ImageMiniStillHeight;

  /// <summary>
  /// 小さい画像横長ボタン
  /// </summary>
  [SerializeField]
  Button ButtonMiniStillHeight;

  /// <summary>
  /// テストボタン
  /// </summary>
  [SerializeField]
  Button ButtonTest;

  /// <summary>
  /// 既読テキスト
  /// </summary>
  [SerializeField]
  Text TextAlreadyRead;

  /// <summary>
  /// 時間テキスト
  /// </summary>
  [SerializeField]
  Text TextTime;

  /// <summary>
  /// 表示情報
  /// </summary>
  public JSONNode talkInfo;

  /// <summary>
  /// Message text copied from the entry's Text key in Init. Start uses its length to pick the
  /// typing delay, and ShowText displays it.
  /// </summary>
  public string _talkInfoText;

  /// <summary>
  /// CharacterID read from the entry itself, which picks the icon and the name shown. It can differ
  /// from the CharacterID field, which together with groupID selects the talk data and the profile
  /// dialog.
  /// </summary>
  public int _talkInfoCharaterID;

  /// <summary>
  /// 辞書
  /// </summary>
  public Dictionary<string,System.Object> dic;

  /// <summary>
  /// キャラクターID
  /// </summary>
  public int CharacterID;

  /// <summary>
  /// 表示セリフ
  /// </summary>
  public string Text;

  /// <summary>
  /// グループID
  /// </summary>
  public int groupID;

  /// <summary>
  /// targetBlockNo
  /// </summary>
  public int targetBlockNo;

  /// <summary>
  /// targetChoiceNo
  /// </summary>
  public int targetChoiceNo;

  /// <summary>
  /// targetProgNo
  /// </summary>
  public int targetProgNo;

  /// <summary>
  /// strImagePath
  /// </summary>
  string strImagePath;

  /// <summary>
  /// かき込みか、true かき込み中
  /// </summary>
  public bool _isWriting;

  /// <summary>
  /// GameManager
  /// </summary>
  GameManager gameManager;

  /// <summary>
  /// TalkScene
  /// </summary>
  TalkScene talkScene;

  /// <summary>
  /// アトラス
  /// </summary>
	AtlasSprite AtlasCommon;

  /// <summary>
  /// Atlas of icons named icon_charaNN, looked up in Init.
  /// </summary>
  [SerializeField]
  SpriteAtlas _spriteAtlasCharacterIcon;

	/// <summary>
	/// アトラス
	/// </summary>
	AtlasSprite AtlasLime;

  /// <summary>
  /// Atlas of call icons and stamps, looked up by the sprite name stored in the entry.
  /// </summary>
  [SerializeField]
  SpriteAtlas _spriteAtlasLimeTalk;

  /// <summary>
  /// LIMEは送信前に確認が出る
  /// </summary>
  public bool _postCheck = true;

  void Awake ()
	{
    
  }


  /// <summary>
  /// Must run before Start, because Start reads the public fields set here. isWriting asks for the
  /// typing animation, but Init clears it when the current talk has reached a bad ending or when
  /// the entry is a call, stamp or image.
  /// </summary>
  public void Init(int CharacterID,int groupID,int targetBlockNo, int targetChoiceNo, int targetProgNo, JSONNode info, bool isWriting = false)
  {
    this.talkInfo = info;
    this.targetBlockNo = targetBlockNo;
    this.targetChoiceNo = targetChoiceNo;
    this.targetProgNo = targetProgNo;
    this.CharacterID = CharacterID;
    this.groupID = groupID;
    _isWriting = isWriting;
    _talkInfoCharaterID = (int)talkInfo["CharacterID"];
    _talkInfoText = (string)talkInfo["Text"];

    TextAlreadyRead.gameObject.SetActive(false);
    TextTime.gameObject.SetActive(false);

    gameManager = GameManager.Instance;

    var talkSceneMgr = Common.GetActiveSceneManager<TalkScene>();
    // The scene's parameters, not the groupID argument, decide which ending table is checked. A
    // GroupID of 1 or more means a group talk; otherwise the single ending of Param.CharacterID is
    // used.
    if(talkSceneMgr.Param.GroupID >= 1) {
      var ending = gameManager.GetCurrentGroupLimeEnding(talkSceneMgr.Param.GroupID);
      // A bad ending turns off the typing animation, so Start shows the message immediately.
      if(ending == (int)GroupLimeEnding.BadEnd) {
        _isWriting = false;
      }
    } else {
      var ending = gameManager.GetCurrentSingleLimeEnding(talkSceneMgr.Param.CharacterID);
      if(ending == (int)SingleLimeEnding.BadEnd) {
        _isWriting = false;
      }
    }
    
    
    // アイコン
    string name =string.Format("icon_chara{0:00}", (int)talkInfo["CharacterID"]);
    // The format pads the id to two digits: CharacterID 5 gives icon_chara05 and 12 gives
    // icon_chara12, while 100 or more gives three digits.
    ImageCharacterIcon.sprite = _spriteAtlasCharacterIcon.GetSprite (name);

    Image panelImage = this.GetComponent<Image>();
    Color alpha = panelImage.color;
    // The panel's Image component is kept, but its colour becomes fully transparent, so only the
    // child parts are visible.
    alpha.a = 0;
    panelImage.color = alpha;

    float maxTextWidth = 0;
    float posY = 0;

    // Keys are tried in the order Text, Tell, Stamp, Image, and only the first present is shown.
    // An entry with none of them leaves every part as the prefab has it.
    if(talkInfo["Text"] != null)
    {
      ImageTextFrame.gameObject.SetActive(true);
      ImageStamp.gameObject.SetActive(false);
      ImageMiniStill.gameObject.SetActive(false);
      ImageMiniStillHeight.gameObject.SetActive(false);

      // TextContent, imgTell, txtTell and imgPencil are found by child name under the frame here,
      // in Start and in ShowText, so renaming them in the prefab breaks these lookups.
      Text text = ImageTextFrame.transform.Find("TextContent").GetComponent<Text>();
      text.gameObject.SetActive(true);

      Image imgTell = ImageTextFrame.transform.Find("imgTell").GetComponent<Image>();
      imgTell.gameObject.SetActive(false);

      Text txtTell = imgTell.transform.Find("txtTell").GetComponent<Text>();
      txtTell.gameObject.SetActive(false);

      int lineCount = 0;

      // かき込み中はドットを表示
      if(_isWriting)
      {
        // Placeholder while typing. Start clears it and ShowText later writes the real message;
        // until then the panel keeps its prefab size.
        text.text = "かき込み中…";
      }
      else
      {
        string strNickName = Common.GetUserNameReplace((string)talkInfo["Text"]);
        text.text = Common.ForceAutoNewLine(strNickName, 16);

        // This counts the newline characters in strNickName, the string before ForceAutoNewLine,
        // so breaks added by wrapping are not counted here. For example, "a\nb\nc" gives 5 - 3 =
        // 2.
        lineCount = strNickName.Length - strNickName.Replace("\n", string.Empty).Length;

        int font_size = text.fontSize;

        RectTransform rt = text.GetComponent<RectTransform>();
        float textHeight = rt.sizeDelta.y;                                       //高さ

        JSONNode charainfo = gameManager.GetCharacter((int)talkInfo["CharacterID"]);
        TextName.text = (string)charainfo["Name"];

        var parentRT = GetComponent<RectTransform>();
         
        RectTransform frameRT = ImageTextFrame.GetComponent<RectTransform>();
        float overallWidth = frameRT.sizeDelta.x;     //全体の幅
        float overarllHeight = frameRT.sizeDelta.y * 2;   //上辺下辺で2つ分
        // Height grows by one font size per line plus 155, and width is copied from the frame.
        // Font size 24 with lineCount 2 gives 24 * 3 + 155 = 227.
        parentRT.sizeDelta = new Vector2(overallWidth,(font_size * (lineCount + 1) + 155) );
        int maxLength = 0;
        // Finds the length in characters of the longest line, which feeds maxTextWidth below.
        string[] lines = strNickName.Split('\n');
        
        for(int i = 0;i < lines.Length;i++)
        {
          if(maxLength < lines[i].Length)
          {
            maxLength = lines[i].Length;
          }
        }

        // With font size 24, lineCount 2 and a longest line of 16 characters, posY = -(72 + 100) =
        // -172 and maxTextWidth = 120 + 24 * 16 = 504.
        posY = -1 * (font_size * (lineCount + 1) + 100);
        maxTextWidth = 120 + (font_size * maxLength);

        
      }
    }
    else if(talkInfo["Tell"] != null)
    {
      // Calls, stamps and images never show the typing animation, whatever isWriting was.
      _isWriting = false;
      string tell = (string)talkInfo["Tell"];
      string tellText = (string)talkInfo["TellText"];

      Image imgTell = ImageTextFrame.transform.Find("imgTell").GetComponent<Image>();
      imgTell.gameObject.SetActive(true);
      Text txtTell = imgTell.transform.Find("txtTell").GetComponent<Text>();
      txtTell.gameObject.SetActive(true);

      

      // Tell holds a sprite name in the talk atlas and TellText holds its caption. The panel size
      // is left as in the prefab.
      imgTell.sprite = _spriteAtlasLimeTalk.GetSprite (tell);
      txtTell.text = tellText;
      ImageTextFrame.gameObject.SetActive(true);

      Text text = ImageTextFrame.transform.Find("TextContent").GetComponent<Text>();
      text.gameObject.SetActive(false);

      ImageStamp.gameObject.SetActive(false);
      ImageMiniStill.gameObject.SetActive(false);
      ImageMiniStillHeight.gameObject.SetActive(false);

    }
    else if(talkInfo["Stamp"] != null)
    {
      _isWriting = false;
      ImageStamp.sprite = _spriteAtlasLimeTalk.GetSprite ((string)talkInfo["Stamp"]);

      RectTransform rtTall = this.GetComponent<RectTransform>();
      // Stamps use a fixed panel size of 320 x 300.
      rtTall.sizeDelta = new Vector2(320,300);

      ImageTextFrame.gameObject.SetActive(false);
      ImageStamp.gameObject.SetActive(true);
      ImageMiniStill.gameObject.SetActive(false);
      ImageMiniStillHeight.gameObject.SetActive(false);
    }
    else if(talkInfo["Image"] != null)
    {
      _isWriting = false;
      ImageTextFrame.gameObject.SetActive(false);
      ImageStamp.gameObject.SetActive(false);

      strImagePath = (string)talkInfo["Image"];

      // Mini stills are loaded through FileManager from Talks/mini_still/<Image>.jpg, not from an
      // atlas. OnClick builds the same kind of path for the larger view.
      Sprite sprite3 = FileManager.Instance.GetSpriteFromFile("Talks/mini_still/" + (string)talkInfo["Image"] + ".jpg");

      // Only an image strictly wider than tall uses the landscape part with a 500 x 240 panel.
      // Square and portrait images use the portrait part with 240 x 320.
      if(sprite3.bounds.size.x > sprite3.bounds.size.y)
      {
        Image imageHorizontal = ImageMiniStill.GetComponent<Image>();
        imageHorizontal.sprite = sprite3;

        RectTransform rtImageHorizontal = this.GetComponent<RectTransform>();
        rtImageHorizontal.sizeDelta = new Vector2(500,240);

        ImageTextFrame.gameObject.SetActive(false);
        ImageStamp.gameObject.SetActive(false);
        ImageMiniStill.gameObject.SetActive(true);
        ImageMiniStillHeight.gameObject.SetActive(false);
      }
      else
      {
        Image imageHeight = ImageMiniStillHeight.GetComponent<Image>();
        imageHeight.sprite = sprite3;

        RectTransform rtBubble = this.GetComponent<RectTransform>();
        rtBubble.sizeDelta = new Vector2(240,320);

        ImageTextFrame.gameObject.SetActive(false);
        ImageStamp.gameObject.SetActive(false);
        ImageMiniStill.gameObject.SetActive(false);
        ImageMiniStillHeight.gameObject.SetActive(true);
      }
     
    }
  }

  /// <summary>
  /// Its name matches the string that the creator passes to FadeDialogCreator.CreateDelayDialog for
  /// FadeWhite entries. This method re-activates the part that the creator left inactive.
  /// </summary>
  public void PanelLimeTalkFadeFinish()
  {
    Debug.LogError("PanelLimeTalkFadeFinish");
    this.gameObject.SetActive(true);
  }

  /// <summary>
  /// アイコンクリック
  /// </summary>
  void OnIconClick()
  {
    // The sound plays even when the tap is then ignored below.
    AudioManager.Instance.PlaySE("sounds/ses/button00",null);

    // スキップの場合はクリックできないようにするための判定
    TalkScene talkScene = Common.GetActiveSceneManager<TalkScene>();
    // No profile opens while the talk is auto-progressing.
    if(talkScene.IsAutoProgressMode)return;
    
    if(talkScene.Param.GroupID >= 1)
    {
      // At or past the last block of a group talk, taps are ignored until IsGroupLimeFinish
      // returns true for that group.
      if( talkScene.CurrentBlockNo >= gameManager.GetGroupLimeMaxBlock(talkScene.Param.GroupID) )
      {
        // ながしこみが成功していない場合は押せない
        if(!gameManager.IsGroupLimeFinish(talkScene.Param.GroupID))
        {
          return ;
        }
      }
    }
    // This check is separate, not an else. A scene with both GroupID and CharacterID at 1 or more
    // must pass both gates.
    if(talkScene.Param.CharacterID >= 1)
    {
      if( talkScene.CurrentBlockNo >= gameManager.GetSingleLimeMaxBlock(talkScene.Param.CharacterID) )
      {
        // ながしこみが成功していない場合は押せない
        if(!gameManager.IsSingleLimeFinish(talkScene.Param.CharacterID))
        {
          return ;
        }
      }
    }

    Debug.Log("OnIconClick CharacterID:" + CharacterID.ToString() + "groupID:" + groupID);

    // リンク・クエスト?
    if(groupID == 0)
    {
      // groupID 0 opens the profile of this panel's CharacterID; any other value opens the group's
      // profile. Either dialog is instantiated under the active scene canvas.
      Debug.Log("OnIconClick 個人" + CharacterID);
      Canvas canvas = Common.GetActiveSceneCanvas();

      GameObject profileDialog = ProfileSingleDialogCreator.CreateDialog(CharacterID);
      Instantiate(profileDialog, canvas.transform);
    }
    else
    {
      Debug.Log("OnIconClick グループ" + groupID);
      Canvas canvas = Common.GetActiveSceneCanvas();

      GameObject profileDialog = ProfileGroupDialogCreator.CreateDialog(groupID);
      Instantiate(profileDialog, canvas.transform);
    }
  }

  /// <summary>
  /// Reads the entry again from the game manager by block, choice and progression numbers instead
  /// of using talkInfo, then opens the larger view of its image.
  /// </summary>
  void OnClick()
  {
    AudioManager.Instance.PlaySE("sounds/ses/button00",null);

    JSONNode dataList = null;

    if(groupID == 0)
    {
      dataList = gameManager.GetSingleTalkInfo(CharacterID, targetBlockNo, targetChoiceNo, targetProgNo); 

    }
    else
    {
      dataList = gameManager.GetGroupTalkInfo(groupID, targetBlockNo, targetChoiceNo, targetProgNo); 
    }
 
    // An Image value of abc gives the path Talks/mini_still/abc.jpg.
    string strPath = "Talks/mini_still/" + (string)dataList["Image"] + ".jpg";
    Debug.Log("画像パス" + strPath);

    if(strPath.Equals(string.Empty))
    {
      return;
    }

    // キャンバス取得

    int rootCount = SceneManager.GetActiveScene().rootCount;

    GameObject[] gameObjectList = SceneManager.GetActiveScene().GetRootGameObjects();

    // The TalkScene is taken from the first root object named GameObject in the active scene. If
    // no root has that name, no dialog opens.
    foreach(var rootObject in gameObjectList)
    {
      if(rootObject.name.Equals("GameObject"))
      {
        TalkScene talkScene = rootObject.GetComponent<TalkScene>();

        GameObject imageDialog = MiniStillDialogCreator.CreateDialog(strPath);
     
        Instantiate(imageDialog, talkScene.Canvas.transform);

        // Only one dialog opens, even if several roots share the name.
        break;
      }
    }
  }
    

  // Use this for initialization
  void Start ()
	{
    // Runs after Init and reads only the public fields Init filled. It fetches gameManager again
    // itself.
    gameManager = GameManager.Instance;

    // Both picture buttons open the same larger view; only the one for the active orientation is
    // visible.
    ButtonMiniStillHeight.onClick.AddListener(() => 
      {
        OnClick();
      });
    ButtonMiniStill.onClick.AddListener(() => 
      {
        OnClick();
      });
    ButtonIcon.onClick.AddListener(() => 
      {
        OnIconClick();
      });


    // The name shown comes from the entry's CharacterID, not from the CharacterID field.
    JSONNode charainfo = gameManager.GetCharacter(_talkInfoCharaterID);
    TextName.text = (string)charainfo["Name"];

    Text text = ImageTextFrame.transform.Find("TextContent").GetComponent<Text>();
    // Clears what Init wrote, including the typing placeholder. The pencil stays visible until
    // ShowText or the no-text path hides it.
    text.text = "";

    Image imgPencil = ImageTextFrame.transform.Find("imgPencil").GetComponent<Image>();
    imgPencil.gameObject.SetActive(true);
    

    if(_isWriting)
    {
      // _postCheckがfalseの場合なら確認なしで投稿
      gameManager.postCheckEnabled = _postCheck;

      // The delay depends on text length: up to 10 characters waits 600 ms, 11 to 20 waits 1300
      // ms, and longer text waits 2000 ms. For example, a 15-character message waits 1300 ms.
      int time = 1500;
      if(_talkInfoText.Length <= 10)
      {
        time = 600;
      }
      else if(_talkInfoText.Length >= 11 && _talkInfoText.Length <= 20)
      {
        time = 1300;
      }
      else
      {
        time = 2000;
      }

      // Setting the PlayerPrefs key test_iswriting_animation to 0 makes the delay 0, so the
      // message appears without waiting. The default of 1 keeps the length-based delay.
      int isAnimation =  PlayerPrefs.GetInt("test_iswriting_animation", 1);
      if(isAnimation == 0)
      {
        time = 0;
      }

      if(_isWriting)
      {
        // …の点滅
        text.DOText("...............",1.2f,true,ScrambleMode.None,null).SetEase(Ease.Linear).SetLoops(-1);

        // ペンのアニメーション
        RectTransform rtPencil = imgPencil.rectTransform;
        // The pencil slides to local x 140 over 1.2 s and restarts, the same period as the dot
        // loop. ShowText does not kill these tweens; it only hides the pencil.
        rtPencil.DOLocalMoveX(140,1.2f).SetEase(Ease.Linear).SetLoops(-1); 

        
        // ペンのアニメーション
        Sequence pencilSequence  = DOTween.Sequence();
        pencilSequence.OnStart(() => 
        {
            DOVirtual.DelayedCall(0.2f, () => 
            {
                    
            });
        });
        // Each loop tilts the pencil to 14 and then 35 degrees, taking 0.125 s for each step.
        pencilSequence.Append(rtPencil.DOLocalRotate(new Vector3(0f, 0f,14f),0.125f));
        pencilSequence.Append(rtPencil.DOLocalRotate(new Vector3(0f, 0f,35f),0.125f));
        pencilSequence.Play().SetLoops(-1);

      }
      
      // 文字列を表示する
      Observable.Timer(TimeSpan.FromMilliseconds(time)).TakeUntilDestroy(this).Subscribe(_ =>
      {
        // TakeUntilDestroy ends the subscription if the panel is destroyed first, so ShowText
        // never runs on a destroyed panel.
        ShowText();
        
      });
    }
    else if(_talkInfoText != null)
    {
      // When not typing and text is present, the message appears at once.
      ShowText();
    }
    else
    {
      // Calls, stamps and images have no text: keep the size from Init and only hide the pencil.
      gameManager.postCheckEnabled = true;
      imgPencil.gameObject.SetActive(false);
      NotificationCenter.DefaultCenter.PostNotification(this,"ScrollBottom");
    }
	}
  /// <summary>
  /// メッセージ表示
  /// </summary>
	void ShowText()
  {
    // Stops the looping dots, writes the wrapped message, hides the pencil, posts ScrollBottom and
    // resizes the panel to fit.
    Text text = ImageTextFrame.transform.Find("TextContent").GetComponent<Text>();
    text.text = "";

    Image imgPencil = ImageTextFrame.transform.Find("imgPencil").GetComponent<Image>();
    // Restores post confirmation, which Start may have set to _postCheck while typing.
    gameManager.postCheckEnabled = true;

    // Kills only tweens whose target is this Text, which is the dot animation, without completing
    // them; the text is overwritten next.
    text.DOKill(false);

    string strMessage = Common.ForceAutoNewLine(Common.GetUserNameReplace(_talkInfoText), 16);
    text.text = strMessage;

    imgPencil.gameObject.SetActive(false);

    NotificationCenter.DefaultCenter.PostNotification(this,"ScrollBottom");

    // Unlike in Init, newlines are counted after ForceAutoNewLine here, so wrapped lines add
    // height.
    int lineCount = strMessage.Length - strMessage.Replace("\n", string.Empty).Length;

    int font_size = text.fontSize;

    RectTransform rt = text.GetComponent<RectTransform>();
    float textHeight = rt.sizeDelta.y;                                       //高さ
    
    var parentRT = GetComponent<RectTransform>();
    RectTransform frameRT = ImageTextFrame.GetComponent<RectTransform>();
    float overallWidth = frameRT.sizeDelta.x;     //全体の幅
    float overarllHeight = frameRT.sizeDelta.y * 2;   //上辺下辺で2つ分

    // Same height rule as Init. Font size 30 with 3 newlines gives 30 * 4 + 155 = 275.
    parentRT.sizeDelta = new Vector2(overallWidth,(font_size * (lineCount + 1) + 155) );

    int maxLength = 0;
    string[] lines = strMessage.Split('\n');

    for(int i = 0;i < lines.Length;i++)
    {
      if(maxLength < lines[i].Length)
      {
        maxLength = lines[i].Length;
      }
    }

    
  }

}
