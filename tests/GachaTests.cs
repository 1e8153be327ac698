/*
 * Drives the gacha screen through a TestGame and checks three things: spending on the test
 * server's point ledger, prizes saved under gm_gacha, and local gifts. OpenGacha first runs one
 * start to create the server user and grants dia and tickets to that user. It then restarts, so
 * the second run loads those balances before it opens the gacha from home. The tests work on game,
 * the restarted run. A single dia draw costs 20 and the five draw 95, and the expected balances
 * follow from those prices.
 */
using System;
using System.Linq;
using SimpleJSON;
using Xunit;

public class GachaTests : IDisposable
{
    /// <summary>
    /// first is the run that registers the user; game is its restart, which has loaded the granted
    /// points.
    /// </summary>
    TestGame first, game;
    string user;

    /// <summary>
    /// xUnit calls this after each test; first is null if OpenGacha never ran.
    /// </summary>
    public void Dispose() => first?.Dispose();

    // A player past the tutorials gets dia and tickets on the server; the next start loads them, and home's gacha
    // button opens the gacha. day = days since the first login.
    void OpenGacha(int dia, int tickets = 0, int day = 0)
    {
        first = new TestGame();
        // Backdating the first login day by day days lets the daily free draw apply; day 0 leaves
        // the saved value alone.
        if (day > 0) SaveData.SetString("first_login_day", DateTime.Now.AddDays(-day).ToString("yyyy-MM-dd"));
        TestGame.SavePlayerPastTheTutorials();
        // Waits until the server has exactly one user, so index 0 is this player's key.
        Assert.True(first.Until(() => first.Server.UserKeys().Length == 1 && first.Show().Contains("_btnTapToStart")), first.Show());
        user = first.Server.UserKeys()[0];
        first.Server.GrantPoints(user, "dia", 0, dia);
        first.Server.GrantPoints(user, "ticket", 0, tickets);
        game = first.Restart();
        game.Tap("_btnTapToStart");
        Assert.True(game.Until(() => game.Scene == "HomeScene" && MultiSceneManager.Instance.canSceneMove), game.Show());
        game.Tap("_btnGacha");
        Assert.True(game.Until(() => game.Scene == "GachaScene" && game.Show().Contains("景品一覧")), game.Show());
    }

    static string[] Owned()
    {
        JSONNode owned = JSON.Parse(SaveData.GetString("gm_gacha", "{}"));
        // Counts a prize as owned only when its saved count is at least 1; with no save, the
        // default {} gives an empty array.
        return owned.Keys.Where(k => owned[k].AsInt >= 1).ToArray();
    }
    /// <summary>
    /// Returns the number of entries in the saved local-gift array, or 0 when nothing is saved.
    /// </summary>
    static int LocalGifts() => JSON.Parse(SaveData.GetString("gm_local_gifts", "[]")).Count;
    int Dia => game.Server.GetBalance(user, "dia").free;

    void Draw(string button, string result = "入手しました")
    {
        game.Tap(button);
        game.Tap("_btnYes");
        Assert.True(game.Until(() => game.Show().Contains(result)), game.Show());
    }

    [Fact]
    public void DiaDrawSpendsTwentyOnTheServerAndOwnsOneNewPrize()
    {
        OpenGacha(dia: 100);
        game.Tap("_tab/Dia");
        game.Tap("_btnDiaGacha1");
        Assert.Contains("所持数 100 → 80", game.Show());
        game.Tap("_btnYes");
        Assert.True(game.Until(() => game.Show().Contains("入手しました")), game.Show());
        Assert.Equal(80, Dia);
        Assert.Contains(game.Server.GetHistory(user), h => h.StartsWith("use free dia 20 ") && h.EndsWith("reason=2"));
        Assert.Single(Owned());
        // A prize whose key starts with dItem_ is delivered as one local gift; any other prize
        // adds none.
        Assert.Equal(Owned()[0].StartsWith("dItem_") ? 1 : 0, LocalGifts());
        Assert.Contains("景品一覧（1/8）", game.Show());
        Assert.Contains("_txtHeaderCounter: 80", game.Show());
    }

