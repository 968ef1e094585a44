using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The map, played as a player plays: start at the map, click, touch, wait, read the screen.
public class MapTests
{
    [Fact]
    public void MapStartShowsPortalsTopBarAndMissionQueueAndPutsALostItemBackInAPortal()
    {
        string data;
        // The first session's data folder is kept in data so the second session restarts on the
        // same saved state.
        using (var first = new PlayerSession())
        {
            var screen = first.Show();
            Assert.Contains("TopBar/coin_value: 0", screen);
            Assert.Contains("TopBar/energy_value: 100", screen);
            // One open portal plus 19 locked ones gives the 20 portals checked below.
            Assert.Equal(1, Play.Count(screen, "map/portal(Clone): portal_open_glow"));
            Assert.Equal(19, Play.Count(screen, "map/portal(Clone): portal_locked"));
            Assert.Contains("button Canvas/MissionQueue/MissionQueueItem(Clone)", screen);
            screen = first.Run("wait 2\nshow");
            Assert.Contains("LandName/label: Eldalia Village", screen);
            Assert.Contains("missionTitle: Welcome to Eldalia", screen);
            // The text in UnityEngine.Debug's output static must hold no missing-translation
            // message for land 0's effect.
            Assert.DoesNotContain("Missing translation: land_0_effect", first.GetStatic("UnityEngine.Debug", "output").ToString());
            // Each of the 20 portals, queried with -1 as the second argument, holds something at
            // the start.
            Assert.All(Enumerable.Range(0, 20), p => Assert.False((bool)first.CallStatic("Storage", "IsPortalEmpty", p, -1)));
            first.Run(Play.W);
            data = first.DataDir;
        }
        // The teapot is lost from its portal: the integrity check at the next start puts it back in the open portal.
        PlayerSession.SetPrefs(data, ("portalrewards0", Play.Pref(data, "portalrewards0").Replace("item:teapot", "item:energy_50")));
        Play.AddUpdate1(data); // a second land gives the map room to pan
        using var again = new PlayerSession("map", data);
        // A drag takes portal 1 under the bottom bar, out of a click's reach, and a drag back brings it into view.
        Assert.DoesNotContain("LevelStartScreen/header", again.Run(Play.D + "\ndrag 540 900 540 880\nwait 1\nclick map/portal(Clone) 1\nwait 1\nshow"));
        // The teapot shown among portal 1's rewards proves the start-up check restored it.
        Assert.Contains("Reward(Clone)/label: Teapot", again.Run("drag 540 880 540 900\nwait 1\nclick map/portal(Clone) 1\nwait 1\nshow"));
    }

    [Fact]
    public void DailyRewardIsCollectedOncePerDayAndTheStreakGrowsOnTheNextDay()
    {
        var data = Play.Welcomed();
        using (var closed = new PlayerSession("map", data)) // closed without collecting: the reward waits
            Assert.Contains("DailyReward/Content/Day1/Reward/label: 50 Coins", closed.Run("wait 1.5\nshow"));
        using (var day1 = new PlayerSession("map", data))
        {
            var screen = day1.Run("wait 1.5\nshow");
            Assert.Contains("DailyReward/Content/Day1/Reward/label: 50 Coins", screen);
            screen = day1.Run("click CollectButton\nwait 2\nshow");
            Assert.Contains("Track: collect_daily_reward day=1", screen);
            // 150 is the Day1 reward of 50 on top of the folder's earlier 100 coins.
            Assert.Contains("TopBar/coin_value: 150", screen);
        }
        using (var sameDay = new PlayerSession("map", data))
            Assert.DoesNotContain("DailyReward", sameDay.Run("wait 1.5\nshow"));
        // LastPlayDate is stored as DateTime.ToBinary text; one day back makes the next start
        // count as the following day.
        PlayerSession.SetPrefs(data, ("LastPlayDate", DateTime.Now.AddDays(-1).ToBinary().ToString()));
        using var day2 = new PlayerSession("map", data);
        // Day1 now shows as done, and collecting reports day=2.
        Assert.Contains("Day1/done: done", day2.Run("wait 1.5\nshow"));
        Assert.Contains("Track: collect_daily_reward day=2", day2.Run("click CollectButton\nwait 1"));
    }

