/*
 * Shows one short tutorial message at a time in a popup that Init registers as the shared instance
 * and hides. show uses the translation when one exists for the key, else the text as given, and
 * can skip messages Storage has already recorded. It starts a timer to hide the popup, replacing
 * any earlier timer. A tap can also close it, but not in the frame it was shown.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TutorialPopupSmall : MonoBehaviour
{
    public static TutorialPopupSmall Inst;

    public TextMeshProUGUI text;

    private Tween _hideCall;
    private bool _closeOnTap;
    private bool _ignoreTap;

    internal void Init()
    {
        Inst = this;
        gameObject.SetActive(false);
    }

    // a_keyOrText: a translation key, else the text itself.
    public void show(string a_keyOrText, float a_seconds = 3f, bool a_onlyOnce = false, bool a_closeOnTap = false)
    {
        if (a_onlyOnce)
        {
            if (Storage.hasTutorialBeenShown(a_keyOrText))
            {
                return;
            }
            // The message is recorded as soon as it is first shown, so a later call with the same
            // key and a_onlyOnce returns at once.
            Storage.tutorialShown(a_keyOrText);
        }

        if (Translations.HasTranslationFor(a_keyOrText))
        {
            text.text = Translations.translate(a_keyOrText);
        }
        else
        {
            text.text = a_keyOrText;
        }

        _closeOnTap = a_closeOnTap;
        _ignoreTap = true; // the tap that brought the message
        gameObject.SetActive(true);

        if (_hideCall != null)
        {
            _hideCall.Kill();
        }
        // The last argument makes the delay count in real time, so a zero time scale doesn't hold
        // the popup open.
        _hideCall = DOVirtual.DelayedCall(a_seconds, hide, true);
    }

    void Update()
    {
        if (_ignoreTap)
        {
            _ignoreTap = false;
            return;
        }

        if (_closeOnTap && Input.GetMouseButtonDown(0))
        {
            hide();
        }
    }

    private void hide()
    {
        if (_hideCall != null)
        {
            _hideCall.Kill();
            _hideCall = null;
        }
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (_hideCall != null)
        {
            _hideCall.Kill();
        }
    }
}
