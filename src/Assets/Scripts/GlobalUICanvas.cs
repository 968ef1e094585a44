/*
 * Tracks a set of open panel names on the canvas that every scene builds, and raises an event only
 * when a panel's open state actually changes. Awake publishes this instance and runs Init on all
 * five popups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The canvas that every scene has: which panels are open, and the popups that live on it.
public class GlobalUICanvas : MonoBehaviour
{
    public static GlobalUICanvas Inst;

    public static event Action<string> onPanelOpened;
    public static event Action<string> onPanelClosed;

    public ItemDetail itemDetail;
    public SettingsScreen settingsScreen;
    public TutorialPopup tutorialPopup;
    public TutorialPopupSmall tutorialPopupSmall;
    public RestartHandler restartHandler;

    private List<string> _openPanels = new List<string>();

    void Awake()
    {
        Inst = this;
        // The five popup fields must already be set when Awake runs, since each is called without
        // a null check.
        itemDetail.Init();
        settingsScreen.Init();
        tutorialPopup.Init();
        tutorialPopupSmall.Init();
        restartHandler.Init();
    }

    public void PanelIsOpen(string a_panel)
    {
        // Opening a panel that is already open is ignored, so listeners hear one open for each
        // close.
        if (_openPanels.Contains(a_panel))
        {
            return;
        }
        _openPanels.Add(a_panel);
        if (onPanelOpened != null)
        {
            onPanelOpened(a_panel);
        }
    }

    public void PanelIsClosed(string a_panel)
    {
        // Remove returns false for a panel that isn't open, so closing it twice raises the close
        // event only once.
        if (!_openPanels.Remove(a_panel))
        {
            return;
        }
        if (onPanelClosed != null)
        {
            onPanelClosed(a_panel);
        }
    }

    public bool IsPanelOpen(string a_panel)
    {
        return _openPanels.Contains(a_panel);
    }

    public bool AnyPanelsOpen
    {
        get
        {
            return _openPanels.Count > 0;
        }
    }

    /// <summary>
    /// Empties the set without raising onPanelClosed for the panels that were open.
    /// </summary>
    public void ClearAllOpenPanels()
    {
        _openPanels.Clear();
    }
}
