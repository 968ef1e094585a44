using System;
using System.IO;
using System.Text.RegularExpressions;

// What the map's tests play again and again, and the saved values they read or set.
static class Play
{
    // The first session on fresh data, through the welcome mission (its reward: 100 coins).
    public const string W = "wait 2\nclick TapToContinue\nwait 1.5\nclick TapToContinue\nwait 1.5\nclick MissionPopup/bottom/next\nwait 2\nclick CloseButton\nwait 2\nclick TutorialPopup/close";
    // A later start: the daily reward is collected.
    public const string D = "wait 1.5\nclick CollectButton\nwait 1";

    // A data folder that went through the first session, with saved values set for the next start.
    public static string Welcomed(params (string key, object value)[] prefs)
    {
        // The first session is disposed before the values are set, so it cannot write over them
        // when it quits.
        string data;
        using (var first = new PlayerSession()) { first.Run(W); data = first.DataDir; }
        PlayerSession.SetPrefs(data, prefs);
        return data;
    }

    // A saved value of a data folder, as the last session left it.
    public static string Pref(string data, string key) =>
        System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(data, "PlayerPrefs.json")))[key].ToString();

    // The saved portal rewards of land 0 with portal FROM's rewards moved into portal TO and portal FROM given INSTEAD.
    public static string MovedRewards(string data, int from, int to, string instead = "")
    {
        // Portals are separated by '|' and rewards inside one by '*'. From "a*b|c" with from 1 and
        // to 0 comes "a*b*c|".
        var portals = Pref(data, "portalrewards0").Split('|');
        portals[to] += "*" + portals[from];
        portals[from] = instead;
        return string.Join("|", portals);
    }

    public static int Count(string screen, string text) => Regex.Matches(screen, Regex.Escape(text)).Count;

    // The secret tap code of the map: left, left, right, right, ...
    public const string SecretCode = "touch 100 1000\ntouch 100 1000\ntouch 1000 1000\ntouch 1000 1000\ntouch 100 1000\ntouch 100 1000\ntouch 1000 1000\ntouch 1000 1000\ntouch 100 1000\ntouch 100 1000\nwait 1";

    /// <summary>
    /// In the ToBinary form the saved dates use, as the rule tests also write them.
    /// </summary>
    public static string MinutesAgo(int minutes) => DateTime.Now.AddMinutes(-minutes).ToBinary().ToString();

    // Update 1's content in the data folder, as the update leaves it.
    public static void AddUpdate1(string data)
    {
        // Walks up from the test output folder to the folder holding README.md, where the stubs
        // are.
        var root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "README.md"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
        var update = Path.Combine(root, "stubs", "cdn", "update_1");
        foreach (var file in Directory.GetFiles(update, "*", SearchOption.AllDirectories))
        {
            var to = Path.Combine(data, Path.GetRelativePath(update, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            // Overwriting lets the update be copied into a folder that already holds it.
            File.Copy(file, to, true);
        }
    }

    public static T Get<T>(PlayerSession p, string member) => (T)p.GetStatic("Storage", member);
}
