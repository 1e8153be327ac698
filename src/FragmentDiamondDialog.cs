/*
 * Shows the reward popup for a whole diamond or a diamond fragment. Awake sets the texts and
 * lights fragment icons from type, and both buttons play a sound and destroy the popup. type must
 * be set before Awake, which reads it once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FragmentDiamondDialog : MonoBehaviour
{
	private GameManager gameManager;

	[SerializeField]
	private Text _txtPoint;
	[SerializeField]
	private Image _imgDiaBase;
	[SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private Text _txtMsg;
    [SerializeField]
	private Button _btnClose;
	[SerializeField]
	private Button _btnYes;

    public int type;

	public void Init (int type)
	{
        this.type = type;
    }

	void Awake()
	{
        //ダイヤをゲットした場合はかけらを3つ表示
        int diaCount = 3;
        if (this.type == 0)
        {
            //ダイヤ獲得
            _txtTitle.text = "ダイヤをゲットしました！";
            int diaCountTmp = GameManager.Instance.GetPointCount("dia");
            // The stored diamond count already includes the new diamond, so a count of 5 shows 4 →
            // 5.
            _txtMsg.text = string.Format("所持数 : {0} → {1}",diaCountTmp-1,diaCountTmp);
		}
        else
        {
            //かけら獲得
            _txtTitle.text = "ダイヤのかけらをゲットしました！";
            _txtMsg.text = "※ダイヤのかけらを3つあつめると、\nダイヤが1個もらえます。";
            diaCount = MovieAdsManager.Instance.GetFragmentDiamondCount();
        }

		for(int i = 1; i<=3; i++){
			Image img = _imgDiaBase.transform.Find("imgDia"+i.ToString()).GetComponent<Image>();
			// Icons imgDia1 to imgDia3 show up to diaCount: all three for a diamond, two for two
			// fragments.
			if(diaCount >= i){
				
				img.gameObject.SetActive(true);

			}else{
				
				img.gameObject.SetActive(false);

			}
		}
	}
	
	// Use this for initialization
	void Start () 
	{
        _btnClose.onClick.AddListener(() => 
        {
            AudioManager.Instance.PlaySE ("sounds/ses/cancell");
            Destroy(gameObject);
        });

		_btnYes.onClick.AddListener(() => 
        {
            AudioManager.Instance.PlaySE ("sounds/ses/cancell");
			Destroy(gameObject);
        });
	}
}
