/*
 * Plays a looping demo of tapping to fill four power icons on the single home tutorial panel. It
 * also slides and fades the panel in on enable and fades it out on disable. The demo loop is built
 * once in Start and is tagged "HomeSingle", so OnDisable can kill it by that id.
 */
using System;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;

public class HomeSingleTutorialDialog : MonoBehaviour {

    [SerializeField] RectTransform rtDialog = default;

    void Start () {
        // アニメーション
        Image[] power = rtDialog.transform.Find("Power").GetComponentsInChildren<Image>();
        Image[] gauge = rtDialog.transform.Find("Gauge").GetComponentsInChildren<Image>();
        Transform finger = rtDialog.transform.Find("Finger").GetComponent<Transform>();
        Transform circle = rtDialog.transform.Find("imgTapCircle").GetComponent<Transform>();
        var atlas = Resources.Load<SpriteAtlas>("SpriteAtlas/home");
        Sprite powerOn = atlas.GetSprite("icon_power1");
        Sprite powerOff = atlas.GetSprite("icon_power2");
        Sprite gaugeOn = atlas.GetSprite("home_gauge01");
        Sprite gaugeOff = atlas.GetSprite("home_gauge02");
        int count = 0;
        // Ticks every 1.5 s on unscaled time. Counts 0–3 each light power[count] and empty
        // gauge[count], and at count 4 every icon resets, so one cycle takes 7.5 s.
        DOVirtual.DelayedCall(1.5f, () => {
        
            if(count > 3)
            {
                // The reset walks the Power images and uses the same index into gauge, so Gauge
                // must have at least as many entries.
                for (int i = 0; i < power.Length; i++)
                {
                    power[i].sprite = powerOff;
                    gauge[i].sprite = gaugeOn;
                }
                count = 0;
            }
            else {
                // The press pose turns the finger to 48 degrees and shrinks it to 0.9. The rest
                // pose restored 0.5 s later is scale 1 at 36 degrees.
                DOTween.Sequence()
                    .Append(finger.DOLocalRotate(new Vector3(0, 0, 48f), 0.05f))
                    .Join(finger.DOScale(0.9f, 0.05f)
                        .OnComplete(() => {
                            // タップサークル
                            circle.DOScale(1f, 0.25f)
                                .OnComplete(() => {
                                    circle.SetLocalScaleXY(0);
                                });
                            DOVirtual.DelayedCall(0.5f, () => {
                                finger.SetLocalScaleXY(1f);
                                finger.SetEulerAnglesZ(36);
                            }, true);
                            power[count].sprite = powerOn;
                            gauge[count].sprite = gaugeOff;
                            // count advances in the completion callback, so it changes 0.05 s
                            // after the tick.
                            count++;
                        })
                    );
            }
        
        }, true).SetLoops(-1).SetId("HomeSingle");
    }

    void OnDisable() {
        // Stops only the tween with the "HomeSingle" id, and it is not rebuilt when the panel is
        // enabled again.
        DOTween.Kill("HomeSingle");
        endAnimation();
    }

    void startAnimation() {
        float duration = 0.25f;

        // Moves the panel from half a canvas height down to Y 0 over 0.25 s while fading it in.
        rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
        rtDialog.DOMoveY(0, duration).SetEase(Ease.OutCirc);
        var g = this.GetComponent<CanvasGroup>();
        g.DOFade(1, 0.25f);
    }

    public void endAnimation(Action action = null) {
        var g = this.GetComponent<CanvasGroup>();
        g.DOFade(0, 0.25f)
            .OnComplete(() => {
                if (action != null) action();
            });
    }
    void OnEnable() {
        startAnimation();
    }
}
