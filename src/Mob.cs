/*
 * A wandering crowd character reused from a pool. Init resets colour, sprites, position and
 * collider on every rental and reports true only the first time; MoveStart then walks it between
 * random points in its area, each finished leg starting the next. Tap stops the walk, publishes a
 * TapInfo with the world position, and fades the character out; the fade's completion deactivates
 * the object, which is the signal its manager uses to return it to the pool. SetTimeScale scales
 * whichever tween is active.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityRandom = UnityEngine.Random;

public class Mob : MonoBehaviour, ITap
{
	[SerializeField] private MobManager manager;
	[SerializeField] private MobMoveData data;
	[SerializeField] private float speed;
	[SerializeField] private Tween moveTween;
	[SerializeField] private SpriteRenderer[] charaParts;
	[SerializeField] private CircleCollider2D circleCollider2d;
	[SerializeField] private SimpleAnimation simpleAnimation;
	[SerializeField] private TapInfo tap;

	private bool isInit = false;
	private Vector2 move;
	private Sequence fadeSeq = null;

	public bool Init(bool screenIn = false)
	{
		var wasInit = this.isInit;
		if (!this.isInit)
		{
			isInit = true;
			charaParts = GetComponentsInChildren<SpriteRenderer>();
			tap = new TapInfo();
			tap.isSingle = false;
			tap.charaId = 0;
		}
		foreach (var p in charaParts)
		{
			// Colours go back to white because the fade leaves every part grey and fully
			// transparent.
			p.color = Color.white;
		}

		CharacterChange();
		if (screenIn)
		{
			move.x = GetMovePositionX();
			move.y = GetMovePositionY();
			transform.localPosition = move;
		}
		else
		{
			transform.localPosition = GetStartPosition();
		}

		if (fadeSeq != null)
		{
			fadeSeq.timeScale = 1;
		}
		// Re-enabled here because Tap disables it, which keeps a fading character from being
		// tapped again.
		circleCollider2d.enabled = true;

		return !wasInit;
	}

	public void Tap()
	{
		simpleAnimation.CrossFade(Const.MOTION_STATES.Default.ToString(), 0.25f);
		moveTween.Kill();
		circleCollider2d.enabled = false;

		// なでポス配置情報
		tap.position = transform.position;
		MessageBroker.Default.Publish(tap);

		// なでてるアニメーション
		var def = transform.localScale;
		transform.DOScale(def * 1.1f, 0.25f)
			.SetEase(Ease.OutBack)
			.OnComplete(() => transform.localScale = def);

		FadeOut();
	}

	/// <summary>
	/// 画面からキャラフェードアウト
	/// </summary>
	private void FadeOut()
	{
		// The sequence is built once with auto-kill off, so later taps on the same pooled
		// character only Restart it.
		if (fadeSeq == null)
		{
			fadeSeq = DOTween.Sequence();
			fadeSeq.timeScale = speed;
			foreach (var p in charaParts)
			{
				fadeSeq.Join(p.DOColor(new Color(0.7f, 0.7f, 0.7f, 0), 0.5f).SetEase(Ease.Linear));
			}
			fadeSeq.SetAutoKill(false).OnComplete(() => gameObject.SetActive(false));
		}
		else
		{
			fadeSeq.Restart();
		}
	}

	/// <summary>
	/// 移動開始
	/// </summary>
	/// <param name="delay">次の移動までの遅延</param>
	public void MoveStart(float delay = 0)
	{
		move.x = GetMovePositionX();
		move.y = GetMovePositionY();
		var dis = Vector2.Distance(transform.localPosition, move);
		// The distance is used as the duration, so a leg of 3 units takes 3 s at time scale 1 and
		// 1.5 s at time scale 2. When a leg ends, the next one is given a delay of 1/speed, 0.5
		// for speed 2.
		moveTween = transform.DOLocalMove(move, dis, false)
			.OnStart(() =>
			{
				transform.SetDirectionX(move.x > transform.localPosition.x);
				simpleAnimation.CrossFade(Const.MOTION_STATES.Walk.ToString(), 0.25f);
			})
			.OnComplete(() =>
			{
				simpleAnimation.CrossFade(Const.MOTION_STATES.Default.ToString(), 0.25f);
				MoveStart(1f / speed);
			})
			.SetDelay(delay)
			.SetEase(Ease.Linear);
		moveTween.timeScale = speed;
	}

	/// <summary>
	/// 指定された座標へ移動する
	/// </summary>
	/// <param name="from">開始示さえ標</param>
	/// <param name="to">目的座標</param>
	/// <param name="speed">移動速度</param>
	/// <returns></returns>
	public Tween Move(Vector2 from, Vector2 to, float speed = 1)
	{
		transform.localPosition = from;
		var dis = Vector2.Distance(transform.localPosition, to);
		// Unlike MoveStart this leg does not chain; duration is distance over speed, so 4 units at
		// speed 2 take 2 s.
		return transform.DOLocalMove(to, dis / speed, false)
			.OnStart(() =>
			{
				transform.SetDirectionX(to.x > transform.localPosition.x);
				simpleAnimation.CrossFade(Const.MOTION_STATES.Walk.ToString(), 0.25f);
			})
			.OnComplete(() => simpleAnimation.CrossFade(Const.MOTION_STATES.Default.ToString(), 0.25f))
			.SetEase(Ease.Linear);
	}

	/// <summary>
	/// アニメーション速度を変更
	/// </summary>
	/// <param name="timeScale">速度</param>
	public void SetTimeScale(float timeScale)
	{
		speed = timeScale;
		// During a fade only the fade's speed changes and the walk is left alone.
		if (fadeSeq != null && fadeSeq.IsPlaying())
		{
			fadeSeq.timeScale = timeScale;
			return;
		}
		if (moveTween != null)
		{
			moveTween.Kill();
			// A timeScale of 0 means pause: the walk is killed and the animation stopped, and a
			// later nonzero timeScale starts a fresh leg from the current position.
			if (timeScale == 0)
			{
				simpleAnimation.Stop();
			}
			else
			{
				MoveStart(0);
			}
		}
	}

	/// <summary>
	/// キャラのパーツ画像を差し替える
	/// </summary>
	private void CharacterChange()
	{
		// Range with int bounds excludes the upper one, so id is 1 or 2, and each part gets the
		// sprite named after itself plus that id.
		var id = UnityRandom.Range(1, 3);
		var name = string.Empty;
		for (int i = 0; i < charaParts.Length; ++i)
		{
			// The loop returns at the first part whose sprite already has the chosen name, leaving
			// all later parts unchanged.
			name = charaParts[i].name + id;
			// すでに登録されていれば差し替えない
			if (charaParts[i].sprite.name == name)
				return;

			charaParts[i].sprite = manager.GetSprite(name);
		}
	}

    /// <summary>
    /// キャラのアルファ値を変更
    /// </summary>
    /// <param name="self"></param>
    /// <param name="alpha"></param>
    private void SetAlpha(SpriteRenderer self, float alpha)
	{
		var color = self.color;
		color.a = alpha;
		self.color = color;
    }

	private float GetMovePositionX()
	{
		// x comes from the z..w range of moveDimension and y from its x..y range.
		return UnityRandom.Range(data.moveDimension.z, data.moveDimension.w);
	}

	private float GetMovePositionY()
	{
		return UnityRandom.Range(data.moveDimension.x, data.moveDimension.y);
	}

	private Vector3 GetStartPosition()
	{
		return data.startPositions[UnityRandom.Range(0, data.startPositions.Length)];
	}
}
