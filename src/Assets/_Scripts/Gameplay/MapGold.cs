/*
 * A spinning coin on the map that pays out once when tapped. Start gives it a random starting
 * angle and spin speeds and hides the value labels, and Update turns it every frame. A tap is
 * ignored while the map is locked or after collection. Otherwise the coin flies up and the object
 * is destroyed after 0.3s. The tap adds 1 coin, or 10 with a coins potion, and shows "+n".
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class MapGold : MonoBehaviour
{
    public GameObject     gold;

    public TextMeshPro Value1;
    public TextMeshPro Value2;
    private float rotZSpeed;
    private float rotYSpeed;
    private bool _collected;

    // Use this for initialization
    void Start()
    {
        Vector3 pos = gold.transform.localEulerAngles;
        pos.y = Random.Range(0f, 360f);
        pos.z = Random.Range(0f, 360f);

        gold.transform.localEulerAngles = pos;

        // Y spin is 60 to 140 degrees per second with a random sign, and Z spin is anywhere from
        // -200 to 200.
        rotYSpeed = Random.Range(60f, 140f);
        if (Random.value > 0.5f)
        {
            rotYSpeed *= -1;
        }

        rotZSpeed = Random.Range(-200f, 200f);

        Value1.gameObject.SetActive(false);
        Value2.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 angles = gold.transform.localEulerAngles;
        angles.z = angles.z + (Time.deltaTime * rotZSpeed);
        angles.y = angles.y + (Time.deltaTime * rotYSpeed);
        gold.transform.localEulerAngles = angles;
    }

    void OnMouseDown()
    {
        if (MapPanAndZoom.locked || _collected)
        {
            return;
        }
        // Marking collection before the tween stops taps during the flight from adding coins
        // again.
        _collected = true;

        gold.transform.DOMoveY(transform.position.y + 10, 0.3f).SetEase(Ease.InCirc).OnComplete(() =>
        {
            Destroy(gameObject);
        });

        int add = 1;
        if (Storage.hasPotionOfType(PotionType.coins))
        {
            add = 10;
        }
        TopBar.Inst.addCoins(add, null);
        Value1.text = "+" + add;
        Value2.text = "+" + add;
        Value1.gameObject.SetActive(true);
        Value2.gameObject.SetActive(true);
    }
}
