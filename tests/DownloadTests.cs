/*
 * Drives the data-pack download flow through a TestGame and checks the scene, the shown text,
 * CacheFileManager and the test server's request counts. Each test starts its own player at home
 * and reaches the download screen in one of two ways: from a character whose talk needs a pack, or
 * from the my-page download and cache-clear buttons. Pack files in the temporary cache path decide
 * what counts as already downloaded, so the helpers write and look those files up directly.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class DownloadTests
{
    // A player past the tutorials, with character 3 (whose talk needs pack 1) open, starts and reaches home.
    static TestGame StartAtHome()
    {
        var game = new TestGame();
        // The open flag is saved before the player is saved and the title is tapped, so it is
        // loaded at start and character 3's button leads to the pack check.
        SaveData.SetInt("gm_single_open_3", 1);
        TestGame.SavePlayerPastTheTutorials();
        game.Tap("_btnTapToStart");
        Assert.True(game.Until(() => game.Scene == "HomeScene" && MultiSceneManager.Instance.canSceneMove), game.Show());
        return game;
    }

    static string Cached(string file) => Path.Combine(Application.temporaryCachePath, file);
    /// <summary>
    /// Each file only gets the text x; the tests below depend on the files existing under these
    /// names.
    /// </summary>
    static void Cache(params string[] files) { foreach (var f in files) File.WriteAllText(Cached(f), "x"); }
    /// <summary>
    /// Sums the requests for both pack archives: 0 means nothing was fetched, 1 means exactly one
    /// archive was asked for.
    /// </summary>
    static int PackRequests(TestGame game) => game.Server.RequestCount("/packs/p1.zip") + game.Server.RequestCount("/packs/p2.zip");

    static void OpenMyPage(TestGame game, string button)
    {
        game.Tap("_btnMyPage");
        Assert.True(game.Until(() => game.Scene == "MyPageScene" && MultiSceneManager.Instance.canSceneMove), game.Show());
        game.Tap(button);
    }

    [Fact]
    public void TalkNeedingAMissingPackFetchesItAndOpensTheTalk()
    {
        using var game = StartAtHome();
        game.Tap("btnChara3");
        // The prompt shows about 1MB for the pack this talk needs and about 3MB for all packs
        // together.
        Assert.True(game.Until(() => game.Scene == "LoadingScene" && game.Show().Contains("_txtAmountData: 約1MB")), game.Show());
        Assert.Contains("_txtAllAmountData: 約3MB", game.Show());
        game.Tap("_btnYes");
        Assert.True(game.Until(() => game.Show().Contains("データダウンロードが完了しました")), game.Show());
        Assert.True(CacheFileManager.Instance.Exists(1));
        // Only pack 1 is fetched, and no p1 directory is left in the cache once the pack is
        // stored.
        Assert.False(CacheFileManager.Instance.Exists(2));
        Assert.False(Directory.Exists(Cached("p1")));
        game.Tap("_btnBackLoadingScene");
        Assert.True(game.Until(() => game.Scene == "TalkScene"), game.Show());
    }

    [Fact]
    public void DecliningFetchesNothingAndWithEverythingCachedThereIsNothingToFetch()
    {
        using var game = StartAtHome();
        game.Tap("btnChara3");
        game.Tap("_btnClose");
        Assert.True(game.Until(() => game.Scene == "MyPageScene" && MultiSceneManager.Instance.canSceneMove), game.Show());
        Assert.False(CacheFileManager.Instance.Exists(1));
        // With both pack files present, the download button reports everything as downloaded and
        // requests no archive.
        Cache("p1.bin", "p2.bin");
        game.Tap("ButtonDL");
        Assert.True(game.Until(() => game.Show().Contains("ダウンロード済みです")), game.Show());
        Assert.Equal(0, PackRequests(game));
    }

    [Fact]
    public void AFailedDownloadFetchesNothingAndBackGoesToTheTitle()
    {
        using var game = StartAtHome();
        game.Server.FailNext("p1.zip", 500);
        OpenMyPage(game, "ButtonDL");
        game.Tap("_btnYes");
        Assert.True(game.Until(() => CacheFileManager.Instance.GetStatus() == (int)CacheFileManager.Status.STATUS_NG), game.Show());
        // The extra second gives any retry or any request for p2 time to appear; the count must
        // stay at exactly one.
        game.Wait(1);
        Assert.Equal(1, PackRequests(game));
        Assert.False(CacheFileManager.Instance.Exists(1));
        Assert.Contains("ダウンロード失敗", game.Log);
        game.Tap("_btnBackLoadingScene");
        // Back after a failure returns to the title, where the tap-to-start button shows again.
        Assert.True(game.Until(() => Player.Find("_btnTapToStart") != null), game.Show());
    }

    [Fact]
    public void CacheClearDeletesThePacksAndDownloadAllBringsThemBack()
    {
        using var game = StartAtHome();
        // other.bin is there to check that cache clear removes only the pack files.
        Cache("p1.bin", "p2.bin", "other.bin");
        OpenMyPage(game, "_btnCacheClear");
        game.Tap("_btnDo");
        Assert.True(game.Until(() => game.Show().Contains("続けてデータダウンロードをしますか？")), game.Show());
        Assert.False(File.Exists(Cached("p1.bin")) || File.Exists(Cached("p2.bin")));
        Assert.True(File.Exists(Cached("other.bin")));
        game.Tap("_btnDo");
        Assert.True(game.Until(() => game.Scene == "LoadingScene" && game.Show().Contains("約3MB")), game.Show());
        game.Tap("_btnYes");
        Assert.True(game.Until(() => game.Show().Contains("データダウンロードが完了しました")), game.Show());
        Assert.True(CacheFileManager.Instance.Exists(1) && CacheFileManager.Instance.Exists(2));
        game.Tap("_btnBackLoadingScene");
        // The download was started from my page, so back returns there and not to a talk.
        Assert.True(game.Until(() => game.Scene == "MyPageScene"), game.Show());
    }
}
