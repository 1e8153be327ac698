using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PartTimeTests
{
    // The footer's part-time button, on home.
    static void OpenCafe(TestGame game)
    {
        game.Wait(1);
        game.Tap("btn1");
        Assert.True(game.Until(() => game.Scene == "PartTimeScene"), game.Show());
        game.Wait(1);
    }

    // Past all tutorials (the job test plays the part-time ones), with stamps on each key and a level; at the cafe.
    static TestGame RegularAtCafe(int stamps = 0, int lv = 1, int exp = 0)
    {
        var game = TestGame.NewPlayerAtHome();
        GameManager.Instance.SetFinishedGroupTutorial(14);
        GameManager.Instance.SetPartTimeTutorialEnd();
        GameManager.Instance.SetPartTimeGroupTutorialEnd();
        for (int k = 0; k < 4; k++) GameManager.Instance.SetKeyStamp(k, stamps);
        GameManager.Instance.SetPartTimeLv(lv);
        GameManager.Instance.SetPartTimeExp(exp);
        OpenCafe(game);
        return game;
    }

    static string Header(TestGame game, string text) => game.Find<PartTimeHeader>().transform.Find(text).GetComponent<Text>().text;

    // Taps the newest guest on screen (a press at its position).
    static void ServeGuest(TestGame game)
    {
        Assert.True(game.Until(() => Player.Find("mob(Clone)") != null), game.Show());
        game.Do("tap mob(Clone)");
        game.Wait(0.7f);
    }

    // Serves guests until the text shows. A tap can land on a regular pair instead (they arrive at random), which
    // starts their talk and holds the guests until it is read: such a talk is read through before the next serve.
    static void ServeUntil(TestGame game, string shown)
    {
        for (int i = 0; i < 40 && !game.Show().Contains(shown); i++)
        {
            Assert.True(game.Until(() => { if (Player.Find("btnNext") != null) game.Do("tap btnNext"); return Player.Find("btnNext") == null; }), game.Show());
            ServeGuest(game);
        }
        Assert.Contains(shown, game.Show());
    }

    // The tutorial line is fully typed and Next is back: taps Next.
    static void Next(TestGame game, string line)
    {
        Assert.True(game.Until(() => game.Show().Contains("_txtSerif: " + line) && !DG.Tweening.DOTween.IsTweening("ShowSerif")
            && Player.Find("_btnNext") != null, 20), line + "\n" + game.Show());
        game.Do("tap _btnNext");
    }

    [Fact]
    public void NewPlayerLearnsTheCafeServesGuestsAndALevelUpOpensItsDiaryEntry()
    {
        using var game = TestGame.NewPlayerAtHome();
        // The group talks of the talk job bring the group tutorial to END; here it is set.
        GameManager.Instance.SetFinishedGroupTutorial((int)GroupTutorialState.END);
        OpenCafe(game);
        Next(game, "Welcome to the cafe");
        Next(game, "Here comes a guest.");
        Assert.True(game.Until(() => game.Show().Contains("_txtSerif: Tap the guest to serve them.") && !DG.Tweening.DOTween.IsTweening("ShowSerif")), game.Show());
        ServeGuest(game);
        Assert.Equal(("3", "3/40"), (Header(game, "TextCoin"), game.Find<PartTimeHeader>().debugExp.text));
        Next(game, "Each guest pays coins.");
        Next(game, "Serving fills this bar, then your level rises.");
        Next(game, "Sometimes a regular drops by.");
        Assert.True(game.Until(() => game.Show().Contains("TextContent: Hi! A latte, please.")), game.Show());
        game.Wait(2);
        game.Do("tap 03(Clone)");
        Next(game, "Five stamps make a key.");
        Next(game, "Let's get to work!");
        Assert.Equal(("53", 1), (Header(game, "TextCoin"), GameManager.Instance.GetKeyStamp(1)));

        // The group tutorial: a pair comes in, a tap on one starts their talk, the talk pays 150 and a stamp each.
        Assert.True(game.Until(() => game.Show().Contains("txtTitle: カレとカレとのおしゃべり")), game.Show());
        game.PressWhenInteractable("close");
        game.Wait(0.5f);
        game.Do("tap 02(Clone)");
        Assert.True(game.Until(() => { if (Player.Find("btnNext") != null) game.Do("tap btnNext"); return Player.Find("_btnYes") != null; }), game.Show());
        game.PressWhenInteractable("_btnYes");
        Assert.True(game.Until(() => game.Scene == "HomeScene"), game.Show());
        Assert.Equal((true, 203L, 2), (GameManager.Instance.GetFinishedGroupTutorial() > (int)GroupTutorialState.END, GameManager.Instance.GetCoinCount(), GameManager.Instance.GetKeyStamp(0)));
        game.Wait(4); // home's help for the next tutorial step holds input for 3.5 s

        OpenCafe(game);
        ServeUntil(game, "Lv 1 → Lv 2");
        Assert.Equal("2", Header(game, "TextLv"));
        game.PressWhenInteractable("_btnClose");
        ServeUntil(game, "シナリオが解放されました");
        Assert.True(GameManager.Instance.GetAnLockDiaryLvTalk(0));
        game.PressWhenInteractable("_btnYes");
        Assert.True(game.Until(() => game.Find<ScenarioDialog>() != null), game.Show());
        game.SkipScenario();
        Assert.True(game.Until(() => GameManager.Instance.IsReadScenario("parttime", 0)), game.Show());
    }

    [Fact]
    public void TheFifthStampTurnsIntoAKey()
    {
        using var game = RegularAtCafe(4);
        // The first regular comes at once: one alone (a stamp on his key) or a pair (a stamp each, after their talk).
        Kare kare = null;
        Assert.True(game.Until(() => (kare = Object.FindObjectsOfType<Kare>().FirstOrDefault(k => k.circleCollider2d.enabled)) != null), game.Show());
        game.Do("tap " + kare.name);
        Assert.True(game.Until(() => { if (Player.Find("btnNext") != null) game.Do("tap btnNext"); return game.Show().Contains("の鍵を入手しました！"); }), game.Show());
        int key = Enumerable.Range(0, 4).Single(k => GameManager.Instance.GetKeyItemCount(k) == 1);
        Assert.Equal(0, GameManager.Instance.GetKeyStamp(key));
        Assert.Equal("1", Header(game, "TextKeyItem" + key));
        Assert.Contains("所持数：0 → 1", game.Show());
    }

    [Fact]
    public void DiaFeverIsRefusedWhenShortThenSpendsThreeAndItsVideoGivesTheCoinsAgain()
    {
        using var game = RegularAtCafe();
        game.PressWhenInteractable("feverBtn");
        game.PressWhenInteractable("_btnItemFever");
        Assert.Contains("ダイヤが不足しています", game.Show());
        Assert.Null(Player.Find("_btnYes"));
        Assert.NotNull(Player.Find("_btnShop"));
        game.PressWhenInteractable("_btnClose");

        game.Server.GrantPoints(game.Server.UserKeys()[0], "dia", 0, 5);
        using var again = game.Restart();
        again.Tap("_btnTapToStart");
        Assert.True(again.Until(() => again.Scene == "HomeScene"), again.Show());
        OpenCafe(again);
        again.PressWhenInteractable("feverBtn");
        again.PressWhenInteractable("_btnItemFever");
        again.PressWhenInteractable("_btnYes");
        Assert.True(again.Until(() => again.Show().Contains("txtCount: 1")), again.Show());
        Assert.Equal((0, 2), again.Server.GetBalance(again.Server.UserKeys()[0], "dia"));
        int before = int.Parse(Header(again, "TextCoin"));
        for (int i = 0; i < 4; i++) ServeGuest(again);
        Assert.True(again.Until(() => again.Show().Contains("コイン入手しました")), again.Show());
        int earned = int.Parse(Header(again, "TextCoin")) - before;
        Assert.Contains($"_txtTitle: {earned}コイン入手しました", again.Show());
        again.PressWhenInteractable("_btnYes");
        Assert.True(again.Until(() => again.Show().Contains($"さらに{earned}コイン入手しました！")), again.Show());
        Assert.Contains(GameManager.Instance.GetLocalGifts(), g => (int)g["giftItemID"] == 3 && (int)g["count"] == earned);
    }

    [Fact]
    public void CoinsAndExperienceOutliveAPauseAndLeavingTheCafe()
    {
        using var game = RegularAtCafe();
        ServeGuest(game);
        ServeGuest(game);
        string coins = Header(game, "TextCoin"), exp = game.Find<PartTimeHeader>().debugExp.text;
        Stubs.Engine.Broadcast("OnApplicationPause", true);
        Assert.Equal(coins, GameManager.Instance.GetCoinCount().ToString());
        Assert.Equal(exp, GameManager.Instance.GetPartTimeExp() + "/40");
        ServeGuest(game);
        coins = Header(game, "TextCoin");
        exp = game.Find<PartTimeHeader>().debugExp.text;
        game.Tap("btn3");
        Assert.True(game.Until(() => game.Scene == "HomeScene"), game.Show());
        OpenCafe(game);
        Assert.Equal((coins, exp), (Header(game, "TextCoin"), game.Find<PartTimeHeader>().debugExp.text));
    }

    [Fact]
    public void TheLevelStopsAt80()
    {
        using var game = RegularAtCafe(lv: 79, exp: 817);
        ServeGuest(game);
        Assert.Contains("Lv 79 → Lv 80", game.Show());
        game.PressWhenInteractable("_btnClose");
        ServeGuest(game);
        Stubs.Engine.Broadcast("OnApplicationPause", true);
        Assert.Equal((80, 0), (GameManager.Instance.GetPartTimeLv(), GameManager.Instance.GetPartTimeExp()));
        Assert.Equal("80", Header(game, "TextLv"));
    }
}
