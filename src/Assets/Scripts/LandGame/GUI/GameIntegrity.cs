/*
 * Finds items that the current land needs but that exist nowhere, and puts them back into portals.
 * buildNeededList lists every expected item: each collection item, 19 runes, the current land's
 * gem, and each mission item tagged with a "_mission" suffix. removeLocatedItems then strikes out
 * one entry for each copy accounted for elsewhere. What is left is logged, tracked and re-added to
 * random portals with the suffix stripped, and PlayerPrefs are saved. If nothing is left, only the
 * log and the tracking event happen.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

class GameIntegrity
{
	/// <summary>
	/// Shared between the two steps. buildNeededList must run first because it creates the list.
	/// </summary>
	static List<string> _neededItems;

	public static void CheckAndFixItemIntegrity()
	{
		buildNeededList();
		removeLocatedItems();

		if(_neededItems.Count > 0)
		{
			Storage.Log("<color=red>Lost items: " + string.Join(" ", _neededItems.ToArray()) + "</color>");

			string name = "integrity_check";
			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("land", Storage.CurrentLand);
			param.Add("missing objects", string.Join(" ", _neededItems.ToArray()));
			param.Add("total_missing_items", _neededItems.Count);
			Track.Event(name, param);

			foreach(string item in _neededItems)
			{
				// The suffix only keeps mission entries apart from collection items with the same
				// id, e.g. "key_mission" is placed back as "key".
				bool is_mission_item = item.EndsWith("_mission");
				string item_id = item;
				if(is_mission_item)
				{
					item_id = item_id.Replace("_mission", string.Empty);
				}

				Storage.addLostItemToRandomPortal(item_id);
			}
			PlayerPrefs.Save();
		}
		else
		{
			
			Storage.Log("<color=green>Lost items: none</color>");
			
			string name = "integrity_check";
			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("land", Storage.CurrentLand);
			param.Add("missing objects", string.Empty);
			param.Add("total_missing_items", 0);
			Track.Event(name, param);
		}
	}

	private static void buildNeededList()
	{
		_neededItems = new List<string>();

		List<Collection> collections = ItemsAndCollections.collections;
		foreach(Collection col in collections)
		{
			foreach(CollectionItem item in col.items)
			{
				_neededItems.Add(item.id);
			}
		}

		//equal to number of portals (-1 for the library) so all available runes can be found
		for(int i = 0; i < 19; i++)
		{
			_neededItems.Add("rune_stone");
		}
		//only one gem needed to complete a land
		_neededItems.Add("gem_" + Storage.CurrentLand);

		List<Mission> missions = Missions.getLandMissions(-1);
		foreach(Mission mission in missions)
		{
			List<string> mission_items = mission.AllItems;
			foreach(string mi in mission_items)
			{
				_neededItems.Add(mi + "_mission");
			}
		}
	}

	private static void removeLocatedItems()
	{
		//remove a rune for each available portal
		int highest_unlocked_scene = Storage.getHighestUnlockedScene();
		// List.Remove drops only the first match, so duplicates count down one at a time. For
		// example, 19 runes with highest unlocked scene 5 leave 14 runes needed.
		for(int scene = 0; scene < highest_unlocked_scene; scene++)
		{
			if(_neededItems.Remove("rune_stone") == false)
			{
				//too many runes in this land
				Storage.Log("too many runes in this land");
			}
		}
		if(Storage.CurrentLand < Storage.UnlockedLands)
		{
			if(_neededItems.Remove("gem_" + Storage.CurrentLand) == false)
			{
				//too many gems in this land
				Storage.Log("too many gems in this land");
				
			}
		}

		// Iterates backwards because entries are removed inside the loop.
		for(int i = _neededItems.Count - 1; i >= 0; i--)
		{
			if(Storage.HasInventoryItem(_neededItems[i]))
			{
				_neededItems.Remove(_neededItems[i]);
			}
		}

		// For each entry that the flagged inventory check reports as held, its "_mission"
		// counterpart is struck out.
		for(int i = _neededItems.Count - 1; i >= 0; i--)
		{
			if(Storage.HasInventoryItem(_neededItems[i], true))
			{
				_neededItems.Remove(_neededItems[i] + "_mission");
			}
		}

		List<Mission> missions = Missions.getLandMissions(-1);
		foreach(Mission _mission in missions)
		{
			List<string> completed_items = _mission.CompletedItems;
			foreach(string item in completed_items)
			{
				_neededItems.Remove(item + "_mission");
			}

			// Rewards of unfinished missions and collections are still to be granted, so they
			// count as located.
			if(_mission.IsCompleted == false)
			{
				removeRewardFromNeededItems(_mission.Reward);
				removeRewardFromNeededItems(_mission.Reward + "_mission");
			}
		}
		
		List<Collection> collections = ItemsAndCollections.collections;
		foreach(Collection col in collections)
		{
			if(col.isComplete == false)
			{
				removeRewardFromNeededItems(col.reward);
				removeRewardFromNeededItems(col.reward + "_mission");
			}

		}

		for(int scene = 0; scene <= 19; scene++)
		{
			List<string> rewards = Storage.getPortalRewards(scene);
			foreach(string reward in rewards)
			{
				removeRewardFromNeededItems(reward);
				removeRewardFromNeededItems(reward + "_mission");
			}
		}

	}

	/// <summary>
	/// Only rewards of the form "item:&lt;id&gt;" name an item. For example, "item:gem_2" removes
	/// "gem_2", and the appended suffix turns "item:x_mission" into "x_mission". Rewards that are
	/// shorter or have another prefix are ignored.
	/// </summary>
	private static void removeRewardFromNeededItems(string a_reward)
	{
		if(a_reward.Length > 5 && a_reward.Substring(0,5) == "item:")
		{
			string item_id = a_reward.Substring(5);
			_neededItems.Remove(item_id);
		}
	}
}
