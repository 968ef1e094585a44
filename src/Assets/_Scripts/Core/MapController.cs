/*
 * Builds the scrolling world map. Each land gets a path sprite placed _mapSize apart relative to
 * the current land, and the sky and end titles sit above the top land. Every land gets one portal
 * per scene, and a saturation effect greys out locked lands. Init creates all of this and then
 * calls mapPanAndZoom.Init, which sets MapPanAndZoom.Inst. Update needs that instance to work out
 * which land is centred and to pass changes to LandNameController. _portals holds only the current
 * land's portals, so index-based methods (highlight, unlock, centring, coins) address that land's
 * scenes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;

public class MapController : MonoBehaviour
{
    public LandNameController LandNameController;
    public SceneController    sceneController;
    public Fiona              Fiona;
    public GameObject         portalPrefab;
    /// <summary>
    /// Template portals whose position, scale and flip are copied onto every land's portals. They
    /// are destroyed once the last land is built.
    /// </summary>
    public GameObject[]       portalGameObjects;
    public MapPanAndZoom      mapPanAndZoom;
    public SpriteRenderer     Path;
    public GameObject         map;
    public GameObject         MapSegmentPrefab;
    public GameObject         developerPrefab;

    /// <summary>
    /// Current land's portals, indexed by scene.
    /// </summary>
    private Portal[] _portals;
    /// <summary>
    /// Vertical distance in map units between neighbouring lands.
    /// </summary>
    private float    _mapSize = 32.8f;

    public static MapController Inst;

    private void Awake()
    {
        Inst = this;

        setBackButton();
    }

    /// <summary>
    /// Both dictionaries are keyed by land index and filled in Init for every land.
    /// </summary>
    Dictionary<int,_2dxFX_ColorChange> mapColorChangeEffects = new Dictionary<int, _2dxFX_ColorChange>(); 
    Dictionary<int, GameObject>  maps = new Dictionary<int, GameObject>(); 

    void Update()
    {
        // Dividing the map's Y by one land's world height gives how many lands the view has moved.
        // For example, Scale 0.5 and y = -16.4 give -1, so newMap is CurrentLand + 1.
        int newMap = Mathf.RoundToInt(map.transform.localPosition.y / (_mapSize*MapPanAndZoom.Inst.Scale));
        newMap = Storage.CurrentLand - newMap;

        if (newMap != _currentMap)
        {
            _currentMap = newMap;
            LandNameController.setLand(_currentMap);
        }
    }

    /// <summary>
    /// Starting at -1 ensures the first Update reports a land.
    /// </summary>
    private int _currentMap = -1;


    public void Init()
    {
        // The current land reuses the scene's Path renderer, while every other land gets a prefab
        // instance.
        Sprite s = createPath(Storage.CurrentLand);
        Path.sprite = null;
        Path.sprite = s;
        mapColorChangeEffects[Storage.CurrentLand] = Path.GetComponent<_2dxFX_ColorChange>();
        maps          [Storage.CurrentLand] = Path.gameObject;

        for (int i = 0; i < Storage.setCount; i++)
        {
            if (i!= Storage.CurrentLand)
            {
                int relativeToSelectedArea = i - Storage.CurrentLand;

                GameObject pathObject = Instantiate(MapSegmentPrefab, Path.transform.parent);
                GameObject pathHolder = pathObject.transform.Find("path").gameObject;
                ParallaxEffect pe = pathObject.GetComponent<ParallaxEffect>();


                pathObject.name = "path_" + i;
                // Each land sits _mapSize per step from the current one, above for higher indices.
                pathObject.transform.localPosition = new Vector2(0, _mapSize * relativeToSelectedArea);

                SpriteRenderer sr = pathHolder.GetComponent<SpriteRenderer>();
                sr.sprite = createPath(i);


                // Lands above get lower sorting orders, e.g. relative +1 gives -3 and -1 gives 3.
                // Steps of 3 leave room for portals drawn at +2.
                sr.sortingOrder = -relativeToSelectedArea * 3;

                mapColorChangeEffects[i] = pathHolder.GetComponent<_2dxFX_ColorChange>();
                maps         [i] = pathHolder.gameObject;

                pe.Init(_mapSize, _mapSize * 0.3f, 10);

            }

        }


        UpdateLandSaturation();


        Transform sky = map.transform.Find("sky");
        // Placed (setCount - CurrentLand - 1) lands above the current one, plus 15.25, so it tops
        // the highest land.
        sky.localPosition = new Vector2(0, _mapSize * (Storage.setCount - Storage.CurrentLand-1) + 15.25f);

        Transform endTitles   = map.transform.Find("EndTitles");
        endTitles.localPosition = sky.localPosition;
        GameObject first_title  = endTitles.Find("End_Title_1").gameObject;
        GameObject second_title = endTitles.Find("End_Title_2").gameObject;

        // Only one end title is kept: the second when the "game_complete" translation reads
        // "true", otherwise the first.
        bool gameFullyComplete = Translations.HasTranslationFor("game_complete") &&
                                 Translations.translate("game_complete").ToLower() == "true";

        if (gameFullyComplete)
        {
            Destroy(first_title);
        }
        else
        {
            Destroy(second_title);
        }

        // Extra space covers every land below and above the current one, in map units, so panning
        // can reach all of them.
        mapPanAndZoom.Init(Storage.CurrentLand * _mapSize, (Storage.setCount - Storage.CurrentLand - 1) * _mapSize, onSecretMenuShow);

        // A per-land effect prefab is named by translation. It is skipped when the name is empty
        // or nothing loads from Resources.
        string landEffectName = Translations.translate("land_" + Storage.CurrentLand + "_effect", null, true);
        if (landEffectName != string.Empty)
        {
            UnityEngine.Object effectPrefab = Resources.Load("Prefabs/map_effects/" + landEffectName);
            if (effectPrefab != null)
            {
                GameObject effect = (GameObject) Instantiate(effectPrefab, Path.transform.parent.transform);
            }
        }
        
        loadPortals();
    }

    internal void scrollToNextLand()
    {
        LandGemController.Inst.RemoveGem();

        UpdateLandSaturation();

        LandNameController.flashNextButton = true;
        // Centres on portal 1 of the next land. The flag makes its enter button pulse when
        // LandNameController shows it.
        centerOnPortal(1, true, Storage.CurrentLand+1);
    }
    private void onSecretMenuShow()
    {
        Instantiate(developerPrefab);
    }


    private Sprite createPath(int a_id)
    {
        string  url        = "land" + a_id + "/map";
        // The sprite uses 50 pixels per unit with a centred pivot.
        Texture2D texture2D = StreamingAssetLoader.Inst().LoadPNG_Sync(url, false, false);

        return Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height),
            new Vector2(0.5f, 0.5f), 50);
    }


    private void loadPortals()
    {
        // The portals array is sized by sceneCount.
        _portals = new Portal[Storage.sceneCount];
        for (int s = 0; s < Storage.setCount; s++)
        {
            int relativeToActiveLand = s - Storage.CurrentLand;
            //всего 20 уровней на карте на один остров
            for (int i = 0; i < Storage.sceneCount; i++)
            {
                // Each portal is parented beside its land's path sprite, so it inherits that
                // land's offset.
                GameObject instance = Instantiate(portalPrefab, maps[s].transform.parent);
                Vector3 pos = portalGameObjects[i].transform.localPosition;


                instance.transform.localPosition = pos;
                instance.transform.localScale    = portalGameObjects[i].transform.localScale;

                // Portals draw two orders above their land's path.
                instance.GetComponent<SpriteRenderer>().sortingOrder = (maps[s].GetComponent<SpriteRenderer>()).sortingOrder + 2;
                Portal portal = instance.GetComponent<Portal>();


                portal.Init(s, i, sceneController);
                if (relativeToActiveLand == 0)
                {
                    _portals[i] = portal;
                }
                portal.setFlipped(portalGameObjects[i].GetComponent<SpriteRenderer>().flipX);
                //последнюю итерацию разрушить все вспомогательные порталы
                if (s == Storage.setCount - 1)
                {
                    // Templates are destroyed only on the last land, after every land has copied
                    // them.
                    Destroy(portalGameObjects[i]);
                }
            }
        }

        // Sets initial highlight state against index -1 without moving the camera.
        HighLightPortal(-1, false);
    }

    internal void HighLightPortal(int a_arrowPortal, bool a_centerOnPortal = true, int a_land = -1)
    {
        Debug.Log("HighLightPortal");
        if (a_land == -1)
        {
            a_land = Storage.CurrentLand;
        }

        foreach (Portal p in _portals)
        {
            // Centring is tweened toward the matching portal on the given land. Every portal's
            // highlight is updated whether or not it matches.
            if (a_centerOnPortal && p._sceneIndex == a_arrowPortal)
            {
                centerOnPortal(p._sceneIndex, true, a_land);
            }
            p.HighLight(p._sceneIndex == a_arrowPortal);
        }
    }

    private void showUnlockAnim(int a_index, bool a_delayed)
    {
        // When delayed, the view pans at 0.5s and the unlock animation starts at 1.5s. Otherwise
        // the animation starts after 1s with no pan.
        _portals[a_index].prepareForUnlockAnim();

        if (a_delayed == true)
        {
            DOVirtual.DelayedCall(0.5f, () => centerOnPortal(a_index, true));
            DOVirtual.DelayedCall(1.5f, _portals[a_index].doUnlockAnim);

        }
        else
        {
            DOVirtual.DelayedCall(1, _portals[a_index].doUnlockAnim);
        }
    }

    internal GameObject GetPortal(int a_index)
    {
        if (a_index < 0)
        {
            // Negative indices fall back to the first portal.
            a_index=0;
        }
        return _portals[a_index].gameObject;
    }

    internal int NextPortalToUnlock
    {
        get { return Storage.getHighestUnlockedScene()+1; }
    }

    internal void tryUnlockNextLevel()
    {
        int portalToUnlock = NextPortalToUnlock;

        // The animation, collection refresh and tutorial run only when unlockScene reports
        // success.
        if (Storage.unlockScene(portalToUnlock))
        {
            showUnlockAnim(portalToUnlock, true);
            CollectionScreen.Inst.UpdateState();

            if (!CoinGlobeButton.IsCoinGlobeLocked)
            {
                // The coin globe flashes only if the tutorial popup was actually shown.
                bool tutorialShown = TutorialPopup.Inst.show("coin_globe_first", null, true);
                if (tutorialShown)
                {
                    CoinGlobeButton.Flash();
                }
            }
        }
    }


    internal float centerOnPortal(int a_index, bool a_tween = true, int a_land = -1)
    {
        if (a_land == -1)
        {
            a_land = Storage.CurrentLand;
        }

        Vector3 target = _portals[a_index].transform.localPosition;

        // k runs from -1 at scene 0 to 1 at scene 19. It is scaled to a quarter screen height in
        // map units, so higher scenes sit lower on screen. For example, a screen height of 10 and
        // Scale 0.5 give m = 5, so scene 19 shifts the target down 5 and scene 0 shifts it up 5.
        float k = (a_index / 9.5f) - 1;
        float m = MapPanAndZoom.Inst.worldScreenHeight / 4;

        m = m / MapPanAndZoom.Inst.Scale;
        k = k * m;
        target.y -= k;
        // Shifts the target to the requested land, since portal positions are relative to their
        // own land.
        target.y += _mapSize * (a_land-Storage.CurrentLand);
        return mapPanAndZoom.centerOn(target, a_tween);
    }

    internal void Show()
    {
        map.SetActive(true);
        Fiona.gameObject.SetActive(true);
    }

    internal void Hide()
    {
        map.SetActive(false);
        Fiona.gameObject.SetActive(false);
    }

    internal void addCoinsAgain()
    {
        foreach (Portal p in _portals)
        {
            p.AddCoins(true);
        }
    }


    public static void setBackButton()
    {
        SoftKeys.BackButtonCallback = SoftKeys.MoveTaskToBack;
    }


    internal void UpdateLandSaturation()
    {
        // Locked lands (index above UnlockedLands) stay fully grey. An unlocked land whose effect
        // is still enabled is reset to grey, tweened to full saturation over 8s, and then has the
        // effect disabled. Later calls skip it once that happens.
        for (int s = 0; s < Storage.setCount; s++)
        {
            if (s > Storage.UnlockedLands)
            {
                mapColorChangeEffects[s]._Saturation = 0;
                mapColorChangeEffects[s].enabled     = true;
            }
            else
            {
                if (mapColorChangeEffects[s].enabled)
                {
                    mapColorChangeEffects[s]._Saturation = 0;
                    mapColorChangeEffects[s].enabled     = true;
                    // The loop variable is copied because lambdas capturing s would all see its
                    // final value.
                    int key = s;
                    DOTween.To(() => mapColorChangeEffects[key]._Saturation, (x) => mapColorChangeEffects[key]._Saturation = x, 1,
                        8).OnComplete(() => mapColorChangeEffects[key].enabled = false);
                }
            }
        }
    }
}
