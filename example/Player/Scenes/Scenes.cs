// The scenes the game loads, built from the game's components: update (the first), map and game.
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using static Build;

static partial class Scenes
{
    public static void Register()
    {
        Host.RegisterScene("update", UpdateScene);
        Host.RegisterScene("map", MapScene);
        Host.RegisterScene("game", GameScene);
    }

    // What every scene has: the main camera, the event system, the reward parser and the global UI canvas
    // with its popups and the item sprites.
    static Transform Common(float cameraSize = 5f)
    {
        var camera = Add<Camera>("Main Camera", null);
        camera.tag = "MainCamera";
        camera.orthographicSize = cameraSize;
        camera.transform.position = new Vector3(0, 0, -10);
        Add<EventSystem>("EventSystem", null);
        Add<RewardParser>("RewardParser", null);
        var canvas = Obj("Canvas", null, typeof(Canvas));
        var rt = (RectTransform)canvas.transform;
        rt.sizeDelta = new Vector2(Screen.width, Screen.height);
        rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
        var global = Obj("GlobalUICanvas", null, typeof(Canvas), typeof(GlobalUICanvas));
        ((RectTransform)global.transform).sizeDelta = rt.sizeDelta;
        global.transform.position = rt.position;
        var atlas = Add<ItemsInAtlas>("ItemsInAtlas", global.transform);
        atlas.items = ItemIds().Select(id => Blank(id)).ToArray();
        atlas.looseItems = new Sprite[0];
        atlas.miniItems = new Sprite[0];
        foreach (var popup in new[] { typeof(ItemDetail), typeof(SettingsScreen), typeof(TutorialPopup), typeof(TutorialPopupSmall), typeof(RestartHandler) })
        {
            var go = Obj(popup.Name, global.transform, popup, typeof(PopupEffect));
            ((RectTransform)go.transform).sizeDelta = rt.sizeDelta;
        }
        var tutorial = global.GetComponentInChildren<TutorialPopup>(true);
        Button("close", tutorial.transform, tutorial, "onClose");
        var settings = global.GetComponentInChildren<SettingsScreen>(true);
        Button("close", settings.transform, settings, "onClose");
        foreach (var handler in new[] { "onMusicVolumeUp", "onMusicVolumeDown", "onSfxVolumeUp", "onSfxVolumeDown", "onNotificationsToggle" })
            Button(handler.Substring(2), settings.transform, settings, handler);
        settings.notificationsOn = Obj("notificationsOn", settings.transform, typeof(UnityEngine.UI.Image));
        settings.notificationsOn.GetComponent<UnityEngine.UI.Image>().sprite = Blank("notifications_on");
        var mute = Button("MuteButton", settings.transform, null, null).AddComponent<MuteButton>();
        mute.target = mute.GetComponent<UnityEngine.UI.Image>();
        mute.GetComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(mute, "onClick");
        var reset = Button("ResetButton", settings.transform, null, null).AddComponent<ResetButton>();
        reset.GetComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(reset, "onClick");
        // The item detail: its price line ("coins" in a line of its own) and buttons with their labels; close, find
        // and buy put it away (its code adds their actions when it shows, the ad's result puts it away itself).
        var detail = global.GetComponentInChildren<ItemDetail>(true);
        detail.coins = Add<TextMeshProUGUI>("coins", Obj("price", detail.transform).transform);
        foreach (var name in new[] { "close", "find", "buy", "ad" })
        {
            var button = Button(name, detail.transform, name == "ad" ? null : detail.GetComponent<PopupEffect>(), "disable");
            Add<TextMeshProUGUI>("Label", button.transform).raycastTarget = false;
            Set(detail, name, button.GetComponent<UnityEngine.UI.Button>());
        }
        // The restart popup for missing data, inactive until shown.
        var restart = global.GetComponentInChildren<RestartHandler>(true);
        Add<TextMeshProUGUI>("text", restart.transform).text = "Some game data is missing. Restart to download it again.";
        Add<TextMeshProUGUI>("Label", Button("RestartButton", restart.transform, restart, "onRestart").transform).text = "Restart";
        restart.gameObject.SetActive(false);
        return canvas.transform;
    }

    // The ids of the items the game knows, shipped and downloaded, and the sprites it asks for besides.
    static string[] ItemIds()
    {
        var files = new[] { Application.persistentDataPath, Application.streamingAssetsPath }.Select(d => Path.Combine(d, "ItemsAndCollections.xml")).Where(File.Exists);
        return files.SelectMany(f => XDocument.Load(f).Descendants("item").Select(i => (string)i.Attribute("id")))
            .Concat(new[] { "gold", "dollar", "treasure_chest" }).Distinct().ToArray();
    }

    static void UpdateScene()
    {
        var canvas = Common();
        var handler = Add<UpdateHandler>("UpdateScreen", canvas);
        handler.NextButtonGO = Button("NextButton", handler.transform, handler, "StartDownload");
        handler.NextButton = Add<TextMeshProUGUI>("Label", handler.NextButtonGO.transform);
        handler.CancelButtonGO = Button("CancelButton", handler.transform, handler, "Cancel");
        var cancel = Add<CancelHandler>("CancelPopup", canvas);
        cancel.gameObject.AddComponent<PopupEffect>();
        cancel.SkìpButton = Button("SkipButton", cancel.transform, cancel, "SkipUpdate");
        Button("CloseButton", cancel.transform, cancel, "Close");
        handler.CancelHandler = cancel;
        WireAll();
    }
}
