using System;
using TMPro;
using UnityEngine;

/**
 * The tutorial popup on the GlobalUICanvas: the text for a tutorial key, closed by its button.
 * A tutorial shows once; Storage records which were shown.
 */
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

    /**
     * Returns whether the tutorial showed: not when a_onlyOnce and it was shown before,
     * nor while another tutorial is showing. a_callback is called when it closes.
     */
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

        Action callback = _callback;
        _callback = null;
        if (callback != null)
        {
            callback();
        }
    }
}
