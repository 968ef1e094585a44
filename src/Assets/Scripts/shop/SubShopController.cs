/*
 * Fills this object with one shop row per listed item. Reload destroys every child and rebuilds
 * the rows from all items of the configured types. Mission items appear only when owned; other
 * items need a price flag or at least one owned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SubShopController : MonoBehaviour
{

    public ItemType[] itemTypes;
    public GameObject ShopEntryPrefab;

    public void Reload()
    {
        foreach (Transform child in transform) {
            Destroy(child.gameObject);
        }
        loadItems();
    }

    void loadItems()
    {
        var items=new List<CollectionItem>();

        // mission items appear in the same screen, so they need to be treated different.
        bool isMissionItemScreen = false;
        foreach (var type in itemTypes)
        {
            if (type == ItemType.missionitem)
            {
                isMissionItemScreen = true;
            }
            
            
            List<CollectionItem> itemsOfType=ItemsAndCollections.getItemsOfType(type);
            items.AddRange(itemsOfType);
        }
        
        foreach (CollectionItem item in items)
        {
            // On a screen that includes mission items, every item is counted with the extra flag
            // set, whatever its type.
            var itemCount = Storage.CountInventoryItem(item.id, isMissionItemScreen);
            if (item.type == ItemType.missionitem && itemCount < 1)
                continue;
            
            
            if (item.hasPrice || itemCount>0)
            {
                var shopEntry=Instantiate(ShopEntryPrefab, this.transform);
                ShopEntryController controller=shopEntry.GetComponent<ShopEntryController>();
                // Passing Reload as the buy callback rebuilds the whole list after each buy click.
                controller.Init(item, "shop", null, Reload);
            }
        }
    }
}
