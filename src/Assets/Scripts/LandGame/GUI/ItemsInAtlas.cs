/*
 * Indexes item sprites by sprite name so they can be looked up by item id. Awake fills one table
 * from items and looseItems and another from miniItems. getItemSprite tries the mini table when
 * asked and falls back to the full-size one, throwing when neither has the id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemsInAtlas : MonoBehaviour
{
    public Sprite[] items;
    public Sprite[] looseItems;
    public Sprite[] miniItems;

    public static ItemsInAtlas Inst;

    private Dictionary<string, Sprite> itemDict;
    private Dictionary<string, Sprite> miniItemDict;

    private void Awake()
    {
        Inst = this;

        itemDict        = new Dictionary<string, Sprite>();
        miniItemDict    = new Dictionary<string, Sprite>();

        // Any exception while filling stops the rest of the loading and only logs, so sprites not
        // yet added stay missing.
        try
        {
            foreach(Sprite sprite in items)
            {
                itemDict[sprite.name] = sprite;
				Debug.Log(sprite.name);
            }

            foreach(Sprite sprite in looseItems)
            {
                // Shares itemDict with items, so a loose sprite with the same name replaces the
                // earlier one.
                itemDict[sprite.name] = sprite;
            }

            foreach(Sprite sprite in miniItems)
            {
                miniItemDict[sprite.name] = sprite;
            }
        }
        catch 
        {
             Debug.Log("<color=red>Error: </color> make sure you add all items to GlobalUICanvas/ItemsInAtlas.");
        }
    }

    public Sprite getItemSprite(string a_id, bool a_isMini = false)
    {
        if(a_isMini == true)
        {
            if(miniItemDict.ContainsKey(a_id) == true)
            {
                return miniItemDict[a_id];
            }
        }

        if(itemDict.ContainsKey(a_id) == true)
        {
            return itemDict[a_id];
        }

        throw new Exception("Can't find sprite with id: " + a_id);
    }

    internal bool doesSpriteExistInAtlas(string a_id)
    {
       return itemDict.ContainsKey(a_id) && itemDict[a_id] != null;
    }

    public Texture GetTexture(string a_id)
    {
        // The dictionary indexer throws KeyNotFoundException for an unknown id.
        return itemDict[a_id].texture;
    }
}
