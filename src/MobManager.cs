/*
 * Spawns pooled Mobs, pushes one shared time scale to every live mob, and caches sprites fetched
 * from the atlas by name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.U2D;
using UniRx;
using UniRx.Triggers;

public class MobManager : MonoBehaviour
{
	[SerializeField] public SpriteAtlas atlas;
	[SerializeField] private MobPool mobPool;
	[SerializeField] public Mob mob;
	[SerializeField] private float speed;
	[SerializeField] private FloatReactiveProperty timeScale = new FloatReactiveProperty(1);

	[SerializeField] private Dictionary<string, Sprite> mobSprites = new Dictionary<string, Sprite>();

	private void Awake()
	{
		mobPool = new MobPool(transform, mob);
		mobPool.AddTo(gameObject);
	}

	public void AddMob(bool screenIn)
	{
		var mob = mobPool.Rent();
		// Init is true only on a Mob's first rental, so the return-to-pool subscription is added
		// once per instance.
		if (mob.Init(screenIn))
		{
			mob.OnDisableAsObservable()
				.Subscribe(_ => mobPool.Return(mob))
				.AddTo(this);
		}

		mob.MoveStart(1);
		// A reactive property sends its current value on subscribe, so the new mob takes the
		// current scale at once; the subscription ends when the mob is disabled.
		timeScale
			.TakeUntilDisable(mob)
			.Subscribe(time => mob.SetTimeScale(time))
			.AddTo(this);
	}

	public void Fever()
	{
		speed = Const.FEVER_SPEED;
		timeScale.Value = Const.FEVER_SPEED;
	}

	public void SetSpeed(float sp)
	{
		// Changes only the stored speed; mobs see it at the next Resume.
		speed = sp;
	}

	public void Play()
	{
		speed = Const.NORMAL_SPEED;
		timeScale.Value = speed;
	}

	public void Pause()
	{
		timeScale.Value = 0;
	}

	public void Resume()
	{
		timeScale.Value = speed;
	}

	public Sprite GetSprite(string name)
	{
		if (mobSprites.ContainsKey(name))
			return mobSprites[name];

		var sprite = atlas.GetSprite(name);
		mobSprites.Add(name, sprite);

		return sprite;
	}
}
