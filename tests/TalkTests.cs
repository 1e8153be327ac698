using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TalkTests
{
    static GameManager Gm => GameManager.Instance;
    static TalkScene Talk(TestGame g) => g.Scene == "TalkScene" ? g.Find<TalkScene>() : null;

    /// <summary>A new player from the start to home: title, name, prologue skipped, the group tutorial's dialog closed.</summary>
    static TestGame NewPlayer(bool noWaits = false)
    {
        var game = new TestGame();
        if (noWaits) PlayerPrefs.SetInt("test_stay_time", 0); // the dev switch: reply waits 0, only where a test needs speed
        game.PlayFirstLaunchToHome();
        game.Tap("_TutorialGroupOpenDialog/_btnClose");
        return game;
    }

    /// <summary>Waits for the scene and its entry to settle (taps during a scene change are dropped).</summary>
    static void At(TestGame game, string scene) { Assert.True(game.Until(() => game.Scene == scene), game.Show()); game.Wait(1); }

    static void Skip(TestGame game)
    {
        Assert.True(game.Until(() => Player.Find("ButtonSkip")?.GetComponent<Button>().interactable == true), game.Show());
        for (int i = 0; i < 5 && Player.Find("ButtonSkip") != null; i++) { game.Do("tap ButtonSkip"); game.Until(() => Player.Find("ButtonSkip") == null, 1); }
    }

    static void Close(TestGame game, string dialog = "CommonDialog(Clone)")
    {
        game.Wait(1);
        while (Player.Find(dialog + "/_btnClose") != null) { game.Do("tap " + dialog + "/_btnClose"); game.Wait(0.5f); }
    }

    /// <summary>Waits for the talk's choices, opens the keyboard and answers.</summary>
    static void Choose(TestGame game, int choice)
    {
        Assert.True(game.Until(() => Talk(game)?.IsChoiceMode == true), game.Show());
        if (Player.Find("ButtonTextChoice" + choice) == null) { game.Tap("ButtonToggle"); game.Wait(0.5f); }
        game.Tap("ButtonTextChoice" + choice);
    }

    static bool Posted(bool group, int id, int b, int ch, int p) =>
        (group ? Gm.GetGroupLimeBlockChoiceProgInfo(id, b, ch, p) : Gm.GetSingleLimeBlockChoiceProgInfo(id, b, ch, p))["intPosted"].AsInt == 1;

    [Fact]
    public void GroupChoiceBringsTheRepliesAfterTheirWaitAndSavesProgress()
    {
        using var game = NewPlayer();
        game.Tap("btnTutorialGroup1");
        Assert.True(game.Until(() => Posted(true, 1, 0, 0, 2)), game.Show());
        Choose(game, 1);
        Assert.True(game.Until(() => Gm.GetFinishedGroupTutorial() == 1));
        Assert.Equal(1, Gm.GetGroupLimeBlogkChoice(1, 1));
        Assert.Equal(55, Gm.GetGroupLimeCurrentFavLeft(1));
        game.Wait(100);
        Assert.False(Posted(true, 1, 1, 1, 1));
        Assert.True(game.Until(() => game.Show().Contains("Hmm, what about me?"), 30), game.Show());
        Assert.Equal(2, Gm.GetCurrentGroupLime(1)["intBlockNo"].AsInt);

        game.Tap("_btnFooterProfile"); // the group's profile, then its chart: retrying resets the group
        Assert.True(game.Until(() => game.Show().Contains("Two friends who run a small cafe on the corner.")), game.Show());
        game.Tap("ButtonClose");
        game.Tap("_btnFooterRetry");
        Assert.True(game.Until(() => game.Show().Contains("Corner Cafe進行度")), game.Show());
        game.Tap("btnRetry1");
        game.Tap("GroupResetDialog(Clone)/_btnYes");
        Assert.True(game.Until(() => Gm.GetGroupLimeBlogkChoice(1, 1) == 0 && Gm.GetGroupLimeCurrentFavLeft(1) == 50), game.Show());
    }

    [Fact]
    public void SingleTalkOpensWhenGroupOneEndsAndItsChoiceBringsTheReplyAfterItsWait()
    {
        using var first = NewPlayer(noWaits: true);
        first.Tap("btnTutorialGroup1");
        Choose(first, 1);
        first.Tap("_btnHelpClose");
        Choose(first, 1);
        Skip(first); // the group's end event
        Assert.True(first.Until(() => Gm.IsGroupLimeFinish(1)));
        Assert.Equal(4, Gm.GetCurrentGroupLimeEnding(1));
        Assert.True(Gm.IsSingleCharacterOpen(1) && Gm.IsSingleCharacterOpen(2));
        Close(first);
        Assert.Equal(2, Gm.GetSingleTutorial());

        using var game = first.Restart(); // the finished talk keeps the player until a screen tap: start again
        game.Tap("_btnTapToStart");
        game.Tap("_btnPageRight"); // the home help of the group tutorial, then its start-dash notice
        Close(game, "HomeHelpDialog(Clone)");
        Close(game);
        game.Tap("btnGroup1"); // the single tutorial holds the groups until the first single talk
        Assert.True(game.Until(() => game.Show().Contains("カレがあなたを待っています")), game.Show());
        Close(game);
        game.Tap("btnChara1");
        Assert.True(game.Until(() => Talk(game) != null && Player.Find("_btnSingleTutorialClose") != null), game.Show());
        Assert.Equal(300, Gm.GetCoinCount()); // the tutorial's gift
        game.Tap("_btnSingleTutorialClose");
        game.Tap("_btnHurdle");
        game.Tap("SingleTalkPartResetDialog(Clone)/_btnYes");
        Skip(game); // LIME 1's event
        Assert.Equal(0, Gm.GetCoinCount());
        Assert.Equal(0, Gm.GetKeyItemCount(0));
        PlayerPrefs.SetInt("test_stay_time", 1);
        Choose(game, 1);
        Assert.True(game.Until(() => Posted(false, 1, 0, 1, 0)));
        game.Wait(100);
        Assert.False(Posted(false, 1, 0, 1, 1));
        Assert.True(game.Until(() => Posted(false, 1, 0, 1, 2), 30), game.Show());
        Assert.Equal(1, Gm.GetCurrentSingleLime(1)["intBlockNo"].AsInt);
        Assert.Equal(100, Gm.GetCurrentSingleTalkAndEventPartNo(1)["Fav1"].AsInt);
    }

    /// <summary>A player past the tutorials with character c's talk open, entered from home.</summary>
    static void OpenSingle(TestGame game, int c, int part = 1)
    {
        Gm.SetFinishedGroupTutorial(14);
        Gm.SetSingleTutorial(8);
        Gm.SetIsSingleCharacterOpen(c, 1);
        Gm.DebugModeHappySingleTalk(c, part); // parts before `part` answered at their best, its hurdle open
        game.Tap("btn2"); // home again, drawn with that state
        At(game, "TalkListScene");
        game.Tap("btn3");
        At(game, "HomeScene");
        game.Tap("btnChara" + c);
        Assert.True(game.Until(() => Talk(game) != null), game.Show());
    }

    static int ServerDia(TestGame game) { var (paid, free) = game.Server.GetBalance(game.Server.UserKeys()[0], "dia"); return paid + free; }

    [Fact]
    public void HintSpendsItsItemOrTwoDiaAndTheHurdleCoinsAndAKey()
    {
        using var first = NewPlayer(noWaits: true);
        first.Server.GrantPoints(first.Server.UserKeys()[0], "dia", 0, 3);
        using var game = first.Restart(); // points are read at the title
        game.Tap("_btnTapToStart");
        At(game, "HomeScene");
        OpenSingle(game, 1);
        Assert.True(game.Until(() => Talk(game).IsChoiceMode), game.Show());
        game.Tap("ButtonHint"); // opens the keyboard
        game.Tap("ButtonHint");
        game.Tap("HintDiaUseConfirmDialog/_btnYes");
        Assert.True(game.Until(() => Gm.IsSingleCharacterHintOpen(1, 0)));
        Assert.Equal(1, ServerDia(game));
        Choose(game, 1);

        // LIME 2: 600 coins and a key; short of coins the dialog offers the shop and the café instead.
        game.Tap("_btnHurdle");
        Assert.True(game.Until(() => Player.Find("SingleTalkPartResetDialog(Clone)/_btnShop") != null && Player.Find("SingleTalkPartResetDialog(Clone)/_btnYes") == null));
        game.Tap("SingleTalkPartResetDialog(Clone)/_btnClose");
        Gm.AddCoinCount(650);
        Gm.AddKeyItemCount(0, 1);
        game.Wait(1);
        game.Tap("_btnHurdle");
        game.Tap("SingleTalkPartResetDialog(Clone)/_btnYes");
        Skip(game);
        Assert.Equal(50, Gm.GetCoinCount());
        Assert.Equal(0, Gm.GetKeyItemCount(0));
        Assert.True(Gm.IsSingleCharacterHurdleOpen(1, 1));

        // One dia left: the hint is refused (the shop instead); with a hint item it is spent.
        Assert.True(game.Until(() => Talk(game).IsChoiceMode), game.Show());
        game.Tap("ButtonHint");
        game.Tap("ButtonHint");
        Assert.True(game.Until(() => Player.Find("HintDiaUseConfirmDialog/_btnShop") != null && Player.Find("HintDiaUseConfirmDialog/_btnYes") == null));
        game.Tap("HintDiaUseConfirmDialog/_btnClose");
        Gm.AddItemCount(2, 1);
        game.Tap("ButtonHint");
        game.Tap("HintUseConfirmDialog/_btnYes");
        Assert.True(Gm.IsSingleCharacterHintOpen(1, 1));
        Assert.Equal(0, Gm.GetItemCount(2));
        Assert.Equal(1, ServerDia(game));

        game.Tap("_btnFooterChart");
        Assert.True(game.Until(() => game.Show().Contains("_txtChartTitle: Alex進行度") && game.Show().Contains("_txtCoin: 50")), game.Show());
        game.Tap("_chartDialog/_btnClose");
        game.Tap("_btnFooterProfile");
        Assert.True(game.Until(() => game.Show().Contains("A barista who spends most days at the corner cafe.")), game.Show());
    }

    [Fact]
    public void TalkListShowsTheOpenTalksAndOpensThem()
    {
        using var game = NewPlayer();
        game.Tap("btn2");
        At(game, "TalkListScene");
        Assert.True(game.Until(() => game.Show().Contains("かけらの数：0 / 3") && game.Show().Contains("txtName: Corner Cafe")), game.Show());
        Assert.Null(Player.Find("btnGroup2"));
        game.Tap("btnGroup1");
        Assert.True(game.Until(() => Talk(game)?.Param.GroupID == 1 && Posted(true, 1, 0, 0, 2)), game.Show());
        game.Tap("ButtonBack");
        At(game, "TalkListScene");
    }

    [Fact]
    public void AffectionDecidesTheSingleEnding()
    {
        using var game = NewPlayer(noWaits: true);
        OpenSingle(game, 2); // a good answer (50 %) leaves LIME 2 shut: lack of affection
        Choose(game, 2);
        Assert.True(game.Until(() => Player.Find("LackLikabilityDialog(Clone)/_btnNo") != null), game.Show());
        Assert.False(Gm.IsSingleCharacterHurdleOpen(2, 1));
        game.Tap("LackLikabilityDialog(Clone)/_btnNo");
        game.Tap("_btnFooterHome");
        At(game, "HomeScene");
        OpenSingle(game, 1, 3);
        Choose(game, 1); // excellent: LIME 3 at 100 %
        Skip(game);
        Assert.True(game.Until(() => Gm.IsSingleLimeFinish(1)), game.Show());
        Assert.Equal(2, Gm.GetCurrentSingleLimeEnding(1));
        Assert.True(Gm.IsSingleCharacterEndingRoot(1, 2));

        using var again = game.Restart(); // the finished talk keeps the player until a screen tap: start again
        again.Tap("_btnTapToStart");
        At(again, "HomeScene");
        OpenSingle(again, 2, 3);
        Choose(again, 3); // good: 50 %
        Skip(again);
        Assert.True(again.Until(() => Gm.IsSingleLimeFinish(2)), again.Show());
        Assert.Equal(3, Gm.GetCurrentSingleLimeEnding(2));
    }

    [Fact]
    public void ABadEndIsSetOnceAndRefusesFurtherChoices()
    {
        using var game = NewPlayer(noWaits: true);
        OpenSingle(game, 1, 2);
        Choose(game, 3); // its last line is a bad end
        Assert.True(game.Until(() => Gm.GetCurrentSingleLimeEnding(1) == 1), game.Show());
        Assert.True(Gm.IsBadEnd("Single", 1, 1));
        game.Wait(2);
        game.Tap("ButtonToggle");
        Assert.Null(Player.Find("ButtonTextChoice1"));
        Assert.Equal(1, Gm.GetCurrentSingleLimeEnding(1));
        Assert.Equal(1, Gm.GetCurrentSingleLime(1)["intBlockNo"].AsInt);

        using var again = game.Restart(); // entering the talk again shows the bad end
        again.Tap("_btnTapToStart");
        At(again, "HomeScene");
        again.Tap("btn2");
        At(again, "TalkListScene");
        again.Tap("btn3");
        At(again, "HomeScene");
        again.Tap("btnChara1");
        Assert.True(again.Until(() => Player.Find("BadEndDialog(Clone)") != null), again.Show());
    }

    [Fact]
    public void RedoByVideoTakesBackTheChoiceAndASecondVideoOpensTheHint()
    {
        using var game = NewPlayer();
        Gm.SetPartTimeGroupTutorialEnd(); // the redo offer comes after the café's tutorial
        game.Tap("btnTutorialGroup1");
        Assert.True(game.Until(() => Talk(game)?.IsChoiceMode == true));
        game.Tap("ButtonToggle");
        game.Wait(0.5f);
        Random.InitState(3); // the offer's roll (server rate 50 %) comes out under the rate
        game.Tap("ButtonTextChoice1");
        game.Tap("_btnRedoingMovie");
        game.Tap("_btnRedoingMovieYes");
        Assert.True(game.Until(() => Player.Find("_btnHintYes") != null), game.Show());
        Assert.Equal(0, Gm.GetGroupLimeBlogkChoice(1, 1));
        Assert.Equal(50, Gm.GetGroupLimeCurrentFavLeft(1));
        game.Tap("_btnHintYes");
        Assert.True(game.Until(() => Gm.IsGroupHintOpen(1, 1)));
    }

    [Fact]
    public void TheGroupTutorialsStartDashEndsWithItsFirstSkip()
    {
        using var game = NewPlayer();
        game.Tap("btnTutorialGroup1");
        Choose(game, 1);
        game.Tap("_btnHelpClose");
        game.Tap("_btnFooterHome");
        game.Tap("_btnPageRight"); // the home help's two pages, then the start dash
        Close(game, "HomeHelpDialog(Clone)");
        Assert.Equal(3, Gm.GetFinishedGroupTutorial());
        Close(game);
        for (int i = 0; i < 10; i++) { game.Tap("btnGroup1"); game.Wait(0.2f); } // taps without hearts fill the gauge
        Assert.Equal(2, Gm.GetCurrentGroupLime(1)["intBlockNo"].AsInt);
        Assert.True(game.Until(() => game.Show().Contains("The start bonus has ended.")), game.Show());
        Close(game);
        Assert.True(Gm.GetFinishedGroupTutorial() >= 4);

        game.Tap("btnGroup1"); // the first bad-end point, the keyboard gives a hint item, the hint spends it
        Assert.True(game.Until(() => Talk(game)?.IsChoiceMode == true), game.Show());
        for (int i = 0; i < 5 && Gm.GetFinishedGroupTutorial() < 6; i++) Close(game);
        Assert.Equal(6, Gm.GetFinishedGroupTutorial());
        game.Tap("ButtonToggle");
        Assert.True(game.Until(() => Gm.GetFinishedGroupTutorial() == 7 && Gm.GetItemCount(2) == 1), game.Show());
        Close(game);
        game.Tap("ButtonHint");
        game.Tap("HintUseConfirmDialog/_btnYes");
        Assert.True(game.Until(() => Gm.GetFinishedGroupTutorial() == 9 && Gm.IsGroupHintOpen(1, 2) && Gm.GetItemCount(2) == 0));
        game.Tap("ButtonTextChoice2"); // the bad-end answer is refused at this step
        Assert.True(game.Until(() => game.Show().Contains("One of these answers ends the talk.")), game.Show());
        Assert.Equal(0, Gm.GetGroupLimeBlogkChoice(1, 2));
    }
}
