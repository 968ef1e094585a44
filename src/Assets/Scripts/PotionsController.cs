/*
 * Runs the potion bar and holds its slots, with a static Inst that is set in Start. Start fills
 * each slot by index from Storage.getActivePotion, hides the bar at once, and hides it again
 * whenever GlobalUICanvas reports an opened panel. addItem shows the bar and stores a new timed
 * potion. It then binds the potion to the first inactive slot and flies the item image into that
 * slot; when the flight finishes, the image is destroyed and the slot plays its adding animation.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PotionsController : MonoBehaviour
{
	public float TopYPos;
	public float BottomYPos;
	public PotionController[] Potions;

	public static PotionsController Inst;

	private bool _isVisible;

	private void Start()
	{
		Inst = this;
		for(int i = 0; i < Potions.Length; i++)
		{
			Potion potion = Storage.getActivePotion(i);
			if (potion != null)
			{
				Potions[i].IsActive = true;
				Potions[i].Init(potion);
			}
			else
			{
				Potions[i].IsActive = false;
			}
		}
		// A forced hide snaps the bar down with zero tween time.
		Hide(true);

        GlobalUICanvas.onPanelOpened += GlobalUICanvas_onPanelOpened;
    }

    private void GlobalUICanvas_onPanelOpened(string panel_id)
    {
        Hide(false);
    }

	internal static void remove(PotionController a_potionController)
	{
		a_potionController.IsActive = false;
		
	}

	internal void addItem(CollectionItem a_item, GameObject a_imageObject)
	{
		Show();

		// Potions last one hour by default and potion_luck lasts 30 minutes.
		TimeSpan timeLength = new TimeSpan(1, 0, 0);
		switch (a_item.id)
		{
			case "potion_luck":
				timeLength = new TimeSpan(0, 30, 0);
				break;
		}

		Potion newPotion = Storage.addActivePotion(new Potion(a_item.id, timeLength));

		SoundController.playSound("potion");

		PotionController newPotionSlot = null;
		// Picks the first inactive slot in array order.
		foreach(PotionController pc in Potions)
		{
			if (!pc.IsActive)
			{
				newPotionSlot = pc;
				break;
			}
		}

		if (newPotionSlot != null)
		{
			newPotionSlot.Init(newPotion);

			// The move and the scale both take 0.7 s, so the completion callback fires when the
			// image arrives and has shrunk to half size.
			a_imageObject.transform.DOMove(newPotionSlot.OpenPosition, 0.7f).SetEase(Ease.InExpo);
			a_imageObject.transform.DOScale(0.5f, 0.7f).SetEase(Ease.InCirc).OnComplete(() => { onMoveDone(a_imageObject, newPotionSlot); });
		}
		else
		{
			Debug.Log("This shouldn't happen");
		}
	}

	public void Show()
	{
		GetComponent<RectTransform>().DOAnchorPosY(TopYPos, 0.5f).SetEase(Ease.OutBounce);
		TutorialPopup.Inst.show("tutorial_first_potions");
		_isVisible = true;
	}

	public void Hide(bool a_force = false)
	{
		// Unity's bool check on gameObject is false once the object has been destroyed, so no
		// tween starts then.
		if (gameObject)
		{
			GetComponent<RectTransform>().DOAnchorPosY(BottomYPos, a_force ? 0 : 0.2f).SetEase(Ease.InCirc);
		}

		_isVisible = false;
	}

	public void Toggle()
	{
		if(_isVisible)
		{
			Hide();
		}
		else
		{
			Show();
		}
	}

	private void onMoveDone(GameObject a_imageObject, PotionController newPotionSlot)
	{
		Destroy(a_imageObject);
		newPotionSlot.DoAddingAnimation();
		
	}

    private void OnDestroy()
    {
        // Unsubscribes from the static event so that a destroyed bar isn't called.
        GlobalUICanvas.onPanelOpened -= GlobalUICanvas_onPanelOpened;
    }
}
