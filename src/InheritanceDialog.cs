/*
 * Runs a data-transfer dialog that starts on a choice screen and leads to a send flow or a receive
 * flow, each a GameObject panel that is switched on or off. Button handlers validate the input and
 * start requests on CallerelManager. Start registers for NotificationCenter messages named like
 * the private handlers below, which switch panels or show alerts. _isConnecting is set while a
 * request is outstanding and cleared by that request's completion callback. Reset puts up the
 * choice panel before startAnimation plays the entry motion.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using DG.Tweening;

public class InheritanceDialog : MonoBehaviour
{
    [SerializeField] private Button _btnClose;
    [SerializeField] private GameObject _choices;
    [SerializeField] private Button _btnChoiceSend;
    [SerializeField] private Button _btnChoiceReceive;
    [SerializeField] private GameObject _sends;
    [SerializeField] private InputField _inputField;
    [SerializeField] private Button _btnSend;
    [SerializeField] private Text _txtSendAlert;
    [SerializeField] private Text _txtUesrID;
    [SerializeField] private GameObject _sendComplete;
    [SerializeField] private Text _txtClientUserId;
    [SerializeField] private Text _txtClientPassword;
    [SerializeField] private GameObject _sendFailed;
    [SerializeField] private Button _btnSendFailedRetry;
    [SerializeField] private GameObject _receives;
    [SerializeField] private InputField _inputFieldUserId;
    [SerializeField] private InputField _inputFieldPassword;
    [SerializeField] private Button _btnReceive;
    [SerializeField] private Text _txtReceiveAlert;
    [SerializeField] private Text _txtReceiveErrorConnect;
    [SerializeField] private GameObject _receiveErrorSameUser;
    [SerializeField] private GameObject _receiveComplete;
    [SerializeField] private RectTransform _rtDialog;

    /// <summary>
    /// Stays true from the moment a request is issued until its completion callback runs. While it
    /// is set, the close button is ignored and OnSend refuses to start another request.
    /// </summary>
    private bool _isConnecting = false;

    void Start()
    {
        // 所持データ確認
        GameManager.Instance.CheckInheritance();

        // 送信
        NotificationCenter.DefaultCenter.AddObserver(this, "AddInheritance");
        // ErrorConnect serves both flows, and its handler tells them apart by whether the send
        // panel is active.
        NotificationCenter.DefaultCenter.AddObserver(this, "ErrorInheritance");
        NotificationCenter.DefaultCenter.AddObserver(this, "ErrorConnect");

        // 受信
        NotificationCenter.DefaultCenter.AddObserver(this, "ReceiveInheritanceData");
        // Receiving a transfer from the same user gets its own panel rather than an inline alert.
        NotificationCenter.DefaultCenter.AddObserver(this, "ReceiveErrorSameUser");
        NotificationCenter.DefaultCenter.AddObserver(this, "ErrorCodeMissing");
        NotificationCenter.DefaultCenter.AddObserver(this, "ErrorUserMissing");

        // 表示を設定
        _txtUesrID.text = "ユーザーID:" + CallerelManager.Instance.GetUserKey();

        // Every panel change first calls endAnimation, which only disables interaction and then
        // runs the action at once. The panel swap and the restarted entry animation therefore
        // happen in the same frame.
        _btnChoiceSend.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            endAnimation(() => {
                _choices.SetActive(false);
                _sends.SetActive(true);
                startAnimation();
            });
        });

        _btnChoiceReceive.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            endAnimation(() => {
                _choices.SetActive(false);
                _receives.SetActive(true);
                startAnimation();
            });
        });

        // There is no sound here because OnSend plays the success or failure sound after
        // validating. startAnimation also runs when validation fails, so the send panel slides in
        // again with its alert showing.
        _btnSend.onClick.AddListener(() =>
        {
            endAnimation(() => {
                this.OnSend();
                startAnimation();
            });
        });

        _btnSendFailedRetry.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            endAnimation(() => {
                _sends.SetActive(true);
                _sendFailed.SetActive(false);
                startAnimation();
            });
        });

        // Does nothing while _isConnecting is true. Once the receive-complete panel is showing,
        // closing loads TitleScene instead of destroying the dialog.
        _btnClose.onClick.AddListener(() =>
        {
            if (!_isConnecting)
            {
                AudioManager.Instance.PlaySE("sounds/ses/cancell");

                if (_receiveComplete.activeSelf)
                {
                    Debug.Log("シーン移動");
                    SceneManager.LoadScene("TitleScene");
                }
                else
                {
                    Debug.Log("ダイアログを非表示");
                    endAnimation(() =>
                    {
                        Destroy(gameObject);
                    });
                }
            }
        });

        _btnReceive.onClick.AddListener(() =>
        {
            endAnimation(() => {
                this.OnReceiveRequest();
                startAnimation();
            });
        });

        // The panels must be in the choice state before the first entry animation plays.
        Reset();

        startAnimation();
    }

    /// <summary>
    /// Handles a successful send by showing the current user key and the stored password on the
    /// completion panel. The password is kept encrypted in PlayerPrefs and decrypted with the
    /// manager's AES IV and key before display.
    /// </summary>
    private void AddInheritance()
    {
        Debug.Log(string.Format("AddInheritance"));

        var userKey = CallerelManager.Instance.GetUserKey();
        var password = PlayerPrefs.GetString("callerel_2ic8184hdn", string.Empty);
        password = AESCryption.Decrypt(password, CallerelManager.AES_IV, CallerelManager.AES_Key);

        _txtClientUserId.text = userKey;
        _txtClientPassword.text = password;

        _sends.SetActive(false);
        _sendComplete.SetActive(true);
    }

    /// <summary>
    /// Replaces the send panel with the failed panel, whose retry button brings the send panel
    /// back.
    /// </summary>
    private void ErrorInheritance()
    {
        Debug.Log(string.Format("ErrorInheritance"));

        _sends.SetActive(false);
        _sendFailed.SetActive(true);
    }

    private void ErrorConnect()
    {
        Debug.Log(string.Format("ErrorConnect"));

        // 送信
        if (_sends.activeSelf)
        {
            _sends.SetActive(false);
            _sendFailed.SetActive(true);
        }
        // 受信
        else
        {
            // On the receive side only an inline error text appears, and the receive panel stays
            // up so the input can be corrected and submitted again.
            _txtReceiveErrorConnect.gameObject.SetActive(true);
        }
    }

    private void ReceiveErrorSameUser()
    {
        Debug.Log(string.Format("同一ユーザー　引き継ぎできません"));

        _receives.SetActive(false);
        _receiveErrorSameUser.SetActive(true);
    }

    /// <summary>
    /// Reads the received user key and encrypted password from PlayerPrefs, decrypts the password,
    /// and sends a completion request with both values. The complete panel appears immediately,
    /// before that request returns. _isConnecting stays true until the callback runs, which keeps
    /// the close button inert until then.
    /// </summary>
    private void ReceiveInheritanceData()
    {
        var userKey = PlayerPrefs.GetString("client_receive_user", string.Empty);
        var password = PlayerPrefs.GetString("client_receive_password", string.Empty);
        password = AESCryption.Decrypt(password, CallerelManager.AES_IV, CallerelManager.AES_Key);

        Debug.Log(string.Format("ReceiveInheritanceData u:{0}", userKey));

        _isConnecting = true;
        CallerelManager.Instance.SendCompleteRequest(
            () =>
         {
             _isConnecting = false;
               GameManager.Instance.postCheckEnabled = true;
         
         },true, userKey, password);

        _receives.SetActive(false);
        _receiveComplete.SetActive(true);
    }

    /// <summary>
    /// Shows the same alert text as ErrorUserMissing.
    /// </summary>
    private void ErrorCodeMissing()
    {
        Debug.Log(string.Format("ErrorCodeMissing"));

        _txtReceiveAlert.gameObject.SetActive(true);
    }

    private void ErrorUserMissing()
    {
        Debug.Log(string.Format("ErrorUserMissing"));

        _txtReceiveAlert.gameObject.SetActive(true);
    }

    /// <summary>
    /// Both inputs must pass Common.IsEiSuuji, and the code must also be at least one character
    /// long. The user key gets no length check here.
    /// </summary>
    private void OnReceiveRequest()
    {
        var code = _inputFieldPassword.text;
        var userKey = _inputFieldUserId.text;

        var codeAlnum = Common.IsEiSuuji(code);
        var userKeySnum = Common.IsEiSuuji(userKey);

        // 引き継ぎコード
        var isCodeOk = codeAlnum && code.Length >= 1;

        if (isCodeOk && userKeySnum)
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
      
                // postCheckEnabled is turned off while the request is outstanding, and the
                // completion callback turns it back on.
                GameManager.Instance.postCheckEnabled = false;
            

            // Clears any connection error left over from an earlier attempt.
            _txtReceiveErrorConnect.gameObject.SetActive(false);

            _isConnecting = true;
            CallerelManager.Instance.SendReceiveRequest(
                () =>
                {
                    _isConnecting = false;
                    GameManager.Instance.postCheckEnabled = true;

                }, true, userKey, code);
        }
        else
        {
            AudioManager.Instance.PlaySE("sounds/ses/ng");
            _txtReceiveAlert.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns early while a request is outstanding. A user key is accepted when IsEiSuuji accepts
    /// it and its length is between 5 and 12 inclusive. For example, "abcde" (5 characters) passes
    /// the length check, while "abcd" (4) and any 13-character key fail.
    /// </summary>
    private void OnSend()
    {
        if (_isConnecting)
        {
            Debug.Log(string.Format("通信中"));
            return;
        }

        var userKey = _inputField.text;
        var userKeyAlnum = Common.IsEiSuuji(userKey);
        var userKeyLen = userKey.Length;

        var isUserKey = userKeyAlnum && userKeyLen <= 12 && userKeyLen >= 5;

        if (isUserKey)
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");

            _txtSendAlert.gameObject.SetActive(false);

            _isConnecting = true;
            CallerelManager.Instance.SendSaveData(
                () =>
                {
                    _isConnecting = false;

                }, true, userKey);
        }
        else
        {
            AudioManager.Instance.PlaySE("sounds/ses/ng");
            _txtSendAlert.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Empties the three input fields and clears _isConnecting. It shows the choice panel, hides
    /// the send, send-complete, send-failed, receive and receive-complete panels, and hides both
    /// alert texts.
    /// </summary>
    public void Reset()
    {
        _inputField.text = string.Empty;
        _inputFieldUserId.text = string.Empty;
        _inputFieldPassword.text = string.Empty;
        _isConnecting = false;
        _choices.SetActive(true);
        _sends.SetActive(false);
        _sendComplete.SetActive(false);
        _sendFailed.SetActive(false);
        _receives.SetActive(false);
        _receiveComplete.SetActive(false);
        _txtSendAlert.gameObject.SetActive(false);
        _txtReceiveAlert.gameObject.SetActive(false);
    }

    #region Animation

    /// <summary>
    /// Fades the root Image to an opaque dark gray (72/255, about 0.28 per channel) over 0.25
    /// seconds. It then moves the dialog from below the canvas up to y 0 with an OutCirc ease. The
    /// CanvasGroup fades to full opacity, but interaction is re-enabled immediately rather than
    /// when the tween ends.
    /// </summary>
    void startAnimation()
    {
        var gray = 72.0f / 255.0f;
        var duration = 0.25f;

        var image = GetComponent<Image>();
        image.DOColor(new Color(gray, gray, gray, 1f), duration);

        // The start position is minus half the canvas height in local space. For example, a canvas
        // 1334 units tall gives a local y of -667.
        _rtDialog.SetLocalPositionY(- Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
        _rtDialog.DOMoveY(0, duration).SetEase(Ease.OutCirc);

        var canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.DOFade(1f, duration);
        canvasGroup.interactable = true;
    }

    /// <summary>
    /// Only blocks input on the CanvasGroup and then runs finishAction synchronously. It plays no
    /// exit tween, so callers' panel changes take effect at once.
    /// </summary>
    void endAnimation(System.Action finishAction = null)
    {
        var canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.interactable = false;

        if(finishAction != null)
        {
            finishAction();
        }
    }

    #endregion Animation
}
