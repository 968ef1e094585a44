// Stand-in for Track, the analytics service (not here): every event is logged with its parameters through
// Debug.Log, as "Track: name key=value, key=value".
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Track
{
    public static void Event(string name, Dictionary<string, object> parameters = null)
    {
        string text = "Track: " + name;
        if (parameters != null && parameters.Count > 0)
            text += " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
        Debug.Log(text);
    }

    // The game tells when its own start-up is done.
    public static void InitDone()
    {
        Debug.Log("Track: init done");
    }
}
