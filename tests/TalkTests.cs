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
        game.Tap("_btnTapToStart");
        game.Tap("_btnYes");
        Assert.True(game.Until(() => game.Scene == "HomeScene"), game.Show());
        game.Wait(1);
        game.Tap("ButtonInputYes");
        game.Tap("ButtonNameYes");
        Skip(game);
        game.Tap("_TutorialGroupOpenDialog/_btnClose");
        return game;
    }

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
}
