/*
 * Plays the hidden-object level through a PlayerSession and checks the text each Run returns,
 * where screen lines and log lines such as Track's "Track: name key=value" appear together. The
 * first case finds items until the search panel lists none and carries the win's coins to the map,
 * then quits from the pause screen in a second session. The second uses the fire ring and gets the
 * water ring through an ad the case makes ready.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The hidden-object level, started as the map starts it (portal 0-0 of a new player).
public class LevelTests
{
    // The ids that the search panel lists.
    internal static string[] ToFind(string screen) =>
        Regex.Matches(screen, @"ItemsPanel/ImagePanel/(\w+):").Select(m => m.Groups[1].Value).ToArray();

    [Fact]
    public void FindingEveryListedItemWinsTheLevelWhileWrongTapsAndThePauseHoldTapsBackAndQuitLeaves()
    {
        using (var player = new PlayerSession("game"))
        {
            // The pause screen is open before any tap, so the tap on the lamp below must be
            // ignored.
            var screen = player.Run("wait 2\nclick close\nclick PauseButton\nshow");
            Assert.Equal(new[] { "lamp", "key", "book", "cup" }, ToFind(screen));
            Assert.Contains("button Canvas/PauseScreen/ContinueButton", screen);
            Assert.DoesNotContain("trying to remove", player.Run("click Scene/lamp"));
            // log gathers the output of every later Run, so each find and the win event are
            // searched in one string.
            var log = player.Run("click ContinueButton\nwait 1");
            // The panel is re-read after each find because a new id may be listed; the loop ends
            // when none are left.
            for (int found = 0; ToFind(screen).Length > 0; found++)
            {
                Assert.True(found < 5, "the level does not end");
                var item = ToFind(screen)[0];
                if (found == 4) // the last one after too many wrong taps, which lock the picture for a while
                {
                    // Five touches at 540,1000 count as wrong taps and bring up the lock message.
                    Assert.Contains("Too many wrong taps", player.Run(string.Concat(Enumerable.Repeat("touch 540 1000\n", 5)) + "show"));
                    Assert.DoesNotContain("trying to remove", player.Run("click Scene/" + item));
                    // The wait lets the lock run out before the real tap below.
                    player.Run("wait 5");
                }
                log += player.Run("click Scene/" + item + "\nwait 1");
                Assert.Contains("trying to remove: " + item, log);
                Assert.DoesNotContain("ImagePanel/" + item + ":", screen = player.Run("click TutorialPopup/close\nshow"));
            }
            log += player.Run("wait 5\nshow");
            Assert.Contains("Track: win_portal portal=0-0", log);
            // The pattern only takes a count of 1 or more without a leading zero.
            var coins = Regex.Match(log, @"LevelEndScreen/coinsWonLine/coins: ([1-9]\d*)").Groups[1].Value;
            Assert.NotEmpty(coins);
            Assert.Contains("== scene map", player.Run("key escape\nwait 1\nclick next\nwait 1\nshow")); // next, even while the back key pauses
            // One finished level leaves getScenePlays(0, -1) at 1.
            Assert.Equal(1, player.CallStatic("Storage", "getScenePlays", 0, -1));
            // The trailing newline keeps a count of 12 from matching a bar showing 120.
            Assert.Contains("TopBar/coin_value: " + coins + "\n", player.Run("wait 2\nshow"));
        }
        using var again = new PlayerSession("game");
        Assert.Contains("button Canvas/PauseScreen/QuitButton", again.Run("wait 2\nclick close\nkey escape\nshow"));
        var left = again.Run("click QuitButton\nwait 1\nshow");
        Assert.Contains("Track: quit_portal portal=0-0", left);
        Assert.Contains("== scene map", left);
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
        // The water ring is never used, so no ring event names it.
        Assert.DoesNotContain("type=water", screen);
        Assert.DoesNotContain("ItemDetail/title", player.Run("click ItemDetail/close\nwait 1\nshow"));
        player.SetStatic("FGLEnhance", "StandInRewardedAdReady", true); // too few coins, but an ad buys it
        // With the ad ready, ShowRewardedAd grants its reward during the click, so the buy_item
        // event is already in this output.
        screen = player.Run("click ring_water\nwait 1\nclick ItemDetail/ad\nwait 2\nshow");
        Assert.Contains("Track: buy_item from=details, land=0, type=ring, item=ring_water", screen);
        Assert.DoesNotContain("Exception", screen);
    }
}
