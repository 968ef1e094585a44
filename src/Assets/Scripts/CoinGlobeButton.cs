/*
 * Shows the coin globe's state on its map button: the coin fill height, a pulsing alert when full,
 * and a desaturated look while the globe is locked. Start publishes the instance that CoinGlobe
 * and Flash use, so Start must run before they do. While locked, opening is refused with a
 * tutorial popup instead.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class CoinGlobeButton : MonoBehaviour
{
    public GameObject CoinGlobe;
    public GameObject CoinAlert;
    public _2dxFX_ColorChange Desaturation1;
    public _2dxFX_ColorChange Desaturation2;
    public float MaxValue;
    public float MinValue;
    public RectTransform Coins;

    private float _startScale;

    public static CoinGlobeButton Inst;

    private void Start()
    {
        Inst = this;
        _startScale = CoinAlert.transform.localScale.x;
        updateState();
    }
    
    public void updateState()
    {
        bool full = Storage.MaxGlobeCoins == Storage.CoinsInGlobe;
        // A locked globe never shows the full alert, even when the stored counts match.
        if(IsCoinGlobeLocked) {
            full = false;
            saturate(0);
        } else {
            saturate(1);
        }
        activateAlert(full);
        Vector2 a = Coins.anchoredPosition;
        float f = (float)Storage.CoinsInGlobe / (float)Storage.MaxGlobeCoins;
        a.y = Mathf.Lerp(MinValue, MaxValue, f);
        Coins.anchoredPosition = a;
    }

    public void openCoinGlobeWindow()
    {
        if(IsCoinGlobeLocked) {
            TutorialPopupSmall.Inst.show(Translations.translate("coin_globe_locked"), 3, true, true);
        } else {
            activateAlert(false);
            CoinGlobe.SetActive(true);
        }
    }

    public void activateAlert(bool a_active)
    {
        // Killing running tweens first stops a second yoyo loop from stacking when the alert is
        // reactivated. Resetting the scale makes each loop grow from the same base.
        CoinAlert.transform.DOKill();
        if (a_active)
        {
            CoinAlert.SetActive(true);
            CoinAlert.transform.localScale = new Vector3(_startScale, _startScale, _startScale);
            CoinAlert.transform.DOScale(_startScale + 0.3f, 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
        }
        else
        {
            CoinAlert.SetActive(false);
        }
    }
    
    public static bool IsCoinGlobeLocked {
        get {
            // The globe counts as unlocked once getHighestUnlockedScene(0) returns 9 or more.
            return Storage.getHighestUnlockedScene(0) < 9;
        }
    }

    public static void Flash() 
    {
        Inst.saturate(1);
        // Six yoyo half-loops of 0.4 s shrink and restore the button three times, ending at its
        // original scale.
        Inst.transform.DOScale(0.7f, 0.4f).SetLoops(6, LoopType.Yoyo);
    }

    private void saturate(float a_value = 1)
    {
        Desaturation1._Saturation = a_value;
        Desaturation2._Saturation = a_value;
        Desaturation1.CallUpdate();
        Desaturation2.CallUpdate();
    }
}
