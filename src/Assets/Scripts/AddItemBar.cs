/*
 * Slides a collection bar in from a hidden position, flies a reward image into the matching
 * collection slot, pulses that slot and slides the bar back out. Init must run first to record the
 * shown and hidden positions. addItem then chains FlyItem, showItemInPlace and closeThis through
 * tween completion callbacks and a delayed call, which share the item ID, image and slot
 * controller through fields.
 */
using UnityEngine;
using DG.Tweening;

public class AddItemBar : MonoBehaviour
{
    public CollectionController collectionController;

    private Vector2 startPos;
    private Vector2 hidePos;
    private GameObject _imageObject;
    private string _itemID;
    private Collection _collection;
    private CollectionItemController _collectionItemController;

    /// <summary>
    /// Records the position set in the editor as the shown position and builds a hidden one with
    /// the same x and a y of 100, then parks the bar there, inactive.
    /// </summary>
    public void Init()
    {
        startPos = GetComponent<RectTransform>().anchoredPosition;
        hidePos = new Vector2(startPos.x, 100);
        GetComponent<RectTransform>().anchoredPosition = hidePos;
        gameObject.SetActive(false);
    }

    internal void addItem(string a_id, GameObject a_imageObject, bool itemCompletesCollection)
    {
        _itemID = a_id;
        _imageObject = a_imageObject;
        // In a test run no animation plays, but the item is still stored and still removed from
        // portal rewards below.
        if (!SceneController.isTestRun)
        {
            _collection = ItemsAndCollections.getCollectionWithItem(a_id);
            collectionController.Init(_collection, null);
            _collectionItemController = collectionController.getItemController(a_id);
            _collectionItemController.UpdateState(true);

            gameObject.SetActive(true);
            GetComponent<RectTransform>().DOAnchorPosY(startPos.y, 0.3f).SetEase(Ease.InExpo).OnComplete(() => { FlyItem(); });
        }

        Storage.AddInventoryItem(a_id);
        Storage.removeRewardFromAllPortals(RewardParser.makeItemReward(a_id));
    }

    private void FlyItem()
    {
        // Reparenting keeps the image drawn with the bar while it moves. The image is destroyed
        // 0.75 s later, just after the 0.7 s tweens end, and the field is cleared.
        _imageObject.transform.SetParent(transform);

        _imageObject.transform.DOMove(_collectionItemController.transform.position, 0.7f).SetEase(Ease.InExpo);
        _imageObject.transform.DOScale(1, 0.7f).SetEase(Ease.InCirc).OnComplete(() => { showItemInPlace(_itemID); });
        Destroy(_imageObject, 0.75f);
        _imageObject = null;
    }

    private void showItemInPlace(string a_id)
    {
        collectionController.UpdateState();
        Transform t = _collectionItemController.transform.Find("Item");
        t.DOScale(1.5f, 0.3f).SetEase(Ease.OutCirc).SetLoops(6, LoopType.Yoyo);
        // The pulse is 6 half-loops of 0.3 s, which is 1.8 s, so closing after 2 s lets it finish.
        DOVirtual.DelayedCall(2f, closeThis);
    }

    private void closeThis()
    {
        GetComponent<RectTransform>().DOAnchorPosY(hidePos.y, 0.3f).SetEase(Ease.InExpo).OnComplete(() => { gameObject.SetActive(false); });
        TopBar.Inst.TryFlashCollectionIcon();
    }
}
