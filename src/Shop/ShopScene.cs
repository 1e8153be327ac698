/*
 * Builds and runs the shop screen. Start reads the item list from a JSON text asset, one array per
 * tab, and instantiates a title bar and a cell per product into each tab's content area; a
 * reactive tab state then shows one tab at a time. TabContent objects register themselves with the
 * scene in Awake, so both dictionaries are filled before Start builds pages or switches tabs. A
 * buy button routes its product node to OnPushBuyButton, which either starts a store purchase or
 * opens the shop dialog for coin and diamond prices. The coin and diamond header is refreshed on
 * enable and on the onBuyComplete notification.
 */
using Ixlavia;
using RedBlueGames.Tools.TextTyper;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using SimpleJSON;
using UniRx;
using UniRx.Triggers;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

namespace Shop
{
	public class ShopScene : SingletonMonoBehaviour<ShopScene>
	{
		/// <summary>
		/// Cached in Start and re-fetched whenever the object is re-enabled; setDiaCount and
		/// setCoinNum also fill it if it is still null.
		/// </summary>
		private GameManager gameManager;
		private MyIAPManager _myIAPManager;

		[SerializeField]
		private RectTransform _canvas;

		/// <summary>
		/// Holds product thumbnails and must be loaded before createPageContents looks up sprites
		/// by ThumbFileName.
		/// </summary>
		private SpriteAtlas _spriteAtlas;

		//all tab
		[SerializeField]
		private RectTransform _diaCounterRectTransform;

		[SerializeField]
		private Text _txtCoinNum;

		[SerializeField]
		private Text _txtDiaNum;

		[SerializeField]
		private ShopDialog _shopDialog;

		//for tab management
		private Dictionary<ShopTabState, TabContent> _tabContentDic = new Dictionary<ShopTabState, TabContent>();
		/// <summary>
		/// Same keys, holding the objects registered as ShopObjectType.Button.
		/// </summary>
		private Dictionary<ShopTabState, TabContent> _tabButtonDic = new Dictionary<ShopTabState, TabContent>();

		/// <summary>
		/// Current tab, initially Special; changes reach switchAction through the subscription made
		/// in Start.
		/// </summary>
		private ShopTabReactiveProperty rpShopTab = new ShopTabReactiveProperty(ShopTabState.Special);

		/// <summary>
		/// One JSON array per tab, filled by loadTextFile; a tab with no entry is logged and
		/// skipped when pages are built.
		/// </summary>
		private Dictionary<ShopTabState, SimpleJSON.JSONArray> items = new Dictionary<ShopTabState, SimpleJSON.JSONArray>();
		
		// Use this for initialization
		void Start ()
		{
			gameManager = GameManager.Instance;
			_myIAPManager = MyIAPManager.Instance;

			//フッター生成
			GameObject footer = FooterCreator.CreateParts("ShopScene");
			// FooterCreator returns a prefab, so it is cloned under the canvas here.
			Instantiate(footer, _canvas.transform);

			setHeaderInfo();

			// The atlas and item data must be loaded before createPageContents, which reads both.
			loadSpriteAtlas();
			loadTextFile();
			createPageContents();

			//reactiveProperty ShopTabState
			rpShopTab.Subscribe(state => {
				switchAction(state);
			} ).AddTo(this);

			// Registers for ShopKey.onBuyComplete; the onBuyComplete method below refreshes the
			// header.
			NotificationCenter.DefaultCenter.AddObserver(this, ShopKey.onBuyComplete);

			//画面を戻ってきたときの処理
			this.OnEnableAsObservable().Subscribe(_ =>
			{
				Debug.Log("ShopScene.OnEnableAsObservable");
				// This subscription is made in Start, after the first OnEnable has already passed,
				// so the registration above covers the first showing and this one covers each
				// later return to the screen, re-fetching the singletons too.
				NotificationCenter.DefaultCenter.AddObserver(this, ShopKey.onBuyComplete);

				gameManager = GameManager.Instance;
				_myIAPManager = MyIAPManager.Instance;
			});
		}
		
		// Update is called once per frame
		void Update ()
		{
		}

