/*
 * Sells in-app products through Unity IAP and turns each validated purchase into game currency,
 * ticket counts, saved sale flags and analytics events. Instance builds a persistent singleton.
 * Its Awake loads the default product catalog and starts Unity IAP with this object as listener.
 * OnInitialized then stores the controller that Purchase needs. The store reports each purchase
 * through ProcessPurchase or OnPurchaseFailed, and each of these, like OnInitializeFailed, clears
 * isPurchasing. ProcessPurchase checks the receipt, grants payouts through CallerelManager, and
 * passes the catalog id to setPurchaseAction for per-product saves and Adjust and Unity Analytics
 * events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Analytics;
using com.adjust.sdk;

public class MyIAPManager : MonoBehaviour ,IStoreListener
{
	GameManager gameManager;

	// UnityIAPのインスタンス
	[SerializeField]
	private IStoreController _controller;

	// Unity IAP 固有の機能
	[SerializeField]
	private IExtensionProvider _extensions;

	private static MyIAPManager mInstance = null;

	/// <summary>
	/// Guards Awake so the configuration and UnityPurchasing.Initialize run once per instance.
	/// Instance calls Awake by hand after AddComponent has already run it.
	/// </summary>
	private bool mAwoken = false;

	/// <summary>
	/// Set true by Purchase and cleared when the store reports a result through ProcessPurchase,
	/// OnPurchaseFailed or OnInitializeFailed. Callers can read it to keep a loading state up.
	/// </summary>
	public bool  isPurchasing = false;

	public static MyIAPManager Instance
	{
		
		get
		{
			if (mInstance == null)
			{
				GameObject container = new GameObject("MyIAPManager");

				mInstance = container.AddComponent<MyIAPManager>();

				mInstance.Awake();

				// Keeps the listener object across scene loads so store callbacks still reach it.
				DontDestroyOnLoad(container);
			}

			return mInstance;
		}
	}

	// Use this for initialization
	void Awake()
	{
		if (mAwoken) {
			return;
		}
		mAwoken = true;

		gameManager = GameManager.Instance;

		isPurchasing = false;

		Debug.Log ("IAP AWAKE");

		// 素のUnityIAPを使用します
		StandardPurchasingModule module = StandardPurchasingModule.Instance();

		// ビルダーを作ります
		var builder = ConfigurationBuilder.Instance(module);

		// Load it with default Catalog
		var catalog = ProductCatalog.LoadDefaultCatalog();

		// ビルダーにカタログを設定します
		IAPConfigurationHelper.PopulateConfigurationBuilder(ref builder, catalog);

		// Unity IAPの初期化をします
		UnityPurchasing.Initialize(this, builder);      // 初期化
	}

	// IAPの実行
	public void Purchase(int productId)
	{
		// 購入をキックします
		_controller.InitiatePurchase(_controller.products.all[productId]);

		// コンビニ決済とかで遅いことがあるのでローディングを表示したりします
		isPurchasing = true;
	}
		
	public void Restore()
	{
	}
		
	

	/// <summary>
	/// Unity IAP calls this once the catalog is registered. Until then _controller is null, and
	/// Purchase, which reads it, cannot run.
	/// </summary>
	public void OnInitialized(IStoreController controller,IExtensionProvider extensions)
	{
		Debug.Log ("IAP INIT");

		_controller = controller;
		_extensions = extensions;
	}

	// 初期化失敗時の処理
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed");
		isPurchasing = false;
	}

	// 購入失敗時の処理
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		Debug.Log("OnPurchaseFailed");
		isPurchasing = false;
	}

	// アイテム購入時の処理
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{

		bool validPurchase = true;

		// Checks receipts locally against the Google Play and Apple tangle data and this app's
		// identifier. A receipt that fails validation raises IAPSecurityException, which is caught
		// below.
		var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

		try {
			// On Google Play, result has a single product ID.
			// On Apple stores, receipts contain multiple products.
			var result = validator.Validate(e.purchasedProduct.receipt);
			// We list the receipt(s) and look for the purchased product among them
			Debug.Log("Receipt is valid. Contents:");
			// The purchase counts only if one of the decoded receipts carries the product's
			// store-specific id, not its catalog id.
			bool productMatched = false;
			foreach (IPurchaseReceipt productReceipt in result) {
				Debug.Log(productReceipt.productID);
				Debug.Log(productReceipt.purchaseDate);
				Debug.Log(productReceipt.transactionID);
				if (productReceipt.productID == e.purchasedProduct.definition.storeSpecificId) {
					productMatched = true;
				}
			}
			if (!productMatched) {
				Debug.Log("Receipt does not contain the purchased product, not unlocking content");
				validPurchase = false;
			}
		} catch (IAPSecurityException) {
			Debug.Log("Invalid receipt, not unlocking content");
			validPurchase = false;
		}

		if (validPurchase) {
			//以下、実際の購入完了時処理
			Debug.LogFormat("id:{0} , type{1} currency_code{2}", e.purchasedProduct.definition.id, e.purchasedProduct.definition.type, e.purchasedProduct.metadata.isoCurrencyCode);
			IEnumerable<PayoutDefinition> payoutList = e.purchasedProduct.definition.payouts;
			string receiptInfo = e.purchasedProduct.receipt;
			Debug.Log("レシート情報:" + receiptInfo);
			// countryCode holds the ISO currency code from the store metadata, not a country.
			// localizedPrice is a decimal and is narrowed to float.
			string countryCode = e.purchasedProduct.metadata.isoCurrencyCode;
			float price = (float)e.purchasedProduct.metadata.localizedPrice;
			string itemId = String.Empty;
			// paida collects the paid currency or ticket quantity, and freeDia the free currency.
			// Each payout assigns rather than adds, so a second payout of the same kind replaces
			// the first. paidGacha and freeGacha are not changed here and reach AddPoint as 0.
			int paida = 0;
			int freeDia = 0;
			int paidGacha = 0;
			int freeGacha = 0;

			// Example: a product with a Currency payout of subtype paid and quantity 40, plus a
			// Currency payout of another subtype and quantity 10, ends the loop with paida 40,
			// freeDia 10 and itemId dia. Any Currency subtype other than exactly paid counts as
			// free.
			foreach (PayoutDefinition payout in payoutList) {
				switch (payout.type) {

				case PayoutType.Currency:
					if (payout.subtype.Equals ("paid")) {
						Debug.Log ("有償ダイヤ : " + payout.quantity);
						itemId = "dia";
						paida = (int)payout.quantity;
					} else {
						Debug.Log ("無償ダイヤ : " + payout.quantity);
						itemId = "dia";
						freeDia = (int)payout.quantity;
					}
					break;
				// An Item payout grants only when its subtype is ticket. It reuses paida for the
				// ticket count, sets itemId to ticket and sends its own Adjust event with the
				// price. Resource and Other payouts grant nothing.
				case PayoutType.Item:
					if (payout.subtype.Equals ("ticket")) {
						Debug.Log ("チケット購入完了 : " + payout.quantity);
						itemId = "ticket";
						paida = (int)payout.quantity;

						//ticketお支払い時のみアドジャスイベントを飛ばす
						sendAdjustEvent("ADJUST_EVENT_TOKEN_TICKET",price);

					}

					break;

				case PayoutType.Resource:
					break;
				case PayoutType.Other:

					break;

				}
			}
				
			//購入アイテムの振り分けが完了
			if (paida >= 1 || freeDia >= 1) {
				CallerelManager.Instance.AddPoint (() => {
					NotificationCenter.DefaultCenter.PostNotification (this, Shop.ShopKey.onPurchaseSuccess);
				}, true, itemId, paida, String.Empty, DateTimeServer.GetNowTimeStr (), receiptInfo, price, countryCode, freeDia, paidGacha, freeGacha);
			}
			// Runs for every validated purchase, including one that skipped AddPoint, and keys its
			// bookkeeping on the catalog id.
			setPurchaseAction(e.purchasedProduct.definition.id,price);
		} //end :if (validPurchase) {

		isPurchasing = false;

		// Complete is returned for valid and invalid receipts alike, so the store treats the
		// transaction as finished either way.
		return PurchaseProcessingResult.Complete; //一度だけ購入を許可する場合「Pending」でOKですが、この場合のオンメモリ保管をこのメソッド外では出来ていません。
	}

	/// <summary>
	/// Each Adjust revenue event is tagged JPY, whatever currency the store reported the price in.
	/// </summary>
	private void sendAdjustEvent(string token,double price){
		AdjustEvent e = new AdjustEvent (token);
		e.setRevenue (price, "JPY");
		Adjust.trackEvent (e);
	}

	private void sendUnityAnalyze(Dictionary<string,object> dic){

		// A null dictionary means setPurchaseAction did not recognise the product, so no analytics
		// event is sent.
		if (dic != null) {
			//buyアイテム名と価格、切り分け用のタグを送る（実験的な数値）
			Analytics.CustomEvent ("ItemPurchase", dic);	
		}
	}


	/// <summary>
	/// Maps a catalog product id to its Adjust token and Unity Analytics payload, and updates saved
	/// purchase state for ticket packs and limited sales. An id outside consume000 to consume010
	/// leaves resultToken empty and dic null, so nothing is saved or sent.
	/// </summary>
	private void setPurchaseAction(string itemId,float price){
		string resultToken = string.Empty;
		Dictionary<string,object> dic = null;

		switch (itemId) {
		case "consume000":
			resultToken = "ADJUST_EVENT_TOKEN_000";

			dic = new Dictionary<string,object> (){
				{"buyItemName","dia 40 count buy"},{"price",price},{"testTag1",0}
			};
			break;
		case "consume001":
			resultToken = "ADJUST_EVENT_TOKEN_001";

			dic = new Dictionary<string,object> (){
				{"buyItemName","dia 90 count buy"},{"price",price},{"testTag1",1}
			};
			break;
		case "consume002":
			resultToken = "ADJUST_EVENT_TOKEN_002";

			dic = new Dictionary<string,object> (){
				{"buyItemName","dia 190 count buy"},{"price",price},{"testTag1",2}
			};
			break;
		case "consume003":
			resultToken = "ADJUST_EVENT_TOKEN_003";

			dic = new Dictionary<string,object> (){
				{"buyItemName","dia 310 count buy"},{"price",price},{"testTag1",3}
			};
			break;
		case "consume004":
			resultToken = "ADJUST_EVENT_TOKEN_004";

			dic = new Dictionary<string,object> (){
				{"buyItemName","dia 600 count buy"},{"price",price},{"testTag1",4}
			};
			break;
		case "consume005":
			resultToken = "ADJUST_EVENT_TOKEN_005";

			dic = new Dictionary<string,object> (){
				{"buyItemName","ticket 1 count buy"},{"price",price},{"testTag1",5}
			};

			//specialチケットの購入回数に１回分を足しています 
			int saleticketCount = SaveData.GetInt (Shop.ShopKey.keyitemBuyCountKey + "SpecialTicket", 0);
			// Example: with a saved SpecialTicket count of 3, consume005 stores 4, consume006
			// stores 5 and consume010 stores 7.
			SaveData.SetInt (Shop.ShopKey.keyitemBuyCountKey + "SpecialTicket", saleticketCount + 1);
			SaveData.Save ();

			break;
		case "consume006":
			resultToken = "ADJUST_EVENT_TOKEN_006";

			dic = new Dictionary<string,object> (){
				{"buyItemName","ticket 2 count buy"},{"price",price},{"testTag1",6}
			};

			//specialチケットの購入回数に２回分を足しています
			saleticketCount = SaveData.GetInt (Shop.ShopKey.keyitemBuyCountKey + "SpecialTicket", 0);
			// saleticketCount was declared in the consume005 section. All sections of a C# switch
			// share one scope, so this section assigns it without declaring it again.
			SaveData.SetInt (Shop.ShopKey.keyitemBuyCountKey + "SpecialTicket", saleticketCount + 2);
			SaveData.Save ();
			break;
		case "consume007":
			resultToken = "ADJUST_EVENT_TOKEN_007";

			dic = new Dictionary<string,object> (){
				{"buyItemName","beginner dia 90 count buy"},{"price",price},{"testTag1",7}
			};

			// Marks the beginner sale as bought by setting its key to 1. consume008 and consume009
			// do the same for their first-sale keys.
			SaveData.SetInt (Shop.ShopKey.beginnerSaleBuyCheckKey_1, 1);
			SaveData.Save ();

			break;
		case "consume008":
			resultToken = "ADJUST_EVENT_TOKEN_008";

			dic = new Dictionary<string,object> (){
				{"buyItemName","firstOnly dia 190 count buy"},{"price",price},{"testTag1",8}
			};

			//一回だけ購入できないようにセーブで管理をしています
			SaveData.SetInt (Shop.ShopKey.firstSaleBuyCheckKey_1, 1);
			SaveData.Save ();
			break;
		case "consume009":
			resultToken = "ADJUST_EVENT_TOKEN_009";

			dic = new Dictionary<string,object> (){
				{"buyItemName","firstOnly dia 310 count buy"},{"price",price},{"testTag1",9}
			};

			SaveData.SetInt (Shop.ShopKey.firstSaleBuyCheckKey_2, 1);
			SaveData.Save ();
			break;

		case "consume010":
			resultToken = "ADJUST_EVENT_TOKEN_010";

			dic = new Dictionary<string,object> (){
				{"buyItemName","ticket 4 count buy"},{"price",price},{"testTag1",10}
			};

			//specialチケットの購入回数に４回分を足します
			saleticketCount = SaveData.GetInt (Shop.ShopKey.keyitemBuyCountKey + "SpecialTicket", 0);
			SaveData.SetInt (Shop.ShopKey.keyitemBuyCountKey + "SpecialTicket", saleticketCount + 4);
			SaveData.Save ();
			break;
		}
		//アドジャスEventTokenが存在し、値段が割り振られている場合
		if (resultToken != string.Empty) {
			sendAdjustEvent (resultToken, price);
		}

		Debug.Log ("UnityAnalyticsTest:\n" + dic);

		//UnityAnalyticsに送る場合の設定
		sendUnityAnalyze (dic);

	}

}
