/*
 * Shows a diamond-get sequence on Awake. Two atlas frames are picked from _count, and the second
 * fades in after a delay. The final step shows the gain text and a scale pop. The close button
 * destroys the dialog, and it becomes interactable once the animations finish.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.U2D;

public class DaiyaGetDialog : MonoBehaviour {

	[SerializeField] SpriteAtlas _atlas;

	[SerializeField] Image _daiyaImage1;
	[SerializeField] Image _daiyaImage2;
	[SerializeField] Transform _daiyaFrame;

	[SerializeField] Text _getText1;
	[SerializeField] Text _getText2;
	[SerializeField] Button _closeBtn;

	[SerializeField] int _count = 0;

	void Awake()
	{
		_closeBtn.onClick.AddListener(() =>
        {
            Destroy(gameObject);
        });

		GameManager GM = GameManager.Instance;

		_daiyaImage1.sprite = _atlas.GetSprite(string.Format("diaget0{0}", _count));
        _daiyaImage2.sprite = _atlas.GetSprite(string.Format("diaget0{0}", _count + 1));

        // With _count set to 2 in the inspector, frames diaget02 and diaget03 load and _count
        // becomes 3, which takes the "got a diamond" branch. Any other value only re-enables
        // close.
        _count += 1;

        _daiyaImage2.DOFade(1, 0.75f).SetDelay(0.75f).OnComplete(() =>
        {
            if (_count != 3)
            {
                _closeBtn.interactable = true;
            }
            else
            {
                _getText1.text = "ダイヤをゲットしました！";
                _getText2.text = string.Format("所持数：{0}→{1}", 0, 1);

                _daiyaFrame.DOScale(1.1f, 0.25f).SetEase(Ease.OutBack).SetDelay(0.75f).OnComplete(() =>
                {
                    _closeBtn.interactable = true;
                    _daiyaFrame.localScale = Vector3.one;
                });
            }
        });

	}
}