		private void loadSpriteAtlas()
		{
			// Resources.Load returns null when nothing is at this path, and the later GetSprite
			// calls need a loaded atlas.
			_spriteAtlas = (SpriteAtlas)Resources.Load("SpriteAtlas/Shop");
		}

		//TabContent.Awakeで登録
		public void addTabContent(ShopTabState _state, TabContent _tab)
		{
			// Dictionary.Add throws on a duplicate key, so each tab can have only one Page object.
			_tabContentDic.Add(_state, _tab);
		}

		//TabContent.Awakeで登録
		public void addListButton(ShopTabState _state, TabContent _tab)
		{
			// As with pages, each tab can register only one button.
			_tabButtonDic.Add(_state, _tab);
		}

		public void setShopState(ShopTabState state)
		{
			// Called by the tab buttons; the reactive property forwards the change to
			// switchAction.
			rpShopTab.Value = state;
		}
		
		private void switchAction(ShopTabState nowState)
		{
			// The per-tab cases do nothing; all switching happens in the loop below.
			switch (nowState)
			{
				case ShopTabState.Special://とくべつTab
					break;
				
				case ShopTabState.Dia://ダイヤTab
					break;
				
				case ShopTabState.Other://アイテムTab
					break;
			}
			
			//すべてのタブを探索
			for (int i = 0; i < (int)ShopTabState.Max; i++)
			{
				int sPos = i;
				// Casting each index assumes the tab states run contiguously from 0 up to Max.
				ShopTabState tabState = (ShopTabState)i;
				
				RectTransform rectPageContent = _tabContentDic[tabState].GetComponent<RectTransform>();
				// The chosen tab's page is shown and its button made non-interactable, so it can't
				// be pressed again; every other page is hidden and its button enabled.
				Button buttonPageContent = _tabButtonDic[tabState].GetComponent<Button>();
				
				//タブのボタンとコンテンツの切りかえ
				if (sPos == (int)nowState)
				{
					//表示
					_tabContentDic[tabState].gameObject.SetActive(true);

					//ボタン
					buttonPageContent.interactable = false;
				}
				else 
				{
					//非表示
					_tabContentDic[tabState].gameObject.SetActive(false);
					//ボタン
					buttonPageContent.interactable = true;
				}
			}
		}

		//ダイヤカウンターの子オブジェクトを削除
		private void clearDiaCounterObjects()
		{
			foreach (Transform child in _diaCounterRectTransform)
			{
				// Removes children such as the txtConnectError label that setDiaCount adds when
				// offline; Destroy takes effect at frame end, so the loop still sees every child.
				Destroy(child.gameObject);
			}
		}
		
		//ダイヤ数を表示
		private void setDiaCount()
		{
			// When points can be requested, the shown total is paid plus free points, e.g. 10 paid
			// and 5 free shows 15. Otherwise an error label is added under the counter and the
			// number text is left as it was.
			if (CallerelManager.Instance.CanPointRequest())//通信可能
			{
				int pointPaid = CallerelManager.Instance.GetPaidPoint("dia");
				int pointFree = CallerelManager.Instance.GetFreePoint("dia");
				int dia = pointPaid + pointFree;

				Debug.Log("Callerel LoadPoint compen:" + pointPaid + " free:" + pointFree);

				if (gameManager == null)
				{
					gameManager = GameManager.Instance;
				}

				// N0 adds group separators and drops decimals, e.g. 12345 becomes 12,345 under an
				// English culture.
				_txtDiaNum.text = (dia).ToString("N0");

			}
			else //通信不可能
			{
				// The offline label is built entirely in code: a Text with a font loaded from
				// Resources, left-middle alignment and white colour.
				GameObject obj = new GameObject("txtConnectError");
				
				Text t = obj.AddComponent<Text>();
				t.font = Resources.Load<Font>("Fonts/hiragino_maru_go_stdn_w6");
				t.alignment = TextAnchor.MiddleLeft;
				t.color = new Color(1f, 1f, 1f, 1f);
				t.text = "接続エラー...";

				// worldPositionStays false keeps the label's local values instead of preserving
				// its world position.
				obj.transform.SetParent(_diaCounterRectTransform, false);
				
				obj.transform.SetLocalScale(1f, 1f, 1f);
				
				RectTransform rect = obj.AddComponent<RectTransform>();
			}
		}

