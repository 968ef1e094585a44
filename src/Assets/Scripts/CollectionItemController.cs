/*
 * Drives one item slot's image, label and button from game state. Init stores the id and whether
 * the slot is mini, then calls UpdateState. UpdateState asks Storage, ItemsAndCollections and
 * Missions whether the item is owned, is a collection reward, lies in an unlocked portal or is a
 * reward of an active mission. It then picks one of three looks: full colour, dark silhouette or
 * question mark. Clicks open the item detail only when a CollectionScreen was passed in.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CollectionItemController : MonoBehaviour
{
    public Image itemImage;
    public TextMeshProUGUI label;
    public Button button;
    public Sprite QuestionMark;
    private string _id;
    private CollectionScreen _collectionScreen;
    internal bool inInventory = false;
    internal bool isLocatedInUnlockedPortal = false;
    internal bool isLocatedInActiveMission = false;
    internal bool isCollectionReward = false;
    private bool _isMini;

    public string id
    {
        get
        {
            return _id;
        }
    }

    internal void Init(CollectionItem a_item, CollectionScreen a_collectionScreen, bool a_isMini = false)
    {
        _id = a_item.id;
        _collectionScreen = a_collectionScreen;
        _isMini = a_isMini;

        label.text = a_item.name;

        UpdateState();

        if (_collectionScreen != null)
        {
            button.onClick.AddListener(OnClick);
        }
        else
        {
            button.enabled = false;
        }
	}

    internal void UpdateState(bool a_forceSilhouette = false)
    {
        // The flags set here are read by CollectionController to decide completeness and whether a
        // rune is available.
        inInventory = Storage.HasInventoryItem(_id, false);

        var collection = ItemsAndCollections.getCollectionWithReward(RewardParser.makeItemReward(_id));
        isCollectionReward = collection != null;

        // The flag is reset first, so an item whose portal has since become locked, or that has
        // left every portal, reads as false.
        isLocatedInUnlockedPortal = false;
        var portalId = Storage.findRewardInPortals(RewardParser.makeItemReward(_id));
        if (portalId != -1)
        {
            if (Storage.isSceneLocked(portalId, -1) == false)
            {
                isLocatedInUnlockedPortal = true;
            }
        }

        var mission = Missions.getActiveMissionWithReward(RewardParser.makeItemReward(_id));
        isLocatedInActiveMission = mission != null;


        // Owned items show in full colour. Items the player can find out about show as a 60% black
        // silhouette with their name. All other items show only a faint question mark, and their
        // label is hidden.
        if (inInventory)
        {
            itemImage.color = new Color(1, 1, 1, 1);
            itemImage.sprite = ItemsInAtlas.Inst.getItemSprite(_id, _isMini);
            label.gameObject.SetActive(true);
        }
        else if (isLocatedInUnlockedPortal || isLocatedInActiveMission || isCollectionReward || a_forceSilhouette)
        {
            itemImage.color = new Color(0, 0, 0, 0.6f);
            itemImage.sprite = ItemsInAtlas.Inst.getItemSprite(_id, _isMini);
            label.gameObject.SetActive(true);
        }
        else
        {
            itemImage.sprite = QuestionMark;
            itemImage.color = new Color(0, 0, 0, 0.25f);
            label.gameObject.SetActive(false);
        }
    }

    private void OnClick()
    {
        // The label is hidden only in the question-mark state, so unknown items cannot be opened.
        if (label.gameObject.activeSelf)
        {
            _collectionScreen.showItemDetail(_id);
        }
    }
}
