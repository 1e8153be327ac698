/*
 * Moves a pointing-finger canvas to guide the player. DiaryFinger nudges it beside a position
 * three times and then calls back. CharacterFinger bobs it above a position until killed. End
 * kills its tweens and destroys the object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PartTimeTutorialGroup : MonoBehaviour
{
    [SerializeField] private Transform _transCanvas;
    [SerializeField] private Transform _transFinger;
    [SerializeField] private Image _imgFinger;
    [SerializeField] private Image _imgOperation;
    [SerializeField] private Sprite _spFinger;

    /// <summary>
    /// 日記指させ指導
    /// </summary>
    /// <param name="position">表示させる場所</param>
    public void DiaryFinger(Vector3 position, System.Action comp)
    {
        // Placed at the position, then shifted 100 left and 20 up. Three yoyo loops of a relative
        // 20-unit move go out, back and out again over 2.25 s, so the canvas ends 20 further left
        // when comp runs.
        _transCanvas.position = position;
        _transCanvas.AddLocalPositionX(-100);
        _transCanvas.AddLocalPositionY(20);
        _transCanvas.DOLocalMoveX(-20, 0.75f)
                    .SetRelative()
                    .SetLoops(3, LoopType.Yoyo)
                    .OnComplete(() => {
                        comp();
                    });
        _transFinger.SetLocalEulerAnglesZ(-90);
        _imgOperation.gameObject.SetActive(false);
    }

    /// <summary>
    /// キャラクター指差し指導
    /// </summary>
    /// <param name="position">The position.</param>
    public void CharacterFinger(Vector3 position)
    {
        // Kills any earlier tween first, so repeated calls never stack two bobbing loops.
        _transCanvas.DOKill(false);
        _transCanvas.gameObject.SetActive(true);
        _transCanvas.position = position;
        _transCanvas.AddLocalPositionY(200);
        _transCanvas.DOLocalMoveY(-20, 2)
            .SetRelative()
            .SetLoops(-1, LoopType.Yoyo)
            .SetId("CharacterFinger");
        _imgFinger.sprite = _spFinger;
        _imgFinger.SetNativeSize();
        _transFinger.SetLocalEulerAnglesZ(180);
        _imgOperation.gameObject.SetActive(true);
        _imgOperation.transform.SetLocalPositionXY(-18f, 90f);
    }

    public void End()
    {
        _transCanvas.DOKill(false);
        Destroy(gameObject);
    }

    /// <summary>
    /// Set指さし表示
    /// </summary>
    public void SetActiveFinger(bool value)
    {
        _transCanvas.gameObject.SetActive(value);
    }
}
