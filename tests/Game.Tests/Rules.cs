using System.IO;
using UnityEngine;

// What the rule tests share; they run in the default load context.
public static class Rules
{
    // A new player: an empty data folder, PlayerPrefs read from it, the shipped texts, Storage and the items reset.
    public static string Fresh()
    {
        // The path must be set before Reload, or PlayerPrefs would be read from the previous
        // test's folder.
        Application.persistentDataPath = Directory.CreateTempSubdirectory("rules").FullName;
        PlayerPrefs.Reload();
        Translations.Init();
        Storage.ClearAll();
        ItemsAndCollections.Init();
        return Application.persistentDataPath;
    }
}
