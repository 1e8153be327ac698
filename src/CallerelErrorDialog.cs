/*
 * Shows a modal error whose title comes from a game state and whose message carries an error code,
 * sliding up and fading in while enabled. Awake builds the texts once from the public state and
 * requestStatus fields, so these must hold their values before the object first wakes;
 * CallerelErrorDialogCreator writes them on the prefab before returning it. The active scene
 * decides the flow: outside TitleScene a button returns to the title, while inside it the button
 * is hidden and the user is told to restart.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CallerelErrorDialog : MonoBehaviour
{
    [SerializeField]
    private Text _txtTitle;

    [SerializeField]
    private Text _txtMessage;

    [SerializeField]
    private Button _btnYes;

    public int state = 0;
    public int requestStatus = 0;

    [SerializeField]
    private RectTransform rtDialog;

    void Awake()
    {
        Debug.Log("CallerelErrorDialog Awake");

        // Any state other than maintenance or service stop falls through to the connection-error
        // title.
        if (state == (int)Callerel.GameState.GAME_MAINTENANCE)
        {
            _txtTitle.text = "メンテナンス中";
        }
		else
		{
			if (state == (int)Callerel.GameState.GAME_DETH)
			{
				_txtTitle.text = "サービス停止";
			}
			else
			{
				_txtTitle.text = "接続エラー";
			}
		}

		if (!MultiSceneManager.Instance._activeScene.Equals("TitleScene"))
        {
            _txtMessage.text = "タイトルに戻ります\nエラーコード : " + requestStatus;
            _btnYes.gameObject.SetActive(true);
        }
        else
        {
			_txtMessage.text = "通信環境の良いところで\nアプリを再起動してください\nエラーコード : " + requestStatus;
			_btnYes.gameObject.SetActive(false);
        }

        _btnYes.onClick.AddListener(() =>
        {
            // The scene is checked again at click time rather than reusing the result from Awake.
            if (!MultiSceneManager.Instance._activeScene.Equals("TitleScene"))
            {
                SceneManager.LoadScene("TitleScene");
            }
            else
            {
                Destroy(this.gameObject);
            }
        });
    }

    void Start()
    {
        Debug.Log("CallerelErrorDialog Start");
    }

    void startAnimation()
    {
        float duration = 0.25f;

        // Starts the panel below the screen at minus half the scene canvas height in local Y, e.g.
        // a canvas 1920 tall gives -960, then tweens its world Y to 0 over 0.25 s while the
        // CanvasGroup fades in.
        rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2f);
        rtDialog.DOMoveY(0f, duration).SetEase(Ease.OutCirc);

        var cg = this.GetComponent<CanvasGroup>();
        cg.DOFade(1.0f, duration);
    }
    /// <summary>
    /// Fades the CanvasGroup to transparent over 0.25 s and only then calls action, if one was
    /// given.
    /// </summary>
    public void endAnimation(System.Action action = null)
    {
        var cg = this.GetComponent<CanvasGroup>();
        cg.DOFade(0f, 0.25f).OnComplete(() =>
        {
            if (action != null)
            {
                action();
            }
        });
    }
    private void OnEnable()
    {
        startAnimation();
    }

    private void OnDisable()
    {
        endAnimation();
    }
}
