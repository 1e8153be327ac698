/*
 * Shop screen for buying "dia" points with in-app purchases. Awake adds the footer. Start caches
 * the GameManager and MyIAPManager singletons, registers for the "ProcessPurchase" notification so
 * the count can be redrawn after a purchase, and wires five product buttons to Purchase with their
 * index. The item tab button loads ItemScene. Each purchase button and the tab are ignored while a
 * purchase is in progress or while CallerelManager.CanPointRequest returns false.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// 
/// Daiya
/// </summary>
public class DaiyaScene : MonoBehaviour
{
    GameManager _gameManager;
    MyIAPManager _myIAPManager;

    [SerializeField] Canvas _canvas;
    [SerializeField] Transform _content;
    [SerializeField] RectTransform HaveDiaCounts;  // 持っているダイヤの数
    [SerializeField] Button btnTabItem;
    [SerializeField] Button _btnDia;

    void Awake()
    {
        // The footer is placed under this scene's own canvas, and the scene name is passed to the
        // creator.
        Instantiate(FooterCreator.CreateParts("DaiyaScene"), _canvas.transform);  // パーツ作成・インスタンス生成
    }

    // Start is called before the first frame update
    void Start()
    {
        _gameManager = GameManager.Instance;
        _myIAPManager = MyIAPManager.Instance;
        // The notification name matches the ProcessPurchase method below, which redraws the point
        // count.
        NotificationCenter.DefaultCenter.AddObserver(this, "ProcessPurchase");
        _btnDia.onClick.AddListener(() =>
        {
            // The held-dia dialog is attached to the canvas returned by
            // Common.GetActiveSceneCanvas, not to _canvas.
            var canvas = Common.GetActiveSceneCanvas();
            Instantiate(HaveDiaDialogCreator.CreateDialog(), canvas.transform);  // ダイアログ作成・インスタンス生成
        });

        Button[] btnSale = _content.Find("sale").GetComponentsInChildren<Button>();
        // Buttons are gathered in hierarchy order from the "normal" child, and array index i is
        // wired to Purchase(i). The child needs at least five buttons, or the indexing below
        // throws IndexOutOfRangeException.
        Button[] btnProducts = _content.Find("normal").GetComponentsInChildren<Button>();
        btnProducts[0].onClick.AddListener(() =>
        {
            Debug.Log("ひとつめ");
            // A click is dropped while a purchase is already underway, or while point requests are
            // unavailable; the second case is logged. The same two guards repeat for each button
            // below.
            if (MyIAPManager.Instance.isPurchasing) return;
            if (!CallerelManager.Instance.CanPointRequest())
            {
                Debug.Log("ポイント読み込み失敗しています");
                return;
            }
            _myIAPManager.Purchase(0);
        }
        );
        btnProducts[1].onClick.AddListener(() =>
        {
            if (MyIAPManager.Instance.isPurchasing) return;
            if (!CallerelManager.Instance.CanPointRequest())
            {
                Debug.Log("ポイント読み込み失敗しています");
                return;
            }
            _myIAPManager.Purchase(1);
        });
        btnProducts[2].onClick.AddListener(() =>
        {
            if (MyIAPManager.Instance.isPurchasing) return;
            if (!CallerelManager.Instance.CanPointRequest())
            {
                Debug.Log("ポイント読み込み失敗しています");
                return;
            }
            _myIAPManager.Purchase(2);
        });
        btnProducts[3].onClick.AddListener(() =>
        {
            if (MyIAPManager.Instance.isPurchasing) return;
            if (!CallerelManager.Instance.CanPointRequest())
            {
                Debug.Log("ポイント読み込み失敗しています");
                return;
            }
            _myIAPManager.Purchase(3);
        });
        btnProducts[4].onClick.AddListener(() =>
        {
            if (MyIAPManager.Instance.isPurchasing) return;
            if (!CallerelManager.Instance.CanPointRequest())
            {
                Debug.Log("ポイント読み込み失敗しています");
                return;
            }
            _myIAPManager.Purchase(4);
        });

        // The tab uses the same guards before it loads ItemScene, so the scene can't change while
        // a purchase is in progress or while point requests are unavailable.
        btnTabItem.onClick.AddListener(() =>
        {
            if (MyIAPManager.Instance.isPurchasing) return;
            if (!CallerelManager.Instance.CanPointRequest())
            {
                Debug.Log("ポイント読み込み失敗しています");
                return;
            }
            SceneManager.LoadScene("ItemScene");
        });
        // SetPoint reads _gameManager, so this call must come after the assignment at the top of
        // Start.
        SetPoint();
    }

    void ProcessPurchase()
    {
        Debug.Log("ProcessPurchase");
        SetPoint();
    }

    /// <summary>
    /// 指定ポイントのポイントを取得し設定します。
    /// </summary>
    void SetPoint()
    {
        // The "dia" count from GameManager is written into the HaveDiaCounts display through
        // Common.SetCount.
        var pointCount = _gameManager.GetPointCount("dia");
        Common.SetCount(HaveDiaCounts, pointCount);
    }
}
