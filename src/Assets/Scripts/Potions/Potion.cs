/*
 * Keeps a potion's id and an absolute expiry time, and maps the id to a PotionType. Both
 * constructors build a storage string of the form "id|binary date" once; getStorageString returns
 * it and CreateFromStorageString splits it back into a new Potion. Expiry checks and remaining
 * time are worked out against DateTime.Now on each read.
 */
using System;
using UnityEngine;

/// <summary>
/// Class to manage potions & powerups
/// </summary>
[Serializable]
public class Potion
{
    public string id;
    public DateTime expirationDate;
    public const char SEPARATOR = '|';

    public PotionType type;
    
    private string _storageString = string.Empty;

    public Potion(string a_id, TimeSpan a_duration)
    {
        id = a_id;
        // The duration becomes an absolute time from the local clock, so a one-hour potion created
        // at 10:00 expires at 11:00.
        expirationDate = DateTime.Now + a_duration;
        // ToBinary keeps the DateTime's Kind with its ticks, so FromBinary restores the same
        // value.
        _storageString = id + SEPARATOR + expirationDate.ToBinary().ToString();

        type = GetPotionTypeFromID(id);
    }

    public Potion(string a_id, DateTime a_expirationDate)
    {
        id = a_id;
        expirationDate = a_expirationDate;
        _storageString = id + SEPARATOR + expirationDate.ToBinary().ToString();
        type = GetPotionTypeFromID(id);
    }

    public static PotionType GetPotionTypeFromID(string a_id) {
        // Any id not matched below stays unknown.
        PotionType result = PotionType.unknown;
        switch (a_id) {
            case "potion_energy":
                result = PotionType.energy;
                break;
            case "potion_luck":
                result = PotionType.luck;
                break;
            case "potion_coins":
                result = PotionType.coins;
                break;
        }

        return result;
    }
    
    public bool hasExpired()
    {
        TimeSpan diff = expirationDate - DateTime.Now;
        // At exactly zero ticks left the potion still counts as active.
        return diff.Ticks < 0;
    }

    /// <summary>
    /// Returns a string in HH:mm:ss format so it can be displayed to the user
    /// </summary>
    public string FormattedTimeRemaining
    {
        get {
            TimeSpan diff = TimeRemaining;
            if (diff.Ticks < 0) {
                diff = TimeSpan.Zero;
            }

            // TotalHours keeps counting past a day, so 26 hours 5 minutes 9 seconds shows as
            // 26:05:09.
            return string.Format("{0:00}:{1:00}:{2:00}", (int)diff.TotalHours, diff.Minutes, diff.Seconds);
        }
    }

    /// <summary>
    /// How much time until this potion expires
    /// </summary>
    public TimeSpan TimeRemaining {
        get { 
            TimeSpan diff = expirationDate - DateTime.Now;
            if(diff.Ticks < 0) {
                diff = TimeSpan.Zero;
            }
            return diff;
        }
    }

    public string getStorageString()
    {
        return _storageString;
    }

    public static Potion CreateFromStorageString(string a_storageString)
    {
        // The id must not contain SEPARATOR, or index 1 would not hold the date.
        string[] parsedStorageString = a_storageString.Split(SEPARATOR);
        return new Potion(parsedStorageString[0], 
                          DateTime.FromBinary(Convert.ToInt64(parsedStorageString[1])));
    }
}
