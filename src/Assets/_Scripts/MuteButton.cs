/*
 * Cycles the sound setting on each click: nothing muted, then music muted, then all muted, then
 * back to nothing. Mutes are cleared before each change, and a matching icon and short popup are
 * shown. OnEnable reads the current groups so the icon is right when the button appears. Music is
 * checked first, so muted music shows the effects-only icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class MuteButton : MonoBehaviour {
    public Sprite mute_all;
    public Sprite mute_sfx;
    public Sprite mute_none;

    public Image target;

    void OnEnable() {
        if (SoundController.isGroupMuted("music")) {
            target.sprite = mute_sfx;
        } else if (SoundController.isGroupMuted("all")) {
            target.sprite = mute_all;
        } else {
            target.sprite = mute_none;
        }
    }

    public void onClick() {
        float popupWaitTime = 2f;
        
        if (SoundController.isGroupMuted("music")) {
            SoundController.ResetMute();
            SoundController.MuteGroup("all");
            target.sprite = mute_all;

            TutorialPopupSmall.Inst.show("mute_all", popupWaitTime);
        } else if (SoundController.isGroupMuted("all")) {
            SoundController.ResetMute();
            target.sprite = mute_none;

            TutorialPopupSmall.Inst.show("mute_off", popupWaitTime);
        } else {
            SoundController.ResetMute();
            SoundController.MuteGroup("music");
            target.sprite = mute_sfx;

            TutorialPopupSmall.Inst.show("mute_music", popupWaitTime);
        }
    }
}
