/*
 * Loads item and collection definitions from an XML streaming asset whenever the current land
 * changes, registers purchasable items in the IAP product list, and passes the same parsed XML on
 * to Missions.Init. The other members query these lists to find items, the current land's
 * collections, and the collection a pickup would complete. loadItemsToPortals places items into
 * portals of newly added sets only, using Storage's old and current set counts, and grants
 * starting rings on a fresh profile. Init must run before any query, since it creates the lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ItemsAndCollections
{
	static List<Collection> _collections;
	public static List<CollectionItem> collectionItems;
	public static int land_id = -1;

	internal static void loadItemsToPortals() {
		// Work is only needed on a fresh profile or when the set count has grown since the last
		// run.
		if (Storage.IsFreshPlayerPrefs == false && Storage.oldSetCount == Storage.setCount) {
			// no new sets available
			return;
		}

		foreach (CollectionItem item in collectionItems) {
			if (item.location_portals != null && item.location_portals != string.Empty) {
				// location_portals is a comma list of set-portal pairs. "2-5,3-1" targets portal 5
				// of set 2 and portal 1 of set 3, but only sets in the new range from oldSetCount
				// up to setCount are filled.
				string[] split = item.location_portals.Split(new [] {','});
				foreach (string sp in split) {
					string[] xy = sp.Split(new [] {'-'});
					int set = int.Parse(xy[0]);
					int portal = int.Parse(xy[1]);
					if (set >= Storage.oldSetCount && set < Storage.setCount) {
						Storage.addPortalReward(RewardParser.makeItemReward(item.id), portal, true, set);
					}
				}
			}
		}
		// After the explicit rewards are placed, every portal of each new set also gets filler
		// items.
		for (int set=0; set<Storage.setCount; ++set) {
			if (set >= Storage.oldSetCount) {
				for (int portal = 0; portal < Storage.sceneCount; ++portal) {
					Storage.addPortalFillerItems(portal, set);
				}
			}
		}
		// A fresh profile gets four fire rings and zero coins. The flag is then cleared so this
		// happens once.
		if (Storage.IsFreshPlayerPrefs) {
			Storage.AddInventoryItem ("ring_fire");
			Storage.AddInventoryItem ("ring_fire");
			Storage.AddInventoryItem ("ring_fire");
			Storage.AddInventoryItem ("ring_fire");
			Storage.Coins = 0;
			Storage.IsFreshPlayerPrefs = false;
		}
		// Recording the set count and saving makes the next call return early until more sets
		// exist.
		Storage.oldSetCount = Storage.setCount;
		PlayerPrefs.Save ();
	}

	internal static List<CollectionItem> getItemsOfType(ItemType a_itemType) {
		List<CollectionItem> cis = new List<CollectionItem>();
		foreach (CollectionItem item in collectionItems) {
			if (item.type == a_itemType) {
				cis.Add (item);
			}
		}
		return cis;
	}

	/// <summary>
	/// Each read builds a new list holding only the current land's collections. The per-collection
	/// lookups below go through it.
	/// </summary>
	public static List<Collection> collections {
		get {
			List<Collection> myCollections = new List<Collection> ();
			foreach (Collection c in _collections) {
				if (c.land == Storage.CurrentLand) {
					myCollections.Add (c);
				}
			}
			return myCollections;
		}
	}

	/// <summary>
	/// a_land -1 means the current land and -2 means every land. With a_onlyFound only items held
	/// in inventory are counted; otherwise every slot is counted.
	/// </summary>
	public static int getCollectionItemsCount(bool a_onlyFound, int a_land=-1){
		if (a_land == -1) {
			a_land = Storage.CurrentLand;
		}
		int count = 0;
		foreach (Collection c in _collections) {
			if (c.land == a_land || a_land == -2) {
				foreach (CollectionItem ci in c.items) {
					if (a_onlyFound && Storage.HasInventoryItem(ci.id)) {
						count++;
					} else if (!a_onlyFound) {
						count++;
					}
				}
			}
		}
		return count;
	}
		
	public static void Init() {

		// Reloads only when the land differs from the last load. land_id starts at -1, so the
		// first call always loads.
		if (ItemsAndCollections.land_id == Storage.CurrentLand) {
			return;
		}
		ItemsAndCollections.land_id = Storage.CurrentLand;

		_collections = new List<Collection> ();
		collectionItems = new List<CollectionItem> ();

		string xmlText = StreamingAssetLoader.Inst().LoadXML_Sync("ItemsAndCollections");
		XMLParser parser = new XMLParser();
		XMLNode xmlNode = parser.Parse(xmlText);

		// items
		int count = xmlNode.GetNodeList("data>0>items>0>item").Count;
		for (int i=0; i<count; ++i) {
			CollectionItem ci = new CollectionItem();
			ci.id = xmlNode.GetValue("data>0>items>0>item>"+i+">@id");
			ci.name = xmlNode.GetValue("data>0>items>0>item>"+i+">@name");
			// The type text is lowercased before Enum.Parse, so it must match a lowercase ItemType
			// name. Any other value throws.
			ci.type = (ItemType)Enum.Parse(typeof(ItemType), xmlNode.GetValue("data>0>items>0>item>"+i+">@type").ToLower());
			ci.description = xmlNode.GetValue("data>0>items>0>item>"+i+">@description");
			ci.location_portals = xmlNode.GetValue("data>0>items>0>item>"+i+">@portal");
			string price = xmlNode.GetValue("data>0>items>0>item>"+i+">@price");
            // A price is a plain number, empty (the default price is kept), or action:reward split
            // at the first colon only. An unrecognized action leaves price and reward unset.
            string[] cut = price.Split(new [] {':'}, 2);
            if (cut.Length == 1)
            {
                if (price != string.Empty)
                    ci.price = int.Parse(price);
            }
            else
            {
                string action = cut[0];
                switch (action)
                {
                    case "ad":
                        ci.reward = cut[1];
                        ci.price = CollectionItem.PRICE_AD;
                        break;
                    case "iap_consumable":
                        // A price of -3 marks an in-app purchase item, and the store product id is
                        // derived from the item id.
                        ci.price = -3;
                        ci.reward = cut[1];
                        IAP.products.Add(new UnityEngine.Purchasing.ProductDefinition(IAP.makeGameSpecificProductID(ci.id), UnityEngine.Purchasing.ProductType.Consumable));
                        break;
                    case "iap_nonconsumable":
                        ci.price = -3;
                        ci.reward = cut[1];
                        IAP.products.Add(new UnityEngine.Purchasing.ProductDefinition(IAP.makeGameSpecificProductID(ci.id), UnityEngine.Purchasing.ProductType.NonConsumable));
                        break;
                }
            }
			collectionItems.Add(ci);
		}
        
        // collections
        count = xmlNode.GetNodeList("data>0>collections>0>collection").Count;
		for (int i=0; i<count; ++i) {
			Collection c = new Collection();
			c.name = xmlNode.GetValue("data>0>collections>0>collection>"+i+">@name");
			c.reward = xmlNode.GetValue("data>0>collections>0>collection>"+i+">@reward");
			c.land = int.Parse(xmlNode.GetValue("data>0>collections>0>collection>"+i+">@land"));
			// Every collection reads exactly five slots, item1 to item5. An unknown id is logged
			// but still added as null, so code walking c.items meets null entries.
			for (int j=1; j<=5; ++j) {
				string item_id = xmlNode.GetValue("data>0>collections>0>collection>"+i+">@item"+j);
				CollectionItem ci4c = getItem(item_id); 
				c.items.Add(ci4c);
				if (ci4c == null) {
					Debug.Log("<color=red> Fatal ItemsAndCollections error:</color> Item '" + item_id + "' from '" + c.name + "' does not exist.");
				}
			}
			c.reward = xmlNode.GetValue("data>0>collections>0>collection>"+i+">@reward");
			_collections.Add(c);
		}

		// Missions are parsed from the same document, so they reload together with the items on a
		// land change.
		Missions.Init(xmlNode);
	}

	internal static Collection getCollectionWithItem(string a_id){
		foreach (Collection c in ItemsAndCollections.collections) {
			foreach (CollectionItem ci in c.items) {
				if (ci != null && ci.id == a_id) {
					return c;
				}
			}
		}
		return null;
	}

	internal static Collection getCollectionWithReward(string a_reward){
		foreach (Collection c in ItemsAndCollections.collections) {
			if (c.reward == a_reward) {
				return c;
			}
		}
		return null;
	}

    public static CollectionItem getItem(string a_id) {
		Debug.Log(a_id);
        // A linear search by id that returns null when nothing matches.
        return collectionItems.Find((CollectionItem item) => item.id == a_id);
    }

    /// <summary>
    /// Matches a collection only when a_id is its single missing item, so collecting it completes
    /// the set. The collection id replaces spaces with underscores, turning "Old Coins" into
    /// "Old_Coins".
    /// </summary>
    internal static string CollectionRewardFor(string a_id, out string collection_id, out Collection collection) {
		foreach (Collection c in ItemsAndCollections.collections) {
			if (lastMissingItemInCollection(c) == a_id) {
				collection_id = c.name.Replace(' ', '_');
				collection = c;
				return c.reward;
			}
		}
		collection_id = string.Empty;
		collection = null;
		return string.Empty;
	}

	internal static bool doesCollectionRewardExist(string a_reward){
		foreach (Collection c in ItemsAndCollections.collections) {
			if (c.reward == a_reward) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Items already owned are skipped, and every missing item must sit in a portal that is not
	/// locked. A collection with no items returns true.
	/// </summary>
	internal static bool areAllItemsInUnlockedPortals(Collection a_collection){
		foreach (CollectionItem c in a_collection.items) {
			if (Storage.HasInventoryItem(c.id) == false) {
				int portal = Storage.findRewardInPortals(RewardParser.makeItemReward(c.id));
				// not in any portal
				if (portal == -1) {
					return false;
				}
				if (Storage.isSceneLocked(portal)) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the first unowned item in slot order, or null when all are owned.
	/// </summary>
	internal static CollectionItem getItemStillInCollection(Collection a_collection){
		foreach (CollectionItem c in a_collection.items) {
			if (Storage.HasInventoryItem(c.id) == false) {
				return c;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns an id only when exactly one item is missing. A second missing item returns empty at
	/// once, and nothing missing also gives empty.
	/// </summary>
	static string lastMissingItemInCollection(Collection a_collection){
		string missingItem = string.Empty;
		foreach (CollectionItem c in a_collection.items) {
			if (Storage.HasInventoryItem(c.id) == false) {
				if (missingItem != string.Empty) {
					return string.Empty;
				}
				missingItem = c.id;
			}
		}
		return missingItem;
	}
}
