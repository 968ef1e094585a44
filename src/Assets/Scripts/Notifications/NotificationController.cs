/*
 * Wraps the Voxel Busters native notification service in static helpers. CreateNotification builds
 * a cross-platform local notification with iOS and Android properties, schedules it and returns
 * the service's ID. Cancel takes that ID and removes one notification, and CancelAll removes every
 * scheduled local notification.
 */
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class NotificationController : MonoBehaviour
{
    public static void CancelAll()
    {
        Debug.Log("Clear all notifications");

        NPBinding.NotificationService.CancelAllLocalNotification();
    }

    public static void Cancel(string a_notificationID)
    {
        Debug.Log("Clear notification " + a_notificationID);

        NPBinding.NotificationService.CancelLocalNotification(a_notificationID);
    }

    /// <summary>
    /// The ticker text is used both as the alert body and as the Android ticker, and the title is
    /// used only on Android.
    /// </summary>
    public static string CreateNotification(long a_fireAfterSec, eNotificationRepeatInterval a_repeatInterval, string a_ticker, string a_title) {

        
        Dictionary<string, string> lNotificationData	= new Dictionary<string, string>();
		lNotificationData["data"] = "add what is required";

		CrossPlatformNotification.iOSSpecificProperties lIOSNotificationProperties 		= new CrossPlatformNotification.iOSSpecificProperties();
		lIOSNotificationProperties.HasAction		    = true;
		lIOSNotificationProperties.AlertAction			= "alert action";

		CrossPlatformNotification.AndroidSpecificProperties lAndroidNotificationProperties = new CrossPlatformNotification.AndroidSpecificProperties();
        lAndroidNotificationProperties.ContentTitle = a_title;
		lAndroidNotificationProperties.TickerText		= a_ticker;
		// LargeIcon names an image file that the plugin is expected to find on Android.
		lAndroidNotificationProperties.LargeIcon		= "NativePlugins.png";

		
		CrossPlatformNotification lNotification						= new CrossPlatformNotification();
		lNotification.AlertBody 			= a_ticker;		//Push message
		// The fire date is the device's local clock plus the given number of seconds, so 3600
		// schedules the notification one hour from now.
		lNotification.FireDate	 			= System.DateTime.Now.AddSeconds(a_fireAfterSec);
        lNotification.RepeatInterval        = a_repeatInterval;
        lNotification.iOSProperties			= lIOSNotificationProperties;
		lNotification.AndroidProperties		= lAndroidNotificationProperties;

        // Keep the returned ID, because Cancel needs it to remove this notification later.
        string ID = NPBinding.NotificationService.ScheduleLocalNotification(lNotification);

        Debug.Log("Local Notification Created: " + ID);

        return ID;
	}
}
