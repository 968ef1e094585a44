using System;
using System.IO;
using Xunit;

// Content update at start, through the update server's replacement (.ci/run starts it and sets http_proxy).
public class UpdateTests
{
    [Fact]
    public void FirstStartDownloadsTheUpdateThenLaterStartsGoStraightToTheMap()
    {
        Assert.False(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("http_proxy")), "start the update server and set http_proxy (see README)");
        string data;
        using (var first = new PlayerSession("update", Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid()))) // a new install
        {
            data = first.DataDir;
            var screen = first.Show();
            Assert.Contains("Download the game content", screen);
            Assert.Contains("NextButton/Label: Update", screen);
            first.Run("click NextButton\nwait 1");
            Assert.Contains("== scene map", first.Show());
            Assert.True(File.Exists(Path.Combine(data, "land1", "map.png")));
            Assert.Equal("Misty Coast", first.CallStatic("Translations", "translate", "land_1", null, true));
        }
        using (var again = new PlayerSession("update", data))
        {
            Assert.Contains("== scene map", again.Run("wait 0.1\nshow"));
            Assert.Equal(2, again.GetStatic("Storage", "setCount"));
        }
    }

    [Fact]
    public void AMissingDataFileAsksForARestartAndTheNextStartDownloadsTheUpdatesAgain()
    {
        var data = Play.Welcomed(("updateVersion", 1), ("unlockedLands", 1), ("currentLand", 1), ("unlockedScenes", "0,19"));
        Play.AddUpdate1(data);
        var file = Path.Combine(data, "land1", "bg5.jpg");
        File.Delete(file);
        using (var broken = new PlayerSession("map", data))
        {
            var screen = broken.Run(Play.D + "\nclick map/portal(Clone) 6\nwait 1\nclick startButton\nwait 2\nshow");
            Assert.Contains("RestartHandler/text: Some game data is missing. Restart to download it again.", screen);
            broken.Run("click RestartButton");
            Assert.True((bool)broken.GetStatic("UnityEngine.Host", "quitRequested"));
        }
        using var again = new PlayerSession("update", data);
        again.Run("wait 0.1\nclick NextButton\nwait 1");
        Assert.True(File.Exists(file));
        var level = again.Run("click map/portal(Clone) 6\nwait 1\nclick startButton\nwait 2\nshow");
        Assert.Contains("== scene game", level);
        Assert.DoesNotContain("Missing file", level);
    }
}
