/*
 * Keeps the player's saved game state in static fields and mirrors each change to PlayerPrefs, so
 * the fields and the saved keys stay in step. The static constructor runs ForceInit, which reads
 * every key and fills in defaults. It also catches up on energy earned while the game was closed,
 * starts a repeating timer that adds energy, and migrates data saved by an older version. Per-land
 * data is stored as one list per land: scene plays in a single flattened array, and one
 * PortalInventory per set for the rewards in each portal. Energy changes reschedule a local
 * "energy full" notification.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using VoxelBusters.NativePlugins;
using System;

/// <summary>
/// Nothing here needs an explicit init call, because the static constructor loads all state on
/// first access; ClearAll wipes PlayerPrefs and loads again.
/// </summary>
public static class Storage{
	/// <summary>
	/// Compared with the saved "version" key in checkVersion to decide whether to migrate portal
	/// rewards or wipe everything.
	/// </summary>
	public const int version = 6;
	public const int sceneCount = 20;
	/// <summary>
	/// Number of sets from SetCounter; ForceInit creates one PortalInventory per set.
	/// </summary>
	public static int setCount;
	/// <summary>
	/// Counts how many sets already had a saved "portalrewards" key when ForceInit ran.
	/// </summary>
	public static int oldSetCount;
	private static int _energyCostPerPlay = 20;
	private static int _halfEnergyForFirstPlays = 10;
	private static int _noInterstitialsFirstPlays = 6;
	private static int _minutesBetweenAds = 3;
	/// <summary>
	/// Highest unlocked scene index per land, indexed by land; it loads empty and
	/// checkUnlockedScenesArray grows it, so a new land starts with scene 0 unlocked.
	/// </summary>
	private static int[] _unlockedScenes;
	/// <summary>
	/// Plays per scene for all lands, flattened as land * sceneCount + scene.
	/// </summary>
	private static int[] _scenePlays;

	private static int _coins;
	private static int _energy;
	private static int _maxEnergy;
	
	private static int _unlockedLands;
	private static int _currentLand;
	
	private static int _moneySpent = 0;

	private static int _scenesStarted = 0;

	private static List<string> _playerInventory;
	private static List<PortalInventory> _portalRewards;
	private static List<string> _completedCollections;
	private static List<string> _tutorialsShown = new List<string>();
	private static List<string> _missionProgress = new List<string>();

	private static bool _isFreshPlayerPrefs = false;
	private static bool _isCheat = false;

	private static int _previousPrefsVersion;

	/// <summary>
	/// Plays needed for one, two and three stars on a portal.
	/// </summary>
	public static int[] StarPoints = new int[3]{10, 20, 30};

	private static bool _isInitDone = false;

	/// <summary>
	/// Holds the repeating energy tween so a second ForceInit (from ClearAll) does not start a
	/// second loop.
	/// </summary>
	private static Tween _updateEnergyCall = null;
	public const int ENERGY_REFRESH_INTERVAL = 5; // In seconds
	public const int SECONDS_PER_UPDATE = 60;
	public const int NORMAL_ENERGY_PER_UPDATE = 1;
	public const int POTION_ENERGY_PER_UPDATE = 9;
	public const int POTION_SLOTS = 3;
	/// <summary>
	/// Starts at load time, so canPlayInterstitial also waits _minutesBetweenAds after startup
	/// before the first ad.
	/// </summary>
	internal static DateTime lastTimeAdSeen = DateTime.Now;
	/// <summary>
	/// Time that energy was last granted; only whole minutes after it count toward new energy.
	/// </summary>
	private static DateTime _lastEnergyUpdate;
	public static Action EnergyUpdateCallback;
	private static bool _notificationsEnabled = true;
	/// <summary>
	/// Id of the scheduled energy notification; empty means none is pending to cancel.
	/// </summary>
	private static string _energyNotification = string.Empty;

	private static bool _hasUnlimitedEnergy = false;
	private static bool _hasNoAds = false;
	
	public static List<Potion> ActivePotions = new List<Potion>();

	static Storage()
	{
		ForceInit();
	}

	public static void TryInit()
	{
		if(!_isInitDone)
		{
			ForceInit();
		}
	}

	public static void ForceInit(){

		_notificationsEnabled = PlayerPrefsX.GetBool("notificationsEnabled", true);

		// Set before loading, so a TryInit call made during loading does not start a second load.
		_isInitDone = true;
		setCount = SetCounter.getSetCount();
		_previousPrefsVersion = PlayerPrefs.GetInt("version", -1);

		_moneySpent = PlayerPrefs.GetInt("spent", 0);

		// Defaults to sceneCount zeros, which covers land 0.
		_scenePlays = PlayerPrefsX.GetIntArray("scenePlays", 0, sceneCount);
		_unlockedScenes = PlayerPrefsX.GetIntArray("unlockedScenes", 0, 0);
		_coins = PlayerPrefs.GetInt("coins", 0);
		_scenesStarted = PlayerPrefs.GetInt("scenesStarted", 0);
		_maxEnergy = PlayerPrefs.GetInt("maxEnergy", 100);
		// Reads maxEnergy first because a player with no saved energy starts full.
		_energy = PlayerPrefs.GetInt("energy", _maxEnergy);
		_hasUnlimitedEnergy = PlayerPrefsX.GetBool("hasUnlimitedEnergy", false);
		_hasNoAds = PlayerPrefsX.GetBool("hasNoAds", false);

		// CoinGlobe stuff
		_CoinGlobeStartTime = PlayerPrefsX.GetDate("coinGlobeStart", System.DateTime.Now);
		// GetDate already fell back to now, but the key is still missing, so StartCoinTime saves
		// that start time.
		if(!PlayerPrefs.HasKey("coinGlobeStart"))
		{
			StartCoinTime();
		}

		// The timestamp is stored as the string form of DateTime.ToBinary; with no saved value,
		// offline time before this launch earns no energy.
		if(PlayerPrefs.GetString("lastEnergyUpdate") == string.Empty)
		{
			_lastEnergyUpdate = DateTime.Now;
		}
		else
		{
			_lastEnergyUpdate = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("lastEnergyUpdate")));
		}
		// Goes through the property, so loading also swaps the music clip for the saved land.
		CurrentLand = PlayerPrefs.GetInt("currentLand", 0);
		_unlockedLands = PlayerPrefs.GetInt("unlockedLands", 0);
		_tutorialsShown = new List<string>(PlayerPrefsX.GetStringArray("tutorialsshown", string.Empty));
		_missionProgress = new List<string>(PlayerPrefsX.GetStringArray("missionprogress", string.Empty));
		_playerInventory = new List<string>(PlayerPrefsX.GetStringArray("playerinventory", string.Empty));

		_completedCollections = new List<string>(PlayerPrefsX.GetStringArray("completedCollections", string.Empty));

		string[] active_potions = PlayerPrefsX.GetStringArray("activepotions", string.Empty);
		string active_potion;
		ActivePotions.Clear();
		for(int p = 0; p < active_potions.Length; ++p)
		{
			active_potion = active_potions[p];
			ActivePotions.Add(Potion.CreateFromStorageString(active_potion));
		}

		oldSetCount = 0;
		_portalRewards = new List<PortalInventory>();
		// Each set gets an inventory filled from its saved string; sets with no key get an empty
		// string.
		for(int s = 0; s < setCount; ++s)
		{
			_portalRewards.Add(new PortalInventory());
			string s_key = "portalrewards" + s;
			if(PlayerPrefs.HasKey(s_key)){
				oldSetCount++;
			}
			string reward_string = PlayerPrefs.GetString(s_key, string.Empty);
			_portalRewards[s].Data = reward_string;
		}

		DailyQuestDayOfYear = PlayerPrefs.GetInt("dailyquestdate", DateTime.Now.DayOfYear);
		DailyQuestProgress = PlayerPrefs.GetInt("dailyquestprogress", 0);
		// Writes the date back, so the first launch records today as the daily quest day.
		PlayerPrefs.SetInt("dailyquestdate", DailyQuestDayOfYear);

		// Runs once now to grant energy for time spent offline, before the timer takes over.
		updateEnergy();
		if(_updateEnergyCall == null)
		{
			// Calls updateEnergy every ENERGY_REFRESH_INTERVAL seconds with endless loops; passing
			// false makes the delay follow Time.timeScale.
			_updateEnergyCall = DOVirtual.DelayedCall(ENERGY_REFRESH_INTERVAL, delegate(){ updateEnergy(); }, false).SetLoops(-1);
		}

		_isFreshPlayerPrefs = PlayerPrefsX.GetBool("isFresh", true);
		_isCheat = PlayerPrefsX.GetBool("isCheat", false);

		// Must run before "version" is overwritten, because it compares the version stored by the
		// previous run.
		checkVersion();
		PlayerPrefs.SetInt("version", version);

		Track.InitDone();
	}

	/// <summary>
	/// Turning unlimited energy on also fills energy at once; turning it off leaves the current
	/// energy as it is.
	/// </summary>
	public static bool HasUnlimitedEnergy
	{
		set{
			_hasUnlimitedEnergy = value;
			if(_hasUnlimitedEnergy)
			{
				Energy = MaxEnergy;
			}
			PlayerPrefsX.SetBool("hasUnlimitedEnergy", value);
		}
		get{
			return _hasUnlimitedEnergy;
		}
	}
	public static bool HasNoAds
	{
		set{
			_hasNoAds = value;
			PlayerPrefsX.SetBool("hasNoAds", value);
		}
		get{
			return _hasNoAds;
		}
	}


	/// <summary>
	/// Grants one energy per whole minute since _lastEnergyUpdate, plus potion energy, then resets
	/// the timestamp to now. Example: 150 s elapsed gives 2, and the remaining 30 s are not carried
	/// over because the timestamp moves to now.
	/// </summary>
	private static void updateEnergy()
	{
		if(IsEnergyFull)
		{
			_lastEnergyUpdate = DateTime.Now; // time spent with full energy refills nothing
			return;
		}

		// Checked after the full test, so unlimited energy only acts once energy has dropped below
		// max.
		if(_hasUnlimitedEnergy)
		{
			Energy = _maxEnergy;
			return;
		}

		int energyToAdd = 0;
		DateTime now = DateTime.Now;
		TimeSpan ts = now.Subtract(_lastEnergyUpdate);
		if(ts.TotalSeconds >= SECONDS_PER_UPDATE)
		{
			energyToAdd = (int)(ts.TotalSeconds / SECONDS_PER_UPDATE);

			// Walks backwards so that removing an expired potion does not skip the next one.
			for(int p = ActivePotions.Count - 1; p >= 0; --p)
			{
				Potion potion = ActivePotions[p];
				if(potion.hasExpired()) {
					// An expired potion is removed but still counted in this pass for the time
					// between the last update and its expiry.
					removeActivePotion(potion);
				}
				// An energy potion adds 9 per minute, counted up to its expiry or now, whichever
				// is earlier. Example: 3 minutes elapsed with a potion active the whole time gives
				// 3 + 27 = 30.
				if(potion.type == PotionType.energy && potion.expirationDate > _lastEnergyUpdate)
				{
					DateTime potion_time_to_use = DateTime.Now;
					if(potion_time_to_use > potion.expirationDate) potion_time_to_use = potion.expirationDate;
					TimeSpan ts2 = potion_time_to_use.Subtract(_lastEnergyUpdate);
					energyToAdd += POTION_ENERGY_PER_UPDATE * (int)(ts2.TotalSeconds / SECONDS_PER_UPDATE);
				}
			}
		}
		else
			return;

		// The Energy setter clamps to 0..max, saves, and reschedules the notification.
		Energy += energyToAdd;
		_lastEnergyUpdate = DateTime.Now;
		// Saved in ToBinary form to match how ForceInit parses it.
		PlayerPrefs.SetString("lastEnergyUpdate", _lastEnergyUpdate.ToBinary().ToString());

		if(EnergyUpdateCallback != null)
			EnergyUpdateCallback();
	}

	/// <summary>
	/// The first _halfEnergyForFirstPlays started scenes cost half: 10 instead of 20.
	/// </summary>
	public static int EnergyPerPlay
	{
		get{
			if(ScenesStarted < _halfEnergyForFirstPlays)
			{
				return _energyCostPerPlay / 2;
			}

			return _energyCostPerPlay;
		}
	}

	public static bool hasPotionOfType(PotionType a_type)
	{
		return ActivePotions.Exists(delegate(Potion p) {
			return p.type == a_type && !p.hasExpired();
		});
	}

	/// <summary>
	/// Prunes expired potions, saving only if any were removed. It then refuses a potion when all
	/// POTION_SLOTS are full or when an unexpired potion of the same type is active.
	/// </summary>
	public static bool canAddPotion(string a_potion)
	{
		bool expire_found = false;
		for(int c = ActivePotions.Count - 1; c >= 0; --c)
		{
			if(ActivePotions[c].hasExpired())
			{
				ActivePotions.RemoveAt(c);
				expire_found = true;
			}
		}
		if(expire_found) saveActivePotions();

		// At maximum potion size
		if(ActivePotions.Count >= POTION_SLOTS) return false;

		// Already has the type of potion
		if(hasPotionOfType(Potion.GetPotionTypeFromID(a_potion))) return false;

		return true;
	}

	public static void removeActivePotion(Potion a_potion)
	{
		ActivePotions.Remove(a_potion);
		saveActivePotions();
	}

	public static Potion getActivePotion(int a_index)
	{
		// Returns null for an index past the end; a negative index is not guarded.
		if(a_index >= ActivePotions.Count) return null;
		return ActivePotions[a_index];
	}

	/// <summary>
	/// Performs no slot or type check itself; callers use canAddPotion first.
	/// </summary>
	public static Potion addActivePotion(Potion a_potion)
	{
		ActivePotions.Add(a_potion);
		saveActivePotions();
		return a_potion;
	}

	private static void saveActivePotions()
	{
		string[] potion_strings = new string[ActivePotions.Count];
		for(int p = 0; p < ActivePotions.Count; ++p)
		{
			potion_strings[p] = ActivePotions[p].getStorageString();
		}

		PlayerPrefsX.SetStringArray("activepotions", potion_strings);
	}

	/// <summary>
	/// -1 means no earlier save existed, so a fresh install skips migration. Saves from version 0
	/// or 1 are wiped. Later older saves have old filler rewards stripped from every portal of
	/// every set, and each portal that still holds rewards is topped off again.
	/// </summary>
	private static void checkVersion()
	{
		if(_previousPrefsVersion >= version || _previousPrefsVersion == -1){
			return;
		}

		if(_previousPrefsVersion == 0 || _previousPrefsVersion == 1){
			ClearAll();
		}
		else if (_previousPrefsVersion < version){
			for(int l = 0; l < setCount; ++l)
			{
				for(int p = 0; p < sceneCount; ++p)
				{
					// remove lost rings
					removeOLDFillerRewardsFromPortal(p, l);
					if(!IsPortalEmpty(p, l))
					{
						addPortalFillerItems(p, l);
					}
				}
			}

			_previousPrefsVersion = version;
		}
	}

	/// <summary>
	/// Saves, then deletes all keys, then reloads. The nested ForceInit sees version -1, so
	/// checkVersion returns at once and no loop follows.
	/// </summary>
	public static void ClearAll()
	{
		PlayerPrefs.Save();
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();

		ItemsAndCollections.land_id = -1;
		ForceInit();
	}

	public static bool IsFreshPlayerPrefs
	{
		set{
			_isFreshPlayerPrefs = value;
			PlayerPrefsX.SetBool("isFresh", _isFreshPlayerPrefs);
		}
		get
		{
			return _isFreshPlayerPrefs;
		}
	}

	/// <summary>
	/// Interstitials are blocked for no-ads buyers, during the first _noInterstitialsFirstPlays
	/// started scenes, and until _minutesBetweenAds have passed since lastTimeAdSeen.
	/// </summary>
	public static bool canPlayInterstitial
	{
		get {
			if(_hasNoAds){
				return false;
			}

			if(ScenesStarted < _noInterstitialsFirstPlays){
				return false;
			}

			if(DateTime.Compare(DateTime.Now, lastTimeAdSeen.AddMinutes(_minutesBetweenAds)) < 0)
			{
				return false;
			}

			return true;
		}
	}


	public static bool IsCheat
	{
		set{
			_isCheat = value;
			PlayerPrefsX.SetBool("isCheat", _isCheat);
		}
		get{
			return _isCheat;
		}
	}

	/// <summary>
	/// A scene is locked when its index is above the land's highest unlocked index; -1 means the
	/// current land.
	/// </summary>
	public static bool isSceneLocked(int a_index, int a_land = -1){
		if(a_land == -1){
			a_land = _currentLand;
		}
		checkUnlockedScenesArray(a_land);
		return a_index > _unlockedScenes[a_land];
	}

	public static int StarsForLand(int a_land = -1)
	{
		if(a_land == -1){
			a_land = _currentLand;
		}

		int result = 0;
		for(int p = 0; p < sceneCount; ++p)
		{
			result += getStarsForPortal(p, a_land);
		}

		return result;
	}

	/// <summary>
	/// Sums stars over lands 0 to UnlockedLands inclusive; lands with no recorded plays add 0.
	/// </summary>
	public static int TotalStars
	{
		get{
			int result = 0;
			for(int l = 0; l <= UnlockedLands; ++l)
			{
				for(int p = 0; p < sceneCount; ++p)
				{
					result += getStarsForPortal(p, l);
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Example: 25 plays passes 10 and 20 but not 30, giving 2 stars.
	/// </summary>
	public static int getStarsForPortal(int a_index, int a_land = -1)
	{
		if(a_land == -1) a_land = _currentLand;

		int plays = getScenePlays(a_index, a_land);
		int starResult = 0;
		if(plays >= StarPoints[0]) starResult = 1;
		if(plays >= StarPoints[1]) starResult = 2;
		if(plays >= StarPoints[2]) starResult = 3;

		return starResult;
	}

	/// <summary>
	/// Only raises the unlock mark: it returns false for an index above 19 or one already unlocked,
	/// otherwise saves and sends two tracking events.
	/// </summary>
	public static bool unlockScene(int a_index, int a_land = -1){

		if(a_land == -1){
			a_land = _currentLand;
		}
		
		checkUnlockedScenesArray(a_land);

		if(a_index > (Storage.sceneCount - 1)) return false;
		if(_unlockedScenes[a_land] >= a_index){
			return false;
		}

		_unlockedScenes[a_land] = a_index;
		PlayerPrefsX.SetIntArray("unlockedScenes", _unlockedScenes);
		
		string var_name = "unlock_portal"; Dictionary<string, object> var_params = new Dictionary<string, object>();
		var_params.Add("portal", "" + a_land + "-" + Storage.getHighestUnlockedScene(a_land));
		var_params.Add("plays_since", Storage.ScenesStarted);
		Track.Event(var_name, var_params);
		
		var_name = "currency_on_portal_unlock"; var_params = new Dictionary<string, object>();
		var_params.Add("portal", "" + a_land + "-" + Storage.getHighestUnlockedScene(a_land));
		// Coins are rounded down to hundreds for tracking, e.g. 1234 becomes 1200.
		var_params.Add("coins", (System.Math.Floor(Storage.Coins / 100f)) * 100);
		Track.Event(var_name, var_params);

		return true;
	}
	
	internal static bool areAllPortalsUnlocked(int a_land = -1){
		return getHighestUnlockedScene(a_land) == (Storage.sceneCount - 1);
	}
	
	internal static int getHighestUnlockedScene(int a_land =- 1){
		
		if(a_land == -1){
			a_land = _currentLand;
		}
		// A land past the array reads as 0 without growing the array.
		if(_unlockedScenes.Length <= a_land)
		{
			return 0;
		}
		
		return _unlockedScenes[a_land];
	}

	/// <summary>
	/// Adds highest unlocked index + 1 for each land from 0 up to both UnlockedLands and setCount -
	/// 1.
	/// </summary>
	internal static int getUnlockedSceneCount()
	{
		int result = 0;
		for(int l = 0; l < setCount; ++l)
		{
			if(l <= UnlockedLands)
			{
				result += getHighestUnlockedScene(l) + 1;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Grows the array with zeros so a new land starts with scene 0 unlocked, and saves the new
	/// length.
	/// </summary>
	private static void checkUnlockedScenesArray(int a_land)
	{
		if(_unlockedScenes.Length < a_land + 1)
		{
			System.Array.Resize(ref _unlockedScenes, a_land + 1);
			PlayerPrefsX.SetIntArray("unlockedScenes", _unlockedScenes);
		}
	}

	/// <summary>
	/// Example: land 2, scene 5 maps to slot 45; the array grows to (land + 1) * 20 when needed.
	/// </summary>
	public static void addScenePlay(int a_index, int a_land = -1)
	{
		if(a_land == -1) a_land = _currentLand;

		a_index += a_land * sceneCount;
		
		if(a_index >= _scenePlays.Length)
		{
			System.Array.Resize(ref _scenePlays, (a_land+1) * sceneCount);
		}
		
		_scenePlays[a_index] += 1;
		PlayerPrefsX.SetIntArray("scenePlays", _scenePlays);
	}
	
	/// <summary>
	/// Slots past the array count as 0 plays, so land data that is never written needs no resize.
	/// </summary>
	public static int getScenePlays(int a_index, int a_land = -1)
	{
		if(a_land == -1) a_land = _currentLand;

		a_index += a_land * sceneCount;
		
		if(a_index >= _scenePlays.Length)
			return 0;
		
		return _scenePlays[a_index];
	}


	public static int ScenesStarted
	{
		get 
		{
			return _scenesStarted;
		}
		set 
		{
			_scenesStarted = value;
			PlayerPrefs.SetInt("scenesStarted", _scenesStarted);
		}
	}

	public static int Coins	{
		get 
		{
			// A negative stored value is corrected through the setter, which clamps it and saves.
			if(_coins < 0)
			{
				Coins = 0; // Coins value setter checks for negative values
			}
			return _coins;
		}
		set 
		{
			_coins = value;
			if(_coins < 0)
			{
				_coins = 0;
			}
			PlayerPrefs.SetInt("coins", _coins);
		}
	}

	public static int MoneySpent{
		get{
			return _moneySpent;
		}
		set{
			_moneySpent = value;
			PlayerPrefs.SetInt("spent", _moneySpent);
		}
	}
	
	public static int Energy 
	{
		get{
			return _energy; 
		}
		set{
			// Clamps to the range 0..max before saving, so overflow past max is dropped.
			_energy = Mathf.Min(_maxEnergy, Mathf.Max(0, value));
			PlayerPrefs.SetInt("energy", _energy);
			setEnergyNotification();
		}
	}
	
	public static int MaxEnergy 
	{
		get{
			return _maxEnergy;
		}
	}
	
	public static bool IsEnergyFull
	{
		get{
			return _energy >= _maxEnergy;
		}
	}

	public static int CurrentLand{
		get{
			return _currentLand;
		}
		// Loads the land's music synchronously from streaming assets on every set, including the
		// one made during ForceInit.
		set{
			_currentLand = value;
			SoundController.UpdateSoundAudioClip("music", StreamingAssetLoader.Inst().LoadAudio_Sync("land"+_currentLand+"/music", false));
			PlayerPrefs.SetInt("currentLand", _currentLand);
		}
	}
	
	public static int UnlockedLands{
		get{
			return _unlockedLands;
		}
	}

	/// <summary>
	/// Only raises the count; a lower land number is ignored.
	/// </summary>
	public static void UnlockLand(int a_land)
	{
		if(a_land > _unlockedLands)
		{
			_unlockedLands = a_land;
			PlayerPrefs.SetInt("unlockedLands", _unlockedLands);
		}
	}
	
	public static void Log(string a_log)
	{
		Debug.Log(a_log);
	}

	/// <summary>
	/// Tries up to 50 random unlocked portals of the land (0 to the highest unlocked index) without
	/// forcing. If none accepts the item, it force-adds it to portal 0.
	/// </summary>
	public static void addLostItemToRandomPortal(string item, int a_land = -1)
	{
		if(a_land == -1){
			a_land = _currentLand;
		}
		
		checkUnlockedScenesArray(a_land);

        for (int a = 0; a < 50; a++) {
            var i_index = UnityEngine.Random.Range(0, _unlockedScenes[a_land] + 1);
            if (addPortalItem(item, i_index, false, a_land)) {
                Log(item + ": " + i_index);
                return;
            }
        }
        Log(item + ": " + 0);
        addPortalItem(item, 0, true, a_land);
	}

	/// <summary>
	/// The inventory is a list, so duplicates are kept and counted; the "_mission" suffix keeps
	/// mission copies apart from normal ones.
	/// </summary>
	internal static void AddInventoryItem(string a_id, bool a_isMissionItem = false)
	{
		if(a_isMissionItem) a_id += "_mission";
		_playerInventory.Add(a_id);
		saveInventory();
	}
	
	internal static bool HasInventoryItem(string a_id, bool a_isMissionItem = false)
	{
		if(a_isMissionItem)
			a_id += "_mission";

		return _playerInventory.Contains(a_id);
	}

	/// <summary>
	/// Takes the lowest-numbered gem from gem_0 to gem_9, removes one copy, and returns its number,
	/// or -1 if none is held.
	/// </summary>
	internal static int getGemFromInventory()
	{
		for(int g = 0; g < 10; g++){
			string gem_id = "item:gem_"+g;
			if(HasInventoryItem(gem_id)){
				RemoveInventoryItem(gem_id);
				return g;
			}
		}
		return -1;
	}
	
	internal static int CountInventoryItem(string a_id, bool a_isMissionItem = false)
	{
		if(a_isMissionItem) a_id += "_mission";
		return _playerInventory.FindAll(delegate(string item){ return item == a_id; }).Count;
	}
	
	internal static bool RemoveInventoryItem(string a_id, bool a_isMissionItem = false)
	{
		if(a_isMissionItem) a_id += "_mission";
		
		// a_id already carries any suffix, so HasInventoryItem is called without the flag to avoid
		// adding it twice.
		if(!HasInventoryItem(a_id))
			return false;
		
		// Removes only the first matching copy.
		_playerInventory.Remove(a_id);
		saveInventory();
		return true;
	}
	
	private static void saveInventory()
	{
		PlayerPrefsX.SetStringArray("playerinventory", _playerInventory.ToArray());
	}

	/// <summary>
	/// Saves even when the collection was already recorded.
	/// </summary>
	public static void CompleteCollection(string a_collection_name){
		if(!_completedCollections.Contains(a_collection_name)){
			_completedCollections.Add(a_collection_name);
		}

		PlayerPrefsX.SetStringArray("completedCollections", _completedCollections.ToArray());
	}
	
	public static bool IsCollectionComplete(string a_collection_name){
		return _completedCollections.Contains(a_collection_name);
	}

	internal static bool isRewardInPortal(int a_portalIndex, string a_reward){
		List<string> rewards = getPortalRewards(a_portalIndex);
		foreach(string reward in rewards){
			if(reward == a_reward){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Picks uniformly among unlocked portals whose reward lists are non-empty, using the current
	/// land's defaults for the lock and reward lookups; returns -1 if there are none.
	/// </summary>
	internal static int getRandomPortalWithItems(int a_portalIndex, int a_land = -1)
	{
		if(a_land == -1) a_land = _currentLand;

		List<int> portals_with_rewards = new List<int>();
		for(int p = 0; p < sceneCount; ++p)
		{
			if(isSceneLocked(p) == false)
			{
				List<string> rewards = getPortalRewards(p);
				if(rewards.Count > 0)
				{
					portals_with_rewards.Add(p);
				}
			}
		}

		if(portals_with_rewards.Count == 0) return -1;
		return portals_with_rewards[UnityEngine.Random.Range(0, portals_with_rewards.Count)];
	}

	internal static bool isRewardInUnlockedPortal(string a_reward, out int a_portalIndex){
		for(int n = 0; n < sceneCount; n++){
			if(!isSceneLocked(n)){
				List<string> rewards = getPortalRewards(n);
				foreach(string reward in rewards){
					if(reward == a_reward){
						a_portalIndex = n;
						return true;
					}
				}
			}
		}
		a_portalIndex = -1;
		return false;
	}

	internal static bool portalHasGem(int a_portalIndex)
	{
		List<string> rewards = getPortalRewards(a_portalIndex);
		foreach(string reward in rewards)
		{
			// Only the gem whose number equals the current land counts.
			if(reward == "item:gem_" + CurrentLand)
			{
				return true;
			}	
		}
		return false;
	}

	internal static List<string> getPortalRewards(int a_portalIndex, int a_land = -1, bool a_addConsolationReward = false){

		if(a_land == -1){
			a_land = _currentLand;
		}

		List<string> result = _portalRewards[a_land].getPortalRewards(a_portalIndex);
		// Pads the list with coin rewards of 5, 10, 15 and so on until it holds 6 entries, or 8
		// when CurrentLand is above 1. Example: 4 rewards on land 0 gain 5 and 10 coins.
		if(a_addConsolationReward){
			int consolation_coins = 5;
			int consolation_max = 6;
			if(CurrentLand > 1) consolation_max = 8;
			while(result.Count < consolation_max){
				result.Add(RewardParser.makeCoinReward(consolation_coins));
				consolation_coins += 5;
			}
		}
		return result;
	}
	
	internal static void removeRewardFromPortal(string a_item, int a_portalIndex, int a_land = -1){

		if(a_land == -1){
			a_land = _currentLand;
		}

		_portalRewards[a_land].removePortalReward(a_item, a_portalIndex);
		savePortalRewards(a_land);
	}

	internal static void removeRewardFromAllPortals(string a_item, int a_land = -1){
		if(a_land == -1){
			a_land = _currentLand;
		}

		_portalRewards[a_land].removePortalReward(a_item, -1);
		savePortalRewards(a_land);
	}

	internal static bool addPortalItem(string a_item, int a_portalIndex, bool a_force_add, int a_land = -1){

		if(a_land == -1){
			a_land = _currentLand;
		}

		a_item = RewardParser.makeItemReward(a_item);
		if(_portalRewards[a_land].addPortalReward(a_item, a_portalIndex, a_force_add)){
			savePortalRewards(a_land);
			return true;
		}else{
			return false;
		}
	}
	
	internal static void addPortalReward(string a_reward, int a_portalIndex, bool a_force_add, int a_land = -1){

		if(a_land == -1){
			a_land = _currentLand;
		}

		_portalRewards[a_land].addPortalReward(a_reward, a_portalIndex, a_force_add);
		savePortalRewards(a_land);
	}
	
	// dirty way to remove the filler rewards above level 20 to match the new 20 level system per set of levels
	internal static void removeOLDFillerRewardsFromPortal(int a_portalIndex, int a_land = -1){

		if(a_land == -1){
			a_land = _currentLand;
		}

		List<string> v_previousRewards = _portalRewards[a_land].getPortalRewards(a_portalIndex);
		
		List<string> v_toRemove = new List<string>();
		v_toRemove.Add(RewardParser.makeItemReward("ring_fire"));
		v_toRemove.Add(RewardParser.makeItemReward("ring_water"));
		v_toRemove.Add(RewardParser.makeItemReward("ring_wind"));
		v_toRemove.Add(RewardParser.makeItemReward("ring_earth"));
		v_toRemove.Add(RewardParser.makeItemReward("energy_50"));
		v_toRemove.Add(RewardParser.makeItemReward("potion_coins"));
		
		foreach(string prev in v_previousRewards){
			if(v_toRemove.IndexOf(prev) != -1 || prev.IndexOf("coins:") != -1){
				removeRewardFromPortal(prev, a_portalIndex, a_land);
			}
		}
	}
	
	internal static void addPortalFillerItems(int a_portal, int a_land = -1){

		if(a_land == -1){
			a_land = _currentLand;
		}

		_portalRewards[a_land].topOffPortalRewards(a_portal);
		savePortalRewards(a_land);
	}
	
	internal static bool IsPortalEmpty(int a_portal, int a_land = -1){

		if(a_land == -1){
			a_land = _currentLand;
		}

		return _portalRewards[a_land].IsEmpty(a_portal);
	}
	
	internal static int findRewardInPortals(string a_reward, int a_land = -1){

		if(a_land == -1){
			a_land = _currentLand;
		}

		return _portalRewards[a_land].findRewardInPortals(a_reward);
	}

    /// <summary>
    /// Each land's rewards are stored under "portalrewards" plus the land number, which is the key
    /// ForceInit reads per set.
    /// </summary>
    private static void savePortalRewards(int a_land)
    {
    	PlayerPrefs.SetString("portalrewards" + a_land, _portalRewards[a_land].Data);
    }
	
	internal static bool hasTutorialBeenShown(string a_tutorial)
	{
		return _tutorialsShown.Contains(a_tutorial);
	}
	
	/// <summary>
	/// Adds and saves only the first time a tutorial is shown.
	/// </summary>
	internal static void tutorialShown(string a_tutorial)
	{
		if(!hasTutorialBeenShown(a_tutorial))
		{
			_tutorialsShown.Add(a_tutorial);
			PlayerPrefsX.SetStringArray("tutorialsshown", _tutorialsShown.ToArray());
		}
	}

	internal static bool isMissionCompleted(string a_mission)
	{
		return _missionProgress.Contains(a_mission);
	}

	/// <summary>
	/// The daily mission has separate storage and resets to 0 when the saved day of year differs
	/// from today. Other missions are stored as "id-step" strings, e.g. "7-3"; an unknown id gives
	/// 0. A malformed entry makes int.Parse throw.
	/// </summary>
	internal static int GetMissionProgress(int a_id)
	{
		if(a_id == Mission.DAILY_MISSION_ID)
		{
			if(DailyQuestDayOfYear != DateTime.Now.DayOfYear)
			{
				DailyQuestDayOfYear = DateTime.Now.DayOfYear;
				DailyQuestProgress = 0;
				
				PlayerPrefs.SetInt("dailyquestdate", DailyQuestDayOfYear);
				PlayerPrefs.SetInt("dailyquestprogress", DailyQuestProgress);
			}
			return DailyQuestProgress;
		}
		
		for(int e = 0; e < _missionProgress.Count; e++)
		{
			string[] mission_id_progress = _missionProgress[e].Split('-');
			int id = int.Parse(mission_id_progress[0]);
			int progress = int.Parse(mission_id_progress[1]);
			if(id == a_id)
			{
				return progress;
			}
		}
		
		return 0;
	}

	/// <summary>
	/// Replaces the entry with the same id, or appends one; the daily mission writes only its own
	/// key.
	/// </summary>
	internal static void SetMissionProgress(int a_id, int a_step)
	{
		if(a_id == Mission.DAILY_MISSION_ID)
		{
			DailyQuestProgress = a_step;
			PlayerPrefs.SetInt("dailyquestprogress", DailyQuestProgress);
			return;
		}

		string mission_id_progress = a_id + "-" + a_step;

		// Check to see if the mission has already been started and update it
		for(int e = 0; e < _missionProgress.Count; e++)
		{
			string[] mission_id_progress_array = _missionProgress[e].Split('-');
			int id = int.Parse(mission_id_progress_array[0]);
			if(id == a_id)
			{
				_missionProgress[e] = mission_id_progress;
				PlayerPrefsX.SetStringArray("missionprogress", _missionProgress.ToArray());
				return;
			}
		}
		
		_missionProgress.Add(mission_id_progress);
		PlayerPrefsX.SetStringArray("missionprogress", _missionProgress.ToArray());
	}

	/// <summary>
	/// Cancels every scheduled notification, then reschedules the normal and long ones if
	/// notifications are on.
	/// </summary>
	internal static void EnableNotifications(bool a_isOn)
	{
		_notificationsEnabled = a_isOn;
		PlayerPrefsX.SetBool("notificationsEnabled", a_isOn);
		NotificationController.CancelAll();
		if(a_isOn){
			setTestNotification();
			setNormalNotification();
			setLongNotification();
		}
	}
	
	/// <summary>
	/// Replaces any pending energy notification with one timed for when energy reaches max; at full
	/// energy, the old one is only cancelled.
	/// </summary>
	internal static void setEnergyNotification()
	{
		if(!_notificationsEnabled) return;

		if(_energyNotification != string.Empty){
			NotificationController.Cancel(_energyNotification);
		}
		
		if(Energy < MaxEnergy){
			// Calculate the wait time for full energy
			
			int bufferSeconds = 120; // Buffer, in seconds
			int energyRemaining = MaxEnergy - Energy;

			// One minute per missing energy plus a 120 s buffer; example: 80 of 100 gives 20 * 60
			// + 120 = 1320 s.
			TimeSpan ts = TimeSpan.FromSeconds(energyRemaining * SECONDS_PER_UPDATE + bufferSeconds);
			foreach(Potion potion in ActivePotions) 
			{
				if(potion.type == PotionType.energy)
				{
					// Counts 10 energy per remaining potion minute, the normal 1 plus the potion's
					// 9.
					int energy_time_remaining = (int)(potion.TimeRemaining.TotalSeconds / 60) * 10;
					if(energy_time_remaining >= energyRemaining)
					{
						// A potion that outlasts the gap fills it at 6 s per energy (60 s / 10);
						// example: 20 missing gives 240 s.
						ts = TimeSpan.FromSeconds(energyRemaining * 6 + bufferSeconds);
					}
					else
					{
						int energy_before_expire = (int)(potion.TimeRemaining.TotalSeconds / 60) * 10;
						// Otherwise this is the potion's remaining time, plus normal-rate minutes
						// for the energy still missing after it ends.
						ts = TimeSpan.FromSeconds(potion.TimeRemaining.TotalSeconds);
						int extra_energy = energyRemaining - energy_before_expire;
						ts = ts + TimeSpan.FromSeconds(extra_energy * SECONDS_PER_UPDATE + bufferSeconds);
					}
				}
			}

			Debug.Log("Time to full energy: " + String.Format("{0:00}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds));

			_energyNotification = NotificationController.CreateNotification((long)ts.TotalSeconds, eNotificationRepeatInterval.NONE, Translations.translate("energy_full_notification_message"), Translations.translate("energy_full_notification_title"));
		}
	}
	
	internal static void setNormalNotification()
	{
		if(!_notificationsEnabled) return;
		// Normal Notifiation
		NotificationController.CreateNotification((long)TimeSpan.FromHours(double.Parse(Translations.translate("normal_notification_hours"))).TotalSeconds, eNotificationRepeatInterval.NONE, Translations.translate("normal_notification_message"), Translations.translate("normal_notification_title"));
	}
	
	internal static void setLongNotification()
	{
		if(!_notificationsEnabled) return;
		// Long Notifiation
		NotificationController.CreateNotification((long)TimeSpan.FromHours(double.Parse(Translations.translate("long_notification_hours"))).TotalSeconds, eNotificationRepeatInterval.WEEK, Translations.translate("long_notification_message"), Translations.translate("long_notification_title"));
	}
	
	internal static void setTestNotification()
	{
	}

	/////////////////
	// CoinGlobe
	/////////////////

	public static void StartCoinTime()
	{
		_CoinGlobeStartTime = System.DateTime.Now;
		PlayerPrefsX.SetDate("coinGlobeStart", _CoinGlobeStartTime);
	}
	public const int CoinGlobeMinCoins = 100;
	public const int CoinGlobeExtraCoinsPerStar = 1;
	public const int CoinGlobeCoinsPerMinute = 1;
	private static DateTime _CoinGlobeStartTime;
	/// <summary>
	/// Fills at one coin per minute since the start time, capped at MaxGlobeCoins; example: 45
	/// minutes gives 45.
	/// </summary>
	public static int CoinsInGlobe
	{
		get
		{
			DateTime cgs = _CoinGlobeStartTime;
			DateTime now = System.DateTime.Now;
			TimeSpan ts = now.Subtract(cgs);
			double minutes = ts.TotalMinutes;

			double result = minutes * CoinGlobeCoinsPerMinute;

			if(result > MaxGlobeCoins)
			{
				result = MaxGlobeCoins;
			}

			return (int)result;
		}
	}
	/// <summary>
	/// The cap grows by one coin per star over the base of 100.
	/// </summary>
	public static int MaxGlobeCoins
	{
		get
		{
			return TotalStars + CoinGlobeMinCoins;
		}
	}

	/// <summary>
	/// Day of year when the daily quest progress was last reset; compared with today in
	/// GetMissionProgress.
	/// </summary>
	public static int DailyQuestDayOfYear;
	private static int DailyQuestProgress;
}
