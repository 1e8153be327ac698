/*
 * Builds one group's entry in the story album: its name, its character art and three buttons that
 * reopen the group's prologue, its friend ending and a gacha-linked mini story. Start fetches the
 * GameManager, fills the view through SetState and then wires the buttons, so groupID must already
 * be set by Init. The friend-ending button can carry a coin lock overlay. Clicking it leads
 * through createUnlockDialog and createCustomDialog, which spend the coins, record the unlock in
 * SaveData and remove the overlay. The scenario test flag on GameManager makes each of the three
 * buttons available regardless of progress.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using SimpleJSON;
using System;
using System.Collections.Generic;
using DG.Tweening;
using System.Security.Cryptography;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class AlbumStoryGroupParts : MonoBehaviour
{
    GameManager gameManager;

    [SerializeField] SpriteAtlas _atlasAlbum = default;
    /// <summary>
    /// Replaced in Start by the Shop atlas from Resources, which supplies the coin sprite for the
    /// lock overlay.
    /// </summary>
    [SerializeField] SpriteAtlas _atlasItem = default;

    //メインの編集可能要素
    [SerializeField] Image _imgCharacter = default;
    [SerializeField] Text _txtName = default;
    [SerializeField] Button _btnPrologue = default;
    [SerializeField] Image _imgPrologueDisable = default;
    [SerializeField] Button _btnFriendEnd = default;
    [SerializeField] Image _imgFriendEndDisable = default;
    [SerializeField] Button _btnMiniStory = default;
    [SerializeField] Image _imgMiniStoryDisable = default;

    /// <summary>
    /// Set by Init before Start. Start, SetState and every button handler use it as the group
    /// number, and the prologue index groupID - 1 treats it as 1-based.
    /// </summary>
    public int groupID;
    /// <summary>
    /// Scenario index of this group's mini story, derived in SetState from the matching gacha ID
    /// and read later by the mini story button.
    /// </summary>
    public int miniStory;

    // 共通設定
    public void Init(int groupID)
    {
        this.groupID = groupID;
    }

    /// <summary>
    /// Reads progress through gameManager, so Start has to assign that field first.
    /// </summary>
    public void SetState(int targetGroupID)
    {
        Debug.Log("Group SetState :" + targetGroupID);

        JSONNode jsonGroup = gameManager.GetGroup(targetGroupID);

        //グループ名
        _txtName.text = (string)jsonGroup["Name"];

        //グループのキャラ
        string spriteName = string.Format("story_chara{0:00}", targetGroupID);
        _imgCharacter.sprite = _atlasAlbum.GetSprite(spriteName);
        _imgCharacter.SetNativeSize();

        //日本語のグループ名
        string groupJapaneseName = getGroupName(targetGroupID);

        //-------------------プロローグ

        if (gameManager.IsReadScenario("prologue", targetGroupID - 1) || gameManager._isScenarioTest)
        {
            _imgPrologueDisable.gameObject.SetActive(false);
            _btnPrologue.gameObject.SetActive(true);
        }
        else
        {
            _imgPrologueDisable.gameObject.SetActive(true);
            _btnPrologue.gameObject.SetActive(false);
        }


        //-------------------友情エンドの処理
        if (gameManager.IsGroupEndingRoot(targetGroupID, (int)GroupLimeEnding.MiddleRoot) || gameManager._isScenarioTest)
        {
            // The key joins the group ID with the fixed event number 4, so group 2 gives
            // "groupEvent_2_4". createLockIcon skips the overlay once this key holds a non-zero
            // value, and the unlock price is fixed at 2000 coins.
            string unlockKey = "groupEvent_" + targetGroupID + "_" + 4;
            string eventName = groupJapaneseName + " Friend End";
            string eventButtonName = "Friend\nEnd";

            createLockIcon(_btnFriendEnd.transform, unlockKey, 2000, eventName, eventButtonName);

            _imgFriendEndDisable.gameObject.SetActive(false);
            _btnFriendEnd.gameObject.SetActive(true);
        }
        else
        {
            _imgFriendEndDisable.gameObject.SetActive(true);
            _btnFriendEnd.gameObject.SetActive(false);
        }


        // Scans every Dia_Gacha product and keeps only those whose Info has a GroupID equal to
        // this group. Entries without a GroupID are skipped.
        TextAsset mojiJson = Instantiate(Resources.Load("infos/GachaProductList")) as TextAsset;
        var jsonGacha = JSONNode.Parse(mojiJson.text);
        JSONNode GachaList = jsonGacha["Dia_Gacha"];

        for(int i = 0; i<GachaList.Count; i++)
        {
            JSONNode gacha = GachaList[i];
            JSONNode gachaInfo = gacha["Info"];

            if (gachaInfo["GroupID"] != null)
            {
                //ガチャの情報抜き出し
                int gachaNum = gachaInfo["ID"].AsInt;
                string gachaType = (string)gachaInfo["Type"];
                int gachaGroupID = gachaInfo["GroupID"].AsInt;

                if (gachaGroupID == targetGroupID)
                {
                    // Gacha IDs are 1-based while gacha01 scenarios are indexed from 0, so gacha
                    // ID 3 gives index 2. If several products match, the last one decides both
                    // miniStory and the button state.
                    miniStory = gachaNum - 1;

                    //購入済みか判定
                    bool gachaFlag = gameManager.HaveDiaGacha(gachaNum, 1, gachaType);

                    // imgBatch is a child badge that shows only when the mini story is available
                    // but not yet read.
                    Image imgBatch = _btnMiniStory.transform.Find("imgBatch").GetComponent<Image>();

                    if (gachaFlag || gameManager._isScenarioTest)
                    {
                        _btnMiniStory.interactable = true;
                        _imgMiniStoryDisable.gameObject.SetActive(false);

                        if (gameManager.IsReadScenario("gacha01", miniStory)) { imgBatch.gameObject.SetActive(false); }
                        else { imgBatch.gameObject.SetActive(true); }
                    }
                    else
                    {
                        _imgMiniStoryDisable.gameObject.SetActive(true);
                        _btnMiniStory.interactable = false;

                        imgBatch.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Must be assigned before SetState runs.
        gameManager = GameManager.Instance;

        _atlasItem = Resources.Load<SpriteAtlas>("SpriteAtlas/Shop");

        SetState(groupID);


        _btnPrologue.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");

            string allScenarios = $"group{groupID:00}";

            Canvas sceneCanvas = Common.GetActiveSceneCanvas();

            // Opens the prologue at index groupID - 1, the same index SetState checked.
            GameObject scenarioDialog = ScenarioDialogCreator.CreateReadAgainmDialog("prologue", groupID-1, 0, groupID, 0, 1);
            Instantiate(scenarioDialog, sceneCanvas.transform);

        });

        _btnFriendEnd.onClick.AddListener(() =>
        {

            // The route is checked again on click, and a failing check plays the rejection sound
            // instead of opening anything.
            if (gameManager.IsGroupEndingRoot(groupID, (int)GroupLimeEnding.MiddleRoot) || gameManager._isScenarioTest)
            {
                AudioManager.Instance.PlaySE("sounds/ses/button00");

                string allScenarios = $"group{groupID:00}";

                Canvas sceneCanvas = Common.GetActiveSceneCanvas();

                // The friend-ending scenario is named by the zero-padded group, for example
                // "group02", and opened at index 0.
                GameObject scenarioDialog = ScenarioDialogCreator.CreateReadAgainmDialog(allScenarios, 0, 0, groupID, 0, 1);
                Instantiate(scenarioDialog, sceneCanvas.transform);
            }
            else
            {
                AudioManager.Instance.PlaySE("sounds/ses/ng");

            }
        });

        _btnMiniStory.onClick.AddListener(() =>
        {

            // Hides the unread badge as soon as the story is opened.
            _btnMiniStory.transform.Find("imgBatch").gameObject.SetActive(false);

            Canvas sceneCanvas = Common.GetActiveSceneCanvas();

            GameObject scenarioDialog = ScenarioDialogCreator.CreateReadAgainmDialog("gacha01", miniStory, 0, groupID, 0, 1);
            Instantiate(scenarioDialog, sceneCanvas.transform);

        });
    }


    //アンロック項目表示までの行程
    private void createLockIcon(Transform trButtonObj, string unlockKey, int price, string eventName, string eventButtonText)
    {
        // Any non-zero stored value means the event is already bought, so no overlay is added.
        int unlockID = SaveData.GetInt(unlockKey, 0);
        if (unlockID != 0) { return; }

        // The overlay is a child of the button. It reuses the button's sprite at native size and
        // is tinted grey and translucent so the button looks locked.
        GameObject imgLockIconObj = new GameObject("imgLockIcon");
        imgLockIconObj.transform.SetParent(trButtonObj, false);
        Image imgLockIcon = imgLockIconObj.AddComponent<Image>();
        imgLockIcon.sprite = trButtonObj.GetComponent<Image>().sprite;
        imgLockIcon.SetNativeSize();
        imgLockIcon.color = new Color(0.7f, 0.7f, 0.7f, 0.7f);

        GameObject imgCoinObj = new GameObject("imgCoin");
        imgCoinObj.transform.SetParent(imgLockIconObj.transform, false);
        Image imgCoin = imgCoinObj.AddComponent<Image>();
        imgCoin.sprite = _atlasItem.GetSprite("image_item04");
        imgCoin.rectTransform.pivot = new Vector2(0.5f, 0);
        // The coin icon is scaled to a fifth and, with its bottom pivot, raised by a twelfth of
        // the overlay height, so a 120-high overlay lifts it 10 units.
        imgCoin.rectTransform.SetLocalScale(0.2f, 0.2f, 0.2f);//小さくする
        imgCoin.rectTransform.AddLocalPositionY(imgLockIcon.rectTransform.sizeDelta.y / 12);

        GameObject txtPriceObj = new GameObject("txtPrice");
        txtPriceObj.transform.SetParent(imgLockIconObj.transform, false);
        Text txtPrice = txtPriceObj.AddComponent<Text>();
        txtPrice.font = Resources.Load<Font>("Fonts/hiragino_maru_go_stdn_w6");
        txtPrice.color = Color.white;
        txtPrice.alignment = TextAnchor.MiddleCenter;
        txtPrice.fontSize = 20;
        txtPrice.text = price.ToString();
        txtPrice.rectTransform.pivot = new Vector2(0.5f, 1);//textの基準変更
        // The price text spans the full overlay width and half its height, with a top pivot, and
        // is raised by a fifteenth of the height.
        txtPrice.rectTransform.sizeDelta = new Vector2(imgLockIcon.rectTransform.sizeDelta.x, imgLockIcon.rectTransform.sizeDelta.y / 2);
        txtPrice.rectTransform.AddLocalPositionY(imgLockIcon.rectTransform.sizeDelta.y / 15);

        // The overlay is drawn over the button as its child and gets its own Button. Its colour
        // block tints it black at 0.7 alpha normally and 0.9 when pressed or disabled.
        Button btnLockIcon = imgLockIconObj.AddComponent<Button>();
        btnLockIcon.image = imgLockIcon;
        float ColRGB = 0f;
        ColorBlock cb = new ColorBlock();
        cb.normalColor = new Color(ColRGB, ColRGB, ColRGB, 0.7f);
        cb.highlightedColor = new Color(ColRGB, ColRGB, ColRGB, 0.7f);
        cb.pressedColor = new Color(ColRGB, ColRGB, ColRGB, 0.9f);
        cb.disabledColor = new Color(ColRGB, ColRGB, ColRGB, 0.9f);
        cb.colorMultiplier = 1;
        btnLockIcon.colors = cb;
        btnLockIcon.onClick.AddListener(() =>
        {
            //お金が足りている時
            if (gameManager.GetCoinCount() >= price)
            {
                // The coin count is read at click time, so coins gained after the overlay was
                // built still count.
                createUnlockDialog(unlockKey, price, imgLockIcon.rectTransform, eventName, eventButtonText);
            }
            else
            {
                //お金が足りない時
                Dictionary<string, string> texts = new Dictionary<string, string>
                {
                    { "title", "読み返し解放しますか？" },
                    { "message", price + "コイン消費して【" + eventName + "】を\nいつでも読み返しますか？" },
                    { "eventButtonText", eventButtonText}
                };
                // With no actions and CanOpenAlbum false, this dialog only shows the same prompt
                // and passes false to setYesButtonActive, so nothing is spent.
                Dictionary<string, Action> actions = new Dictionary<string, Action>();
                Dictionary<string, bool> drawModes = new Dictionary<string, bool>
                {
                    { "DialogType", false },
                    { "EffectDrawMode", true },
                    { "CanOpenAlbum", false}
                };
                createCustomDialog(texts, actions, drawModes, imgLockIcon.rectTransform);
            }
        });
    }

    //判定待って再表示する
    private void createUnlockDialog(string unlockKey, int price, RectTransform rtLock, string eventName, string eventButtonText)
    {
        string unlockID = string.Empty + unlockKey;

        string messageA = price + "コイン消費して【" + eventName + "】を\nいつでも読み返しますか？";

        // Runs when the player confirms. It deducts the price, stores 1 under the unlock key so
        // createLockIcon skips the overlay next time, and saves at once.
        Action unlockAction = () =>
        {

            GameManager.Instance.MinusCoinCount(price);
            SaveData.SetInt(unlockKey, 1);
            SaveData.Save();

            //アクション差し替えて要素も普通の表示に
            Dictionary<string, string> texts = new Dictionary<string, string>
            {
                { "title", "読み返し解放しました！" },
                { "message", "【" + eventName + "】を\n今すぐ読み返しますか？" },
                { "eventButtonText", eventButtonText}
            };
            // YesAction is empty here. The scenario opens through EventOpenAction, which loads the
            // same group scenario as the friend-ending button.
            Dictionary<string, Action> actions = new Dictionary<string, Action>
            {
                { "YesAction",  () =>
                {
                }
                },
                {"EventOpenAction",  () =>
                {
                    string allScenarios = $"group{groupID:00}";

                    Canvas sceneCanvas = Common.GetActiveSceneCanvas();

                    GameObject scenarioDialog = ScenarioDialogCreator.CreateReadAgainmDialog(allScenarios, 0, 0, groupID, 0, 1);
                    Instantiate(scenarioDialog, sceneCanvas.transform);
                    Debug.Log("通りました");
                }
                }
            };
            Dictionary<string, bool> drawModes = new Dictionary<string, bool>
            {
                { "DialogType", false },
                { "EffectDrawMode", false },
                { "AlbumOpenMode", true }
            };
            // createCustomDialog reads the overlay's Image, so it has to run before the overlay is
            // destroyed.
            createCustomDialog(texts, actions, drawModes, rtLock);

            //結局最後ぶっ壊す
            Destroy(rtLock.gameObject);

            Debug.Log("はいはい");
        };

        // The null is still passed on, so setNoAction receives null.
        Action cancelAction = null;

        Dictionary<string, string> texts2 = new Dictionary<string, string>
        {
            { "title", "読み返し解放しますか？" },
            { "message", price + "コイン消費して【" + eventName + "】を\nいつでも読み返しますか？" },
            { "eventButtonText", eventButtonText}
        };
        Dictionary<string, Action> actions2 = new Dictionary<string, Action>
        {
            { "YesAction", unlockAction },
            { "NoAction", cancelAction }
        };
        Dictionary<string, bool> drawModes2 = new Dictionary<string, bool>
        {
            { "DialogType", false },
            { "EffectDrawMode", true }
        };
        // Shows the price prompt, with Yes bound to unlockAction.
        createCustomDialog(texts2, actions2, drawModes2, rtLock);
    }
    /// <summary>
    /// Instantiates the shared unlock dialog prefab under the active scene canvas and forwards only
    /// the keys present in actions and drawModes. texts must hold title, message and
    /// eventButtonText, or the dictionary lookup throws. rtImgIcon must not be null, since its
    /// Image is passed on as the story icon.
    /// </summary>
    private void createCustomDialog(Dictionary<string, string> texts, Dictionary<string, Action> actions, Dictionary<string, bool> drawModes, RectTransform rtImgIcon = null)
    {
        Canvas sceneCanvas = Common.GetActiveSceneCanvas();

        GameObject dialogObj = Instantiate((GameObject)Resources.Load("Prefabs/AlbumCommon/AlbumUnlockDialog"), sceneCanvas.transform, false);
        AlbumUnlockDialog dialog = dialogObj.GetComponent<AlbumUnlockDialog>();
        dialog.setText(texts["message"], texts["title"]);
        dialog.setButtonText(texts["eventButtonText"]);

        if (actions.ContainsKey("YesAction")) { dialog.setYesAction(actions["YesAction"]); }
        if (actions.ContainsKey("NoAction")) { dialog.setNoAction(actions["NoAction"]); }
        if (actions.ContainsKey("CloseSingleAction")) { dialog.setCloseSingleAction(actions["CloseSingleAction"]); }
        if (actions.ContainsKey("EventOpenAction")) { dialog.setEventOpenAction(actions["EventOpenAction"]); }

        if (drawModes.ContainsKey("DialogType")) { dialog.setDialogType(drawModes["DialogType"]); }
        if (drawModes.ContainsKey("EffectDrawMode")) { dialog.setEffectDrawMode(drawModes["EffectDrawMode"]); }
        // CanOpenAlbum is mapped onto the visibility of the Yes button.
        if (drawModes.ContainsKey("CanOpenAlbum")) { dialog.setYesButtonActive(drawModes["CanOpenAlbum"]); }
        if (drawModes.ContainsKey("AlbumOpenMode")) { dialog.setAlbumOpenMode(drawModes["AlbumOpenMode"]); }

        dialog.setStoryIcon(rtImgIcon.GetComponent<Image>());
    }

    //グループ別に文字列変換
    private string getGroupName(int groupNumber)
    {
        // Any number other than 1 to 4 returns this empty string.
        string groupName = string.Empty;
        switch (groupNumber)
        {
            case 1:
                groupName = "弟たち";
                break;
            case 2:
                groupName = "ゼミの先輩";
                break;
            case 3:
                groupName = "飲み会";
                break;
            case 4:
                groupName = "趣味友";
                break;
            default:
                break;
        }
        return groupName;
    }


}
