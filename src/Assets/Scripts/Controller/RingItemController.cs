/*
 * Drives one ring button that shows an item's sprite and how many of that item Storage holds. A
 * click hands this controller back to the callback given to Init. Init must run first, because the
 * id and the callback it stores are used by both UpdateRing and OnClick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;


public class RingItemController : MonoBehaviour
{
    public Image itemImage;
    public TextMeshProUGUI label;
    public Button button;

    private string _id;

    public string Id 
    { 
        get
        {
            return _id;
        }
    }

    private System.Action<RingItemController> _callback;
    public bool showWhen0;

    internal void Init(string a_id, System.Action<RingItemController> a_callback)
    {
        _callback = a_callback;
        _id = a_id;

        itemImage.sprite = ItemsInAtlas.Inst.getItemSprite(Id, false);
        UpdateRing(false);

        button.onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        _callback(this);
    }

    internal void UpdateRing(bool useAnim)
    {
        // A count of zero shows "+" with the image at half alpha. Any positive count shows the
        // number at full alpha; a count of 3 gives the label "3" and alpha 1.
        int count = Storage.CountInventoryItem(Id, false );
        if (count == 0)
        {
            label.text = "+";
        }
        else
        {
            label.text = string.Empty + count;
        }
        Color c = Color.white;

        if (count > 0)
        {
            c.a = 1f;
        }
        else
        {
            c.a = 0.5f;
        }

        itemImage.color = c;

        if (useAnim)
        {
            // Two yoyo loops scale the label's parent up to 2 over 0.3 s and then back to its
            // previous scale, so one update gives one pop.
            label.transform.parent.transform.DOScale( 2f, 0.3f).SetLoops(2, LoopType.Yoyo);
        }
    }
}