		//ショップ開くたびにコイン数取得しに行く
		private void setCoinNum()
		{
			if (gameManager == null)
			{
				gameManager = GameManager.Instance;
			}

			// The coin count is a long and is formatted the same way as the diamond count.
			long coin = gameManager.GetCoinCount();
			_txtCoinNum.text = (coin).ToString("N0");
		}

		//ヘッダの情報をセット
		private void setHeaderInfo()
		{
			//持ってるダイヤの数
			setDiaCount();
			//コイン表示
			setCoinNum();
		}

		//テキストファイル読み込み
		private void loadTextFile()
		{
			// Clones the ShopItem text asset and parses it. The root must hold SpecialItems, Dias
			// and OtherItems arrays, each entry a menu section with MenuTitle, an optional
			// BeginnersBuyKey or TimeSaleKey, and a Products array.
			TextAsset bin = Instantiate(Resources.Load("infos/ShopItem") as TextAsset);
			
			//テキスト情報を引っ張る → 文字列分解 → JsonNode
			JSONNode jsonNode = JSON.Parse(bin.text);

			// Only these three tabs receive data; any other state below Max is skipped by
			// createPageContents.
			items[ShopTabState.Special] = jsonNode["SpecialItems"].AsArray;
			items[ShopTabState.Dia] = jsonNode["Dias"].AsArray;
			items[ShopTabState.Other] = jsonNode["OtherItems"].AsArray;
		}
		
