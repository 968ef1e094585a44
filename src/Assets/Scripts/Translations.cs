using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/**
 * The game's texts by key, from Translations.xml:
 * <translations><t key="some_key">Text {0}</t>...</translations>
 * Updates bring a Translations.xml of the same format (with the keys of their land sets),
 * read over the shipped one. Loaded on first use.
 */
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
        readTranslations(StreamingAssetLoader.Inst().LoadXML_Sync(FILE_NAME, true));
        importSetTranslations();
    }

    /**
     * Reads the translations downloaded by updates over the ones known.
     */
    public static void importSetTranslations()
    {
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

    /**
     * The text for a_key with {0}-style arguments filled in; string.Empty when the key is missing.
     */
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

        if (a_args != null && a_args.Length > 0)
        {
            return string.Format(text, (object[])a_args);
        }
        return text;
    }

    private static void readTranslations(string a_xmlText)
    {
        if (string.IsNullOrEmpty(a_xmlText))
        {
            return;
        }

        XmlDocument document = new XmlDocument();
        document.LoadXml(a_xmlText);
        foreach (XmlNode node in document.DocumentElement.ChildNodes)
        {
            XmlElement element = node as XmlElement;
            if (element != null && element.Name == "t")
            {
                _texts[element.GetAttribute("key")] = element.InnerText;
            }
        }
    }
}
