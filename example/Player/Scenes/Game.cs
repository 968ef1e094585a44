using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityStandardAssets.ImageEffects;
using static Build;

static partial class Scenes
{
    // The hidden-object level: the picture (Scene, built from the level's data at Start) between the HUD at the top
    // and the search panel and rings at the bottom; the ring effects; the pause and level end screens.
    static void GameScene()
    {
        // The picture comes first, so that an item's name finds the item in the picture before its search panel image.
        var scene = Add<global::Scene>("Scene", null);
        scene.gameObject.AddComponent<ScenePlacement>();
        scene.gameObject.AddComponent<PanAndZoom>();
        scene.SceneBackground = Add<SpriteRenderer>("SceneBackground", scene.transform);
        var canvas = Common();
        GameObject.Find("Main Camera").AddComponent<NoiseAndScratches>().enabled = false;

        var game = Add<HiddenObjectGame>("HiddenObjectGame", null);
        game.gameObject.AddComponent<SoftKeys>();
        game.Fireworks = Obj("Fireworks", game.transform, typeof(Fireworks));
        game.Fireworks.SetActive(false);

        // The part of the screen that the picture fills (screen pixels): taps above or below it belong to the UI.
        Set(scene.GetComponent<ScenePlacement>(), "UpperSceneLimit", Area("UpperSceneLimit", canvas, 0, 1700 - 960));
        Set(scene.GetComponent<ScenePlacement>(), "LowerSceneLimit", Area("LowerSceneLimit", canvas, 0, 420 - 960));

        // HUD: bonus bar with its four prizes, pause and settings.
        var bonus = Area("BonusBar", canvas, 0, 1800 - 960, 600, 60).AddComponent<Bonus>();
        bonus.bar = Add<Image>("bar", bonus.transform);
        bonus.bar.fillAmount = 0;
        bonus.prizes = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            bonus.prizes[i] = Area("prize" + i, bonus.transform, -225 + 150 * i, 0);
            Add<TextMeshProUGUI>("coinlabel", bonus.prizes[i].transform);
        }
        AtScreen(Button("PauseButton", canvas, game, "onPause"), 80, 1840);
        var settings = AtScreen(Button("SettingsButton", canvas, null, null), 1000, 1840);
        settings.GetComponent<Button>().onClick.AddPersistentListener(settings.AddComponent<SettingsButton>(), "onClick");

        // Search panel at the bottom: images (or shadows) or words.
        var items = Area("ItemsPanel", canvas, 0, 150 - 960, 1080, 300).AddComponent<ItemsPanelController>();
        items.ImagePanel = Area("ImagePanel", items.transform, 0, 0, 1080, 300);
        items.WordPanel = Area("WordPanel", items.transform, 0, 0, 1080, 300);
        items.ImagePrefab = Prefab("ImagePrefab", typeof(Image), typeof(Outline));
        items.WordPrefab = Prefab("WordPrefab", typeof(TextMeshProUGUI));
        items.MaxImages = 4;
        items.MaxWords = 4;

        // Rings, between the search panel and the picture.
        var rings = Area("RingPanel", canvas, 0, 360 - 960, 1080, 120).AddComponent<GameRingPanelController>();
        rings.rings = new RingItemController[4];
        string[] ids = { "ring_fire", "ring_water", "ring_earth", "ring_wind" };
        for (int i = 0; i < 4; i++)
        {
            var ring = rings.rings[i] = AtScreen(Obj(ids[i], rings.transform, typeof(Image), typeof(Button)), 300 + 160 * i, 360).AddComponent<RingItemController>();
            ring.button = ring.GetComponent<Button>();
        }

        // The ring effects in the world.
        var effects = Add<RingController>("Rings", null);
        effects.Rocks = Obj("Rocks", effects.transform, typeof(Rocks));
        effects.Rocks.GetComponent<Rocks>().rock = Prefab("rock", typeof(SpriteRenderer), typeof(Rock));
        for (int i = 0; i < 3; i++) Obj("spawn" + i, effects.Rocks.transform).transform.position = new Vector3(-2 + 2 * i, 4, 0);
        effects.Tornado = Prefab("Tornado", typeof(Tornado), typeof(ParticleSystem));
        effects.ringFireLow = Obj("RingFireLow", effects.transform, typeof(RingFireLow));
        var fire = effects.ringFireLow.GetComponent<RingFireLow>();
        fire.ring = Add<ParticleSystem>("ring", fire.transform);
        fire.smoke = Add<ParticleSystem>("smoke", fire.transform);
        fire.ring.gameObject.SetActive(false);
        fire.smoke.gameObject.SetActive(false);
        effects.ringWaterMedium = Obj("RingWaterMedium", effects.transform, typeof(RingWaterMedium));
        var water = effects.ringWaterMedium.GetComponent<RingWaterMedium>();
        water.rain = Add<ParticleSystem>("rain", water.transform);
        water.rain.gameObject.SetActive(false);
        water.RainEffectRing = Prefab("RainEffectRing", typeof(ParticleSystem));

        // Pause screen and level end screen, closed at start.
        game.pauseScreen = ClosedScreen("PauseScreen", canvas);
        AtScreen(Button("ContinueButton", game.pauseScreen.transform, game, "onContinue"), 540, 1060);
        AtScreen(Button("QuitButton", game.pauseScreen.transform, game, "onBackButton"), 540, 860);
        var end = ClosedScreen("LevelEndScreen", canvas).AddComponent<LevelEndScreenController>();
        end.popupEffect = end.GetComponent<PopupEffect>();
        end.next = AtScreen(Button("next", end.transform, null, null), 540, 700).GetComponent<Button>(); // its handler is added by its code
        end.coinsWonLine = Obj("coinsWonLine", end.transform);
        end.coins = Add<TextMeshProUGUI>("coins", end.coinsWonLine.transform);
        WireAll();
    }

    // A UI object at a position relative to its parent's centre, of a size.
    static GameObject Area(string name, Transform parent, float x, float y, float width = 100, float height = 100)
    {
        var go = Obj(name, parent);
        var rt = (RectTransform)go.transform;
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(width, height);
        return go;
    }

    // Places a UI object at a screen position.
    static GameObject AtScreen(GameObject go, float x, float y)
    {
        go.transform.position = new Vector3(x, y);
        return go;
    }

    // A full screen popup with its popup effect, inactive.
    static GameObject ClosedScreen(string name, Transform canvas)
    {
        var go = Area(name, canvas, 0, 0, Screen.width, Screen.height);
        go.AddComponent<PopupEffect>();
        go.SetActive(false);
        return go;
    }
}
