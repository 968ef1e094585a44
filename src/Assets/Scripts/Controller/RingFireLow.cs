/*
 * Runs a timed fire effect over one item still on the search panel. Init marks the ring as busy,
 * zooms out, locks zoom and starts two overlapping fire sounds. When the zoom-out finishes, it
 * moves the ring and smoke to a random panel item and plays them. Six seconds later it clears the
 * busy flag, restores zoom and hides both effects. Disabling the object runs the same cleanup.
 */
using DG.Tweening;
using UnityEngine;

public class RingFireLow : MonoBehaviour
{

    public ParticleSystem ring;
    public ParticleSystem smoke;

    internal void Init()
    {
        RingController.occupied = true;
        Scene.Inst.panAndZoom.zoomOut(onZoomOutComplete);
        Scene.Inst.panAndZoom.allowZoom = false;
        SoundController.playSound("fire1", 1, -1, 0f, 0f);
        SoundController.playSound("fire1", 1, -1, 0f, 1.5f);
    }

    private void onZoomOutComplete()
    {
        Item item = HiddenObjectGame.Inst.itemsPanelController.GetRandomPanelItem();

        ring.gameObject.SetActive(true);
        ring.Play();

        smoke.gameObject.SetActive(true);
        smoke.Play();
        Transform t = Scene.Inst.transform.Find(item.id);
        Vector3 pos = t.position;
        // The sprite's bounds size moves the point half a width right and half a height down. For
        // a sprite 2 by 1 units this is +1 in x and -0.5 in y.
        pos.x += t.GetComponent<SpriteRenderer>().bounds.size.x * .5f;
        pos.y -= t.GetComponent<SpriteRenderer>().bounds.size.y * .5f;
        // Keeps the parent's current z, so only x and y follow the item and the effect stays at
        // its own depth.
        pos.z = ring.gameObject.transform.parent.position.z;
        ring.gameObject.transform.parent.position = pos;

		DOVirtual.DelayedCall(6f, onComplete);
	}

    void onComplete()
    {
        RingController.occupied = false;
        Scene.Inst.panAndZoom.allowZoom = true;
        ring.gameObject.SetActive(false);
        smoke.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        onComplete();
    }
}
