/*
 * Lays out a single collection row of item slots plus a reward slot, and keeps their look in step
 * with the player's inventory. Init rebuilds the row under a fresh container object. UpdateState
 * refreshes every item controller and then decides whether the reward is complete and whether it
 * should be highlighted. Collection.isComplete asks Storage directly whether each item is in the
 * inventory.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Collection
{
    public string id = null;
    public string name = null;
    public string reward = null;
    public List<CollectionItem> items = new List<CollectionItem>();
    internal int land = 0;

    /// <summary>
    /// This is true only when every item is in the inventory. It is also true when the list is
    /// empty, because the loop never runs.
    /// </summary>
    public bool isComplete
    {
        get
        {
            foreach (var item in items)
            {
                if (Storage.HasInventoryItem(item.id, false) == false)
                {
                    return false;
                }
            }

            return true;
        }
    }    
}

public class CollectionController : MonoBehaviour
{
    public TextMeshProUGUI Caption;
    public GameObject CollectionItemPrefab;
    public GameObject RewardPrefab;
    private RewardController rewardController;
    private GameObject _items;
    /// <summary>
    /// This is set by UpdateState. CollectionScreen reads it to decide whether to highlight its
    /// collection button.
    /// </summary>
    internal bool runeAvailable = false;
    private Collection _collection;
    
    private List<CollectionItemController> _collectionItemControllers = new List<CollectionItemController>();

    internal void Init(Collection a_collection, CollectionScreen a_collectionScreen = null)
    {
        _collection = a_collection;
        cleanUp();

        Caption.text = a_collection.name;

        // Six slots span 520 units. The first five hold items and the last holds the reward, so
        // the step is 520 / 5 = 104. Items sit at x = -260, -156, -52, 52 and 156. After the loop
        // x is 260, and the reward is placed at 270, y = -10.
        var slotCount = 6;
        var usedWidth = 520f;
        var dx = usedWidth / (slotCount - 1);

        var pos = new Vector3(-usedWidth / 2, 7.7f);
        var allItemsInInventory = true;

        // The loop reads exactly five entries from the items list, so a collection with fewer
        // items will throw here.
        for (int i = 0; i < slotCount - 1; i++)
        {
            var item = Instantiate(CollectionItemPrefab, transform);
            var collectionItemController = item.GetComponent<CollectionItemController>();
            item.transform.localPosition = pos;
            item.transform.localScale = new Vector3(1, 1, 1);
            item.name = a_collection.items[i].id;

            pos.x += dx;

            if (a_collection.items[i] != null)
            {
                collectionItemController.Init(a_collection.items[i], a_collectionScreen, true);
            }
            
            _collectionItemControllers.Add(collectionItemController);

            // This starts from the state the item controller computed during its own Init, so the
            // reward's completeness matches the slots as first drawn.
            if (collectionItemController.inInventory == false)
            {
                allItemsInInventory = false;
            }

            // Items and the reward are moved under _items, so the next cleanUp destroys the whole
            // row at once.
            item.transform.SetParent(_items.transform);
        }

        pos.y = -10;
        pos.x += 10;
        var reward = Instantiate(RewardPrefab, transform);


        reward.transform.localPosition = pos;
        reward.transform.localScale = new Vector3(1, 1, 1);

        pos.x += dx;

        reward.name = a_collection.reward;
        rewardController = reward.GetComponent<RewardController>();
        rewardController.Init(a_collection.reward, a_collectionScreen, true);
        rewardController.SetComplete(allItemsInInventory);
        rewardController.transform.SetParent(_items.transform);        
    }

    /// <summary>
    /// The controller list is cleared before the old container is destroyed, so getItemController
    /// never returns a slot from a previous Init.
    /// </summary>
    private void cleanUp()
    {
        _collectionItemControllers.Clear();
        if (_items != null)
        {
            Destroy(_items);
        }

        _items = new GameObject();
        _items.transform.SetParent(transform);
        _items.transform.localPosition = new Vector3();
    }

    /// <summary>
    /// This does a linear search by item id and returns null when no slot matches.
    /// </summary>
    internal CollectionItemController getItemController(string a_id)
    {
        foreach (var itemController in _collectionItemControllers)
        {
            if (itemController.id == a_id)
            {
                return itemController;
            }
        }

        return null;
    }

    internal void UpdateState()
    {
        var lAllItemsInInventory = true;

        // runeAvailable starts true and is cleared by any item that is neither owned nor sitting
        // in an unlocked portal. It is also cleared when everything is already owned, or when the
        // reward is not a rune or gem. So it stays true only when every missing item can still be
        // fetched from an unlocked portal.
        runeAvailable = true;

        foreach (var itemController in _collectionItemControllers)
        {
            itemController.UpdateState();

            if (itemController.inInventory == false)
            {
                lAllItemsInInventory = false;
            }
            if (itemController.isLocatedInUnlockedPortal == false && itemController.inInventory == false)
            {
                runeAvailable = false;
            }
        }

        rewardController.SetComplete(lAllItemsInInventory);

        if (lAllItemsInInventory)
        {
            runeAvailable = false;
        }
        if (RewardParser.isRuneOrGem(_collection.reward) == false)
        {
            runeAvailable = false;
        }
        rewardController.Highlight = runeAvailable;
    }
}
