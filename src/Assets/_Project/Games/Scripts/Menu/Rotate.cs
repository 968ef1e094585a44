/*
 * Spins the object around its z axis at speed degrees per second. It keeps the x and y rotation it
 * had at Start and can start from a random whole-number angle.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    public float speed;
    private float _a;
    private Vector3 _rotation;
    public bool randomizeStartRotation = true;

    void Start ()
    {
        if (randomizeStartRotation)
        {
            _a = Random.Range(0, 360);
        }
        else
        {
            _a = 0;
        }
        _rotation = transform.rotation.eulerAngles;
    }
	
	void Update ()
    {
        _a += Time.deltaTime * speed;
        if (_a > 360)
        {
            _a -= 360;
        }
        _rotation.z = _a;
        transform.rotation = Quaternion.Euler(_rotation);
    }
}
