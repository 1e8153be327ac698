using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests
{
    [Fact]
    public void FreshStartMakesAnAccountAcceptsTheTermsAndReachesHome()
    {
        using var game = new TestGame();
        Assert.True(game.Until(() => game.Server.UserKeys().Length == 1 && game.Show().Contains("ユーザーID:" + game.Server.UserKeys()[0])), game.Show());
        game.Tap("_btnTapToStart");
        game.Tap("_btnYes");
        Assert.True(game.Until(() => game.Scene == "HomeScene"), game.Show());
        Assert.Equal(1, SaveData.GetInt("PolicyAcceptKey", 0));
    }
}
