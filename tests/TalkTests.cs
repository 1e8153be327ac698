using System.Linq;
using UnityEngine;
using Xunit;

public class TalkTests
{
    static string Lime(bool g, int id) => SaveData.GetString((g ? "gm_lime_g" : "gm_lime_s") + id, "");
    static void CloseDialogs(TestGame game) { while (Player.Find("CommonDialog(Clone)/_btnClose") != null) { game.Tap("CommonDialog(Clone)/_btnClose"); game.Wait(0.5f); } }
    static void Skip(TestGame game)
    {
        Assert.True(game.Until(() => Player.Find("ButtonSkip")?.GetComponent<UnityEngine.UI.Button>().interactable == true), game.Show());
        for (int i = 0; i < 10 && Player.Find("ButtonSkip") != null; i++) { game.Do("tap ButtonSkip"); game.Until(() => Player.Find("ButtonSkip") == null, 1); }
        System.IO.File.AppendAllText("/tmp/talk/skip.txt", "es=" + (UnityEngine.EventSystems.EventSystem.current == null) + " " + (Player.Find("ButtonSkip") == null) + "\n");
    }
    [Fact]
    public void Explore2()
    {
        using var game = new TestGame();
        var o = new System.Text.StringBuilder();
        var gm = GameManager.Instance;
        void Snap(string label) { o.Append("\n===== " + label + " t=" + Time.time + " coins=" + gm.GetCoinCount() + " key0=" + gm.GetKeyItemCount(0) + " hint=" + gm.GetItemCount(2) + " dia=" + gm.GetPointCount("dia") + "\n" + Lime(false, 1) + " choiceMode=" + game.Find<TalkScene>()?.IsChoiceMode + "\n" + game.Show()); }
        try {
        Assert.True(game.Until(() => game.Server.UserKeys().Length == 1));
        game.Server.GrantPoints(game.Server.UserKeys()[0], "dia", 0, 3);
        game.Tap("_btnTapToStart");
        game.Tap("_btnYes");
        Assert.True(game.Until(() => game.Scene == "HomeScene"), game.Show());
        game.Wait(1);
        game.Tap("ButtonInputYes");
        game.Tap("ButtonNameYes");
        Skip(game);
        game.Tap("_TutorialGroupOpenDialog/_btnClose");
        gm.SetFinishedGroupTutorial(14); gm.SetSingleTutorial(8); gm.SetIsSingleCharacterOpen(1, 1); gm.AddCoinCount(350); gm.AddKeyItemCount(0, 1); gm.AddItemCount(2, 1);
        game.Tap("btn2");
        game.Wait(2);
        Snap("talklist");
        game.Tap("btn3");
        game.Wait(2);
        game.Tap("btnChara1");
        game.Wait(3);
        Snap("single");
        game.Tap("_btnHurdle");
        game.Wait(1);
        game.Tap("_btnYes");
        Skip(game);
        Assert.True(game.Until(() => game.Find<TalkScene>()?.IsChoiceMode == true, 10), game.Show());
        game.Tap("ButtonHint");
        game.Wait(1);
        game.Tap("ButtonHint");
        game.Wait(1);
        Snap("hint1");
        game.Tap("HintUseConfirmDialog/_btnYes");
        game.Wait(1);
        Snap("hint1 used");
        game.Tap("_btnFooterChart");
        game.Wait(2);
        Snap("chart");
        game.Tap("_chartDialog/_btnClose");
        game.Tap("_btnFooterProfile");
        game.Wait(2);
        Snap("profile");
        } finally {
        Snap("end");
        System.IO.File.WriteAllText("/tmp/talk/out2.txt", o + "\n----\n" + string.Join("\n", game.Log));
        }
    }
    [Fact]
    public void Explore()
    {
        using var game = new TestGame();
        var o = new System.Text.StringBuilder();
        void Snap(string label) { o.Append("\n===== " + label + " t=" + Time.time + " tut=" + GameManager.Instance.GetFinishedGroupTutorial() + " single=" + GameManager.Instance.GetSingleTutorial() + "\n" + Lime(true, 1) + "\n" + Lime(false, 1) + " choiceMode=" + game.Find<TalkScene>()?.IsChoiceMode + "\n" + game.Show()); }
        try {
        PlayerPrefs.SetInt("test_stay_time", 0);
        game.Tap("_btnTapToStart");
        game.Tap("_btnYes");
        Assert.True(game.Until(() => game.Scene == "HomeScene"), game.Show());
        game.Wait(1);
        game.Tap("ButtonInputYes");
        game.Tap("ButtonNameYes");
        game.Wait(3);
        Skip(game);
        game.Tap("_TutorialGroupOpenDialog/_btnClose");
        game.Tap("btnTutorialGroup1");
        Assert.True(game.Until(() => game.Scene == "TalkScene" && game.Find<TalkScene>()?.IsChoiceMode == true));
        game.Tap("ButtonToggle");
        game.Wait(1);
        game.Tap("ButtonTextChoice1");
        game.Wait(3);
        game.Tap("_btnHelpClose");
        game.Tap("_btnFooterHome");
        game.Wait(3);
        for (int i = 0; i < 6 && Player.Find("HomeHelpDialog(Clone)/_btnClose") == null; i++) { game.Tap("_btnPageRight"); game.Wait(0.5f); }
        game.Tap("HomeHelpDialog(Clone)/_btnClose");
        game.Wait(2);
        CloseDialogs(game);
        Snap("home3");
        game.Tap("btnGroup1");
        Assert.True(game.Until(() => game.Scene == "TalkScene" && game.Find<TalkScene>()?.IsChoiceMode == true));
        game.Wait(2);
        CloseDialogs(game);
        Snap("group2");
        game.Tap("ButtonToggle");
        game.Wait(1);
        game.Tap("ButtonTextChoice1");
        game.Wait(10);
        Snap("group end");
        CloseDialogs(game);
        game.Wait(2);
        Snap("group end2");
        Skip(game);
        CloseDialogs(game);
        game.Tap("_btnBack");
        game.Wait(3);
        Snap("after result");
        game.Tap("Content");
        game.Wait(2);
        Snap("after tap");
        CloseDialogs(game);
        if (Player.Find("ButtonResetClose") != null) game.Tap("ButtonResetClose");
        game.Wait(1);
        game.Tap("_btnFooterHome");
        game.Wait(3);
        CloseDialogs(game);
        Snap("home single");
        game.Tap("btnChara1");
        game.Wait(3);
        Snap("single");
        game.Tap("_btnSingleTutorialClose");
        game.Tap("_btnHurdle");
        game.Wait(2);
        Snap("hurdle dialog");
        game.Tap("_btnYes");
        game.Wait(2);
        Snap("paid");
        Skip(game);
        game.Wait(2);
        CloseDialogs(game);
        Assert.True(game.Until(() => game.Find<TalkScene>()?.IsChoiceMode == true, 10), game.Show());
        Snap("single choice");
        game.Tap("ButtonToggle");
        game.Wait(1);
        game.Tap("ButtonTextChoice1");
        game.Wait(3);
        Snap("single chosen");
        PlayerPrefs.SetInt("test_stay_time", 1);
        game.Wait(125);
        Snap("single reply");
        } finally {
        Snap("end");
        System.IO.File.WriteAllText("/tmp/talk/out.txt", o + "\n----\n" + string.Join("\n", game.Log));
        }
    }
}
