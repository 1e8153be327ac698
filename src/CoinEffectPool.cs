using UniRx.Toolkit;
using UnityEngine;

public class CoinEffectPool : ObjectPool<CoinEffect>
{
    private readonly Transform _parent;
    private readonly CoinEffect _prefab;
    public CoinEffectPool(Transform parent, CoinEffect prefab)
    {
        _parent = parent;
        _prefab = prefab;
    }

    /// <summary>
    /// The pool calls this when no free CoinEffect is left; new ones go under _parent.
    /// </summary>
    protected override CoinEffect CreateInstance()
    {
        return Object.Instantiate(_prefab, _parent);
    }
}
