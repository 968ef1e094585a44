/*
 * Holds a vertical effect range (start, height, amplitude) for a map object and can shift that map
 * vertically through a private offset setter that rewrites only the y of the cached local
 * position; Init must run first so the cached position and end height exist.
 */
using UnityEngine;

public class ParallaxEffect : MonoBehaviour
{
    public GameObject map;

    private float _effectStartY;

    private float _effectAmplitude;
    private float _effectHeight = -1;
    private float _effectEndY;

    private Vector3 _pos;

    private float offset
    {
        set 
        {
            _pos.y = value;
            map.transform.localPosition = _pos;
        }
    }

    public void Init(float a_effectStartY, float a_effectHeight, float a_effectAmplitude)
    {
        _effectAmplitude = a_effectAmplitude;
        _effectHeight = a_effectHeight;
        _effectStartY = a_effectStartY;
        _pos = map.transform.localPosition;
        // The end lies below the start: start 10 with height 4 gives end 6.
        _effectEndY = _effectStartY - _effectHeight;
    }
}
