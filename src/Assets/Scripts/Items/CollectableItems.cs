/*
 * Keeps a static lookup from sprite names to regions of one atlas texture, and builds Unity
 * sprites or sprite GameObjects from those regions. loadItemsFromXML reads a per-land atlas
 * description from Resources. It converts each entry's rectangle to texture coordinates counted
 * from the bottom and stores it under the entry name minus its last four characters. The lookup
 * members read the dictionary directly, so it has to be filled before they are used.
 */
using UnityEngine;
using System.Collections.Generic;

public static class CollectableItems
{
	static int _landIndex = -1;

	static Dictionary<string,CollectableItem> itemsDictionary;

	public static int ItemCount { get { return itemsDictionary.Count; } }

	public static bool spriteExists(string a_id) {
		return itemsDictionary.ContainsKey(a_id);
	}

	/// <summary>
	/// An unknown id yields null instead of throwing.
	/// </summary>
	public static Sprite rawSprite(string a_id, bool a_centerPivot=true) {
		if (spriteExists(a_id)) {
			return itemsDictionary[a_id].rawSprite(a_centerPivot);
		} else {
			return null;
		}
	}

	static void loadItemsFromXML(Texture2D atlas) {
		// The land index is appended to the resource name, so land 2 loads
		// items/CollectableItems2.
		string xmlText = Resources.Load<TextAsset>("items/CollectableItems" + _landIndex).text;
		XMLParser parser = new XMLParser();
		XMLNode xmlNode = parser.Parse(xmlText);

		int count = xmlNode.GetNodeList("TextureAtlas>0>sprite").Count;
		for (int i=0; i<count; ++i) {
			string key = xmlNode.GetValue("TextureAtlas>0>sprite>"+i+">@n");
			// Drops a four-character suffix, so "coin.png" becomes "coin". A name shorter than
			// four characters makes Substring throw.
			key = key.Substring(0, key.Length-4);
			CollectableItem item = new CollectableItem();
			item.texture = atlas;
			Rect r;
			r = new Rect();
			r.width = float.Parse(xmlNode.GetValue("TextureAtlas>0>sprite>"+i+">@w"));
			r.height = float.Parse(xmlNode.GetValue("TextureAtlas>0>sprite>"+i+">@h"));
			r.x = float.Parse(xmlNode.GetValue("TextureAtlas>0>sprite>"+i+">@x"));
			// The atlas y counts down from the top, but Unity texture rects count up from the
			// bottom. In a 1024-high atlas, a 64-high sprite at y 0 gets r.y 960.
			r.y = atlas.height-r.height-float.Parse(xmlNode.GetValue("TextureAtlas>0>sprite>"+i+">@y"));
			item.atlasRect = r;
			item.rotated = (xmlNode.GetValue("TextureAtlas>0>sprite>"+i+">@r")=="y");
			// Indexer assignment lets a later entry with the same name overwrite an earlier one.
			itemsDictionary[key] = item;
		}
	}
}

public class CollectableItem
{
	public UnityEngine.Rect atlasRect;
	Rect _sceneRect;
	public bool rotated;
	public int x;
	public int y;
	public string id = string.Empty;
	public string type = string.Empty;
	public Texture2D texture;

	/// <summary>
	/// Pivot (0,1) is the sprite's top-left corner, and a centered pivot is (0.5,0.5). A rotated
	/// entry gets a 90 degree turn about z on its GameObject, while the rect is used as stored.
	/// </summary>
	public GameObject ItemSprite(bool a_centerPivot=false) {
		Vector2 pivot = new Vector2(0, 1);
		if (a_centerPivot) {
			pivot = new Vector2(0.5F, 0.5F);
		}
		var sprite = new GameObject();
		sprite.name = id;
		var renderer = sprite.AddComponent<SpriteRenderer>();
		renderer.sprite = UnityEngine.Sprite.Create (texture, atlasRect, pivot);
		if (rotated) {
			renderer.transform.eulerAngles = new Vector3 (0, 0, 90);
		}
		return sprite;
	}

	public Sprite rawSprite(bool a_centerPivot) {
		Vector2 pivot = new Vector2(0, 1);
		if (a_centerPivot) {
			pivot = new Vector2(0.5F, 0.5F);
		}
		return UnityEngine.Sprite.Create (texture, atlasRect, pivot);
	}

	void updateSceneRect() {
		// Position comes from x and y, and size comes from the atlas rect.
		sceneRect = new Rect ((float)x, (float)y, atlasRect.width, atlasRect.height);
	}

	public float size() {
		// This is the pixel area, so a 32 by 16 region gives 512.
		return atlasRect.width*atlasRect.height;
	}

	public UnityEngine.Rect sceneRect {
		get {
			return _sceneRect;
		}
		set {
			_sceneRect = value;
		}
	}
}
