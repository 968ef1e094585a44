/*
 * Runs the map scene. Start initialises the menu systems in a fixed order, restores audio and the
 * map position, credits coins from a won level, then starts the popup chain. showPopups picks one
 * step per call (daily mission result, daily reward, first-win tutorial, or the level reward), and
 * popups call it back when they close. Rewards go through showRewardScreen to the RewardScreen,
 * and the static ProcessReward grants each one by type. A test-run mode skips the UI and keeps
 * replaying portals through testPlay until none have rewards left.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System.Collections.Generic;


public class SceneController : MonoBehaviour
{
    public TopBar topBar;
    public MapController mapController;
    public GameObject rewardScreen;
    public GameObject levelStartScreen;
    public FionaPopup fionaPopup;
    public MissionPopup missionPopup;
    public CollectionScreen collectionScreen;
    public AddItemBar addItemBar;
    public MissionQueueController MissionQueueController;
    public ShopController shop;
    public DailyRewardScreen DailyReward;
    public RateBoxPopup rateBoxPopup;
    public EnergyScreen EnergyScreen;
    public ProgressButtonController ProgressButton;
    public GameObject TreasureChestPopup;

    private string _rewardAfterFinishingLevel = string.Empty;
    /// <summary>
    /// Static, so it survives scene reloads. The daily reward opens at most once per run of the
    /// app, and is also skipped when the first mission popup opens at Start.
    /// </summary>
    private static bool _dailyRewardShown = false;
    public static bool isTestRun = false;
    private static bool isTestRunInit = false;
    private static bool clearOnlyOnce = false;

    void Awake()
    {
        // Set in Awake so other Start methods and the static ProcessReward can reach this
        // controller through Inst.
        Inst = this;
    }

    void Start()
    {
        Debug.ClearDeveloperConsole();
        PlayerPrefs.Save();
        fionaPopup.Init();
        missionPopup.Init();
        rateBoxPopup.Init();
        GameController.Init();

        addItemBar.GetComponent<AddItemBar>().Init();

        GameIntegrity.CheckAndFixItemIntegrity();
        MissionQueueController.Init();
        mapController.Init();
        topBar.Init();
        shop.Init();
        ProgressButton.Init();

        // Music starts only if it is not already playing, so returning from a level keeps the
        // current track. Group volumes come from saved settings before playback.
        if (!SoundController.isSoundPlaying("music"))
        {
            SoundController.SetGroupVolume("music", SettingsScreen.StoredMusicVolume);
            SoundController.SetGroupVolume("sfx", SettingsScreen.StoredSfxVolume);

            SoundController.playSound("music", 0, -1f, 2f, 0f);
        }

        setMapPosition();

        if (HiddenObjectGame.lastGameWasWon)
        {
            // Level coins are credited once and reset to zero. Map panning stays locked until a
            // later step of the popup chain unlocks it.
            if (LevelEndScreenController.CoinsWon > 0)
            {
                topBar.addCoins(LevelEndScreenController.CoinsWon);
                LevelEndScreenController.CoinsWon = 0;
            }

            MapPanAndZoom.locked = true;
        }

        Mission mis = Missions.getMission(0, 0);
        // While the first mission is incomplete, its popup opens with showPopups as the close
        // callback, and the daily reward is marked as done.
        if (mis != null && !mis.IsCompleted)
        {
            _dailyRewardShown = true;
            missionPopup.show(mis, showPopups);
        }
        else
        {
            DOVirtual.DelayedCall(1f, showPopups);
        }
    }

    public void showPopups()
    {
        // Scene id -2 is the daily mission level. A win there advances the daily mission's step
        // and shows that mission instead of a level reward.
        if (HiddenObjectGame.lastGameWasWon && HiddenObjectGame.scene_id == -2)
        {
            HiddenObjectGame.lastGameWasWon = false;
            MapPanAndZoom.locked = false;

            Mission dailyMission = Missions.DailyMission;
            dailyMission.CurrentStep++;
            missionPopup.show(dailyMission);
        }
        else if (!_dailyRewardShown && !isTestRun)
        {
            _dailyRewardShown = true;
            if (isTestRun)
            {
                return;
            }

            DailyReward.gameObject.SetActive(true);
        }
        else if (HiddenObjectGame.lastGameWasWon && 
            TutorialPopup.Inst.show("tutorial_first_level_win", delegate { DOVirtual.DelayedCall(1f, showPopups); }))
            {
            }
        else
        {
            doRewardScreen();
            if (isTestRun)
            {
                testPlay();
            }
        }

    }

    /// <summary>
    /// Automated play for a test run. It first opens any incomplete mission on the map whose
    /// still-needed items are all owned. Otherwise it replays the first unlocked scene that still
    /// has portal rewards.
    /// </summary>
    private void testPlay()
    {
        List<Mission> landMissions = Missions.getLandMissions(-1);
        foreach (Mission miss in landMissions)
        {
            if (!miss.IsCompleted && miss.ShouldShowOnMap)
            {
                string[] items = miss.StillNeededItems;
                bool hasAllItems = true;
                foreach(string item in items)
                {
                    if(!Storage.HasInventoryItem(item))
                    {
                        hasAllItems = false;
                    }
                }

                if (hasAllItems)
                {
                    MissionPopup.Inst.show(miss);
                    return;
                }
            }
        }

        int firstPort = -1;
        for (int i = 0; i < Storage.sceneCount; i++)
        {
            if (Storage.isSceneLocked(i) == false)
            {
                List <string> rewards = Storage.getPortalRewards(i);
                if(rewards.Count > 0)
                {
                    firstPort = i;
                    break;
                }
            }
        }

        // No scene has rewards left, so the test run stops and logs totals, one line per scene,
        // such as "Scene: 03 - 12" with the index zero-padded to two digits.
        if(firstPort == -1)
        {
            isTestRun = false;
            string info = "Total plays:" + Storage.ScenesStarted;
            info += "\n";
            info += "Total coins:" + Storage.Coins;
            info += "\n";
            for (int i = 0; i < Storage.sceneCount; i++)
            {
                info += "Scene: " + i.ToString("D2") + " - " + Storage.getScenePlays(i);
                info += "\n";
            }

            Debug.Log(info);
        }
        else
        {
            // Fakes a won game on that scene and re-enters showPopups. That processes its reward
            // directly and calls testPlay again, so the run loops until no portal has rewards.
            HiddenObjectGame.scene_id = firstPort;
            HiddenObjectGame.lastGameWasWon = true;
            Storage.addScenePlay(firstPort);
            Storage.ScenesStarted++;
            showPopups();
        }
    }

    public void doRewardScreen()
    {
        if(HiddenObjectGame.lastGameWasWon)
        {
            // The won flag is cleared first, so a repeated call cannot grant the same level reward
            // twice.
            HiddenObjectGame.lastGameWasWon = false;
            _rewardAfterFinishingLevel = RewardParser.obtainPortalReward(HiddenObjectGame.scene_id);
            List<string> pRewards = Storage.getPortalRewards(HiddenObjectGame.scene_id, -1, true);
            showRewardScreen(_rewardAfterFinishingLevel, RewardScreen.RewardSource.game,0, pRewards);
            _rewardAfterFinishingLevel = string.Empty;
        }
    }

    /// <summary>
    /// Three paths: normally the RewardScreen opens. In a test run the reward is granted at once
    /// with no image. Outside a test run, a treasure chest skips the reward screen and is processed
    /// after a_delay, which opens the chest popup.
    /// </summary>
    public void showRewardScreen(string reward, RewardScreen.RewardSource a_source, float a_delay = 0, List<string> a_remainingRewards = null)
    {
        if(!isTestRun && reward != "item:treasure_chest")
        {
            rewardScreen.GetComponent<RewardScreen>().Init(reward, a_source, a_delay, a_remainingRewards);
        }
        else if (isTestRun)
        {
            ProcessReward(null, reward);
        }
        else
        {
            DOVirtual.DelayedCall(a_delay, delegate
            {
                ProcessReward(null,reward);
            });
        }
    }

    public void showMultiRewardScreen(List<string> a_rewards, RewardScreen.RewardSource a_source)
    {
        rewardScreen.GetComponent<RewardScreen>().InitMultiReward(a_rewards, a_source);
    }

    /// <summary>
    /// Grants one reward string, animating a_imageObject where one is given. A treasure chest item
    /// opens the chest popup. In the "game" scene only ring items are handled. In the menu, coins
    /// and energy read their amount from the name, and items are handled by their item type.
    /// Unknown type strings grant nothing.
    /// </summary>
    public static void ProcessReward(GameObject a_imageObject, string a_reward)
    {
        string type;
        string name;
        CollectionItem ci;
        RewardParser.processRewardString(a_reward, out type, out name, out ci);

        if (type == "item" && ci.id == "treasure_chest")
        {

            Inst.TreasureChestPopup.SetActive(true);
            if (a_imageObject != null)
            {
                Destroy(a_imageObject);
            }
            return;
        }
        else if (SceneManager.GetActiveScene().name == "game")
        {
            switch (ci.type)
            {
                case ItemType.ring:
                    GameRingPanelController.Inst.addItem(ci, a_imageObject);
                    break;
            }
            return;
        }

        else
        {
            switch (type)
            {
                case "coins":
                    Inst.topBar.addCoins(int.Parse(name), a_imageObject);
                    break;
                case "energy":
                    Inst.topBar.addEnergy(int.Parse(name), a_imageObject);
                    break;
                case "item":
                    switch (ci.type)
                    {
                        case ItemType.collectable:
                            string colId;
                            Collection collection;

                            var colReward = ItemsAndCollections.CollectionRewardFor(name, out colId, out collection);
                            // A non-empty collection reward means this item completed its
                            // collection. The collection is stored as complete and tracked before
                            // the item bar shows it.
                            if (colReward != string.Empty)
                            {
                                Storage.CompleteCollection(collection.name);
                                string eventname = "collection_complete";
                                Dictionary<string, object> param = new Dictionary<string, object>();
                                param.Add("game_plays", Storage.ScenesStarted);
                                param.Add("collection_id", colId);
                                Track.Event(eventname, param);
                            }

                            Inst.addItemBar.addItem(name, a_imageObject, colReward != string.Empty);
                            Inst.collectionScreen.UpdateState();

                            if (colReward != string.Empty)
                            {
                                // The collection's own reward follows on the reward screen after 3
                                // seconds. The rate box is shown only when no collection was
                                // completed.
                                Inst.showRewardScreen(colReward, RewardScreen.RewardSource.collection, 3);

                            }
                            else
                            {
                                RateBoxPopup.Inst.Show();
                            }
                            break;
                        case ItemType.portal:
                            if (isTestRun)
                            {
                                if (!Storage.isSceneLocked(19))
                                {
                                    Debug.Log("-- TOO MANY RUNE STONES --");
                                }
                                else
                                {
                                    string s = "unlock_portal:" + Inst.mapController.NextPortalToUnlock + " plays_since:" + Storage.ScenesStarted;
                                    Debug.Log(s);
                                    Inst.mapController.tryUnlockNextLevel();
                                }
                            }
                            else if (!Storage.isSceneLocked(19))
                            {
                                Inst.topBar.addCoins(200, a_imageObject);
                            }
                            else
                            {
                                a_imageObject.AddComponent<RuneStonePortalUnlock>();
                            }

                            break;
                        case ItemType.land:
                            Storage.UnlockLand(Storage.CurrentLand + 1);
                            string tutorialMessage = "unlock_land_message";
                            // CurrentLand is read after UnlockLand. When it equals the last index,
                            // the last-land message is used; for example, with setCount 4 that is
                            // land 3.
                            if (Storage.CurrentLand == Storage.setCount - 1)
                            {
                                tutorialMessage = "unlock_last_land_message";
                            }

                            InventoryController.Inst.addItem(ci, a_imageObject);
                            if (isTestRun)
                            {
                                MapController.Inst.scrollToNextLand();
                            }
                            else
                            {
                                TutorialPopup.Inst.show(tutorialMessage, delegate { MapController.Inst.scrollToNextLand(); }, false);
                            }
                            break;
                        case ItemType.missionitem:
                            InventoryController.Inst.addItem(ci, a_imageObject);
                            // The item is removed from every portal's reward list once it is
                            // owned.
                            Storage.removeRewardFromAllPortals(RewardParser.makeItemReward(ci.id));
                            break;
                        default:
                            if (name == "unlimited_energy")
                            {
                                TopBar.Inst.activateUnlimitedEnergy(a_imageObject);
                            }
                            else
                            {
                                InventoryController.Inst.addItem(ci, a_imageObject);
                                ShopController.Inst.ItemsRecentlyChanged.Add(ci.id);
                            }
                            break;
                    }

                    break;


            }
        }

        // Refreshes the progress button after a grant. The treasure chest and game-scene paths
        // return before reaching this.
        Inst.ProgressButton.Init();
    }

    /// <summary>
    /// Centres the map on the scene just played when there is one, otherwise on the highest
    /// unlocked scene.
    /// </summary>
    private void  setMapPosition()
    {
        int highestScene = Storage.getHighestUnlockedScene();
        if(HiddenObjectGame.scene_id >= 0)
        {
            highestScene = HiddenObjectGame.scene_id;
        }
        mapController.centerOnPortal(highestScene, false);
    }

    public void onLevelStart(int a_index, float a_delay,string a_highlightItem = "")
    {
        // Ignores the request while the level start screen is already open. When open, that screen
        // calls onStartLevel, which loads the "game" scene.
        if (levelStartScreen.activeSelf)
        {
            return;
        }

        levelStartScreen.GetComponent<LevelStartScreen>().Init(a_index, onStartLevel, a_delay, a_highlightItem);
        SoundController.playSound("click_portal");
    }

    public void onStartLevel()
    {
        SceneManager.LoadScene("game");
    }

    public static SceneController Inst = null;
}
