/*
 * Runs one potion slot in the potion bar. Init binds a Potion, sets its icon and starts a tween
 * that repeats every second; each run updates the countdown and calls PotionsController.remove
 * once the potion has expired. IsActive switches between the coloured and grey look and slides the
 * slot to ActiveY or PassiveY. A click shows the potion's details, or opens the shop when the slot
 * is inactive.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PotionController : MonoBehaviour
{
	public Potion Potion;
	public TextMeshProUGUI Time;
	public Image Image;
	public Image Outline;
	public Image Background;

	public float ActiveY;
	public float PassiveY;

	private Tween _refresh;
	private Vector3 _initialPos;

	private void Start()
	{
		// The world position at Start is the target that PotionsController flies new potion icons
		// to.
		_initialPos = this.transform.position;
	}

	/// <summary>
	/// Grey when false.
	/// </summary>
	public bool IsActive
	{
		get
		{
			return _isActive;
		}

		set
		{
			_isActive = value;
			Time.enabled = _isActive;
			Image.enabled = _isActive;
			Outline.enabled = !_isActive;
			Background.fillAmount = _isActive ? 1 : 0.75f;
			// Stops any slide already running, so quick toggles don't fight over the position.
			GetComponent<RectTransform>().DOKill();
			GetComponent<RectTransform>().DOAnchorPosY(_isActive ? ActiveY : PassiveY, 0.5f).SetEase(Ease.OutQuad);

		}
	}

	private bool _isActive;

	public Vector3 OpenPosition
	{
		get
		{
			return _initialPos;
		}
	}

	internal void Init(Potion a_potion)
	{
		this.Potion = a_potion;
		Image.sprite = ItemsInAtlas.Inst.getItemSprite(this.Potion.id, false);
		refresh();
		if (_refresh != null)
		{
			// Kills the earlier loop so that binding the slot again doesn't stack refresh timers.
			_refresh.Kill();
		}
		// A loop count of -1 repeats the one-second call until it is killed, even after expiry.
		_refresh = DOVirtual.DelayedCall(1, refresh).SetLoops(-1);
	}

	public void onClick()
	{
		// Clicks are ignored while any panel other than the shop is open.
		if (GlobalUICanvas.Inst.AnyPanelsOpen && !GlobalUICanvas.Inst.IsPanelOpen("shop"))
		{
			return;
		}

		if (IsActive)
        {
            ItemDetail.Inst.Show(Potion.id, false, false);
        }
        else
        {
            ShopController.Inst.Open("energy");
            ShopController.Inst.Flash("potion");
        }
        
	}

	private void refresh()
	{
		Time.text = Potion.FormattedTimeRemaining;

		if (Potion.hasExpired())
		{
			PotionsController.remove(this);
		}
	}

	internal void DoAddingAnimation()
	{
		IsActive = true;
		this.Image.transform.DOScale(1.2f, 0.15f).SetEase(Ease.InOutCirc).SetLoops(2, LoopType.Yoyo);
	}

	private void OnDestroy()
	{
		if (_refresh != null)
		{
			// Stops the loop so it doesn't call refresh on a destroyed slot.
			_refresh.Kill();
		}
	}
}
