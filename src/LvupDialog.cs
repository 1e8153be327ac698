/*
 * Shows level-up results in two modes that share one frame. ShowLvReward lists an item reward.
 * ShowLvScenario offers to read a newly unlocked scenario and adds a caution step when the
 * scenario includes characters. Each mode sets which sub-objects are visible, so either mode can
 * follow the other. Close does nothing during the OnEnable slide-in, so a callback passed to it
 * runs only after that tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class LvupDialog : MonoBehaviour
{
    [SerializeField] private bool isAnimaiton;
    #region ui
    [SerializeField] private UnityEngine.GameObject _objScenario = default;
    [SerializeField] private UnityEngine.GameObject _objConfirm = default;
    [SerializeField] private UnityEngine.GameObject _objReadCaution = default;
    [SerializeField] private Transform _transIcons = default;

    [SerializeField] private CanvasGroup frame = default;
    [SerializeField] private Text _txtTitle = default;
    [SerializeField] private Text _txtMiddle = default;
    [SerializeField] private Text _txtBottom = default;
    [SerializeField] private Image _imgItem = default;
    [SerializeField] private Text _txtLv = default;
    [SerializeField] private Button _btnYes = default;
    [SerializeField] private Button _btnNo = default;

    [SerializeField] private Button _btnClose = default;
    [SerializeField] private Button background = default;
    #endregion

    #region animator
    [SerializeField] private Transform lightTrans = default;
    #endregion

    #region private
    #endregion

    #region public

    #region MonoBehaviour

    private void Awake()
    {
        _btnClose.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            Close();
        });

        _btnClose.SetScaleAnimation(gameObject);
        _btnYes.SetScaleAnimation(gameObject);
        _btnNo.SetScaleAnimation(gameObject);
    }

    private void OnEnable()
    {
        isAnimaiton = true;
        frame.transform.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
        frame.transform.DOMoveY(0, 0.25f).OnComplete(() => { isAnimaiton = false; }).SetEase(Ease.OutCirc);
    }
    #endregion

    /// <summary>
    /// Hides the scenario parts and shows the item image at its sprite's native size.
    /// </summary>
    public void ShowLvReward(Sprite item, int lv, string imgName, string rewardName, int rewardCount)
    {
        gameObject.SetActive(true);
        _objScenario.SetActive(false);
        _imgItem.gameObject.SetActive(true);

        _imgItem.sprite = item;
        _imgItem.SetNativeSize();
        // lv is the level before the rise, so a value of 4 shows "Lv 4 → Lv 5".
        _txtTitle.text = $"バイトレベルアップ！\nLv {lv} → Lv {lv + 1}";
        _txtMiddle.text = $"{rewardName}×{rewardCount}を入手しました";
        _txtBottom.text = "※ホームの「プレゼント」から受け取ることができます";
    }

    /// <summary>
    /// yes and no run only after the dialog closes, and neither runs if the tap lands during the
    /// slide-in.
    /// </summary>
    public void ShowLvScenario(int lv, int[] characters, Action yes, Action no)
    {
        gameObject.SetActive(true);
        _objScenario.SetActive(true);
        _objConfirm.SetActive(true);
        _objReadCaution.SetActive(false);
        _imgItem.gameObject.SetActive(false);

        _txtTitle.text = "バイトレベルアップ！\nシナリオが解放されました";
        _txtMiddle.text = "今すぐ読みますか？";
        _txtBottom.text = "※「ダイアリー」からいつでも読むことができます";
        _txtLv.text = lv.ToString();
        // Clearing the listeners stops repeated calls from stacking callbacks left over from
        // earlier scenarios.
        _btnYes.onClick.RemoveAllListeners();
        _btnNo.onClick.RemoveAllListeners();
        // When characters are present, Yes works in two steps. The first tap, while the confirm
        // object is active, rewrites the texts as a caution and swaps to the caution object. The
        // next tap closes the dialog and runs yes.
        if (characters.Length > 0)
        {
            for (int i = 0; i < _transIcons.childCount; i++)
            {
                _transIcons.GetChild(i).gameObject.SetActive(false);
            }
            for (int i = 0; i < characters.Length; i++)
            {
                // Icon children are offset by 3, so character id 3 maps to child 0 and id 5 maps
                // to child 2.
                _transIcons.GetChild(characters[i] - 3).gameObject.SetActive(true);
            }
            _btnYes.onClick.AddListener(() =>
            {
                if (_objConfirm.activeSelf)
                {
                    _txtTitle.text = "確認";
                    _txtMiddle.text = "ストーリー中に\nまだ出会っていないカレが登場します";
                    _txtBottom.text = "よろしいですか？";
                    _objConfirm.SetActive(false);
                    _objReadCaution.SetActive(true);
                }
                else
                {
                    Close(yes);
                }
            });
        }
        else
        {
            // With no characters, a single tap plays the button sound, closes the dialog and runs
            // yes.
            _btnYes.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlaySE("sounds/ses/button00");
                Close(yes);
            });
        }
        _btnNo.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            Close(no);
        });
    }

    #region animator
    private void Update()
    {
        lightTrans.AddEulerAnglesZ(1);
    }
    #endregion

    #region private

    private void Close(Action compAct = null)
    {
        if (isAnimaiton) return;
        gameObject.SetActive(false);
        compAct?.Invoke();
    }
    #endregion

    #region public
    #endregion
    #region coroutine
    #endregion
    #endregion
}
