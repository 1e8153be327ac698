/*
 * Pools Mob instances through UniRx's ObjectPool, cloning one prefab under a shared parent when
 * the pool needs more; TapInfo holds tap data.
 */
using UniRx.Toolkit;
using UnityEngine;

public class TapInfo
{
    public bool isSingle;
    public int charaId;
    public Vector3 position;
}
public class MobPool : ObjectPool<Mob>
{
    private readonly Transform _parent;
    private readonly Mob _prefab;
    public MobPool(Transform parent, Mob prefab)
    {
        _parent = parent;
        _prefab = prefab;
    }

    /// <summary>
    /// The base pool calls this only when it has no idle Mob to rent.
    /// </summary>
    protected override Mob CreateInstance()
    {
        return Object.Instantiate(_prefab, _parent);
    }
}
