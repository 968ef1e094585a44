/*
 * Top bar that shows coins and energy and also stretches down into the collection panel, sliding
 * between closed and open positions. Init stretches the bar to the canvas height and records the
 * open Y. It then shifts the bar by the height difference to get the closed Y, registers the
 * energy callback and panel listener, and applies unlimited mode. Coin and energy changes go to
 * Storage, and the displayed counters tween toward the stored values, optionally after an icon
 * flies to the counter. Static view, find and buy counters are tracked and reset when the user
 * closes the panel.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TopBar : MonoBehaviour {
	public TextMeshProUGUI coin_value;
	public TextMeshProUGUI energy_value;

	public CollectionScreen collectionScreen;
	public GameObject collectionButton;

	public GameObject unlimitedIcon;
	private RectTransform rectTransform;
	public bool isPanelOpen = false;
	private float _closeY;
	private float _openY;
	private int _displayedCoins = 0;
	public int DisplayedCoins {
		get { return _displayedCoins; }
		set {
			_displayedCoins = value;
			coin_value.text = string.Empty + _displayedCoins;
		}
	}

	private int _displayedEnergy;
	public int DisplayedEnergy {
		get { return _displayedEnergy; }
		set {
			_displayedEnergy = value;
			// Energy shows as current over max with the max at half size, e.g. 40 of 100 shows as
			// "40" followed by a small "/100".
			energy_value.text = string.Empty + _displayedEnergy + "<size=50%>/" + Storage.MaxEnergy;
		}
	}

	public void updateEnergy() {
		DisplayedEnergy = Storage.Energy;
	}

	public static TopBar Inst;

	public void Init(){
		Inst = this;
		Storage.EnergyUpdateCallback = updateEnergy;

		DisplayedCoins = Storage.Coins;
		DisplayedEnergy = Storage.Energy;
		rectTransform = GetComponent<RectTransform> ();
		// The bar height is read before resizing. A 200-high bar on a 1920-high canvas is
		// stretched to 1920 and moved up by 1720, and that localPosition becomes _closeY.
		float closeHeight = rectTransform.rect.height;
		Canvas canvas = transform.root.GetComponentInChildren<Canvas>();
		float openHeight = canvas.GetComponent<RectTransform>().rect.height;
		Vector2 size = rectTransform.sizeDelta;
		size.y = openHeight;
		rectTransform.sizeDelta = size;
		_openY = rectTransform.localPosition.y;
		Vector2 newPos = rectTransform.anchoredPosition;
		newPos.y = openHeight - closeHeight;
		rectTransform.anchoredPosition = newPos;
		_closeY = rectTransform.localPosition.y;
		
		collectionScreen.Init();
		
		GlobalUICanvas.onPanelOpened += GlobalUICanvas_onPanelOpened;

		setUnlimitedMode();
	}

	public void setUnlimitedMode() {
		if(Storage.HasUnlimitedEnergy) {
			// The early return keeps the pulse from restarting when this is called again.
			if(unlimitedIcon.activeSelf) {
				// We've already done this. Don't.
				return;
			}
			unlimitedIcon.SetActive(true);
			energy_value.gameObject.SetActive(false);
			// Four yoyo loops pulse twice and end at the original scale.
			unlimitedIcon.transform.DOScale(0.8f, 0.4f).SetLoops(4, LoopType.Yoyo);
		}
	}

	public void TryFlashCollectionIcon() {
		if(!SceneController.isTestRun) {
			if(!Storage.hasTutorialBeenShown("tutorial_first_collection_open")) {
				// The loop is infinite; opening the panel kills it and resets the scale to 1.
				collectionButton.transform.DOScale(1.2f, 0.4f).SetLoops(-1, LoopType.Yoyo);
			}
		}
	}

	private void GlobalUICanvas_onPanelOpened(string panel_id) {
		// The collection and details panels keep the bar open; any other panel closes it.
		if(panel_id != "collection" && panel_id != "details") {
            Close();
        }
	}

	public void LogCollectionData() {
		string name = "collection_panel_closed";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("items_viewed", TopBar.itemsViewed);
		parameters.Add("items_found", TopBar.itemsFound);
		parameters.Add("items_bought", TopBar.itemsBought);
		parameters.Add("games_played", Storage.ScenesStarted);
		Track.Event(name, parameters);
		// The counters reset after reporting, so each event covers one user-closed session.
		TopBar.itemsViewed = 0;
		TopBar.itemsFound = 0;
		TopBar.itemsBought = 0;
	}

	public static int itemsViewed = 0;
	public static int itemsFound = 0;
	public static int itemsBought = 0;
	bool _toggledByUser = false;
	public void UserToggle() {
		// Close and Open clear this flag, so only a close reached through UserToggle logs
		// collection data.
		_toggledByUser = true;
		Toggle();
	}

	Tween _delayedCloseCall = null;

	public void Toggle(){
		if(isPanelOpen){
			rectTransform.DOLocalMoveY(_closeY, 0.5f).SetEase(Ease.InOutExpo);
			MapController.setBackButton();
			// Only one pending onClosed may exist; a previous one is killed before scheduling the
			// next.
			if(_delayedCloseCall != null){
				DOTween.Kill(_delayedCloseCall);
			}
			_delayedCloseCall = DOVirtual.DelayedCall(0.5f, onClosed);
			if(_toggledByUser){
				LogCollectionData();
			}
			GlobalUICanvas.Inst.PanelIsClosed("collection");
		} else {
			Debug.Log("collection open");
			GlobalUICanvas.Inst.PanelIsOpen("collection");
			SoftKeys.BackButtonCallback = delegate {
				Close();
			};

			// Opening cancels a pending close, so collectionScreen.close does not run on a panel
			// that is opening again.
			if(_delayedCloseCall != null){
				DOTween.Kill(_delayedCloseCall);
				_delayedCloseCall = null;
			}
			collectionScreen.open();
			rectTransform.DOLocalMoveY(_openY, 0.5f).SetEase(Ease.InOutExpo);
			collectionButton.transform.DOKill();
			collectionButton.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		isPanelOpen = !isPanelOpen;
	}

	private void onClosed(){
		// Opening nulls _delayedCloseCall, so a stale callback does nothing.
		if(_delayedCloseCall == null){
			return;
		}
		_delayedCloseCall = null;
		collectionScreen.close();
	}

	public void Close() {
		if(isPanelOpen) {
			_toggledByUser = false;
			Toggle();
		}
	}

	public void Open() {
		if(!isPanelOpen) {
			_toggledByUser = false;
			Toggle();
		}
	}


	internal void addCoins (int a_amount, GameObject a_imageObject = null) {
		// In a test run, coins are added and the text is set directly with no tween or sound.
		if(SceneController.isTestRun) {
			Storage.Coins += a_amount;
			coin_value.text = string.Empty + Storage.Coins;
		} else if(a_imageObject == null) {
			Storage.Coins += a_amount;
			// The display counts up over 1 s from DisplayedCoins to the new Storage.Coins.
			DOTween.To(()=> DisplayedCoins, x => DisplayedCoins = x, Storage.Coins, 1f);
			SoundController.playSound("coin", 1);
		} else {
			a_imageObject.transform.DOMove(coin_value.transform.position, 0.7f)
				.SetEase(Ease.InExpo);
			a_imageObject.transform.DOScale(0.2f, 0.7f).SetEase(Ease.InCirc).OnComplete(delegate {
				// The icon path adds nothing up front. The coins are added by this recursive call,
				// with no image, once the flight ends. The object is destroyed at 0.75 s, after
				// the 0.7 s tween has finished.
				addCoins(a_amount);
			});
			GameObject.Destroy(a_imageObject, 0.75f);
		} 
	}

	internal void addEnergy (int a_amount, GameObject a_imageObject = null) {
		// Unlike coins, energy is stored immediately; only the display waits for the icon.
		Storage.Energy += a_amount;
		if(SceneController.isTestRun) {
			energy_value.text = string.Empty + Storage.Energy;
		}else if(a_imageObject == null) {
			matchDisplayedEnergy();
		} else {
			a_imageObject.transform.DOMove(energy_value.transform.position, 0.7f)
				.SetEase(Ease.InExpo);
			a_imageObject.transform.DOScale(0.2f, 0.7f).SetEase(Ease.InCirc).OnComplete(delegate {
				matchDisplayedEnergy();
			});
			GameObject.Destroy(a_imageObject, 0.75f);
			SoundController.playSound("energy_charge", 1);
		} 
	}

	void matchDisplayedEnergy() {
		DOTween.To(()=> DisplayedEnergy, x => DisplayedEnergy = x, Storage.Energy, 1f);
	}

	void OnDestroy() {
		// The Storage callback is cleared so it stops pointing at this destroyed bar.
		Storage.EnergyUpdateCallback = null;
		GlobalUICanvas.onPanelOpened -= GlobalUICanvas_onPanelOpened;
	}

	internal void activateUnlimitedEnergy(GameObject a_imageObject) {
		// The flag is set before setUnlimitedMode runs, so that call shows the icon.
		Storage.HasUnlimitedEnergy = true;
		if(a_imageObject != null) {
			a_imageObject.transform.DOMove(energy_value.transform.position, 0.7f)
				.SetEase(Ease.InExpo);
			a_imageObject.transform.DOScale(0.2f, 0.7f).SetEase(Ease.InCirc).OnComplete(delegate {
				setUnlimitedMode();
			});
			GameObject.Destroy(a_imageObject, 0.75f);
			SoundController.playSound("energy_charge", 1);
		} else {
			setUnlimitedMode();
		}
	}
}
