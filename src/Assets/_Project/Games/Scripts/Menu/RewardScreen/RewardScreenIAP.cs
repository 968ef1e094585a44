/*
 * Slides a no-ads purchase offer into view and handles buying it. Start parks the panel one
 * own-height above its layout position, fills the name and price from the "no_ads" item and calls
 * show. show slides the panel in only when ads are still active, an ad played after the last game,
 * and the last scene id was not -2. A successful purchase adds the item to the inventory with the
 * image and slides the panel away; success and failure are both tracked.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using TMPro;

public class RewardScreenIAP : MonoBehaviour
{
    public TextMeshProUGUI Description;
    public TextMeshProUGUI Price;
    public GameObject Image;

    private float _openPosY;
    private float _closePosY;
    private RectTransform _rectTransform;
    private CollectionItem _noAdsItem;


    // Use this for initialization
    void Start ()
    {
        _rectTransform = gameObject.GetComponent<RectTransform>();
        _openPosY = _rectTransform.anchoredPosition.y;
        // The closed y is the open y plus the panel's own height. The zero-duration tween moves it
        // there at once.
        _closePosY = _rectTransform.sizeDelta.y + _openPosY;
        _rectTransform.DOAnchorPosY(_closePosY, 0);
        _noAdsItem = ItemsAndCollections.getItem("no_ads");

        Description.text = _noAdsItem.name;
        Price.text = _noAdsItem.dollars;

        show();
    }

    private void show()
    {
        if (Storage.HasNoAds)
        {
            return;
        }
        if(!LevelEndScreenController.DidShowAdLastGame)
        {
            return;
        }

        if(HiddenObjectGame.scene_id == -2)
        {
            return;
        }

       _rectTransform.DOAnchorPosY(_openPosY, 0.5f).SetDelay(1.0f).SetEase(Ease.OutBack);
    }
    private void hide()
    {
        _rectTransform.DOAnchorPosY(_closePosY, 0.5f).SetEase(Ease.InCirc);
    }

    void OnEnable()
    {
        Debug.Log("onenable");
    }
    public void onBuyClick()
    {
        if(Storage.HasNoAds)
        {
            return;
        }
        // The price is sent as the dollar string with its dot removed, for example "2.99" becomes
        // 299.
        int price = int.Parse(_noAdsItem.dollars.Replace(".",string.Empty));

        IAP.BuyProductID(_noAdsItem.id, OnPurchaseSuccess, onPurchaseFail, price);
    }

    private void onPurchaseFail()
    {
        Debug.Log("Purchase Failed");
        string eventname = "purchase_failed";
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("reward", _noAdsItem.reward.Replace(':','_'));
        param.Add("from", "reward_screen");
        Track.Event(eventname, param);
    }

    private void OnPurchaseSuccess(string obj)
    {

        // With worldPositionStays true the image keeps its place on screen under the global
        // canvas. As the first sibling it draws behind that canvas's other children.
        Image.transform.SetParent(GlobalUICanvas.Inst.transform, true);
        Image.transform.SetAsFirstSibling();

        InventoryController.Inst.addItem(_noAdsItem, Image);
        hide();

        string eventname = "purchase_success";
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("reward", _noAdsItem.reward.Replace(':', '_'));
        param.Add("from", "reward_screen");
        Track.Event(eventname, param);
    }
}
