/*
 * Builds a key-to-text dictionary from two loads of the same file name; entries from the second
 * load overwrite keys from the first. The dictionary fills on first use through the texts
 * property.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// Texts by key from Translations.xml; an update brings one of the same form, read over the shipped one.
public static class Translations
{
    private const string FILE_NAME = "Translations";

    private static Dictionary<string, string> _texts;

    private static Dictionary<string, string> texts
    {
        get
        {
            if (_texts == null)
            {
                Init();
            }
            return _texts;
        }
    }

    public static void Init()
    {
        _texts = new Dictionary<string, string>();
        // The load with the true flag is read first, so the plain load in importSetTranslations
        // overrides any key the two share.
        readTranslations(StreamingAssetLoader.Inst().LoadXML_Sync(FILE_NAME, true));
        importSetTranslations();
    }

    public static void importSetTranslations()
    {
        // With no dictionary yet, Init already performs both reads, so returning here avoids
        // reading the second one twice.
        if (_texts == null)
        {
            Init();
            return;
        }
        readTranslations(StreamingAssetLoader.Inst().LoadXML_Sync(FILE_NAME));
    }

    public static bool HasTranslationFor(string a_key)
    {
        return texts.ContainsKey(a_key);
    }

    public static string translate(string a_key, string[] a_args = null, bool a_mayBeMissing = false)
    {
        string text;
        if (!texts.TryGetValue(a_key, out text))
        {
            if (!a_mayBeMissing)
            {
                Debug.LogWarning("Missing translation: " + a_key);
            }
            return string.Empty;
        }

        // Placeholders are filled only when arguments are passed: "Level {0}" with {"3"} gives
        // "Level 3", and too few arguments make string.Format throw.
        if (a_args != null && a_args.Length > 0)
        {
            return string.Format(text, (object[])a_args);
        }
        return text;
    }

    private static void readTranslations(string a_xmlText)
    {
        // Null or empty XML adds nothing and leaves existing entries in place.
        if (string.IsNullOrEmpty(a_xmlText))
        {
            return;
        }

        XmlDocument document = new XmlDocument();
        document.LoadXml(a_xmlText);
        foreach (XmlNode node in document.DocumentElement.ChildNodes)
        {
            XmlElement element = node as XmlElement;
            // Only direct <t> children of the root element count; for a repeated key, the last
            // text wins.
            if (element != null && element.Name == "t")
            {
                _texts[element.GetAttribute("key")] = element.InnerText;
            }
        }
    }
}
