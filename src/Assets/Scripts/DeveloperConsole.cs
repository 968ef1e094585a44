/*
 * Backs a developer menu in which each button applies a debug change, such as unlocking content,
 * removing ads or skipping hidden-object games. Each button also flags the save as cheated so a
 * notification appears. On start, the menu checks streaming assets for every expected data file
 * and shows how many are missing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class DeveloperConsole : MonoBehaviour
{
    public GameObject Notification;
    public TextMeshProUGUI MissingFiles;

    private List<string> _missingFiles;

    void Start()
    {
        Track.Event("dev_menu_open");
        setCheatNotification();
        setFilesMissing();
    }

    void setCheatNotification()
    {
        Notification.SetActive(Storage.IsCheat);
    }

    public void onClearProgress()
    {
        Storage.ClearAll();
        Application.Quit();
    }

    public void onUnlockAllPortals()
    {
        Storage.unlockScene(19);
        Storage.IsCheat = true;
        setCheatNotification();
    }

    public void onUnlockAllLands()
    {
        // Passes the last set index, setCount - 1.
        Storage.UnlockLand(Storage.setCount - 1);
        Storage.IsCheat = true;
        setCheatNotification();
    }

    public void onRemoveAds()
    {
        Storage.HasNoAds = true;
        Storage.IsCheat = true;
        setCheatNotification();
    }

    public void onSkipHO()
    {
        HiddenObjectGame.Skip = true;
        Storage.IsCheat = true;
        setCheatNotification();
    }

    public void onQuestTestMode()
    {
        MissionQueueController.TestMode = true;
        Storage.IsCheat = true;
        setCheatNotification();
    }

    public void onPlayThisLand()
    {
        SceneController.isTestRun = true;
        Storage.IsCheat = true;
        setCheatNotification();
    }

    public void onDownloadBeta()
    {
        PlayerPrefsX.SetBool("downloadBeta", true);
        Storage.IsCheat = true;
        setCheatNotification();
        Application.Quit();
    }

    public void onClose()
    {
        SceneManager.LoadScene("map");
    }

    void setFilesMissing()
    {
        // Each check adds a missing path to this list, so the list is rebuilt on every call.
        _missingFiles = new List<string>();
        TestFile("ItemsAndCollections.xml");
        bool translationFile = TestFile("Translations.xml");
        int count = SetCounter.getSetCount();
        // For each land, expects a music file and a map file plus four files per scene across
        // Storage.sceneCount scenes. Example: 2 lands of 20 scenes check 2 × (2 + 80) = 164 paths.
        for (int i = 0; i < count; i++)
        {
            TestFile("land" + i + "/music.mp3");
            TestFile("land" + i + "/map.png");
            for (int j = 0; j < Storage.sceneCount; j++)
            {
                TestFile("land" + i + "/" + j + ".xml");
                TestFile("land" + i + "/bg" + j + ".jpg");
                TestFile("land" + i + "/Scene" + j + ".png");
                TestFile("land" + i + "/Scene" + j + ".xml");
            }
        }
        // Character images are checked only when the character config file exists, and only for
        // characters whose LoadFromStreamingAssets flag is false.
        bool testQuestChars = TestFile("questcharacters/QuestCharacters.xml");
        if(testQuestChars)
        {
            foreach (MissionCharacter c in MissionCharactersConfig.Characters)
            {
                if (!c.LoadFromStreamingAssets)
                {
                    TestFile("questcharacters/" + c.File + ".png");
                }
            }
        }
        MissingFiles.text = "Missing Data Files: " + _missingFiles.Count;
        if (_missingFiles.Count > 0)
        {
            MissingFiles.color = Color.red;
        }
    }

    /// <summary>
    /// Returns whether the file exists in streaming assets, recording the name and logging it in
    /// red when it doesn't.
    /// </summary>
    bool TestFile(string a_fileName)
    {
        if (!StreamingAssetLoader.Inst().doesFileExist(a_fileName))
        {
            _missingFiles.Add(a_fileName);
            Debug.Log("<color=red>Missing file: " + a_fileName + "</color>");
            return false;
        }
        return true;
    }
}
