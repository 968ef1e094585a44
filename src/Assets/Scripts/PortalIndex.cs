using UnityEngine;
using System.Collections.Generic;

// The portal index class supports two purposes. First, it identifies which portal
// the player will go to when walking up to a portal. The second is for being able
// to go back to the previous portal once a realm is complete.
public class PortalIndex {
	public int land;
	public int portal;
	
	public PortalIndex(int a_portal, int a_land = -1) { // assumes current land if a_land is not specified
		if(a_land == -1) {
			a_land = Storage.CurrentLand;
		}
		land = a_land;
		portal = a_portal;
	}

	/// <summary>
	/// The format is "portal-land", so portal 3 of land 1 gives "3-1". Only non-negative values
	/// survive Parse, because a minus sign adds another separator.
	/// </summary>
	public override string ToString()
	{
		return portal + "-" + land;
	}

	/// <summary>
	/// Input without '-' or with non-numeric parts throws.
	/// </summary>
	public static PortalIndex Parse(string a_portalString)
	{
		string[] parsed = a_portalString.Split('-');
		int portal = int.Parse(parsed[0]);
		int land = int.Parse(parsed[1]);
		return new PortalIndex(portal, land);
	}
}

/// <summary>
/// Holds one list of reward strings per scene, indexed by scene number.
/// </summary>
public class PortalInventory {
	List<string>[] _portals;

	public PortalInventory()
	{
		_portals = new List<string>[Storage.sceneCount];
		Clear();
	}
	
	public void Clear()
	{
		for(int i = 0; i < _portals.Length; i++)
		{
			_portals[i] = new List<string>(); // just make new lists instead of clearing the old ones
		}
	}
	
	internal string Data
	{
		get { return convertToString(); }
		set { parse(value); }
	}
	
	/// <summary>
	/// If there are fewer sections than scenes, the data is ignored and the current lists are kept.
	/// Extra sections are ignored. An empty section gives an empty list.
	/// </summary>
	void parse(string a_data)
	{
		// portal[0] | portal[1] | portal[2]
		string[] portals = a_data.Split('|');
		if(portals.Length < _portals.Length) {
			return;
		}
		
		Clear();
		for(int i = 0; i < _portals.Length; i++)
		{
			if(portals[i] != string.Empty)
			{
				string[] rewards = portals[i].Split('*');
				foreach(string reward in rewards)
				{
					_portals[i].Add(reward);
				}
			}
		}
	}
	
	/// <summary>
	/// Every list is followed by '|', including the last. For the two lists [a, b] and [] this
	/// gives "a*b||", and parse accepts the extra empty section.
	/// </summary>
	string convertToString()
	{
		string result = string.Empty;		
		for(int i = 0; i < _portals.Length; i++)
		{
			result += string.Join("*", _portals[i].ToArray());
			result += "|";
		}
		
		return result;
	}
	
	internal List<string> getPortalRewards(int a_index)
	{
		return new List<string>(_portals[a_index]);
	}

	/// <summary>
	/// A portal holds six rewards. When full, the first filler found is swapped for the new item,
	/// which goes at the end. With a_force the list may grow past six. Otherwise the method returns
	/// false and nothing changes.
	/// </summary>
	internal bool addPortalReward(string a_item, int a_index, bool a_force)
	{
		if(_portals[a_index].Count >= 6) // there are already 6 things, ensure we don't go over this.
		{
			for(int i = 0; i < _portals[a_index].Count; i++)
			{
				if(RewardParser.filler_rewards.Contains(_portals[a_index][i]))
				{
					// if we find a filler reward, remove it and add our new item in it's place.
					removePortalReward(_portals[a_index][i], a_index);
					_portals[a_index].Add(a_item);
					return true;
				}
			}
			
			if(a_force)
			{
				_portals[a_index].Add(a_item);
				return true;
			}
			else
			{
				// we couldn't add it, we didn't have room and the force flag is false.
				// presumably the caller will do something to correct the situation.
				return false;
			}
		}
		
		_portals[a_index].Add(a_item);
		return true;
	}
	
	/// <summary>
	/// An index of -1 removes one occurrence from every portal.
	/// </summary>
	internal void removePortalReward(string a_item, int a_index)
	{
		if(a_index != -1)
		{
			_portals[a_index].Remove(a_item); // remove the item
		}
		else
		{
			for(int p = 0; p < _portals.Length; p++)
			{
				_portals[p].Remove(a_item);
			}
		}
	}

	/// <summary>
	/// A portal below six always gains at least one filler and is then raised to three. So 0
	/// becomes 3, 4 becomes 5 and 5 becomes 6.
	/// </summary>
	internal void topOffPortalRewards(int a_portal)
	{
		// full portals are left as they are
		if (_portals[a_portal].Count >= 6)
			return;

		// always add one filler reward
		string filler = RewardParser.generateRandomPortalFillerReward();
		_portals[a_portal].Add(filler);

		// ensure the portal has at least 3 rewards
		while (_portals[a_portal].Count < 3)
		{
			filler = RewardParser.generateRandomPortalFillerReward();
			_portals[a_portal].Add(filler);
		}

		shufflePortal(a_portal); // shuffle the rewards so the filler is mixed in
	}

	/// <summary>
	/// Every portal list is shuffled, whatever a_index is. Each list gets a Fisher-Yates pass.
	/// </summary>
	internal void shufflePortal(int a_index)
	{
		// In the case that the matchmake script was called multiple times, the filler rewards need to be shuffled back in.
		foreach(List<string> portalList in _portals) // shuffle the lists
		{
			for(int i = 0; i < portalList.Count; i++)
			{
				string temp = portalList[i];
				int randomIndex = Random.Range(i, portalList.Count);
				portalList[i] = portalList[randomIndex];
				portalList[randomIndex] = temp;
			}
		}
	}
	
	internal bool IsEmpty(int a_portal)
	{
		return _portals[a_portal].Count == 0;
	}
	
	/// <summary>
	/// Returns the first scene index whose list holds the reward, or -1.
	/// </summary>
	internal int findRewardInPortals(string a_reward)
	{
		for(int i = 0; i < _portals.Length; i++)
		{
			if(_portals[i].Contains(a_reward))
			{
				return i;
			}
		}
		
		return -1;
	}
}
