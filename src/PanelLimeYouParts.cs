/*
 * Builds a bubble for the player's own message from a JSON talk entry, with no icon, name or
 * typing animation. Init picks one mode from the first key present among Text, Tell, Stamp and
 * Image, shows only that part and sizes the panel. Stamp and picture panels get width 0 and a
 * fixed height.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;
using UniRx;
using UniRx.Examples;
using System; 
using UnityEngine.U2D;
public class PanelLimeYouParts : MonoBehaviour
{
  /// <summary>
  /// テキストフレーム
  /// </summary>
  [SerializeField]
  Image ImageTextFrame;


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
  /// キャラクターID
  /// </summary>
  public int CharacterID;

  /// <summary>
  /// 表示セリフ
  /// </summary>
  public string Text;
  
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
  AtlasSprite AtlasLime;

  /// <summary>
  /// アトラス
  /// </summary>
	[SerializeField]
  private SpriteAtlas _spriteAtlasLimeTalk;

  void Awake ()
	{
    
  }
  


  /// <summary>
  /// The text shown is talkInfo["Text"]; the Text argument is only stored in the Text field. No
  /// ending check is made here, unlike in the character bubble.
  /// </summary>
  public void Init(int CharacterID,string Text,int targetBlockNo, int targetChoiceNo, int targetProgNo, JSONNode info)
  {
    
    this.talkInfo = info;
    this.targetBlockNo = targetBlockNo;
    this.targetChoiceNo = targetChoiceNo;
    this.targetProgNo = targetProgNo;
    this.CharacterID = CharacterID;
    this.Text = Text;
    
    TextAlreadyRead.gameObject.SetActive(false);
    TextTime.gameObject.SetActive(false);

    gameManager = GameManager.Instance;

    // The panel's Image is kept but made fully transparent, so only the active child part shows.
    Image panelImage = this.GetComponent<Image>();
    Color alpha = panelImage.color;
    alpha.a = 0;
    panelImage.color = alpha;


    // Keys are tried in the order Text, Tell, Stamp, Image, and only the first present is shown.
    if(talkInfo["Text"] != null)
    {
      ImageTextFrame.gameObject.SetActive(true);
      ImageStamp.gameObject.SetActive(false);
      ImageMiniStill.gameObject.SetActive(false);
      ImageMiniStillHeight.gameObject.SetActive(false);

      UnityEngine.UI.Text text = ImageTextFrame.transform.Find("TextContent").GetComponent<UnityEngine.UI.Text>();
      text.gameObject.SetActive(true);

      Image imgTell = ImageTextFrame.transform.Find("imgTell").GetComponent<Image>();
      imgTell.gameObject.SetActive(false);

      UnityEngine.UI.Text txtTell = imgTell.transform.Find("txtTell").GetComponent<UnityEngine.UI.Text>();
      txtTell.gameObject.SetActive(false);

      // Wrapping with a width argument of 16 happens before the count below, so wrapped lines add
      // height.
      string strMessage = Common.ForceAutoNewLine((string)talkInfo["Text"], 16);
      text.text = strMessage;
    
      int lineCount = strMessage.Length - strMessage.Replace("\n", string.Empty).Length;

      int font_size = text.fontSize;

      // テキストフレームは縦に増やす
      RectTransform rt = text.GetComponent<RectTransform>();
      float textHeight = rt.sizeDelta.y;                                       //高さ
    

      var parentRT = GetComponent<RectTransform>();
    
      RectTransform frameRT = ImageTextFrame.GetComponent<RectTransform>();
      float overallWidth = frameRT.sizeDelta.x;     //全体の幅
      float overarllHeight = frameRT.sizeDelta.y * 2;   //上辺下辺で2つ分
      // Height is twice one font size per line plus 35, and width copies the frame. Font size 24
      // with lineCount 1 gives 24 * 2 * 2 + 35 = 131.
      parentRT.sizeDelta = new Vector2(overallWidth,(font_size * (lineCount + 1) * 2 + 35) );
    }
    else if(talkInfo["Tell"] != null)
    {
      string tell = (string)talkInfo["Tell"];
      string tellText = (string)talkInfo["TellText"];

      Image imgTell = ImageTextFrame.transform.Find("imgTell").GetComponent<Image>();
      imgTell.gameObject.SetActive(true);
      UnityEngine.UI.Text txtTell = imgTell.transform.Find("txtTell").GetComponent<UnityEngine.UI.Text>();
      txtTell.gameObject.SetActive(true);

      

      // Tell names a sprite in the talk atlas and TellText is its caption. The panel size stays as
      // in the prefab.
      imgTell.sprite = _spriteAtlasLimeTalk.GetSprite (tell);
      txtTell.text = tellText;
      ImageTextFrame.gameObject.SetActive(true);

      UnityEngine.UI.Text text = ImageTextFrame.transform.Find("TextContent").GetComponent<UnityEngine.UI.Text>();
      text.gameObject.SetActive(false);

      ImageStamp.gameObject.SetActive(false);
      ImageMiniStill.gameObject.SetActive(false);
      ImageMiniStillHeight.gameObject.SetActive(false);

    }
    else if(talkInfo["Stamp"] != null)
    {
      Sprite sprite = _spriteAtlasLimeTalk.GetSprite ((string)talkInfo["Stamp"]);

      RectTransform rtTall = this.GetComponent<RectTransform>();
      // The panel gets width 0 and height 300, and the stamp is then placed at local x 320.
      rtTall.sizeDelta = new Vector2(0,300);

      ImageStamp.sprite = sprite;
      ImageTextFrame.gameObject.SetActive(false);
      ImageStamp.gameObject.SetActive(true);
      ImageMiniStill.gameObject.SetActive(false);
      ImageMiniStillHeight.gameObject.SetActive(false);

      RectTransform rt = ImageStamp.GetComponent<RectTransform>();
      Vector3 localPosition = rt.localPosition;
      // Only x moves; y and z keep their prefab values.
      localPosition.x = 320;
      rt.localPosition = localPosition;
    }
    else if(talkInfo["Image"] != null)
    {
      
      ImageTextFrame.gameObject.SetActive(false);
      ImageStamp.gameObject.SetActive(false);

      // The image is loaded through FileManager from Talks/mini_still/<Image>.jpg.
      Sprite sprite = FileManager.Instance.GetSpriteFromFile("Talks/mini_still/" + (string)talkInfo["Image"] + ".jpg");

      // Only an image strictly wider than tall uses the landscape part with panel height 240.
      // Square and portrait images use the portrait part with height 320.
      if(sprite.bounds.size.x > sprite.bounds.size.y)
      {
        Image imageHorizontal = ImageMiniStill.GetComponent<Image>();
        imageHorizontal.sprite = sprite;

        RectTransform rtImageHorizontal = this.GetComponent<RectTransform>();
        rtImageHorizontal.sizeDelta = new Vector2(0,240);

        ImageTextFrame.gameObject.SetActive(false);
        ImageStamp.gameObject.SetActive(false);
        ImageMiniStill.gameObject.SetActive(true);
        ImageMiniStillHeight.gameObject.SetActive(false);

        // ローカルの相対位置
        RectTransform rtImageHorizontalAPI = ImageMiniStill.GetComponent<RectTransform>();
        Vector3 localPosition = rtImageHorizontalAPI.localPosition;

        
      }
      else
      {
        Image imageHeight = ImageMiniStillHeight.GetComponent<Image>();
        imageHeight.sprite = sprite;

        RectTransform rtPanel = this.GetComponent<RectTransform>();
        rtPanel.sizeDelta = new Vector2(0,320);

        ImageTextFrame.gameObject.SetActive(false);
        ImageStamp.gameObject.SetActive(false);
        ImageMiniStill.gameObject.SetActive(false);
        ImageMiniStillHeight.gameObject.SetActive(true);

        // ローカルの相対位置
        RectTransform rtImageVertical = ImageMiniStillHeight.GetComponent<RectTransform>();
        Vector3 localPosition = rtImageVertical.localPosition;

        
      }

    }
  }
  
    

  // Use this for initialization
  void Start ()
	{
    
	}

}