		private void createPageContents()
		{
			// Policy footer prefab, cloned under a tab's content after its sections are built,
			// except on the Other tab.
			GameObject footer = Resources.Load<GameObject>("Prefabs/Shop/Cell_Policy");
			//ページのコンテンツ配置用のレクトランスフォーム
			RectTransform rectContent = null;
			
			// Walks every tab state below Max; tabs without data are logged and skipped.
			for (ShopTabState state = ShopTabState.Special; state < ShopTabState.Max ; state++)
			{	
				//ローカル変数にタブのナンバーを置く
				ShopTabState sPos = state;
				
				bool haveData = items.ContainsKey(sPos);
				if ( haveData == false ) {
					Debug.Log("Content Switch Skip : " + sPos);
				} else {
					// Each entry is one menu section: first the checks that may skip it, then a
					// title bar, then a cell for each product.
					for (int i = 0; i < items[sPos].Count; i++)
					{
						//ローカル変数に整数のインデックス置いとく
						int indexI = i;

						//RectTransformのセット
						rectContent = _tabContentDic[sPos].getRectTransform();

						//初回限定パート
						if (items[sPos][indexI]["BeginnersBuyKey"] != null)
						{
							// A beginner section is left out entirely once its BeginnersBuyKey
							// holds any saved value; that value is written by the Beginner
							// buy-complete action below.
							string beginnersbuySave = SaveData.GetString(items[sPos][indexI]["BeginnersBuyKey"], string.Empty);
							if (beginnersbuySave != string.Empty)
							{
								//購入キーが入っているので作らない
								continue;
							}
						}

						//期間限定セールパート
						if (items[sPos][indexI]["TimeSaleKey"] != null)
						{
							// A time-sale section is built only while the sale window is open and
							// at least one of its products is still unbought. Otherwise the whole
							// section, title and products, is skipped.
							if (getCanTimeSaleBuy(items[sPos][indexI]["TimeSaleKey"]) && !getIsBuyCompleteLimitedItem(items[sPos][indexI]["Products"]))
							{
								//メニュータイトル生成
								GameObject cellTitle = Instantiate(Resources.Load("Prefabs/Shop/ShopMenuTitleBar")) as GameObject;
								ItemCell cell = cellTitle.GetComponent<ItemCell>();

								// getCanTimeSaleBuy only returns true after a start time is stored
								// under this key, so this read finds it. The title then shows the
								// end time, which is that start plus ShopKey.firstSaleLimit days.
								string saleStartStr = SaveData.GetString(items[sPos][indexI]["TimeSaleKey"], string.Empty);
								DateTime time = DateTimeServer.GetDateTime(saleStartStr);
								var limitedTime = time.AddDays(ShopKey.firstSaleLimit);

								cell.setMenuTitle(items[sPos][indexI]["MenuTitle"] + " ("+DateTimeServer.GetDateTimeToStr(limitedTime) + "まで)");
								cellTitle.transform.SetParent(rectContent, worldPositionStays: false);
							}
							else
							{
								//セールを買ったあるいは期限切れになった場合は作らない
								continue;
							}
						}
						else
						{
							//メニュータイトル生成
							GameObject cellTitle = Instantiate(Resources.Load("Prefabs/Shop/ShopMenuTitleBar")) as GameObject;
							ItemCell cell = cellTitle.GetComponent<ItemCell>();
							// Sections without a time sale get a title bar with MenuTitle as it
							// stands.
							cell.setMenuTitle(items[sPos][indexI]["MenuTitle"]);
							cellTitle.transform.SetParent(rectContent, worldPositionStays: false);
						}						

						// One cell per product; jsonProduct is a fresh variable each iteration, so
						// the button and buy-complete lambdas below each keep their own product.
						for (int j = 0; j < items[sPos][indexI]["Products"].Count; j++)
						{
							//アイテムセル
							JSONNode jsonProduct = items[sPos][indexI]["Products"][j];

							//使うもの
							GameObject cell = null;
							ItemCell itemCell = null;
							NormalItemCell normalItemCell = null;
							Sprite sprite = null;

							//ラベルセット
							string strMainLabel = jsonProduct["MainTitle"];
							string strSubLabel = jsonProduct["SubTitle"];
							string strSpecialLabel = jsonProduct["SpecialTitle"];
							string strPriceLabel = jsonProduct["Price"];

							//サムネイル
							sprite = _spriteAtlas.GetSprite(jsonProduct["ThumbFileName"]);
							
							//商品の種類
							switch ((string)jsonProduct["Type"])
							{
								// Each Type picks a prefab and a unit suffix for the price label.
								// Type must match one of these cases, since cell stays null
								// otherwise and the GetComponent call after the switch has no
								// object to use.
								case "Beginner":
									cell = Instantiate(Resources.Load("Prefabs/Shop/BeginnerItemCell")) as GameObject;
									strPriceLabel += "円";
									break;
								
								case "Special":
									cell = Instantiate(Resources.Load("Prefabs/Shop/SpecialItemCell")) as GameObject;
									strPriceLabel += "円";
									break;
								
								case "Normal_Large":
									cell = Instantiate(Resources.Load("Prefabs/Shop/NormalitemCell_Large")) as GameObject;
									
									//チケット数取得
									int ticketCount = gameManager.GetPointCount("ticket");
									normalItemCell = cell.GetComponent<NormalItemCell>();
									normalItemCell.setItemNum((ticketCount).ToString());
									strPriceLabel += "円";
									break;
								
								case "Normal_Small":
									cell = Instantiate(Resources.Load("Prefabs/Shop/NormalitemCell_Small")) as GameObject;
									normalItemCell = cell.GetComponent<NormalItemCell>();
									// The small cell shows the count being sold, prefixed with a
									// multiplication sign.
									normalItemCell.setItemNum("×" + jsonProduct["Count"]);
									strPriceLabel += "円";
									break;

								case "Normal_OnSubTitle":
									cell = Instantiate(Resources.Load("Prefabs/Shop/NormalitemCell_onSubTitle")) as GameObject;
									strPriceLabel += "円";
									break;
								
								case "Normal_KeyItem":
									cell = Instantiate(Resources.Load("Prefabs/Shop/NormalitemCell_KeyItem")) as GameObject;
									// KeyType is read as an int, and the sub label is replaced by
									// the owned count of that key item.
									int itemNum = jsonProduct["KeyType"];
									int keyCount = gameManager.GetKeyItemCount(itemNum);
									//所持数をつける
									strSubLabel = "(所持数 : "+keyCount+")";

									strPriceLabel += "枚";
									break;

								case "HpLimitUp":
									cell = Instantiate(Resources.Load("Prefabs/Shop/NormalItemCell_HpMaxUp")) as GameObject;
									// Remaining purchases are 4 minus the HPMaxUP items owned;
									// owning 1 leaves 3.
									int nowLimitCount = 4 - gameManager.GetItemCount((int)ItemNo.HPMaxUP);
									strMainLabel = jsonProduct["MainTitle"];
									strSubLabel = "カレからの返信を促す\n♡の最大数を4つ増やす\n(あと"+nowLimitCount+"回購入可能)";
									strPriceLabel += "個";
									break;
								
								case "Coin":
									cell = Instantiate(Resources.Load("Prefabs/Shop/NormalItemCell_Coin")) as GameObject;
									strPriceLabel += "個";
									break;
							}

							// Every product prefab must carry an ItemCell; the buy button is
							// optional and only wired when present.
							itemCell = cell.GetComponent<ItemCell>();

							//購入ボタンのボタンデリゲートを設定
							Button tryButton = itemCell.getBuyButton();
							
							//ボタンにデリゲートを割り当てる
							if (tryButton != null)
							{
								// Clicking plays a sound and passes this product's JSON node to
								// OnPushBuyButton.
								tryButton.onClick.AddListener(() => 
								{
									AudioManager.Instance.PlaySE ("sounds/ses/button00");
									OnPushBuyButton(jsonProduct);
								});
							}

							//共通セットアップ
							itemCell.setInfo(strMainLabel, sprite, strSubLabel, strSpecialLabel, strPriceLabel);
							
							//画像サイズ調整 ノードなければ無視
							if (jsonProduct["IconScale"] != null)
							{
								// IconScale is optional; when present it is cast to float and
								// applied.
								itemCell.setIconScale((float)jsonProduct["IconScale"]);
							}

							//購入完了時・アクティブ時の処理
							switch ((string)jsonProduct["Type"])
							{
								//初回限定スペシャルセット
								case "Beginner":
									// Beginner products get purchase-state handling only inside a
									// section that has a BeginnersBuyKey.
									if (items[sPos][indexI]["BeginnersBuyKey"] != null)
									{
										string beginnersbuySave = SaveData.GetString(items[sPos][indexI]["BeginnersBuyKey"], string.Empty);
										
										//購入制限フラグ取得
										int isBuyComplete = SaveData.GetInt(jsonProduct["OneTimeKey"], 0);
										//1(購入完了済み)なら、ボタンを非活性にする
										if (isBuyComplete == 1)
										{
											itemCell.setButtonActive(false);
										}
										
										// After a purchase, if OneTimeKey now reads 1, the
										// section's BeginnersBuyKey is saved with its own name as
										// value when still empty, which removes the section the
										// next time pages are built, and the button is disabled.
										itemCell.setOnBuyCompleteAction(()=>
										{
											// Re-read here because the captured value dates from
											// when the cell was built.
											beginnersbuySave = SaveData.GetString(items[sPos][indexI]["BeginnersBuyKey"], string.Empty);
											
											if ((jsonProduct["OneTimeKey"] != null) && items[sPos][indexI]["BeginnersBuyKey"] != null)
											{
												//オンになっているかを取得
												isBuyComplete = SaveData.GetInt(jsonProduct["OneTimeKey"], 0);
												//購入済みの場合はキーを登録する
												if (isBuyComplete == 1)
												{
													if (beginnersbuySave == string.Empty)
													{
														SaveData.SetString(items[sPos][indexI]["BeginnersBuyKey"], items[sPos][indexI]["BeginnersBuyKey"]);
													}
													itemCell.setButtonActive(false);
												}
											}
										});
									}
									break;
								
								case "Special":
									if (jsonProduct["OneTimeKey"] != null)
									{
										//購入制限フラグ取得
										int isBuyComplete = SaveData.GetInt(jsonProduct["OneTimeKey"], 0);
										
										//購入完了後の処理
										itemCell.setOnBuyCompleteAction(() =>
										{
											isBuyComplete = SaveData.GetInt(jsonProduct["OneTimeKey"], 0);
											//1(購入完了済み)なら、ボタンを非活性にする
											if (isBuyComplete == 1)
											{
												itemCell.setButtonActive(false);
											}
										});

										//1(購入完了済み)なら、ボタンを非活性にする
										if (isBuyComplete == 1)
										{
											itemCell.setButtonActive(false);
										}

									}
									break;
								
								//Key
								case "Normal_KeyItem":
									//キータイプを取得
									int intKeyType = jsonProduct["KeyType"];
									//キー数値を取得
									int intKeyitemCount = gameManager.GetKeyItemCount(intKeyType);
									
									// After buying, the owned count is fetched again and the cell
									// relabelled; the lambda writes back into the label and count
									// variables of this product's iteration.
									itemCell.setOnBuyCompleteAction(()=>
									{
										intKeyType = jsonProduct["KeyType"];
										intKeyitemCount = gameManager.GetKeyItemCount(intKeyType);
										
										strSubLabel = "(所持数 : "+intKeyitemCount+")";
										
										//共通セットアップ
										itemCell.setInfo(strMainLabel, sprite, strSubLabel, strSpecialLabel, strPriceLabel);
									});
									break;

								case "HpLimitUp":
									//残り購入回数
									int HpMaxNum = 4 - gameManager.GetItemCount((int)ItemNo.HPMaxUP);

									// After each purchase the remaining count moves into the
									// special label, the sub label loses it, and HP is fully
									// restored. Once the owned count reaches 4, 4 - 4 = 0 disables
									// the button.
									itemCell.setOnBuyCompleteAction(()=>
									{
										HpMaxNum = 4 - gameManager.GetItemCount((int)ItemNo.HPMaxUP);

										strMainLabel = jsonProduct["MainTitle"];
										strSubLabel = "カレからの返信を促す\n♡の最大数を4つ増やす";
											
										//回数のラベルを変える
										strSpecialLabel = "(あと"+HpMaxNum+"回購入可能)";

										//共通セットアップ
										itemCell.setInfo(strMainLabel, sprite, strSubLabel, strSpecialLabel, strPriceLabel);
										
										//上限に達したらボタン押せない
										if ( HpMaxNum <=0 )
										{
											itemCell.setButtonActive(false);
										}

										//HPを全回復させる
										gameManager.SetHPFullRecovery();
									});

									//上限に達したらボタン押せない
									if (HpMaxNum <=0)
									{
										itemCell.setButtonActive(false);
									}
									break;
								
								
								//チケット数を連動させる
								case "Normal_Large":
									// Shared by the buy-complete and on-active hooks so the owned
									// ticket count stays current in both; normalItemCell is the
									// one assigned for this product in the first switch.
									UsefulDelegate setTicketNum = ()=>{
										//チケット数取得
										int ticketCount = gameManager.GetPointCount("ticket");
										normalItemCell.setItemNum(ticketCount+"");
									};

									itemCell.setOnBuyCompleteAction(()=>{
										setTicketNum();
									});
									itemCell.setOnActive(()=>
									{
										setTicketNum();
									});
									break;
								
								//チケット数を連動させる
								case "Normal_Small":
									// Disables the buy button when the pack size plus the saved
									// SpecialTicket count would exceed 8: 3 + 6 = 9 disables it, 2
									// + 6 = 8 leaves it enabled. It runs now, after each purchase
									// and on activation, and never re-enables the button.
									UsefulDelegate setTicketAction = ( ()=>{
										//購入数
										int itemNum = (int)jsonProduct["Count"];
										//今、実際に持ってる数
										int ticket = SaveData.GetInt(ShopKey.keyitemBuyCountKey + "SpecialTicket", 0);
										
										//合計が8を超えたらボタンを押せなくする
										if (itemNum + ticket > 8)
										{
											tryButton.interactable = false;
										}
									});
									
									itemCell.setOnBuyCompleteAction(()=>{
										setTicketAction();
									});

									itemCell.setOnActive(()=>
									{
										setTicketAction();
									});

									setTicketAction();

									break;
								
								case "Coin":
									break;
							}
							
							// worldPositionStays false lets the cell take the content's local
							// layout.
							cell.transform.SetParent(rectContent, worldPositionStays: false);
						}//for Products.Count

					}//for items.Count

					//下線 (アイテムTab以外)
					if ( rectContent !=  null && sPos != ShopTabState.Other ) {
						// The policy footer is placed after all of the tab's sections, so it ends
						// up last in the content.
						Instantiate(footer, rectContent, false);
					}

				}//else
			}//for tab
		}