    [Fact]
    public void FiveDrawGivesFiveDifferentPrizesAndTheListRunsDown()
    {
        OpenGacha(dia: 200);
        game.Tap("_tab/Dia");
        Draw("_btnDiaGacha5", "以下の景品をゲットしました");
        // 200 minus 95 for the five draw leaves 105.
        Assert.Equal(105, Dia);
        Assert.Equal(5, Owned().Length);
        Assert.Equal(5, game.Show().Split('・').Length - 1);
        Assert.Equal(Owned().Count(k => k.StartsWith("dItem_")), LocalGifts());
        // With 5 of the 8 prizes owned, the five-draw button is no longer in the scene.
        Assert.Null(Player.Find("_btnDiaGacha5"));
        for (int i = 0; i < 3; i++)
        {
            game.Tap("_btnCloseIcon");
            Draw("_btnDiaGacha1");
        }
        // Three more single draws: 105 − 3 × 20 = 45, and 5 + 3 = 8 prizes are owned, so the
        // single-draw button is turned off.
        Assert.Equal(45, Dia);
        Assert.Equal(8, Owned().Length);
        Assert.Contains("button _btnDiaGacha1 (off)", game.Show());
    }

    [Fact]
    public void FreeDailyDrawSpendsNothingAndComesOnceADay()
    {
        OpenGacha(dia: 20, day: 1);
        game.Tap("_tab/Dia");
        Assert.Contains("1日1回 無料", game.Show());
        Draw("_btnDiaGacha1");
        Assert.Equal(20, Dia);
        // The free draw makes no use_point request at all, so the server balance stays at 20.
        Assert.Equal(0, game.Server.RequestCount("/callerel/Point/use_point"));
        Assert.Single(Owned());
        game.Tap("_btnCloseIcon");
        Assert.Contains("消費 20", game.Show());
        game.Tap("_btnDiaGacha1");
        // After the daily free draw, the next draw asks for 20 dia.
        Assert.Contains("ダイヤを20消費します", game.Show());
    }

    [Fact]
    public void TicketDrawSpendsATicketAndPlaysTheFullVoiceScenario()
    {
        OpenGacha(dia: 0, tickets: 1);
        game.Tap("_btnTicketGacha1");
        game.Tap("_btnYes");
        // The result is only tapped once its button becomes interactable.
        Assert.True(game.Until(() => Player.Find("_btnTap")?.GetComponent<UnityEngine.UI.Button>().interactable == true), game.Show());
        game.Tap("_btnTap");
        Assert.True(game.Until(() => game.Show().Contains("フルボイスシナリオ-")), game.Show());
        Assert.Equal((0, 0), game.Server.GetBalance(user, "ticket"));
        Assert.Single(Owned(), k => k.StartsWith("t"));
        Assert.Contains("button _btnTicketGacha1", game.Show());
        game.Tap("_btnYes");
        Assert.True(game.Until(() => game.Find<ScenarioDialog>() != null), game.Show());
    }

    [Fact]
    public void ShortBalanceOffersTheShopAndSpendsNothing()
    {
        // 19 is one short of the 20 a single draw costs.
        OpenGacha(dia: 19);
        game.Tap("_tab/Dia");
        game.Tap("_btnDiaGacha1");
        Assert.Contains("ダイヤが不足しています", game.Show());
        game.Tap("_btnYes");
        Assert.True(game.Until(() => game.Scene == "ShopScene"), game.Show());
        Assert.Equal(19, Dia);
        Assert.Empty(Owned());
    }

    [Fact]
    public void AFailedDrawOwnsNothingAndTheNextIsRefused()
    {
        OpenGacha(dia: 100);
        game.Tap("_tab/Dia");
        game.Server.FailNext("use_point", 500);
        game.Tap("_btnDiaGacha1");
        game.Tap("_btnYes");
        Assert.True(game.Until(() => Player.Find("CallerelErrorDialog(Clone)") != null), game.Show());
        Assert.Equal(100, Dia);
        Assert.Empty(Owned());
        game.Tap("_btnDiaGacha1");
        Assert.NotNull(Player.Find("CommonDialog(Clone)"));
        // The refused second draw sends no request, so use_point was called only for the failed
        // draw.
        Assert.Equal(1, game.Server.RequestCount("/callerel/Point/use_point"));
    }

    [Fact]
    public void ADayChangeSendsTheDrawBackToTheTitle()
    {
        OpenGacha(dia: 100);
        game.Tap("_tab/Dia");
        // Sets the saved time to the last second of the current server day; after the 1.5 s wait
        // the draw is answered with the title-back dialog, and nothing is spent or owned.
        SaveData.SetString("datetime", DateTimeServer.GetNowTime().ToString("yyyy-MM-dd") + " 23:59:59");
        game.Wait(1.5f);
        game.Tap("_btnDiaGacha1");
        game.Tap("TitleBackDialog(Clone)/_btnClose");
        Assert.True(game.Until(() => game.Scene == "TitleScene"), game.Show());
        Assert.Equal(100, Dia);
        Assert.Empty(Owned());
    }
}
