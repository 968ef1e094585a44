/*
 * Pre-level popup for one portal of the current land. If energy is short, Init hands the same
 * arguments to the energy screen and stops. Otherwise it fills the header, search mode and item
 * count, then shows either reward icons or an empty-portal message with alternative buttons. It
 * adds button listeners, reports the panel open and activates itself after a delay. Starting a
 * level deducts energy and runs the callback. OnDisable removes the listeners and reports the
 * panel closed, so each Init must be followed by a disable before the next Init, or each click
 * would run its handler twice.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelStartScreen : MonoBehaviour
{
    public GameObject rewardPrefab;
    public GameObject panel;
    public GameObject PanelHolder;
    public GameObject LevelEmptyText;

    public Button startButton;
    public Button backButton;
    public Button takeMeHereButton;
    public Button playAnywayButton;


    public TextMeshProUGUI energy;
    public TextMeshProUGUI startButtonCaption;
    public TextMeshProUGUI playModeValue;
    public TextMeshProUGUI itemCountValue;
    public TextMeshProUGUI header;
    public TextMeshProUGUI portal_is_empty;
    public TextMeshProUGUI Mastery;
    public ProgressBarController ProgressBarController;

    public void Init(int a_portalID, Action a_callback, float a_delay, string a_highlightItem)
    {
        if (Storage.Energy < Storage.EnergyPerPlay)
        {
            SceneController.Inst.EnergyScreen.Init(a_portalID, a_callback, a_delay, a_highlightItem);
            return;
        }

        _startGameCallback = a_callback;
        _portalID          = a_portalID;

        // Portal ids start at 0, so the header shows id + 1.
        header.text = Translations.translate("level_start_screen_caption", new string[] { (a_portalID + 1).ToString() });

        // The scene id is set as soon as the popup is filled, before the player confirms.
        HiddenObjectGame.scene_id = _portalID;

        DifficultySettings diff = new DifficultySettings(a_portalID, Storage.CurrentLand, false);

        string playMode = string.Empty;
        // A result of -1 means no recommendation, which hides the take-me-here button below.
        _recommendedPortal = Storage.getRandomPortalWithItems(_portalID);
        switch (diff.searchMode)
        {
            case SearchMode.images:
                playMode += Translations.translate("play_mode_normal");
                break;
            case SearchMode.words:
                playMode += Translations.translate("play_mode_words");
                break;
            case SearchMode.shadows:
                playMode += Translations.translate("play_mode_shadow");
                break;
            default:
                break;
        }

        if (diff.playMode == PlayMode.mirror)
        {
            playMode += ", " + Translations.translate("play_mode_mirrored");
        }

        playModeValue.text = playMode;

        itemCountValue.text = string.Empty + diff.ItemsToSearch;

        //destroy all reward icons
        foreach (Transform child in panel.transform)
        {
            // Destroy takes effect at the end of the frame, so old icons are gone before the popup
            // is seen.
            Destroy(child.gameObject);
        }          

        //скрывать иконки, и менять сообщение
        if (Storage.IsPortalEmpty(a_portalID))
        {
            LevelEmptyText.SetActive(true);
            PanelHolder.SetActive(false);
            startButton.gameObject.SetActive(false);
            playAnywayButton.gameObject.SetActive(true);

            if (_recommendedPortal == -1)
            {
                takeMeHereButton.gameObject.SetActive(false);
            }
            else
            {
                takeMeHereButton.transform.GetComponentInChildren<TextMeshProUGUI>().text = Translations.translate("level_start_screen_play_ask_fiona");
                takeMeHereButton.gameObject.SetActive(true);
            }

            // An empty portal can't be replayed if it is the highest unlocked one, except at index
            // 19. In that case only the message is shown.
            if (Storage.getHighestUnlockedScene() == a_portalID && a_portalID != 19)
            {
                playAnywayButton.gameObject.SetActive(false);
                portal_is_empty.text = Translations.translate("level_start_empty_can_not_play");
            }
            else
            {
                portal_is_empty.text = Translations.translate("level_start_empty_can_play");
            }
        }
        else
        {
            startButton.gameObject.SetActive(true);
            playAnywayButton.gameObject.SetActive(false);
            takeMeHereButton.gameObject.SetActive(false);
            LevelEmptyText.SetActive(false);
            PanelHolder.SetActive(true);

            List<string> rewards = Storage.getPortalRewards(a_portalID, -1, false);
            foreach (string reward in rewards)
            {
                GameObject item = Instantiate(rewardPrefab, panel.transform);
                RewardController controller = item.GetComponent<RewardController>();

                controller.Init(reward, CollectionScreen.Inst, false, onRewardClick);
                item.transform.localScale = new Vector3(1,1,1);


                // The requested item is highlighted among the rewards.
                if (reward == a_highlightItem)
                {
                    controller.Highlight = true;
                }
            }
        }

        energy.text = string.Empty+Storage.EnergyPerPlay;
        startButtonCaption.text = Translations.translate("level_start_screen_start_level");

        this.ProgressBarController.Init(a_portalID, -1);


        startButton.onClick.AddListener(OnClickStart);
        playAnywayButton.onClick.AddListener(OnClickStart);
        takeMeHereButton.onClick.AddListener(OnTakeMeHere);

        GlobalUICanvas.Inst.PanelIsOpen("levelStart");

 

       
        // The popup appears only after a_delay seconds, but its listeners are active already.
        DOVirtual.DelayedCall(a_delay, () => gameObject.SetActive(true));
    }

    private void OnTakeMeHere()
    {
        GetComponent<PopupEffect>().disable();

        //показать попап фионы
        DOVirtual.DelayedCall(0.5f, () => FionaPopup.Inst.show());
    }

    private void OnClickStart()
    {
        // Energy is taken only on confirmation, not when the popup opens.
        Storage.Energy -= Storage.EnergyPerPlay;
        _startGameCallback();
    }

    private void OnDisable()
    {
        startButton.onClick.RemoveListener(OnClickStart);
        playAnywayButton.onClick.RemoveListener(OnClickStart);
        takeMeHereButton.onClick.RemoveListener(OnTakeMeHere);
        GlobalUICanvas.Inst.PanelIsClosed("levelStart");
    }

    private Action _startGameCallback;
    private int _portalID;
    private int _recommendedPortal;

    private void onRewardClick(string a_id)
    {
        Debug.Log("onRewardClick: "+a_id);

        //прячим попап,
        GetComponent<PopupEffect>().disable();

        bool showLocation = true;
        // Gem rewards open their detail view without a location.
        if (a_id.StartsWith("gem_"))
        {
            showLocation = false;
        }
        ItemDetail.Inst.Show(a_id, false, false, showLocation, null, false, _portalID);
    }
}
