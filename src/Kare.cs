/*
 * A tappable character built from sprite parts: it swaps face sprites from a sprite atlas, plays
 * clips through SimpleAnimation, and publishes a TapInfo through UniRx's MessageBroker when
 * tapped. Init must run before use, since it collects the renderers that Face, Show, Hide and
 * FadeOut work on and builds the TapInfo that Tap publishes. Tweens tagged "Face" plus the id
 * delay a return to the default face and are killed when the object is disabled.
 */
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UniRx;

public class Kare : MonoBehaviour, ITap {
    public int id;

    [SerializeField]
    private bool screenIn;
    [SerializeField]
    private UnityEngine.U2D.SpriteAtlas atlas;
    [SerializeField]
    private SpriteRenderer[] charaParts;
    [SerializeField]
    private SpriteRenderer[] faceParts;
    [SerializeField]
    private SpriteRenderer faceBlush;
    [SerializeField]
    private SpriteRenderer faceGlasses;
    [SerializeField]
    private SimpleAnimation simpleAnimation;
    [SerializeField]
    private JSONNode defaultFace;
    [SerializeField]
    private Transform balloon;
    [SerializeField]
    private GameObject objBadge;

    public CircleCollider2D circleCollider2d;

    private TapInfo tap;

    private void OnDisable() {
        if (DOTween.IsTweening("Face" + id)) {
            DOTween.Kill("Face" + id);
        }
    }

    /// <summary>
    /// charaParts takes every SpriteRenderer under this object, face parts included, and resetting
    /// alpha to 1 undoes an earlier Hide or FadeOut transparency. The TapInfo built here is reused,
    /// and only its position changes per tap.
    /// </summary>
    public void Init(bool single, JSONNode defFace, JSONNode otherParts = null) {
        charaParts = GetComponentsInChildren<SpriteRenderer>();
        faceParts = transform.Find("Body bone/Neck bone/head/face").GetComponentsInChildren<SpriteRenderer>();
        defaultFace = defFace;

        Face(defaultFace);

        if (otherParts != null) {
            FaceBlush((bool)otherParts["blush"]);
            FaceGlasses((bool)otherParts["glasses"]);
        }

        foreach (var spr in charaParts) {
            SetAlpha(spr, 1f);
        }
        gameObject.SetActive(true);
        tap = new TapInfo {
            charaId = id,
            isSingle = single
        };
    }

    public void Tap() {
        // The collider stays off after a tap; the owner has to enable it again.
        circleCollider2d.enabled = false;

        Vector3 def = transform.localScale;

        // Bounces to 110% of the current scale over 0.25 s, then snaps back to the saved scale.
        transform.DOScale(def * 1.1f, 0.25f)
            .SetEase(Ease.OutBack)
            .OnComplete(() => {
                this.transform.localScale = def;
            });

        tap.position = transform.position;

        MessageBroker.Default.Publish(tap);
    }

    public float Animation(string clipName) {
        simpleAnimation.CrossFade(clipName, 0.25f);
        float length = simpleAnimation[clipName].length;
        // Default is queued to follow once the clip ends, so every motion returns to idle; the
        // returned length lets callers time what comes next.
        simpleAnimation.CrossFadeQueued("Default", 0.2f, QueueMode.CompleteOthers);
        return length;
    }

    /// <summary>
    /// A new call cancels the pending reset from the previous one, so only the latest reset runs,
    /// length + delay seconds later and ignoring time scale.
    /// </summary>
    public float Animation(string clipName, float delay) {
        if (DOTween.IsTweening("Face" + id)) {
            DOTween.Kill("Face" + id);
        }
        simpleAnimation.CrossFade(clipName, 0.25f);
        float length = simpleAnimation[clipName].length;
        simpleAnimation.CrossFadeQueued("Default", 0.2f, QueueMode.CompleteOthers);
        DOVirtual.DelayedCall(length + delay, () => {
            Face(defaultFace);
            FaceBlush(false);
        }, true).SetId("Face" + id);
        return length;
    }

    public void ShowBalloon(bool badge) {
        objBadge.SetActive(badge);
        balloon.gameObject.SetActive(true);
        // Loops forever between the two sizes under the id Balloon, which HideBalloon kills by
        // that id.
        balloon.DOScale(1.1f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetId("Balloon");
    }

    public void HideBalloon() {
        DOTween.Kill("Balloon", true);
        balloon.gameObject.SetActive(false);
    }

    public void Face(JSONNode node) {
        int i = 1;
        // Entry 0 of the node is skipped; entry i fills faceParts[i - 1] with the atlas sprite
        // named by that string minus its last four characters.
        for (; i < node.Count; i++) {
            var name = (string)node[i];
            faceParts[i - 1].sprite = atlas.GetSprite(name.Remove(name.Length - 4, 4));
        }
        // i ends at node.Count, so the first part cleared is faceParts[node.Count - 1], the part
        // after the last one filled.
        for (i--; i < faceParts.Length; i++) {
            faceParts[i].sprite = null;
        }
    }

    public void FaceGlasses(bool flag) {
        faceGlasses.enabled = flag;
    }

    public void FaceBlush(bool flag) {
        faceBlush.enabled = flag;
    }

    /// <summary>
    /// All parts fade together over 0.5 s to a grey, fully transparent colour.
    /// </summary>
    public Tween FadeOut() {
        Sequence seq = DOTween.Sequence();
        foreach (var spr in charaParts) {
            seq.Join(spr.DOColor(new Color(0.7f, 0.7f, 0.7f, 0f), 0.5f).SetEase(Ease.Linear));
        }
        AudioManager.Instance.PlaySEOneShot("sounds/ses/se_cafe_clear", null);
        return seq;
    }

    public Tween ScreenInOut(float start, float end) {
        screenIn = true;
        return Move(start, end).OnComplete(() => screenIn = false);
    }

    public Tween Move(float start, float end) {
        // Duration is 0.75 s per unit of distance, so moving from -2 to 4 takes 4.5 s. OnStart
        // turns the character toward the target and starts the walk clip.
        float duration = Mathf.Abs(start - end) * 0.75f;
        return transform.DOLocalMoveX(end, duration)
            .OnStart(() => {
                transform.SetDirectionX(end > start);
                simpleAnimation.CrossFade("Walk", 0.25f);
            })
            .SetEase(Ease.Linear);
    }

    public void Pause() {
        Hide();
        // The balloon is hidden only while its scale tween is still running.
        if (DOTween.IsTweening(balloon)) {
            balloon.gameObject.SetActive(false);
        }
        if (screenIn) {
            return;
        }
        circleCollider2d.enabled = false;
    }

    public void Resume() {
        // An enabled collider is taken to mean not paused, and Resume then does nothing.
        if (circleCollider2d.enabled) {
            return;
        }
        Show();
        if (DOTween.IsTweening(balloon)) {
            balloon.gameObject.SetActive(true);
        }
        if (screenIn) {
            return;
        }
        circleCollider2d.enabled = true;
    }

    public void Hide() {
        foreach (var spr in charaParts) {
            SetAlpha(spr, 0f);
        }
    }

    public void Show() {
        foreach (var spr in charaParts) {
            SetAlpha(spr, 1f);
        }
    }

    private void SetAlpha(SpriteRenderer spr, float alpha) {
        // Color is a struct, so the modified copy must be written back for the change to apply.
        Color color = spr.color;
        color.a = alpha;
        spr.color = color;
    }
}
