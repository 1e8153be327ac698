using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 
/// CacheCheckScene
/// </summary>
public class CacheCheckScene : MonoBehaviour
{
    [SerializeField] Text _txt;
    [SerializeField] Image _imgLogo;

    public UnityEngine.Events.UnityAction _unityAction;

    public string _sceneName = string.Empty;

    void Awake()
    {
        _txt.text = string.Empty;
        // Types "LOADING" over 1.5 seconds and repeats forever; the text is cleared first so each
        // loop starts from empty.
        _txt.DOText("LOADING", 1.5f).SetLoops(-1).Play();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
