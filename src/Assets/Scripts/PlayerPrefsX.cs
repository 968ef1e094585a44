/*
 * Stores bools, int arrays, string arrays and dates in PlayerPrefs as ints or strings: bools as 1
 * or 0, int arrays joined with commas, string arrays joined with newlines, and dates as the long
 * from DateTime.ToBinary.
 */
using System;
using UnityEngine;

public static class PlayerPrefsX
{
    private const char INT_SEPARATOR = ',';
    private const char STRING_SEPARATOR = '\n';

    public static bool GetBool(string a_key, bool a_defaultValue = false)
    {
        if (!PlayerPrefs.HasKey(a_key))
        {
            return a_defaultValue;
        }
        // Any stored int other than 1 reads as false.
        return PlayerPrefs.GetInt(a_key) == 1;
    }

    public static void SetBool(string a_key, bool a_value)
    {
        PlayerPrefs.SetInt(a_key, a_value ? 1 : 0);
    }

    public static int[] GetIntArray(string a_key, int a_defaultValue, int a_defaultSize)
    {
        // Only a missing key gives the filled default: a_defaultValue 0 with a_defaultSize 3 gives
        // {0,0,0}, while a key saved from an empty array reads back as empty.
        if (!PlayerPrefs.HasKey(a_key))
        {
            int[] result = new int[a_defaultSize];
            for (int i = 0; i < a_defaultSize; ++i)
            {
                result[i] = a_defaultValue;
            }
            return result;
        }

        string stored = PlayerPrefs.GetString(a_key, string.Empty);
        if (stored == string.Empty)
        {
            return new int[0];
        }

        string[] parts = stored.Split(INT_SEPARATOR);
        int[] values = new int[parts.Length];
        for (int i = 0; i < parts.Length; ++i)
        {
            // "3,5" gives {3,5}; a part that is not a number makes int.Parse throw.
            values[i] = int.Parse(parts[i]);
        }
        return values;
    }

    public static void SetIntArray(string a_key, int[] a_values)
    {
        PlayerPrefs.SetString(a_key, string.Join(INT_SEPARATOR.ToString(), a_values));
    }

    // string.Empty as the default gives an empty array.
    public static string[] GetStringArray(string a_key, string a_defaultValue)
    {
        string stored = PlayerPrefs.GetString(a_key, a_defaultValue);
        if (stored == string.Empty)
        {
            return new string[0];
        }
        // A stored string that holds a newline splits into more entries: {"a\nb"} is read back as
        // {"a","b"}, and {""} is read back as an empty array.
        return stored.Split(STRING_SEPARATOR);
    }

    public static void SetStringArray(string a_key, string[] a_values)
    {
        PlayerPrefs.SetString(a_key, string.Join(STRING_SEPARATOR.ToString(), a_values));
    }

    public static DateTime GetDate(string a_key, DateTime a_defaultValue)
    {
        string stored = PlayerPrefs.GetString(a_key, string.Empty);
        if (stored == string.Empty)
        {
            return a_defaultValue;
        }
        // ToBinary keeps the DateTimeKind, so FromBinary restores a local or UTC date as it was
        // written.
        return DateTime.FromBinary(Convert.ToInt64(stored));
    }

    public static void SetDate(string a_key, DateTime a_value)
    {
        PlayerPrefs.SetString(a_key, a_value.ToBinary().ToString());
    }
}
