/*
 * Announces a newly obtained key. Show opens the dialog, sets the key sprite and the key's name,
 * and shows the count before and after. Close, called from the close button, does nothing while
 * the slide-in started in OnEnable is still running.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class GetKeyDialog : MonoBehaviour
{
    [SerializeField] private bool isAnimaiton;
    #region ui
    [SerializeField] private Sprite[] SpriteKeys = default;
    [SerializeField] private CanvasGroup frame = default;
    [SerializeField] private Text _txtGetKey = default;
    [SerializeField] private Text _txtCount = default;
    [SerializeField] private Image _imgKey = default;

    [SerializeField] private Button _btnClose = default;
    [SerializeField] private Button background = default;
    #endregion

    #region animator
    [SerializeField] private Transform lightTrans = default;
    #endregion

    #region private

    /// <summary>
    /// Show indexes this array directly with groupId, so valid groups run from 0 to the array
    /// length minus one. Because the field is serialized, the inspector can replace these defaults.
    /// </summary>
    [SerializeField] private string[] keyNames =
        {
        "キミドリ",
        "オレンジ",
        "アオ",
        "アカ"
    };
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
    }

    private void OnEnable()
    {
        isAnimaiton = true;
        // Slides the frame up from half a canvas height below over 0.25s, and Close waits for it
        // to finish.
        frame.transform.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
        frame.transform.DOMoveY(0, 0.25f).OnComplete(() => { isAnimaiton = false; }).SetEase(Ease.OutCirc);
    }
    #endregion

    public void Show(Sprite key, int groupId, int count)
    {
        gameObject.SetActive(true);
        _imgKey.sprite = key;
        _txtGetKey.text = $"{keyNames[groupId]}の鍵を入手しました！";
        // count is the total after the key was gained, so a count of 3 shows "所持数：2 → 3".
        _txtCount.text = $"所持数：{count - 1} → {count}";
    }

    #region animator
    private void Update()
    {
        // Turns the light once every frame while the dialog is active.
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
