/*
 * Plays a mission as a sequence of dialogue steps over an enlarged copy of the map path and routes
 * the player's answers. show opens the panel and starts a camera transition; once the screen is
 * covered, onTransitionReady hides the map, builds the background, renders the current step
 * through updateScreen and transitions back out. Steps advance by a tap (Update, then moveToNext)
 * or by the next button (onNext), which hands over an item, launches the daily quest scene, or
 * closes and grants a reward. onClose runs the same transition in reverse. updateScreen leaves
 * _hasItem, _item and _reward for onNext to act on, and Init must run before show because it sets
 * the static instance and records the bars' resting positions.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;

public class MissionPopup : MonoBehaviour
{
    /// <summary>
    /// Set in Init; the queue controller opens missions through this instance.
    /// </summary>
    public static MissionPopup Inst;
    public Button next;
    public Button details;
    public GameObject closeButton;
    public TextMeshProUGUI nextButtonText;
    public TextMeshProUGUI characterName;
    public TextMeshProUGUI text;
    public TextMeshProUGUI missionProgress;
    public TextReveal text_textReveal;
    public TextMeshProUGUI missionTitle;
    public RectTransform rewardHolder;
    public RewardHolderController RewardHolderController;
    public GameObject TapToContinue;
    public GameObject Banner;
    public CameraTransition cameraTransition;
    public RectTransform top;
    public RectTransform bottom;
    public MissionCharacterController MissionCharacterController;
    private string _reward = string.Empty;
    private float _topPosY;
    private float _bottomPosY;
    private GameObject _background;
    private bool _hasItem;
    private string _item = string.Empty;
    Action _callback;
    List<MissionMessage> _missionMessages;
    bool _portalRuneAvailableButNoEnergy;
    Mission _mission;
    string _itemForDetails;
    /// <summary>
    /// Seconds since the last accepted tap; a tap is accepted only after more than one second, so a
    /// touch held over several frames advances just one step.
    /// </summary>
    float _timeSinceLastTouch;

    internal void Init()
    {
        Inst = this;
        gameObject.SetActive(false);
        _topPosY = top.anchoredPosition.y;
        _bottomPosY = bottom.anchoredPosition.y;

        // Zero-duration tweens park the top bar 80 units above and the bottom bar 230 below their
        // resting spots, ready for show to slide them in.
        top.DOAnchorPosY(_topPosY + 80, 0);
        bottom.DOAnchorPosY(_bottomPosY - 230, 0);
        RewardHolderController.Init();
        MissionCharacterController.Init();
    }

    private void Awake()
    {
        // The buttons are wired once; what next does is decided at click time from the state
        // updateScreen left behind.
        details.onClick.AddListener(onDetails);
        next.onClick.AddListener(onNext);
    }

    private void onDetails()
    {
        // The popup closes first, then the collection screen opens on the item the current step
        // asks for.
        onClose();
        CollectionScreen.Inst.showItemDetail(_itemForDetails, false, true, _mission);
    }

    internal void show(Mission a_mission, Action a_callback = null)
    {
        _callback = a_callback;

        gameObject.SetActive(true);
        RewardHolderController.Hide(true);

        _mission = a_mission;
        setMissionProgress();

        // In test mode the mission restarts from its first step on every show.
        if (MissionQueueController.TestMode)
        {
            _mission.CurrentStep = 0;
        }

        GlobalUICanvas.Inst.PanelIsOpen("MissionPopup");
        text.text = string.Empty;
        missionTitle.text = string.Empty;
        characterName.text = string.Empty;
        TapToContinue.SetActive(false);
        next.gameObject.SetActive(false);
        details.gameObject.SetActive(false);
        closeButton.SetActive(false);
        gameObject.SetActive(true);
        // Both bars slide back to the resting positions recorded in Init over half a second.
        top.DOAnchorPosY(_topPosY, 0.5f).SetEase(Ease.OutSine);
        bottom.DOAnchorPosY(_bottomPosY, 0.5f).SetEase(Ease.OutSine);
        // Content is filled in only in onTransitionReady, while the transition covers the screen.
        cameraTransition.TransitionIn(onTransitionReady); 
    }

    private void onTransitionReady()
    {
        MapController.Inst.Hide();
        setBackground();
        updateScreen();
        cameraTransition.TransitionOut();
    }

    private void setBackground()
    {
        // The background is a clone of the map path, placed beside the popup at three times the
        // scale of the path's parent.
        _background = Instantiate(MapController.Inst.Path.gameObject);
        _background.transform.SetParent(gameObject.transform.parent);
        _background.transform.position = Vector3.zero;
        _background.transform.localScale = MapController.Inst.Path.transform.parent.localScale * 3;

        // 2.3 is the default y; when the per-land lookup "land_<n>_quest_map_pos" gives non-empty
        // text such as "1.5", it is parsed with invariant culture and y becomes 1.5.
        float offset = 2.3f;
        string quest_map_offset_setting = Translations.translate("land_" + Storage.CurrentLand + "_quest_map_pos");
        if (quest_map_offset_setting != string.Empty)
        {
            offset = float.Parse(quest_map_offset_setting, System.Globalization.CultureInfo.InvariantCulture);
        }
        _background.transform.localPosition = new Vector3(0, offset, 0);
        _background.SetActive(true);
    }

    private void Update()
    {
        _timeSinceLastTouch += Time.deltaTime;
        // A touch or left click counts only while tap-to-continue is visible.
        if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
        {
            if (TapToContinue.activeSelf && _timeSinceLastTouch > 1)
            {
                _timeSinceLastTouch = 0;
                moveToNext();
            }
        }
    }

    void moveToNext()
    {
        // No bound check here: updateScreen indexes MissionSteps with CurrentStep, so the list
        // must reach an empty step, which closes the popup, before running out.
        _mission.CurrentStep++;
        updateScreen();
    }

    void updateScreen()
    {
        Debug.Log("Mission: "  + _mission.Title);
        Debug.Log("Step: " +  _mission.CurrentStep);
        Debug.Log("Count: " + _mission.MissionSteps.Count);
        MissionStep step = _mission.MissionSteps[_mission.CurrentStep];
        setMissionProgress();

        // An empty step ends the dialogue and closes the popup.
        if (step.isEmpty)
        {
            onClose();
            return;
        }

        missionTitle.text = _mission.Title;
        characterName.text = step.character;
        text_textReveal.text = step.text;
        // Cleared for every step so onNext never acts on a previous step's item or reward.
        _hasItem = false;
        _reward = string.Empty;

        // Cases are tried in order: item step, reward step, daily quest, plain dialogue. For an
        // item, an owner gets the give button and banner, anyone else the details button; the item
        // is shown as a reward either way.
        if (step.item_id != string.Empty)
        {
            _itemForDetails = step.item_id;
            _hasItem = Storage.HasInventoryItem(step.item_id, true);
            if (MissionQueueController.TestMode)
            {
                _hasItem = true;
            }
            _item = step.item_id;
            if(_hasItem)
            {
                nextButtonText.text = Translations.translate("mission_screen_button_give");
                Banner.SetActive(true);
                next.gameObject.SetActive(true);
            }
            else
            {
                next.gameObject.SetActive(false);
                Banner.SetActive(false);
            } 
            TapToContinue.SetActive(false);
            details.gameObject.SetActive(!_hasItem);
            RewardHolderController.Show(RewardParser.makeItemReward(step.item_id));
        }
        else if (step.reward != string.Empty)
        {
            _reward = step.reward;
            RewardHolderController.Show(_reward);
            Banner.SetActive(false);
            TapToContinue.SetActive(false);
            next.gameObject.SetActive(true);
            details.gameObject.SetActive(false);
            nextButtonText.text = Translations.translate("mission_screen_button_take");
        }
        else if (_mission.IsDailyQuest)
        {
            nextButtonText.text = Translations.translate("mission_screen_daily_quest");
            RewardHolderController.Hide();
            TapToContinue.SetActive(false);
            next.gameObject.SetActive(true);
            details.gameObject.SetActive(false);
            closeButton.SetActive(true);
        }
        else
        {
            RewardHolderController.Hide();
            TapToContinue.SetActive(true);
            next.gameObject.SetActive(false);
            details.gameObject.SetActive(false);
        }

        MissionCharacter character = MissionCharactersConfig.getCharacter(step.character);
        MissionCharacterController.Show(character, step.effect);

        // In a test run, whichever control is visible is pressed automatically after half a
        // second.
        if (SceneController.isTestRun)
        {
            if(next.gameObject.activeSelf)
            {
                DOVirtual.DelayedCall(0.5f, onNext);
            }
            if (details.gameObject.activeSelf)
            {
                DOVirtual.DelayedCall(0.5f, onClose);
            }
            if(TapToContinue.gameObject.activeSelf)
            {
                DOVirtual.DelayedCall(0.5f, moveToNext);
            }
        }
    }

    private void onNext()
    {
        // Resetting the tap timer keeps this click from also counting as a tap on the next step.
        _timeSinceLastTouch = 0;
        setMissionProgress();

        // A daily quest before its last step loads the "game" scene instead of advancing here.
        if (_mission.IsDailyQuest && !_mission.IsLastStep)
        {
            GlobalUICanvas.Inst.PanelIsClosed("MissionPopup");
            HiddenObjectGame.scene_id = -2;
            SceneManager.LoadScene("game");
        }
        else if (_hasItem)
        {
            // The item is taken from the inventory, then the mission advances and the next step is
            // rendered at once.
            Storage.RemoveInventoryItem(_item, true);
            _item = string.Empty;
            _mission.CurrentStep++;
            updateScreen();

            string event_name = "mission_step";
            Dictionary<string, object> event_data = new Dictionary<string, object>();
            // The portal is sent as land and start portal joined by a dash, e.g. land 2 and portal
            // 5 give "2-5".
            event_data.Add("portal", _mission.Land + "-" + _mission.StartPortal);
            event_data.Add("title", _mission.Title);
            event_data.Add("total_items", _mission.AllItems.Count);
            event_data.Add("items_found", _mission.CompletedItems.Count);
            Track.Event(event_name, event_data);
        }
        else
        {
            onClose(); 
            if (_callback != null)
            {
                _callback();
            }
            // The reward screen opens only after closing, and CurrentStep moves past the reward
            // step so the next show starts after it.
            if (_reward != string.Empty)
            {
                SceneController.Inst.showRewardScreen(_reward, RewardScreen.RewardSource.mission);
                _reward = string.Empty;
                _mission.CurrentStep++;
            }
        }

        Debug.Log("Store PROGRESS");
    }

    private void setMissionProgress()
    {
        // Daily quests count steps out of 3 (CurrentStep 1 shows "1/3"); other missions count
        // completed items out of all items, e.g. "2/5".
        int maximum = 0;
        int progress = 0;

        if (_mission.IsDailyQuest)
        {
            maximum = 3;
            progress = _mission.CurrentStep;
        }
        else
        {
            maximum = _mission.AllItems.Count;
            progress = _mission.CompletedItems.Count;
        }

        missionProgress.text = progress + "/" + maximum;
        // The counter's parent is hidden when the maximum is 0, as for a mission without items.
        missionProgress.transform.parent.gameObject.SetActive(maximum != 0);
    }

    public void onClose()
    {
        // The bars slide out alongside the camera transition; the popup deactivates when the
        // bottom bar finishes.
        cameraTransition.TransitionIn(onCloseTransitionReady);

        RewardHolderController.Hide();
        SoundController.playSound("click");
        top.DOAnchorPosY(_topPosY + 80, 0.5f).SetEase(Ease.InCirc);
        bottom.DOAnchorPosY(_bottomPosY - 230, 0.5f).SetEase(Ease.InCirc).OnComplete(() => { gameObject.SetActive(false); });
    }

    private void onCloseTransitionReady()
    {
        // With the screen covered, the map returns, the background clone is destroyed and the
        // character hidden; in a test run pending popups show one second later.
        MapController.Inst.Show();

        GlobalUICanvas.Inst.PanelIsClosed("MissionPopup");
        text.text = string.Empty;
        if(_background != null)
        {
            Destroy(_background);
            _background = null;
        }
        MissionCharacterController.Hide();
        cameraTransition.TransitionOut();

        if (SceneController.isTestRun)
        {
            DOVirtual.DelayedCall(1, SceneController.Inst.showPopups);
        }
    }
}
