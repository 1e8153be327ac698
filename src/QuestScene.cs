/*
 * Builds and refreshes the quest list screen. Start registers for the two notifications that
 * QuestListParts posts, runs GameManager's quest clear check and builds the list with CreateList.
 * The list is a header, rows for quests in state 0 or 1, a second header, then rows for quests in
 * state 2. ShowDialogRewardReceived, and each re-enable after Start, empties Content and calls
 * CreateList again, so the sections follow the latest quest states.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using Spine.Unity;
using UnityEngine.Events;
using SimpleJSON;
using UniRx;
using UniRx.Triggers;

public class QuestScene : MonoBehaviour
{
    GameManager gameManager = null;

    [SerializeField]
    private Canvas canvas = null;

	[SerializeField]
	private ScrollRect ScrollRect = null;

    [SerializeField]
    private GameObject Content = null;

	[SerializeField]
	private Button _btnBack = null;

    [SerializeField]
    private Image MessageDialog = null;
    [SerializeField]
    private Text _txtMessage = null;
    [SerializeField]
    private Button _btnMessageDialog = null;

	SpriteAtlas _spriteAtlas = null;

    static UnityAction _unityAction;

    /// <summary>
    /// Removes any children already placed under Content in the scene before Start builds the first
    /// list.
    /// </summary>
    private void Awake()
    {
        foreach (Transform item in Content.transform) {
            Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Shares its name with the notification QuestListParts posts after a claim; it empties Content
    /// and rebuilds so the claimed quest moves to the achieved section.
    /// </summary>
    public void ShowDialogRewardReceived()
    {
        foreach (Transform item in Content.transform) {
            Destroy(item.gameObject);
        }

        CreateList();
    }

    /// <summary>
    /// Shares its name with the notification posted when the button of a quest in state 0 is
    /// tapped; it does nothing.
    /// </summary>
    public void ShowDialogRewardNotClear()
    {
    }

    private void CreateList()
    {
        {
            GameObject questObj = new GameObject();
            questObj.AddComponent<Image>().sprite = _spriteAtlas.GetSprite("list_title");
            questObj.GetComponent<Image>().SetNativeSize();
            questObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 1);

            GameObject questText = new GameObject();
            questText.AddComponent<Text>().text = "未達成のクエスト";
            var font = Resources.Load<Font>("Fonts/hiragino_maru_go_stdn_w6");
            questText.GetComponent<Text>().font = font;
            questText.GetComponent<Text>().fontSize = 18;
            questText.GetComponent<Text>().color = new Color(0, 0, 0);
            questText.GetComponent<Text>().alignment = TextAnchor.MiddleLeft;
            questText.GetComponent<RectTransform>().localPosition = new Vector3(-142, 0);
			// The width is taken from preferredWidth after the font and size are set, so the label
			// box fits the text at 18 points and is 40 high.
			questText.GetComponent<RectTransform>().sizeDelta = new Vector2(questText.GetComponent<Text>().preferredWidth, 40);
            Instantiate(questText, questObj.transform);

            Instantiate(questObj, Content.transform);
        }

        // Walks questInfos in order and adds a row for each quest in state 0 or 1. CreateParts
        // returns the prefab, and Instantiate creates the actual row under Content.
        foreach (JSONNode item in gameManager.questInfos)
        {
            var state = gameManager.GetQuestState(item["ID"]);
            if (state == 0 || state == 1)
            {
                Instantiate(QuestListPartsCreator.CreateParts(item["ID"]), Content.transform);
            }
        }

        {
            GameObject questObj = new GameObject();
            questObj.AddComponent<Image>().sprite = _spriteAtlas.GetSprite("list_title");
            questObj.GetComponent<Image>().SetNativeSize();
            questObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 1);

            GameObject questText = new GameObject();
            questText.AddComponent<Text>().text = "達成済みのクエスト";
            var font = Resources.Load<Font>("Fonts/hiragino_maru_go_stdn_w6");
            questText.GetComponent<Text>().font = font;
            questText.GetComponent<Text>().fontSize = 18;
            questText.GetComponent<Text>().color = new Color(0, 0, 0);
            questText.GetComponent<Text>().alignment = TextAnchor.MiddleLeft;
            questText.GetComponent<RectTransform>().localPosition = new Vector3(-120, 0);
			questText.GetComponent<RectTransform>().sizeDelta = new Vector2(questText.GetComponent<Text>().preferredWidth, 40);
            Instantiate(questText, questObj.transform);

            Instantiate(questObj, Content.transform);
        }
        // A second pass over the same list for quests in state 2; quests in any other state get no
        // row in either section.
        foreach (JSONNode item in gameManager.questInfos)
        {
            var state = gameManager.GetQuestState(item["ID"]);
            if (state == 2)
            {
                Instantiate(QuestListPartsCreator.CreateParts(item["ID"]), Content.transform);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // Registers this object for the two notification names that match the public methods
        // above.
        NotificationCenter.DefaultCenter.AddObserver(this, "ShowDialogRewardReceived");
        NotificationCenter.DefaultCenter.AddObserver(this, "ShowDialogRewardNotClear");

        gameManager = GameManager.Instance;
        _spriteAtlas = FileManager.Instance.GetSpriteAtlas ("SpriteAtlas/commons");

        // The clear check runs before the first CreateList, and again on each re-enable, ahead of
        // every GetQuestState read used to build the list.
        gameManager.QuestClearCheck();

        _btnBack.onClick.AddListener(() =>
        {
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			MultiSceneManager.Instance.SceneMove("MyPageScene");
        });

        _btnMessageDialog.onClick.AddListener(() =>
        {
			AudioManager.Instance.PlaySE("sounds/ses/button00");
            MessageDialog.gameObject.SetActive(false);
        });

        CreateList();

        // This is subscribed inside Start, so the first enable has already passed; each later
        // enable reruns the clear check and rebuilds the list from scratch.
        this.OnEnableAsObservable().Subscribe(_ =>
        {
            gameManager.QuestClearCheck();

            foreach (Transform item in Content.transform) {
                Destroy(item.gameObject);
            }

            CreateList();
		});
    }
}
