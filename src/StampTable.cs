/*
 * Shows a row of stamp images on a table that slides in and out. Init caches the images under
 * Stamps and the starting local position. SetStamp shows the first count stamps by scale, and
 * GetStampTween pops one stamp with a flash. Show, Hide and ResetPosition move the table.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// パートタイム : スタンプ台.
/// </summary>
public class StampTable : MonoBehaviour
{
    [SerializeField] Image[] imageStamps;          // スタンプの画像.
    public Image imageFlash;                       // キラキラのやつ
    public Vector3 defPosi;                        // 表示する前の場所

    public int id;
    public int stampCount; 

    public void Init(int count)
    {
        // Init must run before any other call, because imageStamps and defPosi are set only here.
        imageStamps = transform.Find("Stamps").GetComponentsInChildren<Image>();
        defPosi = transform.localPosition;
        SetStamp(count);
    }

    /// <summary>
    /// スタンプのセット
    /// <param name="count">スタンプが押されているか.</param>
    /// </summary>
    public void SetStamp(int count)
    {
        const int MAX_STAMP_COUNT = 5;
        // Needs at least five images. Stamps below count get scale 1 and the rest scale 0, so
        // count 3 shows slots 0–2 and hides 3–4. A count above 5 shows all five, but stampCount
        // stores the raw value.
        for (int i = 0; i < MAX_STAMP_COUNT; ++i)
        {
            if (i < count)
            {
                imageStamps[i].transform.localScale = Vector3.one;
            }
            else
            {
                imageStamps[i].transform.localScale = Vector3.zero;
            }
        }
        stampCount = count;
    }

    /// <summary>
    /// スタンプの取得.
    /// </summary>
    /// <param name="num">Number.</param>
    public Transform GetStamp(int num)
    {
        return imageStamps[num].transform;
    }

    /// <summary>
    /// 終わったらリセット
    /// </summary>
    public void ResetStamp()
    {
        SetStamp(0);
        // Slot 5 is shown after slots 0–4 are hidden, so this needs at least six images under
        // Stamps.
        GetStamp(5).localScale = Vector3.one;
        imageFlash.color = Color.clear;
    }

    /// <summary>
    /// 表示
    /// </summary>
    public Tweener Show()
    {
        // Moves to an absolute local x of 330 over 0.55 s, whatever the start position; Hide
        // likewise returns to x 0 in 0.5 s.
        return transform.DOLocalMoveX(330, 0.55f).SetEase(Ease.Linear);
    }

    /// <summary>
    /// 隠す
    /// </summary>
    public Tweener Hide()
    {
        return transform.DOLocalMoveX(0, 0.5f).SetEase(Ease.Linear);
    }

    public Tween GetStampTween(int stampNum)
    {
        // スタンプの取得
        var stamp = GetStamp(stampNum);
        // After a 0.25 s delay, the flash is placed on the stamp and the stamp grows to 1.5 over
        // 0.25 s. On completion it plays the stamp sound, snaps back to scale 1 and clears the
        // flash.
        return stamp.DOScale(1.5f, 0.25f)
                    .SetDelay(0.25f)
                    .OnStart(() =>
                    {
                        imageFlash.color = Color.white;
                        imageFlash.transform.position = stamp.position;
                    })
                    .OnComplete(() => {
                        AudioManager.Instance.PlaySE("sounds/ses/se_cafe_stamp");
                        stamp.localScale = Vector3.one;
                        imageFlash.color = Color.clear;
                    });
    }
    public void ResetPosition()
    {
        transform.localPosition = defPosi;
    }
}
