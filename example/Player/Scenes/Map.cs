/*
 * Builds the map scene so that later parts reuse earlier ones: the camera transition and mission
 * character go to the mission popup, the shared Reward prefab goes to collection rows and the
 * level start screen, and the bottom bar goes to the pan and zoom. Small helpers build repeated
 * parts and return them, so a field can be set in the same statement. Buttons whose target exists
 * when they are built get a persistent listener to a named method. The others get one later in the
 * method, or none. WireAll runs last and only fills references still empty after all this wiring.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static Build;

// The map: SceneController and everything it reaches. World objects (map, portals, Fiona, the land gem, the
// mission character, the treasure chest) are in camera units; the UI is on the Canvas in screen pixels from its
// centre, the top bar at the top, the bottom bar at the bottom and the popups inactive until shown.
static partial class Scenes
{
    /// <summary>
    /// Needs an object named "Main Camera" and a "GlobalUICanvas" with a SettingsScreen below it;
    /// GameObject.Find returns null when either is missing, and the calls on it then throw.
    /// </summary>
    static void MapScene()
    {
        // Parent of all UI, and cast to RectTransform for the pan and zoom, so it must be one.
        var canvas = Common();
        var camera = GameObject.Find("Main Camera");
        var transition = camera.AddComponent<CameraTransition>();
        // The transition's filter is the vignette effect on the same camera.
        transition.filter = camera.AddComponent<VignetteAndChromaticAberration>();
        Add<SoftKeys>("SoftKeys", null);
        // Its popup and chest references are set at the end, once those objects exist.
        var scene = Add<SceneController>("SceneController", null);

        // World: the map with the current land's path, the sky and end titles, 20 portal positions and the land gem.
        var mapController = Add<MapController>("MapController", null);
        var panAndZoom = mapController.gameObject.AddComponent<MapPanAndZoom>();
        var map = Obj("map");
        // One renderer serves as both the map's Path and the pan and zoom's borders.
        var path = Obj("path", map.transform, typeof(SpriteRenderer), typeof(_2dxFX_ColorChange)).GetComponent<SpriteRenderer>();
        Picture("sky", map.transform);
        var titles = Obj("EndTitles", map.transform);
        Picture("End_Title_1", titles.transform);
        Picture("End_Title_2", titles.transform);
        mapController.portalGameObjects = new GameObject[20];
        for (int i = 0; i < 20; i++)
        {
            // Picture takes y before x: portal i rises 1.35 units per step from y -14 and cycles x
            // through -4, 0, 4, 0. For example, i = 2 sits at y -11.3, x 4.
            var position = Picture("PortalPosition" + (i + 1), map.transform, -14f + i * 1.35f, new[] { -4f, 0f, 4f, 0f }[i % 4]);
            // Only the right-hand position (i % 4 == 2) is mirrored.
            position.GetComponent<SpriteRenderer>().flipX = i % 4 == 2;
            mapController.portalGameObjects[i] = position;
        }
        var gemHolder = Obj("LandGem", map.transform);
        gemHolder.transform.localPosition = new Vector3(5, 13);
        var gem = Obj("gem", gemHolder.transform, typeof(MeshRenderer), typeof(LandGemController)).GetComponent<LandGemController>();
        gem.rotYSpeed = 40; gem.rotZSpeed = 10; gem.aSpeed = 2; gem.dSize = 0.2f;
        mapController.map = map;
        mapController.Path = path;
        panAndZoom.map = map;
        panAndZoom.borders = path;
        panAndZoom.MainCanvas = (RectTransform)canvas;

        // Third argument is y: Fiona sits at y -2.2, x 1.6.
        var fiona = Picture("Fiona", null, -2.2f, 1.6f).AddComponent<Fiona>();
        fiona.a_speed = 1; fiona.distance = 0.1f; fiona.a_wiggleSpeed = 1.5f; fiona.wiggleDistance = 5;

        var character = Obj("MissionCharacter").AddComponent<MissionCharacterController>();
        character.CharacterImage = Obj("image", character.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        character.Shadow = Picture("shadow", character.transform).GetComponent<SpriteRenderer>();

        var chest = Obj("TreasureChest", null, typeof(TreasureChestReward));
        // Starts inactive; the SceneController receives it at the end.
        chest.SetActive(false);

        // Prefabs: the portal with its gold, the land segment, the developer console.
        var gold = Prefab("MapGold", typeof(MapGold));
        // The gold picture is a child of the MapGold prefab, which becomes each portal's
        // MapGoldPrefab.
        gold.GetComponent<MapGold>().gold = Picture("gold", gold.transform);
        var portal = Prefab("portal", typeof(SpriteRenderer), typeof(BoxCollider), typeof(Portal), typeof(_2dxFX_Shiny_Reflect));
        var portalController = portal.GetComponent<Portal>();
        portalController.MapGoldPrefab = gold;
        portalController.shine = portal.GetComponent<_2dxFX_Shiny_Reflect>();
        portalController.portalOnWithEffect = Blank("portal_open_glow");
        portalController.portalOn = Blank("portal_open");
        portalController.portalOff = Blank("portal_locked");
        portalController.portalEmpty = Blank("portal_empty");
        portalController.portalGrey = Blank("portal_grey");
        // The index text sits under a "label" child of the portal.
        portalController.portalIndex = Add<TextMeshPro>("index", Obj("label", portal.transform).transform);
        foreach (var name in new[] { "smoke1", "smoke2", "smoke3", "highlight" })
        {
            // Only "highlight" gets a ParticleSystem; the smokes are empty objects. All start
            // inactive, and Set writes them into Portal fields with exactly these names.
            var effect = Obj(name, portal.transform, name == "highlight" ? new[] { typeof(ParticleSystem) } : new Type[0]);
            effect.SetActive(false);
            Set(portalController, name, effect);
        }
        // The stars are written into Portal fields of the same names as well.
        foreach (var name in new[] { "star_left", "star_middle", "star_right" }) Set(portalController, name, Picture(name, portal.transform));
        mapController.portalPrefab = portal;
        var segment = Prefab("MapSegment", typeof(ParallaxEffect));
        // Each segment's path carries the same two components as the scene's path.
        segment.GetComponent<ParallaxEffect>().map = Obj("path", segment.transform, typeof(SpriteRenderer), typeof(_2dxFX_ColorChange));
        mapController.MapSegmentPrefab = segment;
        mapController.developerPrefab = DeveloperConsolePrefab();

        // Top: the top bar (its bottom 200 pixels show; opened it covers the screen with the collections), the
        // land name and the bar that shows a found collection item.
        var top = Obj("Top", canvas);
        // Puts Top on the canvas's top edge: on a 1920-pixel-high screen it sits 960 above the
        // centre.
        top.transform.localPosition = new Vector3(0, Screen.height / 2f);
        var topBar = Obj("TopBar", top.transform, typeof(Image), typeof(TopBar)).GetComponent<TopBar>();
        var topRect = (RectTransform)topBar.transform;
        // Top-middle pivot makes the bar hang down from Top and grow downward when its height
        // changes.
        topRect.pivot = new Vector2(0.5f, 1);
        topRect.sizeDelta = new Vector2(Screen.width, 200);
        // On a 1920-pixel-high screen this is -1820, which is 100 above the bottom of a bar as
        // tall as the screen.
        float bar = 100 - Screen.height;    // the middle of the bar's bottom band, from its top
        topBar.coin_value = Label("coin_value", topBar.transform, -250, bar);
        topBar.energy_value = Label("energy_value", topBar.transform, 50, bar);
        // Same spot as energy_value; starts inactive.
        topBar.unlimitedIcon = Place(Obj("unlimitedIcon", topBar.transform, typeof(Image)), 50, bar);
        topBar.unlimitedIcon.GetComponent<Image>().sprite = Blank("unlimited_energy");
        topBar.unlimitedIcon.SetActive(false);
        // Toggles the TopBar through its UserToggle method.
        var collectionButton = Place(Button("CollectionButton", topBar.transform, topBar, "UserToggle"), 400, bar);
        var runeAlert = Obj("RuneAlert", collectionButton.transform, typeof(Image));
        runeAlert.SetActive(false);
        collectionButton.AddComponent<CollectionButtonController>().RuneAlert = runeAlert;
        topBar.collectionButton = collectionButton;
        // Centre at (100 - H) / 2 with height H - 300: for H = 1920, the centre is -910 and the
        // height 1620, so the panel spans from 100 to 1720 below the bar's top, above its bottom
        // band.
        var collectionPanel = Place(Obj("CollectionPanel", topBar.transform, typeof(ScrollRect), typeof(ScrollViewEx)), 0, (100 - Screen.height) / 2f, Screen.width, Screen.height - 300);
        collectionPanel.SetActive(false);
        // The scrolled content is the CollectionScreen object itself, sized like the panel.
        var collectionScreen = Add<CollectionScreen>("Content", collectionPanel.transform);
        var content = (RectTransform)collectionScreen.transform;
        content.sizeDelta = new Vector2(Screen.width, Screen.height - 300);
        collectionPanel.GetComponent<ScrollViewEx>().scrollRect = collectionPanel.GetComponent<ScrollRect>();
        collectionPanel.GetComponent<ScrollViewEx>().contentPanel = content;
        // One Reward prefab is shared by both collection controllers and the level start screen.
        var reward = MapRewardPrefab();
        var collectionPrefab = Prefab("Collection", typeof(RectTransform), typeof(CollectionController));
        ((RectTransform)collectionPrefab.transform).sizeDelta = new Vector2(Screen.width, 300);
        CollectionParts(collectionPrefab.GetComponent<CollectionController>(), reward);
        collectionScreen.collectionPrefab = collectionPrefab;
        collectionScreen.CollectionRectTransform = (RectTransform)collectionPanel.transform;
        collectionScreen.TopBarRectTransform = topRect;
        collectionScreen.scrollRect = collectionPanel.GetComponent<ScrollRect>();
        collectionScreen.ScrollViewEx = collectionPanel.GetComponent<ScrollViewEx>();
        collectionScreen.CollectionButtonController = collectionButton.GetComponent<CollectionButtonController>();

        // Sits 640 above the canvas centre; its CanvasGroup is handed to the controller.
        var landName = Place(Obj("LandName", canvas, typeof(CanvasGroup), typeof(LandNameController)), 0, 640);
        var landNameController = landName.GetComponent<LandNameController>();
        landNameController.label = Label("label", landName.transform);
        landNameController.label_shadow = Label("label_shadow", landName.transform);
        landNameController.CanvasGroup = landName.GetComponent<CanvasGroup>();
        landNameController.fadeTime = 3;
        // Parented to the canvas rather than LandName, so LandName's CanvasGroup doesn't apply to
        // it.
        landNameController.EnterLandButton = Place(Button("EnterLandButton", canvas, null, null), 0, -680, 300, 100).GetComponent<Button>();
        mapController.LandNameController = landNameController;

        var addItemBar = Place(Obj("AddItemBar", canvas, typeof(Image), typeof(AddItemBar)), 0, 600, Screen.width, 250).GetComponent<AddItemBar>();
        // The add item bar has its own CollectionController, filled like the row prefab and using
        // the same reward.
        addItemBar.collectionController = Obj("Collection", addItemBar.transform, typeof(CollectionController)).GetComponent<CollectionController>();
        CollectionParts(addItemBar.collectionController, reward);

        // Bottom: the bottom bar with the shop, potions, coin globe, progress and settings buttons; the mission
        // queue on the right above it and the potions that slide up from behind it.
        var bottom = Obj("Bottom", canvas);
        // Bottom sits on the canvas's bottom edge, and the bar is centred 100 above it at 200
        // high, filling the bottom 200 pixels.
        bottom.transform.localPosition = new Vector3(0, -Screen.height / 2f);
        var bottomBar = Place(Obj("BottomBar", bottom.transform, typeof(Image)), 0, 100, Screen.width, 200);
        panAndZoom.BottomBar = (RectTransform)bottomBar.transform;
        // Shop and potion buttons get their listeners further down, once the shop and potions
        // exist.
        var shopButton = Place(Button("ShopButton", bottomBar.transform, null, null), -420, 0);
        var potionsButton = Place(Button("PotionsButton", bottomBar.transform, null, null), -210, 0);
        var coinGlobeButton = Place(Button("CoinGlobeButton", bottomBar.transform, null, null), 0, 0).AddComponent<CoinGlobeButton>();
        // Its CoinGlobe reference is set after the coin globe popup is built.
        coinGlobeButton.GetComponent<Button>().onClick.AddPersistentListener(coinGlobeButton, "openCoinGlobeWindow");
        coinGlobeButton.CoinAlert = Obj("CoinAlert", coinGlobeButton.transform, typeof(Image));
        coinGlobeButton.CoinAlert.SetActive(false);
        coinGlobeButton.MinValue = -50;
        // One object carries both the progress button and its ProgressController.
        var progress = Place(Obj("ProgressButton", bottomBar.transform, typeof(Image), typeof(ProgressButtonController), typeof(ProgressController)), 210, 0).GetComponent<ProgressButtonController>();
        progress.ProgressController = progress.GetComponent<ProgressController>();
        var settingsButton = Place(Button("SettingsButton", bottomBar.transform, null, null), 420, 0);
        settingsButton.GetComponent<Button>().onClick.AddPersistentListener(settingsButton.AddComponent<SettingsButton>(), "onClick");

        var queue = Place(Obj("MissionQueue", canvas, typeof(MissionQueueController)), 470, -700).GetComponent<MissionQueueController>();
        var queueItem = Prefab("MissionQueueItem", typeof(Image), typeof(Button), typeof(MissionQueueItem));
        queueItem.GetComponent<MissionQueueItem>().DailyQuestBackground = Blank("daily_quest");
        queue.QueueRewardItemPrefab = queueItem;

        // Starts at y -1100, the same value as BottomYPos.
        var potions = Place(Obj("Potions", canvas, typeof(PotionsController)), 0, -1100, 600, 120).GetComponent<PotionsController>();
        potions.TopYPos = -650;
        potions.BottomYPos = -1100;
        // One slot per Storage.POTION_SLOTS, at x = (i - 1) * 200: three slots sit at -200, 0 and
        // 200, and any further slots continue to the right.
        potions.Potions = new PotionController[Storage.POTION_SLOTS];
        for (int i = 0; i < potions.Potions.Length; i++)
        {
            var slot = Place(Button("Potion" + (i + 1), potions.transform, null, null), (i - 1) * 200, 0);
            potions.Potions[i] = slot.AddComponent<PotionController>();
            slot.GetComponent<Button>().onClick.AddPersistentListener(potions.Potions[i], "onClick");
            potions.Potions[i].PassiveY = -30;
        }
        potionsButton.GetComponent<Button>().onClick.AddPersistentListener(potions, "Toggle");

        // The shop with its tabs and entries (on its object: the purchases and the inventory).
        var shopObject = Place(Obj("Shop", canvas, typeof(IAP), typeof(InventoryController), typeof(ShopController)), 0, 0, Screen.width, Screen.height);
        var shop = shopObject.GetComponent<ShopController>();
        shopObject.GetComponent<InventoryController>().InventoryButton = shopButton;
        shopButton.GetComponent<Button>().onClick.AddPersistentListener(shop, "Open");
        var store = Place(Obj("Store", shopObject.transform, typeof(Image)), 0, -100, Screen.width, Screen.height - 200);
        shop.background = Place(Obj("background", store.transform, typeof(Image)), 0, 0, Screen.width, Screen.height - 200);
        // Each tab has its object name, description id and the item types it lists.
        var tabs = new (string name, string description, ItemType[] types)[]
        {
            ("EnergyTab", "shop_tab_energy", new[] { ItemType.energy, ItemType.potion }),
            ("RingsTab", "shop_tab_rings", new[] { ItemType.ring, ItemType.portal }),
            ("CoinsTab", "shop_tab_coins", new[] { ItemType.currency }),
            ("QuestItemsTab", "shop_tab_inventory", new[] { ItemType.missionitem }),
        };
        shop.Buttons = new ShopButtonController[tabs.Length];
        for (int i = 0; i < tabs.Length; i++)
        {
            // x = -390 + 260 i places the four 240-wide tabs at -390, -130, 130 and 390, 20 pixels
            // apart. Each tab calls onItemTypeClick on the shop.
            shop.Buttons[i] = Place(Button(tabs[i].name, store.transform, shop, "onItemTypeClick"), -390 + i * 260, 760, 240, 100).AddComponent<ShopButtonController>();
            shop.Buttons[i].Description_id = tabs[i].description;
            shop.Buttons[i].itemTypes = tabs[i].types;
        }
        shop.Description = Label("Description", store.transform, 0, 650);
        shop.shop = Place(Obj("Items", store.transform, typeof(VerticalLayoutGroup), typeof(SubShopController)), 0, -100, Screen.width, 1300).GetComponent<SubShopController>();
        var entry = Prefab("ShopEntry", typeof(RectTransform), typeof(ShopEntryController));
        // ShopEntryParts returns its argument, so the energy screen can use it inline too.
        ShopEntryParts(entry.GetComponent<ShopEntryController>());
        shop.shop.ShopEntryPrefab = entry;
        Place(Button("CloseShop", store.transform, shop, "Close"), 450, 850);
        // Placed under the SettingsScreen found on GlobalUICanvas, inactive ones included, and
        // left at its default position.
        Button("RestorePurchases", GameObject.Find("GlobalUICanvas").GetComponentInChildren<SettingsScreen>(true).transform, shopObject.GetComponent<IAP>(), "RestorePurchases");

        // Popups, inactive until shown (FionaPopup and MissionPopup put themselves away in their Init).
        var rewardScreen = Dialog("RewardScreen", canvas, typeof(RewardScreen)).GetComponent<RewardScreen>();
        rewardScreen.ExtraScreens = new[] { Obj("ExtraScreen1", rewardScreen.transform, typeof(Image)), Obj("ExtraScreen2", rewardScreen.transform, typeof(Image)) };
        rewardScreen.caption = Label("caption", rewardScreen.transform, 0, 500);
        rewardScreen.description = Label("description", rewardScreen.transform, 0, 400);
        // The reward sits under a "Slots" holder.
        rewardScreen.rewardController = RewardParts(Obj("Reward", Obj("Slots", rewardScreen.transform).transform)).GetComponent<RewardController>();
        rewardScreen.CloseButton = Place(Button("CloseButton", rewardScreen.transform, rewardScreen, "onClose"), 0, -400).GetComponent<Button>();
        rewardScreen.BonusButton = Place(Button("BonusButton", rewardScreen.transform, rewardScreen, "onRollAgain"), 0, -550).GetComponent<Button>();
        var noAds = Place(Obj("NoAdsOffer", rewardScreen.transform, typeof(Image), typeof(RewardScreenIAP)), 0, -750, 800, 200).GetComponent<RewardScreenIAP>();
        Place(Button("BuyNoAds", noAds.transform, noAds, "onBuyClick"), 300, 0);
        noAds.Image = Obj("Image", noAds.transform, typeof(Image));

        var levelStart = Dialog("LevelStartScreen", canvas, typeof(LevelStartScreen)).GetComponent<LevelStartScreen>();
        levelStart.rewardPrefab = reward;
        levelStart.header = Label("header", levelStart.transform, 0, 600);
        levelStart.playModeValue = Label("playModeValue", levelStart.transform, 0, 500);
        levelStart.itemCountValue = Label("itemCountValue", levelStart.transform, 0, 420);
        levelStart.PanelHolder = Obj("PanelHolder", levelStart.transform);
        levelStart.panel = Obj("panel", levelStart.PanelHolder.transform);
        levelStart.LevelEmptyText = Obj("LevelEmptyText", levelStart.transform);
        levelStart.portal_is_empty = Label("portal_is_empty", levelStart.LevelEmptyText.transform);
        // Start and play-anyway buttons share one position.
        levelStart.startButton = Place(Button("startButton", levelStart.transform, null, null), 0, -500, 300, 120).GetComponent<Button>();
        levelStart.startButtonCaption = Label("caption", levelStart.startButton.transform);
        levelStart.energy = Label("energy", levelStart.startButton.transform, 100, 0);
        levelStart.playAnywayButton = Place(Button("playAnywayButton", levelStart.transform, null, null), 0, -500, 300, 120).GetComponent<Button>();
        levelStart.takeMeHereButton = Place(Button("takeMeHereButton", levelStart.transform, null, null), 0, -650, 300, 120).GetComponent<Button>();
        Label("Label", levelStart.takeMeHereButton.transform);
        // Back calls the screen's own PopupEffect.disable.
        levelStart.backButton = Place(Button("backButton", levelStart.transform, levelStart.GetComponent<PopupEffect>(), "disable"), 450, 850).GetComponent<Button>();
        var progressBar = Obj("ProgressBar", levelStart.transform, typeof(ProgressBarController)).GetComponent<ProgressBarController>();
        // The parents are UI objects, so Bar gets a RectTransform, and the lookup and the casts
        // below succeed.
        progressBar.Bar = Place(Obj("Bar", progressBar.transform), 0, -300, 600, 40).GetComponent<RectTransform>();
        progressBar.Segment = Obj("Segment", progressBar.Bar, typeof(RawImage));
        progressBar.Stars = new RectTransform[3];
        for (int i = 0; i < 3; i++) progressBar.Stars[i] = (RectTransform)Obj("Star" + (i + 1), progressBar.Bar, typeof(RawImage)).transform;
        progressBar.SpaceBetweenSegments = 2;

        var energyScreen = Dialog("EnergyScreen", canvas, typeof(EnergyScreen)).GetComponent<EnergyScreen>();
        // Three entries at y 400, 100 and -200, 300 apart and 250 high.
        energyScreen.Entry1 = ShopEntryParts(Place(Obj("Entry1", energyScreen.transform, typeof(ShopEntryController)), 0, 400, 1000, 250).GetComponent<ShopEntryController>());
        energyScreen.Entry2 = ShopEntryParts(Place(Obj("Entry2", energyScreen.transform, typeof(ShopEntryController)), 0, 100, 1000, 250).GetComponent<ShopEntryController>());
        energyScreen.Entry3 = ShopEntryParts(Place(Obj("Entry3", energyScreen.transform, typeof(ShopEntryController)), 0, -200, 1000, 250).GetComponent<ShopEntryController>());
        energyScreen.QuickChargeAvailable = Label("QuickChargeAvailable", energyScreen.transform, 0, -450);
        energyScreen.QuickChargeButton = Place(Button("QuickChargeButton", energyScreen.transform, energyScreen, "OnClickCharge"), 0, -600);
        Place(Button("close", energyScreen.transform, energyScreen, "OnClose"), 450, 850);

        var daily = Dialog("DailyReward", canvas, typeof(DailyRewardScreen)).GetComponent<DailyRewardScreen>();
        daily.Content = Obj("Content", daily.transform);
        // The day template is an ordinary child of Content, not a Prefab, so WireAll treats it as
        // a scene object.
        daily.DayPrefab = Obj("Day1", daily.Content.transform);
        Label("day", daily.DayPrefab.transform, 0, 120);
        Obj("done", daily.DayPrefab.transform, typeof(Image)).GetComponent<Image>().sprite = Blank("done");
        RewardParts(Obj("Reward", daily.DayPrefab.transform));
        daily.CollectButton = Place(Button("CollectButton", daily.transform, daily.GetComponent<PopupEffect>(), "disable"), 0, -400, 300, 120).GetComponent<Button>();
        Label("Label", daily.CollectButton.transform);

        var rateBox = Dialog("RateBox", canvas, typeof(RateBoxPopup)).GetComponent<RateBoxPopup>();
        // Rate, Later and Never sit at y 0, -150 and -300, each calling "on" plus its name.
        foreach (var name in new[] { "Rate", "Later", "Never" }) Place(Button(name, rateBox.transform, rateBox, "on" + name), 0, name == "Rate" ? 0 : name == "Later" ? -150 : -300);

        var fionaPopup = Dialog("FionaPopup", canvas, typeof(FionaPopup)).GetComponent<FionaPopup>();
        // Unlike the other dialogs, it is left active.
        fionaPopup.gameObject.SetActive(true);
        fionaPopup.popupEffect = fionaPopup.GetComponent<PopupEffect>();
        fionaPopup.text = Label("text", fionaPopup.transform, 0, 300);
        fionaPopup.rewardController = RewardParts(Obj("Reward", fionaPopup.transform)).GetComponent<RewardController>();
        fionaPopup.next = Place(Button("next", fionaPopup.transform, null, null), 0, -300, 300, 120).GetComponent<Button>();
        fionaPopup.nextButtonText = Label("Label", fionaPopup.next.transform);
        fionaPopup.skip = Place(Button("skip", fionaPopup.transform, null, null), 450, 850).GetComponent<Button>();

        // Not built with Dialog: it has no PopupEffect and stays active.
        var missionPopup = Place(Obj("MissionPopup", canvas, typeof(MissionPopup)), 0, 0, Screen.width, Screen.height).GetComponent<MissionPopup>();
        missionPopup.top = Place(Obj("top", missionPopup.transform), 0, 750, Screen.width, 300).GetComponent<RectTransform>();
        missionPopup.missionTitle = Label("missionTitle", missionPopup.top);
        missionPopup.missionProgress = Label("missionProgress", Obj("progress", missionPopup.top).transform, 0, -100);
        missionPopup.Banner = Obj("Banner", missionPopup.top, typeof(Image));
        missionPopup.bottom = Place(Obj("bottom", missionPopup.transform), 0, -550, Screen.width, 700).GetComponent<RectTransform>();
        missionPopup.characterName = Label("characterName", missionPopup.bottom, 0, 250);
        missionPopup.text = Label("text", missionPopup.bottom, 0, 100);
        // TextReveal sits on the text's own object and points back at that text.
        missionPopup.text_textReveal = missionPopup.text.gameObject.AddComponent<TextReveal>();
        missionPopup.text_textReveal.label = missionPopup.text;
        missionPopup.next = Place(Button("next", missionPopup.bottom, null, null), 200, -150, 300, 120).GetComponent<Button>();
        missionPopup.nextButtonText = Label("Label", missionPopup.next.transform);
        missionPopup.details = Place(Button("details", missionPopup.bottom, null, null), -200, -150, 300, 120).GetComponent<Button>();
        missionPopup.closeButton = Place(Button("closeButton", missionPopup.bottom, missionPopup, "onClose"), 450, 250);
        missionPopup.TapToContinue = Label("TapToContinue", missionPopup.bottom, 0, -250).gameObject;
        missionPopup.TapToContinue.GetComponent<TextMeshProUGUI>().text = "Tap to continue";
        missionPopup.rewardHolder = Place(Obj("rewardHolder", missionPopup.transform, typeof(RewardHolderController)), 0, 0, 300, 300).GetComponent<RectTransform>();
        missionPopup.RewardHolderController = missionPopup.rewardHolder.GetComponent<RewardHolderController>();
        missionPopup.RewardHolderController.rewardController = RewardParts(Obj("Reward", missionPopup.rewardHolder)).GetComponent<RewardController>();
        // Reuses the camera transition and mission character built earlier.
        missionPopup.cameraTransition = transition;
        missionPopup.MissionCharacterController = character;

        var coinGlobe = Dialog("CoinGlobe", canvas, typeof(CoinGlobe)).GetComponent<CoinGlobe>();
        coinGlobe.CollectButton = Place(Button("CollectButton", coinGlobe.transform, coinGlobe, "OnCollect"), 0, -500, 300, 120).GetComponent<Button>();
        Place(Button("close", coinGlobe.transform, coinGlobe.GetComponent<PopupEffect>(), "disable"), 450, 850);
        coinGlobe.CoinCounter = Label("CoinCounter", coinGlobe.transform, 0, 500);
        coinGlobe.CoinImage = Obj("coins", Obj("Globe", coinGlobe.transform).transform, typeof(Image)).GetComponent<Image>();
        coinGlobe.minPos = -200; coinGlobe.maxPos = 100;
        // Each coin has a 2D body and circle collider.
        coinGlobe.CoinGlobeCoinPrefab = Prefab("CoinGlobeCoin", typeof(Image), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(CoinGlobeCoin));
        // Set here because the button was built before the globe.
        coinGlobeButton.CoinGlobe = coinGlobe.gameObject;

        scene.rewardScreen = rewardScreen.gameObject;
        scene.levelStartScreen = levelStart.gameObject;
        scene.TreasureChestPopup = chest;
        // Last, so it only fills what is still empty after all the explicit wiring.
        WireAll();
    }

    // A sprite renderer showing a blank sprite of its name, at a local position.
    static GameObject Picture(string name, Transform parent, float y = 0, float x = 0)
    {
        // The sprite gets the lower-cased name: "PortalPosition1" gets "portalposition1".
        var go = Obj(name, parent, typeof(SpriteRenderer));
        go.GetComponent<SpriteRenderer>().sprite = Blank(name.ToLower());
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    // A UI text that lets clicks through.
    static TextMeshProUGUI Label(string name, Transform parent, float x = 0, float y = 0)
    {
        var text = Add<TextMeshProUGUI>(name, parent);
        text.raycastTarget = false;
        // The position is relative to the parent's pivot.
        text.transform.localPosition = new Vector3(x, y);
        return text;
    }

    // A UI object placed in its parent (pixels from the parent's pivot), with a size.
    static GameObject Place(GameObject go, float x, float y, float width = 100, float height = 100)
    {
        go.transform.localPosition = new Vector3(x, y);
        // Only UI objects get a size; world objects are only positioned.
        if (go.transform is RectTransform rt) rt.sizeDelta = new Vector2(width, height);
        return go;
    }

    // A popup on the canvas: inactive, as large as the screen, its PopupEffect scaling itself.
    static GameObject Dialog(string name, Transform canvas, Type component)
    {
        var go = Place(Obj(name, canvas, typeof(PopupEffect), component), 0, 0, Screen.width, Screen.height);
        // The effect acts on the dialog's own rect.
        go.GetComponent<PopupEffect>().popupObject = (RectTransform)go.transform;
        go.SetActive(false);
        return go;
    }

    // A reward (RewardController): its image "Item", label, complete banner and button.
    static GameObject RewardParts(GameObject go)
    {
        var controller = go.AddComponent<RewardController>();
        controller.button = go.AddComponent<Button>();
        controller.itemImage = Add<Image>("Item", go.transform);
        // The item image ignores raycasts, so taps reach the Button on the reward root.
        controller.itemImage.raycastTarget = false;
        controller.label = Label("label", go.transform, 0, -70);
        controller.completeBanner = Obj("completeBanner", go.transform, typeof(Image));
        controller.completeBanner.SetActive(false);
        return go;
    }

    static GameObject MapRewardPrefab()
    {
        // RectTransform is passed as a component because, with no parent, Obj would otherwise give
        // a plain Transform.
        var reward = Prefab("Reward", typeof(RectTransform));
        return RewardParts(reward);
    }

    // A collection row: its caption and the prefabs of its five items ("Item", label, button) and its reward.
    static void CollectionParts(CollectionController collection, GameObject reward)
    {
        collection.Caption = Label("Caption", collection.transform, 0, 120);
        collection.RewardPrefab = reward;
        // Each call makes its own CollectionItem prefab; it is called twice, so two such prefabs
        // exist.
        var item = Prefab("CollectionItem", typeof(RectTransform), typeof(Button), typeof(CollectionItemController));
        var controller = item.GetComponent<CollectionItemController>();
        controller.button = item.GetComponent<Button>();
        controller.itemImage = Add<Image>("Item", item.transform);
        controller.itemImage.raycastTarget = false;
        controller.label = Label("label", item.transform, 0, -70);
        controller.QuestionMark = Blank("question_mark");
        collection.CollectionItemPrefab = item;
    }

    // A shop entry: name, description, price with coin, counter, image, buy and use buttons, ad icon.
    static ShopEntryController ShopEntryParts(ShopEntryController entry)
    {
        var t = entry.transform;
        entry.image = Place(Obj("image", t, typeof(Image)), -400, 0).GetComponent<Image>();
        entry.item_name = Label("item_name", t, -100, 60);
        entry.description = Label("description", t, -100, 0);
        entry.price = Label("price", t, 200, -60);
        entry.coin = Place(Obj("coin", t, typeof(Image)), 130, -60, 40, 40).GetComponent<Image>();
        // The counter label sits inside a small background at the entry's top left.
        entry.counter = Label("counter", Place(Obj("counterBg", t, typeof(Image)), -450, 80, 60, 60).transform);
        entry.buyButton = Place(Button("buyButton", t, null, null), 400, 50, 160, 80).GetComponent<Button>();
        Label("Label", entry.buyButton.transform);
        entry.useButton = Place(Button("useButton", t, null, null), 400, -50, 160, 80).GetComponent<Button>();
        Label("Label", entry.useButton.transform);
        entry.ad_icon = Place(Obj("ad_icon", t, typeof(Image)), 300, 50, 40, 40);
        return entry;
    }

    // The developer console: its own canvas with a button for each function and the missing data files report.
    static GameObject DeveloperConsolePrefab()
    {
        // The Canvas component makes Obj give the console a RectTransform.
        var go = Prefab("DeveloperConsole", typeof(Canvas), typeof(Image), typeof(DeveloperConsole));
        var console = go.GetComponent<DeveloperConsole>();
        ((RectTransform)go.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        go.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
        var functions = new[] { "ClearProgress", "UnlockAllPortals", "UnlockAllLands", "RemoveAds", "SkipHO", "QuestTestMode", "PlayThisLand", "DownloadBeta", "Close" };
        // Buttons step down 130 from y 600, each calling "on" plus its name; the ninth, Close,
        // sits at 600 - 8 × 130 = -440.
        for (int i = 0; i < functions.Length; i++) Place(Button(functions[i], go.transform, console, "on" + functions[i]), 0, 600 - i * 130, 500, 110);
        console.Notification = Label("Notification", go.transform, 0, 800).gameObject;
        console.Notification.GetComponent<TextMeshProUGUI>().text = "Cheats used";
        console.MissingFiles = Label("MissingFiles", go.transform, 0, -700);
        return go;
    }
}
