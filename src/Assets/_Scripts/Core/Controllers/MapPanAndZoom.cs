/*
 * Pans the map with one finger and zooms it with two. Every new position is clamped so the visible
 * area stays inside the borders sprite, widened by extra space above and below. Init must run
 * first: it fits the map to the screen width, sets the zoom range, converts the bottom bar's top
 * edge into world units and stores the secret callback. Each frame Update decays a drag velocity,
 * refreshes it from touches, moves the map and passes the result through applyLimits. centerOn
 * uses the same limits for scripted jumps. Finished taps build a left/right sequence that fires
 * the callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
 
public class MapPanAndZoom : MonoBehaviour
{
    public GameObject     map;
    public SpriteRenderer borders;

    public RectTransform BottomBar;
    public RectTransform MainCanvas;

    /// <summary>
    /// World size of the borders bounds, which scale with the map, so it is refetched after every
    /// pinch.
    /// </summary>
    private Vector2 mapSize;
    private Vector2 initialPos;

    private float minScale;
    private float maxScale;

    /// <summary>
    /// Drag velocity in screen pixels. It is multiplied by 0.9 each frame, so the map coasts after
    /// release.
    /// </summary>
    private Vector2 move;

    public float worldScreenHeight;
    public float worldScreenWidth;
    /// <summary>
    /// World-space height taken by the bottom bar, added to the upper Y clamp.
    /// </summary>
    private float _lowerLimit;
    private float _canvasHeight;
    /// <summary>
    /// Scale that fits the map to the screen width, set by scaleMap. centerOn and MapController
    /// multiply map-unit positions by it.
    /// </summary>
    public float Scale;

    public static MapPanAndZoom Inst;
    private bool                _canZoom;
    private float               _extraSpaceBelow;
    private float               _extraSpaceAbove;

    /// <summary>
    /// Pixels dragged since the last touch began.
    /// </summary>
    private float _panDistance;
    /// <summary>
    /// While set, Update ignores all input, and MapGold ignores taps.
    /// </summary>
    internal static bool locked = false;
    private Action _secretCallback;
    private float _secretStartTime;
    private string _secretCode = string.Empty;

    public void Init(float a_extraSpaceBelow, float a_extraSpaceAbove, Action a_secretCallback)
    {
        Inst = this;
        _secretCallback = a_secretCallback;
        scaleMap();
        // Extra space is passed in map units and converted to world units, so scaleMap must run
        // first.
        _extraSpaceBelow = a_extraSpaceBelow * Scale;
        _extraSpaceAbove = a_extraSpaceAbove * Scale;
        mapSize          = borders.bounds.size;
        initialPos       = map.transform.localPosition;
        // The fitted scale is the minimum and twice that is the maximum, so pinching never shrinks
        // the map below screen width.
        maxScale         = map.transform.localScale.x * 2f;
        minScale         = maxScale * 0.5f;
        worldScreenHeight = (float)(Camera.main.orthographicSize * 2.0);
        // For the orthographic camera, visible height is twice orthographicSize and width follows
        // the aspect ratio. For example, size 5 on a 1080x1920 screen gives 10 by 5.625.
        worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

        _canvasHeight = MainCanvas.rect.height;
        // Converts canvas units to world units.
        float ratio = worldScreenHeight / _canvasHeight;

        // Adds half the bar's height to its anchored Y.
        float bottom = BottomBar.anchoredPosition.y + (BottomBar.rect.height * 0.5f);

        _lowerLimit = bottom * ratio;
    }

    internal bool isPanning()
    {
        // Accumulated movement above 10 pixels counts as a pan rather than a tap.
        return _panDistance > 10f;
    }

    private void Update()
    {
        if (locked)
        {
            return;
        }
        move = move * 0.9f;
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                _panDistance = 0;
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                // Ended touches only feed the tap sequence and add no movement.
                secret(touch.position);
            }
            else if (!EventSystem.current.IsPointerOverGameObject(0))
            {
                // Drags that start over UI elements, checked for pointer 0, don't move the map.
                _panDistance += touch.deltaPosition.magnitude;
                move          = touch.deltaPosition;
            }
        }
        else if (Input.touchCount == 2)
        {
            // Pinch is ignored until _canZoom is true, and the early return also skips this
            // frame's movement.
            if (_canZoom == false)
            {
                return;
            }
            Touch t1        = Input.GetTouch(0);
            Touch t2        = Input.GetTouch(1);
            // Subtracting the deltas gives last frame's finger positions. sd is positive when the
            // fingers close in. For example, a gap shrinking from 300 to 280 pixels lowers the
            // scale by 0.2.
            Vector2 t1Pos   = t1.position - t1.deltaPosition;
            Vector2 t2Pos   = t2.position - t2.deltaPosition;
            Vector2 moveAvg = (t1.deltaPosition + t2.deltaPosition) * 0.5f;
            move = moveAvg;
            float d  = (t1Pos - t2Pos).magnitude;
            float d2 = (t1.position - t2.position).magnitude;
            float sd = d - d2;

            float scale = map.transform.localScale.x - sd * 0.01f;

            if (scale < minScale)
            {
                scale = minScale;
            }

            if (scale > maxScale)
            {
                scale = maxScale;
            }

            map.transform.localScale = new Vector3(scale, scale, scale);
            mapSize                 = borders.bounds.size;
        }


        Vector3 pos = map.transform.position;
        // Each pixel of velocity moves the map 0.03 world units.
        pos.x += move.x * 0.03f;
        pos.y += move.y * 0.03f;
        pos = applyLimits(pos);

        map.transform.localPosition = pos;
    }

    private void secret(Vector2 position)
    {
        // A pause over 0.5s between taps restarts the sequence.
        if (Time.time - _secretStartTime > 0.5f)
        {
            _secretCode = string.Empty;
        }

        _secretStartTime = Time.time;
        if (position.x > Screen.width * 0.5f)
        {
            _secretCode += "R";
        }
        else
        {
            _secretCode += "L";
        }
        Debug.Log(_secretCode);

        // Fires only while the accumulated string equals this exact ten-tap pattern. A further
        // quick tap grows the string and stops the match until a pause resets it.
        if (_secretCode == "LLRRLLRRLL")
        {
            _secretCallback();
        }

    }

    /// <summary>
    /// X is kept within plus or minus (map width minus screen width) / 2, e.g. map 10 and screen
    /// 5.625 give ±2.1875. The upper Y bound also adds the extra space below and the bottom bar
    /// height, so the lowest land can scroll clear of the bar.
    /// </summary>
    private Vector3 applyLimits(Vector3 a_pos)
    {
        if (a_pos.x > (mapSize.x * 0.5f) - (worldScreenWidth * 0.5f))
        {
            a_pos.x = (mapSize.x * 0.5f) - (worldScreenWidth * 0.5f);
        }

        if (a_pos.x < (-mapSize.x * 0.5f) + (worldScreenWidth * 0.5f))
        {
            a_pos.x = (-mapSize.x * 0.5f) + (worldScreenWidth * 0.5f);
        }

        if (a_pos.y > (mapSize.y * 0.5f + _extraSpaceBelow) - (worldScreenHeight * 0.5f) + _lowerLimit)
        {
            a_pos.y = (mapSize.y * 0.5f + _extraSpaceBelow) - (worldScreenHeight * 0.5f) + _lowerLimit;
        }

        if (a_pos.y < (-mapSize.y * 0.5f - _extraSpaceAbove) + (worldScreenHeight * 0.5f))
        {
            a_pos.y = (-mapSize.y * 0.5f - _extraSpaceAbove) + (worldScreenHeight * 0.5f);
        }

        return a_pos;
    }

    internal float centerOn(Vector3 a_pos, bool a_tween = false)
    {
        float duration = 0;
        // Negating the target moves the map so that point lands at the screen centre. Z stays at
        // the map's current depth.
        a_pos.x = -a_pos.x;
        a_pos.y = -a_pos.y;
        a_pos.z = map.transform.position.z;

        a_pos *= Scale;

        a_pos = applyLimits(a_pos);

        if (a_tween)
        {
            // Moves at 50 world units per second, e.g. 100 units takes 2s. The duration is
            // returned so callers can time later steps.
            duration = Vector3.Distance(a_pos, map.transform.position)/50;
            map.transform.DOMove(a_pos, duration).SetEase(Ease.InOutQuart);
        }
        else
        {
            map.transform.localPosition = a_pos;
        }
        return duration;
    }

    internal void zoomOut()
    {
        transform.DOScale(minScale, 0.5f);
        transform.DOMoveX(initialPos.x, 0.5f);
        transform.DOMoveY(initialPos.y, 0.5f);
    }

    void scaleMap()
    {
        // Sprite bounds are unscaled, so Scale is the factor that makes the map exactly as wide as
        // the screen.
        float sizeX = borders.sprite.bounds.size.x;
        float sizeY = borders.sprite.bounds.size.y;


        float worldScreenHeight = Camera.main.orthographicSize * 2f;
        float worldScreenWidth  = worldScreenHeight / Screen.height * Screen.width;
        Scale = worldScreenWidth / sizeX;

        map.transform.localScale = new Vector3(Scale, Scale, Scale);
    }
}
