/*
 * Drives the My page screen end to end through a TestGame: renaming, sound and notification
 * settings, notices, contact and share links, save transfer between two devices, and the app-close
 * dialog. ToMyPage seeds SaveData only when no first name is stored. It then walks from the title
 * through home into MyPageScene. Tests that restart pass the restarted game back through ToMyPage,
 * so the later assertions check what the earlier session persisted. The transfer test builds a
 * second game on a.Server, so a code sent from one device can be received on the other.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MyPageTests
{
    // A player past the first-launch name, the prologue and the tutorials opens My page from home's header.
    static TestGame ToMyPage(TestGame game = null, string firstName = "はなこ")
    {
        // A restarted game passed in keeps its save directory; only a null argument starts a fresh
        // game.
        game ??= new TestGame();
        // Seeding is skipped once a first name exists, so a restart keeps the earlier session's
        // name and progress instead of resetting them.
        if (SaveData.GetString("username_first_name", "") == "")
        {
            foreach (var (key, value) in new[] { ("gm_tutorial_group", 14), ("gm_tutorial_single", 8), ("gm_scn_prologue_0", 1) }) SaveData.SetInt(key, value);
            SaveData.SetString("username_first_name", firstName);
            SaveData.SetString("username_last_name", "ヤマダ");
            // Saved before the title tap so the game reads the seeded progress when it starts.
            SaveData.Save();
        }
        game.Tap("_btnTapToStart");
        // The terms dialog appears only until it has been accepted, so a restarted game goes
        // straight to home.
        if (SaveData.GetInt("PolicyAcceptKey", 0) == 0) game.Tap("_btnYes");
        Assert.True(game.Until(() => game.Scene == "HomeScene"), game.Show());
        game.Wait(1);
        game.Tap("_btnMyPage");
        Assert.True(game.Until(() => game.Scene == "MyPageScene"), game.Show());
        game.Wait(1);
        return game;
    }

    [Fact]
    public void RenameFollowsTheKanaRule()
    {
        using var game = ToMyPage();
        game.Tap("ButtonUserName");
        game.Wait(0.5f);
        // The first argument fills the last name and the second the first name, as the display
        // check further down shows; "Bob" is refused for its characters.
        game.EnterName("Bob", "ユキ");
        Assert.Contains("入力できない文字が含まれています", game.Show());
        game.Tap("ButtonErrorYes");
        // Seven kana are refused as too long, while the three in "さとう" pass.
        game.EnterName("さとうさとうさ", "ユキ");
        Assert.Contains("文字数オーバーしています", game.Show());
        game.Tap("ButtonErrorYes");
        // Neither refused entry changed the stored first name.
        Assert.Equal("はなこ", SaveData.GetString("username_first_name", ""));
        game.EnterName("さとう", "ユキ");
        game.Tap("ButtonNameYes");
        // The header shows the last name, a space, then the first name.
        Assert.True(game.Until(() => game.Show().Contains("text TextUserName: さとう ユキ")), game.Show());
        Assert.Equal("ユキ", SaveData.GetString("username_first_name", ""));
    }

    [Fact]
    public void SoundsAndTheNotificationSwitchAreKept()
    {
        using var game = ToMyPage();
        game.Tap("ButtonSounds");
        game.Wait(0.5f);
        // The slider values are set on the components directly rather than by dragging.
        foreach (var (slider, value) in new[] { ("SlideBgm", 0.2f), ("SliderSe", 0.3f), ("SliderVoice", 0.4f) })
            Player.Find(slider).GetComponent<Slider>().value = value;
        // The OFF image is absent while notifications are on; one tap turns them off.
        Assert.Null(Player.Find("ImageLimeOFF"));
        game.Tap("ButtonLimeNotification");
        Assert.NotNull(Player.Find("ImageLimeOFF"));
        game.Tap("ButtonSoundsClose");
        Assert.True(game.Until(() => Player.Find("SoundsDialog") == null));

        // The restarted game keeps its data, so ToMyPage skips seeding and reuses the stored name.
        using var again = ToMyPage(game.Restart());
        // BGM is read straight from PlayerPrefs, while SE and voice are read back from the
        // reopened sliders.
        Assert.Equal(0.2f, PlayerPrefs.GetFloat("sounds_bgm", 0));
        again.Tap("ButtonSounds");
        again.Wait(0.5f);
        Assert.Equal(0.3f, Player.Find("SliderSe").GetComponent<Slider>().value);
        Assert.Equal(0.4f, Player.Find("SliderVoice").GetComponent<Slider>().value);
        Assert.NotNull(Player.Find("ImageLimeOFF"));
        // The OFF image and the GameManager flag both reflect the switch turned off before the
        // restart.
        Assert.False(GameManager.Instance.IsLocalNotificationEnable());
    }

    [Fact]
    public void NoticesAreShownAndMarkedRead()
    {
        using var game = ToMyPage();
        // The unread badge is shown before the notices are opened.
        Assert.NotNull(Player.Find("ImageInfoBatch"));
        // Cleared so the wait below sees only the URL opened by this tap.
        Stubs.Plugins.WebViewUrl = null;
        game.Tap("ButtonInfo");
        Assert.True(game.Until(() => Stubs.Plugins.WebViewUrl != null));
        Assert.Equal("https://callerel-server.example/callerel/infos/list/1?platform_id=2", Stubs.Plugins.WebViewUrl);
        // Opening the list clears the badge, and after the restart it stays cleared, so the read
        // state is persisted.
        Assert.Null(Player.Find("ImageInfoBatch"));
        game.Tap("NoticeDialog(Clone)/_btnClose");
        game.Wait(0.5f);
        Assert.Null(Object.FindObjectOfType<WebViewObject>());
        using var again = ToMyPage(game.Restart());
        Assert.Null(Player.Find("ImageInfoBatch"));
    }

    [Fact]
    public void ContactSitesShareAndBackToTitle()
    {
        using var game = ToMyPage();
        game.Tap("ButtonContact");
        game.Wait(0.5f);
        game.Tap("_btnInquiry");
        Assert.Contains("text _txt: Privacy Policy", game.Show());
        game.Tap("ContactDialog(Clone)/_btnYes");
        // Single() also proves that the mail link is the only URL opened so far.
        Assert.StartsWith("mailto:support@app.example?subject=", Stubs.Engine.OpenedUrls.Single());
        // "%3A%20" is the URL-encoded ": ", so the encoded subject ends with the player's user
        // key.
        Assert.EndsWith("%3A%20" + CallerelManager.Instance.GetUserKey(), Stubs.Engine.OpenedUrls.Single());
        game.Tap("ButtonSite");
        game.Wait(0.5f);
        game.Tap("_btnOfficialSite");
        // Last() because the mail link is still recorded first.
        Assert.Equal("https://www.game-studio.example/app/", Stubs.Engine.OpenedUrls.Last());
        game.Tap("ButtonShare");
        // Polled because the share may be recorded after the tap returns.
        Assert.True(game.Until(() => Stubs.Plugins.Shares.Any(s => s.url == "http://app-site.example/share/" && s.imagePath.EndsWith("/app_share.png"))));
        game.Tap("ButtonBackTitle");
        game.Wait(0.5f);
        game.Tap("_btnCloseSingle");
        // The title counts as reached only once its start button exists again.
        Assert.True(game.Until(() => game.Scene == "TitleScene" && Player.Find("_btnTapToStart") != null), game.Show());
    }

    static void OpenTransfer(TestGame game, string choice)
    {
        // No button opens the dialog (the transfer buttons show "InheritanceWait"): made as its creator makes it.
        Object.Instantiate(InheritanceDialogCreator.CreateDialog(), Common.GetActiveSceneCanvas().transform);
        game.Wait(0.5f);
        // The choice tap selects the send or receive side of the freshly made dialog.
        game.Tap(choice);
    }

    static void Receive(TestGame game, string user, string code)
    {
        // Types the user ID and code, then waits a second after Receive for the server's reply.
        game.Do("type _inputFieldUserId " + user);
        game.Do("type _inputFieldPassword " + code);
        game.Tap("_btnReceive");
        game.Wait(1);
    }

    [Fact]
    public void TransferMovesTheSaveToAnotherDevice()
    {
        // Device A gets its own first name so its restored save can be recognised on device B.
        using var a = ToMyPage(null, "あきこ");
        string userA = CallerelManager.Instance.GetUserKey();
        OpenTransfer(a, "_btnChoiceSend");
        a.Do("type _inputField abcd");
        // "abcd" is refused with an alert, while "Abc123" is accepted below.
        a.Tap("_btnSend");
        Assert.NotNull(Player.Find("_txtSendAlert"));
        a.Do("type _inputField Abc123"); // half-width letters of either case and digits
        a.Tap("_btnSend");
        // The dialog then shows the code and A's user ID, which B must enter.
        Assert.True(a.Until(() => a.Show().Contains("text _txtClientPassword: Abc123")), a.Show());
        Assert.Contains("text _txtClientUserId: " + userA, a.Show());

        // Null directory and the same server: B is a new device with its own user key.
        using var b = ToMyPage(new TestGame(null, a.Server));
        string userB = CallerelManager.Instance.GetUserKey();
        OpenTransfer(b, "_btnChoiceReceive");
        // A wrong code shows the alert and leaves B's key unchanged.
        Receive(b, userA, "abc124");
        Assert.NotNull(Player.Find("_txtReceiveAlert"));
        Assert.Equal(userB, CallerelManager.Instance.GetUserKey());
        Receive(b, userA, "Abc123");
        Assert.True(b.Until(() => a.Server.GetHistory(userA).Any(h => h.StartsWith("transfer completed"))));
        Assert.Equal(userA, CallerelManager.Instance.GetUserKey());
        Assert.Equal("あきこ", SaveData.GetString("username_first_name", ""));
        // Exactly one save file exists, with a ".bk" copy beside it.
        Assert.True(File.Exists(Directory.GetFiles(Application.persistentDataPath, "*.savedata.json").Single() + ".bk"));
        b.Tap("InheritanceDialog(Clone)/_btnClose");
        Assert.True(b.Until(() => b.Show().Contains("ユーザーID:" + userA) && Player.Find("_btnTapToStart") != null), b.Show());

        // A reopened on its own directory ends with an empty key and name: the save has moved to
        // B.
        using var a2 = new TestGame(a.Dir, a.Server);
        Assert.True(a2.Until(() => CallerelManager.Instance.GetUserKey() == ""), a2.Show());
        Assert.Equal("", SaveData.GetString("username_first_name", ""));
    }

    [Fact]
    public void TransferRefusesABadIdAndTheSameUser()
    {
        using var game = ToMyPage();
        string user = CallerelManager.Instance.GetUserKey();
        OpenTransfer(game, "_btnChoiceSend");
        game.Do("type _inputField abc123");
        game.Tap("_btnSend");
        Assert.True(game.Until(() => game.Show().Contains("text _txtClientPassword: abc123")), game.Show());
        game.Tap("InheritanceDialog(Clone)/_btnClose");
        OpenTransfer(game, "_btnChoiceReceive");
        // "Ab-12" is refused on the device, so no request reaches the transfer endpoint.
        Receive(game, "Ab-12", "abc123");
        Assert.NotNull(Player.Find("_txtReceiveAlert"));
        Assert.Equal(0, game.Server.RequestCount("/callerel/EndPoint/inheritance"));
        // The player's own ID is refused with a same-user error and the Receive button goes away;
        // the name stays and no backup is written.
        Receive(game, user, "abc123");
        Assert.NotNull(Player.Find("_receiveErrorSameUser"));
        Assert.Null(Player.Find("_btnReceive"));
        Assert.Equal("はなこ", SaveData.GetString("username_first_name", ""));
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "*.bk"));
    }

    [Fact]
    public void AppCloseSchedulesTheReminderAndQuits()
    {
        using var game = ToMyPage();
        game.Tap("btnBack");
        Assert.True(game.Until(() => game.Scene == "HomeScene"));
        game.Wait(1);
        // Escape on home opens the close check; No closes it without quitting.
        game.Do("key escape");
        game.Wait(0.5f);
        game.Tap("AppCloseCheckDialog(Clone)/_btnNo");
        game.Wait(0.5f);
        Assert.Null(Player.Find("AppCloseCheckDialog(Clone)"));
        Assert.False(Stubs.Engine.QuitRequested);
        game.Do("key escape");
        game.Wait(0.5f);
        game.Tap("AppCloseCheckDialog(Clone)/_btnYes");
        Assert.True(Stubs.Engine.QuitRequested);
        // 24 × 3600 × 1000 = 86,400,000 ms, so the reminder with ID 400 is due one day after
        // quitting.
        Assert.Equal(24L * 3600 * 1000, Stubs.Plugins.Notifications.Single(n => n.id == 400).delayMs);
    }
}
