/*
 * Runs a rain effect over every item currently being searched for. Init sets the busy flag and
 * shows the rain. For each search item it pulses the sprite with a cyan tint and spawns a ring
 * effect at its lower-right corner. The rain sound fades out after four seconds. After eight
 * seconds onComplete clears the flag, allows zoom and hides the rain; disabling the object runs
 * the same cleanup.
 */
using DG.Tweening;
using UnityEngine;

public class RingWaterMedium : MonoBehaviour
{

    public ParticleSystem rain;
    public GameObject RainEffectRing;

    internal void Init()
    {
        RingController.occupied = true;
        rain.gameObject.SetActive(true);
        foreach (string key in HiddenObjectGame.Inst.itemsPanelController.currentSearchItems.Keys)
        {
            Transform t = Scene.Inst.transform.Find(key);
            SpriteRenderer s = t.GetComponent<SpriteRenderer>();

            // Fourteen yoyo loops of 0.5 s give seven tint-and-back pulses, about 7 s in all. A
            // random start delay of up to 0.5 s keeps the items from pulsing in step.
            s.DOColor(new Color(0.2f, 1, 1f, 0.5f), 0.5f).SetLoops(14, LoopType.Yoyo).SetEase(Ease.Linear).SetDelay(Random.Range(0f, 0.5f));

            GameObject effectGo = Instantiate(RainEffectRing, Scene.Inst.transform.parent);

            Vector3 pos = t.position;
            pos.x += s.bounds.size.x / 2f;
            pos.y -= s.bounds.size.y / 2f;
            pos.z -= 0.5f;

            effectGo.transform.position = pos;
            // The effect is positioned in world space first; assigning the parent afterwards keeps
            // that world position, so the effect stays on the item's corner.
            effectGo.transform.parent = t;
            // Each ring effect is destroyed after 5 s, before the 8 s cleanup runs.
            Destroy(effectGo, 5f);
        }

        DOVirtual.DelayedCall(8f, onComplete);


        SoundController.playSound("rain", 1, -1, 1f, 0f);
        DOVirtual.DelayedCall(4f, () => { SoundController.stopSound("rain", 1f); });
    }

    void onComplete()
    {
        RingController.occupied = false;
        Scene.Inst.panAndZoom.allowZoom = true;
        rain.gameObject.SetActive(false);

    }

    void OnDisable()
    {
        onComplete();
    }

}
