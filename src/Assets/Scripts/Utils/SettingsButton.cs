/*
 * Button handler that opens the settings screen through its static instance.
 */
using UnityEngine;

public class SettingsButton : MonoBehaviour
{
    public void onClick()
    {
        SettingsScreen.Inst.Show();
    }
}
