/*
 * Plays an earthquake. Init sets the busy flag and shakes each search item for the ten-second
 * duration. It drops a rock at every child marker of this object and shakes the main camera for
 * three seconds. It also lowers the music under two earthquake sounds started a second apart. When
 * the duration ends, or the object is disabled, onReady clears the flag, stops the sound and
 * restores the music. Rock gives each spawned piece its drift and tumble.
 */
using DG.Tweening;
using UnityEngine;

public class Rocks : MonoBehaviour
{
    public GameObject rock;
    float _duration = 10f;

    public void Init()
    {
        RingController.occupied = true;
        foreach (string key in HiddenObjectGame.Inst.itemsPanelController.currentSearchItems.Keys)
        { 
            Scene.Inst.transform.Find(key).DOShakePosition(_duration, new Vector3(0.1f, 0.1f, 0f), 10, 90, false, true);
        }

        // Counting down from the starting child count visits only the original markers. Each new
        // rock is parented here and appended after them, so it never becomes a spawn point itself.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            GameObject go = Instantiate(rock, transform.GetChild(i).position, new Quaternion(), transform );
            // Rocks live 5 s, half of the 10 s item shake.
            Destroy(go, 5);
        }

        Camera.main.DOShakePosition(3f, 0.1f, 10, 90, true).SetEase(Ease.InOutSine).SetDelay(0.5f);

        DOVirtual.DelayedCall(_duration, onReady);
        SoundController.changeVolume("music", 0, 0.5f);
        SoundController.playSound("earthquake", 1, -1, 0.5f, 0f);
        SoundController.playSound("earthquake", 1, -1, 0.5f, 1f);
        DOVirtual.DelayedCall(4f, () => { SoundController.changeVolume("music", -1, 1f); });
    }

    void onReady()
    {
        RingController.occupied = false;
        SoundController.stopSound("earthquake", 0.5f);
        SoundController.changeVolume("music", -1f, 0.5f);
        RingController.occupied = false;

    }

    void OnDisable()
    {
        onReady();
    }

    void Update()
    {
    }
}

public class Rock : MonoBehaviour {

    float _speed;
    Vector3 rotation;

	void Start () {
        // Each rock gets a random speed, spin axis and uniform scale between 0.5 and 1.5.
        _speed = Random.Range(0.05f, 0.09f);
        rotation = Random.insideUnitSphere;

        float s = Random.Range(0.5f, 1.5f);
        transform.localScale = new Vector3(s, s, s);
	}
	
	void Update () {
        transform.Rotate(rotation, Time.deltaTime * 100);

        Vector3 p = transform.localPosition;

        // z falls at twice the x rate. A speed of 0.07 moves 0.07 units per second in +x and 0.14
        // per second in -z, while the rock spins 100 degrees per second about its random axis.
        p.x += Time.deltaTime * _speed;
        p.z -= Time.deltaTime * _speed * 2f;


        transform.localPosition = p;
    }
}
