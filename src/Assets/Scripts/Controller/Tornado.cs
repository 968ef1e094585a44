/*
 * Sweeps a tornado across the scene and carries off every extra item. Start sets the busy flag,
 * places the tornado at the left and tweens it to x 6 over eight seconds. It also takes the extra
 * items' objects, empties Scene.extraItems, zooms out, locks zoom and starts storm audio. Update
 * picks up each item once the tornado passes its x and spins it around the tornado as it rises.
 * onComplete runs once, from the tween end or OnDisable, destroying carried items and this object
 * and restoring zoom and audio.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Tornado : MonoBehaviour {


    List<GameObject> _items = new List<GameObject>();
    List<FlyingItem> _flyingItems = new List<FlyingItem>();
    bool _completed = false;

    private void Start()
    {
        RingController.occupied = true;
        transform.localPosition = new Vector3(-5.5f, -4.5f, 0);

        transform.DOMoveX(6f, 8f).SetEase(Ease.Linear).OnComplete(() => { onComplete(); });
        foreach (Item i in Scene.Inst.extraItems)
        {
            _items.Add(Scene.Inst.transform.Find(i.id).gameObject);
        }

        // Emptying the list hands these items to the tornado, so they are not picked up a second
        // time.
        Scene.Inst.extraItems.Clear();

        Scene.Inst.panAndZoom.zoomOut();
        Scene.Inst.panAndZoom.allowZoom = false;

        SoundController.changeVolume("music", 0, 0.5f);
        SoundController.playSound("storm", 1, -1, 0.5f, 0f);

    }

    void onComplete()
    {
        // Destroying this object below triggers OnDisable, which calls onComplete again; the flag
        // makes that second call return at once.
        if (_completed) return;
        _completed = true;
        foreach (FlyingItem f in _flyingItems)
        {
            Destroy(f.item);
        }

        Destroy(this.gameObject);

        RingController.occupied = false;
        Scene.Inst.panAndZoom.allowZoom = true;
        SoundController.stopSound("storm", 0.5f);
        SoundController.changeVolume("music", -1f, 0.5f);
    }

    void Update () {

        // Iterating backwards lets items be removed from _items inside the loop.
        for (int i = _items.Count - 1; i >= 0; i--)
        {
            GameObject item = _items[i];

            if (transform.position.x > item.transform.position.x)
            {
                _flyingItems.Add(new FlyingItem(item));
                _items.Remove(item);
            }
        }

        foreach (FlyingItem item in _flyingItems)
        {
            item.pos.y += Time.deltaTime * item.ySpeed;
            // The item orbits the tornado's current x at radius d, with a z swing of ±1, while y
            // keeps rising at ySpeed.
            item.pos.x = Mathf.Cos(item.a) * item.d + transform.position.x;
            item.pos.z = Mathf.Sin(item.a) * 1f + transform.position.z;


            item.item.transform.position = item.pos;
            item.a += Time.deltaTime * item.aSpeed;

            // Spin is around z only, at 100 to 500 degrees per second starting from zero,
            // replacing the item's original rotation.
            item.eulerAngles.z += item.rSpeed * Time.deltaTime;
            item.item.transform.eulerAngles = item.eulerAngles;
        }
	}

    void OnDisable()
    {
        onComplete();
    }
}

public class FlyingItem
{
    public GameObject item;
    public Vector3 pos;

    /// <summary>
    /// Starting at π/2 makes cos(a) zero, so on the first frame the item jumps to the tornado's x
    /// with no sideways offset.
    /// </summary>
    public float a = Mathf.PI * 0.5f;
    public float aSpeed;
    public float ySpeed;

    public Vector3 eulerAngles;
    public float rSpeed;
    public float d;

    public FlyingItem(GameObject a_item)
    {
        item = a_item;
        pos = a_item.transform.position;

        ySpeed = Random.Range(2f, 6f);
        aSpeed = Random.Range(5f, 7f);

        eulerAngles = new Vector3(0, 0, 0);
        rSpeed = Random.Range(100f, 500f);

        // Orbit radius between 1 and 3 units.
        d = Random.Range(1f, 3f);
    }
}
