using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Talk list screen: the open talks, a tap opens one. The list param is as for HomeScene pages: 1 the
/// group talks, 2 the single talks, 0 keeps the current list. It holds the daily ad panel (TalkListAdParts).
/// </summary>
public class TalkListScene : MonoBehaviour
{
    [SerializeField]
    private GameObject _groupList;
    [SerializeField]
    private GameObject _singleList;
    [SerializeField]
    private Transform _adPartsParent;

    private TalkListAdParts _adParts;
    private int _list = 1;

    void Start()
    {
        NotificationAdd();
        if (_adParts == null)
        {
            SetListUpdate(0);
        }
    }

    void NotificationAdd()
    {
        // The day changing resets the ad panel's daily limit.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnServerTimeUpdated");
    }

    void OnServerTimeUpdated()
    {
        SetListUpdate(0);
    }

    /// <summary>
    /// Called by MultiSceneManager when the scene is shown again: observers are added again.
    /// </summary>
    public void OnEnabledMultiScene()
    {
        NotificationAdd();
    }

    public void SetListUpdate(int param)
    {
        if (param != 0)
        {
            _list = param;
        }
        _groupList.SetActive(_list != 2);
        _singleList.SetActive(_list == 2);
        for (int id = 1; id <= 8; id++)
        {
            SetRow(_singleList.transform, false, id);
            if (id <= 4) SetRow(_groupList.transform, true, id);
        }

        // The panel is made again so it shows the current fragment count and daily limit.
        if (_adParts != null)
        {
            Destroy(_adParts.gameObject);
        }
        GameObject obj = Instantiate(TalkListAdPartsCreator.CreateParts(), _adPartsParent);
        _adParts = obj.GetComponent<TalkListAdParts>();
    }

    // A row for each open talk (a group once its prologue is read): its name; a tap opens the talk.
    void SetRow(Transform list, bool group, int id)
    {
        GameManager gm = GameManager.Instance;
        Button row = list.Find((group ? "btnGroup" : "btnChara") + id).GetComponent<Button>();
        row.gameObject.SetActive(group ? gm.IsGroupOpen(id) && gm.IsReadScenario("prologue", id - 1) : gm.IsSingleCharacterOpen(id));
        row.transform.Find("txtName").GetComponent<Text>().text = (string)(group ? gm.GetGroup(id) : gm.GetCharacter(id))["Name"];
        row.onClick.RemoveAllListeners();
        row.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/tap");
            MultiSceneManager.Instance.SceneMove(group ? "TalkScene_Group" : "TalkScene_Single", id);
        });
    }
}
