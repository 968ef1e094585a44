/*
 * Shows the caption of the land in view and a button that reloads the map scene with that land as
 * current. MapController calls setLand whenever the centred land changes. setLand picks the
 * caption, slides the button in or out, and squashes both labels flat. setLand2 then swaps the
 * text once the shadow's shrink finishes and stretches both labels back. Start must run before
 * setLand, because it records the button's resting Y and scale, which the show, hide and flash
 * tweens all work from.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LandNameController : MonoBehaviour
{
    /// <summary>
    /// Set by autoSwapLand or other code, then read and cleared by the next showButton, so one
    /// request gives exactly one pulse.
    /// </summary>
    static public bool flashNextButton = false;

    public TextMeshProUGUI label;
    public TextMeshProUGUI label_shadow;
    public Button        EnterLandButton;
    public CanvasGroup   CanvasGroup;

    /// <summary>
    /// Held here until setLand2 copies it into the labels, so the text changes only while they are
    /// squashed.
    /// </summary>
    private string       _caption       = string.Empty;
    private float        _enterLandButtonLocalY;
    /// <summary>
    /// Land last passed to setLand, or -1 before any call; onClick stores it as the current land.
    /// </summary>
    private int          _index         = -1;

    [Range(0, 10)]
    public float fadeTime;
    public static LandNameController Inst;
    private bool isButtonShown;
    private Vector3 _buttonStartScale;


    public void Start()
    {
        Inst = this;
        // Resting height; hideButton parks the button 300 units below it and showButton tweens it
        // back.
        _enterLandButtonLocalY = EnterLandButton.transform.localPosition.y;
        // A forced hide uses a zero-length tween, so the button starts off-screen with no visible
        // slide.
        hideButton(true);

        EnterLandButton.onClick.AddListener(onClick);
        _buttonStartScale = EnterLandButton.transform.localScale;
    }

    private void onClick()
    {
        // The game result and scene id are reset before the map scene reloads for the chosen land.
        HiddenObjectGame.lastGameWasWon = false;
        HiddenObjectGame.scene_id = -1;

        Storage.CurrentLand = _index;
        SceneManager.LoadScene("map");
    }

    public void setLand(int a_index)
    {
        _caption = Translations.translate("land_"+a_index, null, false);
        _index = a_index;
        // The button appears only for a land that is unlocked and not already current. For
        // example, with CurrentLand 2 and UnlockedLands 3, index 3 shows it, while 2 and 4 hide
        // it.
        bool canEnterLand = _index != Storage.CurrentLand && _index <= Storage.UnlockedLands;
        bool isCurrentLand = a_index == Storage.CurrentLand;

        if (canEnterLand)
        {
            showButton();
        }
        else
        {
            hideButton();
        }

        // Index -1 is first looked up as "land_-1", and the result is then replaced here with an
        // empty caption.
        if (a_index == -1)
        {
            _caption = string.Empty;
        }

        //своего рода анимация демонстрирующая смену текста
        CanvasGroup.DOKill();
        // Killing running tweens first keeps quick land changes from stacking fades and scale
        // animations.
        label.transform.DOKill();

        CanvasGroup.DOFade(1, 0.2f);

        if (isCurrentLand)
        {
            // On the current land the group fades in, then fades out over 0.5s after fadeTime
            // seconds. Other lands keep the caption visible.
            CanvasGroup.DOFade(0, 0.5f).SetDelay(fadeTime);
        }
        label.transform.DOScaleY(0, 0.2f);
        // Only the shadow's tween triggers setLand2, so the text swap happens once, when both
        // labels reach zero height.
        label_shadow.transform.DOScaleY(0, 0.2f).OnComplete(setLand2);
    }

    private void hideButton(bool a_force = false)
    {
        float time = 0.2f; 
        if (a_force)
        {
            time = 0;
        }
        EnterLandButton.transform.DOLocalMoveY(_enterLandButtonLocalY - 300, time);
        // Disabling the Button component stops clicks while it slides away.
        EnterLandButton.enabled = false;
    }

    private void showButton()
    {
        EnterLandButton.transform.DOLocalMoveY(_enterLandButtonLocalY, 0.2f);
        EnterLandButton.enabled = true;
        // Restores the recorded scale, since DoFlashButton tweens it.
        EnterLandButton.transform.localScale = _buttonStartScale;

        if (flashNextButton)
        {
            flashNextButton = false;
            DoFlashButton();
        }
    }

    public void DoFlashButton()
    {
        // Fourteen yoyo loops of 0.3s make seven grow-and-shrink cycles over 4.2s. The even count
        // ends the tween at the starting scale.
        EnterLandButton.transform.DOScale(_buttonStartScale.x * 1.2f, 0.3f).SetLoops(14, LoopType.Yoyo);
    }

    public void autoSwapLand(int a_land)
    {
        // Pans toward portal 1 of the given land. The flag makes the button pulse once that land
        // comes into view and setLand shows it.
        MapController.Inst.centerOnPortal(1, true, a_land);
        flashNextButton = true;
    }

    void setLand2()
    {
        label.text = _caption;
        label_shadow.text = _caption;
        label.transform.DOScaleY(1, 0.4f);
        label_shadow.transform.DOScaleY(1, 0.4f);
    }

    void OnDestroy()
    {
        EnterLandButton.onClick.RemoveListener(onClick);
    }



}
