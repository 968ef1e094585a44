/*
 * Runs one hidden-object round. Start works out the scene id (daily quest, debug default or skip),
 * builds the difficulty settings, and then initializes the scene, the item panel and the ring
 * panel in that order. During play the scene reports hits to itemFound and misses to errorTouch.
 * itemFound hands the item to the panel, and the panel's refill later calls LevelDone through the
 * static Inst. The statics scene_id, Skip and lastGameWasWon carry state between this scene and
 * the map scene. The paused property ties scene locking to Time.timeScale, so pause, settings and
 * leaving all go through it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using static AdHandler;
using UnityEngine.UI;


public class HiddenObjectGame : MonoBehaviour {


    /// <summary>
    /// -1 means no scene was chosen and falls back to scene 0. -2 marks a daily quest; backToMap
    /// writes -2 back so the next start is again a daily quest.
    /// </summary>
    public static int scene_id = -1;
    public GameObject Fireworks;


    public ItemsPanelController itemsPanelController;
    public Scene scene;
    public Bonus bonus;
    public NoiseAndScratches noiseScreen;



    public Image clock;
    static public bool Skip;

    public GameObject pauseScreen;
    public GameRingPanelController ringController;

	public LevelEndScreenController LevelEndScreenController;

    int _errorTouches = 0;
    /// <summary>
    /// Seconds since the first miss of the current streak; Update only advances it while the miss
    /// count is above zero.
    /// </summary>
    float _timeSinceFirstErrorTouch = 0;

    public static bool lastGameWasWon = false;

    float passedTime = 0;
    float availableTime = 180;


    public static HiddenObjectGame Inst;

    bool _paused;

    bool _isDailyQuest;

    DifficultySettings _difficultySettings;

	private void Start () {

        Inst = this;
        
        SoftKeys.BackButtonCallback = onPause;
        

        GameController.Init();
        Storage.ScenesStarted++;

        lastGameWasWon = false;

        if (scene_id == -1) {
            scene_id = 0; // debug shortcut
        }

        // Random.Range with ints excludes the upper bound, so a daily quest picks a scene from 0
        // to 19.
        _isDailyQuest = (scene_id == -2);
        if (_isDailyQuest) {
            scene_id = Random.Range(0, 20);
        }

        // Skipping records the play and returns to the map as a win without building the scene.
        if (Skip) {

            lastGameWasWon = true;
            Storage.addScenePlay(scene_id);
            SceneManager.LoadScene("map");
            return;
        }

        _difficultySettings = new DifficultySettings(scene_id, Storage.CurrentLand, _isDailyQuest);

        int land = Storage.CurrentLand;
        // With more than one set, the loop redraws until the land differs from the current one.
        // With a single set it keeps the current land, so the loop cannot spin forever.
        if (_isDailyQuest && (Storage.setCount > 1)) {
            while (land == Storage.CurrentLand) {
                land = Random.Range(0, Storage.setCount);
            }
        }

        scene.Init(scene_id, land, this, 
                   _difficultySettings.playMode, 
                   _difficultySettings.difficulty, 
                   _difficultySettings.ItemsToSearch
        );
        itemsPanelController.Init(_difficultySettings.searchMode);

        ringController.Init();


        // IgnoreNextClick is set only when the popup reports it was shown, so the tap that closes
        // the tutorial is not taken as a search click.
        if (Storage.ScenesStarted == 1) {
            if (TutorialPopup.Inst.show("tutorial_first_game")) {
                scene.IgnoreNextClick = true;
            }
        } else if (Storage.ScenesStarted == 2 && TutorialPopup.Inst.show("tutorial_game_second_play")) {
            scene.IgnoreNextClick = true;
        }

        if (_isDailyQuest) {
            Track.Event("start_daily_quest_portal", new Dictionary<string, object>{
                {"portal", ("" + Storage.CurrentLand + "-" + scene_id)},
            });
        } else {
            Track.Event("start_portal", new Dictionary<string, object>{
                {"portal", ("" + Storage.CurrentLand + "-" + scene_id)},
                {"rewards_left", Storage.getPortalRewards(scene_id).Count},
            });
        }
        // Removed again in OnDestroy so the static event stops calling into this game once it is
        // gone.
        SettingsScreen.Event_SetPause += SetPause;
    }

    void SetPause(bool a_state) {
        paused = a_state;
    }


    void Update () {
        if (_errorTouches > 0) {
            _timeSinceFirstErrorTouch += Time.deltaTime;
        }
	}

    internal void itemFound(Item a_item) {
        itemsPanelController.RemoveItem(a_item.id);
        bonus.itemFound();
        SoundController.playSound("correct");

        var ringName = "ring_fire";
        // The first time the ring tutorial shows, the player gets a fire ring if they own none,
        // and it is highlighted in the ring panel.
        if (TutorialPopup.Inst.show("tutorial_game_ring")) {
            scene.IgnoreNextClick = true;

            if (!Storage.HasInventoryItem(ringName)) {
                Storage.AddInventoryItem(ringName);
                ringController.updateRings();
            }
            ringController.HighLight(ringName);
        }
    }

    internal void errorTouch() {
        Camera.main.DOShakePosition(0.1f, 0.1f, 50, 90, true);
        _errorTouches++;

        // The reset runs after the increment, so a miss more than three seconds into a streak
        // starts the count over at zero.
        if (_timeSinceFirstErrorTouch > 3) {
            _errorTouches = 0;
            _timeSinceFirstErrorTouch = 0;
        }

        string sfxKey = "error";
        // The pitch rises with the streak: the first miss plays at 0.2 + 1/5 = 0.4, the fifth at
        // 1.2.
        float pitch = 0.2f + _errorTouches / 5f;
        SoundController.playSound(sfxKey, 1, pitch);

        // From five misses on, the too-fast message locks the scene.
        if (_errorTouches >= 5) {
            showErrorMessage();
            SoundController.playSound("portalbreak");
        }
    }


	public void LevelDone()
    {
        if (_isDailyQuest) {
            Track.Event("win_daily_quest_portal", new Dictionary<string, object>{
                {"portal", ("" + Storage.CurrentLand + "-" + scene_id)},
            });
        } else {
            Track.Event("win_portal", new Dictionary<string, object>{
                {"portal", ("" + Storage.CurrentLand + "-" + scene_id)},
                {"level_plays", Storage.getScenePlays(scene_id) + 1},
            });
        }
        // Locking the scene and stopping the bonus freezes the board. The end screen appears four
        // seconds later with the coins the bonus collected, and its button returns to the map.
        scene.locked = true;
        lastGameWasWon = true;
        bonus.Running = false;
        scene.IgnoreNextClick = true;

        Fireworks.SetActive(true);
        DOVirtual.DelayedCall(4, delegate ()
        {
			LevelEndScreenController.show(bonus.CoinsWon, backToMap);
        });

        Storage.addScenePlay(scene_id);
        SoundController.stopSound("music", 3.0f);
        SoundController.playSound("win");
    }

    public void backToMap() {
        // Unpausing first sets Time.timeScale back to 1 before the map loads.
        paused = false;
        if (_isDailyQuest) {
            scene_id = -2; // return to daily quest portal
        }
        SceneManager.LoadScene("map");
    }

    void showErrorMessage() {
        noiseScreen.enabled = true;
        TutorialPopupSmall.Inst.show("game_too_fast_tapping", 4.5f);
        scene.locked = true;
        // The scene stays locked for five seconds while the popup closes after 4.5, so taps stay
        // blocked a little past the message.
        DOVirtual.DelayedCall(5, removeErrorMessage);
    }

    void removeErrorMessage() {
        noiseScreen.enabled = false;
        scene.locked = false;
    }

	public void onBackButton()
	{
        if (_isDailyQuest) {
            Track.Event("quit_daily_quest_portal", new Dictionary<string, object>{
                {"portal", ("" + Storage.CurrentLand + "-" + scene_id)},
            });
        } else {
            Track.Event("quit_portal", new Dictionary<string, object>{
                {"portal", ("" + Storage.CurrentLand + "-" + scene_id)},
                {"difficulty", _difficultySettings.difficulty},
                {"playmode", _difficultySettings.playMode},
                {"searchmode", _difficultySettings.searchMode}
            });
        }

        paused = false;

        SoundController.playSound("click");
        backToMap();
	}

    public void onContinue() {

        SoundController.playSound("click");
        paused = false;
        // Keeps the tap on the continue button from reaching the scene as a search click.
        scene.IgnoreNextClick = true;

        pauseScreen.GetComponent<PopupEffect>().disable();
    }

    public void onPause() {

        SoundController.playSound("click");


        pauseScreen.SetActive(true);
        Scene.Inst.IgnoreNextClick = true;

        paused = true;
	}

    /// <summary>
    /// Pausing locks the scene and sets Time.timeScale to 0, which halts Time.deltaTime-driven
    /// updates and any tweens not set to ignore time scale. Unpausing sets it back to 1.
    /// </summary>
    public bool paused {
        get { return _paused; }
        set {
            _paused = value;
            scene.locked = value;
            if (_paused) {
                Time.timeScale = 0;
            } else {
                Time.timeScale = 1;
            }
        }
    }

    public static string lastPlayedString {
        // Both parts are padded to two digits, so land 3 and scene 7 give "03-07".
        get { return Storage.CurrentLand.ToString("D2") + "-" + scene_id.ToString("D2"); }
    }

    void OnDestroy() {
        SettingsScreen.Event_SetPause -= SetPause;
    }
}
