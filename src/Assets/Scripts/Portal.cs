/*
 * Shows one level portal on the map and starts that level when it is tapped. Init must run first:
 * it stores the land and scene indices and the controller, then sets the portal's state from
 * Storage. That state is land-locked (grey), locked, empty or open, and the IsLocked setter
 * refreshes the sprite, stars, coins and index label. OnMouseUp passes a tap through several
 * filters before it starts the level. The unlock effect is run by calling prepareForUnlockAnim and
 * then doUnlockAnim, which chains through DOTween callbacks to doUnlockSteam, doUnlockAnim2 and
 * doUnlockAnim3; these steps share the extraSprite overlay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;

public class Portal : MonoBehaviour 
{
	// Inspector properties:--------------------------------------------------
	public GameObject   MapGoldPrefab;
	public GameObject  smoke1;
	public GameObject  smoke2;
	public GameObject  smoke3;
	public GameObject star_middle;
	public GameObject star_left;
	public GameObject star_right;
	public GameObject  highlight;
	public TextMeshPro portalIndex;
	public GameObject  arrow;
	public Sprite      portalOnWithEffect;
	public Sprite      portalOn;
	public Sprite      portalOff;
	public Sprite      portalEmpty;
	public Sprite      portalGrey;
    public int         _sceneIndex;
	public int 		   _landIndex;
	public SpriteRenderer Shadow;
	public _2dxFX_Shiny_Reflect shine;

	internal SceneController _sceneController;    
	
	//Private stuff----------------------------------------------------------------
    private SpriteRenderer extraSprite;
	private GameObject _gold;

	//Properties-------------------------------------------------------------------------
    private bool _isEmpty;
	private bool _isLocked;
	private bool _isLandLocked;
	private bool _isCurrentLand;

	// Use this for initialization
    internal void Init (int a_land, int a_sceneIndex, SceneController a_sceneController)
    {
		_landIndex = a_land;
		_sceneIndex = a_sceneIndex;
		_sceneController = a_sceneController;

		// Keeps the shadow drawn one sorting step behind the portal sprite.
		Shadow.sortingOrder = GetComponent<SpriteRenderer> ().sortingOrder - 1;
		_isCurrentLand = _landIndex == Storage.CurrentLand;

		// Lands past Storage.UnlockedLands skip the IsLocked setter, so only the grey sprite and
		// the stars are set; the index label and the coins are left alone.
		if(_landIndex > Storage.UnlockedLands)
		{
			landLockPortal();
		}
		else
		{
			IsLocked = Storage.isSceneLocked(_sceneIndex, _landIndex);
			if(!IsLocked)
			{
				// The empty check runs after the IsLocked setter, so the empty sprite replaces the
				// one that setter chose.
				if (Storage.IsPortalEmpty (_sceneIndex, _landIndex))
					IsEmpty = true;
			}
		}

		// On portals outside the current land, the shine effect is turned off and the parent
		// object of the index label is hidden.
		if(!_isCurrentLand)
		{
			shine.enabled = false;
			portalIndex.transform.parent.gameObject.SetActive(false);
		}
	}

	public bool IsLocked
	{
		get
		{
			return _isLocked;
		}

		set
		{
			_isLocked = value;

			if (_isLocked) 
			{
				gameObject.GetComponent<SpriteRenderer>().sprite = portalOff;
				
			} 
			else 
			{
				gameObject.GetComponent<SpriteRenderer>().sprite = portalOnWithEffect;
			}

			SetStars();
			AddCoins();
			portalIndex.text = (_sceneIndex + 1).ToString ();

			// Only the portal whose scene matches HiddenObjectGame.scene_id keeps its shine
			// component.
			if(HiddenObjectGame.scene_id != _sceneIndex)
			{
				Destroy (shine);
			}
		}
		
	}

	public void landLockPortal()
	{
		_isLandLocked = true;
		gameObject.GetComponent<SpriteRenderer>().sprite = portalGrey;
		SetStars();
	}

	public bool IsEmpty
	{
		get
		{
			return _isEmpty;
		}
		
		set
		{
			_isEmpty = value;

			if (_isEmpty) 
			{
				gameObject.GetComponent<SpriteRenderer>().sprite = portalEmpty;				
			} 
		}

	}

	/// <summary>
	/// Spawns gold only once per portal, only on the current land, and only when the portal is
	/// unlocked. It also needs a forced call or a won last game. The chance is 25%, or 100% with a
	/// coins potion, because Random.value lies in [0,1].
	/// </summary>
	public void AddCoins(bool a_force = false)
	{
		if (!_isCurrentLand)
			return;

		if (_gold != null)
			return;

		if (_isLocked)
			return;

		if(a_force || HiddenObjectGame.lastGameWasWon)
		{
			float threshold = 0.25f;
			if(Storage.hasPotionOfType (PotionType.coins))
			{
				threshold = 1f;
			}
			
			if(UnityEngine.Random.value < threshold)
			{
				_gold = Instantiate(MapGoldPrefab, transform.parent);
				Vector3 pos = transform.position;
				// The offset grows with the map zoom. At Scale 2 the gold sits 5 units above the
				// portal, plus 1 more when the middle star is showing, so that it clears the
				// stars. Setting z to -2 keeps it in front.
				pos.y += 2.5f * MapPanAndZoom.Inst.Scale;
				pos.z = -2;
				if(star_middle.activeSelf)
				{
					pos.y += 0.5f * MapPanAndZoom.Inst.Scale;
				}
				_gold.transform.position = pos;
			}		
		}
	}

	internal void HighLight(bool a_enable)
	{
		if(a_enable)
		{
			//Need to do this because otherwise it the animation plays every time the 
			//scene is loaded (i.e every time a portal is opened).
			highlight.SetActive(true);
			// The highlight is hidden again once the particle duration plus one second has passed;
			// a 2 s system hides after 3 s.
			DOVirtual.DelayedCall
			(	
				highlight.GetComponent<ParticleSystem>().main.duration + 1, 
				() => {highlight.SetActive(false);}
			);
		}
		else
		{
			// Disabling hides only the arrow, not the highlight.
			arrow.SetActive(false);
		}
	}

	void SetStars()
	{
		int stars = Storage.getStarsForPortal(_sceneIndex, _landIndex);

		switch (stars)
		{
			case 0:
				star_left.SetActive (false);
				star_middle.SetActive (false);
				star_right.SetActive (false);
				break;
			case 1:
				star_left.SetActive (false);
				star_middle.SetActive (true);
				star_right.SetActive (false);
				break;
			// Two stars show the left and right stars with the middle one off. A count outside 0–3
			// leaves the stars as they were.
			case 2:
				star_left.SetActive (true);
				star_middle.SetActive (false);
				star_right.SetActive (true);
				break;
			case 3:
				star_left.SetActive (true);
				star_middle.SetActive (true);
				star_right.SetActive (true);
				break;
		}

	}

	/// <summary>
	/// These checks run in order, and the first one that matches ends the tap. They are: a hit on
	/// UI, a locked or panning map, an open panel, a locked land, another land, and a locked
	/// portal.
	/// </summary>
	private void OnMouseUp() 
	{
		if(IsPointerOverUIObject())
		{
			return;
		}
		
		if(MapPanAndZoom.locked)
		{
			return;
		}
		
		if(MapPanAndZoom.Inst.isPanning())
		{
			return;
		}
		
		if(GlobalUICanvas.Inst.AnyPanelsOpen)
		{
			return;
		}

		if(_isLandLocked)
		{
			TutorialPopupSmall.Inst.show("tutorial_tap_portal_in_unlocked_land", 3.0f, true, true);
			
			return;
		}


		if(!_isCurrentLand)
		{
			// Centres the map on this portal's land and flashes the land name button instead of
			// opening the level.
			MapController.Inst.centerOnPortal(1, true, _landIndex);
			TutorialPopupSmall.Inst.show("tutorial_tap_portal_in_not_active_land", 3.0f, true, true);
			LandNameController.Inst.DoFlashButton();
			
			return;
		}

		if (IsLocked)
		{
			TutorialPopupSmall.Inst.show("map_portal_locked", 3.0f, false, true);
			
			return;
		}
		
		bool load = true;
		
		// On the highest unlocked scene with no rune stone reward, the level loads only if the
		// tutorial popup reports that it did not show.
		if(Storage.getHighestUnlockedScene (-1) == _sceneIndex && !Storage.isRewardInPortal (_sceneIndex, RewardParser.makeItemReward("rune_stone")))
		{	
			if(TutorialPopup.Inst.show ("tutorial_non_rune_portal"))
			{
				load = false;					
			}
		}
		
		if(load)
		{
			_sceneController.onLevelStart (_sceneIndex, 0, string.Empty);	
		}
	}

	bool IsPointerOverUIObject() 
	{
		// Raycasts every EventSystem raycaster at the mouse position; any hit at all counts as
		// over UI.
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
		eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
		return results.Count > 0;
	}

	//Unlock anims------------------------------------------------------------------------------

	/// <summary>
	/// Doesn't show smoke as that seems to look weird when zoomed in.
	/// </summary>
	internal void prepareForUnlockAnim()
	{
		// The base sprite is set even in test runs, which then return before any overlay is built.
		gameObject.GetComponent<SpriteRenderer>().sprite = portalOn;

		if(SceneController.isTestRun)
		{
			return;
		}

		// Marked locked until doUnlockSteam clears it, so AddCoins does nothing during the
		// animation.
		_isLocked = true;

		//Create sprite to be used to fade the unlocked portal in.
		GameObject topLayer = new GameObject("topLayer");
		topLayer.transform.SetParent(transform);
		topLayer.transform.localScale = new Vector3(1, 1, 1);
		topLayer.transform.localPosition = new Vector3(0, 0, 0);
		// The child overlay matches the portal's position and scale and starts with the locked
		// sprite, so fading its alpha reveals the base sprite underneath.
		extraSprite = topLayer.AddComponent<SpriteRenderer>();
		
		extraSprite.sprite = portalOff;
		
		extraSprite.sortingLayerName = "Foreground";
		extraSprite.sortingOrder = -1;
	}

	//Will show shake, smoke, fade-in new portal then rest of animation.
	internal void doUnlockAnim()
	{
		SoundController.playSound("portal_unlock", 1, -1f, 0f, 0.8f, 1f);

		// Steam starts 1 s in, while the flicker is still running.
		DOVirtual.DelayedCall(1, doUnlockSteam);

		// Seven yoyo loops of 0.4 s each (2.8 s) flicker the overlay. An odd count ends at alpha
		// 0, with the base portal showing, before doUnlockAnim2 runs.
		Tween shake = DOTween.ToAlpha(()=> extraSprite.color, c => extraSprite.color = c, 0, 0.4f).SetEase(Ease.InOutCirc).SetLoops(7, LoopType.Yoyo).OnComplete(doUnlockAnim2);
		
	}

	void doUnlockSteam()
	{
		_isLocked = false;
		
		smoke1.SetActive(true);
		smoke2.SetActive(true);
		
		SoundController.playSound("steam");
	}

	void doUnlockAnim2()
	{
		gameObject.GetComponent<SpriteRenderer>().sprite = portalOn;
		extraSprite.sprite = portalOnWithEffect;
		
		// After a 0.2 s delay the overlay, now showing the glowing sprite, fades back in over 0.5
		// s, and then doUnlockAnim3 runs.
		Tween fadeIn = DOTween.ToAlpha(()=> extraSprite.color, c => extraSprite.color = c, 1, 0.5f).SetEase(Ease.InCirc).OnComplete(doUnlockAnim3).SetDelay(0.2f);
		
		smoke3.SetActive(true);
	}

	void doUnlockAnim3()
	{
		gameObject.GetComponent<SpriteRenderer>().sprite = portalOnWithEffect;
		
		// Destroys only the overlay's SpriteRenderer component; the topLayer object and smoke3
		// remain.
		Destroy(extraSprite);
		Destroy(smoke1);
		Destroy(smoke2);		
	}

	internal void newStarAwarded()
	{		
	}

	internal void setFlipped(bool a_flipX)
	{
		Vector3 tempScale = gameObject.transform.localScale;
		// Resets the portal's x scale to positive first, so repeated calls give the same result
		// for the same flag.
		tempScale.x = Mathf.Abs(tempScale.x);
		if(a_flipX)
		{
			tempScale.x *= -1;
		}		
		gameObject.transform.localScale = tempScale;

		// The label's x sign is not reset first, so each call with true negates its current scale
		// again.
		tempScale = portalIndex.transform.localScale;
		if(a_flipX)
		{
			tempScale.x *= -1;
		}		
		portalIndex.transform.localScale = tempScale;		
	}

}
