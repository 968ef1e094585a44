/*
 * Spawns a falling coin at a random x along the top with a random spin. It bounces off colliders
 * up to its bounce count, then drops its collider and falls through, and it is destroyed after 10
 * seconds.
 */
using UnityEngine;

public class CoinGlobeCoin : MonoBehaviour {
    private int _bounces;

    private void Start () {
        _bounces = Random.Range(0, 3); // 0-2
        if(_bounces == 0) {
            removeCollider();
        }
        GetComponent<Rigidbody2D>().angularVelocity = Random.Range(-200f, 200f);
        float x = Random.Range(-200f, 200f);
        float y = 350;        
        GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        Destroy(gameObject, 10);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Example: with 2 bounces the collider is disabled on the third contact; with 0 it is
        // removed in Start.
        _bounces--;
        if(_bounces < 0) {
            removeCollider();
        }
    }

    private void removeCollider()
    {
        GetComponent<CircleCollider2D>().enabled = false;
    }
}
