/*
 * Holds one findable object: its atlas region and texture, its scene position, and the hit
 * rectangles built from them. Mirror recomputes the position and rectangles, and ItemSprite or
 * rawSprite turn the atlas region into sprites.
 */
using System;
using UnityEngine;


[Serializable]
public class Item
{
    public string id = string.Empty;
    public string type = string.Empty;

    public Rect atlasRect;
    public bool rotated;
    public int x;
    public int y;

    public Texture2D texture;
    public Item backgroundItem;

    bool _isMirror;

    Rect _sceneRect;
    public Rect sceneRectExtended;
    internal bool isFound;

    /// <summary>
    /// Setting the rect also builds sceneRectExtended, 10 units larger on every side: (100, 200,
    /// 50, 40) gives x 90, y 190, width 70 and height 60.
    /// </summary>
    public Rect sceneRect {
        get { return _sceneRect; }
        set { 
            _sceneRect = value;
            sceneRectExtended = _sceneRect;
            sceneRectExtended.xMin -= 10;
            sceneRectExtended.xMax += 10;
            sceneRectExtended.yMax += 10;
            sceneRectExtended.yMin -= 10;
        }
    }

    public GameObject ItemSprite(bool a_centerPivot = false)
    {
        // The pivot is top-left; a mirrored item uses top-right so the flipped sprite keeps the
        // same corner anchored. A centered pivot overrides both.
        Vector2 pivot = new Vector2(0, 1);
        if (_isMirror) {
            pivot.x = 1;
        }
        if (a_centerPivot) {
            pivot = new Vector2(0.5f, 0.5f);
        }
        GameObject go = new GameObject();
        go.name = id;
        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        sr.sprite = Sprite.Create(texture, atlasRect, pivot);

        if (_isMirror) {
            sr.flipX = true;
        }
        if (rotated) {
            sr.transform.eulerAngles = new Vector3(0, 0, 90);
        }

        return go;
    }

    public Sprite rawSprite(bool a_centerPivot) {
        Vector2 pivot = new Vector2(0, 1);
        if (a_centerPivot) {
            pivot = new Vector2(0.5f, 0.5f);
        }
        return Sprite.Create(texture, atlasRect, pivot);
    }

    void updateSceneRect() {
        // The scene rectangle is twice the atlas size in each direction.
        sceneRect = new Rect(x, y, atlasRect.width * 2, atlasRect.height * 2);
    }

    internal void Mirror(bool a_isMirror) {
        _isMirror = a_isMirror;
        if (_isMirror) {
            // Reflects x within a 1200 width: x 100 with atlas width 50 (scene width 100) becomes
            // 1200 - 100 - 100 = 1000. Only the mirrored case moves x, but both cases rebuild the
            // rectangles.
            x = 1200 - x - ((int)atlasRect.width * 2);
        }


        updateSceneRect();
    }

    public float size() {
        return atlasRect.width * atlasRect.height;
    }


}