		private void OnPushBuyButton(SimpleJSON.JSONNode node)
		{
			// Price is read as an int for every pay type, but only the coin and diamond branches
			// compare it.
			int price = node["Price"];
			string payType = node["PayType"];

			_shopDialog.setJsonItemInfo(node);

			// PayType decides the flow. RealMoney starts a store purchase by ID without opening
			// the dialog here. GameCoin and Dia compare the balance with Price, call setNgAction
			// when short, and open the dialog in either case. Any other value does nothing.
			switch (payType)
			{
				case "RealMoney": //購入の場合
					_myIAPManager.Purchase(node["ID"]);
					_shopDialog.setJsonItemInfo(node);
					break;
				
				case "GameCoin": //コインの場合
					//コイン数取得
					long coinCount = gameManager.GetCoinCount();

					// For example, 150 coins against a price of 100 passes; 80 coins calls
					// setNgAction instead.
					if (coinCount >= price)
					{
						//コインに余裕がある
						_shopDialog.setJsonItemInfo(node);

						Debug.Log("購入OK : now coin : "+coinCount);
					}
					else
					{
						//コインが足りない
						_shopDialog.setNgAction();

						Debug.Log("購入NG : now coin : "+coinCount);
					}

					//ダイアログ開く
					_shopDialog.setDialogState(ShopDialogState.Open);
					break;

				case "Dia": //ダイヤの場合
					//ダイヤ数取得
					int diaCount = gameManager.GetPointCount("dia");
					
					// Uses GameManager's stored diamond count, not the server totals shown in the
					// header.
					if (diaCount >= price)
					{
						//ダイヤに余裕がある
						_shopDialog.setJsonItemInfo(node);
						Debug.Log("購入OK : now dia : "+diaCount);
					}
					else
					{
						//ダイヤが足りない
						_shopDialog.setNgAction();
						Debug.Log("購入NG : now dia : "+diaCount);
					}

					//ダイアログ開く
					_shopDialog.setDialogState(ShopDialogState.Open);
					break;

				default:
					break;
			}
		}

