/*
 * Runs a two-character dialogue scene. It spawns a left and a right Kare through
 * PartTimeTalkManager, walks them on screen, then steps through a JSON scenario array one entry
 * per click, typing each line into the speaker's text box. SetTalk covers the whole normal flow
 * and waits for a character tap before the first line. Init, SetCharacter, ScreenIn, ReadyTalk and
 * SetReceiver split that flow into steps, and Init must run before SetCharacter because it fills
 * talkManager. StartDiaryTalk is a diary variant that starts talking without a tap and adds a skip
 * button; every path ends in FinishTalk, which runs the callbacks and destroys both characters and
 * this object.
 */
using System;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GroupTalk : MonoBehaviour {
	[SerializeField]
	private Tween tween;

	[SerializeField]
	private PartTimeTalkManager talkManager;

	[SerializeField]
	public Kare kareL;

	[SerializeField]
	public Kare kareR;

	[SerializeField]
	private Image imgDiaryBg;

	[SerializeField]
	private Button btnNext;

	[SerializeField]
	private Button btnSkip;

	[SerializeField]
	private Image imgBalloonL;

	[SerializeField]
	private Image imgBalloonR;

	[SerializeField]
	private Text textL;

	[SerializeField]
	private Text textR;

	private GroupTalkData talkData;

	private int num;

	/// <summary>
	/// Scenario array; each entry is read for charaId, text, faceId, motionId, blush and glasses.
	/// </summary>
	private JSONNode mmTalks;

	private JSONNode mmCurrentTalk;

	/// <summary>
	/// Index into mmTalks of the line being shown; only OnNext advances it.
	/// </summary>
	private int currentTalkProg;

    private bool isDiary;

    private bool isPause;

    /// <summary>
    /// True while a line is still being typed, so that OnNext finishes the typing instead of
    /// advancing.
    /// </summary>
    private bool isRunning;

    /// <summary>
    /// Set by FinishTalk so that late clicks on Next do nothing.
    /// </summary>
    private bool isFinish;

	/// <summary>
	/// Called at the start of the non-diary exit sequence, before the characters move.
	/// </summary>
	private Action endAction;

	/// <summary>
	/// Called when the characters start fading out, before this object is destroyed.
	/// </summary>
	private Action compAction;

    /// <summary>
    /// The init node is looked up by each character's id as a string to get its starting blush and
    /// glasses; face 1 is the default face used throughout this class.
    /// </summary>
    public void SetTalk(int idL, int idR, JSONNode scenario, JSONNode init, Action end, Action compAct, bool badge = false)
    {
        talkManager = PartTimeTalkManager.Instance;
        mmTalks = scenario;
        endAction = end;
        compAction = compAct;

        kareL = talkManager.CreateKare(idL);
        kareR = talkManager.CreateKare(idR);
        kareL.Init(false, talkManager.GetFaceData(kareL.id, 1), init[kareL.id.ToString()]);
        kareR.Init(false, talkManager.GetFaceData(kareR.id, 1), init[kareR.id.ToString()]);
        kareL.transform.SetPositionXY(talkManager.startL);
        kareR.transform.SetPositionXY(talkManager.startR);

        // Taps stay off for the first 0.5 s, then both characters walk in at once through Join,
        // and only after that does ReadyTalk show the right balloon and turn taps back on. The
        // true argument makes the delay ignore time scale.
        tween = DOTween
            .Sequence()
            .Append(DOVirtual.DelayedCall(0.5f, () => SetTapEnable(false), true))
            .AppendCallback(() => AudioManager.Instance.PlaySE("sounds/ses/se_cafe_bell", null))
            .Append(talkManager.ScreenIn(0, kareR))
            .Join(talkManager.ScreenIn(1, kareL))
            .AppendCallback(() => {
                MotionLR(Const.MOTION_STATES.Default.ToString());
                ReadyTalk(badge);
            })
            ;
        // Any tap message with a nonzero charaId starts the talk. The colliders are turned off
        // first so further taps on these characters cannot start it again, and the Next button is
        // wired only here, after that first tap.
        MessageBroker.Default.Receive<TapInfo>().TakeUntilDestroy(gameObject).Subscribe(tap => {
            if (tap.charaId != 0) {
                kareL.circleCollider2d.enabled = false;
                kareR.circleCollider2d.enabled = false;
                kareR.HideBalloon();
                btnNext.gameObject.SetActive(true);
                btnNext.OnClickAsObservable().TakeUntilDestroy(this.gameObject).Subscribe(_ => {
                    OnNext();
                });
                ShowTalk();
            }
        });
    }

    /// <summary>
    /// Step-wise setup: stores the manager, scenario and completion callback without creating
    /// characters; SetCharacter relies on the talkManager set here.
    /// </summary>
    public void Init(JSONNode scenario, Action compAct)
    {
        talkManager = PartTimeTalkManager.Instance;
        mmTalks = scenario;
        compAction = compAct;
    }

    private void MotionLR(string motionName) {
        kareL.Animation(motionName);
        kareR.Animation(motionName);
    }

    /// <summary>
    /// Same creation and placement as in SetTalk but with no entrance animation; ScreenIn walks
    /// them in afterwards.
    /// </summary>
    public void SetCharacter(int idL, int idR, JSONNode otherParts) {
        kareL = talkManager.CreateKare(idL);
        kareR = talkManager.CreateKare(idR);

        kareL.Init(false, talkManager.GetFaceData(kareL.id, 1), otherParts[kareL.id.ToString()]);
        kareR.Init(false, talkManager.GetFaceData(kareR.id, 1), otherParts[kareR.id.ToString()]);

        kareL.transform.SetPositionXY(talkManager.startL);
        kareR.transform.SetPositionXY(talkManager.startR);
    }

    /// <summary>
    /// Step-wise counterpart of the tap subscription in SetTalk; it has to be in place before
    /// ReadyTalk enables taps, or the first tap goes unheard.
    /// </summary>
    public void SetReceiver() {
        MessageBroker.Default.Receive<TapInfo>().TakeUntilDestroy(gameObject).Subscribe(tap => {
            if (tap.charaId != 0) {
                SetTapEnable(false);
                kareR.HideBalloon();
                btnNext.gameObject.SetActive(true);
                btnNext.OnClickAsObservable().TakeUntilDestroy(gameObject).Subscribe(_ => {
                    OnNext();
                });
                ShowTalk();
            }
        });
    }

    /// <summary>
    /// compAct runs after both characters have arrived and switched to the default motion, for
    /// example to call ReadyTalk.
    /// </summary>
    public void ScreenIn(Action compAct) {
        tween = DOTween
            .Sequence()
            .Append(talkManager.ScreenIn(0, kareR))
            .Join(talkManager.ScreenIn(1, kareL))
            .AppendCallback(() => {
                MotionLR(Const.MOTION_STATES.Default.ToString());
                compAct();
            })
            ;
    }

    /// <summary>
    /// Only the right character shows the balloon; badge toggles the badge object on it.
    /// </summary>
    public void ReadyTalk(bool badge = false)
    {
        kareR.ShowBalloon(badge);
        SetTapEnable(true);
    }

    public void SetTapEnable(bool value)
    {
        kareL.circleCollider2d.enabled = value;
        kareR.circleCollider2d.enabled = value;
    }

    /// <summary>
    /// kareIds needs at least two entries: index 0 becomes the left character and index 1 the
    /// right.
    /// </summary>
    public void StartDiaryTalk(int[] kareIds, JSONNode scenario, JSONNode init, Action compAct) {
        isDiary = true;
        talkManager = PartTimeTalkManager.Instance;
        mmTalks = scenario;
        compAction = compAct;

        // Opaque white makes the diary background visible; FinishTalk fades it back out.
        imgDiaryBg.color = new Color(1, 1, 1);

        kareL = talkManager.CreateKare(kareIds[0]);
        kareR = talkManager.CreateKare(kareIds[1]);

        kareL.Init(false, talkManager.GetFaceData(kareL.id, 1), init[kareL.id.ToString()]);
        kareR.Init(false, talkManager.GetFaceData(kareR.id, 1), init[kareR.id.ToString()]);

        // X comes from the normal start points and Y from diaryPosi, so the pair stands level with
        // the diary.
        kareL.transform.SetPositionXY(talkManager.startL.position.x, talkManager.diaryPosi.position.y);
        kareR.transform.SetPositionXY(talkManager.startR.position.x, talkManager.diaryPosi.position.y);

        RectTransform bg = imgDiaryBg.GetComponent<RectTransform>();
        // Centred anchors with a 40-unit upward offset place the background at the middle of its
        // parent.
        bg.anchorMin = new Vector2(0.5f, 0.5f);
        bg.anchorMax = new Vector2(0.5f, 0.5f);
        bg.anchoredPosition = new Vector2(0, 40f);

        // Sorting order 40 draws the characters in front of sprites with a lower order.
        kareL.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 40;
        kareR.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 40;

        tween = DOTween.Sequence()
            .Append(talkManager.ScreenIn(0, kareR))
            .Join(talkManager.ScreenIn(1, kareL))
            .AppendCallback(() => {
                kareL.Face(talkManager.GetFaceData(kareL.id, 1));
                kareR.Face(talkManager.GetFaceData(kareR.id, 1));
                kareL.Animation(Const.MOTION_STATES.Default.ToString());
                kareR.Animation(Const.MOTION_STATES.Default.ToString());
            })
            .Append(DOVirtual.DelayedCall(0.5f, () =>
            {
                // Half a second after arrival, Next and Skip are wired and the first line starts
                // at once, with no tap needed.
                btnNext.gameObject.SetActive(true);
                btnNext.OnClickAsObservable().TakeUntilDestroy(gameObject).Subscribe(_ => {
                    OnNext();
                });
                btnSkip.gameObject.SetActive(true);
                btnSkip.OnClickAsObservable().TakeUntilDestroy(gameObject).Subscribe(_ => {
                    OnSkip();
                });
                ShowTalk();
            }, true));
    }

    /// <summary>
    /// A click while a line is typing only completes it; the following click advances. Example:
    /// with 3 lines, the click after index 2 is fully shown moves the index to 3, and ShowTalk then
    /// finishes the talk.
    /// </summary>
    private void OnNext() {
        if (isFinish) return;

        if (isRunning) {
            ShowTalkAll();
        } else {
            currentTalkProg++;
            ShowTalk();
        }
    }

    private void OnSkip() {
        FinishTalk();
    }

    private void ShowTalk() {
        // An index past the end of the array yields a SimpleJSON node that compares equal to null,
        // which ends the talk.
        if (mmTalks[currentTalkProg] == null) {
            FinishTalk();
        } else {
            isRunning = true;
            // Both texts are cleared so the previous speaker's line does not remain.
            textL.text = string.Empty;
            textR.text = string.Empty;

            mmCurrentTalk = mmTalks[currentTalkProg];

            // glasses 0 shows none, 1 only left, 2 only right, 3 both; any other value leaves both
            // as they were.
            switch (mmCurrentTalk["glasses"].AsInt) {
                case 0:
                    kareL.FaceGlasses(false);
                    kareR.FaceGlasses(false);
                    break;
                case 1:
                    kareL.FaceGlasses(true);
                    kareR.FaceGlasses(false);
                    break;
                case 2:
                    kareL.FaceGlasses(false);
                    kareR.FaceGlasses(true);
                    break;
                case 3:
                    kareL.FaceGlasses(true);
                    kareR.FaceGlasses(true);
                    break;
            }

            var message = (string)mmCurrentTalk["text"];
            message = Common.GetUserNameReplace(message);

            // The left character speaks when charaId matches its id; any other charaId, not only
            // the right id, goes to the right character.
            if (kareL.id == mmCurrentTalk["charaId"].AsInt)
            {
                kareL.Face(talkManager.GetFaceData(kareL.id, mmCurrentTalk["faceId"].AsInt));
                // motionId is used as an index into Const.MINI_CHARA_MOTION_STATES, so it must
                // fall within that array.
                kareL.Animation(Const.MINI_CHARA_MOTION_STATES[mmCurrentTalk["motionId"].AsInt]);
                kareL.FaceBlush(mmCurrentTalk["blush"].AsBool);
                imgBalloonR.enabled = false;
                imgBalloonL.enabled = true;
                // Typing takes 0.07 s per character at a linear pace, so a 20-character line takes
                // 1.4 s. The completion handler clears isRunning and writes the full text, and
                // ShowTalkAll reaches it by completing the tween.
                tween = textL.DOText(message, (message.Length * 0.07f)).SetEase(Ease.Linear).OnComplete(() =>
                {
                    isRunning = false;
                    textL.text = message;
                });
            }
            else
            {
                kareR.Face(talkManager.GetFaceData(kareR.id, mmCurrentTalk["faceId"].AsInt));
                kareR.Animation(Const.MINI_CHARA_MOTION_STATES[mmCurrentTalk["motionId"].AsInt]);
                kareR.FaceBlush(mmCurrentTalk["blush"].AsBool);
                imgBalloonL.enabled = false;
                imgBalloonR.enabled = true;
                tween = textR.DOText(message, (message.Length * 0.07f)).SetEase(Ease.Linear).OnComplete(() =>
                {
                    isRunning = false;
                    textR.text = message;
                });
            }
        }
    }

    private void FinishTalk() {
        // The typing tweens are killed without completing, so their handlers don't run; isFinish
        // is what stops further input.
        isFinish = true;
        btnSkip.gameObject.SetActive(false);
        textL.DOKill();
        textR.DOKill();
        textL.text = string.Empty;
        textR.text = string.Empty;
        imgBalloonL.enabled = false;
        imgBalloonR.enabled = false;

        if (!isDiary) {
            kareL.Face(talkManager.GetFaceData(kareL.id, 1));
            kareR.Face(talkManager.GetFaceData(kareR.id, 1));

            // endAction fires first, then both characters move together and each switches to face
            // 5 with a jump as it arrives. One second later both fade out and compAction runs; the
            // joined 1.5 s delay starts at the same moment, so destruction comes 0.5 s after the
            // fade begins, matching the 0.5 s fade in Kare.FadeOut.
            tween = DOTween.Sequence()
                .AppendCallback(() => {
                    if (endAction != null) endAction();
                })
                .Append(talkManager.NearL(kareL)
                    .OnComplete(() => {
                        kareL.FaceBlush(false);
                        kareL.Face(talkManager.GetFaceData(kareL.id, 5));
                        kareL.Animation(Const.MOTION_STATES.Jump.ToString());
                    }))
                .Join(talkManager.NearR(kareR)
                    .OnComplete(() => {
                        kareR.FaceBlush(false);
                        kareR.Face(talkManager.GetFaceData(kareR.id, 5));
                        kareR.Animation(Const.MOTION_STATES.Jump.ToString());
                    }))
                .Append(DOVirtual.DelayedCall(1f, () => {
                    kareL.FadeOut();
                    kareR.FadeOut();
                    if (compAction != null) compAction();
                }, true))
                .Join(DOVirtual.DelayedCall(1.5f, () => {
                    Destroy(kareL.gameObject);
                    Destroy(kareR.gameObject);
                    Destroy(gameObject);
                }, true));
        } else {
            // Diary mode skips the approach: the characters fade at once and the background fades
            // over 0.55 s, after which compAction runs and everything is destroyed.
            kareL.FadeOut();
            kareR.FadeOut();
            imgDiaryBg.DOFade(0f, 0.55f).OnComplete(() =>
            {
                if (compAction != null) compAction();
                Destroy(kareL.gameObject);
                Destroy(kareR.gameObject);
                Destroy(gameObject);
            });
        }
    }

    /// <summary>
    /// DOKill(true) completes the typing tweens, so their OnComplete handlers show the full text
    /// and clear isRunning.
    /// </summary>
    private void ShowTalkAll() {
        textL.DOKill(true);
        textR.DOKill(true);
    }

    /// <summary>
    /// Only the tween held in the tween field is paused; other running tweens, such as a balloon
    /// loop, keep going. Kare.Pause also hides the characters.
    /// </summary>
    public void Pause(bool pause) {
        if (pause) {
            if (tween != null) tween.Pause();
            kareL.Pause();
            kareR.Pause();
        } else {
            if (tween != null) tween.Play();
            kareL.Resume();
            kareR.Resume();
        }
    }

    /// <summary>
    /// Changes only sprite alpha; colliders and balloons are left as they are.
    /// </summary>
    public void Visible(bool show) {
        if (show) {
            kareL.Show();
            kareR.Show();
        } else {
            kareL.Hide();
            kareR.Hide();
        }
    }
}
