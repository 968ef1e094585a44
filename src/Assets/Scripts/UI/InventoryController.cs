/*
 * Stores found or bought items and flies their icon into the inventory button. Init only sets the
 * static instance. addItem stores first and then runs the optional animation. Any exception is
 * reported as a tracked "exception" event instead of being thrown.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryController : MonoBehaviour {
	public GameObject InventoryButton;

	public static InventoryController Inst;
	public void Init(){
		Inst = this;
	}

	internal void addItem(CollectionItem a_item, GameObject a_imageObject) {
		try {
			if(a_item.id == "no_ads") {
				Storage.HasNoAds = true;
			}
			// Mission items are stored with autoUse set; every other type is stored without it.
			bool autoUse = a_item.type == ItemType.missionitem;
			Storage.AddInventoryItem(a_item.id, autoUse);

			if(a_imageObject != null) {
				a_imageObject.transform.DOMove(InventoryButton.transform.position, 0.7f)
					.SetEase(Ease.InExpo);
				// The move and scale tweens both last 0.7 s, and completion of the scale tween
				// destroys the icon and pulses the button.
				a_imageObject.transform.DOScale(0.5f, 0.7f).SetEase(Ease.InCirc).OnComplete(delegate {
					onMoveDone(a_imageObject);
				});
			}
		} catch(Exception e) {
			string message = string.Empty;
			if(a_item == null) {
				message = "a_item is null";
			} else {
				message = "a_item.id = " + a_item.id;
			}
			string name = "exception";
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("message", message);
			parameters.Add("logString", e.Message);
			parameters.Add("stackTrace", e.StackTrace);
			Track.Event(name, parameters);
		}

	}

	void onMoveDone(GameObject a_imageObject) {
		GameObject.Destroy(a_imageObject);
		// The previous pulse is killed first so that quick successive arrivals don't stack. Two
		// yoyo loops scale to 1.2 and back.
		InventoryButton.transform.DOKill();
		InventoryButton.transform.DOScale(1.2f, 0.15f).SetEase(Ease.InOutCirc).SetLoops(2, LoopType.Yoyo);
	}
}
