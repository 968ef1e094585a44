/*
 * Builds and runs one hidden-object scene. Init registers the static instance and loads the
 * background and items through SceneLoader. It then splits the items into search items, extra
 * items and destroyed leftovers, and sets up placement and pan/zoom. Update turns a finished
 * single touch into a tap, which is dropped while panels are open, right after one closes, outside
 * the scene band or while panning. Otherwise the tap is raycast into scene pixel coordinates and
 * matched against the current search items. A match reports the find and knocks the sprite away
 * with physics; no match reports an error touch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Scene : MonoBehaviour 
{
	[System.NonSerialized]
    public static Scene Inst; // set this reference in the init method (this can break if the game gets destroyed and recreated)
    public SpriteRenderer SceneBackground;

    /// <summary>
    /// Set when a tap arrives while a panel is open, so that the first tap after the panel closes
    /// is swallowed once.
    /// </summary>
    public bool IgnoreNextClick { get; internal set; }

    [System.NonSerialized]
    public bool locked;

    SceneLoader sceneLoader;
    int _land;

    internal PanAndZoom panAndZoom;
    HiddenObjectGame _hiddenObjectGame;
	Dictionary<string, Item> _currentSearchItems;
	int _itemsToSearch;

    PlayMode _playMode;


    [System.NonSerialized]
    public List<Item> searchItems = new List<Item>();

    [System.NonSerialized]
    public List<Item> extraItems = new List<Item>();

    float _difficulty;
    /// <summary>
    /// Depth for the next item added. Each added item gets a z 0.001 lower than the one before it,
    /// which keeps their depths distinct.
    /// </summary>
    float z = -0.1f;

    public void Init(int a_scene, int a_land, HiddenObjectGame a_hiddenObjectGame, PlayMode a_playMode, float a_difficulty, int a_itemsToSearch )
    {
        // Init throws when Inst is already set, so a scene can only be initialised while Inst is
        // null.
        if (Inst != null)
        {
            throw new System.Exception("Scene should only be instantiated once!");
        }

        Inst = this;
        
        _land = a_land;
        _difficulty = a_difficulty;
        _playMode = a_playMode;
        _hiddenObjectGame = a_hiddenObjectGame;
        _itemsToSearch = a_itemsToSearch;
		_currentSearchItems = a_hiddenObjectGame.itemsPanelController.currentSearchItems;

        // load scene background
        sceneLoader = new SceneLoader();
        sceneLoader._isMirror = (a_playMode == PlayMode.mirror);

	    sceneLoader.Land = _land;
	    sceneLoader.Scene = a_scene;
	    Texture2D tex = StreamingAssetLoader.Inst().LoadJpeg_Sync("land" + _land + "/bg" + sceneLoader.Scene);
        tex.name = "background";
        Vector2 pivotPoint = new Vector2(0f, 0f);
        if (_playMode == PlayMode.mirror)
        {
            pivotPoint.x = 1f;
        }

	    SceneBackground.sprite = Sprite.Create(tex, new Rect(0, 0, 1024f, 1024f), pivotPoint);
	    SceneBackground.sortingOrder = -1;
	    // Sprite.Create uses 100 pixels per unit, so the 1024-pixel texture is 10.24 units.
	    // Scaled, that gives 10.24 × 1.171875 = 12 by 10.24 × 1.609375 = 16.48 units, the 1200 by
	    // 1648 pixel scene size used by ScenePlacement.
	    SceneBackground.transform.localScale = new Vector3(1.171875f, 1.609375f, 1);
	    if (_playMode == PlayMode.mirror)
	    {
		    SceneBackground.flipX = true;
	    }
	    // Gives raycasts a surface over the whole background, so a tap anywhere in the scene
	    // yields a hit point for checkPoint to test against item rectangles.
	    SceneBackground.gameObject.AddComponent<BoxCollider>();
	    // add items to scene
	    List<Item> allItems = new List<Item>();

	    foreach (Item item in sceneLoader.items)
	    {
		    addItemGameObject(item, true);
		    allItems.Add(item);
	    }

	    // Clamps the request to the number of items loaded, so the loop below never runs out of
	    // items.
	    _itemsToSearch = Mathf.Min(_itemsToSearch, allItems.Count);

	    for (int i = 0; i < _itemsToSearch; i++)
	    {
			    // The pick is limited to the first Count × difficulty entries. SceneLoader sorts
			    // items largest first, so a lower difficulty keeps the search to bigger items.
			    // With 20 items and difficulty 0.5, the index falls in 0 to 9.
			    int index = UnityEngine.Random.Range(0, (int) (allItems.Count * _difficulty));
		    searchItems.Add(allItems[index]);
		    allItems.RemoveAt(index);
	    }

        // With 14 items left and difficulty 0.5, (int)(0.5 × 13) = 6 extras are taken. The
        // remaining 8 are destroyed below.
        int extraItemCount = (int)(_difficulty * (allItems.Count - 1));

	    for (int i = 0; i < extraItemCount; i++)
	    {
		    int index = UnityEngine.Random.Range(0, allItems.Count);
		    extraItems.Add(allItems[index]);
		    allItems.RemoveAt(index);
	    }

	    foreach (Item item in allItems)
	    {
		    destroyItem(item);
	    }

        // cleanupscene
        GetComponent<ScenePlacement>().Init();
        panAndZoom = this.gameObject.GetComponent<PanAndZoom>();
        panAndZoom.Init();
    }

    void addItemGameObject(Item a_item, bool doAddBackground)
    {
        GameObject item = a_item.ItemSprite(false);
        item.transform.parent = this.gameObject.transform;

        // Item positions are in pixels with y counted from the top. Dividing by 100 converts them
        // to units and flips y against the 1648 background height, so y = 148 gives (1648 - 148) /
        // 100 = 15.
        float x = ((float)a_item.x / 100);
        float y = ((ScenePlacement.sceneBackgroundHeight - a_item.y) / 100);

        Vector3 s = new Vector3(2, 2, 2);
        item.transform.localScale = s;

        Vector3 v = new Vector3(x, y, z);
        item.transform.position = v;

        z -= 0.001f;

        // The background partner is added right after its item, with the next lower z. Passing
        // false stops the recursion after one level.
        if (doAddBackground == true && a_item.backgroundItem != null)
        {
            addItemGameObject(a_item.backgroundItem, false);
        }
    }

    void destroyItem(Item a_item)
    {
        // Looks the object up by item id among this scene's children, then removes the linked
        // background item the same way.
        Destroy(this.gameObject.transform.Find(a_item.id).gameObject);

        if (a_item.backgroundItem != null)
        {
            destroyItem(a_item.backgroundItem);
        }
    }

	void Update()
	{

        if (locked)
        {
            return;
        }

        if ( GlobalUICanvas.Inst.AnyPanelsOpen)
        {
            return;
        }

        // Only a single touch counts, so multi-touch gestures never select items, and a tap fires
        // on release.
        if (Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);

			if (touch.phase == TouchPhase.Ended)
			{
				mouseOrTapEnded(Input.GetTouch(0).position);
			}
		}
	}

	void mouseOrTapEnded(Vector2 a_position )
	{
        if (GlobalUICanvas.Inst.AnyPanelsOpen )
        {
            IgnoreNextClick = true;
            return;
        }

        if (IgnoreNextClick == true)
        {
            IgnoreNextClick = false;
            return;
        }

        //if touch is on UI
        if (a_position.y > ScenePlacement.UpperSceneLimitY || a_position.y < ScenePlacement.LowerSceneLimitY )
		{
			return;
		}

        // Ignore taps if zoomed
        if ( panAndZoom.isPanning() )
        {
            return;
        }

        //if touch is in the scene
        Vector3 screenRay = Camera.main.ScreenToWorldPoint(a_position);
		RaycastHit[] hit = Physics.RaycastAll(screenRay, new Vector3(0, 0, 1));

		bool found = false;
        // this will cause backgroud items to block foreground tap
		foreach (RaycastHit h in hit)
		{
			// Converts the hit to scene pixels, the frame used by item positions: local units
			// times 100, then y flipped to a top origin. A local y of 15 becomes 1500, then 1648 -
			// 1500 = 148.
			Vector3 hitPoint = transform.InverseTransformPoint(h.point);
			hitPoint.x = hitPoint.x * 100;
			hitPoint.y = hitPoint.y * 100;

			// invert it!
			hitPoint.y = ScenePlacement.sceneBackgroundHeight - hitPoint.y;

			if (checkPoint(hitPoint))
			{
				found = true;
				break;
			}
		}

		if (!found)
		{
			_hiddenObjectGame.errorTouch();
		}
	}

	bool checkPoint(Vector3 hitPoint)
	{
		foreach (KeyValuePair<string, Item> item in _currentSearchItems)
		{
			// Only items not yet found can match. The first matching entry is removed, and
			// checking stops there.
			if (item.Value.sceneRectExtended.Contains(hitPoint) == true && item.Value.isFound == false)
			{
				removeItem(item.Value);
				return true;
			}
		}

		return false;
	}

	void removeItem(Item a_item)
	{


        // Reports the find, drops the item from searchItems and destroys its background partner.
        // The sprite then becomes the object that flies away.
        _hiddenObjectGame.itemFound(a_item);

        searchItems.Remove(a_item);

        if (a_item.backgroundItem != null)
		{
			GameObject go = transform.Find(a_item.backgroundItem.id).gameObject;
			Destroy(go);
		}

		GameObject obj = transform.Find(a_item.id).gameObject;

		// The copy is made before the tint below, so it keeps the original colour. As a child
		// offset forward, it rides on top of the darkened original like a shadowed sprite.
		GameObject staticNode = Instantiate(obj, obj.transform);
		staticNode.transform.localScale = new Vector3(1f, 1f, 1f);
        staticNode.transform.localPosition = new Vector3(0.1f, 0.1f, -0.1f);

		obj.GetComponent<SpriteRenderer>().color = new Color(0f,0f,0f,0.3f);
		Rigidbody body = obj.AddComponent<Rigidbody>();

		// Stops any tweens on the transform, such as the earthquake shake, so they do not fight
		// the rigidbody.
		obj.transform.DOKill();

        Vector3 p = obj.transform.localPosition;
        // A z of -2 moves the falling item ahead of the rest of the scene.
        p.z = -2f;
        obj.transform.localPosition = p;

        // The impulse is mostly upward with a small random sideways tilt, normalised so every item
        // gets the same strength of 5. The object is destroyed after 4 s.
        Vector3 force = Vector3.up;
		force.x += UnityEngine.Random.Range(-0.2f, 0.2f);
		force.Normalize();

		body.constraints = RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;

		body.AddForce( force * 5f, ForceMode.Impulse);
		body.AddTorque(UnityEngine.Random.onUnitSphere * 50);

		Destroy(obj, 4f);
	}
}
