/*
 * Fades a vignette and chromatic-aberration filter in or out over half a second with DOTween.
 * TransitionIn enables the filter and tweens it up to full intensity before running the caller's
 * callback, and TransitionOut tweens it back down and disables it.
 */
using System;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using DG.Tweening;

public class CameraTransition : MonoBehaviour
{
    public VignetteAndChromaticAberration filter;
    private Action _action;

    // Start is called before the first frame update
    void Start()
    {
        // Start leaves the filter at zero intensity and switched off, so the first TransitionIn
        // fades up from nothing.
        filter.intensity = 0.0f;
        filter.enabled = false;
    }

    public void TransitionIn(Action a_callback)
    {
        filter.enabled = true;

        DOTween.To(() => filter.intensity, (x) => filter.intensity = x, 1f, 0.5f).SetEase(Ease.OutSine).OnComplete(() =>
        {
            a_callback();
        });
    }

    public void TransitionOut()
    {
        DOTween.To(() => filter.intensity, (x) => filter.intensity = x, 0.0f, 0.5f).SetEase(Ease.InSine).OnComplete(() =>
        {
            // The filter is switched off only once the fade-out finishes, so the effect never cuts
            // off abruptly.
            filter.enabled = false;
        });
    }
}
