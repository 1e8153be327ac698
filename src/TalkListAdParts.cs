/*
 * Shows the daily fragment-diamond panel. SetParts lights one icon per collected fragment and
 * shows the claim button only when three are collected and today's claim is unused. Claiming
 * records today's claim, resets fragments, and asks GameManager for one free diamond, opening the
 * diamond popup from the callback.
 */
using DG.Tweening;
using UUTS;
using UnityEngine;
using UnityEngine.UI;

public class TalkListAdParts : MonoBehaviour
{
    [SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private Text _txtMsg;
    [SerializeField]
    private Button _btn;
    [SerializeField]
    private Image _imgDiaBase;
    
    void Awake()
        {
            _btn.onClick.AddListener(() =>
            {
                //かけらが3つ集まっているか
                int count = MovieAdsManager.Instance.GetFragmentDiamondCount();
                // The button is hidden below three fragments, but the count is checked again at
                // click time; a short count only plays the ng sound.
                if (count >= 3)
                {
                   AudioManager.Instance.PlaySE ("sounds/ses/button00");

                    //本日の取得回数を加算※１日に1回
                    MovieAdsManager.Instance.AddTodayLimitFragmentDiamondCount(1);

                    //かけらのカウントをRESET
                    MovieAdsManager.Instance.SetFragmentDiamondCount(0);
                    //ダイヤを1つプラス
                    // The popup is created once the server has added the diamond, so its
                    // before/after balance is right.
                    GameManager.Instance.AddFreePointCount(1, "dia",(int)CallerelManager.PointGiveReason.MOVIE_REWARD, 0, () =>
                    {
                        Canvas canvas = Common.GetActiveSceneCanvas();
                        // Type 0 selects the whole-diamond layout; CreateDialog returns the
                        // prefab, so it is cloned under the active scene canvas here.
                        GameObject obj = FragmentDiamondDialogCreator.CreateDialog(0);
                        Instantiate(obj, canvas.transform);
                    });

                    SetParts();
                }
                else
                {
                    AudioManager.Instance.PlaySE ("sounds/ses/ng");
                }

            });
    }

	// Use this for initialization
	void Start ()
    {
        SetParts();
    }

    private void SetParts()
    {
        int diaCount = MovieAdsManager.Instance.GetFragmentDiamondCount();
        int limitCount = MovieAdsManager.Instance.GetTodayLimitFragmentDiamondCount();

        // The message shows the fragment count out of 3, e.g. 2 / 3.
        _txtMsg.text = string.Format("1日1回限定！動画3回見るとダイヤGET!（かけらの数：{0} / 3）",diaCount);

        if (diaCount >= 3)
        {
            this._btn.gameObject.SetActive(true);
        }
        else
        {
            this._btn.gameObject.SetActive(false);
        }
        

        //本日分取得済みならボタン非表示
        if(limitCount >= 1)
        {
            // Once today's claim is used the button hides even with three fragments, overriding
            // the check above.
            this._btn.gameObject.SetActive(false);
            _txtMsg.text = string.Format("本日分取得済みです。（かけらの数：{0} / 3）",diaCount);
        }

        for (int i = 1; i <= 3; i++)
        {
            Image img = _imgDiaBase.transform.Find("imgDia" + i.ToString()).GetComponent<Image>();
            if (diaCount >= i)
            {
                img.gameObject.SetActive(true);
            }
            else
            {
                img.gameObject.SetActive(false);
            }
        }
    }

    private void ShowMovie()
    {
    }
}