		// タイムセール期間中ならtrueを返す
		private bool getCanTimeSaleBuy(string timeSaleKey)
		{
			// Returns false for a null or empty key, and for any key other than
			// WakeAppSpecialSale.
			if (timeSaleKey == null || timeSaleKey == string.Empty)
			{
				//キーない
				return false;
			}
			
			bool isSaleActive = false;

			//保存キー
			string saleStartStr = string.Empty;

			DateTime time = new DateTime();

			switch (timeSaleKey)
			{
				// The first check stores the current time as the sale start, so the window opens
				// when the shop first asks about it; later checks compare now with that start plus
				// ShopKey.firstSaleLimit days.
				case "WakeAppSpecialSale":

						//初回起動時のスペシャルセール
						saleStartStr = SaveData.GetString(timeSaleKey, string.Empty);

						//まだ登録していないなら
						if (saleStartStr == string.Empty)
						{
							//NOWの日時文字列を取得
							saleStartStr = DateTimeServer.GetNowTimeStr();
							// Parsed and formatted again so the stored string uses
							// DateTimeServer's format, which later GetDateTime calls read back.
							time = DateTimeServer.GetDateTime(saleStartStr);
							
							//指定したフォーマットで文字列化
							saleStartStr = DateTimeServer.GetDateTimeToStr(time);

							//キーに値を格納
							SaveData.SetString(timeSaleKey, saleStartStr);

							Debug.Log("初回タイムセール登録日 : "+saleStartStr);

							//セール有効
							isSaleActive = true;
						}
						else//登録済みなら
						{
							DateTime saleStartTime = DateTimeServer.GetDateTime(saleStartStr);

							var saleEndTime = saleStartTime.AddDays(ShopKey.firstSaleLimit);

							Debug.Log("初回タイムセール登録日 : "+DateTimeServer.GetDateTimeToStr(saleStartTime));
							Debug.Log("初回タイムセール期限 : "+DateTimeServer.GetDateTimeToStr(saleEndTime));

							// Remaining time of zero or more means the sale is still on; with a
							// 3-day limit, a sale started on day 0 stays active until that exact
							// moment on day 3. remaining.Days is only logged.
							TimeSpan remaining = (saleEndTime - DateTimeServer.GetNowTime());

							Debug.Log("残りセール日数 : "+remaining.Days);
							
							if (remaining.TotalSeconds >= 0)
							{
								//期限内ならセール有効
								isSaleActive = true;
							}
						}
					break;
			}
			
			return isSaleActive;
		}



