/*
 * Builds the still album screen. Awake clears placeholder children from the list content and wires
 * the back button and the two story buttons to scene changes. Start creates one AlbumStillParts
 * for each entry in the stills array of the infos/Still JSON resource. The scroll view is reset to
 * the top after building and again whenever it is re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;
using UniRx;
using UniRx.Triggers;

public class AlbumStillScene : MonoBehaviour
{
    private GameManager gameManager;
    [SerializeField] private Button _btnBack;
    [SerializeField] private Button _btnGroupStory;
    [SerializeField] private Button _btnSingleStory;
    [SerializeField] private ScrollRect _scrollView;
    [SerializeField] private GameObject content;

    void Awake()
    {
        foreach (Transform child in content.transform)
        {
            // This runs before Start adds entries, so it removes only the children placed at
            // design time.
            Destroy(child.gameObject);
        }
        gameManager = GameManager.Instance;
        _btnBack.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            MultiSceneManager.Instance.EmptySceneLoad("MyPageScene", 2, 1);
        });
        _btnGroupStory.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            MultiSceneManager.Instance.SceneMove("AlbumStoryScene", 1);
        });
        _btnSingleStory.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            MultiSceneManager.Instance.SceneMove("AlbumStoryScene", 2);
        });
    }

    // Use this for initialization
    void Start()
    {
        TextAsset jsonFile = Instantiate(Resources.Load("infos/Still")) as TextAsset;
        JSONNode obj = JSONNode.Parse(jsonFile.text);

        JSONArray stillArrayJSON = obj["stills"].AsArray;

        foreach (JSONNode stillInfo in stillArrayJSON)
        {
            Debug.Log("still ID:" + (string)stillInfo["ID"]);

            int stillNo = (int)stillInfo["ID"];
            var partsPrefab = AlbumStillPartsCreator.CreateParts(stillNo, stillInfo);

            // Entries are added in JSON array order, which becomes the list order.
            Instantiate(partsPrefab, content.transform);
        }

        // 1 is the top of a vertical scroll range and 0 the bottom.
        this._scrollView.verticalNormalizedPosition = 1;

        _scrollView.OnEnableAsObservable().Subscribe(_ =>
        {
            this._scrollView.verticalNormalizedPosition = 1;

        });
    }
}
