/*
 * Settings popup that stores music and effects volumes in PlayerPrefs, pushes each change to
 * SoundController's group volume, and flips notifications through Storage. Show takes over the
 * soft back button after saving its previous callback, and onClose puts that callback back, so the
 * two calls come in pairs.
 */
using System;
using TMPro;
using UnityEngine;

// Opening it pauses the game (Event_SetPause), closing it continues.
public class SettingsScreen : MonoBehaviour
{
    public static SettingsScreen Inst;
    public static event Action<bool> Event_SetPause;

    private const float VOLUME_STEP = 0.1f;

    public TextMeshProUGUI musicVolumeLabel;
    public TextMeshProUGUI sfxVolumeLabel;
    public GameObject notificationsOn;

    private Action _previousBackButtonCallback;

    /// <summary>
    /// The setter also applies the value to the "music" group, so the stored and playing volumes
    /// stay the same; the default is 1.
    /// </summary>
    public static float StoredMusicVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("musicVolume", 1f);
        }
        private set
        {
            PlayerPrefs.SetFloat("musicVolume", value);
            SoundController.SetGroupVolume("music", value);
        }
    }

    public static float StoredSfxVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("sfxVolume", 1f);
        }
        private set
        {
            PlayerPrefs.SetFloat("sfxVolume", value);
            SoundController.SetGroupVolume("sfx", value);
        }
    }

    internal void Init()
    {
        Inst = this;
        gameObject.SetActive(false);
    }

    public void Show()
    {
        SoundController.playSound("click");
        updateScreen();
        gameObject.SetActive(true);
        GlobalUICanvas.Inst.PanelIsOpen("settings");

        // The back button closes this screen while it is open, and onClose then hands the button
        // back to whatever held it before.
        _previousBackButtonCallback = SoftKeys.BackButtonCallback;
        SoftKeys.BackButtonCallback = onClose;

        if (Event_SetPause != null)
        {
            Event_SetPause(true);
        }
    }

    public void onClose()
    {
        SoundController.playSound("click");
        // The volume buttons only set PlayerPrefs values, and closing writes them to disk.
        PlayerPrefs.Save();
        gameObject.SetActive(false);
        GlobalUICanvas.Inst.PanelIsClosed("settings");

        SoftKeys.BackButtonCallback = _previousBackButtonCallback;

        if (Event_SetPause != null)
        {
            Event_SetPause(false);
        }
    }

    public void onMusicVolumeUp()
    {
        StoredMusicVolume = stepVolume(StoredMusicVolume, VOLUME_STEP);
        updateScreen();
    }

    public void onMusicVolumeDown()
    {
        StoredMusicVolume = stepVolume(StoredMusicVolume, -VOLUME_STEP);
        updateScreen();
    }

    public void onSfxVolumeUp()
    {
        StoredSfxVolume = stepVolume(StoredSfxVolume, VOLUME_STEP);
        updateScreen();
    }

    public void onSfxVolumeDown()
    {
        StoredSfxVolume = stepVolume(StoredSfxVolume, -VOLUME_STEP);
        updateScreen();
    }

    public void onNotificationsToggle()
    {
        // Storage writes the flag, and notificationsEnabled reads it back under the same key.
        Storage.EnableNotifications(!notificationsEnabled);
        updateScreen();
    }

    // Storage keeps the setting under this key.
    private bool notificationsEnabled
    {
        get
        {
            return PlayerPrefsX.GetBool("notificationsEnabled", true);
        }
    }

    /// <summary>
    /// Rounds to the nearest tenth before clamping to 0..1, so steps don't drift: at 1.0, up gives
    /// Round(11)*0.1 = 1.1, which is clamped to 1; at 0.0, down gives -0.1, which is clamped to 0.
    /// </summary>
    private float stepVolume(float a_volume, float a_step)
    {
        return Mathf.Clamp01(Mathf.Round((a_volume + a_step) / VOLUME_STEP) * VOLUME_STEP);
    }

    private void updateScreen()
    {
        // A volume of 0.3 shows as "30%".
        musicVolumeLabel.text = Mathf.RoundToInt(StoredMusicVolume * 100) + "%";
        sfxVolumeLabel.text = Mathf.RoundToInt(StoredSfxVolume * 100) + "%";
        notificationsOn.SetActive(notificationsEnabled);
    }
}
