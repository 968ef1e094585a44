/*
 * Builds and reads reward strings of the form type:value, such as item:ring_fire or coins:50, and
 * chooses portal rewards. processRewardString is the single parser the other helpers go through,
 * and it looks up a CollectionItem only for item rewards. obtainPortalReward draws from the
 * portal's stored rewards. forceRuneOnPortal decides whether a rune is forced, forbidden or left
 * to chance, and an active luck potion limits the draw to item rewards.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RewardParser : MonoBehaviour
{

    public const string TYPE_ITEM = "item";
    public const string TYPE_COINS = "coins";
    public const string TYPE_ENERGY = "energy";

    public const char SEPARATOR_CHAR = ':';

    /// <summary>
    /// Built on first use by filler_rewards.
    /// </summary>
    private static List<string> _filler_rewards = null;

    public static string RuneReward {
        get {
            return makeItemReward ("rune_stone");
        }
    }

    public Sprite GetSpriteForReward (string a_reward, bool a_isMini = false)
    {
        string type;
        string value;
        CollectionItem item;

        processRewardString (a_reward, out type, out value, out item);

        // Coins use the gold sprite; energy and unknown types pass an empty id to the atlas.
        string id = string.Empty;

        switch (type) {
            case TYPE_COINS:
                id = "gold";
                break;

            case TYPE_ITEM:
                id = value;
                break;
        }

        return ItemsInAtlas.Inst.getItemSprite (id, a_isMini);
    }


    public string GetLabelForReward (string a_reward)
    {
        string type;
        string value;
        CollectionItem item;

        processRewardString (a_reward, out type, out value, out item);

        // coins:50 gives "50 Coins". An item with no catalogue entry is logged and gives an empty
        // label, and any other type gives null.
        switch (type) {
            case TYPE_COINS:
                return value + " Coins";

            case TYPE_ITEM:
                if (item == null) {
                    Debug.Log (a_reward + " " + value);
                    return string.Empty;
                }
                return item.name;

            default:
                break;
        }

        return null;
    }

    public static string GetRewardType (string a_reward)
    {
        string type;
        string value;
        CollectionItem item;

        processRewardString (a_reward, out type, out value, out item);

        return type;
    }

    public static string getIdForReward (string a_reward)
    {
        string type;
        string value;
        CollectionItem item;

        processRewardString (a_reward, out type, out value, out item);

        if (item != null) {
            return item.id;
        }

        return string.Empty;
    }
    
    public static void processRewardString (string a_reward, out string type, out string value, out CollectionItem item)
    {
        // Only the first two parts are used, so extra separators are ignored; a string with no
        // separator gives an empty value.
        string[] parts = a_reward.Split (SEPARATOR_CHAR);

        type = parts [0];
        value = string.Empty;

        if (parts.Length > 1) {
            value = parts [1];
        }

        if (type == TYPE_ITEM) {
            item = ItemsAndCollections.getItem (value);
        } else {
            item = null;
        }
    }

    public static bool isCollectionItem (string a_reward)
    {
        CollectionItem item;
        string value;
        string type;

        processRewardString (a_reward, out type, out value, out item);
        if (item == null) {
            return false;
        }

        if (item.type == ItemType.collectable) {
            return true;
        }

        return false;
    }

    public static bool isRuneOrGem(string a_reward){
        if (a_reward == "item:rune_stone") {
            return true;
        }

        // Only the 9-character prefix is checked, so item:gem_ with nothing after it does not
        // count.
        if (a_reward.Length <= 9) {
            return false;
        }

        if (a_reward.Substring (0, 9) != "item:gem_") {
            return false;
        }

        return true;
    }

    public static string generateRandomPortalFillerReward ()
    {
        return filler_rewards[Random.Range (0, filler_rewards.Count)];
    }

    public static List<string> filler_rewards {
        get {
            if (_filler_rewards != null) {
                return _filler_rewards;
            }

            // Duplicates weight the draw: each ring and energy_50 come up 2 times in 12, while
            // energy_100 and potion_coins come up once in 12. All entries are item rewards.
            _filler_rewards = new List<string> ();

            _filler_rewards.Add (makeItemReward ("ring_fire"));
            _filler_rewards.Add (makeItemReward ("ring_fire"));
            _filler_rewards.Add (makeItemReward ("ring_water"));
            _filler_rewards.Add (makeItemReward ("ring_water"));
            _filler_rewards.Add (makeItemReward ("ring_wind"));
            _filler_rewards.Add (makeItemReward ("ring_wind"));
            _filler_rewards.Add (makeItemReward ("ring_earth"));
            _filler_rewards.Add (makeItemReward ("ring_earth"));
            _filler_rewards.Add (makeItemReward ("energy_50"));
            _filler_rewards.Add (makeItemReward ("energy_50"));
            _filler_rewards.Add (makeItemReward ("energy_100"));
            _filler_rewards.Add (makeItemReward ("potion_coins"));

            return _filler_rewards;
        }
    }

    public static string makeItemReward (string a_id)
    {
        if (a_id == string.Empty) {
            throw new System.Exception ("Can't make a reward from an empty string!");
        }

        // The char is joined as a character, giving for example item:rune_stone.
        return TYPE_ITEM + SEPARATOR_CHAR + a_id;
    }

    public static string makeCoinReward (int a_coins)
    {
        return TYPE_COINS + SEPARATOR_CHAR + a_coins;
    }

    public static string makeEnergyReward (float a_energy)
    {
        return TYPE_ENERGY + SEPARATOR_CHAR + a_energy;
    }


    public static string obtainPortalReward (int a_id)
    {
        string result;
        // Seeds from the current millisecond, a value from 0 to 999.
        Random.InitState (System.DateTime.Now.Millisecond);


        //get all rewards available
        List<string> rewards = Storage.getPortalRewards (a_id, -1, true);


        //check if we want to force a rune
        int requestRune = forceRuneOnPortal(a_id);
        bool hasRune = rewards.Contains(RuneReward);

        //see if luck potion is active
        bool isPotionActive = false;

        // The potion limits draws only when the list holds at least one item reward, so the retry
        // loop below can end.
        if (Storage.hasPotionOfType(PotionType.luck)){
            foreach(string reward in rewards){
                if (GetRewardType (reward) == RewardParser.TYPE_ITEM) {
                    isPotionActive = true;
                }
            }
        }


        // A forced rune is taken only if the portal still offers one; otherwise the code falls
        // back to a random draw.
        if (requestRune == 1 && hasRune) {
            result = RuneReward;
        } else {
            int idx;
            string type;
            bool valid;

            do {

                // Draws again while a forbidden rune comes up. The list must not be empty, because
                // Range(0,0) returns 0 and indexing then fails.
                do{
                    idx = Random.Range (0, rewards.Count);
                    result = rewards [idx];
                    type = RewardParser.GetRewardType (result);
                } while (requestRune == -1 && result == RuneReward);
                

             
                valid = type == RewardParser.TYPE_ITEM || result == RuneReward;


            } while (isPotionActive && !valid);
        }
           

        //remove from list so that it doesn't  show up again and again
        Storage.removeRewardFromPortal (result, HiddenObjectGame.scene_id);

        return result;
    }

    //returns 1 if we need to force a rune, -1 if we need to make sure this is *not* a rune, 0 if we want to use the standard rng
    static private int forceRuneOnPortal (int a_id)
    {
        // Outside land 0 the standard random draw is always used.
        int forceRune = 0;

        if (Storage.CurrentLand != 0) {
            return forceRune;
        }

        float maxDivisor = 3;
        float minDivisor = 1.2f;
        int absoluteMinimum = 4;

        int timesScenePlayed = Storage.getScenePlays (a_id);
        // Worked example: 6 plays gives floor(6/3) = 2 and max(4, floor(6/1.2)) = 5, and since 6
        // >= 5 a rune is forced. 3 plays gives 1 and 4, neither test passes, and the result is 0.
        int scenePlayMinimumForRuneNeed = (int)(timesScenePlayed / maxDivisor);
        int scenePlayMinimumForRuneNotNeeded = (int)(timesScenePlayed / minDivisor);
        scenePlayMinimumForRuneNotNeeded = Mathf.Max (absoluteMinimum, scenePlayMinimumForRuneNotNeeded);

        

        if (timesScenePlayed >= scenePlayMinimumForRuneNotNeeded) {
            forceRune = 1;
        } else if (timesScenePlayed < scenePlayMinimumForRuneNeed) {
            forceRune = -1;
        }


        // Portal 0 overrides the result: no rune on its first play and a forced rune on its
        // second.
        if (a_id == 0 && timesScenePlayed == 1) {
            forceRune = -1;
        }

        if (a_id == 0 && timesScenePlayed == 2) {
            forceRune = 1;
        }

       
        return forceRune;
    }
}
