/*
 * Routes the Escape key, which the Android back button sends, to one static callback, and can send
 * the Android activity to the background.
 */
using UnityEngine;

public class SoftKeys : MonoBehaviour
{

    public static System.Action BackButtonCallback = null;
   
    void Update() {

        // Android back button = 'Esc'
        if (Input.GetKeyDown(KeyCode.Escape) && BackButtonCallback != null) {
            BackButtonCallback.Invoke();
        }
    }
        
    public static void MoveTaskToBack ()
    {
        // The using blocks dispose the Java references after the call.
        using (AndroidJavaClass jcUnity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject activity = jcUnity.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            activity.Call<bool>("moveTaskToBack", true);
        }
    }


}
