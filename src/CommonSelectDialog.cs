/*
 * A yes/no or single-button confirmation dialog where every button plays a sound, runs the end
 * animation of _dialogEffext and then destroys the dialog. Callers replace a button's behaviour
 * through the set…Action methods. These mark a flag so that Start skips attaching its default
 * close listener for that button, while the × button always gets the default. setDialogType and
 * setAllButtonOff only toggle which buttons are visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CommonSelectDialog : MonoBehaviour
{
    [SerializeField] protected Button _btnClose;
    [SerializeField] protected Button _btnYes;
    [SerializeField] protected Button _btnNo;
    [SerializeField] protected Button _btnCloseSingle;
    [SerializeField] Text _txtTitle;
    [SerializeField] Text _txtMessage;
    [SerializeField] protected DialogEffectCommon _dialogEffext = null;
    [SerializeField] Text _txtYesButton;
    [SerializeField] Text _txtNoButton;
    [SerializeField] Text _txtCloseSingleButton;
    private bool _DialogType;
    protected bool _yesActionSet;
    private bool _noActionSet;
    private bool _closeSingleActionSet;
    [SerializeField] RectTransform _rtDialog = null;

    // Use this for initialization
    protected void Start()
    {
        // Start runs later than code that calls the setters right after Instantiate. By then these
        // flags are already set, so the caller's listener stays the only one.
        if (!_yesActionSet) _btnYes.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/button00", null);
            _dialogEffext.endAnimation(() => {
            Destroy(gameObject);
            });
        });

        if (!_noActionSet) _btnNo.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell", null);
            _dialogEffext.endAnimation(() => {
            Destroy(gameObject);
            });
        });

        // The × button has no flag and is never replaced, so it always closes without running a
        // caller's action.
        _btnClose.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell", null);
            _dialogEffext.endAnimation(() => {
                Destroy(gameObject);
            });
        });

        if (!_closeSingleActionSet) _btnCloseSingle.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/button00", null);
            _dialogEffext.endAnimation(() => {
            Destroy(gameObject);
            });
        });
    }

    // Update is called once per frame
    void Update()
    {

    }



    /// <summary>
    /// Removing all listeners first keeps the default close from also being attached; if Start runs
    /// after this call, it skips adding the default close listener.
    /// </summary>
    public virtual void setYesAction(Action action)
    {
        //ボタン消去
        _btnYes.onClick.RemoveAllListeners();
        _yesActionSet = true;
        //ボタンセット
        _btnYes.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/button00", null);
            _dialogEffext.endAnimation(() => {
                if (action != null) action();
                Destroy(gameObject);
            });
        });
    }
    /// <summary>
    /// As with the Yes button, the action runs inside the end-animation callback, after the fade
    /// and before Destroy; a null action only closes.
    /// </summary>
    public virtual void setNoAction(Action action)
    {
        //ボタン消去
        _btnNo.onClick.RemoveAllListeners();
        _noActionSet = true;
        //ボタンセット
        _btnNo.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell", null);
            _dialogEffext.endAnimation(() => {
                if (action != null) action();
                Destroy(gameObject);
            });
        });
    }
    /// <summary>
    /// Same pattern for the single close button, with the confirm sound rather than the cancel one.
    /// </summary>
    public virtual void setCloseSingleAction(Action action)
    {
        //ボタン消去
        _btnCloseSingle.onClick.RemoveAllListeners();
        _closeSingleActionSet = true;
        //ボタンセット
        _btnCloseSingle.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/button00", null);
            _dialogEffext.endAnimation(() => {
                if (action != null) action();
                Destroy(gameObject);
            });
        });
    }
    //ボタンのテキストセット
    public void setYesButtonText(String text)
    {
        _txtYesButton.text = text;
    }
    public void setNoButtonText(String text)
    {
        _txtNoButton.text = text;
    }
    public void setCloseSingleButtonText(String text)
    {
        _txtCloseSingleButton.text = text;
    }
    //インプットするだけ
    public void setText(string message, String title = "")
    {
        //登録
        _txtMessage.text = message;
        _txtTitle.text = title;
        Debug.Log("セット：" + message +" "+title);

    }
    //どっちかのケースを使う
    public virtual void setDialogType(bool type) //falseの場合はYesNo　true場合はcloseSingle　つまりYes/noはフォルト
    {
        //yesNoの場合
        _btnYes.gameObject.SetActive(!type);
        // Yes and No always share visibility, and the single close button is shown exactly when
        // they are hidden.
        _btnNo.gameObject.SetActive(!type);
        //closeSingleの場合
        _btnCloseSingle.gameObject.SetActive(type);
    }
    //全部のボタンを使わない
    public void setAllButtonOff()
    {
        //全部
        _btnYes.gameObject.SetActive(false);
        // Only the three choice buttons are hidden; the × close button keeps its state.
        _btnNo.gameObject.SetActive(false);
        _btnCloseSingle.gameObject.SetActive(false);
    }
}
