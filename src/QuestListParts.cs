/*
 * Drives one row of the quest list. Init stores the quest ID, and it must run before Start,
 * because Start reads questID to look the quest up through GameManager. Start then fills in the
 * title, the reward sprite and the reward count, wires up the reward button and calls SetState to
 * match the quest's state. Tapping the button in state 1 grants either a local item or a point
 * currency and moves the quest to state 2. It then posts a notification that the quest screen
 * listens for so it can rebuild its list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using Spine.Unity;
using UnityEngine.Events;
using SimpleJSON;

public class QuestListParts : MonoBehaviour
{
    private GameManager gameManager;

    [SerializeField]
    private Image _imgBase = null;

    [SerializeField]
    private Image _imgClear = null;

    [SerializeField]
    private Text _txtQuestTitle = null;

    [SerializeField]
    private Button _btnReward = null;

    [SerializeField]
    private Text _txtButton = null;

    [SerializeField]
    private Image _imgRewardItem = null;

    [SerializeField]
    private Text _txtRewardCount = null;

    [SerializeField]
    private Image _imgButtonDisable = null;

    /// <summary>
    /// Set by Init before Start runs; Start and OnClick use it for every GameManager lookup.
    /// </summary>
    public int questID;
    /// <summary>
    /// Cached quest record filled by Start; OnClick reads the reward fields from it.
    /// </summary>
    public JSONNode questInfo;

    SpriteAtlas _spriteAtlas = null;

    public void Init(int questID)
    {
        this.questID = questID;
    }

    void Start()
    {
        _spriteAtlas = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/commons");
        gameManager = GameManager.Instance;
        questInfo = gameManager.GetQuest(questID);
        _txtQuestTitle.text = (string)questInfo["Name"];

        int rewardItemID = (int)questInfo["RewardItemID"];
        string rewardItemName = string.Empty;

        // Maps the reward item ID to a sprite name in the commons atlas; any ID not listed here
        // falls through to the default sprite.
        switch (rewardItemID)
        {
            case (int)LocalGiftItemID.HPRecovery:
                rewardItemName = "image_item01_2";
                break;
            case (int)LocalGiftItemID.HintGlass:
                rewardItemName = "image_item02_2";
                break;
            case (int)LocalGiftItemID.Coin:
                rewardItemName = "image_item04_2";
                break;
            case (int)LocalGiftItemID.KeyItemGreen:
                rewardItemName = "image_keyitem1_02";
                break;
            case (int)LocalGiftItemID.KeyItemOrange:
                rewardItemName = "image_keyitem2_02";
                break;
            case (int)LocalGiftItemID.KeyItemBlue:
                rewardItemName = "image_keyitem3_02";
                break;
            case (int)LocalGiftItemID.KeyItemRed:
                rewardItemName = "image_keyitem4_02";
                break;
            case (int)LocalGiftItemID.Fever:
                rewardItemName = "image_item03_2";
                break;
            default:
                rewardItemName = "image_item05_2";
                break;
        }

        _imgRewardItem.sprite = _spriteAtlas.GetSprite(rewardItemName);

        // SetNativeSize resets the image to the sprite's pixel size, and the 0.6 x and y scale
        // then shrinks it from that size.
        _imgRewardItem.SetNativeSize();
        _imgRewardItem.transform.localScale = new Vector3(0.6f, 0.6f);
        // The count is read from the JSON as a string and shown as stored, so a count of 3
        // displays as "x 3".
        _txtRewardCount.text = "x " + (string)questInfo["RewardItemCount"];

        _btnReward.onClick.AddListener(() =>
        {
            OnClick();
        });
        
        SetState();
    }

    private void OnClick()
    {
        // Refuses the claim while point requests are not allowed or a connection is already in
        // progress. It plays the error sound, shows the connecting-error dialog on the active
        // scene's canvas and returns without changing the quest state.
        if (CallerelManager.Instance.CanPointRequest() == false || CallerelManager.Instance._isConnecting == true)
        {
            AudioManager.Instance.PlaySE("sounds/res/ng");
            GameObject _err =  CommonDialogCreator.CreateDialog("CallerelConnectingError", 0); 
            Instantiate(_err,Common.GetActiveSceneCanvas().transform);
            return;
        }

        AudioManager.Instance.PlaySE("sounds/ses/button00");
        
        // Only states 0 and 1 act; any other state just plays the button sound.
        switch (gameManager.GetQuestState(questID))
        {
            case 0:
                NotificationCenter.DefaultCenter.PostNotification(this, "ShowDialogRewardNotClear");
                break;
            case 1:
                // Disabling the button first means later taps cannot reach this branch while a
                // point grant is still waiting for its callback.
                _imgButtonDisable.gameObject.SetActive(true);
                _btnReward.interactable = false;

                var rewardItemID = (int)questInfo["RewardItemID"];
                int count = (int)questInfo["RewardItemCount"];

                // An item ID of 1 or more means a local item reward; any lower value means a point
                // reward, chosen by RewardPointID.
                if (rewardItemID >= 1)
                {
                    // The state is set to 2 before the notification because the quest screen
                    // rebuilds its list from GetQuestState, which places this quest in the
                    // achieved section.
                    gameManager.SetQuestState(questID, 2);
                    NotificationCenter.DefaultCenter.PostNotification(this, "ShowDialogRewardReceived");
                    gameManager.AddLocalGiftItem(rewardItemID, count);
                }
                else
                {
                    // RewardPointID 1 grants "dia" and any other value grants "ticket"; in both
                    // cases the state change and the notification wait for the grant's callback.
                    var rewardPointID = (int)questInfo["RewardPointID"];
                    if (rewardPointID == 1)
                    {
                        gameManager.AddFreePointCount(count,"dia", (int)CallerelManager.PointGiveReason.QUEST, 0, () =>
                        {
                            gameManager.SetQuestState(questID, 2);
                            NotificationCenter.DefaultCenter.PostNotification(this, "ShowDialogRewardReceived");
                            int diaCount = GameManager.Instance.GetPointCount("dia");
                            Debug.Log("ダイヤ受け取り後の数"+diaCount+" 数"+count);
                        });
                    }
                    else
                    {
                        gameManager.AddFreePointCount(count,"ticket", (int)CallerelManager.PointGiveReason.QUEST, 0, () =>
                        {
                            gameManager.SetQuestState(questID, 2);
                            NotificationCenter.DefaultCenter.PostNotification(this, "ShowDialogRewardReceived");
                            int ticketCount = GameManager.Instance.GetPointCount("ticket");
                            Debug.Log("チケット受け取り後の数"+ticketCount+" 数"+count);
                        });
                    }
                }
                break;
        }
    }

    /// <summary>
    /// State 0 shows the disabled overlay with an inactive button, 1 enables the button, and 2
    /// hides the button and shows the clear image; any other value leaves the prefab as it is.
    /// </summary>
    private void SetState()
    {
        switch (gameManager.GetQuestState(questID))
        {
            case 0:
                _imgButtonDisable.gameObject.SetActive(true);
                _btnReward.interactable = false;
                _imgClear.gameObject.SetActive(false);
                break;
            case 1:
                _imgButtonDisable.gameObject.SetActive(false);
                _btnReward.interactable = true;
                _imgClear.gameObject.SetActive(false);

                break;
            case 2:
                _imgButtonDisable.gameObject.SetActive(false);
                _btnReward.interactable = false;
                _btnReward.gameObject.SetActive(false);
                _imgClear.gameObject.SetActive(true);
                break;
        }
    }
}
