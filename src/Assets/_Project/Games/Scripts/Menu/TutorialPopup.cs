/*
 * Shows the translated text for a key and runs an optional callback when closed. With a_onlyOnce,
 * the key is recorded in Storage and not shown again.
 */
using System;
using TMPro;
using UnityEngine;

public class TutorialPopup : MonoBehaviour
{
    public static TutorialPopup Inst;

    public TextMeshProUGUI text;

    private Action _callback;

    internal void Init()
    {
        Inst = this;
        gameObject.SetActive(false);
    }

    // Whether it showed: not if shown before (a_onlyOnce), nor while another one shows.
    public bool show(string a_key, Action a_callback = null, bool a_onlyOnce = true)
    {
        if (a_onlyOnce && Storage.hasTutorialBeenShown(a_key))
        {
            return false;
        }

        if (gameObject.activeSelf)
        {
            return false;
        }

        // The key is recorded only once the popup is sure to show, so a tutorial blocked by
        // another one can still show later.
        if (a_onlyOnce)
        {
            Storage.tutorialShown(a_key);
        }

        _callback = a_callback;
        text.text = Translations.translate(a_key);
        gameObject.SetActive(true);
        return true;
    }

    public void onClose()
    {
        SoundController.playSound("click");
        gameObject.SetActive(false);

        // The callback is cleared before it runs, so a callback that opens another tutorial keeps
        // that tutorial's own callback.
        Action callback = _callback;
        _callback = null;
        if (callback != null)
        {
            callback();
        }
    }
}
