using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Coin popup of the part-time screen: shows the value at the tap position and rises.
/// </summary>
public class CoinEffect : MonoBehaviour
{
    [SerializeField]
    private Text _txtValue;

    public void Show(string text, Vector3 position, Action onComplete)
    {
        _txtValue.text = text;
        transform.position = position;
        transform.DOMoveY(position.y + 0.5f, 0.6f).SetEase(Ease.OutCirc).OnComplete(() =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }
}