    [Fact]
    public void PortalsOpenTheLevelStartScreenThatSpendsEnergyWhileLockedAndEmptyPortalsSayWhy()
    {
        var data = Play.Welcomed(("unlockedScenes", "2"));
        // an update's catalogue has no Ring of Earth, which portal 1 still holds
        File.WriteAllLines(Path.Combine(data, "ItemsAndCollections.xml"), File.ReadLines(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "ItemsAndCollections.xml")).Where(line => !line.Contains("\"ring_earth\"")));
        // Rewards are joined by "*", so the ring is put in front of the string Play.MovedRewards
        // returns.
        PlayerSession.SetPrefs(data, ("portalrewards0", "item:ring_earth*" + Play.MovedRewards(data, 1, 2)));
        using var player = new PlayerSession("map", data);
        var screen = player.Run(Play.D + "\nclick map/portal(Clone) 4\nwait 0.5\nshow");
        Assert.Contains("TutorialPopupSmall/text: This portal is locked. Find a rune stone to open it.", screen);
        Assert.Contains("map/portal(Clone): portal_empty", screen);
        // The wait lets the small popup close before portal 2 is clicked.
        screen = player.Run("wait 3\nclick map/portal(Clone) 2\nwait 1\nshow");
        Assert.Contains("portal_is_empty: This portal is empty, but you can still play it for coins.", screen);
        Assert.Contains("button Canvas/LevelStartScreen/playAnywayButton", screen);
        screen = player.Run("click backButton\nwait 1\nclick map/portal(Clone) 1\nwait 1\nshow");
        // Opening a portal whose rewards name an item the catalogue lacks must not throw.
        Assert.DoesNotContain("Exception", screen);
        Assert.Contains("LevelStartScreen/header: Portal 1", screen);
        Assert.Contains("Reward(Clone)/label: Rune Stone", screen);
        Assert.Contains("Reward(Clone)/label: Teapot", screen);
        Assert.Contains("== scene game", player.Run("click startButton\nwait 1\nshow"));
        // The start button spends energy, so Storage.Energy reads 90 once the game scene is
        // loaded.
        Assert.Equal(90, player.GetStatic("Storage", "Energy"));
    }

    [Fact]
    public void ShortEnergyOpensTheEnergyScreenWhereAnEnergyItemOrAnAdRechargesIt()
    {
        // 5 energy is too little to start, so clicking portal 1 opens the energy screen instead.
        var data = Play.Welcomed(("energy", 5));
        using var player = new PlayerSession("map", data);
        var screen = player.Run(Play.D + "\nclick map/portal(Clone) 1\nwait 1\nclick TutorialPopup/close\nshow");
        // No ad is ready yet, so quick charge is offered as unavailable.
        Assert.Contains("EnergyScreen/QuickChargeAvailable: No quick charge available right now.", screen);
        screen = player.Run("click Entry1/buyButton\nwait 1\nclick Entry1/useButton\nwait 2\nshow");
        // Buying and using Entry1 gives 5 + 50 = 55.
        Assert.Contains("TopBar/energy_value: 55", screen);
        Assert.Contains("LevelStartScreen/header: Portal 1", screen);
        player.Run("click backButton\nwait 1");
        // Energy is put back to 5 so the ad's charge shows as the same 5 to 55.
        player.SetStatic("Storage", "Energy", 5);
        player.SetStatic("FGLEnhance", "StandInRewardedAdReady", true);
        // The ad grants at once, so the quick charge applies within the wait and the start screen
        // of portal 1 follows.
        screen = player.Run("click map/portal(Clone) 1\nwait 1\nclick QuickChargeButton\nwait 2\nshow");
        Assert.Contains("Track: watched_rewarded_ad from=energy_screen", screen);
        Assert.Contains("TopBar/energy_value: 55", screen);
        Assert.Contains("LevelStartScreen/header: Portal 1", screen);
    }

    [Fact]
    public void AWonLevelGivesAPortalRewardOnTheSlotScreenAndAnAdRollsAgain()
    {
        // Portal 1 holds a rune (never the first win's reward) and six rewards of 25 coins (no consolation coins are added to six); its own rewards wait in portal 2.
        var data = Play.Welcomed();
        // Enumerable.Repeat builds six "*coins:25" parts that follow the rune in the third
        // argument.
        PlayerSession.SetPrefs(data, ("portalrewards0", Play.MovedRewards(data, 0, 1, "item:rune_stone" + string.Concat(Enumerable.Repeat("*coins:25", 6)))));
        using var player = new PlayerSession("map", data);
        // Made ready early so that the BonusButton's ad grants its reward at once.
        player.SetStatic("FGLEnhance", "StandInRewardedAdReady", true);
        // The level is won by tapping its five items, closing the popup after each, and waiting
        // for the end screen.
        player.Run(Play.D + "\nclick map/portal(Clone) 1\nwait 1\nclick startButton\nwait 2\nclick close\n"
            + string.Concat(new[] { "lamp", "key", "book", "cup", "hat" }.Select(item => "click Scene/" + item + "\nwait 1\nclick TutorialPopup/close\n")) + "wait 5");
        var random = new Random(1);
        // A Random seeded with 1 replaces the game's rng, so the rolls that follow come from a
        // fixed sequence.
        player.SetStatic("UnityEngine.Random", "rng", random);
        player.Run("click next\nwait 0.1"); // back on the map, the open portal rolls for gold on the game's one random sequence
        // The same instance must still be in place after the roll, so later draws keep following
        // seed 1.
        Assert.Same(random, player.GetStatic("UnityEngine.Random", "rng"));
        var screen = player.Run("wait 1\nclick TutorialPopup/close\nwait 6\nshow");
        Assert.Contains("RewardScreen/caption: Level complete!", screen);
        Assert.Contains("RewardScreen/Slots/Reward/label: 25 Coins", screen);
        var coins = (int)player.GetStatic("Storage", "Coins");
        screen = player.Run("click BonusButton\nwait 7\nshow");
        Assert.Contains("Track: watched_rewarded_ad from=reward_screen", screen);
        Assert.Contains("RewardScreen/Slots/Reward/label: 25 Coins", screen);
        // The bonus can be taken once; after the ad its button is gone.
        Assert.DoesNotContain("button Canvas/RewardScreen/BonusButton", screen);
        player.Run("click CloseButton\nwait 3");
        // coins was read before closing, and the close credits both 25-coin slots, the first and
        // the ad's reroll: coins + 50.
        Assert.Equal(coins + 50, player.GetStatic("Storage", "Coins"));
    }

    [Fact]
    public void TheCollectionScreenShowsWhatIsFoundAndFindsOrBuysAnItemFromItsDetail()
    {
        using var player = new PlayerSession("map", Play.Welcomed());
        var screen = player.Run(Play.D + "\nclick CollectionButton\nwait 1\nclick TutorialPopup/close\nshow");
        // A found item shows its own sprite, an unfound one shows question_mark.
        Assert.Contains("New Game Object/teapot/Item: teapot", screen);
        Assert.Contains("New Game Object/spoon/Item: question_mark", screen);
        screen = player.Run("click teapot\nwait 1\nshow");
        Assert.Contains("ItemDetail/title: Teapot", screen);
        Assert.Contains("ItemDetail/buy/Label: Buy", screen);
        // Find leads to the start screen of the portal holding the teapot.
        Assert.Contains("LevelStartScreen/header: Portal 1", player.Run("click ItemDetail/find\nwait 2\nshow"));
        // Back on the map, the same item is bought instead of found.
        screen = player.Run("click backButton\nwait 1\nclick CollectionButton\nwait 1\nclick teapot\nwait 1\nclick ItemDetail/buy\nwait 3\nshow");
        Assert.Contains("Track: buy_item from=details, land=0, type=collectable, item=teapot", screen);
        Assert.Contains("TopBar/coin_value: 50", screen);
        Assert.Contains("AddItemBar/Collection/New Game Object/teapot/label: Teapot", screen);
        // The bought teapot is in the inventory, checked with false as the second argument.
        Assert.True((bool)player.CallStatic("Storage", "HasInventoryItem", "teapot", false));
    }

    [Fact]
    public void TheShopSellsForCoinsRealMoneyOrAnAdAndItsItemsAreUsed()
    {
        using var player = new PlayerSession("map", Play.Welcomed(("coins", 220), ("energy", 40)));
        var screen = player.Run(Play.D + "\nclick ShopButton\nwait 1\nclick TutorialPopup/close\nshow");
        Assert.Contains("Shop/Store/Description: Energy spells and potions", screen);
        // energy_50 costs 50 coins: 220 becomes 170, and using it takes energy from 40 to 90.
        screen = player.Run("click buyButton 1\nwait 1\nclick useButton 1\nwait 2\nshow");
        Assert.Contains("Track: buy_item from=shop, land=0, type=energy, item=energy_50", screen);
        Assert.Contains("TopBar/coin_value: 170", screen);
        Assert.Equal(3, Play.Count(screen, "buyButton/Label: Get coins")); // what 170 coins no longer buy
        Assert.Contains("TopBar/energy_value: 90", screen);
        screen = player.Run("click CoinsTab\nwait 1\nclick buyButton 2\nwait 1\nshow");
        Assert.Contains("Shop/Store/Description: Coins", screen);
        // ApprovePurchases is still false, so the store fails the purchase as UserCancelled and
        // the coins stay at 170.
        Assert.Contains("Track: purchase_failed reward=coins_500", screen);
        Assert.Contains("TopBar/coin_value: 170", screen);
        player.SetStatic("UnityEngine.Purchasing.StandInStore", "ApprovePurchases", true);
        player.SetStatic("FGLEnhance", "StandInRewardedAdReady", true);
        // With both hooks set, buyButton 2 buys coins_500 with money and buyButton 4 plays the ad
        // for coins_ad.
        screen = player.Run("click EnergyTab\nwait 1\nclick CoinsTab\nwait 1\nclick buyButton 2\nwait 1\nclick buyButton 4\nwait 2\nshow");
        Assert.Contains("Track: purchase_success reward=coins_500", screen);
        Assert.Contains("Track: watched_rewarded_ad from=shop, item=coins_ad", screen);
        // 170 + 500 is 670, so the remaining 50 of 720 came from the ad.
        Assert.Contains("TopBar/coin_value: 720", screen);
    }

    [Fact]
    public void APotionRunsOnATimerAndTheCoinPotionPutsGoldOnThePortalsWhileAnExpiredOneIsGone()
    {
        var data = Play.Welcomed(("coins", 1000));
        using (var player = new PlayerSession("map", data))
        {
            // buyButton 6 buys the coin potion and useButton 1 starts it before the shop closes.
            var screen = player.Run(Play.D + "\nclick ShopButton\nwait 1\nclick TutorialPopup/close\nclick buyButton 6\nwait 1\nclick useButton 1\nwait 2\nclick CloseShop\nwait 1\nclick TutorialPopup/close\nshow");
            Assert.Contains("Track: use_item type=potion, item=potion_coins", screen);
            Assert.Contains("Potions/Potion1/Image: potion_coins", screen);
            // The timer starts below an hour; 5\d allows a few seconds to pass before the screen
            // is read.
            Assert.Matches(@"Potions/Potion1/Time: 00:59:5\d", screen);
            Assert.Contains("sprite map/MapGold(Clone)/gold: gold", screen);
            Assert.Contains("TopBar/coin_value: 810", player.Run("click MapGold(Clone)\nwait 1\nshow"));
            // Clicking a running potion opens no detail with a find button.
            Assert.DoesNotContain("ItemDetail/find", player.Run("click Potion1\nwait 1\nshow"));
        }
        // activepotions holds one "id|DateTime.ToBinary" line per potion: luck runs 10 more
        // minutes, coins ended a minute ago.
        PlayerSession.SetPrefs(data, ("activepotions", "potion_luck|" + DateTime.Now.AddMinutes(10).ToBinary() + "\npotion_coins|" + DateTime.Now.AddMinutes(-1).ToBinary()));
        using var later = new PlayerSession("map", data);
        var again = later.Show();
        Assert.Contains("Potions/Potion1/Image: potion_luck", again);
        // Ten minutes less the seconds spent starting reads 00:09:5x.
        Assert.Matches(@"Potions/Potion1/Time: 00:09:5\d", again);
        Assert.DoesNotContain("potion_coins", again);
        // The expired coin potion is dropped, and with it the gold it put on the map.
        Assert.DoesNotContain("MapGold", again);
    }

    [Fact]
    public void TheProgressButtonShowsTheShareOfTheGameDoneAndGrowsWithARewardedMission()
    {
        using var player = new PlayerSession();
        // A new player's label reads 3, and 5 after Play.W's commands.
        Assert.Contains("ProgressButton/ProgressLabel: 3", player.Run("wait 2\nshow"));
        Assert.Contains("ProgressButton/ProgressLabel: 5", player.Run(Play.W + "\nshow"));
    }
}
