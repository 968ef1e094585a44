/*
 * Asks the player to rate the app, at most once per session, and never again after they rate or
 * decline for good. Those choices are saved in PlayerPrefsX, and Init must run before Show so the
 * saved flags are loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateBoxPopup : MonoBehaviour
{
    private bool _hasRateBeenClicked = false;
    private bool _rateNever = false;
    /// <summary>
    /// Static, so choosing later lasts until the app restarts and is shared by every instance.
    /// </summary>
    private static bool _notAgainThisSession = false;


    /// <summary>
    /// Seconds of real time since startup, which is 20 minutes.
    /// </summary>
    private int _sessionTimeBeforeAsking = 1200;

    public static RateBoxPopup Inst = null;

    public void Init()
    {
        Inst = this;
        _hasRateBeenClicked = PlayerPrefsX.GetBool("hasRateBeenClicked", false);
        _rateNever = PlayerPrefsX.GetBool("rateNever", false);
    }

    public void Show()
    {
        if (_notAgainThisSession)
        {
            return;
        }

        if (Time.realtimeSinceStartup < _sessionTimeBeforeAsking)
        {
            return;
        }

        if (_hasRateBeenClicked)
        {
            return;
        }

        if (_rateNever)
        {
            return;
        }

        // Paired with PanelIsClosed in OnDisable.
        GlobalUICanvas.Inst.PanelIsOpen("ratebox");
        gameObject.SetActive(true);
    }

    public void onLater()
    {
        _notAgainThisSession = true;
        Hide();
    }

    public void onNever()
    {
        _rateNever = true;
        PlayerPrefsX.SetBool("rateNever", _rateNever);
        Hide();
    }

    public void onRate()
    {
        // Picks the store link by the suffix of the application identifier.
        if (Application.identifier.EndsWith(".amazon"))
        {
            Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=" + Application.identifier);
        }
        else
        {
            Application.OpenURL("market://details?id=" + Application.identifier);
        }

        _hasRateBeenClicked = true;
        PlayerPrefsX.SetBool("hasRateBeenClicked", _hasRateBeenClicked);
        Hide();
    }

    public void Hide()
    {
        GetComponent<PopupEffect>().disable();
    }

    /// <summary>
    /// Runs whenever the popup is deactivated, however it was hidden.
    /// </summary>
    public void OnDisable()
    {
        GlobalUICanvas.Inst.PanelIsClosed("ratebox");
        
    }
}
