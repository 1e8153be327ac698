/*
 * Runs the title scene: account creation on a fresh data folder, consent to the terms, a second
 * start that loads the account and its points, server errors that offer a retry, and a failed
 * grant resent at a later start. Restart reuses the same data folder and server, so the server's
 * accounts and request counts span every start within a test. Ready polls until the tap-to-start
 * button exists and is interactable.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests
{
    static bool Ready(TestGame game) => game.Until(() => Player.Find("_btnTapToStart") != null && Player.Find("_btnTapToStart").GetComponent<UnityEngine.UI.Button>().interactable);

    [Fact]
    public void FreshStartMakesAnAccountAcceptsTheTermsAndReachesHome()
    {
        using var game = new TestGame();
        // Exactly one account is created on the server, and its key is shown on the title and held
        // by CallerelManager.
        Assert.True(game.Until(() => game.Server.UserKeys().Length == 1 && game.Show().Contains("ユーザーID:" + game.Server.UserKeys()[0])), game.Show());
        Assert.Equal(game.Server.UserKeys()[0], CallerelManager.Instance.GetUserKey());
        game.StartAsNewPlayerAndReachHome();
        // Reaching home stores the terms consent as 1.
        Assert.Equal(1, SaveData.GetInt("PolicyAcceptKey", 0));
    }

    [Fact]
    public void DecliningTheTermsKeepsTheTitleAndStoresNothing()
    {
        using var game = new TestGame();
        Assert.True(Ready(game), game.Show());
        game.Tap("_btnAgreement");
        Assert.True(game.Until(() => game.Show().Contains("text _txtPolicy: Terms of Service")), game.Show());
        game.Tap("PolicyDialog(Clone)/_btnClose");
        game.Tap("_btnTapToStart");
        game.Wait(0.5f);
        Assert.Contains("利用規約への同意確認", game.Show());
        // Declining the terms keeps the title and leaves the consent key at 0.
        game.Tap("_btnNo");
        game.Wait(2);
        Assert.Equal("TitleScene", game.Scene);
        Assert.Null(Player.Find("FirstWakeupPolicyDialog(Clone)"));
        Assert.Equal(0, SaveData.GetInt("PolicyAcceptKey", 0));
        game.StartAsNewPlayerAndReachHome();
        // Once the terms are accepted, the next start goes home without showing the consent
        // dialog.
        using var again = game.Restart();
        Assert.True(Ready(again), again.Show());
        again.Tap("_btnTapToStart");
        Assert.Null(Player.Find("FirstWakeupPolicyDialog(Clone)"));
        Assert.True(again.Until(() => again.Scene == "HomeScene"), again.Show());
    }

    [Fact]
    public void SecondStartLoadsTheAccountInsteadOfMakingOne()
    {
        using var game = new TestGame();
        Assert.True(Ready(game), game.Show());
        string user = game.Server.UserKeys()[0];
        // Grants 3 paid and 7 free dia, to be read by the second start.
        game.Server.GrantPoints(user, "dia", 3, 7);
        using var again = game.Restart();
        Assert.True(Ready(again), again.Show());
        Assert.Single(game.Server.UserKeys());
        // Across both starts, only one point read reaches the server, and no second account is
        // made.
        Assert.Equal(1, game.Server.RequestCount("/callerel/Point/get_point"));
        Assert.Contains("ユーザーID:" + user, again.Show());
        Assert.Equal((3, 7), (CallerelManager.Instance.GetPaidPoint("dia"), CallerelManager.Instance.GetFreePoint("dia")));
    }

    [Fact]
    public void ServerErrorsAtTheTitleOfferARetry()
    {
        using var game = new TestGame();
        // Only the account creation request fails. Until the retry, there is no user key and no
        // start button.
        game.Server.FailNext("addClientUser", 503);
        Assert.True(game.Until(() => Player.Find("_btnRetry") != null), game.Show());
        Assert.Equal("", CallerelManager.Instance.GetUserKey());
        Assert.Null(Player.Find("_btnTapToStart"));
        game.Tap("_btnRetry");
        Assert.True(Ready(game), game.Show());
        Assert.Null(Player.Find("_btnRetry"));
        // The start's logo overlay is lifted after the retry, as after a first request that works.
        Assert.True(game.Until(() => !Player.Find("_canvasGroupLogoWarning").GetComponent<CanvasGroup>().blocksRaycasts), game.Show());
        Assert.Single(game.Server.UserKeys());

        // The point read fails at the next start and shows its error code. Confirming the dialog
        // still reaches a ready title on the same account.
        game.Server.RefuseNext("get_point", 500);
        using var again = game.Restart();
        Assert.True(again.Until(() => again.Show().Contains("エラーコード : 500")), again.Show());
        Assert.Null(Player.Find("_btnTapToStart"));
        again.Tap("CallerelErrorDialog(Clone)/_btnYes");
        Assert.True(Ready(again), again.Show());
        Assert.Single(game.Server.UserKeys());
    }

    [Fact]
    public void UnfinishedGrantIsResentAtTheTitleOnce()
    {
        using var game = new TestGame();
        Assert.True(Ready(game), game.Show());
        string user = game.Server.UserKeys()[0];
        game.Server.FailNext("add_point", 500);
        // This grant is refused by the server. It stays in 2gudm_list and the server balance stays
        // at (0, 0).
        CallerelManager.Instance.AddPoint(null, false, "dia", 0, "", "20240101120000", "", 0f, "", 5, 2, 0);
        Assert.True(game.Until(() => game.Show().Contains("エラーコード : -1")), game.Show());
        Assert.Equal((0, 0), game.Server.GetBalance(user, "dia"));
        Assert.Single(PlayerPrefsUtility.LoadList<string>("2gudm_list"));

        using var again = game.Restart();
        // The next start resends the grant, and the free dia goes from 0 to 5. It then empties the
        // list and removes the compen key built from the timestamp argument.
        Assert.True(again.Until(() => again.Show().Contains("0 → 5")), again.Show());
        Assert.Equal((0, 5), game.Server.GetBalance(user, "dia"));
        Assert.Empty(PlayerPrefsUtility.LoadList<string>("2gudm_list"));
        Assert.False(PlayerPrefs.HasKey("2gudm_20240101120000compen"));

        using var third = game.Restart();
        Assert.True(Ready(third), third.Show());
        // Two add_point requests in total, the failed one and its resend, so the third start sends
        // nothing and shows no grant.
        Assert.Equal(2, game.Server.RequestCount("/callerel/Point/add_point"));
        Assert.DoesNotContain("→", third.Show());
    }
}
