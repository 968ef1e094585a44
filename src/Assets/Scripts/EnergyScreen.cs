/*
 * Offered when energy is short before a level. It lists three energy shop items and a free quick
 * charge through a rewarded ad, and starts the level for the stored portal once energy reaches the
 * per-play cost. Init stores the portal and highlight item, reloads the shop entries, and shows
 * the panel after the given delay. Each purchase result re-checks energy: it closes and starts the
 * level when there is enough, and reloads the entries otherwise.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnergyScreen : MonoBehaviour
{
    public ShopEntryController Entry1;
    public ShopEntryController Entry2;
    public ShopEntryController Entry3;
    public TextMeshProUGUI QuickChargeAvailable;
    public GameObject QuickChargeButton;

    private System.Action _startGameCallback;
    private int _portalID;
    private string _highlightItem;

    public void Init(int a_portalID, System.Action a_callback, float a_delay, string a_highlightItem)
    {
        _startGameCallback = a_callback;
        _portalID = a_portalID;
        _highlightItem = a_highlightItem;
        reloadShopEntries();

        // The panel becomes visible only after a_delay, though the rest of Init runs immediately.
        DOVirtual.DelayedCall(a_delay, () => { gameObject.SetActive(true); });

        TutorialPopup.Inst.show("tutorial_first_no_energy");

        GlobalUICanvas.Inst.PanelIsOpen("energyScreen");

        // The quick charge button is offered only if an ad is ready at the moment Init runs.
        if (FGLEnhance.IsRewardedAdReady("NEUTRAL"))
        {
            QuickChargeAvailable.text = Translations.translate("energy_screen_quickcharge_free");
            QuickChargeAvailable.color = Color.white;
            QuickChargeButton.SetActive(true);
        }
        else
        {
            QuickChargeAvailable.text = Translations.translate("energy_screen_quickcharge_unavailable");
            QuickChargeAvailable.color = Color.red;
            QuickChargeButton.SetActive(false);
        }
    }

    private void onButtonClicked()
    {
        if (Storage.Energy >= Storage.EnergyPerPlay)
        {
            OnClose();
        }
        else
        {
            reloadShopEntries();
        }
    }

    private void reloadShopEntries()
    {
        // The same handler is passed for both callbacks of each entry, so any outcome re-checks
        // energy.
        Entry1.Init(ItemsAndCollections.getItem("energy_50"), "energy_screen", onButtonClicked, onButtonClicked);        
        Entry2.Init(ItemsAndCollections.getItem("energy_100"), "energy_screen", onButtonClicked, onButtonClicked);
        Entry3.Init(ItemsAndCollections.getItem("unlimited_energy"), "energy_screen", onButtonClicked, onButtonClicked);
    }

    public void OnClickCharge()
    {
        showRewardedAd();
    }
    
    public void OnClose()
    {
        PopupEffect p = GetComponent<PopupEffect>();
        if (p != null)
        {
            p.disable();
        }
        // Closing with too little energy hides the panel without starting the level.
        if (Storage.Energy >= Storage.EnergyPerPlay)
        {
            SceneController.Inst.onLevelStart(_portalID, 1, _highlightItem);
        }
    }

    private void showRewardedAd()
    {
        FGLEnhance.ShowRewardedAd("NEUTRAL", OnRewardGranted, OnRewardFail, OnRewardFail);
    }

    private void OnRewardFail()
    {

    }

    private void OnRewardGranted(FGLEnhance.RewardType arg1, int arg2)
    {
        // After logging the ad, adds half of MaxEnergy truncated to an int (a max of 25 gives 12),
        // refreshes the top bar and closes, which starts the level if energy now suffices.
        Track.Event("watched_rewarded_ad", new System.Collections.Generic.Dictionary<string, object>{
            {"from", "energy_screen"},
        });

        // Give reward
        Storage.Energy += (int)(Storage.MaxEnergy * 0.5f);
        TopBar.Inst.updateEnergy();
        OnClose();
    }

    void OnDisable()
    {
        GlobalUICanvas.Inst.PanelIsClosed("energyScreen");
    }
}
