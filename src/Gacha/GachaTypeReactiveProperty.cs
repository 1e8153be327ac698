/*
 * A serializable, non-generic subclass of ReactiveProperty<GachaType>; both constructors forward
 * to the base, the second with an initial value.
 */
using UnityEngine;
using System;
using UniRx;

namespace Gacha
{
    /// <summary>
    /// Inspector上で編集できないものも含めて
    /// ガチャの種類を受け渡す時に利用しています。
    /// </summary>
    [Serializable]
    public class GachaTypeReactiveProperty : ReactiveProperty<GachaType>
    {
        public GachaTypeReactiveProperty()
        {

        }

        public GachaTypeReactiveProperty(GachaType initialValue) : base(initialValue)
        {

        }
    }
}