		//期間限定商品がすべて購入済みならtrue、購入していないアイテムがあればfalseを返す
		private bool getIsBuyCompleteLimitedItem(SimpleJSON.JSONNode node)
		{	
			Debug.Log("セールアイテムの個数："+node.Count);

			// A missing or empty product list counts as all bought, which leaves the time-sale
			// section out.
			if (node == null || node.Count <= 0)
			{
				//商品が見つからない
				return true;
			}
					
			//全部の購入が完了しているかを確認
			for (int i = 0; i < node.Count; i++)
			{
				// Returns false at the first product whose OneTimeKey is not 1; with flags 1, 0, 1
				// it stops at the second.
				JSONNode jsonLimitedProduct = node[i];

				//購入制限フラグ取得
				int isBuyComplete = SaveData.GetInt(jsonLimitedProduct["OneTimeKey"], 0);
				//1(購入完了済み)でなければfalse
				if (isBuyComplete != 1)
				{
					Debug.Log("ショップ：まだ買ってないのあるよ");
					return false;
				}

				Debug.Log("ショップ：すでに買ってあるよ "+jsonLimitedProduct["MainTitle"]);
			}
			
			Debug.Log("ショップ：全部買ってるよ！");

			return true;
		}
		
		// This function is called just after the object is enabled.
		void OnEnable()
		{

			// On the very first enable this runs before Start has cached the managers, which is
			// why setCoinNum fetches GameManager when the field is still null.
			setHeaderInfo();

		}

