/*
 * Item in the gacha list. SetProductInfo sets the label and, when a sprite is given, adds a 42x42
 * icon in front of the text. AnLock tints the button, the label and any icon white or gray.
 * GetProductButton exposes the button so callers can attach click handling.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ガチャ一覧の項目UI
/// </summary>
public class GachaListItem : MonoBehaviour
{
    [SerializeField] Button _btnProduct;             // ボタン本体
    [SerializeField] Text _txtProductName;        // ボタンのテキスト
    Image _imgIcon;         // ボタンのスプライト

    /// <summary>
    /// ガチャ項目にキャラ名と、図鑑画面等で利用するキャラのスプライトを
    /// 設定する。
    /// </summary>
    public void SetProductInfo(string name, Sprite spriteIcon = null)
    {
        _txtProductName.text = name;
        // Unity's object truth check treats a null sprite as false, so no icon and no layout group
        // are added in that case.
        if (spriteIcon)
        {
            // The layout group is added at runtime and centers its children without resizing them,
            // so the icon keeps its 42x42 size next to the label.
            var hLayout = gameObject.AddComponent<HorizontalLayoutGroup>();
            hLayout.childAlignment = TextAnchor.MiddleCenter;
            hLayout.childControlWidth = false;
            hLayout.childControlHeight = false;
            hLayout.childForceExpandWidth = false;
            hLayout.childForceExpandHeight = false;

            _imgIcon = new GameObject("imgIcon").AddComponent<Image>();
            _imgIcon.sprite = spriteIcon;
            _imgIcon.preserveAspect = true;
            _imgIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(42, 42);
            // SetParent with worldPositionStays false keeps the local size. Sibling index 0 puts
            // the icon before the label in the horizontal layout.
            _imgIcon.transform.SetParent(this.transform, false);
            _imgIcon.transform.SetSiblingIndex(0);
            _imgIcon.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// true tints everything white and false tints it gray. The icon is tinted only if
    /// SetProductInfo created one.
    /// </summary>
    public void AnLock(bool value)
    {
        if (value)
        {
            _btnProduct.image.color = Color.white;
            _txtProductName.color = Color.white;
            if (_imgIcon)
            {
                _imgIcon.color = Color.white;
            }
        }
        else
        {
            _btnProduct.image.color = Color.gray;
            _txtProductName.color = Color.gray;
            if (_imgIcon)
            {
                _imgIcon.color = Color.gray;
            }
        }
    }

    public Button GetProductButton()
    {
        return _btnProduct;
    }
}
