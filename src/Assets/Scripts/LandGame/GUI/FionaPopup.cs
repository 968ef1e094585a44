/*
 * Builds and shows a hint popup with one message on the map. Each time it opens,
 * ChooseTextToDisplay gathers candidate FionaMessage entries into _fionaMessages from several
 * sources in priority order, and each later tier runs only while the list is still empty. It then
 * picks one entry at random and fills the text, the button label and an optional reward preview,
 * and it keeps the message's action in _callback. The next button closes the popup and then runs
 * that callback, while the skip button only closes it. Other code reaches the popup through Inst,
 * which Init sets.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;

public class FionaPopup : MonoBehaviour
{
	public static FionaPopup Inst;
	public PopupEffect popupEffect;
	public Button next;
	public TextMeshProUGUI nextButtonText;
	public Button skip;
	public TextMeshProUGUI text;
	public RewardController rewardController;

	/// <summary>
	/// Action of the last chosen message that had a button, which onNext runs. It is only
	/// overwritten when the newly chosen message has a button.
	/// </summary>
	private Action _callback;
	private List<FionaMessage> _fionaMessages;
	/// <summary>
	/// Set when rune or gem hints existed but the player lacked energy for a play. If no mission
	/// hint turns up, those hints are replaced by an energy hint.
	/// </summary>
	private bool _portalRuneAvailableButNoEnergy;

	internal void Init()
	{
		Inst = this;
        gameObject.SetActive(false);
	}

    private void Awake()
    {
		skip.onClick.AddListener(onClose);
		next.onClick.AddListener(onNext);
    }

    internal void show()
    {
		// Test runs never open the popup or register it as an open panel.
		if (SceneController.isTestRun)
		{
			return;
		}

		GlobalUICanvas.Inst.PanelIsOpen("FionaPopup");

		ChooseTextToDisplay();

		gameObject.SetActive(true);
	}
	
	private void ChooseTextToDisplay()
	{
		// Both the flag and the list are rebuilt on every opening, so no hint from an earlier
		// showing carries over.
		_portalRuneAvailableButNoEnergy = false;
		_fionaMessages = new List<FionaMessage>();
		
		AddRunesAndGemsFromPortals(); 
		AddRunesAndGemsFromCollections();

		// Rune and gem hints all require playing a portal, so they are dropped when Energy is
		// below EnergyPerPlay. Example: Energy 3, EnergyPerPlay 5 and two rune hints mean the list
		// is emptied and the flag is set.
		if(Storage.Energy < Storage.EnergyPerPlay && _fionaMessages.Count > 0)
		{
			_portalRuneAvailableButNoEnergy = true;
			_fionaMessages.Clear();
		}

		// Mission hints are added regardless of energy, so they can sit beside rune and gem hints.
		AddMissionMessages();

		// Each following tier runs only if everything before it produced nothing, so the order of
		// these blocks sets the priority.
		if(_fionaMessages.Count == 0 && _portalRuneAvailableButNoEnergy)
		{
			AddEnergyMessage();
		}

		if(_fionaMessages.Count == 0)
		{
			AddItemsFromPortals();
		}

		if(_fionaMessages.Count == 0)
		{
			AddOtherLandMessage();
		}

		if(_fionaMessages.Count == 0) 
		{
			// Fallback that ensures at least one entry, so the random index below is always valid.
			AddNullMessage();
		}

		// Reseeds Unity's global generator from the current millisecond (0 to 999), which also
		// affects any later draws from UnityEngine.Random. Range with int arguments excludes the
		// upper bound, so with 4 messages the index is 0 to 3.
		UnityEngine.Random.InitState(DateTime.Now.Millisecond);
		int index = UnityEngine.Random.Range(0, _fionaMessages.Count);
		Debug.Log(index);
		FionaMessage message = _fionaMessages[index];
		text.text = message.message;
		nextButtonText.text = message.button;

		string name = "fiona_clicked";
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("land", Storage.CurrentLand);
		// Sent as the land and the highest scene joined by a dash, e.g. 3 and 12 give "3-12".
		param.Add("highest_unlocked_portal", Storage.UnlockedLands + "-" + Storage.getHighestUnlockedScene(Storage.UnlockedLands));
		param.Add("message", message.message);
		Track.Event(name, param);

		// An empty button label means the message has no action. The next button is hidden, so a
		// _callback left from an earlier message cannot be triggered.
		if(message.button == string.Empty)
		{
			next.gameObject.SetActive(false);
		}
		else
		{
			_callback = message.action;
			next.gameObject.SetActive(true);
		}

		// Only messages that name a reward get the preview. Otherwise it is hidden, so an earlier
		// reward does not stay on screen.
		if(message.reward != string.Empty)
		{
			rewardController.gameObject.SetActive(true);
			rewardController.Init(message.reward);
		}
		else
		{
			rewardController.gameObject.SetActive(false);
		}
		
	}

	private void AddEnergyMessage()
	{
		FionaMessage message = new FionaMessage();

		// The price of energy_50 is the coin threshold for suggesting a purchase.
		int energy_spell_cost = ItemsAndCollections.getItem("energy_50").price;

		// Three tiers: an owned spell or enough coins both lead to the energy shop, with different
		// wording, and otherwise the player is sent to the currency shop.
		if(Storage.HasInventoryItem("energy_50") || Storage.HasInventoryItem("energy_100"))
		{
			message.message = Translations.translate("fiona_use_spell");
			message.button = Translations.translate("fiona_show_button");
            message.action = () => 
            {
                ShopController.Inst.Open("energy");
            };
		}
		else if(Storage.Coins >= energy_spell_cost)
		{
			message.message = Translations.translate("fiona_buy_spell");
			message.button = Translations.translate("fiona_show_button");
            message.action = () => 
            {
                ShopController.Inst.Open("energy");
            };
		}
		else
		{
			message.message = Translations.translate("fiona_get_coins");
			message.button = Translations.translate("fiona_show_button");
            message.action = () => 
            {
                ShopController.Inst.Open("currency");
            };
		}

		_fionaMessages.Add(message);
	}

	private void AddNullMessage()
	{
		FionaMessage message = new FionaMessage();
		
		message.message = Translations.translate("fiona_nothing_left");
		message.button = string.Empty;
		

		_fionaMessages.Add(message);
	}

	private void AddOtherLandMessage()
	{
		// Walks the lands from the highest unlocked one down to 1, skipping the current land. It
		// adds one hint for the first land that has a scene for which isSceneLocked returns true.
		// Example: UnlockedLands 3 and CurrentLand 3 check land 2 and then land 1; land 0 is never
		// checked.
		int land = Storage.UnlockedLands;
		while(land > 0)
		{
			if(land != Storage.CurrentLand && land <= Storage.UnlockedLands)
			{
				for (int scene = 0; scene < Storage.sceneCount; scene++) 
				{
					if(Storage.isSceneLocked(scene, land) == true)
					{
						FionaMessage message = new FionaMessage();
						message.message = Translations.translate("fiona_play_other_land");
						message.action = () => 
						{
							MapController.Inst.LandNameController.autoSwapLand(land);
						};
						message.button = Translations.translate("fiona_show_button");

						_fionaMessages.Add(message);
						// Returning right after adding keeps this to one hint and leaves land
						// unchanged, so the lambda swaps to the land that was found.
						return;
					}
				}
			}
			land -= 1;
		}
	}

	private void AddRunesAndGemsFromCollections()
	{
		
		for (int i = 0; i < ItemsAndCollections.collections.Count; i++) 
		{
			Collection col = ItemsAndCollections.collections[i];

			// Only incomplete collections whose items all lie in unlocked portals qualify.
			if(Storage.IsCollectionComplete(col.name) == false && ItemsAndCollections.areAllItemsInUnlockedPortals(col))
			{
				// The hint points at an item still missing from the collection and previews that
				// item, not the collection's reward.
				if(col.reward == RewardParser.RuneReward)
				{					
					FionaMessage rune_message = new FionaMessage();
					rune_message.message = Translations.translate("fiona_play_portal_for_collection");
					CollectionItem item = ItemsAndCollections.getItemStillInCollection (col);
					rune_message.action = () => 
					{
						CollectionScreen.Inst.locateItem(item.id, true);
					};
					rune_message.reward = RewardParser.makeItemReward(item.id);
					rune_message.button = Translations.translate("fiona_show_button");
					_fionaMessages.Add(rune_message);
				}

				// Only the current land's gem counts, built as "item:gem_" plus the land number,
				// e.g. "item:gem_2".
				if(col.reward == "item:gem_" + Storage.CurrentLand)
				{
					FionaMessage gem_message = new FionaMessage();
					gem_message.message = Translations.translate("fiona_play_portal_for_collection_gem");
					CollectionItem item = ItemsAndCollections.getItemStillInCollection (col);
					gem_message.action = () => 
					{
						CollectionScreen.Inst.locateItem(item.id, true);
					};
					gem_message.reward = RewardParser.makeItemReward(item.id);
					gem_message.button = Translations.translate("fiona_show_button");
					_fionaMessages.Add(gem_message);
				}
			}
			
		}
	}

	private void AddMissionMessages()
	{
		// foreach gives each iteration its own _mission, so each lambda shows its own mission.
		foreach(Mission _mission in Missions.getLandMissions(-1))
		{
			if(_mission.ShouldShowOnMap)
			{ 
				MissionStep step = _mission.nextNeededItem;
				// A mission still at step 0 gets a new-mission hint. Otherwise the hint depends on
				// where the next needed item is: already held, or in an unlocked portal. If it is
				// neither, nothing is added.
				if(_mission.CurrentStep == 0)
				{
					FionaMessage mission_message = new FionaMessage();
					mission_message.message = Translations.translate("fiona_new_mission");
					mission_message.action = () => 
					{
						MissionQueueController.Inst.Highlight(_mission);
						MissionPopup.Inst.show(_mission);
					};
					mission_message.button = Translations.translate("fiona_show_button");
					_fionaMessages.Add(mission_message);
				}
				else if(step != null)
				{
					string item_id = step.item_id;
					int portal_id = -1;
					
					if (Storage.HasInventoryItem(item_id, true))
					{
						FionaMessage mission_message = new FionaMessage();
						mission_message.message = Translations.translate("fiona_got_mission_item", new string[]{step.character.ToUpper(), ItemsAndCollections.getItem(item_id).name});
						mission_message.action = () => 
						{
							MissionQueueController.Inst.Highlight(_mission); 
							MissionPopup.Inst.show(_mission);
						};
						mission_message.button = Translations.translate("fiona_show_button");
						_fionaMessages.Add(mission_message);
					}
					else if (Storage.isRewardInUnlockedPortal(RewardParser.makeItemReward(item_id), out portal_id))
					{
						FionaMessage mission_message = new FionaMessage();
						mission_message.message = Translations.translate("fiona_find_mission_item", new string[]{ItemsAndCollections.getItem(item_id).name, step.character.ToUpper()});
						mission_message.action = () => 
						{
							CollectionScreen.Inst.locateItem(item_id, true);
						};
						mission_message.button = Translations.translate("fiona_show_button");
						mission_message.reward = RewardParser.makeItemReward(item_id);
						_fionaMessages.Add(mission_message);
					}
				}
			}
		}
	}

	private void AddRunesAndGemsFromPortals()
	{
		for(int scene = 0; scene < Storage.sceneCount; scene++) 
		{
			if(Storage.isSceneLocked(scene, -1) == false)
			{
				if(Storage.isRewardInPortal(scene, RewardParser.RuneReward) == true)
				{
					FionaMessage rune_message = new FionaMessage();
					rune_message.message = Translations.translate("fiona_play_portal_for_rune");
					// The copy matters because lambdas capture the for variable itself, which
					// would read sceneCount by the time the hint is used.
					int index = scene;
					rune_message.action = () =>
					{
						MapController.Inst.HighLightPortal(index);
						SceneController.Inst.onLevelStart(index, 1.0f, "item:rune_stone");		
					};

					rune_message.button = Translations.translate("fiona_show_button");
					_fionaMessages.Add(rune_message);
				}

				if(Storage.portalHasGem(scene) == true)
				{
					FionaMessage gem_message = new FionaMessage();
					gem_message.message = Translations.translate("fiona_play_portal_for_gem");
					int index = scene;
					gem_message.action = () =>
					{
						MapController.Inst.HighLightPortal(index);
						SceneController.Inst.onLevelStart(index, 1.0f, "item:gem_" + Storage.CurrentLand);
					};
					gem_message.button = Translations.translate("fiona_show_button");
					_fionaMessages.Add(gem_message);
				}
			}
		}
	}

	private void AddItemsFromPortals()
	{
		for(int scene = 0; scene < Storage.sceneCount; scene++) 
		{
			if(Storage.isSceneLocked(scene, -1) == false)
			{
				// Every reward in every unlocked portal becomes its own hint. This tier can
				// therefore add many entries and weight the random pick toward portals with many
				// rewards.
				List<string> rewards = Storage.getPortalRewards(scene);
				foreach(string reward in rewards)
				{
					FionaMessage message = new FionaMessage();
					message.message = Translations.translate("fiona_play_portal_for_item");
					int index = scene;
					message.reward = reward;
					message.action = () =>
					{
						MapController.Inst.HighLightPortal(index);
						// reward comes from foreach, so each lambda keeps its own value, while the
						// scene needs the index copy.
						SceneController.Inst.onLevelStart(index, 1.0f, reward);
					};
					message.button = Translations.translate("fiona_show_button");
					_fionaMessages.Add(message);	
				}
			}
		}
	}

	private void onNext()
	{
		// Closing first marks this panel closed before the action opens the shop, a mission popup
		// or a level start.
		onClose();
		if(_callback != null)
		{
			_callback();
		}
	}

    private void onClose()
    {
		SoundController.playSound("click");
		GlobalUICanvas.Inst.PanelIsClosed("FionaPopup");

		popupEffect.disable();
		text.text = string.Empty;
    }

   
}

/// <summary>
/// Plain data for one hint. The strings default to empty because the popup compares button and
/// reward with string.Empty to decide whether to show the next button and the reward preview.
/// action stays null when unset, and onNext checks for that.
/// </summary>
public class FionaMessage
{
	public Action action;	
	public string message = string.Empty;
	internal string button = string.Empty;
	internal string reward = string.Empty;
}
