/*
 * Builds the static mission list from the shared XML. A row with a portal attribute starts a new
 * mission, and every row up to the next start adds one step to it. Queries filter this list by
 * land, completion, needed item or reward, and group order decides which missions stay locked. The
 * daily mission is not in the list; a fresh one is built on each read of DailyMission.
 */
using UnityEngine;
using System.Collections.Generic;

public class Missions {
    public static List<Mission> _missions;

    public static void Init(XMLNode a_node) {
        _missions = new List<Mission>();

        int count = a_node.GetNodeList("data>0>missions>0>m").Count;
        Mission m = null;
        // Rows before the first portal row add nothing, since m is still null.
        for (int i = 0; i < count; ++i) {
            string portal = a_node.GetValue("data>0>missions>0>m>" + i + ">@portal");
            // The pending mission is stored before it is replaced; the final one is stored after
            // the loop.
            if (portal != string.Empty) { // new mission
                storeMission(m); // save last mission
                // The portal text is land-portal, so "1-4" gives land 1 and start portal 4. The
                // mission id is the row index i, so stored progress is tied to the XML row order.
                string[] split = portal.Split('-');
                int land = int.Parse(split[0]);
                int startPortal = int.Parse(split[1]);
                string title = a_node.GetValue("data>0>missions>0>m>" + i + ">@title");
                string group = a_node.GetValue("data>0>missions>0>m>" + i + ">@group");
                m = new Mission(title, startPortal, land, i, group);
            }
            if (m != null) {
                MissionStep ms = new MissionStep();
                ms.character = a_node.GetValue("data>0>missions>0>m>" + i + ">@character");
                ms.text = a_node.GetValue("data>0>missions>0>m>" + i + ">@text");
                ms.item_id = a_node.GetValue("data>0>missions>0>m>" + i + ">@item_id");
                ms.reward = a_node.GetValue("data>0>missions>0>m>" + i + ">@reward");
                // A step's index is its position within its mission, starting at 0.
                ms.index = m.MissionSteps.Count;
                ms.effect = a_node.GetValue("data>0>missions>0>m>" + i + ">@effect");
                // A step with neither text nor character is marked empty, but it may still carry
                // an item or reward.
                if (ms.text == string.Empty && ms.character == string.Empty) {
                    ms.isEmpty = true;
                }
                // The mission's reward is the last non-empty step reward.
                if (ms.reward != string.Empty) {
                    m.Reward = ms.reward;
                }
                m.MissionSteps.Add(ms);
            }
        }
        storeMission(m);
    }

	/// <summary>
	/// A grouped mission is locked while any earlier mission of the same group is unfinished. The
	/// first mission and ungrouped ones are never locked. A mission missing from the list gets
	/// index -1, so the loop starts at -2, runs zero times and returns false.
	/// </summary>
	internal static bool isLockedBecauseOfGroup(Mission a_mission){
		int idx = _missions.IndexOf (a_mission);
		if (idx == 0) {
			return false;
		}

		if (a_mission.Group == string.Empty || a_mission.Group == null) {
			return false;
		}

		for (int i = (idx-1); i>=0; i--) {
			Mission m = _missions [i];
			if (m.Group == a_mission.Group && m.IsCompleted == false) {
				return true;
			}
		}
		return false;
	}

    static void storeMission(Mission m) {
        if (m != null) {
            _missions.Add(m);
        }
    }

    public static List<Mission> getLandMissions(int a_land = -1) {
        if (a_land == -1) {
            a_land = Storage.CurrentLand;
        }
        List<Mission> landMissions = new List<Mission>();
        foreach (Mission m in _missions) {
            if (m.Land == a_land || a_land == -2) {
                landMissions.Add(m);
            }
        }
        return landMissions;
    }

	public static Mission DailyMission {
		get {
			// This builds one intro step, two intermezzo steps and a final step with the chest
			// reward, none of which needs an item.
			int intermezzoStepCount = 2;
			Mission m = new Mission(Translations.translate("daily_quest_title"), 0, Storage.CurrentLand, Mission.DAILY_MISSION_ID, string.Empty);
			m.Reward = "item:treasure_chest";
            int stepCount = 2 + intermezzoStepCount;
			for (int i=0; i<stepCount; ++i) {
				MissionStep ms = new MissionStep();
				ms.item_id = string.Empty;
				ms.character = "Treasure Goblin";
				if (i==0) {
					ms.reward = string.Empty;
                    ms.text = Translations.translate("daily_quest_intro");
				} else if (i+1==stepCount) {
					ms.reward = "item:treasure_chest";
                    ms.text = Translations.translate("daily_quest_end");
                } else {
					ms.reward = string.Empty;
                    ms.text = Translations.translate("daily_quest_intermezzo");
                }
				m.MissionSteps.Add(ms);
			}
			return m;
		}
	}

	public static List<Mission> getCompletedMissions(int a_land = -1) {
        if (a_land == -1) {
            a_land = Storage.CurrentLand;
        }
        List<Mission> completedMissions = new List<Mission>();
        foreach (Mission m in _missions) {
            if (m.Land == a_land || a_land == -2) {
                if (m.IsCompleted) {
                    completedMissions.Add(m);
                }
            }
        }
        return completedMissions;
    }

    /// <summary>
    /// Returns the first mission in list order, across all lands, whose next item step wants this
    /// item.
    /// </summary>
    public static Mission MissionNeedsItem(string a_item_id) {
        int count = _missions.Count;
        for (int i = 0; i < count; ++i) {
            Mission m = _missions[i];
            if (m.CanUseItem(a_item_id) == true) {
                return m;
            }
        }
        return null;
    }

	/// <summary>
	/// Every step counts here, including ones already completed.
	/// </summary>
	public static bool isItemUsedInCurrentLand(string a_item){
		foreach (Mission msn in getLandMissions()) {
			foreach (MissionStep ms in msn.MissionSteps) {
				if(ms.item_id == a_item){
					return true;
				}
			}
		}
		return false;
	}

    public List<Mission> availableMissions() {
        List<Mission> result = new List<Mission>();
        foreach (Mission m in _missions) {
            if (m.Land == Storage.CurrentLand) {
                if (Storage.isSceneLocked(m.StartPortal) == false) {
                    if (m.IsCompleted == false) {
                        result.Add(m);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the first mission matching both land and start portal, or null.
    /// </summary>
    public static Mission getMission(int a_land, int a_portal) {
        foreach (Mission m in _missions) {
            if (m.Land == a_land && m.StartPortal == a_portal) {
                return m;
            }
        }
        return null;
    }

	/// <summary>
	/// Only missions currently shown on the map count.
	/// </summary>
	internal static Mission getActiveMissionWithReward(string a_reward){
		foreach(Mission m in Missions._missions) {
			if (m.Land == Storage.CurrentLand) {
				if (m.Reward == a_reward) {
					if (m.ShouldShowOnMap) {
						return m;
					}
				}
			}
		}
		return null;
	}
}
