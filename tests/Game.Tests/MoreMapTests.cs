/*
 * Each test starts the game in its own PlayerSession and plays it through text commands: wait,
 * click, touch, key and show. It then asserts on what the session printed, such as the screen
 * dump, the Track events and the Debug log, and reads Storage or other statics by reflection. Most
 * tests first build a data folder with Play.Welcomed, which plays the first session and then saves
 * chosen prefs, so the session under test is a later start. That later start begins with Play.D to
 * collect the daily reward. Each session is disposed at the end of its test, which unloads its
 * copy of the game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The map's other screens and services, played from the map as a player plays them.
public class MoreMapTests
{
    [Fact]
    public void AMissionTakesItsItemAndGivesItsReward()
    {
        // With 500 coins the lantern can be bought from its detail screen instead of being found
        // in a level.
        using var p = new PlayerSession("map", Play.Welcomed(("unlockedScenes", "1"), ("coins", 500)));
        // The first queue item opens this mission's popup, and its title shows in the dump.
        Assert.Contains("missionTitle: The Lost Lantern", p.Run(Play.D + "\nwait 2\nclick MissionQueueItem(Clone)\nwait 1.5\nshow"));
        // Buying the item puts it in the inventory, so the mission's next button reads Give
        // instead of going to a level.
        var screen = p.Run("click TapToContinue\nwait 1.5\nclick MissionPopup/bottom/details\nwait 1\nclick ItemDetail/buy\nwait 2\nshow");
        Assert.Contains("MissionPopup/bottom/next/Label: Give", screen);
        // The first next gives the item and the second completes the mission; the tracked step
        // reports 1 found of 1 item.
        screen = p.Run("click MissionPopup/bottom/next\nwait 2\nclick MissionPopup/bottom/next\nwait 2\nshow");
        Assert.Contains("Track: mission_step portal=0-1, title=The Lost Lantern, total_items=1, items_found=1", screen);
        Assert.Contains("RewardScreen/caption: Quest complete!", screen);
        // A completed mission leaves the map's queue once its reward screen is closed.
        Assert.DoesNotContain("MissionQueueItem", p.Run("click CloseButton\nwait 2\nshow"));
        // The mission's reward is now in the inventory, and the item it asked for was used up.
        Assert.True((bool)p.CallStatic("Storage", "HasInventoryItem", "potion_luck", false));
        Assert.False((bool)p.CallStatic("Storage", "HasInventoryItem", "lantern", true));
    }

    [Fact]
    public void TheDailyQuestsLevelLeadsToTheTreasureChestWhichGivesEachOfItsRewards()
    {
        // Saved progress 2 for the daily quest; the second queue item is that quest.
        using var p = new PlayerSession("map", Play.Welcomed(("unlockedScenes", "10"), ("dailyquestprogress", 2)));
        var screen = p.Run(Play.D + "\nwait 2\nclick MissionQueueItem(Clone) 2\nwait 1.5\nclick MissionPopup/bottom/next\nwait 2\nclick close\nshow");
        // Each round clicks under Scene/ the first name ToFind gives for the current dump, until
        // it gives none; the limit of 8 rounds fails the test instead of looping forever.
        for (int found = 0; LevelTests.ToFind(screen).Length > 0; found++)
        {
            Assert.True(found < 8, "the quest level does not end");
            screen = p.Run("click Scene/" + LevelTests.ToFind(screen)[0] + "\nwait 1\nclick TutorialPopup/close\nshow");
        }
        // The wait lets the level end, and next leads back to the quest popup, which then offers
        // the chest.
        screen = p.Run("wait 5\nclick next\nwait 3\nclick MissionPopup/bottom/next\nwait 2\nshow");
        Assert.Contains("TreasureChest/Description: Tap to open the chest", screen);
        // Collects the names printed on the Reward1, Reward2, … lines of the chest; the test
        // expects exactly three.
        var rewards = Regex.Matches(screen, @"TreasureChest/Reward\d: (\w+)").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(3, rewards.Length);
        dynamic chest = ((dynamic)p.GetStatic("SceneController", "Inst")).TreasureChestPopup.transform;
        // Joins the lid angle, the lock position and the first reward's position and scale into
        // one string, so two poses of the chest can be compared as text.
        string Closed() => "" + chest.Find("ChestLid").localEulerAngles + chest.Find("Lock").localPosition + chest.Find("Reward1").localPosition + chest.Find("Reward1").localScale;
        var closed = Closed();
        // Baseline coins; each gold reward adds the amount printed on its label.
        int coins = Play.Get<int>(p, "Coins");
        // The first tap on the middle of the screen opens the chest and the second brings up the
        // reward screens.
        screen = p.Run("touch 540 960\nwait 3\ntouch 540 960\nwait 2\nshow");
        foreach (var reward in rewards)
        {
            Assert.Contains("RewardScreen/Slots/Reward/Item: " + reward, screen);
            // Only a gold reward changes the coins, by the number parsed from the "N Coins" label
            // of the screen now shown.
            coins += reward == "gold" ? int.Parse(Regex.Match(screen, @"Reward/label: (\d+) Coins").Groups[1].Value) : 0;
            // Closing one reward screen shows the next, and after the last none is left.
            screen = p.Run("click CloseButton\nwait 2\nshow");
        }
        Assert.DoesNotContain("RewardScreen", screen);
        // The daily quest's icon is gone from the map once its chest is emptied.
        Assert.DoesNotContain("image: daily_quest", screen);
        Assert.DoesNotContain("Exception", p.GetStatic("UnityEngine.Debug", "output").ToString());
        Assert.Equal(coins, Play.Get<int>(p, "Coins"));
        Assert.Contains("LevelStartScreen/header: Portal 1", p.Run("click map/portal(Clone) 1\nwait 1\nshow")); // the map answers again
        // Opening another chest through ProcessReward and waiting a second must show the same pose
        // as the first chest had before it was opened.
        p.CallStatic("SceneController", "ProcessReward", null, "item:treasure_chest"); // another chest is closed again
        p.Run("wait 1");
        Assert.Equal(closed, Closed());
    }

    [Fact]
    public void FionaPointsToThePortalWithTheRuneStone()
    {
        using var p = new PlayerSession();
        // The first session: after the welcome, FionaPopup names the portal that holds the rune
        // stone, and its next button opens that portal's start screen.
        Assert.Contains("FionaPopup/text: A rune stone is waiting in this portal.", p.Run(Play.W + "\nclick Fiona\nwait 1\nshow"));
        Assert.Contains("LevelStartScreen/header: Portal 1", p.Run("click FionaPopup/next\nwait 2\nshow"));
    }

    [Fact]
    public void TheCoinGlobeFillsWithTimeAndEmptiesIntoTheCoins()
    {
        // The globe was started 30 minutes ago; ten unlocked scenes and their plays set its
        // capacity.
        using var p = new PlayerSession("map", Play.Welcomed(("unlockedScenes", "10"), ("scenePlays", "10"), ("coinGlobeStart", Play.MinutesAgo(30))));
        Assert.Contains("CoinGlobe/CoinCounter: 30 / 101", p.Run(Play.D + "\nclick CoinGlobeButton\nwait 1\nshow")); // a star in portal 0-0 holds a coin more
        // Collecting empties the whole globe into the coins, and the Track event reports the 30
        // coins.
        var screen = p.Run("click CoinGlobe/CollectButton\nwait 5\nshow");
        Assert.Contains("Track: coinglobe_emptied coins=30", screen);
        Assert.Contains("CoinGlobe/CoinCounter: 0 / 101", screen);
        // 180 is the coins the welcome and daily rewards left, plus the 30 from the globe.
        Assert.Equal(180, Play.Get<int>(p, "Coins"));
    }

    [Fact]
    public void TheLandGemOpensTheNextLandWhichThePlayerEnters()
    {
        var data = Play.Welcomed(("playerinventory", "crown\nscepter\nsignet\namulet"), ("unlockedScenes", "10"), ("coins", 500));
        // Copies the update's files into the data folder, so the game finds the next land's
        // content at start.
        Play.AddUpdate1(data);
        using var p = new PlayerSession("map", data);
        // Before the gem is found, the enter-land button refuses the click and the player stays in
        // land 0.
        Assert.Contains("EnterLandButton is not enabled", p.Run(Play.D + "\nwait 2\nclick EnterLandButton\nwait 1"));
        Assert.Equal(0, Play.Get<int>(p, "CurrentLand"));
        // Clicking the gem shows a grey portal and the tutorial that explains it.
        var screen = p.Run("click gem\nwait 1\nshow");
        Assert.Contains("sprite map/path_1/portal(Clone): portal_grey", screen);
        Assert.Contains("TutorialPopupSmall/text: Find this land's gem to open the next land.", screen);
        // The bought tiara joins the four items saved in the inventory, and what that earns is the
        // gem that opens land 1.
        screen = p.Run("click CollectionButton\nwait 1\nclick TutorialPopup/close\nclick tiara\nwait 1\nclick ItemDetail/buy\nwait 5\nclick CloseButton\nwait 2\nshow");
        Assert.Contains("The gem opens a new land!", screen);
        Assert.Equal(1, Play.Get<int>(p, "UnlockedLands"));
        Assert.Contains("button Canvas/EnterLandButton", p.Run("click TutorialPopup/close\nwait 3\nshow"));
        // Entering the land runs an item integrity check for land 1, seen in its Track event.
        Assert.Contains("Track: integrity_check land=1", p.Run("click EnterLandButton\nwait 3"));
        Assert.Equal(1, Play.Get<int>(p, "CurrentLand"));
    }

    [Fact]
    public void EnergyComesBackWithTimeAndANotificationTellsWhenItIsFull()
    {
        // Energy 50, last updated 10 minutes ago: the first frame adds 10, giving 60.
        using var p = new PlayerSession("map", Play.Welcomed(("energy", 50), ("lastEnergyUpdate", Play.MinutesAgo(10))));
        Assert.Contains("energy_value: 60<", p.Run("wait 1\nshow"));
        dynamic service = p.GetStatic("VoxelBusters.NativePlugins.NPBinding", "NotificationService");
        // Single fails if no notification about full energy is scheduled, or if more than one is.
        var full = ((IEnumerable<dynamic>)service.ScheduledNotifications).Single(n => n.Notification.AlertBody.StartsWith("Your energy is full"));
        Assert.InRange((full.Notification.FireDate - DateTime.Now).TotalMinutes, 41, 42.1); // 40 energy at one a minute, and 2 minutes' margin
    }

    [Fact]
    public void SettingsChangeVolumesMuteAndNotificationsTheRateBoxOpensTheStoreAndResetStartsAgain()
    {
        using var p = new PlayerSession("map", Play.Welcomed());
        // A single step down from full music volume gives 90%.
        var screen = p.Run(Play.D + "\nclick SettingsButton\nwait 1\nclick MusicVolumeDown\nclick NotificationsToggle\nclick MuteButton\nclick RestorePurchases\nwait 1\nshow");
        Assert.Contains("musicVolumeLabel: 90%", screen);
        Assert.DoesNotContain("notificationsOn", screen);
        // The notifications toggle turns the saved flag off and removes its label from the dump.
        Assert.False(Play.Get<bool>(p, "_notificationsEnabled"));
        Assert.True((bool)p.CallStatic("SoundController", "isGroupMuted", "music"));
        // Restoring purchases fails here, since the platform has no store.
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform", screen);
        p.SetStatic("UnityEngine.Time", "unscaledTime", 1300f); // the session has lasted the 20 minutes the rate box waits for
        // Buying an item after the 20 minutes brings up the rate box, and its Rate button prints
        // the store link it opens.
        screen = p.Run("click SettingsScreen/close\nwait 1\nclick CollectionButton\nwait 1\nclick TutorialPopup/close\nclick teapot\nwait 1\nclick ItemDetail/buy\nwait 3\nclick RateBox/Rate\nwait 1");
        Assert.Contains("OpenURL: market://details?id=com.gamestudio.uhog.hidden.objects.mysticlands", screen);
        // Reset brings back the welcome mission, refills the portals and sets the coins to 0.
        screen = p.Run("click SettingsButton\nwait 1\nclick ResetButton\nwait 3\nshow");
        Assert.Contains("missionTitle: Welcome to Eldalia", screen);
        Assert.Contains("total_missing_items=0", screen); // the portals are filled again
        Assert.Equal(0, Play.Get<int>(p, "Coins"));
    }

    [Fact]
    public void TheSecretTapCodeOpensTheDeveloperConsoleWhichReportsMissingFilesAndUnlocksPortals()
    {
        var data = Play.Welcomed();
        Play.AddUpdate1(data);
        // One land-1 background is deleted, so the developer console has exactly one missing file
        // to report.
        File.Delete(Path.Combine(data, "land1", "bg5.jpg"));
        using var p = new PlayerSession("map", data);
        // The tap code alone opens the developer console.
        var screen = p.Run(Play.D + "\n" + Play.SecretCode + "\nshow");
        Assert.Contains("Track: dev_menu_open", screen);
        Assert.Contains("DeveloperConsole(Clone)/MissingFiles: Missing Data Files: 1", screen);
        // RemoveAds and PlayThisLand both mark the session as using cheats.
        Assert.Contains("DeveloperConsole(Clone)/Notification: Cheats used", p.Run("click RemoveAds\nclick PlayThisLand\nshow"));
        screen = p.Run("click DeveloperConsole(Clone)/Close\nwait 2\nclick TutorialPopup/close\nwait 2\nshow");
        // PlayThisLand leaves all 20 portals of the map open.
        Assert.Equal(20, Regex.Matches(screen, @"sprite map/portal\(Clone\): portal_open").Count);
        Assert.DoesNotContain("Exception", p.GetStatic("UnityEngine.Debug", "output").ToString());
        // After RemoveAds, the shop's coins tab no longer offers the No Ads item.
        Assert.DoesNotContain("No Ads", p.Run("click ShopButton\nwait 1\nclick CoinsTab\nwait 1\nshow"));
    }

    [Fact]
    public void TheBackKeyClosesTheOpenScreenThenPutsTheGameInTheBackground()
    {
        using var p = new PlayerSession();
        // The first escape closes the open settings screen.
        Assert.DoesNotContain("SettingsScreen", p.Run(Play.W + "\nclick SettingsButton\nwait 1\nkey escape\nwait 1\nshow"));
        // With no screen open, escape moves the app's task to the background, which shows as a
        // printed Android call.
        Assert.Contains("Android: com.unity3d.player.UnityPlayer.currentActivity.moveTaskToBack", p.Run("key escape\nwait 1"));
    }

    [Fact]
    public void AnExceptionInTheGameIsSentAsATrackedEvent()
    {
        // A fresh folder with no first session; the unreadable date is the only saved value.
        var data = Directory.CreateTempSubdirectory("player").FullName;
        PlayerSession.SetPrefs(data, ("lastEnergyUpdate", "not a date")); // a saved value the game fails to read at start
        using var p = new PlayerSession("map", data);
        p.Run("wait 1");
        var log = p.GetStatic("UnityEngine.Debug", "output").ToString(); // all the session printed, from its start
        // The tracked event names a TypeInitializationException of Storage, and its stack trace
        // starts in Storage.
        Assert.Matches(@"Track: exception logString=TypeInitializationException: .*'Storage'.*, stackTrace=Storage\.", log);
        Assert.Contains("\nMapController.Update () in", log); // that one is logged, and left out of the tracking
        Assert.DoesNotContain("stackTrace=MapController.Update", log);
    }
}
