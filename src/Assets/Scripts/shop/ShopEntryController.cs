/*
 * Sets up one shop row for a CollectionItem and handles its buy and use buttons. Init picks a use
 * action and a buy action from the item type, inventory count, coins, price and storage state,
 * then fills the texts, counter and price to match; mission items override this with no buy and an
 * optional use. A click dispatches on the stored action and changes inventory or coins through
 * Storage, SceneController, TopBar or the shop. It then logs an analytics event, calls the
 * caller's callback, and re-runs Init through reload so the row shows the new state. Button
 * listeners are added once and removed on destroy.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShopEntryController : MonoBehaviour
{
    public TextMeshProUGUI item_name;
    public TextMeshProUGUI description;
    public TextMeshProUGUI price;
    public TextMeshProUGUI counter;
    public Image image;
    public Image coin;
    public Button buyButton;
    public Button useButton;
    public GameObject ad_icon;

    TextMeshProUGUI _buyButtonText;
    TextMeshProUGUI _useButtonText;

    /// <summary>
    /// Chosen by Init and read by the click handlers, so any new rule that changes a button must be
    /// set in Init.
    /// </summary>
    ButtonAction _buyButtonAction;
    ButtonAction _useButtonAction;

    private CollectionItem _item;
    private Mission _itemMission;
    private string _screen;

    /// <summary>
    /// Supplied by the creator and kept across reloads. Each is called after every click on its
    /// button, even when the action is none.
    /// </summary>
    System.Action _useButtonCallback;
    System.Action _buyButtonCallback;
    
    private enum ButtonAction
    {
        none,
        buy,
        use,
        ad,
        trade,
        getcoins,
        purchase,
        buy_as_reward
    }

    /// <summary>
    /// Called by SubShopController, and again by reload after every change to the same row.
    /// </summary>
    public void Init(CollectionItem a_item, string a_screen, System.Action a_useButtonCallback=null, System.Action a_buyButtonCallback=null)
    {
        _item = a_item;
        _screen = a_screen;
        _useButtonCallback =a_useButtonCallback;
        _buyButtonCallback = a_buyButtonCallback;
        
        _buyButtonText = buyButton.GetComponentInChildren<TextMeshProUGUI>();
        _useButtonText = useButton.GetComponentInChildren<TextMeshProUGUI>();
        
        /**
         * LOGIC FOR TURNING BUTTONS ON AND OFF
         */
        //Hide unlimited energy if already have it
        if (_item.id == "unlimited_energy" && Storage.HasUnlimitedEnergy)
            Destroy(this.gameObject);
        
        //Same with no_ads
        if (_item.id == "no_ads" && Storage.HasNoAds)
            Destroy(this.gameObject);
       
        //hide rune stone if already got it on every world
        if (_item.id == "rune_stone" && Storage.areAllPortalsUnlocked())
            Destroy(this.gameObject);
        
        // Restores the visibility and colour an earlier run may have changed, because reload
        // reuses this row.
        ad_icon.SetActive(false);
        image.gameObject.SetActive(true);
        buyButton.gameObject.SetActive(true);
        useButton.gameObject.SetActive(true);
        price.color = Color.white;
        
        // *** USE BUTTON ***
        _useButtonAction = ButtonAction.use;
        // Use starts enabled, and each rule below can only turn it off, except the mission-item
        // block, which sets it directly.
        if (_item.type == ItemType.ring || _item.type==ItemType.currency)
            _useButtonAction = ButtonAction.none;
        
        if (_item.type == ItemType.potion && !Storage.canAddPotion(_item.id))
            _useButtonAction = ButtonAction.none;
        
        if (Storage.CountInventoryItem(_item.id) == 0)
            _useButtonAction = ButtonAction.none;
        
        if (_item.type == ItemType.energy && Storage.IsEnergyFull)
            _useButtonAction = ButtonAction.none;
        
		// Also used by onClickUse to open the mission popup.
		_itemMission = Missions.MissionNeedsItem(_item.id);
        if (_item.type == ItemType.missionitem)
        {
            if (_itemMission != null && _itemMission.ShouldShowOnMap)
                _useButtonAction = ButtonAction.use;
            else
                _useButtonAction = ButtonAction.none;
        }
        
        switch (_useButtonAction)
        {

            case ShopEntryController.ButtonAction.use:
                _useButtonText.text = Translations.translate("item_detail_screen_use");
                break;
                
            case ShopEntryController.ButtonAction.none:
                // Hides the whole use button through the text's parent.
                _useButtonText.transform.parent.gameObject.SetActive(false);
                break;
        }


        // *** BUY BUTTON ***
        _buyButtonAction = ButtonAction.buy;

        // Later checks override earlier ones: a rune stone becomes buy_as_reward unless coins fall
        // short, and any price above the coin balance becomes getcoins. For example, price 120
        // with 80 coins shows the get-coins text and a red price.
        if (_item.price == CollectionItem.PRICE_AD)
            _buyButtonAction = ButtonAction.ad;
        
        if(_item.price == -3)
            _buyButtonAction = ButtonAction.purchase;

        if (_item.id == "rune_stone")
            _buyButtonAction = ButtonAction.buy_as_reward;

        if (Storage.Coins < _item.price)
            _buyButtonAction = ButtonAction.getcoins;

        // *** TEXT ON BUTTONS AND PRICE ***
        item_name.text = _item.name;
        description.text = _item.description;
        image.sprite = ItemsInAtlas.Inst.getItemSprite(a_item.id);
        image.preserveAspect = true;

        int itemCount = Storage.CountInventoryItem(_item.id);
        
        if (itemCount > 0)
        {
            counter.transform.parent.gameObject.SetActive(true);
            counter.text = itemCount + "x";
            
            //FLASH FUNCTIONALITY
            if (ShopController.Inst.ItemsRecentlyChanged.Contains(_item.id))
            {
                // A recently changed item gets a one-time pulse of its counter, from double size
                // back to 1 over 0.5 s.
                counter.transform.localScale = new Vector3(2, 2, 2);
                counter.transform.DOScale(1, 0.5f).SetEase(Ease.InCirc);
                // Remove returns true while copies remain, so this loop clears every duplicate of
                // the id and the flash does not repeat.
                while (ShopController.Inst.ItemsRecentlyChanged.Remove(_item.id)) { }
            }
        }
        else
        {
            counter.transform.parent.gameObject.SetActive(false);
        }

        // The default price text; the purchase and ad branches below replace or hide it.
        price.text = "" + _item.price;
        
        switch (_buyButtonAction)
        {
            case ShopEntryController.ButtonAction.buy:
            case ShopEntryController.ButtonAction.buy_as_reward:
                _buyButtonText.text = Translations.translate("item_detail_screen_buy");
                break;
            
            case ShopEntryController.ButtonAction.getcoins:
                _buyButtonText.text = Translations.translate("item_detail_screen_get_coins");
                price.color=Color.red;
                break;
            
            case ShopEntryController.ButtonAction.purchase:
                
                // A dollars value such as "4.99" is shown as "$4.99" with the dollar icon; an
                // empty value hides both the price and the coin.
                if (_item.dollars != string.Empty)
                {
                    price.text = "$"+_item.dollars;
                    coin.sprite = ItemsInAtlas.Inst.getItemSprite("dollar");
                }
                else
                {
                    price.gameObject.SetActive(false);
                    coin.gameObject.SetActive(false);
                }
                
                _buyButtonText.text = Translations.translate("item_detail_screen_purchase"); 
                break;
            
            case ShopEntryController.ButtonAction.ad:
                price.gameObject.SetActive(false);
                coin.gameObject.SetActive(false);
                _buyButtonText.text = Translations.translate("item_detail_screen_ad");
                ad_icon.SetActive(true);
                
                // With no rewarded ad ready, the buy button is hidden; the next reload checks
                // again.
                if (!FGLEnhance.IsRewardedAdReady("NEUTRAL"))
                    buyButton.gameObject.SetActive(false);
                break;
            
            case ShopEntryController.ButtonAction.none:
                _buyButtonText.gameObject.SetActive(false);
                break;
        }

        // Mission items are never sold: whatever the switch set up, only the use button may
        // remain, and the counter is hidden.
        if (_item.type == ItemType.missionitem)
        {
            _buyButtonAction = ButtonAction.none;
            buyButton.gameObject.SetActive(false);
            useButton.gameObject.SetActive(_useButtonAction == ButtonAction.use);
            coin.gameObject.SetActive(false);
            price.gameObject.SetActive(false);
            counter.gameObject.SetActive(false);
        }

        if (firstRun)
        {
         //as shop entries get reinstantiated when item used, we cannot add listeners from inspector    
            buyButton.onClick.AddListener(onClickBuy);
            useButton.onClick.AddListener(onClickUse);
            firstRun = false;
        }
    }

	/// <summary>
	/// Guards the listener registration in Init, so repeated reloads do not stack duplicate onClick
	/// handlers.
	/// </summary>
	bool firstRun = true;

    internal void FlashItem()
    {
        // Pulses the scale to 1.2 and back: 16 yoyo loops of 0.3 s, about 4.8 s in all, ending at
        // the starting scale.
        image.transform.DOScale(1.2f, 0.3f).SetLoops(16, LoopType.Yoyo);
    }

    void onClickBuy()
    {
        Debug.Log(_buyButtonAction);
        if (_buyButtonAction == ButtonAction.getcoins)
        {
            // An open energy screen is deactivated before the currency shop opens.
            if (GlobalUICanvas.Inst.IsPanelOpen("energyScreen"))
                SceneController.Inst.EnergyScreen.gameObject.SetActive(false);
            
            ShopController.Inst.Open("currency");
        }

        if (_buyButtonAction == ButtonAction.buy || _buyButtonAction == ButtonAction.buy_as_reward)
        {
            // Coins are deducted before the item is granted. For buy, the row reloads at once;
            // buy_as_reward closes the shop and shows the reward screen.
            TopBar.Inst.addCoins(-_item.price);
            
            if (_buyButtonAction == ButtonAction.buy)
                addItemToInventory(RewardParser.makeItemReward(_item.id));
            
            else if (_buyButtonAction == ButtonAction.buy_as_reward)
            {
                ShopController.Inst.Close(false);
                SceneController.Inst.showRewardScreen(RewardParser.makeItemReward(_item.id), RewardScreen.RewardSource.shop);
            }
            
            string eventName = "buy_item";
            var eventData = new Dictionary<string, object>();
            eventData.Add("from", _screen);
            eventData.Add("land", Storage.CurrentLand);
            eventData.Add("type", _item.type);
            eventData.Add("item", _item.id);
            Track.Event(eventName, eventData);
        }
        
        if(_buyButtonAction==ButtonAction.ad)
        {
            showRewardedAd();

            string eventName = "watched_rewarded_ad";
            var eventData = new Dictionary<string, object>();
            eventData.Add("from", _screen);
            eventData.Add("item", _item.id);
            Track.Event(eventName, eventData);
        }

        if (_buyButtonAction == ButtonAction.purchase)
        {
            //change from float number
            int price = Int32.Parse(_item.dollars.Replace(".",""));
            // The result arrives later through OnPurchaseSuccess or onPurchaseFail.
            IAP.BuyProductID(_item.id, OnPurchaseSuccess, onPurchaseFail, price);
        }

        if(_buyButtonCallback!=null)
            _buyButtonCallback();
    }

    void onPurchaseFail()
    {
        Debug.Log("Purchase Failed");
        string eventName = "purchase_failed";
        var eventData = new Dictionary<string, object>();
        // Colons in the reward string become underscores in the event value.
        eventData.Add("reward", _item.reward.Replace(':', '_'));
        Track.Event(eventName, eventData);
        
    }

    /// <summary>
    /// Grants a reward, passing a detached copy of the icon to ProcessReward, then redraws the row.
    /// </summary>
    void addItemToInventory(string a_reward)
    {
        SceneController.ProcessReward(getDuplicateOfItem(), a_reward);
        
        reload();
    }
    
    void reload()
    {
        Init(_item, _screen, _useButtonCallback, _buyButtonCallback);
    }

    /// <summary>
    /// Clones the icon under the same parent, then moves it to the global UI canvas as its first
    /// child, which draws behind later siblings. The copy is activated and returned to the caller.
    /// </summary>
    GameObject getDuplicateOfItem()
    {
        GameObject go = Instantiate(image.gameObject, image.transform.parent);
        go.transform.SetParent(GlobalUICanvas.Inst.transform);
        go.transform.SetAsFirstSibling();
        go.SetActive(true);
        return go;
    }

    void OnPurchaseSuccess(string obj)
    {
        // Grants the item's reward string rather than a single unit, then logs the success.
        _buyButtonAction = ButtonAction.buy;
        addItemToInventory(_item.reward);
        
        string eventName = "purchase_success";
        var eventData = new Dictionary<string, object>();
        eventData.Add("reward", _item.reward.Replace(':', '_'));
        Track.Event(eventName, eventData);
            
    }

    void onClickUse()
    {
        if (_useButtonAction == ButtonAction.use)
        {
            // Mission items open their mission popup instead and are not removed from inventory.
            if (_item.type == ItemType.missionitem)
            {
                ShopController.Inst.Close(false);
                MissionPopup.Inst.show(_itemMission);
                return;
            }
            
            // Energy items give 50 or 100 energy. Potions go to the potions controller and mark
            // the id for the counter flash, and the coin potion also re-adds coins on the map.
            // Other ids only lose one unit.
            switch (_item.id)
            {
                case "energy_50":
                    SceneController.ProcessReward(getDuplicateOfItem(), RewardParser.makeEnergyReward(50));
                    break;
                
                case "energy_100":
                    SceneController.ProcessReward(getDuplicateOfItem(), RewardParser.makeEnergyReward(100));
                    break;
                
                case "potion_energy":
                case "potion_luck":
                case "potion_coins":
                    PotionsController.Inst.addItem(_item, getDuplicateOfItem());
                    ShopController.Inst.ItemsRecentlyChanged.Add(_item.id);
                    
                    if (_item.id == "potion_coins")
                        activateCoinsOnPortals();
                    break;
            }

            // One unit is removed for each use before the row redraws.
            Storage.RemoveInventoryItem(_item.id);
            reload();

            string eventName = "use_item";
            var eventData = new Dictionary<string, object>();
            eventData.Add("type", _item.type);
            eventData.Add("item", _item.id);
            Track.Event(eventName, eventData);
        }
     
        if(_useButtonCallback!=null)
            _useButtonCallback();
    }

    void activateCoinsOnPortals()
    {
       MapController.Inst.addCoinsAgain();
    }

    void showRewardedAd()
    {
        // Both fail callbacks only reload the row; OnRewardGranted grants the item's reward
        // string.
        AdHandler.ShowRewardedAd("NEUTRAL", OnRewardGranted, OnRewardFail, OnRewardFail);
    }

    void OnRewardFail()
    {
        reload();
    }

    void OnRewardGranted(FGLEnhance.RewardType arg1, int arg2)
    {
        Debug.Log("reward: "+_item.reward);
        SceneController.ProcessReward(getDuplicateOfItem(), _item.reward);
        reload();
    }


    /// <summary>
    /// Pairs with the one-time AddListener calls in Init.
    /// </summary>
    private void OnDestroy()
    {
        buyButton.onClick.RemoveListener(onClickBuy);
        useButton.onClick.RemoveListener(onClickUse);
    }

    public CollectionItem Item
    {
        get { return _item; }
    }
}
