/*
 * Runs a gacha screen with two draw pools, a diamond pool and a ticket pool, each loaded from a
 * JSON text resource into prize lists and tracked as a reactive collection of not-yet-owned prize
 * indices. Drawing removes a random index from that collection, and removal observers unlock the
 * list entry, save ownership and add item gifts. Tab buttons, arrow buttons and swipes all change
 * one reactive tab value, and its pairwise changes swap the visible page and refresh the header.
 * The UpdateUI delegate is built in Start, so Awake only wires listeners; draws pass through a
 * day-change check, a connection check, a cost dialog and a point deduction before the result
 * animation. A seven-day free diamond draw changes the single-draw button and, when enabled, adds
 * a banner step to UpdateUI.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using SimpleJSON;
using DG.Tweening;
using System;
using UnityEngine.U2D;

namespace Gacha
{
    public class GachaScene : MonoBehaviour
    {

        GameManager gameManager;

        [SerializeField]
        RectTransform _canvas;

        [SerializeField]
        RectTransform _scenarioCanvas;

        [SerializeField]
        SpriteAtlas _spriteAtlas;

        [SerializeField]
        SpriteAtlas _spriteBannerAtlas;

        [SerializeField]
        Sprite _spDiaBanner;

        [SerializeField]
        Sprite _spTicketBanner;

        /// <summary>
        /// Holds positions in the Dia_Gacha JSON array whose prizes are not owned yet; removing an
        /// entry is what counts as winning that prize, because the removal observer saves
        /// ownership.
        /// </summary>
        [SerializeField]
        ReactiveCollection<int> rpRemainDiaGachaListID = new ReactiveCollection<int>();

        /// <summary>
        /// Same role as the diamond list but for Ticket_Gacha positions; here the removal observer
        /// only recolours the list button, and ownership is saved in ConfirmGachaResult.
        /// </summary>
        [SerializeField]
        ReactiveCollection<int> rpRemainTicketGachaID = new ReactiveCollection<int>();

        [SerializeField]
        Transform _tab;

        [SerializeField]
        Transform _gacha;

        [SerializeField]
        GameObject _objFreeBanner;

        [SerializeField]
        GameObject _objFreeProgress;

        [SerializeField]
        Text _txtFreeBanner;

        [SerializeField]
        Image _imgGachaBanner;

        [SerializeField]
        Button _btnDiaGacha1;

        [SerializeField]
        Button _btnDiaGacha5;

        [SerializeField]
        Button _btnTicketGacha1;

        [SerializeField]
        Button _btnGachaProductList;

        [SerializeField]
        Button _btnPlus;

        [SerializeField]
        Button _btnTabDia;

        [SerializeField]
        Button _btnTabTicket;

        [SerializeField]
        Button _btnLeft;

        [SerializeField]
        Button _btnRight;

        [SerializeField]
        Text _txtGachaProductList;

        /// <summary>
        /// Replaced in CreateProductList by the number of JSON entries, so an inspector value has
        /// no effect after Start.
        /// </summary>
        [SerializeField]
        int _maxDiaGachaProduct;

        [SerializeField]
        int _maxTicketGachaProduct;

        [SerializeField]
        GameObject particle;

        /// <summary>
        /// Keyed by the enum name plus the array position, e.g. position 3 becomes "Dia3"; draws
        /// and removal observers build the same key to find a prize's Info node.
        /// </summary>
        Dictionary<string, JSONNode> diaGachaProductInfos = new Dictionary<string, JSONNode>();

        Dictionary<string, JSONNode> ticketGachaProductInfos = new Dictionary<string, JSONNode>();

        [SerializeField]
        Text _txtFreeGachaDay;

        [SerializeField]
        Image _imgFreeGachaProgressBar;

        [SerializeField]
        Transform _transFreeGachaFrame;

        [SerializeField]
        DiaGachaListDialog diaGachaListDialog;

        [SerializeField]
        TicketGachaListDialog ticketGachaListDialog;

        [SerializeField]
        ConfirmGachaDialog confirmGachaDialog;


        /// <summary>
        /// Starts on Ticket; Pairwise on this property drives SwitchGacha, so the first page swap
        /// happens on the first change away from the initial value.
        /// </summary>
        [SerializeField]
        GachaTypeReactiveProperty rpGachaTab = new GachaTypeReactiveProperty(GachaType.Ticket);

        /// <summary>
        /// Assigned in Start, so calling it earlier throws; during the first seven days
        /// ConfirmFreeGachaBanner is chained onto it.
        /// </summary>
        Action UpdateUI;

        [SerializeField]
        SwipeGesture swipeGesture;

        [SerializeField]
        RectTransform _transHeaderCounter;

        [SerializeField]
        Text _txtHeaderCounter;

        public void SetGachaType(GachaType type)
        {
            // ReactiveProperty does not notify when the new value equals the current one, so
            // selecting the tab already shown triggers no switch or sound.
            rpGachaTab.Value = type;
        }

        void PrevGacha()
        {
            // Steps backwards through the enum by position, which assumes its values run from zero
            // without gaps; with two names, stepping back from 0 wraps to 1.
            int index = (int)rpGachaTab.Value;
            index--;

            if (index < 0)
            {
                index = Enum.GetNames(typeof(GachaType)).Length - 1;
            }

            rpGachaTab.Value = (GachaType)Enum.ToObject(typeof(GachaType), index);
        }

        void NextGacha()
        {
            int index = (int)rpGachaTab.Value;
            index++;

            // Wraps past the last name back to 0, mirroring PrevGacha.
            if (index >= Enum.GetNames(typeof(GachaType)).Length)
            {
                index = 0;
            }

            rpGachaTab.Value = (GachaType)Enum.ToObject(typeof(GachaType), index);
        }

        void Awake()
        {
            gameManager = GameManager.Instance;

            // These loads replace whatever atlases were set in the inspector, and the product list
            // built in Start reads its sprites from them.
            _spriteAtlas = Resources.Load<SpriteAtlas>("gacha/gachaAtlas");
            _spriteBannerAtlas = Resources.Load<SpriteAtlas>("SpriteAtlas/gachaFullVoiceAtlas");

            _btnTabDia.onClick.AddListener(() =>
            {
                SetGachaType(GachaType.Dia);
            });

            _btnTabTicket.onClick.AddListener(() =>
            {
                SetGachaType(GachaType.Ticket);
            });

            _btnLeft.onClick.AddListener(() =>
            {
                PrevGacha();
            });

            _btnRight.onClick.AddListener(() =>
            {
                NextGacha();
            });

            _btnDiaGacha1.onClick.AddListener(() =>
            {
                ConfirmGacha(GachaRoll.Roll1);
            });

            _btnDiaGacha5.onClick.AddListener(() =>
            {
                ConfirmGacha(GachaRoll.Roll5);
            });

            // The ticket button also passes Roll1; ConfirmGacha chooses the diamond or ticket path
            // from the current tab, not from the button pressed.
            _btnTicketGacha1.onClick.AddListener(() =>
            {
                ConfirmGacha(GachaRoll.Roll1);
            });

            _btnGachaProductList.onClick.AddListener(() =>
            {
                OnPushProductList();
            });

            _btnPlus.onClick.AddListener(() => {
                MultiSceneManager.Instance.SceneMove("ShopScene", 0);
            });

            // A left swipe steps to the previous tab and a right swipe to the next, the same as
            // the left and right arrow buttons.
            swipeGesture.OnSwipeLeft.Subscribe(_ =>
            {
                PrevGacha();
            });

            swipeGesture.OnSwipeRight.Subscribe(_ =>
            {
                NextGacha();
            });
        }

        void OnDisable()
        {
            // Kills the looping arrow tweens by ID so that re-enabling, which calls MoveArrow
            // again, does not stack a second loop on each arrow.
            DOTween.Kill("LeftArrow");
            DOTween.Kill("RightArrow");
        }

        void MoveArrow()
        {
            // Resets both arrows to ±300 before starting the relative yoyo, so repeated calls
            // always bounce 13 units inward from the same base and never drift.
            _btnLeft.transform.SetLocalPositionX(-300f);
            _btnRight.transform.SetLocalPositionX(300f);
            _btnLeft.transform.DOLocalMoveX(13f, 0.5f).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetId("LeftArrow");
            _btnRight.transform.DOLocalMoveX(-13f, 0.5f).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetId("RightArrow");
        }

        void Start()
        {
            GameObject GachaFooter = FooterCreator.CreateParts("GachaScene");
            Instantiate(GachaFooter, _canvas);

            // The enable trigger is attached here in Start, after the first OnEnable has already
            // run, so it covers only later re-enables; the first refresh is the explicit UpdateUI
            // and MoveArrow calls further down.
            gameObject.OnEnableAsObservable()
                .Subscribe(_ =>
                {
                    UpdateUI();
                    MoveArrow();
                })
                .AddTo(this);

            // Pairwise emits nothing until the property changes, and then hands SwitchGacha both
            // the old and new tab so it can deactivate one and activate the other.
            rpGachaTab
                .Pairwise()
                .Subscribe(tab =>
                {
                    SwitchGacha(tab);
                })
                .AddTo(this);

            // Must run before UpdateUI is first called, since the product counts shown in the
            // header come from the maximum counts and remaining lists that this step fills.
            CreateProductList();

            UpdateUI = () =>
            {
                if (rpGachaTab.Value == GachaType.Dia)
                {
                    setDiaCount();
                    _imgGachaBanner.sprite = _spDiaBanner;
                    // Shows owned over total: with 10 diamond prizes and 3 still unowned, this
                    // displays 7/10.
                    SetProductCount(_maxDiaGachaProduct - rpRemainDiaGachaListID.Count, _maxDiaGachaProduct);
                }
                else
                {
                    setTicketCount();
                    _imgGachaBanner.sprite = _spTicketBanner;
                    SetProductCount(_maxTicketGachaProduct - rpRemainTicketGachaID.Count, _maxTicketGachaProduct);
                }
            };

            // 初回起動時からの経過日数を取得
            var day = gameManager.GetDaySinceFirstLogin();
            // A day value of 7 or less enables the free-draw button styling and the banner; after
            // that neither is applied here.
            if (day <= 7)
            {
                ConfirmFreeGacha();
                // バナー切り替え
                UpdateUI += new Action(ConfirmFreeGachaBanner);
            }

            UpdateUI();
            MoveArrow();

            // ガチャインダクション
            if (PlayerPrefs.GetInt("gacha_Induction", 0) == 1)
            {
                // 一度見た場合はキーを削除
                PlayerPrefs.DeleteKey("gacha_Induction");

                // Runs after the first UpdateUI; because the value changes, Pairwise fires and
                // SwitchGacha shows the diamond page and refreshes again.
                rpGachaTab.Value = GachaType.Dia;
            }

            #region ガチャ演出シナリオ表示
            // Plays a scenario whose key and number were stored in preferences; the flag is
            // cleared first so the scenario shows only once per request.
            if (PlayerPrefs.GetInt("gacha_scenario_loading", 0) == 1)
            {
                PlayerPrefs.SetInt("gacha_scenario_loading", 0);

                string key = PlayerPrefs.GetString("gacha_scenario_key", string.Empty);
                int no = PlayerPrefs.GetInt("gacha_scenario_no", 0);
                // The particle object stays hidden while the scenario dialog exists and is shown
                // again when that dialog is destroyed.
                particle.SetActive(false);

                var obj = Instantiate(ScenarioDialogCreator.CreateDialog(key, no, 0, 0, 0, 1), _scenarioCanvas);
                obj.OnDestroyAsObservable()
                    .Subscribe(_ =>
                    {
                        particle.SetActive(true);
                    })
                    .AddTo(gameObject);
            }
            #endregion
        }

        void CreateProductList()
        {
            // The resource must be a JSON object with Dia_Gacha and Ticket_Gacha arrays; the array
            // lengths become the totals used in the owned/total counter.
            TextAsset gachaProductList = Instantiate(Resources.Load("infos/GachaProductList")) as TextAsset;

            JSONNode bannerNodes = JSONNode.Parse(gachaProductList.text);

            JSONNode diaNodes = bannerNodes["Dia_Gacha"];
            _maxDiaGachaProduct = diaNodes.Count;
            CreateDiaGachaProduct(diaNodes);

            JSONNode ticketNodes = bannerNodes["Ticket_Gacha"];
            _maxTicketGachaProduct = ticketNodes.Count;
            CreateTicketGachaProduct(ticketNodes);
        }

        void CreateDiaGachaProduct(JSONNode node)
        {
            for (int i = 0; i < node.Count; i++)
            {
                // A copy taken inside each loop pass; it names the item, builds the dictionary key
                // and is the value stored in the remaining list.
                int listID = i;

                JSONNode productNode = node[listID];
                JSONNode info = productNode["Info"];
                int gachaID = info["ID"].AsInt;

                string type = info["Type"];
                string subType = info["SubType"];

                // Prizes the player does not have yet go into the remaining list, so the draw pool
                // is exactly the unowned entries.
                bool isHaveDiaGacha = GameManager.Instance.HaveDiaGacha(gachaID, 1, type);

                if (!isHaveDiaGacha)
                {
                    rpRemainDiaGachaListID.Add(listID);
                }

                diaGachaProductInfos.Add(GachaType.Dia.ToString() + listID.ToString(), info);

                // Each item is placed under a parent chosen by the dialog from the prize's Type
                // and SubType, and named after its array position so GetListItem can find it
                // later.
                GameObject itemObj = Instantiate(Resources.Load("Prefabs/GachaListItem_Dia"), diaGachaListDialog.GetItemParent(type, subType)) as GameObject;
                itemObj.name = listID.ToString();
                GachaListItem item = itemObj.GetComponent<GachaListItem>();
                item.gameObject.SetActive(true);
                item.SetProductInfo(productNode["ButtonTitle"], _spriteAtlas.GetSprite(productNode["ButtonIconName"]));
                item.AnLock(isHaveDiaGacha);

                Button button = item.GetProductButton();
                // The button background depends on SubType: Single and Group have their own
                // sprites, and every other value uses the third one.
                switch (subType)
                {
                    case "Single":
                        button.image.sprite = _spriteAtlas.GetSprite("gacha_item01");
                        break;
                    case "Group":
                        button.image.sprite = _spriteAtlas.GetSprite("gacha_item02");
                        break;
                    default:
                        button.image.sprite = _spriteAtlas.GetSprite("gacha_item03");
                        break;
                }

                // ボタン登録
                button.onClick.AddListener(() =>
                {
                    diaGachaListDialog.gameObject.SetActive(true);
                    // Ownership is checked again at click time instead of reusing isHaveDiaGacha,
                    // so a prize won after the list was built shows as owned; the callback opens
                    // the scenario dialog with the prize ID minus one.
                    confirmGachaDialog.ConfirmDetail(gameManager.HaveDiaGacha(gachaID, 1, type), info, () =>
                    {
                        Instantiate(ScenarioDialogCreator.CreateDialog("gacha01", gachaID - 1, 0, 0, 0, 1), _scenarioCanvas);
                    });
                });
            }


            // Fires for each index removed by GetRandomRemainListID: it unlocks the list entry,
            // saves ownership, and for Item prizes adds a local gift built from the node's ItemID
            // and Count.
            rpRemainDiaGachaListID
                .ObserveRemove()
                .Subscribe(listID =>
                {
                    JSONNode info = diaGachaProductInfos[GachaType.Dia.ToString() + listID.Value.ToString()];
                    GachaListItem item = diaGachaListDialog.GetListItem(info["Type"], info["SubType"], listID.Value);
                    item.AnLock(true);

                    string type = info["Type"];
                    Debug.Log("引いたガチャ景品IDを保存 : " + info["ID"].AsInt);
                    gameManager.SetHaveDiaGacha(info["ID"].AsInt, 1, type);

                    if (type == "Item")
                    {
                        string subType = info["SubType"];
                        // 消費アイテムガチャだった場合はアイテム景品リストに登録
                        gameManager.AddLocalGift(string.Empty, info["ItemID"].AsInt, info["Count"].AsInt, DateTimeServer.GetNowTimeStr() + listID.ToString(), 4, "ラッキーダイヤガチャの景品");
                    }
                })
                .AddTo(this);

            // Passing true also reports the current count when subscribing, so the button state is
            // correct right after the list is built, not only after later draws.
            rpRemainDiaGachaListID
                .ObserveCountChanged(true)
                .Subscribe(count =>
                {
                    Debug.Log("ラッキーダイヤガチャ残り景品数 : " + count);

                    // With fewer than five prizes left the five-draw button is hidden, because a
                    // five-draw removes five entries from the remaining list.
                    if (count < 5)
                    {
                        _btnDiaGacha5.gameObject.SetActive(false);
                    }

                    if (count == 0)
                    {
                        // At zero remaining, ConfirmFreeGacha switches off the free-draw look and
                        // the single-draw button is greyed out, so the draw code never runs on an
                        // empty list.
                        ConfirmFreeGacha();
                        _btnDiaGacha1.interactable = false;
                        _btnDiaGacha1.transform.Find("Text").GetComponent<Text>().color = Color.gray;
                    }
                })
                .AddTo(this);
        }

        void CreateTicketGachaProduct(JSONNode node)
        {
            for (int i = 0; i < node.Count; i++)
            {
                int listID = i;

                JSONNode productNode = node[listID];
                JSONNode info = productNode["Info"];
                int gachaID = info["ID"].AsInt;

                string type = info["Type"];

                // Ticket ownership uses HaveGacha rather than the diamond HaveDiaGacha call; owned
                // prizes show white and unowned ones grey.
                bool isHaveGacha = GameManager.Instance.HaveGacha(gachaID, 1);

                ticketGachaProductInfos.Add(GachaType.Ticket.ToString() + listID.ToString(), info);

                // リストにアイテム追加
                GameObject itemObj = Instantiate(Resources.Load("Prefabs/GachaListItem_Ticket"), ticketGachaListDialog.GetItemParent()) as GameObject;
                itemObj.name = listID.ToString();

                Button button = itemObj.GetComponent<Button>();
                button.gameObject.SetActive(true);

                // The list button image is the atlas sprite named by the prize's Img field.
                button.image.sprite = _spriteBannerAtlas.GetSprite(info["Img"]);

                if (isHaveGacha)
                {
                    button.image.color = Color.white;
                }
                else
                {
                    rpRemainTicketGachaID.Add(listID);
                    button.image.color = Color.gray;
                }

                // ボタン登録
                button.onClick.AddListener(() =>
                {
                    ticketGachaListDialog.gameObject.SetActive(true);
                    confirmGachaDialog.ConfirmDetail(gameManager.HaveGacha(gachaID, 1), info, () =>
                    {
                        Instantiate(ScenarioDialogCreator.CreateDialog("gacha01", gachaID - 1, 0, 0, 0, 1), _scenarioCanvas);
                    });
                });
            }

            // Removing a ticket index only turns its list button white; saving ownership happens
            // in ConfirmGachaResult for this pool.
            rpRemainTicketGachaID
                .ObserveRemove()
                .Subscribe(listID =>
                {
                    JSONNode info = ticketGachaProductInfos[GachaType.Ticket.ToString() + listID.Value.ToString()];
                    Button itemButton = ticketGachaListDialog.GetListItem(listID.Value);
                    itemButton.image.color = Color.white;
                })
                .AddTo(this);

            rpRemainTicketGachaID
                .ObserveCountChanged(true)
                .Subscribe(count =>
                {
                    Debug.Log("フルボイスシナリオガチャ残り景品数 : " + count);
                    // Only the count-zero case matters here, since the ticket pool has no
                    // five-draw button to hide.
                    if (count == 0)
                    {
                        _btnTicketGacha1.interactable = false;
                        _btnTicketGacha1.transform.GetChild(0).GetComponent<Text>().color = Color.gray;
                    }
                })
                .AddTo(this);
        }

        void SetProductCount(int count, int max) {
            // The produced text is also copied into the list dialogs by OnPushProductList, so both
            // places show the same owned/total label.
            _txtGachaProductList.text = string.Format("景品一覧（{0}/{1}）", count, max);

        }

        void ConfirmGacha(GachaRoll roll) {
            // When the day has changed, no draw happens; a title-return dialog is shown instead,
            // and the lookup by its clone name keeps repeated taps from creating a second one.
            if (DateTimeServer.IsDayChange())
            {
                Debug.Log("次の日になったので、シーンへ移動 日付確認");

                // ダイアログを生成していない場合のみ、生成
                if (Common.GetActiveSceneCanvas().transform.Find("TitleBackDialog(Clone)") == null)
                {
                    var titleBackDialog = TitleBackDialogCreator.CreateDialog();
                    Instantiate(titleBackDialog, Common.GetActiveSceneCanvas().transform);
                }
            }
            else
            {
                // Draws are refused while point requests are unavailable or a connection is in
                // progress, since each draw ends in a point deduction through the same manager.
                if (!CallerelManager.Instance.CanPointRequest() || CallerelManager.Instance._isConnecting)
                {
                    // エラー音を鳴らす
                    AudioManager.Instance.PlaySE("sounds/res/ng");

                    GameObject commonDialog = CommonDialogCreator.CreateDialog("CallerelConnectingError", 0);
                    Instantiate(commonDialog, Common.GetActiveSceneCanvas().transform);
                    return;
                }

                if (rpGachaTab.Value == GachaType.Dia)
                {
                    ConfirmDiaGacha(roll);
                }
                else
                {
                    ConfirmTicketGacha(roll);
                }
            }
        }

        void ConfirmDiaGacha(GachaRoll roll)
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");

            // The balance is read once before the dialog opens and passed in with the cost, so the
            // dialog can compare the two.
            int have = gameManager.GetPointCount("dia");
            if (roll == GachaRoll.Roll1)
            {
                // The free draw costs nothing: it marks the free draw as used, reports a value of
                // 0 to the result step, and then ConfirmFreeGacha switches the button back to its
                // paid look.
                if (gameManager.CanPlay7DaysFreeGacha())
                {
                    confirmGachaDialog.ConfirmFreeDiaGacha(() =>
                    {
                        confirmGachaDialog.Hide();
                        // 無料ガチャ使用済みに
                        gameManager.SetPlay7DaysFreeGacha();

                        ConfirmGachaResult(GachaType.Dia, roll, 0);
                        ConfirmFreeGacha();
                    });
                }
                else
                {
                    // This cost is repeated as the "消費 20" label in ConfirmFreeGacha, so changing
                    // one without the other makes the button and the charge disagree.
                    int need = 20;

                    confirmGachaDialog.ConfirmDiaGacha(have, need, string.Format("ラッキーダイヤガチャを\n{0}回引きますか？", (int)roll), () =>
                    {
                        confirmGachaDialog.Hide();

                        // The result step runs inside the callback handed to MinusPointCount, so
                        // the draw happens only once that call invokes it.
                        gameManager.MinusPointCount(need, "dia", (int)CallerelManager.PointUseReason.GACHA, () =>
                        {
                            ConfirmGachaResult(GachaType.Dia, roll, need);
                        });
                    });
                }
            }
            else
            {
                // The five-draw has a single cost of 95 and draws five prizes in
                // ConfirmGachaResult.
                int need = 95;
                confirmGachaDialog.ConfirmDiaGacha(have, need, string.Format("ラッキーダイヤガチャを\n{0}回引きますか？", (int)roll), () =>
                {
                    confirmGachaDialog.Hide();

                    gameManager.MinusPointCount(need, "dia", (int)CallerelManager.PointUseReason.GACHA, () =>
                    {
                        ConfirmGachaResult(GachaType.Dia, roll, need);
                    });
                });
            }
        }

        void ConfirmTicketGacha(GachaRoll roll) {
            AudioManager.Instance.PlaySE("sounds/ses/button00");

            int have = gameManager.GetPointCount("ticket");
            // One ticket is charged whatever roll is passed; the ticket result step draws one
            // prize.
            int need = 1;

            confirmGachaDialog.ConfirmTicketGacha(have, need, string.Format("プレミアムチケットガチャを\n{0}回引きますか？", (int)roll), () =>
            {
                confirmGachaDialog.Hide();

                gameManager.MinusPointCount(need, "ticket", (int)CallerelManager.PointUseReason.GACHA, () =>
                {
                    ConfirmGachaResult(GachaType.Ticket, roll, need);
                });
            });
        }

        void ConfirmFreeGacha() {
            Debug.LogErrorFormat("{0}/{1}", rpRemainDiaGachaListID.Count, _maxDiaGachaProduct);

            // The free look needs both an available free draw and at least one remaining prize;
            // otherwise the paid look is used.
            if (gameManager.CanPlay7DaysFreeGacha() && rpRemainDiaGachaListID.Count > 0)
            {
                _btnDiaGacha1.image.sprite = _spriteAtlas.GetSprite("gacha_button00");
                RectTransform imgQuestion = _btnDiaGacha1.transform.Find("Image").GetComponent<RectTransform>();
                // Starts an endless yoyo pulse between the current scale and 1.25; the other
                // branch resets the scale to 1 and kills the tween before hiding the image.
                imgQuestion.DOScale(1.25f, 1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                imgQuestion.gameObject.SetActive(true);
                Text t = _btnDiaGacha1.transform.Find("Text").GetComponent<Text>();
                t.text = "1日1回 無料";
                t.transform.SetLocalPositionX(32f);

            }
            else
            {
                // 無料ガチャ使用後の場合空アイテム表示
                _btnDiaGacha1.image.sprite = _spriteAtlas.GetSprite("gacha_button01");
                RectTransform imgQuestion = _btnDiaGacha1.transform.Find("Image").GetComponent<RectTransform>();
                imgQuestion.SetLocalScaleXY(1f);
                imgQuestion.DOKill();
                imgQuestion.gameObject.SetActive(false);
                Text t = _btnDiaGacha1.transform.Find("Text").GetComponent<Text>();
                t.text = "消費 " + 20;
                t.transform.SetLocalPositionX(62f);
            }
        }

        void ConfirmFreeGachaBanner() {
            // The banner appears only on the diamond tab; on the ticket tab it and the progress
            // strip are hidden.
            if (rpGachaTab.Value == GachaType.Dia) { 
                int day = gameManager.GetDaySinceFirstLogin();
                Debug.LogErrorFormat("アプリ起動{0}日目", day);

                // Day 0 shows a preview of the coming free period without the progress strip; days
                // 1 to 7 show the strip.
                if (day < 1)
                {
                    _objFreeBanner.SetActive(true);
                    _objFreeProgress.SetActive(false);
                    _txtFreeBanner.text = "【予告】明日から7日間、ラッキーダイヤガチャが毎日1回無料！";
                }
                else if (day <= 7)
                {
                    _objFreeBanner.SetActive(true);
                    _objFreeProgress.SetActive(true);
                    _txtFreeBanner.text = "【7日間限定】毎日1回ラッキーダイヤガチャが無料！                                ";
                    _txtFreeGachaDay.text = string.Format("{0}日目", day);
                    // Moves the day marker 70.5 per day from -274 and fills 0.165 per day: day 4
                    // gives x = -62.5 and fill 0.495, day 7 gives x = 149 and fill 0.99.
                    _transFreeGachaFrame.SetLocalPositionX(-274f + (day-1) * 70.5f);
                    _imgFreeGachaProgressBar.fillAmount = 0.165f * (day-1);
                }

            } else {
                _objFreeBanner.SetActive(false);
                _objFreeProgress.SetActive(false);
            }
        }

        void ConfirmGachaResult(GachaType type, GachaRoll roll, int value)
        {
            // The background music stops for the draw animation and restarts in each phone
            // callback before UpdateUI refreshes the counters.
            AudioManager.Instance.StopBgm();
            confirmGachaDialog.Hide();

            if (type == GachaType.Dia)
            {
                Common.sendUnityAnalyze("gachaLucky", null);
                SmartPhone sp = Instantiate(Resources.Load<SmartPhone>("Prefabs/SmartPhone"), _canvas);
                sp.gameObject.SetActive(true);
                if (roll == GachaRoll.Roll1)
                {
                    // The prize is drawn and removed before the animation starts, so the removal
                    // observer saves ownership even if the animation never finishes.
                    JSONNode info = diaGachaProductInfos[GachaType.Dia.ToString() + GetRandomRemainListID(rpRemainDiaGachaListID)];

                    sp.ShowSmartPhone(() =>
                    {
                        AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
                        UpdateUI();

                        //ガチャ景品ゲット表現
                        confirmGachaDialog.ConfirmGetGacha(info, () =>
                        {
                            // シナリオガチャは登録
                            Instantiate(ScenarioDialogCreator.CreateDialog("gacha01", info["ID"].AsInt - 1, 0, 0, 0, 1), _scenarioCanvas);

                        });

                    });
                }
                else
                {
                    // Draws five separate prizes, each removed from the list, so the five results
                    // are always different; an entry counts as a scenario when Type is "Scenario"
                    // and as an item otherwise.
                    string[] get_gacha_name = new string[5];
                    for (int i = 0; i < 5; i++)
                    {
                        JSONNode info = diaGachaProductInfos[GachaType.Dia.ToString() + GetRandomRemainListID(rpRemainDiaGachaListID)];
                        if (info["Type"] == "Scenario")
                        {
                            get_gacha_name[i] = "ミニシナリオ-" + (string)info["Title"];
                        }
                        else
                        {
                            get_gacha_name[i] = "消費アイテム-" + (string)info["Title"];
                        }
                    }
                    sp.ShowSmartPhone(() =>
                    {
                        AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
                        UpdateUI();

                        //ガチャ景品ゲット表現
                        confirmGachaDialog.ConfirmGetGacha5(get_gacha_name);
                    });
                }
            }
            else
            {
                Common.sendUnityAnalyze("gachaPremium", null);
                // Ticket draws save ownership here with SetHaveGacha, and the phone animation is
                // given the prize's Balloon and Voice strings.
                JSONNode info = ticketGachaProductInfos[GachaType.Ticket.ToString() + GetRandomRemainListID(rpRemainTicketGachaID)];

                Debug.Log("保存 : " + info["ID"].AsInt);
                gameManager.SetHaveGacha(info["ID"].AsInt, 1);

                SmartPhone sp = Instantiate(Resources.Load<SmartPhone>("Prefabs/SmartPhone"), _canvas);
                sp.gameObject.SetActive(true);

                sp.ShowTicketSmartPhone(info["Balloon"].Value, info["Voice"].Value, () =>
                {
                    AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
                    UpdateUI();

                    //ガチャ景品ゲット表現
                    confirmGachaDialog.ConfirmGetGacha(info, () =>
                    {
                        // シナリオガチャは登録
                        Instantiate(ScenarioDialogCreator.CreateDialog("gacha01", info["ID"].AsInt - 1, 0, 0, 0, 1), _scenarioCanvas);

                    });
                });
            }
        }

        int GetRandomRemainListID(ReactiveCollection<int> list)
        {
            // The upper bound is exclusive, so any entry can be picked: with [2, 5, 9] and index
            // 1, this returns 5, leaves [2, 9], and fires the removal observer with 5; an empty
            // list makes the indexer throw, which is why the buttons are disabled when the count
            // reaches zero.
            int index = UnityEngine.Random.Range(0, list.Count);
            int listID = list[index];
            list.RemoveAt(index);

            return listID;
        }

        // 景品一覧
        void OnPushProductList()
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");

            if (rpGachaTab.Value == GachaType.Dia)
            {
                // Passes along the owned/total text that UpdateUI last wrote for the current tab.
                diaGachaListDialog.SetItemCount(_txtGachaProductList.text);
                diaGachaListDialog.gameObject.SetActive(true);
            }
            else
            {
                ticketGachaListDialog.SetItemCount(_txtGachaProductList.text);
                ticketGachaListDialog.gameObject.SetActive(true);
            }
        }

        void SwitchGacha(Pair<GachaType> type)
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            // Tab buttons and page objects are found by child names that must match the enum names
            // exactly; the current tab's button is made non-interactive so that it marks the
            // selected tab.
            _tab.Find(Enum.GetName(typeof(GachaType), type.Previous)).GetComponent<Button>().interactable = true;
            _tab.Find(Enum.GetName(typeof(GachaType), type.Current)).GetComponent<Button>().interactable = false;

            _gacha.Find(Enum.GetName(typeof(GachaType), type.Previous)).gameObject.SetActive(false);
            _gacha.Find(Enum.GetName(typeof(GachaType), type.Current)).gameObject.SetActive(true);

            UpdateUI();
        }

        void setDiaCount()
        {
            // The dia and ticket icons are siblings of the counter text, and only the one matching
            // the tab is shown.
            _transHeaderCounter.parent.Find("imgDia").gameObject.SetActive(true);
            _transHeaderCounter.parent.Find("imgTicket").gameObject.SetActive(false);

			setHeaderCount(gameManager.GetPointCount("dia"));
        }

        void setTicketCount()
        {
            _transHeaderCounter.parent.Find("imgDia").gameObject.SetActive(false);
            _transHeaderCounter.parent.Find("imgTicket").gameObject.SetActive(true);

			setHeaderCount(gameManager.GetPointCount("ticket"));
        }
		
		void setHeaderCount(int count)
		{
			if (CallerelManager.Instance.CanPointRequest())
			{
				// "N0" adds group separators and drops decimals, so 12345 is shown as "12,345" in
				// cultures that group with commas.
				_txtHeaderCounter.text = count.ToString("N0");

			}
			else
			{
				// 通信エラーなど
				_txtHeaderCounter.text = "接続エラー...";
				// The error message is given a font size of 18; the success branch does not set
				// the font size.
				_txtHeaderCounter.fontSize = 18;
			}
		}

		public bool isValidate;
		/// <summary>
		/// Unity calls OnValidate when inspector values change; ticking isValidate clears it and
		/// creates a phone with a sample title and empty voice so the ticket animation can be
		/// viewed.
		/// </summary>
		void OnValidate() {
			if (isValidate) {
				isValidate = false;
				SmartPhone sp = Instantiate(Resources.Load<SmartPhone>("Prefabs/SmartPhone"), _canvas);
				sp.gameObject.SetActive(true);
				sp.ShowTicketSmartPhone("タイトル", string.Empty, () =>
				{
				});
			}
		}
	}
}
