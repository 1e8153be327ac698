/*
 * Shows a single-mode dialog that confirms retrying or starting one talk part of a character, and
 * charges coins and key items when the player confirms. Init must store the character, talk number
 * and reset type before Start runs, because Start uses them to find the matching hurdle in the
 * character's block data, read its costs and compare them with the player's coins and key items.
 * That comparison picks which buttons are shown and which cost texts turn red. The same values,
 * captured at Start, decide what the Yes button does. Each handler that closes the dialog waits
 * for _dialogEffect's closing animation and then destroys the object.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using UnityEngine.U2D;
using DG.Tweening;
using System;
using UnityEngine.Events;

/// <summary>
/// SingleTalkPartResetDialog.cs ProfileType : MonoBehaviour class
/// シングルモードの最初から始める、続きをつくる確認ダイアログ
/// </summary>
public class SingleTalkPartResetDialog : MonoBehaviour
{
    [SerializeField]
    private Text _txtTitle = null;
    [SerializeField]
    private Text _txtMessageBlack = null;
    [SerializeField]
    private Text _txtMessage = null;
    [SerializeField]
    private Text _txtCoin = null;
    [SerializeField]
    private Image _imgKeyItem = null;
    [SerializeField]
    private Text _txtKeyItem = null;
    [SerializeField]
    private Text _txtError = null;
    [SerializeField]
    private Button _btnClose = null;
    [SerializeField]
    private Button _btnYes = null;
    [SerializeField]
    private Button _btnNo = null;
    [SerializeField]
    private Button _btnShop = null;
    [SerializeField]
    private Button _btnPartTime = null;

    /// <summary>
    /// Parent of the header key item counters; SetItemCount expects children named keyItemBase1 to
    /// keyItemBase4, each with a txtKeyItemCount Text child.
    /// </summary>
    [SerializeField]
    private Transform _keyItems = null;
    [SerializeField]
    private Text _txtHeaderCoin = null;
    [SerializeField]
    private DialogEffectCommon _dialogEffect;


    private GameManager gameManager;

    public int _characterID = 0;

    public int _resetTalkNo = 0;
    public int _resetType = 0;  // 1 : リトライする 2 : 開始する
    /// <summary>
    /// Hurdle node found by Start; the Yes handler reads its Event entry again after Start has
    /// finished.
    /// </summary>
    public JSONNode _hurdleInfo;

    /// <summary>
    /// Only stores its arguments, so it must be called before the dialog's Start, which reads all
    /// three to build the display; resetType is compared with ResetType.Reset, and any other value
    /// takes the start path.
    /// </summary>
    public void Init(int characterID ,int resetNo,int resetType)
    {
        _resetTalkNo = resetNo;
        _characterID = characterID;
        _resetType = resetType;

        Debug.Log("キャラクター" + _characterID);

    }

    private void Awake()
    {
        // Cached for the Yes handler and SetItemCount, which use this field rather than
        // GameManager.Instance.
        gameManager = GameManager.Instance;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Talk numbers are one ahead of hurdle numbers: for _resetTalkNo 3 the search looks for
        // hurdle No 2, and the title later shows LIME 3.
        int hurdleNo = _resetTalkNo - 1;

        // 現在のキャラの恋愛パートを取る

        JSONNode singleLimeInfo = GameManager.Instance.GetSingleLime(_characterID);

        // Blocks are looked up by the keys Block0, Block1 and so on up to Count - 1, and the
        // search stops at the first hurdle whose No matches, so a later hurdle with the same No is
        // not used.
        for (int i = 0; i < singleLimeInfo.Count; i++)
        {
            // 一つブロックを取る
            JSONNode inBlock = singleLimeInfo["Block" + i];

            // Blocks without a Hurdle entry are skipped.
            if (inBlock["Hurdle"] != null)
            {
                JSONNode singleHurdle = inBlock["Hurdle"];

                int no = singleHurdle["No"];
                
                if (hurdleNo == no)
                {
                    Debug.Log("ハードルミッケ");
                    _hurdleInfo = singleHurdle;
                    break;
                }
            }

        }

        int keyItemID = GameManager.Instance.GetKeyItemID(_characterID);
        string keyItem = GameManager.Instance.GetKeyItemName(keyItemID);
        // Both costs come straight from the found hurdle; the LIME label adds 1 back to its No.
        int needCoin = _hurdleInfo["NeedCoin"];
        int needKeyItemCount = _hurdleInfo["NeedKeyItem"];
        string limeNumber = string.Format("LIME {0}", (int)_hurdleInfo["No"] + 1);


        // These counts are read once here, and the Yes handler below compares the captured values,
        // not the counts at click time.
        long currentCoin = GameManager.Instance.GetCoinCount();
        int currentKeyItem = GameManager.Instance.GetKeyItemCount(keyItemID);

        // Both requirements must be met: with 500 coins against a need of 1,000 the player gets
        // the shop and part-time shortcuts and the error text instead of Yes and No.
        if (currentCoin >= needCoin && currentKeyItem >= needKeyItemCount)
        {
            _btnYes.gameObject.SetActive(true);
            _btnNo.gameObject.SetActive(true);
            _btnShop.gameObject.SetActive(false);
            _btnPartTime.gameObject.SetActive(false);
            _txtError.gameObject.SetActive(false);

        }
        else
        {
            _btnYes.gameObject.SetActive(false);
            _btnNo.gameObject.SetActive(false);
            _btnShop.gameObject.SetActive(true);
            _btnPartTime.gameObject.SetActive(true);
            _txtError.gameObject.SetActive(true);

        }

        // ガイドの表示
        if (GameManager.Instance.GetSingleTutorial() == 5 || GameManager.Instance.GetSingleTutorial() == 6)
        {
            // The tutorial hand on Yes is shown only at single tutorial steps 5 and 6.
            _btnYes.transform.Find("imgSingleTutorialHand").gameObject.SetActive(true);
        }
        else
        {
            _btnYes.transform.Find("imgSingleTutorialHand").gameObject.SetActive(false);
        }

        // 表示
        if (_resetType == (int)ResetType.Reset)
        {
            // A retry warns that everything from this LIME onward is reset; a start leaves the
            // warning line empty.
            _txtTitle.text = String.Format("{0}からリトライしますか？", limeNumber);
            _txtMessageBlack.text = "以下のアイテムを消費してやり直します";
            _txtMessage.text = String.Format("※{0}以降のやりとりはリセットされます", limeNumber);
        }
        else
        {
            _txtTitle.text = String.Format("{0}を始めますか？", limeNumber);
            _txtMessageBlack.text = "以下のアイテムを消費します";
            _txtMessage.text = string.Empty;
        }

        // The "#,0" format adds thousands separators, so a cost of 12000 is shown as 12,000.
        _txtCoin.text = String.Format("コイン\n{0}", needCoin.ToString("#,0"));
        _txtKeyItem.text = String.Format("{0}の鍵\n{1}",keyItem ,needKeyItemCount);
        // 所持数と必要数の比較
        // 必要数>所持数の場合赤文字
        if (currentCoin < needCoin)
        {
            _txtCoin.color = new Color(1.0f, 0.0f, 0.0f);
        }
        else
        {
            // Black is set explicitly, so a met cost always shows black whatever color the text
            // had before.
            _txtCoin.color = new Color(0.0f, 0.0f, 0f);
        }

        if (currentKeyItem < needKeyItemCount)
        {
            _txtKeyItem.color = new Color(1.0f, 0.0f, 0.0f);
        }
        else
        {
            _txtKeyItem.color = new Color(0.0f, 0.0f, 0.0f);
        }
        
        SpriteAtlas atlas = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/commons");
        // Sprite names count key items from 1, so key item ID 0 loads image_keyitem1_02.
        _imgKeyItem.sprite = atlas.GetSprite(String.Format("image_keyitem{0}_02",keyItemID+1));
        

        // 閉じるボタン
        _btnClose.onClick.AddListener(() =>
        {
            // Close is ignored at tutorial step 5; the No button below has the same check.
            if (GameManager.Instance.GetSingleTutorial() == 5)
            {
                return;
            }
                        
            AudioManager.Instance.PlaySE("sounds/ses/cancell");

            _dialogEffect.endAnimation(() =>
            {
                Destroy(this.gameObject);
            });

        });

        // いいえボタン
        _btnNo.onClick.AddListener(() =>
        {
            if (GameManager.Instance.GetSingleTutorial() == 5)
            {
                return;
            }

            AudioManager.Instance.PlaySE("sounds/ses/cancell");

            _dialogEffect.endAnimation(() =>
            {
                Destroy(this.gameObject);
            });
        });

        // コイン 又は　キーアイテムのショートカット
        _btnShop.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");

            _dialogEffect.endAnimation(() =>
            {
                // The scene move and the two close notifications run only after the closing
                // animation has finished, and the dialog is destroyed last.
                MultiSceneManager.Instance.SceneMove("ShopScene", 0);
                NotificationCenter.DefaultCenter.PostNotification(this, "CloseResultDialog");
                NotificationCenter.DefaultCenter.PostNotification(null, "CloseChartDialog");
                Destroy(this.gameObject);
            });
        });

        // バイトをする
        _btnPartTime.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");

            _dialogEffect.endAnimation(() =>
            {
                // The part-time scene is loaded only after the closing animation, then the dialog
                // is destroyed.
                MultiSceneManager.Instance.EmptySceneLoad("PartTimeScene", 1, 3);

                Destroy(this.gameObject);
            });
        });

        // Yesボタン
        _btnYes.onClick.AddListener(() =>
        {
            // Confirming at tutorial step 5 advances it to step 6, and a dialog opened at step 6
            // still shows the hand on Yes.
            if (GameManager.Instance.GetSingleTutorial() == 5)
            {
                GameManager.Instance.SetSingleTutorial(6);
            }

            // SE
            AudioManager.Instance.PlaySE("sounds/ses/button00");

            Debug.Log("SingleTalkPartResetDialog OnYes " + _characterID);
            
            // The result dialog close notice is posted before any check, so it goes out even when
            // the player cannot pay.
            NotificationCenter.DefaultCenter.PostNotification(this, "CloseResultDialog");
            // コインが足りているか
            if(currentCoin>=needCoin && currentKeyItem>= needKeyItemCount)
            {
                // 最初から始める、続きを作るか
                if (GameManager.Instance.ResetSingleTalk(_characterID, _resetTalkNo) )
                {
                    // Payment happens only after ResetSingleTalk returns true; when it returns
                    // false nothing is deducted, no notice is posted and the dialog stays open.
                    GameManager.Instance.MinusCoinCount(needCoin);
                    GameManager.Instance.MinusKeyItemCount(keyItemID, needKeyItemCount);
                    // The hurdle is marked open with flag 1 under hurdleNo, which is one below
                    // _resetTalkNo.
                    GameManager.Instance.SetIsSingleCharacterHurdleOpen(_characterID, hurdleNo, 1);

                    // For a retry, the hurdle's event is marked read in both branches, whether or
                    // not the hurdle has an Event entry, and then OnTalkPartReset is posted; a
                    // start posts TalkSceneHurdleOpenCallback instead.
                    if (_resetType == (int)ResetType.Reset)
                    {
                        if (_hurdleInfo["Event"] == null)
                        {
                            gameManager.SetIsSingleCharacterEventRead(_characterID, hurdleNo, 1);
                        }
                        else
                        {
                            gameManager.SetIsSingleCharacterEventRead(_characterID, hurdleNo, 1);
                        }
                        NotificationCenter.DefaultCenter.PostNotification(null, "OnTalkPartReset");
                    }
                    else
                    {
                        NotificationCenter.DefaultCenter.PostNotification(null, "TalkSceneHurdleOpenCallback");    // ハードル開放時の処理
                    }

                    _dialogEffect.endAnimation(() =>
                    {
                        Destroy(this.gameObject);
                    });
                }
            }
            else
            {
                // Without enough coins or key items the dialog just closes and nothing is charged.
                _dialogEffect.endAnimation(() =>
                {
                    Destroy(this.gameObject);
                });
            }
            
        });


        SetItemCount();
    }

    void SetItemCount()
    {
        _txtHeaderCoin.text = gameManager.GetCoinCount().ToString("#,0");

        foreach (Transform item in _keyItems)
        {
            string itemName = item.name;
            // itemCount stays 0 for a child whose name matches none of keyItemBase1 to
            // keyItemBase4.
            int itemCount = 0;

            Text itemCountText = item.Find("txtKeyItemCount").GetComponent<Text>();

            // keyItemBase1 to keyItemBase4 map to the Green, Orange, Blue and Red key items, in
            // that order.
            if (itemName.Equals("keyItemBase1"))
            {
                itemCount = gameManager.GetKeyItemCount((int)KeyItemNo.Green);
                
            }
            else if (itemName.Equals("keyItemBase2"))
            {
                itemCount = gameManager.GetKeyItemCount((int)KeyItemNo.Orange);
                
            }
            else if(itemName.Equals("keyItemBase3"))
            {
                itemCount = gameManager.GetKeyItemCount((int)KeyItemNo.Blue);
                
            }
            else if (itemName.Equals("keyItemBase4"))
            {
                itemCount = gameManager.GetKeyItemCount((int)KeyItemNo.Red);
                

            }
            itemCountText.text = itemCount.ToString();


        }
    }
}
