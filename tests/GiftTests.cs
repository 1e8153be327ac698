/*
 * Drives present-box, login-bonus, daily-movie and quest rewards through a TestGame. It checks
 * where each reward ends up: the server's dia balance and request counts, GameManager's coins and
 * local gifts, or MovieAdsManager's diamond fragments. ToHome takes a new player through naming,
 * or a returning player straight to home, and Open taps a button and then waits a second so the
 * screen it opens can settle. Several tests restart the game, sometimes with ClockOffset moved
 * forward by whole days, to check that a reward is given once per server day and that it survives
 * a restart. Some progress is set directly on GameManager before the next start.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 19-22: the present box, the login bonus, the daily movie reward with its diamond fragments, quests.
public class GiftTests
{
    /// <summary>
    /// The GameManager of whichever run is current; after a restart it is the new run's instance.
    /// </summary>
    static GameManager GM => GameManager.Instance;

    // Title → home; a new player names themselves first.
    static TestGame ToHome(TestGame game, bool first = true)
    {
        game.Tap("_btnTapToStart");
        // A new player's start shows a confirm that has to be accepted before home.
        if (first) Open(game, "_btnYes");
        Assert.True(game.Until(() => game.Scene == "HomeScene"), game.Show());
        game.Wait(1);
        if (first)
        {
            game.Tap("ButtonInputYes");
            game.Tap("ButtonNameYes");
            // The name is confirmed with the default inputs; a returning run skips this, since its
            // name is already saved.
            game.Wait(1);
        }
        return game;
    }

    // Taps NAME once it shows and lets the screen it opens settle.
    static void Open(TestGame game, string name)
    {
        game.Tap(name);
        game.Wait(1);
    }

    static string[] LocalGiftTitles() => GM.GetLocalGifts().Select(g => (string)g["title"]).ToArray();
    /// <summary>
    /// Finds the button by path under the component and clicks it through the UI stub, for buttons
    /// that are not reached by tapping a name.
    /// </summary>
    static void Click(Component c, string button) => Stubs.UIInput.Click(c.transform.Find(button).gameObject);

    [Fact]
    public void ReceiveAllTakesServerGiftsOnceListsThemAndThenSendsNothing()
    {
        using var game = new TestGame();
        // Adds a server gift of 500 coins; the present box shows it next to the 10 dia welcome
        // gift.
        game.Server.AddGift(null, "Coins", "Coin", 0, 3, 500);
        ToHome(game);
        string user = game.Server.UserKeys()[0];
        long coins = GM.GetCoinCount();
        Open(game, "_btnPresent");
        Assert.True(game.Until(() => game.Show().Contains("Coin x 500") && game.Show().Contains("Dia x 10")), game.Show());
        game.Do("tap _btnAllReceive");
        game.Do("tap _btnAllReceive"); // a second tap at once is held off
        Assert.True(game.Until(() => GM.GetCoinCount() == coins + 500), game.Show());
        game.Wait(1);
        // Two quick taps still produce a single receive_gift request, and both gifts are granted
        // once.
        Assert.Equal(1, game.Server.RequestCount("/callerel/gift/receive_gift"));
        Assert.Equal((0, 10), game.Server.GetBalance(user, "dia"));
        Assert.Equal(10, GM.GetPointCount("dia"));
        Assert.Equal(2, game.Find<GiftDialog>().GetComponentsInChildren<GiftReceivedItemParts>().Length);
        Assert.NotNull(Player.Find("_receivedDialog")); // the received items are shown, with their amounts
        Assert.Contains("_txtCount: ×10\n", game.Show());
        Assert.DoesNotContain("_btnReceive\n", game.Show());

        Open(game, "_btnReceiveClose");
        game.Do("tap _btnAllReceive");
        game.Wait(1);
        // The second receive-all finds nothing left and sends neither receive_gift nor add_point,
        // so the coins stay at the earlier total.
        Assert.Equal(1, game.Server.RequestCount("/callerel/gift/receive_gift"));
        Assert.Equal(0, game.Server.RequestCount("/callerel/Point/add_point"));
        Assert.Equal(coins + 500, GM.GetCoinCount());
    }

    [Fact]
    public void WhilePointsAreNotLoadedRowsAndLocalDiaGiftsAreRefused()
    {
        using var game = new TestGame();
        ToHome(game);
        string user = game.Server.UserKeys()[0];
        Open(game, "_btnMyPage");
        Open(game, "ButtonPickUpTw");
        // Accepting the my-page pick-up offer stores one local gift, the follow reward.
        Open(game, "_btnYes");
        Assert.Equal(new[] { "チョイダリ公式Twitterフォロー報酬" }, LocalGiftTitles());
        Open(game, "btn3");
        Open(game, "_btnPresent");
        game.Server.FailNext("receive_gift", 500);
        Open(game, "_btnAllReceive");
        Assert.NotNull(game.Find<CallerelErrorDialog>());
        // After the failed receive_gift, point requests are blocked.
        Assert.False(CallerelManager.Instance.CanPointRequest());
        Open(game, "_btnReceive");
        Assert.Contains("Could not reach the server", game.Show());
        // The single-row receive is refused with a message and sends no second receive_gift.
        Assert.Equal(1, game.Server.RequestCount("/callerel/gift/receive_gift"));

        // Receive all still takes the server gift; the local dia gift waits, and the connecting overlay closes.
        Open(game, "_btnClose");
        Assert.Null(game.Find<CommonDialog>());
        Open(game, "_btnAllReceive");
        Assert.True(game.Until(() => game.Find<CommonDialog>() != null && game.Find<ConnectingDialog>() == null), game.Show());
        Assert.Equal((0, 10), game.Server.GetBalance(user, "dia"));
        Assert.Equal(0, game.Server.RequestCount("/callerel/Point/add_point"));
        // The local gift stays in the list, since no add_point was sent for it.
        Assert.Single(LocalGiftTitles());
    }

    [Fact]
    public void LoginBonusGivesTheNextDayOnceADayOnceTheGroupTutorialIsOver()
    {
        using var game = new TestGame();
        ToHome(game);
        game.Wait(1);
        // A new player gets no login-bonus dialog.
        Assert.Null(game.Find<ContinuousLoginBonusDialog>());
        // Arrangement: the bonus starts once group 2 is open and the group tutorial has ended (step 14), hours of
        // play away for a new player; set here as that play leaves them.
        GM.SetIsGroupOpen(2, 1);
        GM.SetFinishedGroupTutorial(14);

        var day0 = ToHome(game.Restart(), false);
        Assert.True(day0.Until(() => day0.Find<ContinuousLoginBonusDialog>() != null), day0.Show());
        Assert.Equal(new[] { "ログインボーナス1日目" }, LocalGiftTitles());
        // The day-1 bonus is stored as a local gift of item 3 with count 100.
        Assert.Equal(3, GM.GetLocalGifts()[0]["giftItemID"]);
        Assert.Equal(100, GM.GetLocalGifts()[0]["count"]);

        var again = ToHome(game.Restart(), false);
        again.Wait(2);
        Assert.Null(again.Find<ContinuousLoginBonusDialog>());
        // A second start on the same server day shows no dialog and adds no gift.
        Assert.Single(LocalGiftTitles());

        // Moving the server clock one day on makes the next start give the day-2 bonus, item 1.
        game.Server.ClockOffset = TimeSpan.FromDays(1);
        var day1 = ToHome(game.Restart(), false);
        Assert.True(day1.Until(() => day1.Find<ContinuousLoginBonusDialog>() != null), day1.Show());
        Assert.Equal(new[] { "ログインボーナス1日目", "ログインボーナス2日目" }, LocalGiftTitles());
        Assert.Equal(1, GM.GetLocalGifts()[1]["giftItemID"]);
    }

    [Fact]
    public void DailyMovieGivesTheDaysGiftAndAFragmentOnceADay()
    {
        using var game = new TestGame();
        ToHome(game);
        long coins = GM.GetCoinCount();
        Open(game, "_btnLoginBonus");
        Assert.True(game.Until(() => game.Show().Contains("コイン50個")), game.Show());
        Open(game, "_btnYes");
        // Accepting the movie offer stores the day's gift (50 coins) as a local gift and adds one
        // diamond fragment.
        Assert.True(game.Until(() => game.Show().Contains("受け取り済み")), game.Show());
        Assert.Equal(new[] { "動画広告視聴ボーナス1回目" }, LocalGiftTitles());
        Assert.Equal(1, MovieAdsManager.Instance.GetFragmentDiamondCount());
        Open(game, "_btnCloseMark");

        Open(game, "_btnLoginBonus");
        Assert.True(game.Until(() => game.Show().Contains("受け取り済み")), game.Show());
        // Reopened on the same day, the offer shows as received and has no accept button.
        Assert.Null(Player.Find("_btnYes"));
        Open(game, "_btnCloseMark");
        Assert.Single(LocalGiftTitles());

        Open(game, "_btnPresent");
        Assert.True(game.Until(() => game.Show().Contains("コイン x 50")), game.Show());
        Open(game, "_btnAllReceive");
        // Receive-all pays the 50 coins and leaves no local gifts.
        Assert.True(game.Until(() => GM.GetCoinCount() == coins + 50), game.Show());
        Assert.Empty(GM.GetLocalGifts());
    }

    [Fact]
    public void TheDaysMovieRewardIsKeptWhenTheAppQuitsRightAfterIt()
    {
        using var game = new TestGame();
        ToHome(game);
        Open(game, "_btnLoginBonus");
        Open(game, "_btnYes");
        Assert.True(game.Until(() => MovieAdsManager.Instance.GetFragmentDiamondCount() == 1), game.Show());
        // Sends the quit message right after the reward, the way a quitting player would.
        Stubs.Engine.Broadcast("OnApplicationQuit"); // what the player's quit sends

        var next = ToHome(game.Restart(), false);
        Open(next, "_btnLoginBonus");
        Assert.True(next.Until(() => next.Show().Contains("受け取り済み")), next.Show());
        Assert.Null(Player.Find("_btnYes"));
        // The next start still shows the reward as received, and the fragment count stays at 1.
        Assert.Equal(1, MovieAdsManager.Instance.GetFragmentDiamondCount());
    }

    [Fact]
    public void ThreeFragmentsSwapForOneFreeDiaOnce()
    {
        using var game = new TestGame();
        TestGame run = ToHome(game);
        string user = game.Server.UserKeys()[0];
        // The save is written on scene moves: one keeps the name, so later starts open home with its footer.
        Open(run, "_btnMyPage");
        Open(run, "btn3");
        for (int day = 0; day < 3; day++)
        {
            if (day > 0)
            {
                game.Server.ClockOffset = TimeSpan.FromDays(day);
                run = ToHome(game.Restart(), false);
            }
            Open(run, "_btnLoginBonus");
            Open(run, "_btnYes");
            // Each day, day 0 to 2, adds one fragment, so the count reads day + 1 and ends at 3.
            Assert.True(run.Until(() => MovieAdsManager.Instance.GetFragmentDiamondCount() == day + 1), run.Show());
            Open(run, "_btnCloseMark");
        }
        Open(run, "btn2");
        Assert.True(run.Until(() => run.Find<TalkListAdParts>() != null), run.Show());
        var ad = run.Find<TalkListAdParts>();
        Click(ad, "_btn");
        // The talk-list ad swaps the three fragments for one dia on the server: fragments 3 → 0,
        // balance 0 → 1.
        Assert.True(run.Until(() => game.Server.GetBalance(user, "dia") == (0, 1)), run.Show());
        Assert.Equal(0, MovieAdsManager.Instance.GetFragmentDiamondCount());
        Assert.True(run.Until(() => run.Show().Contains("ダイヤをゲットしました")), run.Show());
        Assert.Contains("所持数 : 0 → 1", run.Show());
        // The ad's button is hidden after the swap.
        Assert.False(ad.transform.Find("_btn").gameObject.activeSelf);
    }

    /// <summary>
    /// When several parts carry the id, the last one found is used.
    /// </summary>
    static QuestListParts Quest(int id) => UnityEngine.Object.FindObjectsOfType<QuestListParts>().Last(q => q.questID == id);

    [Fact]
    public void AClearedQuestPaysOnceItemsAsLocalGiftsDiaThroughTheServerAndAnOpenOneNothing()
    {
        using var game = new TestGame();
        ToHome(game);
        string user = game.Server.UserKeys()[0];
        ToHome(game.Restart(), false);
        // Three starts in total before the quest list is opened.
        var run = ToHome(game.Restart(), false);
        // Arrangement: meeting two characters (quest 3) takes their talks' play; set as that play leaves it.
        GM.SetIsSingleCharacterOpen(1, 1);
        GM.SetIsSingleCharacterOpen(2, 1);
        Open(run, "_btnMyPage");
        Open(run, "ButtonQuest");
        Assert.True(run.Until(() => run.Find<QuestListParts>() != null), run.Show());
        // States for quests 1, 2 and 3: 1 is ready to claim and 0 is not yet cleared.
        Assert.Equal(new[] { 1, 0, 1 }, new[] { 1, 2, 3 }.Select(GM.GetQuestState));
        // The order claims uncleared quest 2 first and then repeats quests 1 and 3, so each id is
        // tried at least once and the claimed ones a second time.
        foreach (int id in new[] { 2, 1, 3, 1, 3 })
        {
            Click(Quest(id), "_btnReward");
            run.Wait(1);
        }
        // Claimed quests move to 2; quest 2 stays 0 and pays nothing.
        Assert.Equal(new[] { 2, 0, 2 }, new[] { 1, 2, 3 }.Select(GM.GetQuestState));
        Assert.Equal(new[] { "クエスト報酬" }, LocalGiftTitles());
        Assert.Equal(1, GM.GetLocalGifts()[0]["giftItemID"]);
        // Only one item gift (item 1) and one server grant of 5 dia result, sent with reason=4.
        Assert.Equal((0, 5), game.Server.GetBalance(user, "dia"));
        Assert.Contains(game.Server.GetHistory(user), h => h.StartsWith("add free dia 5") && h.Contains("reason=4"));
    }

    [Fact]
    public void AQuestWhoseGrantFailedStaysClaimableAndIsRefusedWhilePointsAreNotLoaded()
    {
        using var game = new TestGame();
        ToHome(game);
        // Arrangement as above: quest 3 cleared.
        GM.SetIsSingleCharacterOpen(1, 1);
        GM.SetIsSingleCharacterOpen(2, 1);
        Open(game, "_btnMyPage");
        Open(game, "ButtonQuest");
        Assert.True(game.Until(() => game.Find<QuestListParts>() != null && GM.GetQuestState(3) == 1), game.Show());
        game.Server.FailNext("add_point", 500);
        Click(Quest(3), "_btnReward");
        // The failed add_point shows the error dialog and leaves quest 3 at state 1.
        Assert.True(game.Until(() => game.Find<CallerelErrorDialog>() != null), game.Show());
        Open(game, "_btnBack");
        Open(game, "ButtonQuest");
        Click(Quest(3), "_btnReward");
        Assert.True(game.Until(() => game.Find<CommonDialog>() != null), game.Show());
        Assert.Equal(1, game.Server.RequestCount("/callerel/Point/add_point"));
        // The second claim is refused without a request, and quest 3 stays claimable.
        Assert.Equal(1, GM.GetQuestState(3));
    }
}
