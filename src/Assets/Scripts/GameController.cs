/*
 * Runs game start-up. Storage, Translations, item-to-portal loading and mission characters are set
 * up only on the first call. ItemsAndCollections.Init, the extra treasure-chest item and clearing
 * of open UI panels run on every call.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController
{
    public static bool firstRun = true;

    // Use this for initialization
    public static void Init()
    {
        if (firstRun)
        {
            // Storage is set up before anything else, ahead of the item and portal loading that
            // follows.
            Storage.TryInit();
        }

        if (firstRun)
        {
            Translations.Init();
        }
        ItemsAndCollections.Init();

        // The treasure chest is appended after ItemsAndCollections.Init on every call, so it is
        // added again each time Init runs.
        var lItem = new CollectionItem();
        lItem.id = "treasure_chest";
        lItem.name = "Treasure Chest";
        ItemsAndCollections.collectionItems.Add(lItem);

        if (firstRun)
        {
            ItemsAndCollections.loadItemsToPortals();
        }

        if (firstRun)
        {
            MissionCharactersConfig.Init();
        }
        
        GlobalUICanvas.Inst.ClearAllOpenPanels();

        firstRun = false;
    }
}
