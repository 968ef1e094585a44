using System;
using System.Collections.Generic;
using UnityEngine;

public class GlobalErrorHandler : MonoBehaviour
{
    /* hooks up the function which will be
    * called on every log message */
    [RuntimeInitializeOnLoadMethod]
    public static void Init()
    {
        Application.logMessageReceived += handleUnityLog;
    }

    /* function to capture exceptions and send them as tracking events */
    static void handleUnityLog(string condition, string stackTrace, LogType type)
    {
        // Only exceptions are tracked. Any whose stack trace passes through MapController.Update
        // are excluded.
        if (type == LogType.Exception
         && stackTrace.Contains("MapController.Update ()") == false)
        {
            var eventName = "exception";
            var param = new Dictionary<string, object>()
            {
                { "logString", condition },
                { "stackTrace", stackTrace }
            };
            Track.Event(eventName, param);
        }
    }
}
