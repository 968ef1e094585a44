/*
 * Builds the screen that lists every collection and routes item lookups and detail requests. Init
 * sets the static instance and, on its first call only, creates a CollectionController for each
 * collection, sizes the panel and runs UpdateState. UpdateState refreshes every row and lights the
 * collection button when any row has a rune available. locateItem sends the player to wherever an
 * item can be obtained. showItemDetail decides whether the detail view offers buying and a price.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class CollectionScreen : MonoBehaviour
{
    public GameObject collectionPrefab;
    public RectTransform CollectionRectTransform;
    public RectTransform TopBarRectTransform;
    public MapController mapController;
    public ScrollRect scrollRect;
    public ScrollViewEx ScrollViewEx;
    public CollectionButtonController CollectionButtonController;

    private bool _isInitDone = false;

    public static CollectionScreen Inst;
    
    private List<CollectionController> _collectionControllers = new List<CollectionController>();
    private RectTransform _rectTransform;

    internal void Init()
    {
        // Inst is reassigned on every call, but the rows are built only once, guarded by
        // _isInitDone.
        Inst = this;

        _rectTransform = GetComponent<RectTransform>();
        if (_isInitDone == false)
        {
            var pos = _rectTransform.localPosition;
            pos.x = 0;
            _rectTransform.localPosition = pos;


            var size = _rectTransform.sizeDelta;

            foreach (var col in ItemsAndCollections.collections)
            {
                var inst = Instantiate(collectionPrefab, transform);
                var collectionController = inst.GetComponent<CollectionController>();
                inst.transform.localScale = new Vector3(1, 1, 1);

                collectionController.Init(col, this);
                size.y = inst.GetComponent<RectTransform>().localPosition.y + inst.GetComponent<RectTransform>().sizeDelta.y / 2f;

                _collectionControllers.Add(collectionController);
            }

            var collectionSize = CollectionRectTransform.sizeDelta;
            // The visible collection panel is made 300 units shorter than the top bar.
            collectionSize.y = TopBarRectTransform.sizeDelta.y - 300;
            CollectionRectTransform.sizeDelta = collectionSize;

            UpdateState();
            
            _isInitDone = true;
        }
    }

    
    public void locateItem(string a_id, bool a_autoShowPortalsAndMissions)
    {
        var item = ItemsAndCollections.getItem(a_id);
        Mission mission_to_be_shown = null;


        string item_reward = RewardParser.makeItemReward(a_id);


        var activeMission = Missions.getActiveMissionWithReward(RewardParser.makeItemReward(item.id));
        if (activeMission != null)
        {
            mission_to_be_shown = activeMission;
        }

        var lPortalId = Storage.findRewardInPortals(item_reward);

        // Where to go is chosen in priority order: an active mission that rewards the item, then a
        // portal that contains it, and otherwise the item's slot on this screen.
        if (mission_to_be_shown != null)
        {
            MissionQueueController.Inst.Highlight(mission_to_be_shown);
            if (a_autoShowPortalsAndMissions)
            {
                MissionPopup.Inst.show(mission_to_be_shown);
            }
        }
        else if (lPortalId != -1)
        {
            TopBarRectTransform.GetComponent<TopBar>().Close();
            mapController.HighLightPortal(lPortalId, true, -1);
            if (a_autoShowPortalsAndMissions)
            {
                SceneController.Inst.onLevelStart(lPortalId, 1.0f, item_reward);
            }
        }
        else
        {
            TopBarRectTransform.GetComponent<TopBar>().Open();
            var itemTransform = GameObject.Find(item_reward).transform;
            // Two parents up from the found object is taken as the collection row, whose anchored
            // y sets the scroll position.
            var collectionTransform = itemTransform.parent.parent.GetComponent<RectTransform>();
            // InverseLerp maps y = 0 to 0 and y = -height to 1, and subtracting from 1 matches
            // ScrollRect, where 1 is the top. For example, a height of 2000 and y = -500 give 1 -
            // 0.25 = 0.75.
            float scrollPosition = 1-Mathf.InverseLerp(0, -_rectTransform.sizeDelta.y, collectionTransform.anchoredPosition.y);

            scrollRect.verticalNormalizedPosition = scrollPosition;
            
            var itemTransform2 = itemTransform.transform.Find("Item");
            // Fourteen yoyo loops make seven grow-and-shrink pulses to 1.5x, ending at the
            // starting scale.
            itemTransform2.DOScale(1.5f, 0.3f).SetEase(Ease.OutCirc).SetLoops(14, LoopType.Yoyo);
            ScrollViewEx.SnapTo(itemTransform.GetComponent<RectTransform>());

        }
    }

    internal void UpdateState()
    {
        var highlightCollection = false;
        foreach (var controller in _collectionControllers)
        {
            controller.UpdateState();
            if (controller.runeAvailable)
            {
                highlightCollection = true;
            }
        }
        CollectionButtonController.Init(highlightCollection);
    }

    internal void showItemDetail(string a_id, bool a_force_no_buy = false, bool a_force_return_to_map = false, Mission a_return_to_mission = null, bool a_is_collection_reward = false, int a_portalId = -1)
    {
        var item = ItemsAndCollections.getItem(a_id);
        bool show_buy = false;

        bool collectionRewardExists = ItemsAndCollections.doesCollectionRewardExist(RewardParser.makeItemReward(a_id));
        var lPortalId = Storage.findRewardInPortals(RewardParser.makeItemReward(a_id));
        

        // The base rule is buying with no price for collection rewards, and buying with a price
        // for items in unlocked portals. Items in locked portals, or in no portal, cannot be
        // bought.
        if (collectionRewardExists)
        {
            show_buy = true;
        }
        else if (lPortalId == -1){
            show_buy = false; //the item is not found in portals, so can't buy
        } else if (Storage.isSceneLocked(lPortalId, -1) == false) {
            //if the item is in portals, then we show buy button if the portal is unlocked for buying. In case 
            //the portal is locked, then the item price from the collections should not be shown.
            show_buy = true;
        }

        bool show_price = show_buy;
        if (collectionRewardExists)
            show_price = false;

        bool return_to_collection_screen = true;

        if (a_force_return_to_map)
            return_to_collection_screen = false;

        // The overrides below apply in order, and a later one wins. Forcing no buy only hides the
        // price. An active mission allows buying without a price. Being a collection reward turns
        // both off.
        if (a_force_no_buy)
            show_price = false;

        var activeMission = Missions.getActiveMissionWithReward(RewardParser.makeItemReward(item.id));
        if (activeMission != null)
        {
            show_buy = true;
            show_price = false;
        }

        if (a_is_collection_reward)
        {
            show_buy = false;
            show_price = false;
        }

        ItemDetail.Inst.Show(a_id, return_to_collection_screen, show_buy, show_price, a_return_to_mission, a_is_collection_reward, a_portalId);
    }

    internal void open()
    {
        Init();
        
        CollectionRectTransform.gameObject.SetActive(true);

        // The second tutorial is shown only after more than three scenes have started and the
        // first tutorial has been recorded as shown.
        TutorialPopup.Inst.show("tutorial_first_collection_open");
        if (Storage.ScenesStarted > 3 && Storage.hasTutorialBeenShown("tutorial_first_collection_open"))
        {
            TutorialPopup.Inst.show("tutorial_second_collection_open");
        }
    }

    internal void close()
    {
        CollectionRectTransform.gameObject.SetActive(false);
    }
}