		//受信Notify確認用
		void onBuyComplete()
		{
			// Named to match the ShopKey.onBuyComplete observer registration; refreshes both
			// balances.
			setHeaderInfo();
		}
	}

	/// <summary>
	/// Scene component that registers itself with ShopScene in Awake. A Button entry becomes the
	/// tab button that selects tabState, a Page entry becomes that tab's content holder, and type
	/// none registers nothing.
	/// </summary>
	public class TabContent : MonoBehaviour
	{
		//コンテンツのRectTransform
		[SerializeField]
		private RectTransform rectContent;

		//タブに合わせてボタンの区別を行う
		[SerializeField]
		private ShopTabState tabState = ShopTabState.none;

		//オブジェクトのTypeを決める
		[SerializeField]
		private ShopObjectType objectType = ShopObjectType.none;
	
		public RectTransform getRectTransform() {
			return rectContent;
		}

		void Awake(){

			// Awake on scene objects runs before any Start, so these registrations are in place
			// when ShopScene.Start builds pages; ShopScene.Instance must already be reachable
			// here.
			switch (objectType) {
				case ShopObjectType.Button:
					//ShopSceneに登録
					ShopScene.Instance.addListButton(tabState, this);
					//ボタンのデリゲート
					Button btn = GetComponent<Button>();
					btn.onClick.AddListener(() =>
					{
						AudioManager.Instance.PlaySE ("sounds/ses/button00");
						// The button only sets the state; ShopScene's subscription does the page
						// switching.
						ShopScene.Instance.setShopState(tabState);
					});
					break;
				case ShopObjectType.Page:
					//ShopSceneに登録
					ShopScene.Instance.addTabContent(tabState, this);
					break;
			}
		}
		// Update is called once per frame
		void Update () {
	
		}
	}

}
