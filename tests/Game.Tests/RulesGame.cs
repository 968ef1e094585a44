/*
 * Tests the rules that Storage, RewardParser, PortalInventory, Missions, GameIntegrity and
 * ItemsAndCollections keep. They cover energy and potions, portal rewards, search mode, missions,
 * the daily streak, the integrity check and collections. They call the game's classes directly in
 * the default load context. Each test sets up saved values with PlayerPrefs or Storage calls and
 * then calls Storage.ForceInit to play a new start that reads them back. Rules.Fresh at the start
 * of a test empties the shared state the previous test left.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Rule tests of the rules the game rests on, in the default load context.
public class RulesGame
{
    /// <summary>
    /// The potion's text as it is saved in the activepotions array.
    /// </summary>
    static string Stored(Potion p) => p.getStorageString();

    /// <summary>
    /// Counts a reward across every portal from 0 to sceneCount - 1, holding each duplicate in a
    /// portal as one more.
    /// </summary>
    static int CountInPortals(string reward) =>
        Enumerable.Range(0, Storage.sceneCount).Sum(p => Storage.getPortalRewards(p).Count(r => r == reward));

    [Fact]
    public void EnergyRefillsFasterWithAnEnergyPotionAndNotForTimeSpentFull()
    {
        Rules.Fresh();
        // Energy 0, last updated 4 minutes 10 seconds ago: four full updates have passed while the
        // game was closed.
        PlayerPrefs.SetInt("energy", 0);
        PlayerPrefs.SetString("lastEnergyUpdate", DateTime.Now.AddMinutes(-4).AddSeconds(-10).ToBinary().ToString());
        PlayerPrefsX.SetStringArray("activepotions", new[] {
            Stored(new Potion("potion_luck", DateTime.Now.AddMinutes(-1))),   // expired: dropped, gives nothing
            Stored(new Potion("potion_energy", TimeSpan.FromHours(1))) });
        Storage.ForceInit();                                                   // the game starts again
        // Each of the 4 updates gives 1 energy plus the potion's POTION_ENERGY_PER_UPDATE.
        Assert.Equal(4 + 4 * Storage.POTION_ENERGY_PER_UPDATE, Storage.Energy);
        Assert.False(Storage.hasPotionOfType(PotionType.luck));
        // Only the energy potion is written back; the expired luck potion is gone from the saved
        // array.
        Assert.Single(PlayerPrefsX.GetStringArray("activepotions", ""));

        // potions: one of each type, while it lasts
        Assert.False(Storage.canAddPotion("potion_energy"));
        // Only one potion of each type may be active, and no luck potion is active now.
        Assert.True(Storage.canAddPotion("potion_luck"));
        // A coins potion that has already expired does not block another one and does not count as
        // active.
        Storage.addActivePotion(new Potion("potion_coins", DateTime.Now.AddSeconds(-1)));
        Assert.True(Storage.canAddPotion("potion_coins"));
        Assert.False(Storage.hasPotionOfType(PotionType.coins));

        // time spent with full energy refills nothing later
        Storage.ClearAll();                                                    // reset progress forgets the potions
        // ClearAll empties the active potions along with the rest of the saved progress.
        Assert.Empty(Storage.ActivePotions);
        // An hour since the last update is more than enough to fill the energy.
        PlayerPrefs.SetString("lastEnergyUpdate", DateTime.Now.AddHours(-1).ToBinary().ToString());
        Storage.ForceInit();
        Assert.True(Storage.IsEnergyFull);
        // The energy is lowered by 20 while the game runs, after the hour spent full.
        Storage.Energy -= 20;
        // After one refresh interval plus 0.1 s, the test expects MaxEnergy - 20: the hour spent
        // full gave no stored-up refill.
        Host.Step(Storage.ENERGY_REFRESH_INTERVAL + 0.1f);
        Assert.Equal(Storage.MaxEnergy - 20, Storage.Energy);

        // an energy potion that ran out while the game was closed still gives its energy up to then
        PlayerPrefs.SetInt("energy", 0);
        // 10 minutes 10 seconds gives 10 updates, but the potion ended 5 minutes ago, so its bonus
        // counts for 5 of them only.
        PlayerPrefs.SetString("lastEnergyUpdate", DateTime.Now.AddMinutes(-10).AddSeconds(-10).ToBinary().ToString());
        PlayerPrefsX.SetStringArray("activepotions", new[] { Stored(new Potion("potion_energy", DateTime.Now.AddMinutes(-5))) });
        Storage.ForceInit();
        Assert.Equal(10 + 5 * Storage.POTION_ENERGY_PER_UPDATE, Storage.Energy);
        // The potion is also dropped from the active list once it has expired.
        Assert.Empty(Storage.ActivePotions);
    }

    [Fact]
    public void PortalRewardsAreForcedToRunesAndTakenOut()
    {
        Rules.Fresh();
        string rune = RewardParser.RuneReward;
        // scene_id is set to the portal being played before a reward is drawn from it.
        HiddenObjectGame.scene_id = 0;
        Storage.addPortalReward(rune, 0, false);
        Storage.addPortalReward("item:teapot", 0, false);
        // The true argument tops the list up with coins to six: the rune and the teapot, then 5,
        // 10, 15 and 20 coins.
        var offered = Storage.getPortalRewards(0, -1, true);        // topped up with coins to 6
        Assert.Equal(new[] { rune, "item:teapot", "coins:5", "coins:10", "coins:15", "coins:20" }, offered);

        Storage.addScenePlay(0);                                   // the first play of portal 0 never gives the rune
        // Thirty draws on the first play never give the rune, and the rune stays in portal 0.
        for (int i = 0; i < 30; i++) Assert.NotEqual(rune, RewardParser.obtainPortalReward(0));
        Assert.Equal(0, Storage.findRewardInPortals(rune));
        Storage.addScenePlay(0);                                   // the second always does, and it leaves the portal
        Assert.Equal(rune, RewardParser.obtainPortalReward(0));
        Assert.Equal(-1, Storage.findRewardInPortals(rune));

        HiddenObjectGame.scene_id = 5;
        Storage.addPortalReward(rune, 5, false);
        Storage.addPortalReward("item:crown", 5, false);
        for (int i = 0; i < 4; i++) Storage.addScenePlay(5);       // a portal played 4 times gives its rune
        // On its fifth play, with four plays saved, portal 5 gives the rune although it also holds
        // a crown.
        Assert.Equal(rune, RewardParser.obtainPortalReward(5));

        HiddenObjectGame.scene_id = 6;                             // a luck potion makes it an item
        Storage.addActivePotion(new Potion("potion_luck", TimeSpan.FromMinutes(30)));
        Storage.addPortalReward("item:scepter", 6, false);
        // With the potion active, the item is given, and the portal is empty afterwards because
        // the scepter was its only reward.
        Assert.Equal("item:scepter", RewardParser.obtainPortalReward(6));
        Assert.True(Storage.IsPortalEmpty(6));
    }

    [Fact]
    public void APortalPlayedOftenAsksForShadowsButADailyQuestNever()
    {
        Rules.Fresh();
        for (int i = 0; i < 4; i++) Storage.addScenePlay(0);
        // Four saved plays ask for shadows, unless the third argument marks a daily quest, which
        // always asks for images.
        Assert.Equal(SearchMode.shadows, new DifficultySettings(0, 0, false).searchMode); // an even count from 4 plays on
        Assert.Equal(SearchMode.images, new DifficultySettings(0, 0, true).searchMode);
        Storage.addScenePlay(0);
        // The fifth play is an odd count, so the search goes back to images.
        Assert.Equal(SearchMode.images, new DifficultySettings(0, 0, false).searchMode);
    }

    [Fact]
    public void PortalInventoryTopsOffAndStoreFillsTheNewPlayersPortalsOnce()
    {
        // A PortalInventory on its own, apart from Storage.
        var inv = new PortalInventory();
        inv.topOffPortalRewards(0);                                // at least 3
        Assert.Equal(3, inv.getPortalRewards(0).Count);
        // Every reward the top-off adds comes from RewardParser.filler_rewards.
        Assert.All(inv.getPortalRewards(0), r => Assert.Contains(r, RewardParser.filler_rewards));
        // Four runes in portal 1 leave room for one filler only.
        for (int i = 0; i < 4; i++) inv.addPortalReward("item:rune_stone", 1, false);
        inv.topOffPortalRewards(1);                                // one filler more
        Assert.Equal(5, inv.getPortalRewards(1).Count);
        // Two more top-offs take portal 1 to six, and at six nothing more is added.
        inv.topOffPortalRewards(1);
        inv.topOffPortalRewards(1);                                // full portals stay as they are
        Assert.Equal(6, inv.getPortalRewards(1).Count);
        Assert.True(inv.addPortalReward("item:teapot", 1, false)); // a full portal gives a filler up for an item
        Assert.Equal(6, inv.getPortalRewards(1).Count);
        // The item replaced one filler, so the portal still holds 6, with exactly one filler left.
        Assert.Equal(1, inv.getPortalRewards(1).Count(r => RewardParser.filler_rewards.Contains(r)));

        // Six crowns fill portal 2, so a seventh reward is refused unless the last argument is
        // true.
        for (int i = 0; i < 6; i++) inv.addPortalReward("item:crown", 2, false);
        Assert.False(inv.addPortalReward("item:tiara", 2, false));
        Assert.True(inv.addPortalReward("item:tiara", 2, true));
        // The forced add goes past six, leaving seven rewards.
        Assert.Equal(7, inv.getPortalRewards(2).Count);

        string data = inv.Data;
        inv.Data = "item:x|item:y";                                // too few portals: ignored
        Assert.Equal(data, inv.Data);

        // Storage fills the portals of a new player once and keeps them over a restart
        Rules.Fresh();
        // Fills the portals of the new player made by Fresh.
        ItemsAndCollections.loadItemsToPortals();
        // The fill puts 19 rune stones in the portals and the lantern in portal 1. Each portal
        // holds 3 to 6 rewards, and 4 ring_fire go to the inventory.
        Assert.Equal(19, CountInPortals(RewardParser.RuneReward));
        Assert.Equal(1, Storage.findRewardInPortals("item:lantern"));
        Assert.All(Enumerable.Range(0, 20), p => Assert.InRange(Storage.getPortalRewards(p).Count, 3, 6));
        Assert.Equal(4, Storage.CountInventoryItem("ring_fire"));
        string before = PlayerPrefs.GetString("portalrewards0");
        // After a restart, a second fill changes nothing: the saved portals and the inventory
        // count stay the same.
        Storage.ForceInit();
        ItemsAndCollections.loadItemsToPortals();
        Assert.Equal(before, PlayerPrefs.GetString("portalrewards0"));
        // Saved portals are joined with | and the rewards inside a portal with *.
        Assert.Equal(before.Split('|')[0].Split('*'), Storage.getPortalRewards(0));
        Assert.Equal(4, Storage.CountInventoryItem("ring_fire"));
    }

    [Fact]
    public void MissionProgressAndGroupLocking()
    {
        Rules.Fresh();
        // Missions are looked up by land and index; the third one used here is index 3.
        Mission welcome = Missions.getMission(0, 0), lantern = Missions.getMission(0, 1), key = Missions.getMission(0, 3);
        // Land 0 has three missions.
        Assert.Equal(3, Missions.getLandMissions().Count);
        Assert.Equal(new[] { "lantern" }, lantern.AllItems);
        Assert.Equal("item:potion_luck", lantern.Reward);
        Assert.True(welcome.ShouldShowOnMap);
        Assert.False(lantern.ShouldShowOnMap);                      // its portal is locked
        // Unlocking scene 3 shows the lantern mission on the map.
        Storage.unlockScene(3);
        Assert.True(lantern.ShouldShowOnMap);
        Assert.False(Missions.isLockedBecauseOfGroup(lantern));
        Assert.True(Missions.isLockedBecauseOfGroup(key));         // the group's earlier mission comes first
        Assert.False(key.ShouldShowOnMap);

        // Only the mission that asks for an item can use it.
        Assert.True(lantern.CanUseItem("lantern"));
        Assert.False(key.CanUseItem("lantern"));
        Assert.Same(lantern, Missions.MissionNeedsItem("lantern"));
        // Step 2 has the lantern given, so no mission asks for it any longer.
        lantern.CurrentStep = 2;
        Assert.Equal(new[] { "lantern" }, lantern.CompletedItems);
        Assert.Null(Missions.MissionNeedsItem("lantern"));
        Assert.Equal(2, Storage.GetMissionProgress(lantern.id));
        Assert.False(lantern.IsCompleted);
        // The step is limited to 3, the end, and the saved progress says 3.
        lantern.CurrentStep = 99;                                  // clamped to the end: completed
        Assert.Equal(3, Storage.GetMissionProgress(lantern.id));
        Assert.True(lantern.IsCompleted && !lantern.ShouldShowOnMap);
        // Once the group's earlier mission is done, key is no longer locked and shows on the map.
        Assert.False(Missions.isLockedBecauseOfGroup(key));
        Assert.True(key.ShouldShowOnMap);
        key.CurrentStep = 1;

        Storage.ForceInit();                                       // kept over a restart
        ItemsAndCollections.land_id = -1;
        // With land_id set to -1 first, Init reads the missions again from saved progress, so
        // key's step 1 is back.
        ItemsAndCollections.Init();
        Assert.Equal(1, Missions.getMission(0, 3).CurrentStep);
        // Only the lantern mission counts as completed.
        Assert.Single(Missions.getCompletedMissions());

        // the daily quest's progress lasts for its day
        Storage.SetMissionProgress(Mission.DAILY_MISSION_ID, 2);
        Assert.Equal(2, Storage.GetMissionProgress(Mission.DAILY_MISSION_ID));
        // The daily quest's progress is kept apart and leaves key's progress as it was.
        Assert.Equal(1, Storage.GetMissionProgress(key.id));
        // Moving the saved day to yesterday makes the daily progress read as 0.
        Storage.DailyQuestDayOfYear = DateTime.Now.AddDays(-1).DayOfYear;
        Assert.Equal(0, Storage.GetMissionProgress(Mission.DAILY_MISSION_ID));
    }

    // The streak rule of DailyRewardScreen (private, in a MonoBehaviour): day and whether there is a reward today.
    static (int day, bool reward) DailyReward(DateTime lastPlay, int streak)
    {
        // The last play date and the streak are saved before calculateReward reads them.
        PlayerPrefsX.SetDate("LastPlayDate", lastPlay);
        PlayerPrefs.SetInt("StreakDays", streak);
        var go = new GameObject("daily");
        try
        {
            var screen = go.AddComponent<DailyRewardScreen>();
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            // The rewards list is filled by hand from the daily_rewards text, split at commas,
            // before calculateReward runs.
            typeof(DailyRewardScreen).GetField("_rewards", flags).SetValue(screen, Translations.translate("daily_rewards").Split(','));
            typeof(DailyRewardScreen).GetMethod("calculateReward", flags).Invoke(screen, null);
            // The private fields hold the result: the streak day and whether a reward is due
            // today.
            int day = (int)typeof(DailyRewardScreen).GetField("_currentDay", flags).GetValue(screen);
            return (day, (bool)typeof(DailyRewardScreen).GetField("_hasRewardToday", flags).GetValue(screen));
        }
        finally { UnityEngine.Object.Destroy(go); }
    }

    [Fact]
    public void DailyRewardStreakKeepsItsLastDayAndStartsAgainAfterAMissedDayOrAClockSetBack()
    {
        Rules.Fresh();
        var today = DateTime.Now.Date;
        // Played yesterday at streak 7 gives day 7 again, with a reward.
        Assert.Equal((7, true), DailyReward(today.AddDays(-1), 7)); // the last day repeats
        Assert.Equal((1, true), DailyReward(today.AddDays(-2), 5)); // a day missed
        Assert.Equal((1, true), DailyReward(today.AddDays(3), 5));  // the clock went back
    }

    [Fact]
    public void IntegrityPutsLostItemsBackOnly()
    {
        Rules.Fresh();
        ItemsAndCollections.loadItemsToPortals();
        // Each portal's rewards are sorted, so the snapshot compares contents and not their order.
        string all = string.Join("|", Enumerable.Range(0, 20).Select(p => string.Join("*", Storage.getPortalRewards(p).OrderBy(r => r))));
        GameIntegrity.CheckAndFixItemIntegrity();                  // nothing lost
        Assert.Equal(all, string.Join("|", Enumerable.Range(0, 20).Select(p => string.Join("*", Storage.getPortalRewards(p).OrderBy(r => r)))));

        Storage.removeRewardFromPortal("item:old_key", 3);         // lost mission item
        Storage.removeRewardFromPortal("item:spoon", 1);           // found
        Storage.AddInventoryItem("spoon");
        Storage.removeRewardFromPortal("item:lantern", 1);         // given to its mission
        Missions.getMission(0, 1).CurrentStep = 2;
        Storage.removeRewardFromPortal(RewardParser.RuneReward, 5);
        Storage.removeRewardFromPortal(RewardParser.RuneReward, 6); // one rune spare (a collection gives one)
        GameIntegrity.CheckAndFixItemIntegrity();

        Assert.Equal(0, Storage.findRewardInPortals("item:old_key")); // only portal 0 is open
        Assert.Equal(-1, Storage.findRewardInPortals("item:spoon"));
        Assert.Equal(-1, Storage.findRewardInPortals("item:lantern"));
        // 19 runes less the 2 removed makes 17; the check puts one back, since a collection gives
        // the other, which makes 18.
        Assert.Equal(18, CountInPortals(RewardParser.RuneReward));

        Storage.removeRewardFromPortal("item:old_key", 0);         // bought: a mission item in the inventory
        Storage.AddInventoryItem("old_key", true);
        // With portal 2 unlocked, portals 0 to 2 are open; the runes removed from portals 7 and 8
        // are taken as found.
        Storage.unlockScene(2);                                    // runes of open portals were found
        Storage.removeRewardFromPortal(RewardParser.RuneReward, 7);
        Storage.removeRewardFromPortal(RewardParser.RuneReward, 8);
        GameIntegrity.CheckAndFixItemIntegrity();
        // Neither of those two runes is put back, so the count falls from 18 to 16.
        Assert.Equal(16, CountInPortals(RewardParser.RuneReward));
        // Counts the runes in the open portals 0 to 2.
        Func<int> openRunes = () => Enumerable.Range(0, 3).Sum(p => Storage.getPortalRewards(p).Count(r => r == RewardParser.RuneReward));
        int inOpen = openRunes();
        Storage.removeRewardFromPortal(RewardParser.RuneReward, 9);
        // The rune removed from locked portal 9 is put back, so the total stays 16 and the open
        // portals gain one.
        GameIntegrity.CheckAndFixItemIntegrity();
        Assert.Equal(16, CountInPortals(RewardParser.RuneReward));
        Assert.Equal(inOpen + 1, openRunes());                     // put back in an open portal, the highest too
        // The bought mission item is in the inventory, so it is not put back into a portal.
        Assert.Equal(-1, Storage.findRewardInPortals("item:old_key"));
    }

    [Fact]
    public void CollectionCompletesWithItsLastItem()
    {
        Rules.Fresh();
        // Four of the five kitchen items are owned, so honey_jar is the last one and earns the
        // collection's rune stone.
        foreach (var id in new[] { "teapot", "spoon", "ladle", "pepper_mill" }) Storage.AddInventoryItem(id);
        Assert.Equal("item:rune_stone", ItemsAndCollections.CollectionRewardFor("honey_jar", out string colId, out Collection col));
        Assert.Equal("Kitchen_Treasures", colId);
        Assert.Equal("Kitchen Treasures", col.name);
        Assert.False(col.isComplete);
        // An owned item completes nothing.
        Assert.Equal(string.Empty, ItemsAndCollections.CollectionRewardFor("teapot", out colId, out col));  // owned already
        // Crown leaves its collection unfinished, so no collection is given back at all.
        Assert.Equal(string.Empty, ItemsAndCollections.CollectionRewardFor("crown", out colId, out col));   // four more missing
        Assert.Null(col);
        // ring_fire gives no collection reward either.
        Assert.Equal(string.Empty, ItemsAndCollections.CollectionRewardFor("ring_fire", out colId, out col));

        // The collection is marked complete before its last item arrives, so adding honey_jar
        // gives no reward a second time.
        Storage.CompleteCollection("Kitchen Treasures");
        Storage.AddInventoryItem("honey_jar");
        Assert.True(ItemsAndCollections.collections.Single(c => c.name == "Kitchen Treasures").isComplete);
        Assert.Equal(string.Empty, ItemsAndCollections.CollectionRewardFor("honey_jar", out colId, out col)); // no second reward
        // Completed collections are kept over a restart.
        Storage.ForceInit();
        Assert.True(Storage.IsCollectionComplete("Kitchen Treasures"));
        Assert.False(Storage.IsCollectionComplete("Royal Jewels"));
        // With all five kitchen items owned, getCollectionItemsCount(true) gives 5.
        Assert.Equal(5, ItemsAndCollections.getCollectionItemsCount(true));
    }
}
