/*
 * Shows a single still image in a dialog that fades in and, when the back button is pressed, fades
 * out and destroys itself. Init loads the sprite from the given path through FileManager and sizes
 * it; the creator calls it on the prefab before the caller instantiates it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

/// <summary>
/// ミニスチルを表示するダイアログです。
/// </summary>
public class MiniStillDialog : MonoBehaviour
{
    public string path = string.Empty;

    [SerializeField]
    Image Image;

    [SerializeField]
    Button ButtonBack;

    public void Init(string path)
    {
        Debug.Log("MiniStillDialog Init");

        this.path = path;
        var sp = FileManager.Instance.GetSpriteFromFile(path);
        Image.sprite = sp;

        Image.SetNativeSize();
        var s = 1f;

        // Sprites wider than they are tall are scaled to 0.66597295 of native size, and all others
        // stay at 1, so a 1200×800 sprite shows at about 799×533.
        if (sp.bounds.size.x > sp.bounds.size.y)
        {
            s = 0.66597295f;
        }
        else
        {
            s = 1f;
        }

        Image.transform.localScale = new Vector3(s, s);
    }

    void OnClick()
    {
    }

    // Use this for initialization
    void Awake()
    {
        Debug.Log("MiniStillDialog Awake");

        ButtonBack.OnClickAsObservable().Subscribe(_ =>
        {
            endAnimation();
            Debug.Log("Destroy");
        });

        startAnimation();
    }

    void Start()
    {
        Debug.Log("MiniStillDialog Start");
    }

    private void startAnimation()
    {
        // Alpha is forced to 0 first so the 0.25-second fade always starts from fully transparent.
        var cGroup = GetComponent<CanvasGroup>();
        cGroup.alpha = 0f;
        cGroup.DOFade(1, 0.25f);
    }

    /// <summary>
    /// 消えるアニメーション
    /// </summary>
    private void endAnimation()
    {
        var _canvasGroup = GetComponent<CanvasGroup>();
        _canvasGroup.DOFade(0, 0.25f).
            OnComplete(() =>
            {
                Destroy(this.gameObject);
            });
    }

    private void OnEnable()
    {
        startAnimation();
    }
}
