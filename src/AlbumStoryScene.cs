/*
 * Builds the album's story list screen, showing either a group list of four entries or a
 * single-character list of eight, depending on Param.type. Each time the scene is enabled through
 * OnEnableScene, both list containers are cleared and the mode is read again, preferring a "param"
 * value passed with the scene move. NotExistsResources then checks which sprite atlases for
 * unlocked content are missing from the cache. When none are missing, SetAlbumStoryList fills the
 * list at once; otherwise control is handed to the downloading scene with the missing file IDs.
 * Notifications named after the two toggle methods show or hide the list parts in place.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;

public class AlbumStoryScene : MonoBehaviour
{

    private GameManager gameManager;
    [SerializeField]
    private Button _btnBack;
    [SerializeField]
    private Button _btnGroupStory;
    [SerializeField]
    private Button _btnSingleStory;
    [SerializeField]
    private Button _btnStill;
    [SerializeField]
    private GameObject content;
    [SerializeField]
    private GameObject _contentSingle;
    [SerializeField]
    private GameObject _scrollViewGroup;
    [SerializeField]
    private GameObject _scrollViewSingle;

    /// <summary>
    /// Height of the empty spacer placed before each list part, giving 15 units of vertical gap.
    /// </summary>
    private float _partsMarginY = 15;

    public Parameter Param = null;

    // Use this for initialization
    void Awake()
    {
        // Falls back to the group list (type 1) when no Parameter was set before Awake, so
        // SetAlbumStoryList always has a mode to read.
        if(Param == null)
        {
            Param = new Parameter();
            Param.type = 1;
        }
        gameManager = GameManager.Instance;

        _btnBack.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            MultiSceneManager.Instance.EmptySceneLoad("MyPageScene");
        });
        _btnStill.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            MultiSceneManager.Instance.SceneMove("AlbumStillScene");
        });
        _btnGroupStory.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            // The group and single buttons reopen this same scene with mode 1 or 2, which
            // OnEnableScene later reads back from SceneMoveParams.
            MultiSceneManager.Instance.SceneMove("AlbumStoryScene",1);
        });
        _btnSingleStory.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            MultiSceneManager.Instance.SceneMove("AlbumStoryScene", 2);

        });
        // Observers are added here and again in every OnEnableScene call.
        NotificationAdd();
    }
    private void NotificationAdd()
    {
        NotificationCenter.DefaultCenter.AddObserver(this, "AlbumGroupStoryToggle");
        NotificationCenter.DefaultCenter.AddObserver(this, "AlbumSingleStoryToggle");
    }
    public void OnEnableScene(int param)
    {
        // Clears both lists before the resource check, so a scene that goes on to the downloading
        // step is left empty rather than showing stale parts.
        foreach (Transform child in content.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in _contentSingle.transform)
        {
            Destroy(child.gameObject);
        }
        NotificationAdd();
        Debug.LogWarning("AlbumStoryScene.OnEnableScene" + param);
        Param.type = param;
        Hashtable parameter = MultiSceneManager.Instance.parameter;

        // A "param" passed with a scene move overrides the value given to this method. For
        // example, OnEnableScene(1) after the single button was pressed ends with type 2.
        if (parameter.Contains("SceneMoveParams"))
        {
            Hashtable sceneMoveParams = (Hashtable)parameter["SceneMoveParams"];
            Param.type = (int)sceneMoveParams["param"];
        }
        int[] rebuildResourceList = NotExistsResources();
        if (rebuildResourceList.Length == 0)
        {
            //リソースが全て存在
            SetAlbumStoryList();
        }
        else
        {
            Debug.Log("ローディングシーンへ移動 : " + rebuildResourceList.Length);
            bool isOffUserInput = false;
            bool isOffMessageWindow = false;
            // Hands over all missing atlas IDs together with this scene's name, with the two flags
            // set to false.
            MultiSceneManager.Instance.DownloadingScene("AlbumStoryScene", 1, isOffUserInput, isOffMessageWindow, rebuildResourceList);
        }
    }
    private void SetAlbumStoryList()
    {
        // Only type 1 builds the group list; any other value, such as 2 or 0, builds the single
        // list.
        if (Param.type == 1)
        {

            foreach (Transform child in content.transform)
            {
                Destroy(child.gameObject);
            }
            // Unity's Destroy takes effect at the end of the frame, so this count can still
            // include the children destroyed just above.
            int count = content.transform.GetChildCount();
            Debug.Log("childCount" + count);
            for (int i = 1; i <= 4; i++)
            {
                GameObject objCell = new GameObject();
                var props = objCell.AddComponent<RectTransform>();
                props.sizeDelta = new Vector2(50, _partsMarginY);
                // A clone of the spacer is placed under the container before each part, so the
                // children alternate spacer, part, spacer, part.
                Instantiate(objCell, content.transform);
                GameObject objParts = AlbumStoryGroupPartsCreator.CreateParts(i);
                // Passing false keeps the part's own local layout instead of keeping its world
                // position under the new parent.
                objParts.transform.SetParent(content.transform, false);
            }
            // Shows only the active list and hides the button for the current mode, leaving the
            // button that switches to the other mode.
            _scrollViewGroup.gameObject.SetActive(true);
            _scrollViewSingle.gameObject.SetActive(false);
            _btnGroupStory.gameObject.SetActive(false);
            _btnSingleStory.gameObject.SetActive(true);
            // Scrolls back to the top, since 1 is the top of a vertical ScrollRect.
            _scrollViewGroup.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        }
        else
        {
            foreach (Transform child in _contentSingle.transform)
            {
                Destroy(child.gameObject);
            }
            for (int i = 1; i <= 8; i++)
            {
                GameObject objCell = new GameObject();
                var props = objCell.AddComponent<RectTransform>();
                props.sizeDelta = new Vector2(50, _partsMarginY);
                // Same spacer-then-part pattern as the group list, repeated eight times.
                Instantiate(objCell, _contentSingle.transform);
                GameObject objParts = AlbumStorySinglePartsCreator.CreateParts(i);
                objParts.transform.SetParent(_contentSingle.transform, false);
            }
            _scrollViewGroup.gameObject.SetActive(false);
            _scrollViewSingle.gameObject.SetActive(true);
            _scrollViewSingle.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
            _btnGroupStory.gameObject.SetActive(true);
            _btnSingleStory.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Gathers the IDs of uncached sprite atlases needed by unlocked content. Because the IDs are
    /// used as JSON keys, an ID found by several checks appears only once in the result.
    /// </summary>
    private int[] NotExistsResources()
    {
        JSONObject needDownloadList = new JSONObject();
        JSONObject rebuildResourceList = new JSONObject();
        //シングルキャラのギャラリー
        for (int i = 1;i <= gameManager.characterInfos.Count;i++)
        {
            //キャラ階段が開いていたら
            bool isOpen = gameManager.IsSingleCharacterOpen(i);
            // Character i's gallery is read from atlas "character" + i. For i = 3, the three
            // checks below look at character3, character103 and character113.
            if (isOpen)
            {
                //スティルを取得
                int ret = FileManager.Instance.GetNotExistsCacheFileIDOfSpriteAtlas("SpriteAtlas/character" + i.ToString());
                Debug.Log(i.ToString() + "のCheck" + ret.ToString());
                // Only a result of 1 or more is treated as a missing file ID; 0 or below means
                // nothing needs fetching.
                if (ret >= 1)
                {
                    //無いやつをハッシュにぶち込む
                    rebuildResourceList.Add(ret.ToString(), new JSONNumber(ret));
                }
            }
            //エンディングロットが解放されていたら
            //ちなみにエンディングロットは2が期待値
            bool isEnding = gameManager.IsSingleCharacterEndingRoot(i, (int)SingleLimeEnding.HappyEnd);
            // The ending atlas uses an offset of 100, so character 5's happy-end still is in
            // character105.
            if (isEnding)
            {
                //エンディングスティルを取得
                int ret = FileManager.Instance.GetNotExistsCacheFileIDOfSpriteAtlas("SpriteAtlas/character" + (100 + i).ToString());
                Debug.Log((100 + i).ToString() + "のCheck" + ret.ToString());
                if (ret >= 1)
                {
                    //無いやつをハッシュにぶち込む
                    rebuildResourceList.Add(ret.ToString(), new JSONNumber(ret));
                }
            }
            //キャラクソが持ってたら
            bool haveOld = gameManager.HaveGacha(i, 1);
            // Possession checked with argument 1 maps to the atlas at offset 110.
            if (haveOld)
            {
                //书き下ろしギャラリー
                int ret = FileManager.Instance.GetNotExistsCacheFileIDOfSpriteAtlas("SpriteAtlas/character" + (110 + i).ToString());
                Debug.Log((110 + i).ToString() + "のCheck" + ret.ToString());
                if (ret >= 1)
                {
                    //無いやつをハッシュにぶち込む
                    rebuildResourceList.Add(ret.ToString(), new JSONNumber(ret));
                }
            }
        }
        //グループギャラリー
        for (int i = 1; i <= gameManager.groupInfos.Count; i++)
        {
            //開いていたら
            bool isOpen = gameManager.IsGroupOpen(i);
            // An open group needs the atlases of both of its members, read from its "character1"
            // and "character2" fields.
            if (isOpen)
            {
                JSONNode groupData = gameManager.GetGroup(i);
                //キャラクター2人の画像を取得
                int ret = 0;
                int c1 = (int)groupData["character1"];
                int c2 = (int)groupData["character2"];

                ret = FileManager.Instance.GetNotExistsCacheFileIDOfSpriteAtlas("SpriteAtlas/character" + c1.ToString());
                if (ret >= 1)
                {
                    //キャラ1が無いやつをハッシュにぶち込む
                    rebuildResourceList.Add(ret.ToString(), new JSONNumber(ret));
                }

                // When both members share an atlas ID, the second Add writes to the same key, so
                // the ID is still listed once.
                ret = FileManager.Instance.GetNotExistsCacheFileIDOfSpriteAtlas("SpriteAtlas/character" + c2.ToString());
                if (ret >= 1)
                {
                    //キャラ2が無いやつをハッシュにぶち込む
                    rebuildResourceList.Add(ret.ToString(), new JSONNumber(ret));
                }
            }
        }
        // Converts the keys back to ints in the order the object gives them. An empty result tells
        // OnEnableScene that every resource is cached.
        int[] rebuildList = new int[rebuildResourceList.Count];
        int i2 = 0;
        foreach (JSONNode curkey in rebuildResourceList.Keys)
        {
            Debug.Log("ダウンロードすべきファイルはこちら" + (string)curkey);
            rebuildList[i2] = (int)curkey;
            i2++;
        }
        return rebuildList;
    }

    void Start()
    {
        Debug.LogWarning("AlbumStorySceneのStart");
    }
    /// <summary>
    /// Reached through the "AlbumGroupStoryToggle" notification added in NotificationAdd.
    /// </summary>
    private void AlbumGroupStoryToggle()
    {
        Debug.Log("AlbumGroupStoryToggle");
        foreach (Transform child in content.transform)
        {
            Debug.Log("オブジェクトネーム" + child.name);
            // Only the instantiated group parts match this name, so the spacer cells are never
            // hidden. Every matching part flips its own visibility on each call.
            if (child.name.Equals("AlbumStoryGroupParts(Clone)"))
            {
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.SetActive(false);
                }
                else
                {
                    child.gameObject.SetActive(true);
                }
            }
        }
    }
    private void AlbumSingleStoryToggle()
    {
        Debug.Log("AlbumSingleStoryToggle");

        // This toggle walks the single list content, where the single parts are placed.
        foreach (Transform child in _contentSingle.transform)
        {
            Debug.Log("オブジェクトネーム" + child.name);
            // Matches the clone name of the single parts, so spacers keep their space while parts
            // are shown or hidden.
            if (child.name.Equals("AlbumStorySingleParts(Clone)"))
            {
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.SetActive(false);
                }
                else
                {
                    child.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Holds the list mode: 1 for the group list, any other value for the single list.
    /// </summary>
    public class Parameter
    {
        public int type = 1;
    }
}
