/*
 * Runs the fever phase in three steps. StartFeverAnimation sets the countdown and shows the
 * banner. FeverCoroutine then ticks every 0.125 s, notifying the observer and lowering
 * remainFeverTime while not paused. EndFever stops the effects, plays the end timer and calls
 * back. Pause switches the glow and particles off and on and freezes the tick, and rpCount carries
 * the whole seconds left to the countdown text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;

public class Fever : MonoBehaviour
{
    [SerializeField] bool isPause;
    [SerializeField] public GameObject content;      //フィーバー時表示オブジェクト
    [SerializeField] ParticleSystem particle;
    [SerializeField] Transform TransFever;      //フィーバー時上部に表示される"Fever!!"のテキストのTransform
    [SerializeField] Image ImageLight;
    [SerializeField] int feverTime;             //フィーバー継続時間
    [SerializeField] float remainFeverTime;     //残りのフィーバー継続時間
    [SerializeField] Text txtCount;
    [SerializeField] GameObject objEnd;
    [SerializeField] Image imgEnd;              //ラスト5秒のタイマー
    [SerializeField] IntReactiveProperty rpCount;

    public void Pause(bool pause)
    {
        if (pause)
        {
            isPause = true;
            StopEffect();
        }
        else
        {
            isPause = false;
            StartEffect();
        }
    }

    public void SetFeverTime(int time)
    {
        this.feverTime = time;
    }

    public float GetFeverTime()
    {
        // remainFeverTime starts one above feverTime, so subtracting one gives the seconds left,
        // e.g. feverTime 10 stores 11 and returns 10.
        return remainFeverTime - 1;
    }

    /// <summary>
    /// フィーバー演出
    /// </summary>
    /// <returns></returns>
    public IEnumerator StartFeverAnimation()
    {
        txtCount.color = Color.black;
        remainFeverTime = feverTime + 1;
        rpCount.Value = feverTime;
        // Counting down from feverTime to 0 gives feverTime + 1 distinct values, e.g. 10 gives 10
        // through 0, so the subscription ends after showing zero; counts of five or less turn red
        // and pulse.
        rpCount.Take(feverTime + 1).Subscribe(count =>
        {
            txtCount.text = count.ToString();
            if (count <= 5)
            {
                txtCount.color = Color.red;
                DOTween.Sequence()
                   .Append(txtCount.transform.DOScale(1.25f, 0.2f).SetEase(Ease.OutBack))
                   .Append(txtCount.transform.DOScale(1.0f, 0.4f).SetEase(Ease.Linear));
            }
        }).AddTo(this.gameObject);

        content.SetActive(true);
        TransFever.gameObject.SetActive(true);
        yield return new WaitForSeconds(TransFever.DOScale(1, 0.2f).SetEase(Ease.Linear).Duration());
        yield return new WaitForSeconds(0.5f);
        TransFever.gameObject.SetActive(false);
    }

    public IEnumerator FeverCoroutine(IObserver<Unit> observer)
    {
        StartEffect();
        // Eight ticks make a second; starting from 11 the loop runs 81 ticks and exits once the
        // value falls to 0.875.
        while (remainFeverTime >= 1)
        {
            if (!isPause)
            {
                observer.OnNext(Unit.Default);
                remainFeverTime -= 0.125f;
                rpCount.Value = (int)remainFeverTime;
            }
            yield return new WaitForSeconds(0.125f);
        }
        observer.OnCompleted();
    }

    void StartEffect()
    {
        particle.Play();
        ImageLight.DOFade(1, 1).SetLoops(-1, LoopType.Yoyo).SetId(this.gameObject);
    }

    void StopEffect()
    {
        particle.Stop();
        // Kills only tweens whose id is this GameObject, which is the looping glow fade started in
        // StartEffect.
        DOTween.Kill(this.gameObject, false);
        ImageLight.color = new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// フィーバー終了処理 終わったら「comp」を実行する
    /// </summary>
    /// <param name="comp"></param>
    public void EndFever(System.Action comp)
    {
        StopEffect();
        TransFever.gameObject.SetActive(false);
        //カウントダウン 消す
        TransFever.localScale = new Vector3(1.4f, 1.4f, 1);
        txtCount.transform.SetLocalScaleXY(1);
        txtCount.text = "0";

        objEnd.SetActive(true);

        // The end timer fills over 0.35 s, then after one more second everything is hidden and
        // comp is called.
        DOTween.Sequence()
            .Append(imgEnd.DOFillAmount(1, 0.35f).SetEase(Ease.Linear))
            .Append(DOVirtual.DelayedCall(1.0f, () =>
            {
                imgEnd.fillAmount = 0.0f;
                objEnd.SetActive(false);
                content.SetActive(false);
                comp();
            })
        );

     
    }
}
