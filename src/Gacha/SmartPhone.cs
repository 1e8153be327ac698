/*
 * Plays the gacha phone reveal. ShowSmartPhone runs a fixed DOTween sequence of slide in, balloon
 * pop and fade to full, then calls its callback and destroys the object. ShowTicketSmartPhone runs
 * a similar entry and then waits for a tap. Tap plays the voice line reveal and the fade-outs,
 * clears the children, calls the callback stored by ShowTicketSmartPhone and finally destroys the
 * object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;


namespace Gacha {
    public class SmartPhone : MonoBehaviour
    {
        [SerializeField] private Image ImageFade;
        [SerializeField] private Image ImageBg;
        [SerializeField] private Transform gachaPhone;
        [SerializeField] private Transform gachaBalloon;

        //チケット用
        [SerializeField] private Image _imgLight01;
        [SerializeField] private Image _imgLight03;
        [SerializeField] private Image _imgVoiceTextFrame;
        [SerializeField] private Text _txtVoice;
        [SerializeField] private Text _txtTap;
        [SerializeField] private Button _btnTap;
        [SerializeField] private ParticleSystem _particle;
        [SerializeField] private Image _ImgFade2;

        /// <summary>
        /// Holds the callback saved by ShowTicketSmartPhone for Tap to call; ShowSmartPhone does
        /// not set it.
        /// </summary>
        [SerializeField] private Action action;
        [SerializeField] private string _voiceFileName;

        public void ShowSmartPhone(Action callBack)
        {
            var sequence = DOTween.Sequence();
            
            // Appended tweens run one after another, and each step starts its sound in OnStart,
            // when that step begins.
            sequence.Append(gachaPhone.DOLocalMoveY(0, 1.0f).SetEase(Ease.OutBack))
                    .Append(gachaBalloon.DOScale(1.0f, 0.25f).SetEase(Ease.OutBack).SetDelay(0.75f).OnStart(() => {
                        AudioManager.Instance.PlaySE("sounds/ses/se_show_gacha");
                    }))
                    .Append(ImageFade.DOFade(1.0f, 1.5f).SetEase(Ease.Linear).SetDelay(1.0f).OnStart(() => {
                        AudioManager.Instance.PlaySE("sounds/ses/gacha_se");
                    }));
            
            // The callback runs before the destroy call, while the fade image is still at full
            // alpha.
            sequence.OnComplete(()=> {
                callBack();
                Destroy(this.gameObject);
            });
        }

        public void ShowTicketSmartPhone(string voiceText, string voiceFileName, Action callBack) {
            action = callBack;
            // Line breaks are stripped so the voice line shows as one run of text.
            _txtVoice.text = voiceText.Replace("\n", string.Empty);
            _voiceFileName = voiceFileName;
            _btnTap.onClick.AddListener(() => { Tap(); });
            
            var sequence = DOTween.Sequence();
            sequence.Append(gachaPhone.DOLocalMoveY(0, 1.0f).SetEase(Ease.OutBack))
                    .Append(gachaBalloon.DOScale(1.0f, 0.25f).SetEase(Ease.OutBack).SetDelay(0.75f).OnStart(() => {
                        AudioManager.Instance.PlaySE("sounds/ses/se_show_gacha");
                    }))
                    .Join(_imgLight01.transform.DOScale(1.0f, 0.25f).SetEase(Ease.OutBack))
                    .Join(_imgLight03.transform.DOScale(1.0f, 0.25f).SetEase(Ease.OutBack))
                    .AppendCallback(() => {
                        _txtTap.DOFade(1f, 1.25f).SetEase(Ease.OutBack).SetLoops(-1, LoopType.Restart);
                        _imgLight01.transform.DOLocalRotate(Vector3.forward, 0.025f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
                        _btnTap.interactable = true;
                    });
        }

        private void Tap() {
            // The button is turned off at once so a second tap cannot start another sequence.
            _btnTap.interactable = false;
            
            var sequence = DOTween.Sequence();
            sequence.Append(ImageFade.DOFade(1.0f, 2.0f).SetEase(Ease.Linear).SetDelay(0.5f).OnStart(() => {
                        AudioManager.Instance.PlaySE("sounds/ses/gacha_se");
                    }))
                    .Append(_imgVoiceTextFrame.DOFillAmount(1f, 0.25f).OnStart(() => {
                        AudioManager.Instance.PlaySE("sounds/ses/se_cafe_clear");
                    }).OnComplete(() => {
                        _particle.Play();
                    }))
                    .Append(_txtVoice.DOFade(1.0f, 1f).OnStart(() => {
                        // The voice clip path is built from the name given to
                        // ShowTicketSmartPhone.
                        AudioManager.Instance.PlayVoice(string.Format("sounds/getgacha/{0}", _voiceFileName));
                    }))
                    .AppendInterval(2f)
                    .Append(_ImgFade2.DOFade(1.0f, 1.25f).SetEase(Ease.Linear).OnComplete(() => {
                        ImageBg.color = Color.white;
                        
                        // The children are removed before the callback runs; the object itself is
                        // destroyed when the whole sequence completes.
                        foreach (Transform child in transform) {
                            Destroy(child.gameObject);
                        }
                        
                        action();
                    }))
                    .Join(ImageBg.DOFade(0.0f, 0.5f).SetEase(Ease.Linear))
                    .OnComplete(() => {
                        Destroy(this.gameObject);
                    });
        }
	}
}
