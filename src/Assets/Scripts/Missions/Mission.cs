/*
 * A mission is an ordered list of steps plus a current-step index. The index is read from Storage
 * when the mission is built and written back on every change. The needed, completed and all-items
 * views skip steps without an item id. Map visibility combines completion, start-portal lock and
 * group order from Missions.
 */
using UnityEngine;
using System.Collections.Generic;
public class Mission {
    public const int DAILY_MISSION_ID = -1;
    public List<MissionStep> MissionSteps;
    public string Title;
    public int Land;
    public int StartPortal;
    public int id = -1;
    public string Reward = string.Empty;
    public string Group = string.Empty;

    int _currentStep;

    public Mission(string a_title, int a_startPortal, int a_land, int a_id, string a_group) {
        MissionSteps = new List<MissionStep>();
        Title = a_title;
        StartPortal = a_startPortal;
        Land = a_land;
        id = a_id;
        // Progress is keyed by id, so every daily mission built with id -1 shares one stored
        // value.
        _currentStep = Storage.GetMissionProgress(id);
        Group = a_group;
    }

    public string[] StillNeededItems {
        get {
            List<string> items = new List<string>();
            for (int i = CurrentStep; i < MissionSteps.Count; ++i) {
                if (MissionSteps[i].item_id != string.Empty) {
                    items.Add(MissionSteps[i].item_id);
                }
            }
            return items.ToArray();
        }
    }

    public List<string> CompletedItems {
        get {
            List<string> items = new List<string>();
            for (int i = 0; i < CurrentStep; ++i) {
                if (MissionSteps[i].item_id != string.Empty) {
                    items.Add(MissionSteps[i].item_id);
                }
            }
            return items;
        }
    }

    public List<string> AllItems {
        get {
            List<string> items = new List<string>();
            for (int i = 0; i < MissionSteps.Count; ++i) {
                if (MissionSteps[i].item_id != string.Empty) {
                    items.Add(MissionSteps[i].item_id);
                }
            }
            return items;
        }
    }

    public MissionStep nextNeededItem {
        get {
            // Returns null once past the last step, and also when the current step carries no
            // item.
            if (CurrentStep < MissionSteps.Count && CurrentStep >= 0 && MissionSteps[CurrentStep].item_id != string.Empty) {
                return MissionSteps[CurrentStep];
            }
            return null;
        }
    }

    /// <summary>
    /// Only the first item-bearing step from the current one counts. With remaining items a then b,
    /// CanUseItem("b") is false until a's step is passed.
    /// </summary>
    public bool CanUseItem(string a_item_id) {
        for (int i = CurrentStep; i < MissionSteps.Count; ++i) {
            if (MissionSteps[i].item_id != string.Empty) {
                if (MissionSteps[i].item_id == a_item_id) {
                    return true;
                } else {
                    return false;
                }
            }
        }
        return false;
    }

	public bool IsCompleted {
		get {
			int p = Storage.GetMissionProgress (id);
			// Reads the stored value rather than _currentStep, so progress stored through another
			// Mission with the same id is seen.
			return (p >= MissionSteps.Count);
		}
	}

	public bool ShouldShowOnMap {
		get {
			// Test mode shows every mission whatever its state.
			if (MissionQueueController.TestMode == true) {
				return true;
			}
			if (IsCompleted) {
				return false;
			}
			if (Storage.isSceneLocked (StartPortal)) {
				return false;
			}
			if (Missions.isLockedBecauseOfGroup (this)) {
				return false;
			}
			return true;
		}
	}

	internal void StoreProgress() {
		Storage.SetMissionProgress (id, CurrentStep);
	}

    /// <summary>
    /// The value is capped at the step count, which means completed: with 4 steps, setting 9 stores
    /// 4. Negative values are not capped, and the setter persists at once.
    /// </summary>
    public int CurrentStep {
        get {
            if (_currentStep >= MissionSteps.Count) {
                _currentStep = MissionSteps.Count;
            }
            return _currentStep;
        }
        set {
            if (value >= MissionSteps.Count) {
                value = MissionSteps.Count;
            }
            _currentStep = value;
            StoreProgress();
        }
    }

	internal bool IsDailyQuest { get {
			return id == DAILY_MISSION_ID;
		}
	}

	public bool IsLastStep { get {
			// With 4 steps the last step is index 3. A completed mission, with CurrentStep 4, is
			// not on its last step.
			return (CurrentStep == MissionSteps.Count - 1);
		}
	}
}
