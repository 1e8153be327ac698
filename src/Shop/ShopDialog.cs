/*
 * Runs one shop confirmation dialog whose content comes from a JSON item record. setJsonItemInfo
 * stores the record and picks a layout method by its Type. That method sets the icon and text,
 * wires the Yes, No and right-up buttons, and on Yes spends coins or diamonds and grants the item.
 * Every visible transition goes through setDialogState into a reactive state property that
 * OnStateChange handles. For Change, OnStateChange fades the dialog out, runs the single pending
 * _nextAction to swap in the result view, then slides the dialog back in.
 */
namespace Shop
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using UnityEngine.Events;
    using DG.Tweening;
    using UnityEngine.U2D;
    using SimpleJSON;
    using UniRx;

    /// <summary>
    /// A non-generic [Serializable] wrapper over ReactiveProperty&lt;ShopDialogState&gt;; both
    /// constructors only forward to the base class.
    /// </summary>
    [Serializable]
    public class ShopDialogReactiveProperty : ReactiveProperty<ShopDialogState>
    {
        public ShopDialogReactiveProperty()
        {
        }

        public ShopDialogReactiveProperty(ShopDialogState initialValue) : base(initialValue)
        {
        }
    }

    public class ShopDialog : MonoBehaviour
    {
        //--------------------------------------------------------------------------------
        // メンバ変数
        //--------------------------------------------------------------------------------

        //json
        private JSONNode _jsonItemInfo;

        //アトラス
        private SpriteAtlas _spriteAtlas;
        private SpriteAtlas _spriteAtlasHome;

        //--------------------------------------------------------------------------------
        // SerializeField
        //--------------------------------------------------------------------------------
        [SerializeField] private CanvasGroup dialogCavasGroup;
        [SerializeField] private RectTransform _recttransformDialog;    // ダイアログ
        [SerializeField] private Image _imgBackGround; // ブラシ
        [SerializeField] private Image _imgPenpenYell;  // ペンペン
        [SerializeField] private Image _imgPenpenSad;  // ペンペン
        [SerializeField] private Image _imgItemIcon;  // アイテムのアイコン
        [SerializeField] private Text _txtTitle;   // タイトル
        [SerializeField] private Text _txtDescription;   // 説明
        [SerializeField] private Text _txtTop;   // 説明
        [SerializeField] private Text _txtMiddle;   // 説明
        [SerializeField] private Text _txtBottom;   // 説明
        [SerializeField] private RectTransform recttransformHpLimitObjects;   // 説明
        [SerializeField] private RectTransform _recttransformHPBase;   // 説明
        [SerializeField] private Text _txtHpLimitCount1;   // 説明
        [SerializeField] private Text _txtHpLimitCount2;   // 説明
        [SerializeField] private Button _btnYes;   // はいボタン
        [SerializeField] private Button _btnNo;   // いいえボタン
        [SerializeField] private Text _txtYesButton;   // はいボタンのテキスト
        [SerializeField] private Text _txtNoButton;   // いいえテキスト
        [SerializeField] private Button _btnRightUp;   // 右上の戻る
        //--------------------------------------------------------------------------------
        // メンバ変数
        //--------------------------------------------------------------------------------
        private ShopDialogReactiveProperty rpShopDialog = new ShopDialogReactiveProperty(ShopDialogState.NotActive);
        /// <summary>
        /// Holds at most one pending callback for the Change transition; it runs once when the
        /// fade-out completes and is then cleared.
        /// </summary>
        private UsefulDelegate _nextAction = null;

        //--------------------------------------------------------------------------------
        // unity関数
        //--------------------------------------------------------------------------------
        void Start()
        {
            // The layout methods read _spriteAtlas, so this must run before setJsonItemInfo is
            // called.
            loadSpriteAtlas();

            //状態変化検知
            rpShopDialog.Subscribe(state => OnStateChange(rpShopDialog.Value)).AddTo(this);

            // Registers for ShopKey.onPurchaseSuccess; onPurchaseSuccess below carries the same
            // name.
            NotificationCenter.DefaultCenter.AddObserver(this,ShopKey.onPurchaseSuccess);

            LocalNotification.ClearNotifications();
        }

        // Update is called once per frame
        void Update()
        {


        }


        //--------------------------------------------------------------------------------
        // public関数(外部から呼び出し)
        //--------------------------------------------------------------------------------

        /// <summary>
        /// sprite atlasを読み込み
        /// </summary>
        void loadSpriteAtlas()
        {
            // Resources.Load returns null when no asset exists at the path, and GetSprite calls
            // would then throw.
            _spriteAtlas = Resources.Load<SpriteAtlas>("SpriteAtlas/Shop");
            _spriteAtlasHome = Resources.Load<SpriteAtlas>("SpriteAtlas/home");
        }

        /// <summary>
        /// メンバ変数jsonItemInfoを設定します。
        /// </summary>
        /// <param name="jsonItemInfo"></param>
        public void setJsonItemInfo(JSONNode jsonItemInfo) {
            // The record must be set before setDialogInfo runs, because every layout method reads
            // _jsonItemInfo.
            _jsonItemInfo = jsonItemInfo;

            //メンバ変数を設定後に横断幕の設定を行う
            setDialogInfo();
        }



        /// <summary>
        /// A null record leaves the dialog untouched.
        /// </summary>
        void setDialogInfo() {
            if (_jsonItemInfo != null) {

                // Four Type values share the result-only layout. Any Type not listed below matches
                // no branch and is only logged.
                string type = _jsonItemInfo["Type"];
                //ボーナス
                if (type == "Beginner"
                    || type == "Special"
                    || type == "Normal_Small"
                    || type == "Normal_OnSubTitle"
                   ) {
                    setPurchaseSuccessInfo();
                }
                //鍵
                else if (type == "Normal_KeyItem") {
                    setKeyItemAction();
                }
                else if (type == "HpLimitUp") {
                    setHpLimitUpAction();
                }
                else if (type == "Coin") {
                    setCoinAction();
                }
                Debug.Log("ダイアログタイプ : " + type);
            }
        }

		/// <summary>
		/// 鍵の時のアクションをセットします
		/// </summary>
		void setKeyItemAction(){

            this.setUiMode(true);

            _btnYes.gameObject.SetActive(true);
            _btnNo .gameObject.SetActive(true);
            _btnRightUp.gameObject.SetActive(true);

            _imgPenpenYell.gameObject.SetActive(false);
            _imgPenpenSad.gameObject.SetActive(false);

            // Clears Yes and No listeners left by an earlier item, so each click runs only this
            // item's handler.
            resetYesNoButtonAction();


            string mainTitle      = _jsonItemInfo["MainTitle"];
            int keyItemType    = _jsonItemInfo["KeyType"];
            int price          = _jsonItemInfo["Price"];
            // This count is read before purchase and is overwritten inside the Yes handler after
            // the item is added.
            int nowItemCount   = GameManager.Instance.GetKeyItemCount(keyItemType);


            _txtTitle .text = mainTitle;
            // The key price is in coins, formatted with thousands separators, e.g. 1500 → "1,500".
            _txtDescription.text = "コイン" + price.ToString("N0") + "枚で購入しますか？";
            _imgItemIcon.sprite = _spriteAtlas.GetSprite(_jsonItemInfo["ThumbFileName"]);
            _imgItemIcon.SetNativeSize();
            _imgItemIcon.rectTransform.SetLocalScale(1f,1f,1f);

            // Yes disables itself until the Change fade ends, so a second click cannot queue
            // another purchase.
            _btnYes.onClick.AddListener(() => {
                _btnYes.interactable = false;
                AudioManager.Instance.PlaySE("sounds/ses/button00", null);
                //状態遷移
                setDialogState(ShopDialogState.Change,() => {
                    _btnYes.interactable = true;
                    Common.sendUnityAnalyze("shopKeyItem", null);
                    // The key is granted and the coins deducted only inside the delegate, which
                    // runs after the fade-out completes.
                    GameManager.Instance.AddKeyItemCount(keyItemType,1);

                    GameManager.Instance.MinusCoinCount(price);  // 鍵代


                    // The per-type counter key is the prefix plus the type number, e.g. type 2 →
                    // "keyitemBuyCountKey_2". A missing entry counts as 0.
                    int buyCount = SaveData.GetInt(ShopKey.keyitemBuyCountKey + keyItemType,0);
                    SaveData.SetInt(ShopKey.keyitemBuyCountKey + keyItemType, buyCount + 1);
                    SaveData.Save();

                    nowItemCount = GameManager.Instance.GetKeyItemCount(keyItemType);
                    //購入完了
                    _txtTitle.text       = "購入しました!";
                    // The "before" figure is the new count minus the record's Count, e.g. 5 held
                    // and Count 1 → "4→5".
                    _txtDescription.text = "所持数　" + (nowItemCount-(int)_jsonItemInfo["Count"]).ToString("N0") +
                                            "→" +nowItemCount.ToString("N0");


                    _btnYes.gameObject.SetActive(false);
                    _btnNo.gameObject.SetActive(false);
                    _btnRightUp.gameObject.SetActive(true);


                    // Adds a close handler for the result view on top of the right-up listeners
                    // added earlier.
                    _btnRightUp.onClick.AddListener(() => {
                        setDialogState(ShopDialogState.NotActive);
                    });

                    // Posts onBuyComplete so other observers can react to the spent coins and the
                    // new key count.
                    NotificationCenter.DefaultCenter.PostNotification(this, ShopKey.onBuyComplete);
                });
            });

            // No and right-up both close without buying, playing the cancel sound.
            _btnNo.onClick.AddListener(() => {
                AudioManager.Instance.PlaySE("sounds/ses/cancell", null);
                setDialogState(ShopDialogState.NotActive);
            });
            _btnRightUp.onClick.AddListener(() => {
                AudioManager.Instance.PlaySE("sounds/ses/cancell", null);
                setDialogState(ShopDialogState.NotActive);
            });

            _txtYesButton.text = "はい";
            _txtNoButton .text = "いいえ";
		}
        /// <summary>
		/// HpLimitUpのときのアクションをセットします
		/// </summary>
		public void setHpLimitUpAction()
        {

            this.setUiMode(true);

            _btnYes.gameObject.SetActive(true);
            _btnNo .gameObject.SetActive(true);
            _btnRightUp.gameObject.SetActive(true);

            _imgPenpenYell.gameObject.SetActive(false);
            _imgPenpenSad.gameObject.SetActive(false);

            resetYesNoButtonAction();

            // Captured before purchase, so the result texts below work from the pre-purchase
            // count.
            int NowHpLimitUpItemCount = GameManager.Instance.GetItemCount((int)ItemType.hpLimitUp);
            string Title              = _jsonItemInfo["Description"];
            int price                 = _jsonItemInfo["Price"];

            _txtTitle.text = Title;
            _txtDescription.text = "ダイヤ" + price.ToString("N0") + "コで購入しますか？";
            _imgItemIcon.sprite = _spriteAtlas.GetSprite(_jsonItemInfo["ThumbFileName"]);
            _imgItemIcon.SetNativeSize();
            _imgItemIcon.rectTransform.SetLocalScale(1f,1f,1f);

            _btnYes.onClick.AddListener(() => {

                // When point requests are unavailable or a connection is in progress, an error
                // dialog is created under the active scene canvas. The handler returns with all
                // buttons still enabled, so the user can retry.
                if(!CallerelManager.Instance.CanPointRequest() || CallerelManager.Instance._isConnecting) {
                    AudioManager.Instance.PlaySE("sounds/res/ng", null);
                    GameObject NG_Dialog =CommonDialogCreator.CreateDialog("CallerelConnectingError", 0);
                    GameObject dialog = Instantiate(NG_Dialog, Common.GetActiveSceneCanvas().transform);
                    return;
                }

                AudioManager.Instance.PlaySE("sounds/ses/button00", null);

                // All three buttons stay disabled from here until the Change delegate runs, which
                // blocks repeat requests and closing mid-purchase.
                _btnYes.interactable   = false;
                _btnNo.interactable    = false;
                _btnRightUp.interactable = false;

                // Diamonds are spent through MinusPointCount, and the grant, notification and
                // transition all happen in the lambda passed to it.
                GameManager.Instance.MinusPointCount(price, "dia", (int)CallerelManager.PointUseReason.ITEM, () =>
                {
                    GameManager.Instance.AddItemCount((int)ItemType.hpLimitUp,1);
                    //購入時にマイルームの更新を行うため通知を飛ばす
                    NotificationCenter.DefaultCenter.PostNotification(this, ShopKey.onBuyComplete);
                    //状態遷移
                    setDialogState(ShopDialogState.Change,() => {
                        _btnYes.interactable        = true;
                        _btnNo.interactable        = true;
                        _btnRightUp.interactable = true;
                        Common.sendUnityAnalyze("shopHPMaxUP", null);
                        //HP上限UPの時、特殊な文言と、購入したことにするものとしないものの表示を行う
                        setUiMode(false);
                        // Re-reads the price from the record, replacing the captured value.
                        price = _jsonItemInfo["Price"];
                        _txtTop.text = "";
                        _txtMiddle.text = "";
                        _txtBottom.text = "";
                        // Switches to the layout that hides icon, title and description, with the
                        // three plain text lines blank. The HP objects carry the result instead.
                        recttransformHpLimitObjects.gameObject.SetActive(true);
                        // Both numbers come from 8 plus 4 per purchase, e.g. captured count 1 →
                        // "12→16".
                        _txtHpLimitCount1.text = (8 + NowHpLimitUpItemCount * 4) + "→" + (8 + (NowHpLimitUpItemCount + 1) * 4);
                        // With captured count 1 this shows 2 purchases and 4 − 2 = 2 remaining. A
                        // captured count of 3 or more yields 0 or a negative remainder.
                        _txtHpLimitCount2.text = "現在の購入数 : " + (NowHpLimitUpItemCount+1) + "\n(あと" + ((4 - (NowHpLimitUpItemCount + 1))) + "回購入可能)";
                        SetHP();

                        _btnYes.gameObject.SetActive(false);
                        _btnNo.gameObject.SetActive(false);
                        _btnRightUp.gameObject.SetActive(true);


                        // Hides the HP objects as the dialog closes, since the next layout does
                        // not hide them.
                        _btnRightUp.onClick.AddListener(() => {
                            recttransformHpLimitObjects.gameObject.SetActive(false);
                            setDialogState(ShopDialogState.NotActive);
                        });
                        // A second onBuyComplete is posted one second after the result view
                        // appears.
                        DOVirtual.DelayedCall(1, () =>
                        {
                            NotificationCenter.DefaultCenter.PostNotification(this, ShopKey.onBuyComplete);
                        });

                    });
                });


            });

            _btnNo.onClick.AddListener(() => {
                AudioManager.Instance.PlaySE("sounds/ses/cancell", null);
                setDialogState(ShopDialogState.NotActive);
            });
            _btnRightUp.onClick.AddListener(() => {
                AudioManager.Instance.PlaySE("sounds/ses/cancell", null);
                setDialogState(ShopDialogState.NotActive);
            });

            _txtYesButton.text = "はい";
            _txtNoButton .text = "いいえ";
        }

        /// <summary>
        /// Shows one HP image per point of max HP, counting the HP base's children in order from 1.
        /// Each child must contain an "imgHP" child, or Find returns null and GetComponent throws.
        /// </summary>
        private void SetHP()
        {
            GameManager gm = GameManager.Instance;
            int nMaxHP = GameManager.Instance.GetPlayerMaxHP();
            int nHpRecoveryRemaining = gm.GetHPRecoveryRemaining();
            int i = 1;

            foreach (Transform child in _recttransformHPBase.transform)
            {
                // With max HP 12 and 16 children, children 1–12 show their image and 13–16 hide
                // it.
                Image imgHP = child.Find("imgHP").GetComponent<Image>();
                if (i <= nMaxHP)
                {
                    imgHP.gameObject.SetActive(true);
                }
                else
                {
                    imgHP.gameObject.SetActive(false);
                }
                i++;
            }
        }

        /// <summary>
        /// Follows the same flow as setHpLimitUpAction: diamonds are spent through MinusPointCount,
        /// then the view switches to a before→after coin count.
        /// </summary>
        private void setCoinAction() {
            this.setUiMode(true);

            _btnYes.gameObject.SetActive(true);
            _btnNo .gameObject.SetActive(true);
            _btnRightUp.gameObject.SetActive(true);

            _imgPenpenYell.gameObject.SetActive(false);
            _imgPenpenSad.gameObject.SetActive(false);

            resetYesNoButtonAction();


            string mainTitle      = _jsonItemInfo["MainTitle"];
            int keyItemType    = _jsonItemInfo["KeyType"];
            int price          = _jsonItemInfo["Price"];
            // The number of coins granted on purchase, also used to compute the "before" figure
            // shown afterwards.
            int intBuyCount    = _jsonItemInfo["Count"];
            long nowItemCount   = GameManager.Instance.GetCoinCount();


            _txtTitle .text = mainTitle;
            _txtDescription.text = "ダイヤ" + price.ToString("N0") + "コで購入しますか？";
            _imgItemIcon.sprite = _spriteAtlas.GetSprite(_jsonItemInfo["ThumbFileName"]);
            _imgItemIcon.SetNativeSize();
            _imgItemIcon.rectTransform.SetLocalScale(1f,1f,1f);

            _btnYes.onClick.AddListener(() => {

                if (!CallerelManager.Instance.CanPointRequest() || CallerelManager.Instance._isConnecting) {
                    AudioManager.Instance.PlaySE("sounds/res/ng", null);
                    GameObject NG_Dialog = CommonDialogCreator.CreateDialog("CallerelConnectingError", 0);
                    GameObject dialog = Instantiate(NG_Dialog, Common.GetActiveSceneCanvas().transform);
                    return;
                }

                AudioManager.Instance.PlaySE("sounds/ses/button00", null);

                _btnYes.interactable = false;
                _btnNo.interactable = false;
                _btnRightUp.interactable = false;
                GameManager.Instance.MinusPointCount(price, "dia", (int)CallerelManager.PointUseReason.ITEM, () =>
                {
                    // Coins are added inside the MinusPointCount lambda, before the Change
                    // transition begins.
                    GameManager.Instance.AddCoinCount(intBuyCount);  //コイン購入

                    //購入時にマイルームの更新を行うため通知を飛ばす
                    NotificationCenter.DefaultCenter.PostNotification(this, ShopKey.onBuyComplete);
                    //状態遷移
                    setDialogState(ShopDialogState.Change,() => {
                        _btnYes.interactable        = true;
                        _btnNo.interactable        = true;
                        _btnRightUp.interactable = true;
                        Common.sendUnityAnalyze("shopCoin800", null);
                        nowItemCount = GameManager.Instance.GetCoinCount();
                        //購入完了
                        _txtTitle.text = "購入しました!";
                        // The "before" figure is the current coins minus Count, e.g. 2000 coins
                        // and Count 800 → "1,200→2,000". The long count is cast to int for this
                        // subtraction.
                        _txtDescription.text = "所持数　" + ((int)nowItemCount - (int)_jsonItemInfo["Count"]).ToString("N0") +
                                                 "→" + nowItemCount.ToString("N0");


                        _btnYes.gameObject.SetActive(false);
                        _btnNo.gameObject.SetActive(false);
                        _btnRightUp.gameObject.SetActive(true);


                        _btnRightUp.onClick.AddListener(() => {
                            setDialogState(ShopDialogState.NotActive);
                        });
                        DOVirtual.DelayedCall(1, () =>
                        {
                            NotificationCenter.DefaultCenter.PostNotification(this, ShopKey.onBuyComplete);
                        });
                    });
                });


            });

            _btnNo.onClick.AddListener(() => {
                AudioManager.Instance.PlaySE("sounds/ses/cancell", null);
                setDialogState(ShopDialogState.NotActive);
            });
            _btnRightUp.onClick.AddListener(() => {
                AudioManager.Instance.PlaySE("sounds/ses/cancell", null);
                setDialogState(ShopDialogState.NotActive);
            });

            _txtYesButton.text = "はい";
            _txtNoButton .text = "いいえ";
        }
        /// <summary>
        //// NGの時のアクションをセットします
        //// </summary>
        public void setNgAction() {

            // Uses the three-line text layout with the sad image, and leaves only the right-up
            // button to close.
            this.setUiMode(false);

            _imgPenpenYell.gameObject.SetActive(false);
            _imgPenpenSad.gameObject.SetActive(true);

            _btnYes.gameObject.SetActive(false);
            _btnNo.gameObject.SetActive(false);
            _btnRightUp.gameObject.SetActive(true);

            // The Yes and No listeners are not cleared here, since both buttons are hidden.
            _btnRightUp.onClick.AddListener(() => {
                setDialogState(ShopDialogState.NotActive);
            });

            _txtTop.text = "購入失敗";
            _txtMiddle.text = "必要アイテムが不足しています";
            _txtBottom.text = "";
        }



        /// <summary>
        //// アイテムを購入した時、成功した時のアクションをセットします
        //// </summary>
        public void setPurchaseSuccessInfo() {

            // Shows only the outcome, with no spending step. Yes and No are hidden and right-up
            // closes the dialog.
            this.setUiMode(true);

            _btnYes.gameObject.SetActive(false);
            _btnNo.gameObject.SetActive(false);
            _btnRightUp.gameObject.SetActive(true);
            _imgPenpenYell.gameObject.SetActive(true);
            _imgPenpenSad.gameObject.SetActive(false);

            string mainTitle    = _jsonItemInfo["MainTitle"];
            string item    = _jsonItemInfo["Item"];
            int itemCount      = _jsonItemInfo["Count"];

            // The current amount is the sum of paid and free points for the record's Item.
            int nowItemCount   = CallerelManager.Instance.GetPaidPoint(item) + CallerelManager.Instance.GetFreePoint(item);

			Debug.Log("IconName;" + _jsonItemInfo["ThumbFileName"]);
			_txtTitle .text = mainTitle + "\nを購入しました";
            // The "after" figure adds Count to the current amount, e.g. 100 held and Count 50 →
            // "100→150".
            _txtDescription.text = "所持数　" + nowItemCount.ToString("N0") +
									"→" + (itemCount + nowItemCount).ToString("N0");
            _imgItemIcon.sprite = _spriteAtlas.GetSprite(_jsonItemInfo["ThumbFileName"]);
            _imgItemIcon.SetNativeSize();
            // The icon is drawn at 1.5 times its native size here; the other layouts use 1.
            _imgItemIcon.rectTransform.SetLocalScale(1.5f,1.5f,1.5f);

			_btnRightUp.onClick.AddListener(() =>{
                setDialogState(ShopDialogState.NotActive);
            });
        }

        /// <summary>
        /// Only Yes and No are cleared and re-enabled. The right-up button keeps whatever listeners
        /// it already has.
        /// </summary>
        void resetYesNoButtonAction() {
            
            _btnYes.onClick.RemoveAllListeners();
            _btnNo.onClick.RemoveAllListeners();

            _btnYes.interactable = true;
            _btnNo.interactable = true;
        }



        /// <summary>
        /// interface切り替え。
        /// </summary>
        /// <param name="state"></param>
        private void setUiMode(bool state) {

            // true shows icon, title and description and hides the top, middle and bottom texts;
            // false does the reverse.
            _imgItemIcon.gameObject.SetActive(state);
            _txtTitle.gameObject.SetActive(state);
            _txtDescription.gameObject.SetActive(state);

            _txtTop.gameObject.SetActive(!state);
            _txtMiddle.gameObject.SetActive(!state);
            _txtBottom.gameObject.SetActive(!state);
        }



        /// <summary>
        //// 状態遷移
        //// </summary>
        //// <param name="state"></param>
        public void setDialogState(ShopDialogState state, UsefulDelegate delegateAction = null)
        {
            // Asking for the current state does nothing, and its delegate is dropped.
            if (rpShopDialog.Value != state) {
                rpShopDialog.Value = state;
                // Setting Value first runs OnStateChange synchronously. For Change the delegate is
                // read only in the later fade callback, so assigning it after Value still takes
                // effect.
                _nextAction = delegateAction;
            }
        }

        /// <summary>
        //// 状態変化
        //// </summary>
        void OnStateChange(ShopDialogState state)
        {

            //------------------------------------------------------------
            // 各状態になったときにやる処理
            //------------------------------------------------------------
            float brushColor = 72 / 255f;
            float fadeDuration = 0.25f;
            switch (state)
            {
                // UniRx pushes the current value on subscribe, so Start hits this case at once,
                // which hides the dialog and moves to Wait.
                case ShopDialogState.NotActive:
                    _imgBackGround.gameObject.SetActive(false);
                    _recttransformDialog.gameObject.SetActive(false);
                    // This nested assignment re-enters OnStateChange with Wait, which has no case
                    // work.
                    rpShopDialog.Value = ShopDialogState.Wait;
                    dialogCavasGroup.alpha = 1;
                    // Parks the dialog half a canvas height below its rest position. Open and
                    // Change then slide it up from there.
                    _recttransformDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2 );
                    break;
                case ShopDialogState.Open:
                    _recttransformDialog.gameObject.SetActive(true);
                    _imgBackGround.gameObject.SetActive(true);
                    // fadeDuration is the tween duration in seconds. The backdrop fades to an opaque
                    // grey of 72/255.
                    _imgBackGround.DOColor(new Color(brushColor, brushColor, brushColor, 1.0f), fadeDuration);

                    // Slides the dialog to y 0 over 0.5 s. Open does not move on to Wait itself.
                    _recttransformDialog.DOMoveY(0, 0.5f).SetEase(Ease.OutQuint);
                    break;
                case ShopDialogState.InAnim:
                    break;
                case ShopDialogState.Wait:
                    break;
                case ShopDialogState.OutAnim:
                    break;
                case ShopDialogState.Close:
                    break;
                case ShopDialogState.Change:
                    // Fades the whole dialog to alpha 0 over 0.25 s before the content is swapped.
                    dialogCavasGroup.DOFade(0, fadeDuration).SetEase(Ease.OutQuint).OnComplete(() => {
                        // The pending action rewrites the dialog content while it is invisible,
                        // then is cleared so it runs only once.
                        if(_nextAction != null) {
                            _nextAction();
                            _nextAction = null;
                        }
                        // After the swap the dialog jumps back below the canvas and becomes opaque
                        // again, so the new content slides in.
                        _recttransformDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
                        dialogCavasGroup.alpha = 1f;
                        // Only when the slide-in completes does the state return to Wait, which
                        // lets a later Change take effect.
                        _recttransformDialog.DOMoveY(0, 0.5f).SetEase(Ease.OutCirc).OnComplete(() => {
                            rpShopDialog.Value = ShopDialogState.Wait;
                        });
                    });
                    break;
            }
            // Runs for every state, moving the dialog to the top of its sibling order so it draws
            // over the other UI.
            base.gameObject.transform.SetAsLastSibling();
        }

        /// <summary>
        /// 購入済み通知
        /// </summary>
        void onPurchaseSuccess() {

            // Waits one second, then posts onBuyComplete and opens the dialog. If the state is
            // already Open, setDialogState ignores the request.
            DOVirtual.DelayedCall(1, () =>
            {
                NotificationCenter.DefaultCenter.PostNotification(this, ShopKey.onBuyComplete);
                setDialogState(ShopDialogState.Open);
            });
        }
    }
}
