/*
 * Shows a dialog of outside links. Each link button plays a sound and opens a URL, and the close
 * button destroys the dialog after its exit effect. A saved integer under _strTwitterOpenKey
 * decides whether the follow button first opens TwitterQuestDialog or goes straight to the follow
 * page. The same integer decides whether the reward badge is shown. TwitterQuestDialog posts the
 * notification named by _strOnOpenChoidariTwitterKey after setting that flag, which hides the
 * badge while this dialog stays open.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RelatedSitesDialog : MonoBehaviour
{
	[SerializeField]
	private Button _btnClose;

	[SerializeField]
	private Button _btnOfficialSite;        // 公式サイト
	[SerializeField]
	private Button _btnChoidariTwitter;     // チョイダリーTwitter
	[SerializeField]
	private Button _btnTelvovoTwitter;         // 告知Twitter

	[SerializeField]
	private DialogEffectCommon _dialogEffect;

	[SerializeField]
	private Transform _trChoidariTwitterBatch;          // チョイダリーTwitterフォロー報酬

	/// <summary>
	/// These keys are exposed through static getters so that TwitterQuestDialog saves and posts
	/// under the same names. The notification key matches the method onOpenChoidariTwitter below.
	/// </summary>
	static private string _strTwitterOpenKey = "isChoidariTwitterOepn";
	static private string _strOnOpenChoidariTwitterKey = "onOpenChoidariTwitter";


	public static string getIsTwitterOpenKey ()
	{
		return _strTwitterOpenKey;
	}

	public static string getOnOpenChoidariTwitterKey ()
	{
		return _strOnOpenChoidariTwitterKey;
	}

	// Use this for initialization
	void Start ()
	{
		_btnClose.onClick.AddListener (delegate () {
			AudioManager.Instance.PlaySE ("sounds/ses/cancell");
			_dialogEffect.endAnimation (() => {
				Destroy (gameObject);
			});
		});

		// チョイダリーWeb
		_btnOfficialSite.onClick.AddListener (delegate () {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");
			// 公式サイト
			Application.OpenURL ("https://www.game-studio.example/app/");
		});

		// チョイダリーTwitter
		_btnChoidariTwitter.onClick.AddListener (delegate () {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");
			// フラグ立ってなかったらダイアログ生成
			int isChoidariTwitterOepn = SaveData.GetInt (_strTwitterOpenKey, 0);
			// A value of 0, which is also what is returned when nothing is saved, opens the quest
			// dialog. Any other value goes straight to the follow page.
			if(isChoidariTwitterOepn == 0)
			{
                TwitterQuestDialogCreator.CreateDialog ();			// Twitter機能一時オープン
			}else{
                Application.OpenURL ("https://twitter.com/intent/follow?screen_name=ExampleGameInfo");
            }
		});

		// 告知Twitter
		_btnTelvovoTwitter.onClick.AddListener (delegate () {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");
			Application.OpenURL ("https://twitter.com/ExampleStudio");
		});

		// The flag is read again here so the badge shows only while it is still 0.
		int isChoidariTwitterOepn = SaveData.GetInt (_strTwitterOpenKey, 0);

		// ちょいだりーTwitterバッチ
		_trChoidariTwitterBatch.gameObject.SetActive(isChoidariTwitterOepn == 0);

		// 通知登録
		NotificationCenter.DefaultCenter.AddObserver(this, getOnOpenChoidariTwitterKey());
	}

	// Update is called once per frame
	void Update ()
	{

	}


	/// <summary>
	/// ちょいだりーTwitter機能がオープンした場合、感知して見えなくする用。
	/// NotificationCneterで受け取り、呼び出す。
	/// </summary>
	void onOpenChoidariTwitter()
	{
		// Hides the badge without rereading the saved flag, because the post comes right after the
		// flag is saved.
		_trChoidariTwitterBatch.gameObject.SetActive(false);
	}

}
