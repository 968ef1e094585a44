/*
 * Keeps a vertical column of mission buttons on the map in step with the current missions.
 * updateMissions compares existing items with the land's missions, plus the daily mission once the
 * highest unlocked scene passes 9, restacks those that stay, slides out the rest and adds new
 * ones, staggering each animation. The column slides away whenever a panel opens and returns and
 * refreshes when no panel is open. Clicks are ignored while _locked, set on hide and cleared once
 * the staggered animations of the refresh have had time to finish.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MissionQueueController : MonoBehaviour
{
    public GameObject QueueRewardItemPrefab;
    public static MissionQueueController Inst = null;
    public SceneController sceneController;

    private float _initX;
    private bool _locked;
    private RectTransform _rectTransform;
    private List<MissionQueueItem> _itemControllers = new List<MissionQueueItem>();
    public static bool TestMode = false;
    /// <summary>
    /// Slots are 130 units apart, and each animated item starts 0.3 seconds after the one before.
    /// </summary>
    private float _distanceBetweenItems = 130;
    private float _delayBetweenItems = 0.3f;

    public void Init()
    {
        Inst = this;
        _rectTransform = GetComponent<RectTransform>();
        _initX = _rectTransform.anchoredPosition.x;
        updateMissions();

        // Static events; OnDestroy removes these handlers.
        GlobalUICanvas.onPanelOpened += GlobalUICanvas_onPanelOpened;
        GlobalUICanvas.onPanelClosed += GlobalUICanvas_onPanelClosed;
    }

    private void GlobalUICanvas_onPanelClosed(string panel_id)
    {
        // Only when the last open panel has closed.
        if(!GlobalUICanvas.Inst.AnyPanelsOpen)
        {
            Show();
        }
    }

    private void GlobalUICanvas_onPanelOpened(string panel_id)
    {
        Hide();
    }

    void Hide()
    {
        _rectTransform.DOAnchorPosX(_initX + 120, 0.3f).SetEase(Ease.InCubic);
        // Unlocked again at the end of the refresh that follows Show.
        _locked = true;
    }
    
    void Show()
    {
        // The refresh runs only after the column is back in place.
        _rectTransform.DOAnchorPosX(_initX, 0.3f).SetEase(Ease.InCubic).OnComplete(updateMissions);
    }
    
    public void updateMissions()
    {
        float delay = 0;
        float currentY = 0;

        List<Mission> missions = Missions.getLandMissions();
        List<MissionQueueItem> toDestroy = new List<MissionQueueItem>();

        if (Storage.getHighestUnlockedScene(0) > 9)
        {
            missions.Add(Missions.DailyMission);
        }

        if(TestMode)
        {
            toDestroy.Clear();
        }

        foreach (MissionQueueItem item in _itemControllers)
        {
            item.updateHighlight();

            // A kept item takes the next slot and adds stagger only if it actually moved; with
            // items at 0, 130 and 260, removing the first moves the others to 0 and 130.
            if (isOnMissionList(item.Mission, missions) && item.Mission.ShouldShowOnMap)
            {
                if (item.MoveTo(currentY, delay))
                {
                    delay += _delayBetweenItems;
                }
                currentY += _distanceBetweenItems;
            }
            else
            {
                Debug.Log("destroy mission");
               
                item.HideAndDestroy(delay);
                toDestroy.Add(item);
                delay += _delayBetweenItems;
            }
        }

        // Items are dropped from the list after the loop, since changing a list during its foreach
        // throws.
        foreach (MissionQueueItem item in toDestroy)
        {
            _itemControllers.Remove(item);
        }

        // New missions go below the kept ones, continuing the same Y and delay.
        foreach (Mission mission in missions)
        {
            if(mission.ShouldShowOnMap && !isOnMissionQueue(mission))
            {
                GameObject instance = Instantiate(QueueRewardItemPrefab, transform);
                MissionQueueItem itemController = instance.GetComponent<MissionQueueItem>();
                itemController.Init(mission, currentY, delay, mission.IsDailyQuest);
                // The lambda captures this iteration's controller, so each button opens its own
                // mission.
                instance.GetComponent<Button>().onClick.AddListener(() => onClick(itemController));
                _itemControllers.Add(itemController);

                currentY += _distanceBetweenItems;
                delay += _delayBetweenItems;
            }
        }

        // Clicks unlock after the last delay, e.g. two new items on an otherwise unchanged column
        // give 0.6 seconds.
        DOVirtual.DelayedCall(delay, () => { _locked = false; });
    }

    private bool isOnMissionList(Mission a_mission, List<Mission> a_missions)
    {
        // Missions are matched by id, not by reference.
        foreach (Mission mission in a_missions)
        {
            if(a_mission.id == mission.id)
            {
                return true;
            }
        }
        return false;
    }

    private bool isOnMissionQueue(Mission a_mission)
    {
        foreach (MissionQueueItem item in _itemControllers)
        {
            if (a_mission.id == item.Mission.id)
            {
                return true;
            }
        }
        return false;
    }
   
    private void onClick(MissionQueueItem a_controller)
    {
        if(_locked)
        {
            return;
        }

        MissionPopup.Inst.show(a_controller.Mission);
    }
    internal void Highlight(Mission a_mission)
    {
        foreach (MissionQueueItem item in _itemControllers)
        {
            // Unlike the id checks above, this compares mission references.
            if(item.Mission == a_mission)
            {
                item.Highlight();
            }
        }
    }

    private void OnDestroy()
    {
        GlobalUICanvas.onPanelOpened -= GlobalUICanvas_onPanelOpened;
        GlobalUICanvas.onPanelClosed -= GlobalUICanvas_onPanelClosed;
    }
}
