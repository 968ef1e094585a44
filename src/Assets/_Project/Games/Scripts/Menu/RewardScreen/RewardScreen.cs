/*
 * Shows one reward at a time in a popup, optionally as a slot-machine spin that scrolls through
 * the other possible rewards before landing on the won one. Callers either call Init directly or
 * queue rewards through InitMultiReward, and each time the screen is disabled OnDisable pops the
 * next queued reward. Init sets up the buttons and waits a_delay before delayedInit fills the
 * texts and, when a remaining-rewards list is given, builds the slots and tweens SlotOffset down
 * to zero. When the spin ends, stopSlots shows the close button and possibly a bonus button, which
 * plays a rewarded ad and spins again for another reward.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardScreen : MonoBehaviour
{
    public GameObject[] ExtraScreens;
    public Button CloseButton;
    public Button BonusButton;
    public RewardController rewardController;
    public TextMeshProUGUI caption;
    public TextMeshProUGUI description;
    /// <summary>
    /// Possible rewards shown as decoy slots; null means no spin. delayedInit shuffles the caller's
    /// list itself in place.
    /// </summary>
    private List<string> _remainingRewards;
    private string _reward;
    private RewardSource _source;
    /// <summary>
    /// Index 0 is always rewardController holding the won reward; indices 1 and up are clones
    /// showing the decoys.
    /// </summary>
    private List<RewardController> _RewardSlots;
    private float _slotOffset;
    private bool _useSlots;
    private float _rewardBaseScale;
    private Tweener _slotTween;
    /// <summary>
    /// Queue of rewards still to show. It starts empty so the Count checks in Init work when only
    /// single rewards are used. InitMultiReward stores the caller's list reference, so popping here
    /// also shrinks that list.
    /// </summary>
    private List<string> _multiReward = new List<string>();

    /// <summary>
    /// Setting the offset immediately repositions and rescales every slot, which is how the DOTween
    /// in startSlots animates the strip.
    /// </summary>
    public float SlotOffset
    {
        get
        {
            return _slotOffset;
        }
        set
        {
            _slotOffset = value;
            UpdateSlotScroll();
        }
    }

    public enum RewardSource
    {
        game,
        queue,
        minigame,
        collection,
        mission,
        chest,
        shop
    }

    public void InitMultiReward(List<string> a_rewards, RewardSource a_source)
    {
        _multiReward = a_rewards;
        _source = a_source;
        TryNextReward();
    }

    /// <summary>
    /// Pops the first queued reward and shows it with no delay. With an empty queue it does
    /// nothing, which ends the chain started by InitMultiReward and continued by OnDisable.
    /// </summary>
    private void TryNextReward()
    {
        if(_multiReward.Count > 0)
        {
            string reward = _multiReward[0];
            _multiReward.RemoveAt(0);

            Init(reward, _source, 0.0f);
        }
    }

    /// <summary>
    /// Resets the per-reward state and the buttons, then defers the visible setup to delayedInit
    /// after a_delay seconds. With a remaining list the close button stays hidden until stopSlots
    /// runs at the end of the spin. The bonus button is hidden in both cases.
    /// </summary>
    public void Init(string a_reward, RewardSource a_source, float a_delay, List<string> a_remainingRewards = null)
    {
        _source = a_source;
        _reward = a_reward;
        _remainingRewards = a_remainingRewards;
        _usedBonus = false;
        CloseButton.enabled = true;
        BonusButton.enabled = true;
        if (a_remainingRewards == null)
        {
            CloseButton.gameObject.SetActive(true);
            BonusButton.gameObject.SetActive(false);
        }
        else
        {
            CloseButton.gameObject.SetActive(false);
            BonusButton.gameObject.SetActive(false);
        }

        GlobalUICanvas.Inst.PanelIsOpen("rewardScreen");
        DOVirtual.DelayedCall(a_delay, delayedInit);

        // The extra screens show how many queued rewards are still waiting behind this one, capped
        // at two. Example: InitMultiReward with three rewards pops one and leaves two, so both are
        // shown.
        if(_multiReward.Count >= 2)
        {
            ExtraScreens[0].SetActive(true);
            ExtraScreens[1].SetActive(true);
        }
        else if(_multiReward.Count == 1)
        {
            ExtraScreens[0].SetActive(true);
            ExtraScreens[1].SetActive(false);
        }
        else
        {
            ExtraScreens[0].SetActive(false);
            ExtraScreens[1].SetActive(false);
        }
    }
    /// <summary>
    /// Set once the ad roll has been taken for the current reward. It blocks a second bonus and
    /// keeps the game caption through the re-spin. Init clears it.
    /// </summary>
    private bool _usedBonus;
    private void delayedInit()
    {
        string captionText = string.Empty;
        string descriptionText = string.Empty;
        gameObject.SetActive(true);
        // The queue and minigame sources have no case, so their caption and description are set to
        // empty strings. For game after a bonus roll, the current texts are kept.
        switch(_source)
        {
            case RewardSource.game:
                if(!_usedBonus)
                {
                    captionText = Translations.translate("reward_screen_level_complete_caption");
                    descriptionText = Translations.translate("reward_screen_level_complete_description");
                }
                else
                {
                    captionText = caption.text;
                    descriptionText = description.text;
                }

                break;
            case RewardSource.collection:
                captionText = Translations.translate("reward_screen_collection_complete_caption");
                descriptionText = Translations.translate("reward_screen_collection_complete_description");
                break;
            case RewardSource.mission:
                captionText = Translations.translate("reward_screen_mission_complete_caption");
                descriptionText = Translations.translate("reward_screen_mission_complete_description");
                break;
            case RewardSource.chest:
                captionText = Translations.translate("reward_screen_chest_caption");
                descriptionText = Translations.translate("reward_screen_chest_description");
                break;
            case RewardSource.shop:
                captionText = Translations.translate("reward_screen_shop_caption");
                descriptionText = Translations.translate("reward_screen_shop_description");
                break;
        }

        caption.text = captionText;
        description.text = descriptionText;
        rewardController.Init(_reward);
        // Destroys every sibling after index 0 under the reward's parent, such as slot clones left
        // from an earlier spin. Only the first child survives, so rewardController must be that
        // child.
        for (int i = rewardController.transform.parent.childCount - 1; i >= 1; i--)
        { 
            Destroy(rewardController.transform.parent.GetChild(i).gameObject);
        }
        if (_remainingRewards != null)
        {
            _RewardSlots = new List<RewardController>();
            _useSlots = true;
            Debug.Log("reward: " + _reward);
            // Every slot starts at the winner's anchored position. UpdateSlotScroll then moves
            // only their x.
            RectTransform t = rewardController.GetComponent<RectTransform>();
            rewardController.AnchoredPosition = t.anchoredPosition;
            _RewardSlots.Add(rewardController);
            rewardController.hideLabel();
            _rewardBaseScale = rewardController.transform.localScale.x;
            // Shuffles by moving a randomly picked element to the end 20 times, so the decoy order
            // changes between spins.
            for (int i = 0; i < 20; i++)
            {
                int u = UnityEngine.Random.Range(0, _remainingRewards.Count - 1);
                string item = _remainingRewards[u];
                _remainingRewards.RemoveAt(u);
                _remainingRewards.Add(item);
            }
            foreach (string str in _remainingRewards)
            {
                GameObject go = Instantiate(rewardController.gameObject, rewardController.transform.parent);
                RewardController rw = go.GetComponent<RewardController>();
                rw.Init(str);
                rw.hideLabel();
                rw.AnchoredPosition = t.anchoredPosition;
                _RewardSlots.Add(rw);
            }

            // Starting at 10000 and easing to 0 over 3 to 4 seconds wraps the strip many times and
            // slows it onto slot 0. Slot 0 sits at x 0 when the offset is 0.
            SlotOffset = 10000.0f;
            startSlots();
        }
    }

    private void startSlots()
    {
        _slotTween = DOTween.To(() => SlotOffset, (x) => SlotOffset = x, 0, UnityEngine.Random.Range(3.0f, 4.0f)).SetEase(Ease.OutCubic).OnComplete(stopSlots);
    }

    /// <summary>
    /// Puts slot i at offset + i*250, then wraps it left by the strip length count*250 until it is
    /// no further right than half that length. Scale drops by 1 for every 400 units away from the
    /// centre. Example with 4 slots: the cap is 500, and at offset 0 slot 3 lands at 750. It wraps
    /// to -250 and gets scale base - 0.625.
    /// </summary>
    private void UpdateSlotScroll()
    {
        int count = _RewardSlots.Count;
        float offset = 250;
        float offsetCap = count * 0.5f * offset;
        Vector3 v;
        v = new Vector3();
        for (int i = 0; i < count; i++)
        {
            _RewardSlots[i].AnchoredPositionX = _slotOffset + i * offset;

            while (_RewardSlots[i].AnchoredPositionX  > offsetCap)
            {
                _RewardSlots[i].AnchoredPositionX -= count * offset;
            }
            v.x = v.y = _rewardBaseScale - Mathf.Abs(_RewardSlots[i].AnchoredPositionX) / 400.0f;
            _RewardSlots[i].transform.localScale = v;
        }
    }

    /// <summary>
    /// Runs only when the spin tween completes. In slot mode it snaps to offset 0, reveals the
    /// winner's label and fades out the decoys. This is the only place the bonus button is shown,
    /// so a single reward without slots never offers it.
    /// </summary>
    private void stopSlots()
    {
        if (_useSlots)
        {
            _slotTween = null;
            SlotOffset = 0;
            _RewardSlots[0].showLabel();
            for (int len = _RewardSlots.Count, i = 1; i < len; i++)
            {
                _RewardSlots[i].fadeAway();
            }
        }
        _useSlots = false;
        CloseButton.gameObject.SetActive(true);

        // The bonus roll is withheld when the reward is a collection item that completes its
        // collection (its collection reward follows instead), when it is a rune or gem, when the
        // bonus was already used, or when no rewarded ad is ready.
        bool showBonus = true;
        if(RewardParser.isCollectionItem(_reward))
        {
            string itemName = RewardParser.getIdForReward(_reward);

            string colId;
            Collection collection;

            var colReward = ItemsAndCollections.CollectionRewardFor(itemName, out colId, out collection);

            if(colReward != string.Empty)
            {
                showBonus = false;
            }
        }

        if(RewardParser.isRuneOrGem(_reward))
        {
            showBonus = false;
        }
        if(_usedBonus)
        {
            showBonus = false;
        }
        if(!FGLEnhance.IsRewardedAdReady("NEUTRAL"))
        {
            showBonus = false;
        }

        if(showBonus)
        {
            BonusButton.gameObject.SetActive(true);
        }

    }
    /// <summary>
    /// Both buttons are disabled first, so a second click cannot grant the reward twice. For a real
    /// scene id, the portal's empty flag is recomputed from storage after the reward is granted.
    /// </summary>
    public void onClose()
    {
        CloseButton.enabled = false;
        BonusButton.enabled = false;
        processReward();
        gameObject.GetComponent<PopupEffect>().disable();
        MapPanAndZoom.locked = false;
        if (HiddenObjectGame.scene_id >= 0)
        {
            MapController.Inst.GetPortal(HiddenObjectGame.scene_id).GetComponent<Portal>().IsEmpty = Storage.IsPortalEmpty(HiddenObjectGame.scene_id, -1); ;
        }
        DOVirtual.DelayedCall(1f, uglyTutorialHack);
    }

    /// <summary>
    /// Hides both buttons and plays a rewarded ad. Both failure callbacks close the screen, which
    /// grants the current reward without a roll.
    /// </summary>
    public void onRollAgain()
    {
        BonusButton.enabled = false;
        CloseButton.enabled = false;
        _usedBonus = true;

        CloseButton.gameObject.SetActive(false);
        BonusButton.gameObject.SetActive(false);

        AdHandler.ShowRewardedAd("NEUTRAL", OnRewardGranted, OnRewardFail, OnRewardFail);
    }

    private void OnRewardFail()
    {
        onClose();
    }

    /// <summary>
    /// After a watched ad the current reward is granted first. Two seconds later a new reward is
    /// drawn for the same scene and spun.
    /// </summary>
    private void OnRewardGranted(FGLEnhance.RewardType arg1, int arg2)
    {
        string eventname = "watched_rewarded_ad";
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("from", "reward_screen");
        Track.Event(eventname, param);

        processReward();
        DOVirtual.DelayedCall(2.0f, delayedRollAgain);
        CloseButton.enabled = true;
    }

    /// <summary>
    /// Draws a fresh portal reward and remaining list for the last played scene, fades the old
    /// decoys back in and reruns delayedInit. delayedInit rebuilds the slots and starts a new spin,
    /// while _usedBonus keeps the game caption and blocks another bonus.
    /// </summary>
    private void delayedRollAgain()
    {

        _reward = RewardParser.obtainPortalReward(HiddenObjectGame.scene_id);
        _remainingRewards = Storage.getPortalRewards(HiddenObjectGame.scene_id, -1, true);
        rewardController.Init(_reward);
        for (int len = _RewardSlots.Count, i = 1; i < len; i++)
        {
            _RewardSlots[i].fadeIn();
        }
        delayedInit();
    }

    /// <summary>
    /// The image is cloned at the same world position and moved under this screen's parent, so the
    /// copy handed to ProcessReward is not a child of the popup. The original is hidden so the
    /// reward does not appear twice.
    /// </summary>
    private void processReward()
    {
        GameObject obj = Instantiate(rewardController.GetImageObject(), rewardController.GetImageObject().transform);
        obj.transform.position = rewardController.GetImageObject().transform.position;
        obj.transform.SetParent(transform.parent);
        rewardController.GetImageObject().SetActive(false);

        SceneController.ProcessReward(obj, _reward);
    }

    private void uglyTutorialHack()
    {
        if (TutorialPopup.Inst.show("tutorial_show_first_portal"))
        {
            MapController.Inst.HighLightPortal(0);
        }
    }

    /// <summary>
    /// Marks the panel closed and shows the next queued reward, if there is one.
    /// </summary>
    private void OnDisable()
    {
        GlobalUICanvas.Inst.PanelIsClosed("rewardScreen");
        TryNextReward();
    }
}
