/*
 * Slides a shop panel in and out and fills its sub-shop with the item types of the chosen category
 * button. Init must run first: it records the open and closed Y positions, starts the IAP
 * component, selects the first button's category and then closes the panel without animation. When
 * IAP is ready, the unlimited-energy and no-ads flags are set from any existing receipts. Open,
 * Close and Toggle share the isPanelOpen flag. While the panel is open it listens to
 * GlobalUICanvas.onPanelOpened and closes itself when a panel other than "shop" opens. The string
 * and single-type setSubShop overloads both narrow down to the array version.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopController : MonoBehaviour {
	
	public static ShopController Inst;
	public SubShopController shop;
	public ShopButtonController[] Buttons;
	public GameObject background;
	public TextMeshProUGUI Description;
	private IAP _iap;

	private Canvas _canvas;
	private float _closeY;
	private float _openY;

	RectTransform shopRectTrans;

	public List<string> ItemsRecentlyChanged = new List<string>();

	internal void Init() {
		Inst = this;
		gameObject.SetActive(true);
		shopRectTrans = transform.Find("Store").GetComponent<RectTransform>();
		RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
		_openY = shopRectTrans.localPosition.y;
		// The closed position is one full panel height down, e.g. a panel 1920 high closes at y =
		// -1920.
		_closeY = -rectTransform.rect.height;
		_iap = GetComponent<IAP>();
		_iap.Init(onIAPInitReady);
		setSubShop(Buttons[0].itemTypes);
		GetComponent<InventoryController>().Init();
		// This only works because isPanelOpen starts true: the forced Toggle snaps the store to
		// _closeY and deactivates the object.
		Close(true);
	}

	void onIAPInitReady() {
		Product purchase = IAP.GetProduct(IAP.makeGameSpecificProductID("unlimited_energy"));
		if(purchase != null && purchase.hasReceipt){
			Storage.HasUnlimitedEnergy = true;
		}
		// This runs whether or not a receipt was found; setUnlimitedMode itself does nothing
		// unless Storage.HasUnlimitedEnergy is set.
		TopBar.Inst.setUnlimitedMode();

		Product purchase2 = IAP.GetProduct(IAP.makeGameSpecificProductID("no_ads"));
		if(purchase2 != null && purchase2.hasReceipt){
			Storage.HasNoAds = true;
		}
	}

	public void onItemTypeClick(){
		// The button comes from the EventSystem's current selection, so this must be wired to a
		// click on an object carrying ShopButtonController.
		GameObject item = EventSystem.current.currentSelectedGameObject;
		ShopButtonController controller = item.GetComponent<ShopButtonController>();
		ItemType[] itemTypes = controller.itemTypes;
		setSubShop(itemTypes);
	}

	private void setSubShop(ItemType[] a_itemTypes){
		// Only the first type is compared. If it matches, the sub-shop keeps its scroll position;
		// otherwise it scrolls back to the top. a_itemTypes must not be empty.
		bool sameTypes = shop.itemTypes != null && shop.itemTypes.Length > 0 && shop.itemTypes[0] == a_itemTypes[0];
		shop.itemTypes = a_itemTypes;
		shop.Reload();
		if(!sameTypes){
			shop.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2();
		}
		// The background and then every unselected button are moved to sibling index 1. A selected
		// button at index 1 or later therefore ends up after all of them and is drawn on top.
		background.transform.SetSiblingIndex(1);
		foreach(ShopButtonController controller in Buttons){
			// This is reference equality on arrays, so the selected button is the one whose own
			// itemTypes array was passed in.
			if(controller.itemTypes != a_itemTypes){
				controller.transform.SetSiblingIndex(1);
			} else {
				Description.text = Translations.translate(controller.Description_id);
			}
		}
	}

	/// <summary>
	/// The first button whose types contain a_itemType is selected. If no button matches, nothing
	/// changes.
	/// </summary>
	private void setSubShop(ItemType a_itemType){
		foreach(ShopButtonController controller in Buttons){
			foreach(ItemType itemType in controller.itemTypes){
				if(itemType == a_itemType){
					setSubShop(controller.itemTypes);
					return;
				}
			}
		}
	}

	private void setSubShop(string a_itemType) {
		// Enum.Parse throws if the name is not an ItemType member.
		ItemType itemType = (ItemType)Enum.Parse(typeof(ItemType), a_itemType);
		setSubShop(itemType);
	}

	/// <summary>
	/// When the shop is closed, this opens it, optionally on a category. When it is already open, a
	/// type switches the category, while an empty string closes it, so Open() also acts as a
	/// toggle.
	/// </summary>
	public void Open(string a_type = "") {
		if(!isPanelOpen) {
			SoftKeys.BackButtonCallback = delegate {
				Close();
			};
			if(a_type != string.Empty) {
				setSubShop(a_type);
			}
			Toggle();
		} else {
			if(a_type != string.Empty) {
				setSubShop(a_type);
			} else {
				Close();
			}
		}
	}

	public void Flash(string a_type) {
		ShopEntryController[] actSubCat = shop.GetComponentsInChildren<ShopEntryController>();
		bool flashed = false;
		// Row pitch is spacing plus the first entry's height; e.g. spacing 10 and height 200 put
		// entry 3 at y = 630. It reads actSubCat[0], so at least one entry must exist.
		float space = shop.GetComponent<VerticalLayoutGroup>().spacing;
		space += actSubCat[0].GetComponent<RectTransform>().sizeDelta.y;
		for(int i = 0; i < actSubCat.Length; i++) {
			ShopEntryController currItem = actSubCat[i];
			if(currItem.Item.type.ToString() == a_type) {
				currItem.FlashItem();
				// Every matching entry flashes, but only the first one moves the list.
				if(!flashed) {
					flashed = true;
					Vector2 shopPos = shop.GetComponent<RectTransform>().anchoredPosition;
					shopPos.y = space * i;
					shop.GetComponent<RectTransform>().anchoredPosition = shopPos;
					Debug.Log("Entry: " + i);
				}
			}
		}
	}

	/// <summary>
	/// This starts true so that Init's Close(true) performs the first close.
	/// </summary>
	bool isPanelOpen = true;

	private void GlobalUICanvas_onPanelOpened(string panel_id) {
		if(panel_id != "shop") {
			Close();
		}
	}

	public void Close(bool a_force = false) {
		if(isPanelOpen) {
			MapController.setBackButton();
			Toggle(a_force);
		}
	}

	public void Toggle(bool a_force = false){
		if(isPanelOpen){
			if(a_force) {
				Vector3 newPos = shopRectTrans.transform.localPosition;
				newPos.y = _closeY;
				shopRectTrans.transform.localPosition = newPos;
				gameObject.SetActive(false);
			} else {
				shopRectTrans.DOLocalMoveY(_closeY, 0.5f).SetEase(Ease.InOutExpo);
				// Deactivation is skipped if the panel was reopened during the 0.5 s slide; the
				// open branch also kills the slide tween.
				DOVirtual.DelayedCall(0.5f, delegate {
					if(!isPanelOpen) gameObject.SetActive(false);
				});
			}
			GlobalUICanvas.Inst.PanelIsClosed("shop");
			// The handler is subscribed only while the panel is open. OnDestroy removes it in case
			// the object dies while open.
			GlobalUICanvas.onPanelOpened -= GlobalUICanvas_onPanelOpened;
		} else {
			gameObject.SetActive(true);
			shop.Reload();
			shopRectTrans.DOKill();
			shopRectTrans.DOLocalMoveY(_openY, 0.5f).SetEase(Ease.InOutExpo);
			GlobalUICanvas.Inst.PanelIsOpen("shop");
			GlobalUICanvas.onPanelOpened += GlobalUICanvas_onPanelOpened;
			TutorialPopup.Inst.show("tutorial_first_inventory");
		}
		isPanelOpen = !isPanelOpen;
	}

	internal void Reload() {
		// This reuses the current array instance, so the same button stays selected and the scroll
		// position is kept.
		setSubShop(shop.itemTypes);
	}

	void OnDestroy() {
		GlobalUICanvas.onPanelOpened -= GlobalUICanvas_onPanelOpened;
	}
}
