using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Jobs 6, 7 and 20 in the hidden-object level, started as the map starts it (portal 0-0 of a new player).
public class LevelTests
{
    // The ids that the search panel lists.
    internal static string[] ToFind(string screen) =>
        Regex.Matches(screen, @"ItemsPanel/ImagePanel/(\w+):").Select(m => m.Groups[1].Value).ToArray();

    [Fact]
    public void FindingEveryListedItemWinsTheLevelAndGoesBackToTheMap()
    {
        using var player = new PlayerSession("game");
        var screen = player.Run("wait 2\nclick close\nshow");
        Assert.Equal(new[] { "lamp", "key", "book", "cup" }, ToFind(screen));
        var log = "";
        for (int found = 0; ToFind(screen).Length > 0; found++)
        {
            Assert.True(found < 5, "the level does not end");
            var item = ToFind(screen)[0];
            log += player.Run("click Scene/" + item + "\nwait 1");
            Assert.Contains("trying to remove: " + item, log);
            Assert.DoesNotContain("ImagePanel/" + item + ":", screen = player.Run("click TutorialPopup/close\nshow"));
        }
        log += player.Run("wait 5\nshow");
        Assert.Contains("Track: win_portal portal=0-0", log);
        Assert.Matches(@"LevelEndScreen/coinsWonLine/coins: [1-9]", log);
        Assert.Contains("== scene map", player.Run("key escape\nwait 1\nclick next\nwait 1\nshow")); // next, even while the back key pauses
        Assert.Equal(1, player.CallStatic("Storage", "getScenePlays", 0, -1));
        Assert.Contains("TopBar/coin_value: 10", player.Run("wait 2\nshow"));
    }

    [Fact]
    public void APortalPlayedOftenAsksForShadows()
    {
        var data = System.IO.Directory.CreateTempSubdirectory("player").FullName;
        PlayerSession.SetPrefs(data, ("scenePlays", "4" + string.Concat(Enumerable.Repeat(",0", 19))));
        using var player = new PlayerSession("game", data);
        Assert.NotEmpty(ToFind(player.Run("wait 2\nclick close\nshow")));
        Assert.Contains("searchmode=shadows", player.Run("click PauseButton\nclick QuitButton\nwait 1"));
    }

    [Fact]
    public void WrongTapsLockThePictureForAWhile()
    {
        using var player = new PlayerSession("game");
        var screen = player.Run("wait 2\nclick close\n" + string.Concat(Enumerable.Repeat("touch 540 1000\n", 5)) + "show");
        Assert.Contains("TutorialPopupSmall/text: Too many wrong taps", screen);
        Assert.DoesNotContain("trying to remove", player.Run("click Scene/lamp"));
        Assert.Contains("trying to remove: lamp", player.Run("wait 5\nclick Scene/lamp"));
    }

    [Fact]
    public void PauseStopsTapsUntilContinueAndTheBackKeyOrQuitLeaveTheLevel()
    {
        using var player = new PlayerSession("game");
        var screen = player.Run("wait 2\nclick close\nclick PauseButton\nshow");
        Assert.Contains("button Canvas/PauseScreen/ContinueButton", screen);
        Assert.DoesNotContain("trying to remove", player.Run("click Scene/lamp"));
        Assert.Contains("trying to remove: lamp", player.Run("click ContinueButton\nwait 1\nclick Scene/lamp\nwait 1"));
        Assert.Contains("button Canvas/PauseScreen/QuitButton", player.Run("key escape\nshow"));
        var log = player.Run("click QuitButton\nwait 1\nshow");
        Assert.Contains("Track: quit_portal portal=0-0", log);
        Assert.Contains("== scene map", log);
    }

    [Fact]
    public void RingsAreUsedWhileOwnedAndShowTheirDetailWhenNot()
    {
        using var player = new PlayerSession("game");
        var screen = player.Run("wait 2\nclick close\nclick ring_fire\nwait 1\nshow");
        Assert.Contains("Track: ring portal=0-0, type=fire", screen);
        Assert.Contains("ring_fire/label: 3", screen);
        screen = player.Run("click ring_water\nshow");
        Assert.Contains("ItemDetail/title: Ring of Water", screen);
        Assert.DoesNotContain("ItemDetail/find", screen);
        Assert.DoesNotContain("type=water", screen);
        Assert.DoesNotContain("ItemDetail/title", player.Run("click ItemDetail/close\nwait 1\nshow"));
    }
}
