/*
 * Asks the player for a surname and a given name in kana, switching among three panels: inputs,
 * errors and confirms. Start wires the four buttons and fills the fields from SaveData. OnInputYes
 * validates the input and shows either the error panel or the confirm panel; both lead back to the
 * inputs through OnErrorYes or OnNameNo. OnUserNameYes saves the names, posts notifications and
 * destroys the dialog. firstLaunch, set through Init or FirstLaunchInit, changes the title, the
 * backdrop colors and the height the panel slides to.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UserNameDialog : MonoBehaviour
{
    [SerializeField]
    private Image _imgGray;

    [SerializeField]
    private Image _imgBg;

    [SerializeField]
    private Image _imgHeadBar;

    public InputField InputFieldLastName;
    public InputField InputFieldFirstName;

    [SerializeField]
    private GameObject inputs;

    [SerializeField]
    private Text _txtTitle;

    [SerializeField]
    private Button ButtonInputYes;

    [SerializeField]
    private GameObject errors;

    [SerializeField]
    private Text _txtErrorTitle;

    [SerializeField]
    private Text _txtError;

    [SerializeField]
    private Button ButtonErrorYes;

    [SerializeField]
    private GameObject confirms;

    [SerializeField]
    private Button ButtonNameYes;

    [SerializeField]
    private Button ButtonNameNo;

    [SerializeField]
    private Text TextUserName;

    [SerializeField]
    private RectTransform rtDialog;

    /// <summary>
    /// 1 marks the first-launch variant; Start, startAnimation and OnUserNameYes read it, so it
    /// must be set before those run.
    /// </summary>
    public int firstLaunch = 0;

    /// <summary>
    /// Last values taken from the input fields or loaded from SaveData; the error and confirm
    /// panels restore the inputs from these.
    /// </summary>
    private string lastName = string.Empty;
    private string firstName = string.Empty;

    public void Init()
    {
        // 0x49/255 is about 0.286, an opaque dark gray for the backdrop.
        var g = 0x49 / (float)0xff;

        firstLaunch = 0;

        _imgGray.color = new Color(g, g, g, 1);
        _imgBg.color = new Color(0.93f, 0.93f, 0.93f, 1);
        _imgHeadBar.color = new Color(1, 1, 1, 1);
    }

    public void FirstLaunchInit()
    {
        firstLaunch = 1;

        // All three images go fully transparent for first launch, and the gray image also drops
        // its material.
        _imgGray.color = new Color(0, 0, 0, 0);
        _imgBg.color = new Color(0.93f, 0.93f, 0.93f, 0);
        _imgHeadBar.color = new Color(1, 1, 1, 0);

		_imgGray.material = null;
	}

    // Use this for initialization
    void Start()
    {
        // Removing first drops any listeners set on the button in the prefab, so each button calls
        // exactly one handler.
        ButtonInputYes.onClick.RemoveAllListeners();
        ButtonInputYes.onClick.AddListener(() =>
        {
            this.OnInputYes();
        });

        ButtonErrorYes.onClick.RemoveAllListeners();
        ButtonErrorYes.onClick.AddListener(() =>
        {
            this.OnErrorYes();
        });

        ButtonNameNo.onClick.RemoveAllListeners();
        ButtonNameNo.onClick.AddListener(() =>
        {
            this.OnNameNo();
        });

        ButtonNameYes.onClick.RemoveAllListeners();
        ButtonNameYes.onClick.AddListener(() =>
        {
            this.OnUserNameYes();
        });

        // The second argument is the fallback name used when nothing has been saved under that
        // key.
        firstName = SaveData.GetString("username_first_name", "リコ");
        lastName = SaveData.GetString("username_last_name", "アヤセ");

        InputFieldLastName.text = lastName;
        InputFieldFirstName.text = firstName;

        if (firstLaunch == 1)
        {
            _txtTitle.text = "あなたの名前を教えてください";
        }
    }

    public void OnInputYes()
    {
        Debug.Log("OnInputYes");

        //バリデーション
        //カタカナ、ひらがな
        //上限値5
        lastName = InputFieldLastName.text;
        firstName = InputFieldFirstName.text;
        // The confirm label is built before validation, so it holds the typed names even when they
        // fail.
        TextUserName.text = lastName + "  " + firstName;

        bool isLastNameKana = Common.IsHiraganaOrKatakana(lastName);
        bool isFirstNameKana = Common.IsHiraganaOrKatakana(firstName);
        int lastNameLength = lastName.Length;
        int firstNameLength = firstName.Length;

        // Accepts only when both names pass the kana check and each is 1 to 5 characters long,
        // e.g. アヤセ (3) passes and たかなしゆう (6) fails.
        if (isLastNameKana && isFirstNameKana && lastNameLength <= 5 && firstNameLength <= 5 && lastNameLength >= 1 && firstNameLength >= 1)
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00", null);

            inputs.gameObject.SetActive(false);
            errors.gameObject.SetActive(false);
            confirms.gameObject.SetActive(true);
        }
        else
        {
            AudioManager.Instance.PlaySE("sounds/ses/ng", null);

            inputs.gameObject.SetActive(false);
            errors.gameObject.SetActive(true);
            confirms.gameObject.SetActive(false);

            // The kana failure is reported before the length failure. If both names are kana and
            // neither is longer than 5, the failure was an empty name; neither branch sets text
            // then, so the error panel keeps the texts it held before.
            if (!isLastNameKana || !isFirstNameKana)
            {
                _txtErrorTitle.text = "入力できない文字が含まれています";
                _txtError.text = "ひらがな、またはカタカナで\n入力してください";
            }
            else if (lastNameLength > 5 || firstNameLength > 5)
            {
                _txtErrorTitle.text = "文字数オーバーしています";
                _txtError.text = "苗字、名前をそれぞれ5文字以内で\n入力してください";
            }
        }
    }

    public void OnErrorYes()
    {
        Debug.Log("OnErrorYes");
        AudioManager.Instance.PlaySE("sounds/ses/button00", null);

        // Puts back the text read in OnInputYes, including rejected input, so the user can edit
        // it.
        InputFieldLastName.text = lastName;
        InputFieldFirstName.text = firstName;
        inputs.gameObject.SetActive(true);
        errors.gameObject.SetActive(false);
        confirms.gameObject.SetActive(false);
    }

    public void OnUserNameYes()
    {
        Debug.Log("OnUserNameYes" + firstLaunch.ToString());
        AudioManager.Instance.PlaySE("sounds/ses/button00", null);

        //ユーザ名保存
        SaveData.SetString("username_first_name", firstName);
        SaveData.SetString("username_last_name", lastName);
        NotificationCenter.DefaultCenter.PostNotification(null, "SetUserName");

        if (firstLaunch == 1)
        {
            NotificationCenter.DefaultCenter.PostNotification(null, "UserNameDialogFirstLaunchCallback");
        }

        // endAnimation here calls the action at once, so the object is destroyed within this same
        // call and without a fade.
        endAnimation(() =>
        {
            Destroy(gameObject);
        });
    }

    public void OnNameNo()
    {
        Debug.Log("OnNameNo");
        AudioManager.Instance.PlaySE("sounds/ses/button00", null);

        InputFieldLastName.text = lastName;
        InputFieldFirstName.text = firstName;
        inputs.gameObject.SetActive(true);
        errors.gameObject.SetActive(false);
        confirms.gameObject.SetActive(false);
    }

    void startAnimation()
    {
        float duration = 0.25f;
        
        // Both branches start at minus half the canvas height; first launch tweens world Y to 0.85
        // and the normal dialog to 0, over 0.25 s while fading in.
        if(firstLaunch == 1){
			rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2f);
			rtDialog.DOMoveY(0.85f, duration).SetEase(Ease.OutCirc);
        }else{
			rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2f);
			rtDialog.DOMoveY((0f), duration).SetEase(Ease.OutCirc);
        }

        var cg = this.GetComponent<CanvasGroup>();
        cg.DOFade(1.0f, duration);
    }
    /// <summary>
    /// No fade happens here, unlike the other dialogs: the action, if any, runs immediately.
    /// </summary>
    public void endAnimation(System.Action action = null)
    {
		if (action != null)
		{
			action();
		}
    }
    private void OnEnable()
    {
        startAnimation();
    }

    private void OnDisable()
    {
        // With a null action, disabling the dialog does nothing.
        endAnimation(null);
    }
}
