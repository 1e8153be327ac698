/*
 * Fills one talk-list row from a talkInfo and marks which characters take part in it. Tapping the
 * row's watch button publishes that talkInfo through the UniRx message broker. The owner of the
 * row toggles its new badge and its lock overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using UniRx;

public class DiaryTalkListParts : MonoBehaviour
{
    [SerializeField] private bool isValidate = false;

    private talkInfo data;

    [SerializeField] private GameObject objNew = default;
    [SerializeField] private GameObject objLock = default;
    [SerializeField] private GameObject objAll = default;
    [SerializeField] private Transform transList = default;

    [SerializeField] private Button btnWatch = default;
    [SerializeField] private Text textTitle = default;
    [SerializeField] private Text textValue = default;

    public void Init(talkInfo data)
    {
        textTitle.text = data.talkTitle;
        textValue.text = data.talkValue.ToString();
        // Eight or more ids show the single all-characters marker instead. Otherwise each id n
        // turns on child n-1 of the list, so id 1 lights the first child.
        if (data.kareIds.Length >= 8) objAll.SetActive(true);
        else
            for (int i = 0; i < data.kareIds.Length; i++)
        {
            transList.GetChild(data.kareIds[i] - 1).gameObject.SetActive(true);
        }
        // The subscription ends when this row's object is destroyed.
        btnWatch.OnClickAsObservable().TakeUntilDestroy(gameObject).Subscribe(_ =>
        {
            MessageBroker.Default.Publish(data);
        });

        btnWatch.SetScaleAnimation(gameObject);
    }

    public bool  Badge(bool flag)
    {
        var before = objNew.activeSelf;
        objNew.SetActive(flag);
        // Returns true only when the badge actually changed state, for example from hidden to
        // shown.
        return before == flag ? false : true;
    }

    public void AnLock()
    {
        objLock.SetActive(false);
    }

    private void OnValidate()
    {
        if (isValidate)
        {
            isValidate = false;
        }
    }
}
