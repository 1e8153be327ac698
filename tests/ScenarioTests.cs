/*
 * Plays scenarios through a TestGame: the prologue line by line with its log, a happy-end event
 * and its result rewards, album replays with paid still and story unlocks, and a happy end that
 * branches on an earlier choice. Each test starts from NewPlayer, which enters a name and waits
 * for the prologue's first text. Most tests then skip it and seed SaveData keys that put a
 * character's story at its ending before opening screens. ScenarioFinishProbe is registered with
 * NotificationCenter to count how often a scenario reports its finish.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Counts the finish notices of scenario dialogs.</summary>
public class ScenarioFinishProbe : MonoBehaviour
{
    public int Count;
    /// <summary>
    /// Named the same as the notification the prologue test registers it for; each call adds one.
    /// </summary>
    void ScenarioDialogFinishScenario(NotificationCenter.Notification note) { Count++; }
}

public class ScenarioTests
{
    static GameManager GM => GameManager.Instance;

    // A new player from the title: terms, first name, and the prologue on screen.
    static TestGame NewPlayer()
    {
        var game = new TestGame();
        game.StartAsNewPlayerAndReachHome();
        // A new player ends on the name form; the prologue starts only after the name is
        // confirmed.
        game.Tap("InputFieldLastName");
        game.EnterName("ヤマダ", "はなこ");
        game.Tap("ButtonNameYes");
        Assert.True(game.Until(() => game.Find<ScenarioDialog>() != null && game.Show().Contains("text text: ")), game.Show());
        return game;
    }

    static void Skip(TestGame game)
    {
        game.SkipScenario();
        // Waits until the dialog is gone so the next taps reach the screen underneath.
        Assert.True(game.Until(() => game.Find<ScenarioDialog>() == null), game.Show());
    }

    [Fact]
    public void PrologueRunsLineByLineToItsEndAndIsMarkedRead()
    {
        using var game = NewPlayer();
        // Registered before the first tap, so every finish notice of this prologue is counted.
        var probe = new GameObject("probe").AddComponent<ScenarioFinishProbe>();
        NotificationCenter.DefaultCenter.AddObserver(probe, "ScenarioDialogFinishScenario");
        string[] lines = { "The bell over the corner cafe door rings.", "Oh, hello! You must be はなこ.", "Welcome. Make yourself at home.",
            "Let's swap numbers. We can talk any time.", "A new chat list opens on your phone." };
        for (int i = 0; i < lines.Length; i++)
        {
            // Each line takes two taps: after the first, the whole line is checked as shown; the
            // second and its half-second wait move on.
            game.Do("tap ScenarioDialog(Clone)/button");
            // The trailing "\n" matches the complete line, not a prefix of it.
            Assert.Contains("text text: " + lines[i] + "\n", game.Show());
            if (i == 2)
            {
                // The log holds every line so far; taps on the text are ignored while it is open.
                game.Do("tap ButtonLog");
                Assert.Contains("Blake Welcome. Make yourself at home.", game.Show());
                game.Do("tap ScenarioDialog(Clone)/button");
                game.Wait(0.5f);
                Assert.Contains("text text: " + lines[2] + "\n", game.Show());
                game.Do("tap ButtonLogClose");
            }
            // The prologue is not marked read until after its last line.
            Assert.False(GM.IsReadScenario("prologue", 0));
            game.Do("tap ScenarioDialog(Clone)/button");
            game.Wait(0.5f);
        }
        Assert.True(game.Until(() => game.Find<ScenarioDialog>() == null), game.Show());
        Assert.True(GM.IsReadScenario("prologue", 0));
        // Exactly one finish notice for the whole prologue.
        Assert.Equal(1, probe.Count);
    }

    [Fact]
    public void HappyEndPlaysItsEventThenTheResultGivesTheVideoRewardOnce()
    {
        using var game = NewPlayer();
        Skip(game);
        // Alex's talk has posted its last happy-end line.
        SaveData.SetInt("gm_single_open_1", 1);
        SaveData.SetString("gm_lime_s1", "{\"cur\":{\"intBlockNo\":4,\"intChoiceNo\":0,\"intProgress\":0},\"ending\":2,\"favLeft\":50,\"imm\":0}");
        game.Do("tap btn3");
        // The "\n" keeps a longer name that merely starts with "btnChara1" from matching.
        Assert.True(game.Until(() => game.Show().Contains("button btnChara1\n")), game.Show());
        game.Do("tap btnChara1");
        Assert.True(game.Until(() => game.Show().Contains("text text: The evening feels")), game.Show());
        Skip(game);
        Assert.True(GM.IsReadScenario("chara01", 3) && GM.ShowedSingleEndEvent(1));
        // Counted before the result so that only the gifts added by it are checked.
        int before = GM.GetLocalGifts().Count;
        Assert.True(game.Until(() => game.Find<ResultDialog>() != null), game.Show());
        game.Wait(6);
        game.Do("tap _btnMovie");
        game.Tap("_btnReceiveYes");
        Assert.True(game.Until(() => game.Show().Contains("_btnReceiveClose")), game.Show());
        // The video reward adds three gifts with IDs 1, 2 and 8 in that order; the count check
        // after the second result shows nothing more was added.
        Assert.Equal(new[] { 1, 2, 8 }, GM.GetLocalGifts().Skip(before).Select(g => (int)g["giftItemID"]).ToArray());
        // This flag is what the return home checks for when it shows the review inquiry at the end
        // of the test.
        Assert.Equal(1, PlayerPrefs.GetInt("review_group", 0));

        // The same ending's result again offers no video.
        var again = Object.Instantiate(ResultDialogCreator.CreateDialog(1, 0), Common.GetActiveSceneCanvas().transform);
        game.Wait(6);
        Assert.False(again.transform.Find("_btnMovie").gameObject.activeSelf);
        Assert.Equal(before + 3, GM.GetLocalGifts().Count);

        game.Tap("_btnFooterHome");
        Assert.True(game.Until(() => game.Scene == "HomeScene" && game.Find<ReviewInquiryDialog>() != null), game.Show());
    }

    [Fact]
    public void AlbumReplaysAReadScenarioAndOpensAStillForItsCoins()
    {
        using var game = NewPlayer();
        Skip(game);
        Assert.True(GM.IsReadScenario("prologue", 0));
        game.Tap("btn4");
        game.Wait(1);
        game.Tap("_btnPrologue");
        Assert.True(game.Until(() => game.Show().Contains("text text: The bell")), game.Show());
        Skip(game);

        // Alex's happy end is reached: its still costs 300 coins.
        SaveData.SetInt("gm_single_root_1_2", 1);
        game.Tap("_btnStill");
        game.Wait(1);
        game.Tap("AlbumStillParts(Clone)/button");
        // With no coins the Yes button is off, so the tap below leaves the still closed.
        Assert.True(game.Until(() => game.Show().Contains("button _btnYes (off)")), game.Show());
        game.Do("tap StillOpenDialog(Clone)/_btnYes");
        Assert.False(GM.IsOpenStill(1));
        game.Do("tap StillOpenDialog(Clone)/_btnNo");
        GM.AddCoinCount(500);
        game.Wait(1);
        game.Tap("AlbumStillParts(Clone)/button");
        game.Wait(0.5f);
        game.Do("tap StillOpenDialog(Clone)/_btnYes");
        Assert.True(GM.IsOpenStill(1));
        // 500 added, minus the still's 300, leaves 200, so the player had no coins before.
        Assert.Equal(200, GM.GetCoinCount());
        game.Wait(1);
        // This Yes closes the opened still, returning to the album's still list.
        game.Do("tap StillOpenDialog(Clone)/_btnYes");
        Assert.True(game.Until(() => game.Find<AlbumStillDialog>() != null && game.Find<StillOpenDialog>() == null), game.Show());

        // The happy end's replay costs 2500: too few coins leave its unlock refused.
        game.Tap("_btnSingleStory");
        game.Wait(1);
        // 200 coins fall short of the 2500 replay cost, so the unlock is refused.
        game.Tap("AlbumStorySingleParts(Clone)/_btnHappyEnd/imgLockIcon");
        Assert.True(game.Until(() => game.Show().Contains("コインが不足しています")), game.Show());
        Assert.Contains("button _btnYes (off)", game.Show());
    }

    [Fact]
    public void EliHappyEndFollowsTheChosenHairColourAndTheAlbumOffersOnlyThatOne()
    {
        using var game = NewPlayer();
        Skip(game);
        // Choice 1 before the last block: the light-hair branch.
        SaveData.SetString("gm_lime_s5", "{\"cur\":{\"intBlockNo\":4,\"intChoiceNo\":0,\"intProgress\":0},\"ending\":2,\"choice\":{\"2\":1}}");
        // The end-event dialog is made directly for chara05 rather than through the chat list.
        Object.Instantiate(ScenarioDialogCreator.CreateEndEventDialog("chara05", 3, 5, 0, 1), Common.GetActiveSceneCanvas().transform);
        Assert.True(game.Until(() => game.Show().Contains("text text: The evening feels")), game.Show());
        Skip(game);
        // Only parts 3, 5, 6 and 10 of 0–10 are marked read, the path of the chosen branch.
        Assert.Equal(new[] { 3, 5, 6, 10 }, Enumerable.Range(0, 11).Where(n => GM.IsReadScenario("chara05", n)));
        Assert.True(game.Until(() => game.Find<ResultDialog>() != null), game.Show());

        SaveData.SetInt("gm_single_root_5_2", 1);
        // Both the happy and normal ends are marked reached, so the album lists this character's
        // story.
        SaveData.SetInt("singleEvent_NormalEnd_5_2", 1);
        game.Tap("btn4");
        game.Wait(1);
        game.Tap("_btnSingleStory");
        Assert.True(game.Until(() => Object.FindObjectsOfType<AlbumStorySingleParts>().Any(p => p.characterID == 5)), game.Show());
        // Clicked on the parts whose characterID is 5, because every parts object has a button of
        // the same name.
        Stubs.UIInput.Click(Object.FindObjectsOfType<AlbumStorySingleParts>().First(p => p.characterID == 5).transform.Find("_btnHappyEnd").gameObject);
        Assert.True(game.Until(() => game.Find<NanishiColorDialog>() != null), game.Show());
        var dialog = game.Find<NanishiColorDialog>().transform;
        // Of the three colour buttons only black can be pressed.
        Assert.Equal(new[] { true, false, false }, new[] { "_btnBlack", "_btnGold", "_btnNormal" }.Select(n => dialog.Find(n).GetComponent<Button>().interactable));
    }
}
