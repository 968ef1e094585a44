/*
 * Calls the game's own classes directly, with no PlayerSession. It checks PlayerPrefsX defaults,
 * XMLParser paths, Translations with downloaded sets, SoundController groups and TutorialPopup's
 * once-only rule. Most tests first call Rules.Fresh, because the statics they touch are shared by
 * every test in this load context.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Rule tests of the game's own classes.
public class RulesData
{
    [Fact]
    public void PlayerPrefsXMissingKeysGiveTheDefault()
    {
        // A fresh data folder, so no key here has a saved value and each read falls back to its
        // default.
        Rules.Fresh();
        Assert.True(PlayerPrefsX.GetBool("nokey", true));
        // With no saved array, the default 7 is repeated to the asked length of 3.
        Assert.Equal(new[] { 7, 7, 7 }, PlayerPrefsX.GetIntArray("nokey", 7, 3));
        Assert.Empty(PlayerPrefsX.GetStringArray("nokey", ""));
        var date = new DateTime(2020, 2, 29, 13, 5, 7, DateTimeKind.Local);
        Assert.Equal(date, PlayerPrefsX.GetDate("nokey", date));
    }

    [Fact]
    public void XmlPathsCountsAndMissingValues()
    {
        // Paths alternate an element name and its index among same-named siblings and end in
        // @attribute; the comment node is not counted, so the second item is index 1.
        var xml = new XMLParser().Parse("<data><items><item id=\"a\"/><!-- c --><item id=\"b\" n=\"2\">x<sub k=\"v\"/></item></items>" +
                                        "<items><item id=\"c\"/></items></data>");
        // The first items element holds two items and the second holds one, so each index picks
        // its own group.
        Assert.Equal(2, xml.GetNodeList("data>0>items>0>item").Count);
        Assert.Single(xml.GetNodeList("data>0>items>1>item"));
        Assert.Equal("b", xml.GetValue("data>0>items>0>item>1>@id"));
        Assert.Equal("v", xml.GetValue("data>0>items>0>item>1>sub>0>@k"));
        Assert.Equal("c", xml.GetValue("data>0>items>1>item>0>@id"));
        Assert.Equal(string.Empty, xml.GetValue("data>0>items>0>item>0>@n"));   // missing attribute
        Assert.Equal(string.Empty, xml.GetValue("data>0>items>0>item>2>@id"));  // index past the end
        Assert.Equal(string.Empty, xml.GetValue("data>0>missions>0>m>0>@id")); // missing element
        Assert.Empty(xml.GetNodeList("data>0>missions>0>m"));

        // The shipped ItemsAndCollections file is read through the same parser.
        var shipped = new XMLParser().Parse(StreamingAssetLoader.Inst().LoadXML_Sync("ItemsAndCollections", true));
        Assert.Equal("rune_stone", shipped.GetValue("data>0>items>0>item>0>@id"));
        Assert.Equal(3, shipped.GetNodeList("data>0>collections>0>collection").Count);
    }

    [Fact]
    public void TranslationsArgumentsMissingKeysAndDownloadedSets()
    {
        string data = Rules.Fresh();
        // Arguments fill the text's placeholders in order.
        Assert.Equal("Day 3", Translations.translate("daily_reward_day", new[] { "3" }));
        Assert.Equal("Fiona is waiting for the Lantern you found.", Translations.translate("fiona_got_mission_item", new[] { "Fiona", "Lantern" }));
        // A missing key gives an empty string when the third argument is true.
        Assert.Equal(string.Empty, Translations.translate("no_such_key", null, true));
        Assert.True(Translations.HasTranslationFor("land_0"));
        Assert.False(Translations.HasTranslationFor("land_1"));
        // Only the shipped land names exist, so one set is counted.
        Assert.Equal(1, SetCounter.getSetCount());

        // A downloaded Translations.xml in the data folder adds a name for land 1, and importing
        // it raises the set count to 2.
        File.WriteAllText(Path.Combine(data, "Translations.xml"),
            "<translations><t key=\"land_0\">Village</t><t key=\"land_1\">Forest</t></translations>");
        Translations.importSetTranslations();
        Assert.Equal(2, SetCounter.getSetCount());
        Assert.Equal("Forest", Translations.translate("land_1"));
        Assert.Equal("Village", Translations.translate("land_0"));       // the download wins
        Assert.Equal("Day 4", Translations.translate("daily_reward_day", new[] { "4" })); // shipped keys stay

        Storage.ForceInit();                                              // Storage counts the lands on start
        Assert.Equal(2, Storage.setCount);
        // The portal reward is added and read with the same extra index 1, which only works now
        // that Storage counts two sets.
        Storage.addPortalReward("item:gem_1", 2, false, 1);
        Assert.Equal(new[] { "item:gem_1" }, Storage.getPortalRewards(2, 1));
    }

    [Fact]
    public void SoundGroupsVolumesMuteAndTimedPlay()
    {
        Rules.Fresh();
        // Mute and group volumes are static and shared, so the test sets them to known values
        // first.
        SoundController.ResetMute();
        foreach (var g in new[] { "music", "sfx", "all" }) SoundController.SetGroupVolume(g, 1f);
        var clip = AudioClip.Create("chime", 1, 1, 44100, true);
        SoundController.UpdateSoundAudioClip("chime", clip);
        // The chime plays at half volume; the test checks that its source loops.
        SoundController.playSound("chime", 0, 0.5f);
        SoundController.playSound("music", 0);
        var sources = GameObject.Find("SoundController").GetComponents<AudioSource>();
        var sfx = sources.Single(s => s.clip == clip);
        // The music is found by its clip's name, and the chime by the clip created above.
        var music = sources.Single(s => s.clip != null && s.clip.name == "music");
        Assert.True(SoundController.isSoundPlaying("chime") && SoundController.isSoundPlaying("music") && sfx.loop);
        Assert.False(SoundController.isSoundPlaying("never_played"));

        SoundController.SetGroupVolume("sfx", 0.5f);
        SoundController.SetGroupVolume("all", 0.5f);
        // 0.125 is the chime's 0.5 times sfx 0.5 times all 0.5; the music at full volume under all
        // 0.5 gives 0.5.
        Assert.Equal(0.125f, sfx.volume, 4);
        Assert.Equal(0.5f, music.volume, 4);

        SoundController.MuteGroup("music");
        Assert.True(SoundController.isGroupMuted("music") && music.mute);
        Assert.False(SoundController.isGroupMuted("sfx") || sfx.mute);
        // Muting all mutes sources of every group, sfx included.
        SoundController.MuteGroup("all");
        Assert.True(sfx.mute);
        // ResetMute undoes both the group mute and the all mute.
        SoundController.ResetMute();
        Assert.False(SoundController.isGroupMuted("all") || sfx.mute || music.mute);

        SoundController.stopSound("chime", 1f);                 // fades out, then stops
        Assert.True(SoundController.isSoundPlaying("chime"));
        // Host.Step moves game time past the 1 second fade, after which the chime has stopped.
        Host.Step(1.1f);
        Assert.False(SoundController.isSoundPlaying("chime"));
        SoundController.playSound("chime", 1, -1f, 0f, 2f);     // plays after its delay
        Assert.False(SoundController.isSoundPlaying("chime"));
        Host.Step(2.1f);
        Assert.True(SoundController.isSoundPlaying("chime"));
        // 0.25 is sfx 0.5 times all 0.5, as if the chime played at full volume: the -1 volume does
        // not lower it.
        Assert.Equal(0.25f, sfx.volume, 4);
        SoundController.stopSound("chime");
        Assert.False(SoundController.isSoundPlaying("chime"));
        // Volumes go back to 1, so later tests in this context start from full volume.
        foreach (var g in new[] { "music", "sfx", "all" }) SoundController.SetGroupVolume(g, 1f);
    }

    [Fact]
    public void TutorialShowsOnceAndOneAtATime()
    {
        Rules.Fresh();
        var go = new GameObject("tutorial");
        var popup = go.AddComponent<TutorialPopup>();
        // The text component must be set before Init, since show writes the tutorial's text into
        // it.
        popup.text = go.AddComponent<TMPro.TextMeshProUGUI>();
        popup.Init();
        try
        {
            int closed = 0;
            // The callback runs once, when the popup is closed.
            Assert.True(popup.show("tutorial_first_potions", () => closed++));
            Assert.Equal("Your potion is working! Its time is shown at the top.", popup.text.text);
            Assert.False(popup.show("tutorial_fiona"));          // another one is showing
            popup.onClose();
            Assert.Equal(1, closed);
            Assert.False(go.activeSelf);
            // A tutorial already shown is refused later, unless the third argument is false.
            Assert.False(popup.show("tutorial_first_potions"));  // shown once already
            Assert.True(popup.show("tutorial_first_potions", null, false));
            popup.onClose();

            Storage.ForceInit();                                 // remembered on the next start
            Assert.False(popup.show("tutorial_first_potions"));
            // The tutorial shown so far is still refused after the restart, and one never shown is
            // accepted.
            Assert.True(popup.show("tutorial_fiona"));
        }
        finally { UnityEngine.Object.Destroy(go); }
    }
}
