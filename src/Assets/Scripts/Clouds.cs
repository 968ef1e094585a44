/*
 * Scrolls each cloud downward at a constant speed and wraps it by the band height between bottomY
 * and topY, so the clouds loop endlessly.
 */
using UnityEngine;

public class Clouds : MonoBehaviour
{
    public GameObject[] clouds;
    public float topY;
    public float bottomY;
    public float speed;
    private float _diff;

    void Start()
    {
        _diff = topY - bottomY;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 p;
        float s = Time.deltaTime * speed;
        foreach (GameObject cloud in clouds)
        {
            p = cloud.transform.position;
            p.y -= s;
            // Example: with topY 10 and bottomY 0, a cloud at -0.5 moves to 9.5. The upward check
            // covers a negative speed.
            if (p.y < bottomY)
            {
                p.y += _diff;
            }
            if (p.y > topY)
            {
                p.y -= _diff;
            }
            cloud.transform.position = p;
        }
    }
}
