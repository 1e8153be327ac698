using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// ガチャの実行を確認する画面。
/// </summary>
public class ConfirmGacha : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
