/*
 * Animates a popup in when its object is enabled and out through disable, fading an optional black
 * backdrop alongside. The scale tweens and fades use unscaled time, so they run while the game is
 * paused. disable deactivates the object after 0.25 seconds. forceVisible cancels that pending
 * call and any scaling, then snaps the popup fully shown.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupEffect : MonoBehaviour {

    public RectTransform popupObject;
    private Vector3 startScale;

    public Image black;

    Tween delayedCall;

    void Awake() {
        startScale = popupObject.localScale;
    }

    void OnEnable() {
        // Starts at 30% of the scale recorded in Awake.
        popupObject.localScale = startScale * 0.3f;
        popupObject.DOScale(startScale, 0.5f).SetEase<Tweener>(Ease.OutBack).SetUpdate(true);
        delayedCall = null;
        if (black != null) {
            black.canvasRenderer.SetAlpha(0);
            black.CrossFadeAlpha(1, 0.3f, true);
        }
    }

    public void disable() {
        popupObject.DOScale(startScale * 0.3f, 0.25f).SetEase<Tweener>(Ease.InBack).SetUpdate(true);

        if (black != null) {
            black.CrossFadeAlpha(0, 0.25f, true);
        }

        delayedCall = DOVirtual.DelayedCall(0.25f, () => {
            gameObject.SetActive(false);
        });
    }

    public void forceVisible() {
        popupObject.DOKill();

        delayedCall?.Kill();
        delayedCall = null;

        popupObject.localScale = startScale;
        if (black != null) {
            black.CrossFadeAlpha(1, 0, true);
        }

    }
}
