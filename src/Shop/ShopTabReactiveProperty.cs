/*
 * Declares a non-generic [Serializable] reactive property for ShopTabState; both constructors only
 * forward to ReactiveProperty's constructors.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using SimpleJSON;
using UnityEngine.U2D;
using UniRx;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;

namespace Shop
{
    [Serializable]
    public class ShopTabReactiveProperty : ReactiveProperty<ShopTabState>
    {
        public ShopTabReactiveProperty()
        {
        }

        public ShopTabReactiveProperty(ShopTabState initialValue) : base(initialValue)
        {
        }
    }
}
