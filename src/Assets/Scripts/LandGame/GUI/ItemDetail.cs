/*
 * Shows a detail popup for one item and offers to buy it, to watch a rewarded ad instead of
 * paying, or to locate it. Show stores the item and where the popup was opened from, clears
 * leftover button listeners, and then wires and toggles the buttons based on the coin balance, the
 * scene name and the findable flags. Buying (onBuy2) hands a copy of the item image to
 * SceneController.ProcessReward. It takes coins unless an ad paid, removes the item from its
 * portal when opened from a level start screen, tracks the purchase, and decides what to reopen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class ItemDetail : MonoBehaviour 
{
	public Image itemImage;
	public TextMeshProUGUI coins;
	public TextMeshProUGUI title;
	public TextMeshProUGUI description;
	public TextMeshProUGUI notSearchable;
	public Button close;
	public Button find;
	public Button buy;
	public Button ad;

	private string _id;
	private CollectionItem _collectionItem;
	/// <summary>
	/// Captured once in Show. onBuy2 uses this snapshot instead of rechecking the balance.
	/// </summary>
	private bool _hasEnoughCoins;

	public static ItemDetail Inst;

	private bool _returnToCollectionscreen;
	private Mission _return_to_mission;
	private int _portalId;
	/// <summary>
	/// True whenever Show received a portal id other than -1.
	/// </summary>
	private bool _openedFromLevelStartScreen;

	public void Init()
	{
		Inst = this;
		gameObject.SetActive(false);
	}

	internal void Show(string a_id, bool a_returnToCollectionscreen = true, bool a_isFindable = true, bool a_canBuy = true, Mission a_return_to_mission = null, bool a_is_collection_reward = false, int a_portalId = -1)
	{
		_id = a_id;
		_portalId = a_portalId;
		_returnToCollectionscreen = a_returnToCollectionscreen;
		_collectionItem = ItemsAndCollections.getItem(_id);
		_return_to_mission = a_return_to_mission;
		_openedFromLevelStartScreen = _portalId != -1;

		// Must come before the AddListener calls below, or listeners from an earlier showing would
		// fire as well.
		cleanup();

		itemImage.sprite = ItemsInAtlas.Inst.getItemSprite(_id, false);
		itemImage.gameObject.SetActive(true);

		title.text = _collectionItem.name;
		description.text = _collectionItem.description;
		_hasEnoughCoins = (_collectionItem.price <= Storage.Coins);

		//ad
		ad.onClick.AddListener(onAd);
		ad.gameObject.SetActive(false);
		//buy
		buy.onClick.AddListener(onBuy);

		if(a_canBuy == true)
		{
			coins.text = string.Empty + _collectionItem.price;
			coins.transform.parent.gameObject.SetActive(true);

			// Without enough coins, the game scene offers an ad when one is ready and otherwise no
			// button at all. Other scenes show the buy button labelled as get coins, which onBuy2
			// sends to the currency shop because _hasEnoughCoins is false.
			if(_hasEnoughCoins == true)
			{
				coins.color = Color.white;
				buy.gameObject.SetActive(true);
				buy.GetComponentInChildren<TextMeshProUGUI>().text = Translations.translate("item_detail_screen_buy");
			}
			else
			{
				coins.color = Color.red;
				
				if(SceneManager.GetActiveScene().name == "game") //ho only
				{
					if(FGLEnhance.IsRewardedAdReady("NEUTRAL"))
					{
						buy.gameObject.SetActive(false);
						ad.gameObject.SetActive(true);
					}
					else
					{
						buy.gameObject.SetActive(false);
					}
				}
				else
				{
					buy.gameObject.SetActive(true);
					buy.GetComponentInChildren<TextMeshProUGUI>().text = Translations.translate("item_detail_screen_get_coins");
				}
			}
		}
		else
		{
			buy.gameObject.SetActive(false);
			coins.transform.parent.gameObject.SetActive(false);
		}

		//Find
		if(a_isFindable == true)
		{
			find.gameObject.SetActive(true);
			notSearchable.gameObject.SetActive(false);
			find.onClick.AddListener(onFind);
		}
		else
		{
			find.gameObject.SetActive(false);
			// The not-searchable note appears only for a collectable or mission item that is not
			// owned, was not opened from a level start screen and is not a collection reward.
			bool show_not_findable_text = true;
			
			if(Storage.HasInventoryItem(a_id))
			{
				show_not_findable_text = false;
			}

			if(_openedFromLevelStartScreen)
			{
				show_not_findable_text = false;
			}

			if(_collectionItem.type != ItemType.collectable && _collectionItem.type != ItemType.missionitem)
			{
				show_not_findable_text = false;
			}

			if(a_is_collection_reward)
			{
				show_not_findable_text = false;
			}

			notSearchable.gameObject.SetActive(show_not_findable_text);
		}

		//close
		close.onClick.AddListener(onClose);
		
		gameObject.SetActive(true);

        if (SceneManager.GetActiveScene().name == "game") //ho
        {
        }
        else if (SceneManager.GetActiveScene().name == "map")
        {
            TopBar.itemsViewed++;
        }

		GlobalUICanvas.Inst.PanelIsOpen("details");
	}

	

	private void onAd()
	{
		showRewardedAd();
	}

	private void onClose()
	{
		if(_returnToCollectionscreen == true)
		{
			TopBar.Inst.Open();
		}
		// Going back reopens the level start screen for the same portal.
		if(_openedFromLevelStartScreen == true)
		{
			SceneController.Inst.onLevelStart(_portalId, 0f, string.Empty);
		}
		cleanup();
	}

	private void onFind()
	{
		TopBar.Inst.Close();
		CollectionScreen.Inst.locateItem(_id, true);
		cleanup();

		TopBar.itemsFound++;

		TopBar.Inst.LogCollectionData();
	}

	private void onBuy()
	{
		Debug.Log("onBuy");

		onBuy2();
	}

	private void onBuy2(bool a_force_from_ad = false)
	{
		if(_hasEnoughCoins == true || a_force_from_ad == true)
		{

			//check if this is a collection reward
			if(_returnToCollectionscreen == true)
			{
				string collection_name;
				Collection collection;
				// A non-empty result means the item is a collection reward, so the collection
				// screen is not reopened after buying.
				string reward_to_check_for = ItemsAndCollections.CollectionRewardFor(_id, out collection_name, out collection);
				if(reward_to_check_for != string.Empty)
				{
					_returnToCollectionscreen = false;		
				}
			}

			// ProcessReward receives a clone placed over the image, while the original is hidden.
			GameObject buy_gameobject = Instantiate(itemImage.gameObject, gameObject.transform.parent);
			buy_gameobject.transform.position = itemImage.transform.position;
			itemImage.gameObject.SetActive(false);

			SceneController.ProcessReward(buy_gameobject, RewardParser.makeItemReward(_id));
			//removecoins
			if(a_force_from_ad == false)
			{
				if(TopBar.Inst != null)
				{
					TopBar.Inst.addCoins(-_collectionItem.price);
				}
				else
				{
					Storage.Coins -= _collectionItem.price;
				}
			}

			//remove reward from portal
			if(_openedFromLevelStartScreen == true)
			{
				Storage.removeRewardFromPortal (RewardParser.makeItemReward (_id), _portalId);
			}
			string from = "details";
			if (_openedFromLevelStartScreen == true) 
			{
				from = "portal";
			}
			string name = "buy_item";
			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("from", from);
			param.Add("land", Storage.CurrentLand);
			param.Add("type", _collectionItem.type);
			param.Add("item", _collectionItem.id);
			Track.Event(name, param);

			TopBar.itemsBought++;
			if(TopBar.Inst != null)
			{
				TopBar.Inst.LogCollectionData();
			}

			// After buying, a mission popup takes priority. Otherwise the collection screen
			// reopens after a 2 second delay if it is not already open.
			if(_return_to_mission != null)
			{
				MissionPopup.Inst.show(_return_to_mission);
			}
			else if(_returnToCollectionscreen == true && TopBar.Inst != null && TopBar.Inst.isPanelOpen == false)
			{
				DOVirtual.DelayedCall(2, () =>
				{
					TopBar.Inst.Open();
				}); 
			}
		}
		else
		{
			ShopController.Inst.Open("currency");

		}

		// Runs on both branches, so sending the player to the shop also unwires every button.
		cleanup();
	}

	private void cleanup()
	{
		close.onClick.RemoveAllListeners();
		buy.onClick.RemoveAllListeners();
		find.onClick.RemoveAllListeners();
		buy.onClick.RemoveAllListeners();
		ad.onClick.RemoveAllListeners();
	}

	void OnDisable()
	{
		// However the popup gets deactivated, this reports the panel closed and drops the
		// listeners.
		GlobalUICanvas.Inst.PanelIsClosed("details");
		cleanup();
	}

	
	private void showRewardedAd()
	{
		AdHandler.ShowRewardedAd("NEUTRAL", OnRewardGranted, OnRewardFail, OnRewardFail);
	}

	private void OnRewardFail()
    {
		ad.gameObject.SetActive(false);
		GetComponent<PopupEffect>().disable();
    }

    /// <summary>
    /// Passing true skips both the coin check and the coin deduction in onBuy2.
    /// </summary>
    private void OnRewardGranted(FGLEnhance.RewardType arg1, int arg2)
    {
		string name = "watched_rewarded_ad";
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("from", "ho_game");
		Track.Event(name, param);

		ad.gameObject.SetActive(false);
		onBuy2(true);
		GetComponent<PopupEffect>().disable();
    }
}
