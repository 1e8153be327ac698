/*
 * Holds a list of buttons under one content transform, lets callers reach them by child name and
 * set a count label, and hides itself when closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TicketGachaListDialog : MonoBehaviour
{
    [SerializeField]
    private Transform _transContent;

    [SerializeField]
    private Button _btnClose;

    [SerializeField]
    private Text _txtItemCount;

    private void Awake()
    {
        _btnClose.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell", null);
            // Deactivates rather than destroys, so the same object and its list can be shown
            // again.
            gameObject.SetActive(false);
        });
    }

    public Transform GetItemParent()
    {
        return _transContent;
    }

    public Button GetListItem(int num)
    {
        // Looks up the child named by the number, e.g. 3 finds "3"; a missing child makes Find
        // return null and the GetComponent call throw.
        return _transContent.Find(num.ToString()).GetComponent<Button>();
    }

    public void SetItemCount(string txt)
    {
        _txtItemCount.text = txt;
    }
}
