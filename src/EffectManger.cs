/*
 * Plays coin and tap effects from one shared instance. Each coin call fires three bursts of the
 * tap particle at a point and shows a pooled coin text with the value. The text goes back to the
 * pool when its display ends. The pool is built in Awake, so coin calls depend on Awake having
 * run. The group variant also widens the tap particle shape until its coin text finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;




public class EffectManger : MonoBehaviour {
	private static EffectManger mInstance;
	[SerializeField] CoinEffectPool coinEffectPool;
	[SerializeField] CoinEffect coinEffect;
	[SerializeField] ParticleSystem expEffect;
	[SerializeField] ParticleSystem tapFx;
	[SerializeField] Transform tapFxParent;
	[SerializeField] Transform coinEffectParent;

#region プロパティ

	public EffectManger () {
	}

	public static EffectManger Instance {
		get {
			if(mInstance == null) {
				GameObject go = new GameObject("EffectManger");
				mInstance = go.AddComponent<EffectManger>();
			}
			return mInstance;
		}
	}

#endregion

    private void Awake()
    {
		mInstance = this;
		coinEffectPool = new CoinEffectPool(coinEffectParent, coinEffect);
		// Ties the pool to this GameObject's lifetime, so it is disposed when the object is
		// destroyed.
		coinEffectPool.AddTo(gameObject);
    }

#region パブリックメソッド

    public void CoinParticle(int emit, Vector3 position, int value)
    {
        StartCoroutine(ParticleEmit(emit, position));
        var effect = coinEffectPool.Rent();
        effect.Show(value.ToString(), position, () => {
            if (coinEffectPool != null)
            {
                coinEffectPool.Return(effect);
            }
        });
    }

	public void CoinParticleGroup(int emit, Vector3 position, int value) {
        var shape = tapFx.shape;
        shape.radius = 1;
		StartCoroutine(ParticleEmit(emit, position));
		var effect = coinEffectPool.Rent();
		effect.Show(value.ToString(), position, () => {
            shape.radius = 0.6f;
			if (coinEffectPool != null) {
				coinEffectPool.Return(effect);
			}
		});
	}

	public void ExpParticle() {
		expEffect.Play();
	}

    /// <summary>
    /// Overlapping calls share tapFxParent, so a later call moves the point for bursts still
    /// pending from an earlier one; the Vector3 passed in loses its z here.
    /// </summary>
    IEnumerator ParticleEmit(int count, Vector2 position) {
        
        tapFxParent.position = position;
		yield return new WaitForEndOfFrame();
		tapFx.Emit(count);
        yield return new WaitForSeconds(0.05f);
        tapFx.Emit(count);
		yield return new WaitForSeconds(0.05f);
        tapFx.Emit(count);
	}


#endregion
}
