/*
 * Reads the character list synchronously from streaming assets into a static list, and returns
 * entries looked up by name.
 */
using System.Collections.Generic;
using UnityEngine;

// The mission characters, from questcharacters/QuestCharacters.xml.
public static class MissionCharactersConfig
{
    public static List<MissionCharacter> Characters = new List<MissionCharacter>();

    public static void Init()
    {
        // The list is replaced rather than added to, so running Init again does not duplicate
        // characters.
        Characters = new List<MissionCharacter>();

        string xmlText = StreamingAssetLoader.Inst().LoadXML_Sync("questcharacters/QuestCharacters");
        XMLParser parser = new XMLParser();
        XMLNode xmlNode = parser.Parse(xmlText);

        // Paths index nodes by position: "characters>0>character>2" is the third character of the
        // first characters element, and streamingassets counts only when it is exactly "true".
        int count = xmlNode.GetNodeList("characters>0>character").Count;
        for (int i = 0; i < count; ++i)
        {
            string path = "characters>0>character>" + i;
            Characters.Add(new MissionCharacter(
                xmlNode.GetValue(path + ">@name"),
                xmlNode.GetValue(path + ">@image"),
                xmlNode.GetValue(path + ">@effect"),
                xmlNode.GetValue(path + ">@streamingassets") == "true"));
        }
    }

    public static MissionCharacter getCharacter(string a_name)
    {
        MissionCharacter character = Characters.Find((MissionCharacter c) => c.Name == a_name);
        if (character == null)
        {
            Debug.LogWarning("Unknown mission character: " + a_name);
            return null;
        }
        // Returns the result of Clone rather than the stored entry; an unknown name logs a warning
        // and yields null.
        return character.Clone();
    }
}
