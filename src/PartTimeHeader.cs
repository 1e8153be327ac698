/*
 * Drives the header UI: level, coin count, experience bar, key item counts and a menu of buttons.
 * Init must run first to wire the buttons, and their subscriptions end when this object is
 * destroyed. The menu button flips isMenuOpen, and Menu then scales the fever, diary and debug
 * buttons in or out together. The fever and diary buttons play a click sound and run the callbacks
 * given to Init. The Set methods only write values into the UI.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

public class PartTimeHeader : MonoBehaviour
{
	public int kare;
	[SerializeField] public bool isMenuOpen;
	[SerializeField] Text TextLv;
	[SerializeField] Text TextCoin;
	[SerializeField] Image ImageExp;
	[SerializeField] Text[] TextKeyItems;

	public Canvas canvasCoinFrame;
	public Canvas canvasLvFrame;
	public CanvasGroup menuGroup;
	[SerializeField] public Button menuBtn;
	[SerializeField] public Button feverBtn;
	[SerializeField] public Button diaryBtn;

	public Button kareDebugBtn;
	public Button kareDebugBtn1;
	public Button kareDebugBtn2;
	public Button kareDebugBtn3;
	public Text kareDebugBtn3Lb;
	public Button kareDebugBtn3Next;
	public Text debugExp;

	public Image ImageBadgeMenu;
	public Image ImageBadgeFever;
	public Image ImageBadgeDiary;

	public void Init(System.Action fever, System.Action diary)
	{
		//メニュー開閉 ボタン
		menuBtn.OnClickAsObservable().TakeUntilDestroy(this.gameObject).Subscribe(_ =>
		{
			isMenuOpen = !isMenuOpen;
			Menu(isMenuOpen);
		});

		feverBtn.OnClickAsObservable().TakeUntilDestroy(this.gameObject).Subscribe(_ =>
		  {
			  AudioManager.Instance.PlaySE("sounds/ses/button00");
			  fever();
		  });

		diaryBtn.OnClickAsObservable().TakeUntilDestroy(this.gameObject).Subscribe(_ =>
		  {
			  AudioManager.Instance.PlaySE("sounds/ses/button00");
			  diary();
		  });

		menuBtn.SetScaleAnimation(this.gameObject);
		feverBtn.SetScaleAnimation(this.gameObject);
		diaryBtn.SetScaleAnimation(this.gameObject);
		kareDebugBtn.SetScaleAnimation(this.gameObject);
		kareDebugBtn1.SetScaleAnimation(this.gameObject);
		kareDebugBtn2.SetScaleAnimation(this.gameObject);
	}

	public void NextDebugKare()
	{
		kare++;
		// Wraps back to the first DebugKare value after the last; with eight names, 7 becomes 0
		// and the label reads A.
		if (kare >= System.Enum.GetNames(typeof(DebugKare)).Length)
		{
			kare = 0;
		}
		kareDebugBtn3Lb.text = System.Enum.ToObject(typeof(DebugKare), kare).ToString();
	}

	public void Menu(bool open)
	{
		// The click sound plays here, which is why the menu button handler in Init plays none of
		// its own.
		AudioManager.Instance.PlaySE("sounds/ses/button00");
		if (open)
		{
			// All tweens are joined so they start at once, and every button scales to 1 or to 0
			// over the same 0.25 s.
			DOTween.Sequence()
			.Join(feverBtn.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack))
			.Join(diaryBtn.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack))
			.Join(kareDebugBtn.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack))
			.Join(kareDebugBtn1.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack))
			.Join(kareDebugBtn2.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack))
			.Join(kareDebugBtn3.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack))
			.Join(kareDebugBtn3Next.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack));
		}
		else
		{
			DOTween.Sequence()

			.Join(feverBtn.transform.DOScale(0, 0.25f).SetEase(Ease.OutBack))
			.Join(diaryBtn.transform.DOScale(0, 0.25f).SetEase(Ease.OutBack))
			.Join(kareDebugBtn.transform.DOScale(0, 0.25f).SetEase(Ease.OutBack))
			.Join(kareDebugBtn1.transform.DOScale(0, 0.25f).SetEase(Ease.OutBack))
			.Join(kareDebugBtn2.transform.DOScale(0, 0.25f).SetEase(Ease.OutBack))
			.Join(kareDebugBtn3.transform.DOScale(0, 0.25f).SetEase(Ease.OutBack))
			.Join(kareDebugBtn3Next.transform.DOScale(0, 0.25f).SetEase(Ease.OutBack));
		}
	}

	public void SetBlocksRaycasts(bool value)
	{
		menuGroup.blocksRaycasts = value;
	}

	public void SetLvValue(int value)
	{
		TextLv.text = value.ToString();
		// At the top level the experience bar is shown full and the debug text is fixed at
		// 99999/99999.
		if (value == Const.MAX_LV)
		{
			SetExpValue(1f);
			SetDebugExp(99999, 99999);
		}
	}

	public void SetCoinValue(int value)
	{
		// N0 formats with group separators and no decimals under the current culture, e.g. 1234567
		// as 1,234,567.
		TextCoin.text = value.ToString("N0");
	}

	public void SetExpValue(float value)
	{
		ImageExp.fillAmount = value;
	}

	public void SetDebugExp(int exp, int nextExp)
	{
		debugExp.text = $"{exp}/{nextExp}";
	}

	public void SetKeyItemValue(int num, int value)
	{
		// num indexes TextKeyItems directly, so it must lie within that array's bounds.
		TextKeyItems[num].text = value.ToString();
	}

	public enum DebugKare
	{
		A = 0,
		K = 1,
		S = 2,
		T = 3,
		N = 4,
		H = 5,
		M = 6,
		Y = 7,
	}
}
