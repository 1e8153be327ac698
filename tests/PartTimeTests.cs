using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PartTimeTests
{
    static void Press(TestGame game, string name)
    {
        Assert.True(game.Until(() => Player.Find(name)?.GetComponent<Button>()?.interactable == true), name + " never ready\n" + game.Show());
        game.Wait(0.2f);
        game.Do("tap " + name);
    }

    static TestGame Home()
    {
        var game = new TestGame();
        game.Tap("_btnTapToStart");
        game.Tap("_btnYes");
        Assert.True(game.Until(() => game.Scene == "HomeScene"), game.Show());
        Press(game, "ButtonInputYes");
        Press(game, "ButtonNameYes");
        Assert.True(game.Until(() => game.Show().Contains("text text:")), game.Show());
        game.Wait(2);
        Press(game, "ButtonSkip");
        Assert.True(game.Until(() => GameManager.Instance.IsReadScenario("prologue", 0)), game.Show());
        return game;
    }

    static void Out(string s) => System.IO.File.AppendAllText("/tmp/pt-out.txt", s + "\n");
    [Fact]
    public void Explore()
    {
        using var game = Home();
        game.Wait(2);
        Out(game.Show());
        GameManager.Instance.SetFinishedGroupTutorial(10);
        game.Tap("btn1");
        game.Wait(5);
        Out("SCENE " + game.Scene);
        Out(game.Show());
        System.Func<string> serif = () => { var tu = game.Find<PartTimeTutorial>(); return tu == null ? "(none)" : ((Text)typeof(PartTimeTutorial).GetField("_txtSerif", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(tu)).text; };
        System.Action<string> until = t => Assert.True(game.Until(() => serif() == t, 20), "serif " + serif() + "\n" + game.Show());
        until("Welcome to the cafe, リコ.");
        Press(game, "_btnNext");
        until("Here comes a guest.");
        game.Wait(4);
        Press(game, "_btnNext");
        until("Tap the guest to serve them.");
        game.Wait(0.5f);
        Out("mob at " + Player.Find("mob(Clone)")?.transform.position);
        game.Do("tap mob(Clone)");
        game.Wait(0.5f);
        Out("coins " + game.Show());
        until("Each guest pays coins.");
        Press(game, "_btnNext");
        until("Serving fills this bar, then your level rises.");
        Press(game, "_btnNext");
        until("Sometimes a regular drops by.");
        Press(game, "_btnNext");
        until("Tap them before they leave.");
        game.Wait(2.5f);
        Out("kare " + game.Show());
        game.Do("tap 03(Clone)");
        game.Wait(1);
        Out("kare tapped " + game.Show());
        until("Five stamps make a key.");
        Press(game, "_btnNext");
        until("Let's get to work!");
        Press(game, "_btnNext");
        game.Wait(3);
        Out("group " + game.Show());
        Press(game, "close");
        game.Wait(1);
        Out("kares " + string.Join(",", Object.FindObjectsOfType<Kare>().Select(k => k.name + k.transform.position + k.circleCollider2d.enabled)));
        game.Do("tap 02(Clone)");
        game.Wait(1);
        for (int i = 0; i < 6; i++) { if (Player.Find("btnNext") == null) break; game.Do("tap btnNext"); game.Wait(1); Out("talk " + i + game.Show()); }
        game.Wait(5);
        Out("end " + game.Show());
        Out("stamps " + GameManager.Instance.GetKeyStamp(0) + " " + GameManager.Instance.GetKeyStamp(1) + " coins " + GameManager.Instance.GetCoinCount() + " exp " + GameManager.Instance.GetPartTimeExp() + " gt " + GameManager.Instance.GetFinishedGroupTutorial());
        Press(game, "_btnYes");
        game.Wait(5);
        Out("home " + game.Scene + game.Show());
        game.Tap("btn1");
        Assert.True(game.Until(() => game.Scene == "PartTimeScene"), game.Show());
        game.Wait(8);
        Out("again " + game.Show());
        Out("mobs " + string.Join(",", Object.FindObjectsOfType<Mob>().Select(k => k.name + k.transform.position)));
        Out("kares " + string.Join(",", Object.FindObjectsOfType<Kare>().Select(k => k.name + k.transform.position + k.circleCollider2d.enabled)));
        var sw = System.Diagnostics.Stopwatch.StartNew();
        for (int i = 0; i < 40 && !game.Show().Contains("_txtTitle"); i++) { game.Until(() => Player.Find("mob(Clone)") != null); game.Do("tap mob(Clone)"); game.Wait(0.7f); Out("tap " + i + " " + game.Find<PartTimeHeader>().transform.Find("TextCoin").GetComponent<Text>().text + " " + game.Find<PartTimeHeader>().debugExp.text + " coinsGM " + GameManager.Instance.GetCoinCount() + " scene# " + Object.FindObjectsOfType<PartTimeScene>().Length); }
        Out("lvup after " + sw.ElapsedMilliseconds + "ms " + game.Show());
        Press(game, "_btnClose");
        for (int i = 0; i < 40 && !game.Show().Contains("シナリオが解放されました"); i++) { game.Until(() => Player.Find("mob(Clone)") != null); game.Do("tap mob(Clone)"); game.Wait(0.7f); Out("tap " + i + " " + game.Find<PartTimeHeader>().transform.Find("TextCoin").GetComponent<Text>().text + " " + game.Find<PartTimeHeader>().debugExp.text + " coinsGM " + GameManager.Instance.GetCoinCount() + " scene# " + Object.FindObjectsOfType<PartTimeScene>().Length); }
        Out("lvup2 " + game.Show());
        Press(game, "_btnYes");
        game.Wait(3);
        Out("scenario " + game.Show());
        Press(game, "ButtonSkip");
        game.Wait(3);
        Out("after scenario " + game.Show());
        Press(game, "menuBtn");
        Press(game, "diaryBtn");
        game.Wait(1);
        Out("diary " + game.Show());
        System.Func<string, DiaryTalkListParts> entry = title => Object.FindObjectsOfType<DiaryTalkListParts>().First(d => d.transform.Find("textTitle").GetComponent<Text>().text == title);
        Stubs.UIInput.Click(entry("Alex and Blake chat").transform.Find("btnWatch").gameObject);
        game.Wait(2);
        Out("grouptalk " + game.Show());
        for (int i = 0; i < 6 && Player.Find("btnNext") != null; i++) { game.Do("tap btnNext"); game.Wait(1.5f); }
        game.Wait(2);
        Out("after grouptalk " + game.Show());
        Press(game, "BtnClose");
        game.Wait(1);
        Press(game, "feverBtn");
        game.Wait(1);
        Out("feverdialog " + game.Show());
        Press(game, "_btnFreeFever");
        game.Wait(3);
        Out("fever " + game.Show());
        for (int i = 0; i < 20; i++) { if (Player.Find("mob(Clone)") != null) game.Do("tap mob(Clone)"); game.Wait(0.5f); }
        game.Wait(5);
        Out("after fever " + game.Show());
        Press(game, "_btnClose");
        game.Wait(5);
        Out("after fever2 " + game.Show());
        Press(game, "_btnYes");
        game.Wait(3);
        Out("after video " + game.Show() + " gifts " + GameManager.Instance.GetLocalGifts().Count);
        Press(game, "_btnClose");
        game.Wait(1);
        Press(game, "feverBtn");
        game.Wait(1);
        Press(game, "_btnItemFever");
        game.Wait(0.5f);
        Out("no item no dia " + game.Show());
        Press(game, "_btnNo");
        GameManager.Instance.AddItemCount(4, 1);
        Press(game, "_btnItemFever");
        game.Wait(0.5f);
        Out("item " + game.Show());
        Press(game, "_btnYes");
        game.Wait(20);
        Out("after item fever " + game.Show() + " items " + GameManager.Instance.GetItemCount(4));
        if (Player.Find("_btnNo") != null) Press(game, "_btnNo");
        game.Server.GrantPoints(game.Server.UserKeys()[0], "dia", 0, 5);
        game.Wait(1);
        Out("dia local " + GameManager.Instance.GetPointCount("dia"));
        Press(game, "feverBtn");
        game.Wait(1);
        Press(game, "_btnItemFever");
        game.Wait(0.5f);
        Out("dia " + game.Show());
        Press(game, "_btnYes");
        game.Wait(3);
        Out("dia fever " + game.Show() + " balance " + game.Server.GetBalance(game.Server.UserKeys()[0], "dia"));
        game.Wait(20);
        if (Player.Find("_btnNo") != null) Press(game, "_btnNo");
        var hdr = game.Find<PartTimeHeader>().transform;
        Out("before leave coin " + hdr.Find("TextCoin").GetComponent<Text>().text + " " + game.Find<PartTimeHeader>().debugExp.text);
        game.Tap("btn3");
        Assert.True(game.Until(() => game.Scene == "HomeScene"), game.Show());
        Out("home gm coins " + GameManager.Instance.GetCoinCount() + " exp " + GameManager.Instance.GetPartTimeExp() + " lv " + GameManager.Instance.GetPartTimeLv());
        game.Tap("btn1");
        Assert.True(game.Until(() => game.Scene == "PartTimeScene"), game.Show());
        game.Wait(1);
        hdr = game.Find<PartTimeHeader>().transform;
        Out("back coin " + hdr.Find("TextCoin").GetComponent<Text>().text + " " + game.Find<PartTimeHeader>().debugExp.text);
        Out(string.Join("\n", game.Log.Where(l => l.StartsWith("Error")).Take(10)));
    }
}
