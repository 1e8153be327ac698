using UnityEngine;

/// <summary>
/// Talk list screen. The list param is as for HomeScene pages: 1 the group talks, 2 the single
/// talks, 0 keeps the current list. It holds the daily ad panel (TalkListAdParts).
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

        // The panel is made again so it shows the current fragment count and daily limit.
        if (_adParts != null)
        {
            Destroy(_adParts.gameObject);
        }
        GameObject obj = Instantiate(TalkListAdPartsCreator.CreateParts(), _adPartsParent);
        _adParts = obj.GetComponent<TalkListAdParts>();
    }
}
