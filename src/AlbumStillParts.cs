/*
 * Shows one album still as a button whose look and click behaviour depend on its unlock condition.
 * Init copies fields from a still JSON entry, Awake fetches the albums sprite atlas, and Start
 * uses both: it sets the icon, wires a click handler for the Single, Group or Gacha condition,
 * then calls AlbumStillPartsStateUpdate to set the locks and coin marker. Init must therefore run
 * before Start. A click either opens the full still dialog or, for Single and Group stills not yet
 * opened, a StillOpenDialog that is handed the same open action along with the cost.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using DG.Tweening;
using SimpleJSON;


public class AlbumStillParts : MonoBehaviour
{
    private GameManager gameManager;
    [SerializeField] private Button button;
    [SerializeField] private Image _imgLock_Blue;       // イベント開放画像
    [SerializeField] private Image _imgLock_Pink;       // ガチャ開放画像
    [SerializeField] private Image _imgCoinBase;        // コイン消費エフェクト
    [SerializeField] private Text _txtCoinCost;         // コインコスト（消費後に変更も多く扱いづらいので破棄）
    public int stillNo;
    public JSONObject stillInfo;
    public string iconPath;
    public string condType;
    public int condVal;
    public int stillPattern;
    public int stillPatternNo;
    public string stillPath;
    public int cost;
    private SpriteAtlas _targetSpriteAtlas;

    Dictionary<string, bool> uiDisplayInfo;

    /// <summary>
    /// IconPath, CondType and CondVal are read directly, while the four optional keys fall back to
    /// defaults when absent: StillPattern -1, stillPatternNo 0, StillPath empty and Cost 0.
    /// </summary>
    public void Init(int stillNo, JSONNode stillInfo)
    {
        this.stillNo = stillNo;
        this.iconPath = (string)stillInfo["IconPath"];
        this.condType = (string)stillInfo["CondType"];
        this.condVal = (int)stillInfo["CondVal"];

        if (stillInfo["StillPattern"] != null)
        {
            this.stillPattern = (int)stillInfo["StillPattern"];
        }
        else {
            this.stillPattern = -1;
        }
        if (stillInfo["stillPatternNo"] != null)
        {
            this.stillPatternNo = (int)stillInfo["stillPatternNo"];
        }
        else {
            this.stillPatternNo = 0;
        }

        if (stillInfo["StillPath"] != null)
        {
            this.stillPath = (string)stillInfo["StillPath"];
        }
        else {
            this.stillPath = string.Empty;
        }
        if (stillInfo["Cost"] != null)
        {
            this.cost = (int)stillInfo["Cost"];
        }
        else {
            this.cost = 0;
        }
    }


    /// <summary>
    /// Caches the GameManager and the albums atlas before Start, which needs the atlas to set the
    /// icon sprite.
    /// </summary>
    void Awake()
    {
        gameManager = GameManager.Instance;
        this._targetSpriteAtlas = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/albums");
    }

    // Use this for initialization
    void Start()
    {
        // Registers for the notification whose name matches the AlbumStillPartsStateUpdate method
        // below.
        NotificationCenter.DefaultCenter.AddObserver(this, "AlbumStillPartsStateUpdate");

        // iconPath is used as a sprite name inside the albums atlas.
        button.GetComponent<Image>().sprite = this._targetSpriteAtlas.GetSprite(iconPath);

        // condType selects one of three handlers; any other value leaves the button without a
        // listener and skips every branch of the refresh.
        if (condType.Equals("Single"))
        {
            button.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlaySE("sounds/ses/button00");

                // The open state is read at click time rather than in Start, so a still opened
                // after the list was built goes straight to the full view.
                bool stillOpen = gameManager.IsOpenStill(stillNo);
                // Shared by both branches: the open state runs it at once, and the closed state
                // hands it to StillOpenDialogCreator together with the cost.
                System.Action action = () =>
                {
                    Canvas canvas = Common.GetActiveSceneCanvas();
                    GameObject dialog = AlbumStillDialogCreator.CreateDialog(this.stillPattern, this.stillPatternNo, this.stillPath);
                    // Passing false keeps the prefab's local layout under the canvas instead of
                    // preserving its world position.
                    dialog.transform.SetParent(canvas.transform, false);
                };
                if (stillOpen)
                {
                    Debug.Log("Single全画面ダイアログ表示 " + stillPattern);
                    action();
                }
                else
                {
                    Debug.Log("開放ダイアログ" + this.stillNo);
                    Canvas canvas = Common.GetActiveSceneCanvas();
                    GameObject dialog = StillOpenDialogCreator.CreateDialog(this.stillNo, this.iconPath, this.cost, action);
                    dialog.transform.SetParent(canvas.transform, false);
                }
            });
        }
        else if (condType.Equals("Group"))
        {
            string textFilePath = "scenarios/group_stills/" + stillPath;
            // This handler matches the Single one apart from its log line.
            button.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlaySE("sounds/ses/button00");

                bool stillOpen = gameManager.IsOpenStill(stillNo);
                System.Action action = () =>
                {
                    Canvas canvas = Common.GetActiveSceneCanvas();
                    GameObject dialog = AlbumStillDialogCreator.CreateDialog(this.stillPattern, this.stillPatternNo, this.stillPath);
                    dialog.transform.SetParent(canvas.transform, false);
                };
                if (stillOpen)
                {
                    Debug.Log("Group全画面ダイアログ表示 " + this.stillPath);
                    action();
                }
                else
                {
                    Canvas canvas = Common.GetActiveSceneCanvas();
                    GameObject dialog = StillOpenDialogCreator.CreateDialog(this.stillNo, this.iconPath, this.cost, action);
                    dialog.transform.SetParent(canvas.transform, false);
                }
            });
        }
        else  if (condType.Equals("Gacha"))
        {
            button.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlaySE("sounds/ses/button00");

                // There is no else branch, so nothing happens when HaveGacha fails; the refresh
                // also hides the button in that case.
                bool haveGacha = gameManager.HaveGacha(this.condVal, 1);
                if(haveGacha)
                {
                    Debug.Log("Gacha全画面ダイアログ表示 " + this.stillPattern);
                    Canvas canvas = Common.GetActiveSceneCanvas();
                    GameObject dialog = AlbumStillDialogCreator.CreateDialog(this.stillPattern, this.stillPatternNo, this.stillPath);
                    dialog.transform.SetParent(canvas.transform, false);
                }
            });
        }

        // 表示の更新
        AlbumStillPartsStateUpdate();
    }

    /// <summary>
    /// アルバムの状態を更新する
    /// </summary>
    private void AlbumStillPartsStateUpdate() {

        // Each branch hides the button and shows a lock image when the unlock condition fails;
        // otherwise it only adjusts the coin marker and leaves the lock images as they are.
        if (condType.Equals("Single"))
        {
            // The second arguments, HappyEnd (2) here and MiddleRoot (4) for Group, are passed to
            // GameManager as given.
            bool haveSingleCharacterEndingRoot = gameManager.IsSingleCharacterEndingRoot(this.condVal, (int)SingleLimeEnding.HappyEnd);


            // 開放条件が存在しない場合
            if (!haveSingleCharacterEndingRoot)
            {
                // With the button hidden, a locked still takes no clicks.
                this.button.gameObject.SetActive(false);
                
                // 開放が必要な場合はイベント開放
                this._imgLock_Blue.gameObject.SetActive(true);
                this._imgLock_Pink.gameObject.SetActive(false);
                // コイン消費用は入らない
                this._imgCoinBase.gameObject.SetActive(false);

            }
            else {
                // 開放した場合
                bool stillOpen = this.gameManager.IsOpenStill(this.stillNo);
                // Example: if the ending condition is met but IsOpenStill returns false, the coin
                // marker stays visible; once the still is opened, a later refresh hides it.
                if (stillOpen)
                {
                    this._imgCoinBase.gameObject.SetActive(false);
                }
                else
                {
                    this._imgCoinBase.gameObject.SetActive(true);
                }

            }
        }
        else if (condType.Equals("Group"))
        {
            bool haveGroupEndingRoot = gameManager.IsGroupEndingRoot(this.condVal, (int)GroupLimeEnding.MiddleRoot);

            // 開放条件が存在しない場合
            if (!haveGroupEndingRoot)
            {
                this.button.gameObject.SetActive(false);

                // 開放が必要な場合はイベント開放
                this._imgLock_Blue.gameObject.SetActive(true);
                this._imgLock_Pink.gameObject.SetActive(false);
                // コイン消費用は入らない
                this._imgCoinBase.gameObject.SetActive(false);

            }
            else {
                // 開放した場合
                bool stillOpen = this.gameManager.IsOpenStill(this.stillNo);
                if (stillOpen)
                {
                    this._imgCoinBase.gameObject.SetActive(false);
                }
                else
                {
                    this._imgCoinBase.gameObject.SetActive(true);
                }
            }
        }
        else if (condType.Equals("Gacha"))
        {
            // Gacha stills use the pink lock instead of the blue one, and the coin marker ends up
            // hidden whether the gacha is held or not.
            bool haveGacha = gameManager.HaveGacha(this.condVal, 1);

            // 開放条件が存在しない場合
            if (!haveGacha)
            {
                this.button.gameObject.SetActive(false);

                // 開放が必要な場合はガチャ開放
                this._imgLock_Blue.gameObject.SetActive(false);
                this._imgLock_Pink.gameObject.SetActive(true);
            }
            else {
                this._imgCoinBase.gameObject.SetActive(false);
            }
            // 常に入らない
            this._imgCoinBase.gameObject.SetActive(false);
        }
    }
}
