/*
 * Bobs Fiona up and down on a sine wave around her starting local position, and scales the shadow
 * uniformly using the same angle.
 */
using UnityEngine;

public class FionaController : MonoBehaviour
{
    public float Speed;
    public float DistanceFiona;
    public float DistanceShadow;

    public GameObject Fiona;
    public GameObject Shadow;

    private Vector3 _fionaPos;
    private Vector3 _shadowScale;
    private float _bobAngle;

    void Start()
    {
        _fionaPos = Fiona.transform.localPosition;
        _shadowScale = Shadow.transform.localScale;
    }
    
    void Update ()
    {
        _bobAngle += Time.deltaTime * Speed;

        Vector3 pos = _fionaPos;
        pos.y += Mathf.Sin(_bobAngle) * DistanceFiona;
        Fiona.transform.localPosition = pos;

        // The shadow grows as Fiona rises; only the starting x scale is used, and it is applied to
        // all three axes.
        float x = _shadowScale.x + Mathf.Sin(_bobAngle) * DistanceShadow;
        Shadow.transform.localScale = new Vector3(x, x, x);
    }
}
