/*
 * Loads one scene's item data and sprite atlas from streaming assets. Land and _isMirror must be
 * set before Scene, because every path and the mirroring use them. Setting Scene clears the old
 * dictionaries and reads the layout XML into regular and background items. It then reads the atlas
 * XML to give each item its texture rectangle and rotation flag. Finally it links background items
 * to their regular items and fills items sorted largest first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SceneLoader
{
    private Dictionary<string, Item> itemsDictionary;
    private Dictionary<string, Item> backgroundItems;
    internal int Land;
    internal bool _isMirror;
    private int _scene = -1;
	private Action _callback;
    private Texture2D _atlas;

    public List<Item> items = new List<Item>();

    public int Scene
    {
        get
        {
            return _scene;
        }

        set
        {
            _scene = value;

            if (itemsDictionary != null)
            {
                itemsDictionary.Clear();
            }

            if (backgroundItems != null)
            {
                backgroundItems.Clear();
            }

            Resources.UnloadUnusedAssets();
            
			itemsDictionary = new Dictionary<string, Item>();
            backgroundItems = new Dictionary<string, Item>();

            // The atlas PNG and atlas XML share the path "land{Land}/Scene{scene}", while the
            // layout XML is "land{Land}/{scene}". Land 2 and scene 3 read "land2/Scene3" and
            // "land2/3".
            Texture2D atlas = StreamingAssetLoader.Inst().LoadPNG_Sync("land" + Land + "/Scene" + _scene);

            // The dictionaries are filled before the atlas is read, because loadSceneItems looks
            // each sprite up by item name.
            buildItemDictionaryForCurrentScene();
			loadSceneItems(atlas);
			
        }
    }

    public int ItemCount
    {
        get
        {
            // Counts regular items only, and needs Scene to have been set so that the dictionary
            // exists.
            return itemsDictionary.Count;
        }
    }

    private void loadSceneItems(Texture2D a_atlas)
	{
        _atlas = a_atlas;

        string xmlString = StreamingAssetLoader.Inst().LoadXML_Sync("land" + Land + "/Scene" + _scene);

		XMLParser xmlp = new XMLParser();
		XMLNode xmlRoot = xmlp.Parse(xmlString);

		int items = xmlRoot.GetNodeList("TextureAtlas>0>sprite").Count;

		for (int i = 0; i < items; ++i)
		{
			string itemname = xmlRoot.GetValue("TextureAtlas>0>sprite>" + i + ">@n");
			// Drops the last four characters of the sprite name so it matches an item id, as in
			// "lamp.png" becoming "lamp". A name shorter than four characters throws.
			itemname = itemname.Substring(0, itemname.Length - 4);
			Item item;

			// Regular items are checked first, then background items. Sprites matching neither are
			// logged and skipped.
			if (itemsDictionary.TryGetValue(itemname, out item) || backgroundItems.TryGetValue(itemname, out item))
			{
				item.texture = _atlas;

				Rect r = new Rect();
				r.width = float.Parse(xmlRoot.GetValue("TextureAtlas>0>sprite>" + i + ">@w"));
				r.height = float.Parse(xmlRoot.GetValue("TextureAtlas>0>sprite>" + i + ">@h"));
				r.x = float.Parse(xmlRoot.GetValue("TextureAtlas>0>sprite>" + i + ">@x"));
				// Atlas y counts from the top, but texture rectangles count from the bottom. An
				// atlas 2048 high with h = 100 and y = 50 gives r.y = 2048 - 100 - 50 = 1898.
				r.y = _atlas.height - r.height - float.Parse(xmlRoot.GetValue("TextureAtlas>0>sprite>" + i + ">@y"));

				item.atlasRect = r;
				item.rotated = xmlRoot.GetValue("TextureAtlas>0>sprite>" + i + ">@r") == "y";
				item.Mirror( _isMirror);
			}
			else
			{
				Debug.Log(itemname + " not found");
			}
		}

        // Links run before items is filled, so every listed item already carries its background
        // partner.
        copyBackgroundItemsToDictionary();

        foreach (Item item in itemsDictionary.Values)
        {
            this.items.Add(item);
        }

        sortItemsBySize();
	}

    void sortItemsBySize()
    {
        items.Sort( 
            delegate (Item a, Item b) {
                // Comparing b to a sorts by size in descending order, which Scene relies on when
                // difficulty limits the pick to the front of the list.
                return b.size().CompareTo(a.size());
            });
    }

    void copyBackgroundItemsToDictionary()
    {
        foreach (Item item in backgroundItems.Values)
        {
            Item i;

            // A background id is the item id with "_back" added, so "vase_back" links to "vase". A
            // background item with no match stays unlinked.
            if (itemsDictionary.TryGetValue(item.id .Replace("_back", string.Empty), out i))
            {
                i.backgroundItem = item;
            }            
        }
    }

    private void buildItemDictionaryForCurrentScene()
    {
        string xmlString = StreamingAssetLoader.Inst().LoadXML_Sync("land" + Land + "/" + _scene);

        XMLParser xmlp = new XMLParser();
        XMLNode xmlRoot = xmlp.Parse(xmlString);

        string path = "scene>0";
        int items = xmlRoot.GetNodeList(path + ">item").Count;
        
        for (int i = 0; i < items; ++i)
        {
            Item item = new Item();
            item.id = xmlRoot.GetValue(path + ">item>" + i + ">@name");
            item.x = Int32.Parse(xmlRoot.GetValue(path + ">item>" + i + ">@x"));
            item.y = Int32.Parse(xmlRoot.GetValue(path + ">item>" + i + ">@y"));
            item.type = xmlRoot.GetValue(path + ">item>" + i + ">@type");

            // Only type "background" goes to backgroundItems, and every other type is a regular
            // item. A repeated name overwrites the earlier entry.
            if (item.type == "background")
            {
                backgroundItems[item.id] = item;
            }
            else
            {
                itemsDictionary[item.id] = item;
            }
        }
    }
}
