/*
 * Drives a player through the home screen with a TestGame: the name entry and prologue, the
 * buttons and hearts home shows, and heart spending and refills. It also covers footer moves and
 * the alerts that block them. Most tests start from NewPlayerAtHome. WaitingForAReply then
 * restarts with dia granted on the server and sets GameManager so character 1 is waiting for a
 * reply, which lets taps on it spend hearts. Checks read GameManager's counters, the shown text,
 * the server's balance and request counts, and which CommonDialog keys are open.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class HomeTests
{
    /// <summary>
    /// True when any open CommonDialog has the given key.
    /// </summary>
    static bool Alert(string key) => UnityEngine.Object.FindObjectsOfType<CommonDialog>().Any(d => d.key == key);

    static int LitHearts(TestGame game) =>
        game.Find<HomeScene>().transform.Find("imgHPBase").Cast<Transform>().Count(s => s.Find("imgHP").gameObject.activeSelf);

    [Fact]
    public void FirstLaunchChecksTheNameStoresItAndPlaysThePrologue()
    {
        using var game = new TestGame();
        game.StartAsNewPlayerAndReachHome();
        game.Wait(1);
        Assert.DoesNotContain("button btn3", game.Show());
        game.EnterName("Yamada", "はなこ");
        Assert.Contains("入力できない文字が含まれています", game.Show());
        // Latin letters are rejected, and the confirm button is not offered.
        Assert.DoesNotContain("ButtonNameYes", game.Show());
        game.Do("tap ButtonErrorYes");
        game.EnterName("ヤマダヤマダ", "はなこ");
        // Six katakana in the last name are over the length limit.
        Assert.Contains("文字数オーバーしています", game.Show());
        game.Do("tap ButtonErrorYes");
        game.EnterName("ヤマダ", "");
        Assert.DoesNotContain("ButtonNameYes", game.Show());
        game.Do("tap ButtonErrorYes");
        game.EnterName("ヤマダ", "はなこ");
        Assert.Contains("TextUserName: ヤマダ  はなこ", game.Show());
        // Nothing is saved until the confirm button is tapped.
        Assert.Equal("", SaveData.GetString("username_first_name", ""));
        game.Do("tap ButtonNameYes");
        Assert.Equal("はなこ", SaveData.GetString("username_first_name", ""));
        Assert.Equal("ヤマダ", SaveData.GetString("username_last_name", ""));
        Assert.True(game.Until(() => game.Find<ScenarioDialog>() != null), game.Show());
        // The footer's home button appears only once the name is confirmed.
        Assert.Contains("button btn3", game.Show());
        game.SkipScenario();
        Assert.True(game.Until(() => GameManager.Instance.IsReadScenario("prologue", 0) && game.Find<ScenarioDialog>() == null), game.Show());

        using var again = game.Restart();
        again.Tap("_btnTapToStart");
        Assert.True(again.Until(() => again.Scene == "HomeScene"), again.Show());
        again.Wait(1);
        // A restart neither asks for the name nor replays the prologue.
        Assert.DoesNotContain("InputFieldLastName", again.Show());
        Assert.Null(again.Find<ScenarioDialog>());
    }

    [Fact]
    public void HomeShowsTheButtonsMarksHeartsAndBadges()
    {
        using var game = TestGame.NewPlayerAtHome();
        var show = game.Show();
        Assert.Contains("button btnGroup1\n", show);
        Assert.Contains("button btnChara1 (off)", show);
        Assert.Contains("text TextHPRemaining: 00:00", show);
        Assert.Equal(8, LitHearts(game));
        var home = game.Find<HomeScene>().transform;
        // The present badge is lit by the welcome gift the server gives a new player.
        Assert.True(home.Find("_btnPresent/imgBatch").gameObject.activeSelf);   // the server's welcome gift
        Assert.True(game.Until(() => home.Find("_imgTutorialGray").gameObject.activeSelf), game.Show());   // group tutorial starts

        var gm = GameManager.Instance;
        gm.SetFinishedGroupTutorial(14);
        gm.SetIsSingleCharacterOpen(1, 1);
        gm.SetIsSingleCharacterOpen(2, 1);
        gm.SetCurrentSingleLimeEnding(2, 1);
        Assert.True(game.Until(() => game.Show().Contains("button btnChara1\n")), game.Show());
        // With these flags, character 1 turns on, its first part shows that a key item is needed,
        // and its ending shows Bad End.
        Assert.Contains("text text: キーアイテムが必要です", game.Show());   // its first part needs a key
        Assert.Contains("text txtEnd: Bad End", game.Show());
        Assert.False(home.Find("_imgTutorialGray").gameObject.activeSelf);
    }

    // The next start of a new player, with dia on the server, character 1 open and waiting for its reply to
    // choice 1 of block 0.
    static TestGame WaitingForAReply(TestGame first, int dia)
    {
        // The dia is granted before the restart, so the next run loads it; 0 grants nothing.
        if (dia > 0) first.Server.GrantPoints(first.Server.UserKeys()[0], "dia", 0, dia);
        var game = first.Restart();
        game.Tap("_btnTapToStart");
        Assert.True(game.Until(() => game.Scene == "HomeScene"), game.Show());
        var gm = GameManager.Instance;
        gm.SetFinishedGroupTutorial(14);
        gm.SetIsSingleCharacterOpen(1, 1);
        gm.SetSingleLimeBlogkChoice(1, 0, 1);
        gm.SetSingleLimeBlockChoiceProgPostedTime(1, 0, 1, 0);
        // Waits until character 1's button is turned on.
        Assert.True(game.Until(() => game.Show().Contains("button btnChara1\n")), game.Show());
        return game;
    }

    [Fact]
    public void HeartsSkipAPendingReplyAndRefillByVideoItemAndDia()
    {
        using var first = TestGame.NewPlayerAtHome();
        using var game = WaitingForAReply(first, 5);
        var gm = GameManager.Instance;
        for (int i = 1; i <= 7; i++) game.Do("tap btnChara1");
        // Each tap spends one heart and adds one immediate-message point: 7 taps take 8 hearts
        // down to 1 and the points to 7.
        Assert.Equal(1, gm.GetHP());
        Assert.Equal(7, gm.GetSingleLimeImmediatelyMessagePoint(1));
        // The video refill is offered at the server's rate (70 %): a draw that offers it.
        UnityEngine.Random.InitState(Enumerable.Range(0, 100).First(s => new System.Random(s).Next(1, 100) <= 70));
        game.Do("tap btnChara1");
        game.Do("tap btnChara1");
        Assert.Equal(0, gm.GetHP());
        // The 8th tap spends the last heart; the 9th changes nothing, since the hearts are at 0.
        Assert.Equal(8, gm.GetSingleLimeImmediatelyMessagePoint(1));
        game.Wait(1.5f);
        Assert.Equal(0, LitHearts(game));
        // With no hearts, the refill timer counts down from a value that starts 00:1.
        Assert.Contains("text TextHPRemaining: 00:1", game.Show());

        game.PressWhenInteractable("_btnMovieHPRecovery");
        Assert.True(game.Until(() => gm.GetHP() == 8, 5), game.Show());
        game.Do("tap btnChara1");
        game.Do("tap btnChara1");
        Assert.Equal(1, gm.GetCurrentSingleLime(1)["intBlockNo"].AsInt);
        Assert.Equal(0, gm.GetSingleLimeImmediatelyMessagePoint(1));
        // Two taps after the refill move character 1 to block 1, reset its points to 0 and leave 6
        // hearts.
        Assert.Equal(6, gm.GetHP());

        gm.AddItemCount(1, 1);
        game.PressWhenInteractable("_btnHPRecovery");
        game.PressWhenInteractable("HPRecoveryUseConfirmDialog/_btnYes");
        Assert.Equal(8, gm.GetHP());
        // A recovery item refills to 8 and is used up.
        Assert.Equal(0, gm.GetItemCount(1));

        gm.MinusHP(2);
        game.PressWhenInteractable("_btnHPRecovery");
        Assert.True(game.Until(() => game.Show().Contains("消費ダイヤ：3 所持数　　：5")), game.Show());
        game.PressWhenInteractable("_HPRecoveryDiaUseConfirmDialog/_btnYes");
        Assert.True(game.Until(() => gm.GetHP() == 8, 5), game.Show());
        // Refilling from 6 costs 3 dia: 5 − 3 leaves 2 on the server.
        Assert.Equal((0, 2), game.Server.GetBalance(game.Server.UserKeys()[0], "dia"));
    }

    [Fact]
    public void GroupTapsWhileItsFirstWaitRunsSpendHeartsExceptAtTheStartDash()
    {
        using var first = TestGame.NewPlayerAtHome();
        using var game = WaitingForAReply(first, 0);
        var gm = GameManager.Instance;
        Assert.False(gm.hasPassedFirstTimeGroup(2));
        game.Do("tap btnGroup2");
        Assert.Equal(7, gm.GetHP());
        // Before group 2 is first passed, a tap spends a heart (8 → 7) and adds one point.
        Assert.Equal(1, gm.GetGroupLimeImmediatelyMessagePoint(2));
        gm.SetFinishedGroupTutorial(3);
        game.Do("tap btnGroup2");
        Assert.Equal(7, gm.GetHP());
        // With the group tutorial at step 3, a tap adds a point without spending a heart.
        Assert.Equal(2, gm.GetGroupLimeImmediatelyMessagePoint(2));
    }

    [Fact]
    public void HeartRefillsAreRefusedWhenFullShortOfDiaOrPointsNotLoaded()
    {
        using var first = TestGame.NewPlayerAtHome();
        using var game = WaitingForAReply(first, 3);
        var gm = GameManager.Instance;
        var server = game.Server;
        string use = "/callerel/Point/use_point";

        gm.AddItemCount(1, 1);
        game.PressWhenInteractable("_btnHPRecovery");
        game.PressWhenInteractable("HPRecoveryUseConfirmDialog/_btnYes");
        Assert.Contains("ハートは満タンです", game.Show());
        // At full hearts the item refill is refused and the item is kept; it is then removed, so
        // the next refill offers dia.
        Assert.Equal(1, gm.GetItemCount(1));
        game.Do("tap HPRecoveryUseConfirmDialog/_btnNo");
        gm.MinusItemCount(1, 1);

        game.PressWhenInteractable("_btnHPRecovery");
        game.PressWhenInteractable("_HPRecoveryDiaUseConfirmDialog/_btnYes");
        Assert.Contains("体力MAXです", game.Show());
        // The dia refill at full hearts is refused before any use_point request.
        Assert.Equal(0, server.RequestCount(use));

        game.Do("tap btnChara1");
        // The flag is set only around the tap, so the refill sees another request in flight and
        // shows the connecting error without a request.
        CallerelManager.Instance._isConnecting = true;   // another point request in flight
        game.Do("tap _HPRecoveryDiaUseConfirmDialog/_btnYes");
        CallerelManager.Instance._isConnecting = false;
        Assert.True(game.Until(() => Alert("CallerelConnectingError")), game.Show());
        Assert.Equal(0, server.RequestCount(use));

        server.FailNext(use, 500);
        game.Do("tap _HPRecoveryDiaUseConfirmDialog/_btnYes");
        game.Wait(1);
        Assert.Equal(7, gm.GetHP());
        // After the 500 reply the hearts stay at 7 and the 3 dia stay on the server.
        Assert.Equal((0, 3), server.GetBalance(server.UserKeys()[0], "dia"));
        game.PressWhenInteractable("_btnHPRecovery");
        Assert.True(game.Until(() => game.Show().Contains("button _btnShop\n")), game.Show());
        // The next refill offers the shop with the short-dia message, not the dia confirm.
        Assert.DoesNotContain("_HPRecoveryDiaUseConfirmDialog/_btnYes", game.Show());
        Assert.Contains("ダイヤが不足しています", game.Show());
        game.PressWhenInteractable("_btnShop");
        Assert.True(game.Until(() => game.Scene == "ShopScene"), game.Show());
    }

    [Fact]
    public void FooterMovesReachTheirScenes()
    {
        using var game = TestGame.NewPlayerAtHome();
        foreach (var (button, scene) in new[] { ("btn5", "ShopScene"), ("btn2", "TalkListScene"), ("btn4", "AlbumStoryScene"), ("btn3", "HomeScene") })
        {
            // Each press waits until a scene move is allowed; every scene must show the footer's
            // home button.
            Assert.True(game.Until(() => MultiSceneManager.Instance.canSceneMove));
            game.PressWhenInteractable(button);
            Assert.True(game.Until(() => game.Scene == scene && game.Show().Contains("button btn3\n")), button + "\n" + game.Show());
        }
        game.PressWhenInteractable("btn1");
        // The first footer button only raises the not-open alert and stays on home.
        Assert.True(game.Until(() => Alert("PartTimeNotOpen")), game.Show());
        Assert.Equal("HomeScene", game.Scene);
    }

    [Fact]
    public void ANewServerDayLeadsBackToTitleOnTheNextMove()
    {
        using var game = TestGame.NewPlayerAtHome();
        game.Server.ClockOffset = TimeSpan.FromDays(1);
        // Resuming the app after the server day moves on makes the next footer move show the
        // title-back dialog.
        Stubs.Engine.Broadcast("OnApplicationPause", false);
        game.Wait(2);
        game.PressWhenInteractable("btn5");
        Assert.True(game.Until(() => game.Find<TitleBackDialog>() != null), game.Show());
        game.PressWhenInteractable("TitleBackDialog(Clone)/_btnClose");
        Assert.True(game.Until(() => game.Scene == "TitleScene"), game.Show());
        game.Tap("_btnTapToStart");
        Assert.True(game.Until(() => game.Scene == "HomeScene"), game.Show());
        // After the return to the title and a new start, no day change is pending.
        Assert.False(DateTimeServer.IsDayChange());
    }

    [Fact]
    public void FooterAlertsDuringTheTutorials()
    {
        using var game = TestGame.NewPlayerAtHome();
        var gm = GameManager.Instance;
        gm.SetSingleTutorial(3);
        game.PressWhenInteractable("btn5");
        // At single-tutorial step 3, the shop button is refused with the forced-tutorial alert.
        Assert.True(game.Until(() => Alert("TutorialSingleForceAlert")), game.Show());
        game.Wait(1);
        Assert.Equal("HomeScene", game.Scene);
        game.PressWhenInteractable("CommonDialog(Clone)/_btnClose");
        Assert.True(game.Until(() => !Alert("TutorialSingleForceAlert")), game.Show());
        gm.SetSingleTutorial(8);
        gm.SetFinishedGroupTutorial((int)GroupTutorialState.END);
        game.PressWhenInteractable("btn2");
        // With the single tutorial at 8 and the group tutorial ended, the talk list is held back
        // by the part-time tutorial prompt.
        Assert.True(game.Until(() => Alert("PartTimeTutorialPrompt")), game.Show());
        game.Wait(1);
        Assert.Equal("HomeScene", game.Scene);
    }
}
