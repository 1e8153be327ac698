/*
 * Runs the shop, item, dia and user-info screens through TestGame, then checks results in two
 * places: dia balances on the game server and coin and item counts in GameManager. NewPlayer
 * builds a named player on home. When asked, it grants free dia on the server and restarts,
 * because points are read at a start. Buy taps a cell's buy button, confirms, waits for the result
 * text and closes it. Every TestGame made, restarts included, goes into games so that Dispose can
 * release them after each test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShopTests : System.IDisposable
{
    /// <summary>
    /// Holds the first game and any restart made from it. Only the first one started its own
    /// server, so disposing each of them stops that server exactly once.
    /// </summary>
    readonly List<TestGame> games = new List<TestGame>();
    /// <summary>
    /// Disposes in reverse, so a restart is released before the game whose server it shares.
    /// </summary>
    public void Dispose() { for (int i = games.Count - 1; i >= 0; i--) games[i].Dispose(); }

    /// <summary>A new player at home, named; free dia granted on the server are read at a second start.</summary>
    TestGame NewPlayer(int freeDia = 0)
    {
        var game = new TestGame();
        // The game is added before it starts, so a failing start assertion still leaves it to be
        // disposed.
        games.Add(game);
        game.StartAsNewPlayerAndReachHome();
        if (freeDia > 0)
        {
            // Grants on the only account, with 0 paid and freeDia free, so NewPlayer(50) gives a
            // balance of (0, 50).
            game.Server.GrantPoints(game.Server.UserKeys()[0], "dia", 0, freeDia);
            // The restart replaces the local variable and is also kept for disposal. The tests
            // after this go on with the second start.
            games.Add(game = game.Restart());
            game.Tap("_btnTapToStart");
            // The terms were accepted on the first start, so one tap from the title reaches home.
            Assert.True(game.Until(() => game.Scene == "HomeScene"), game.Show());
        }
        // Taps sent while the scene is still changing are dropped, so the name dialog's buttons
        // wait a second.
        game.Wait(1);
        game.Tap("ButtonInputYes");
        game.Tap("ButtonNameYes");
        return game;
    }

    /// <summary>
    /// Returns the first account's dia balance as (paid, free).
    /// </summary>
    static (int, int) Dia(TestGame game) => game.Server.GetBalance(game.Server.UserKeys()[0], "dia");
    /// <summary>
    /// Polls for at most 10 seconds, not the 60 that Until uses by default.
    /// </summary>
    static bool Shown(TestGame game, string text) => game.Until(() => game.Show().Contains(text), 10);

    /// <summary>Taps a shop cell's buy button and the dialog's Yes, waits for the result and closes it.</summary>
    static void Buy(TestGame game, string cell, string result = "購入しました!")
    {
        game.Tap(cell + "/_btnBuy");
        game.Tap("_recttransformDialog/_btnYes");
        Assert.True(Shown(game, result), game.Show());
        // Closes the result dialog so that the next cell can be tapped.
        game.Tap("_btnRightUp");
    }

    /// <summary>
    /// Single throws unless exactly one cell on screen has that main title.
    /// </summary>
    static Button BuyButton(string title) => Object.FindObjectsOfType<Shop.ItemCell>()
        .Single(c => c.transform.Find("_txtMainTitle").GetComponent<Text>().text == title).getBuyButton();

    [Fact]
    public void ShopSellsCoinsForDiaThenAKeyForCoinsAndHeartMax()
    {
        var game = NewPlayer(50);
        game.Tap("btn5");
        game.Tap("tabOther");
        Buy(game, "NormalItemCell_Coin(Clone)");
        // The coin pack costs 10 free dia: 50 becomes 40 and the coin count becomes 800.
        Assert.Equal((0, 40), Dia(game));
        Assert.Equal(800, GameManager.Instance.GetCoinCount());
        Buy(game, "NormalitemCell_KeyItem(Clone)");
        // The key is paid in coins, 800 becomes 500, and the dia balance stays at 40.
        Assert.Equal(500, GameManager.Instance.GetCoinCount());
        Assert.Equal(1, GameManager.Instance.GetKeyItemCount(3));
        // The heart-max result text shows the change from 8 to 12. It costs 30 dia, so 40 becomes
        // 10.
        Buy(game, "NormalItemCell_HpMaxUp(Clone)", "8→12");
        Assert.Equal((0, 10), Dia(game));
        Assert.Equal(12, GameManager.Instance.GetPlayerMaxHP());
        // The header counters must match the balances after all three purchases.
        Assert.True(Shown(game, "text _txtCoinNum: 500") && Shown(game, "text _txtDiaNum: 10"), game.Show());
    }

    [Fact]
    public void InAppPurchaseAnsweredUnpaidOrWithARefusedReceiptGrantsNothing()
    {
        var game = NewPlayer();
        game.Tap("btn5");
        game.Tap("tabDia");
        // The first store purchase is answered unpaid. The failure must also clear isPurchasing so
        // that the button can be tried again.
        game.Tap("NormalitemCell_onSubTitle(Clone)/_btnBuy");
        Assert.True(game.Until(() => game.Log.Contains("OnPurchaseFailed")), string.Join("\n", game.Log));
        Assert.Contains("IAP stand-in: purchase consume004 answers unpaid", game.Log);
        Assert.False(MyIAPManager.Instance.isPurchasing);

        // The next purchase comes back with this receipt. The game refuses it, so nothing is
        // unlocked.
        Stubs.Store.LetNextPurchaseThrough("{\"Store\":\"GooglePlay\",\"TransactionID\":\"t1\",\"Payload\":\"{}\"}");
        game.Tap("NormalitemCell_onSubTitle(Clone)/_btnBuy");
        Assert.True(game.Until(() => game.Log.Contains("Invalid receipt, not unlocking content")), string.Join("\n", game.Log));
        // Waits two seconds so that any late grant would have time to reach the server before the
        // checks.
        game.Wait(2);
        Assert.Equal((0, 0), Dia(game));
        Assert.Equal(0, game.Server.RequestCount("add_point"));
        Assert.DoesNotContain("を購入しました", game.Show());
    }

    [Fact]
    public void UserInfoShowsTheBalancesAndTheItemScreenTradesDiaForAPack()
    {
        var game = NewPlayer(50);
        string user = game.Server.UserKeys()[0];
        game.Tap("_btnMyPage");
        Assert.True(game.Until(() => game.Scene == "MyPageScene"));
        game.Wait(0.5f);
        game.Tap("ButtonDia");
        // The dia button opens the balance dialog with its paid and free parts: 0 paid and 50
        // free.
        Assert.True(Shown(game, "_txtDia: （有償　0/無償　50）"), game.Show());
        Assert.Contains("_txtDiaTotal: 50個", game.Show());
        Assert.Contains("_txtUserID: " + user, game.Show());

        // Only the item and dia screens open each other, nothing else does: it is loaded as the dia screen's item tab does.
        SceneManager.LoadScene("ItemScene");
        game.Tap("ButtonHPRecovery2");
        game.Tap("ButtonConfirmYes");
        Assert.True(Shown(game, "TextCompleteDescription: Refills your hearts."), game.Show());
        Assert.Equal(5, GameManager.Instance.GetItemCount(1));
        // The recovery pack takes 12 dia, so 50 becomes 38. The wait also covers the end of the
        // server call, so the dialog can close.
        Assert.True(game.Until(() => Dia(game) == (0, 38) && !CallerelManager.Instance._isConnecting));
        game.Tap("ButtonCompYes");
        Assert.True(game.Until(() => Player.Find("ItemChangeDialog(Clone)") == null));
        game.Tap("ButtonDia");
        // The dia screen reads the free balance after the spend: 38.
        Assert.True(Shown(game, "_txtFree: 無償ダイヤ：38"), game.Show());
        Assert.Contains("_txtUserKey: " + user, game.Show());
        game.Tap("_btnYes");
        game.Tap("btnDia1");
        // The dia pack purchase fails, and the balance stays at (0, 38).
        Assert.True(game.Until(() => game.Log.Contains("OnPurchaseFailed")), game.Show());
        Assert.Equal((0, 38), Dia(game));
    }

    [Fact]
    public void TheShopFootOpensThePaymentAndTradeLawTexts()
    {
        var game = NewPlayer();
        game.Tap("btn5");
        game.Tap("_btnLaw");
        Assert.True(Shown(game, "_txtPolicy: Payment Services Act notice"), game.Show());
        game.Tap("_btnClose");
        // The first law text must close before the second button is tapped.
        Assert.True(game.Until(() => Player.Find("_txtPolicy") == null), game.Show());
        game.Tap("_btnPolicy");
        Assert.True(Shown(game, "_txtPolicy: Specified Commercial Transactions notice"), game.Show());
    }

    [Fact]
    public void ShopRefusesWhenTheBalanceIsShort()
    {
        // The player has no dia and no coins, so every buy is refused before the confirm dialog
        // opens.
        var game = NewPlayer();
        game.Tap("btn5");
        game.Tap("tabOther");
        foreach (var cell in new[] { "NormalItemCell_Coin(Clone)", "NormalitemCell_KeyItem(Clone)" })
        {
            game.Tap(cell + "/_btnBuy");
            Assert.True(Shown(game, "_txtTop: 購入失敗"), game.Show());
            Assert.Null(Player.Find("_recttransformDialog/_btnYes"));
            game.Tap("_btnRightUp");
        }
        Assert.Equal(0, GameManager.Instance.GetCoinCount());
        // The refusal is decided on the client: no spend request reaches the server.
        Assert.Equal(0, game.Server.RequestCount("use_point"));
    }

    [Fact]
    public void ShopCapsHeartMaxAndSpecialTicketsAndEndsTheLaunchSale()
    {
        var game = NewPlayer();
        // With four of item 3 already held, the heart max +4 button ends up disabled.
        GameManager.Instance.AddItemCount(3, 4);
        // With 5 recorded ticket purchases, Ticket x4 is disabled while Ticket x2 stays enabled.
        SaveData.SetInt("keyitemBuyCountKey_SpecialTicket", 5);
        // The beginner sale is marked as bought, so its dia 90 pack cannot be bought again.
        SaveData.SetInt("beginnerSaleBuyCheckKey_1", 1);
        // The launch sale time is stored three days back, so the shop no longer shows that sale.
        SaveData.SetString("WakeAppSpecialSale", DateTimeServer.GetDateTimeToStr(DateTimeServer.GetNowTime().AddDays(-3)));
        game.Tap("btn5");
        Assert.True(Shown(game, "Beginner set"), game.Show());
        Assert.DoesNotContain("Launch sale", game.Show());
        Assert.False(BuyButton("Beginner dia 90").interactable);
        Assert.False(BuyButton("Ticket x4").interactable);
        Assert.True(BuyButton("Ticket x2").interactable);
        game.Tap("tabOther");
        // The tab's cells can take frames to be built, so this polls instead of checking once.
        Assert.True(game.Until(() => !BuyButton("Heart max +4").interactable));
    }

    [Fact]
    public void ShopSpendingIsRefusedWithoutPointsAndGrantsNothingOnAServerError()
    {
        var game = NewPlayer(50);
        game.Tap("btn5");
        game.Tap("tabOther");
        game.Tap("NormalItemCell_Coin(Clone)/_btnBuy");
        // With points marked as not loaded, confirming is refused with the server message and the
        // dialog stays open for a second try.
        CallerelManager.Instance._isPointLoad = false;
        game.Tap("_recttransformDialog/_btnYes");
        Assert.True(Shown(game, "Could not reach the server."), game.Show());

        CallerelManager.Instance._isPointLoad = true;
        // Only the next spend request fails, with 500. The error must leave the coins at 0 and the
        // dia at (0, 50).
        game.Server.FailNext("use_point", 500);
        game.Tap("_recttransformDialog/_btnYes");
        Assert.True(Shown(game, "接続エラー"), game.Show());
        game.Wait(2);
        Assert.Equal(0, GameManager.Instance.GetCoinCount());
        Assert.Equal((0, 50), Dia(game));
    }

    [Fact]
    public void ItemAndDiaScreensRefuseShortDiaAndUnloadedPoints()
    {
        var game = NewPlayer();
        // Loaded directly, without going through the dia screen.
        SceneManager.LoadScene("ItemScene");
        foreach (var button in new[] { "ButtonHPRecovery1", "ButtonHPMaxUP" })
        {
            game.Tap(button);
            // With no dia, each button opens the shortage dialog in place of its own dialog.
            Assert.True(game.Until(() => Player.Find("DiaShortageDialog") != null), game.Show());
            Assert.Null(Player.Find("HPMaxUPDialog"));
            game.Tap("ButtonBuyDiaConfirmNo");
        }
        Assert.Null(Player.Find("ItemChangeDialog(Clone)"));
        // Neither refusal added any of item 3.
        Assert.Equal(0, GameManager.Instance.GetItemCount(3));

        game.Tap("btnTabDia");
        Assert.True(game.Until(() => game.Scene == "DaiyaScene"));
        // With points not loaded, the dia pack button must not start a store purchase, so no
        // purchase line is logged.
        CallerelManager.Instance._isPointLoad = false;
        game.Tap("btnDia1");
        game.Wait(1);
        Assert.DoesNotContain(game.Log, l => l.StartsWith("IAP stand-in: purchase"));
    }
}
