/*
 * Holds the shared string keys for shop notifications and SaveData entries, plus the
 * firstSaleLimit count.
 */
using UnityEngine;
namespace Shop
{
    public static class ShopKey
    {
        public static string onBuyComplete = "onBuyComplete";       // 購入
        public static string onPurchaseSuccess = "onPurchaseSuccess";        // 購入完了


        public static int firstSaleLimit = 2;           //一日に何回初心者セールを買えるか
        public static string firstSaleBuyCheckKey_1 = "firstSaleBuyCheckKey_1";
        public static string firstSaleBuyCheckKey_2 = "firstSaleBuyCheckKey_2";
        public static string beginnerSaleBuyCheckKey_1 = "beginnerSaleBuyCheckKey_1";

        //調査用
        public static string keyitemBuyCountKey = "keyitemBuyCountKey_";  //鍵の購入回数記録用
    }
}
