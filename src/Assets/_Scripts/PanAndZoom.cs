/*
 * Lets the player drag with one finger and pinch with two to move and scale the scene, while
 * keeping the background covering its starting area. Awake disables the component, so nothing
 * happens until Init runs and reads the background's starting size, position and scale. isPanning
 * tells callers whether the current gesture moved far enough to count as a drag rather than a tap.
 * zoomOut animates back to the starting scale and position.
 */
using DG.Tweening;
using UnityEngine;

public class PanAndZoom : MonoBehaviour {

    private Vector2 initialSize;
    private Vector2 initialPos;
    private float initialScale;
    private float maxScale;

    private Vector2 move;
    private SpriteRenderer sr;
    public bool locked;
    private float _scale;

    float _panDistance;

    public bool allowZoom = true;

    public void Init() {
        sr = gameObject.transform.Find("SceneBackground").GetComponent<SpriteRenderer>();
        initialSize = sr.bounds.size;
        initialPos = transform.localPosition;
        initialScale = transform.localScale.x;
        // Zoom is limited to twice the starting scale.
        maxScale = initialScale * 2;
        _scale = initialScale;
        enabled = true;
    }

    private void Awake() {
        enabled = false;
    }

    internal bool isPanning() {
        Debug.Log("PAN DISTANCE: " + Mathf.Round(_panDistance));
        // The threshold is 20 pixels of finger travel summed since the touch began.
        return _panDistance > 20;
    }

    // Update is called once per frame
    void Update() {
        // Leftover movement decays by a tenth each frame.
        move *= 0.9f;

        var currentSize = sr.bounds.size;

        // With no touches or more than two, the method returns before moving, so the position
        // changes only while fingers are down.
        if (Input.touchCount == 0 || Input.touchCount > 2) {
            return;
        }

        if (Input.touchCount == 1) { // Pan
            Touch t = Input.GetTouch(0);

            // Touches outside the band between the scene placement limits are ignored.
            if (t.position.y > ScenePlacement.UpperSceneLimitY || t.position.y < ScenePlacement.LowerSceneLimitY) {
                return;
            }

            if (t.phase == TouchPhase.Began) {
                _panDistance = 0;
            } else {
                // A pan moves by half the finger delta, later scaled by 0.02, so a 100-pixel drag
                // shifts the scene by one unit.
                move = t.deltaPosition * 0.5f;
                _panDistance += t.deltaPosition.magnitude;
            }
        } else if (Input.touchCount == 2) { // Zoom 

            Touch pos1 = Input.GetTouch(0);
            Touch pos2 = Input.GetTouch(1);

            if (pos2.phase == TouchPhase.Began) {
                _panDistance = 0;
            } else {
                var posBefore1 = pos1.position - pos1.deltaPosition;
                var posBefore2 = pos2.position - pos2.deltaPosition;

                move = (pos1.deltaPosition + pos2.deltaPosition) * 0.05f;
                _panDistance += move.magnitude;

                var dist1 = (posBefore1 - posBefore2).magnitude;
                var dist2 = (pos1.position - pos2.position).magnitude;

                float distanceDelta = dist1 - dist2;

                // Spreading the fingers 100 pixels further apart raises the scale by 0.2, and
                // pinching lowers it; the result stays between the starting and maximum scale.
                _scale = transform.localScale.x + (distanceDelta * -0.002f);
                if (_scale < initialScale) {
                    _scale = initialScale;
                }

                if (_scale > maxScale) {
                    _scale = maxScale;
                }

                if (allowZoom) {
                    transform.localScale = new Vector3(_scale, _scale, _scale);
                }
            }
        }

        var scaleDelta = currentSize - sr.bounds.size;

        Vector3 p = transform.position;


        // Shifting by half the background's size change makes scaling grow around the middle
        // instead of one corner.
        p.x += scaleDelta.x * 0.5f;
        p.y += scaleDelta.y * 0.5f;

        p.x += move.x * 0.02f;
        p.y += move.y * 0.02f;

        // These clamps keep the background spanning at least its starting area on both axes, so no
        // gap opens at an edge.
        if (p.x + sr.bounds.size.x < initialPos.x + initialSize.x) {
            p.x = initialPos.x + initialSize.x - sr.bounds.size.x;
        }

        if (p.x > initialPos.x) {
            p.x = initialPos.x;
        }

        if (p.y + sr.bounds.size.y < initialPos.y + initialSize.y)
            p.y = initialPos.y + initialSize.y - sr.bounds.size.y;

        if (p.y > initialPos.y)
            p.y = initialPos.y;

        transform.position = p;
    }

    internal void zoomOut(System.Action a_callback = null) {
        // At the starting scale the callback runs at once; otherwise it runs after the 0.5-second
        // tween.
        if (_scale == initialScale) {
            a_callback?.Invoke();
            return;
        }
        transform.DOScale(initialScale, 0.5f).OnComplete(() => {
            _scale = initialScale;
            a_callback?.Invoke();
        });
        transform.DOMoveX(initialPos.x, 0.5f);
        transform.DOMoveY(initialPos.y, 0.5f);
    }

    internal float Scale {
        get { return _scale; }
    }

    internal float InitialScale {
        get { return initialScale; }
    }
}
