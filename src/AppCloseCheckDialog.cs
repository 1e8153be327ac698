/*
 * Confirmation dialog shown before the app closes. Choosing yes schedules a set of local
 * notifications through GameManager and then quits. Choosing no plays a cancel sound, runs the
 * closing animation from the attached DialogEffectCommon, and then calls the optional close action
 * and destroys the dialog. Both button listeners are registered in Start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// シーン：AppCloseCheckDialog
/// </summary>
public class AppCloseCheckDialog : MonoBehaviour
{
    [SerializeField] Button _btnYes;
    [SerializeField] Button _btnNo;

    Action _action;

    // Start is called before the first frame update
    void Start()
    {
        /// はい
        _btnYes.onClick.AddListener(() =>
        {
            // Group notifications are scheduled for ids 1 to 4 and single notifications for ids 1
            // to 8, then the regular one; Application.Quit comes only after every scheduling call.
            GameManager.Instance.SetGroupLimeLocalNotification(1);
            GameManager.Instance.SetGroupLimeLocalNotification(2);
            GameManager.Instance.SetGroupLimeLocalNotification(3);
            GameManager.Instance.SetGroupLimeLocalNotification(4);

            GameManager.Instance.SetSingleLimeLocalNotification(1);
            GameManager.Instance.SetSingleLimeLocalNotification(2);
            GameManager.Instance.SetSingleLimeLocalNotification(3);
            GameManager.Instance.SetSingleLimeLocalNotification(4);
            GameManager.Instance.SetSingleLimeLocalNotification(5);
            GameManager.Instance.SetSingleLimeLocalNotification(6);
            GameManager.Instance.SetSingleLimeLocalNotification(7);
            GameManager.Instance.SetSingleLimeLocalNotification(8);

            GameManager.Instance.SetRegularlyLocalNotification();
            Application.Quit();
        });
        /// いいえ
        _btnNo.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            // The dialog's GameObject must carry a DialogEffectCommon component, because its
            // closing animation drives the rest of the no path.
            var effect = GetComponent<DialogEffectCommon>();
            effect.endAnimation(() =>
            {
                // The callback and the Destroy run inside the completion callback passed to
                // endAnimation, so the dialog stays visible until the animation finishes.
                if (_action != null)
                    _action();
                GameObject.Destroy(gameObject);
            });           
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setCloseAction(Action action)
    {
        // A null argument is ignored, so it keeps any action set earlier instead of clearing it.
        if (action != null)
            _action = action;
    }
}
