/*
 * Drives the four ring buttons of the game panel. Init registers this as the static instance and
 * binds each button to a ring id. Clicks spend a ring when RingController accepts it, and found
 * rings fly to their button before its count refreshes. At most one ring pulses as a highlight at
 * a time.
 */
using DG.Tweening;
using UnityEngine;

public class GameRingPanelController : MonoBehaviour {

    public RingItemController[] rings;
    public GameObject background;
    public static GameRingPanelController Inst;

    string _itemHighlit;

    public void Init() {
        Inst = this;
        // The order of the rings array decides which button shows which ring.
        rings[0].Init ("ring_fire", OnClick);
		rings[1].Init ("ring_water", OnClick);
		rings[2].Init ("ring_earth", OnClick);
		rings[3].Init ("ring_wind", OnClick);
    }

    internal void updateRings() {
        foreach (RingItemController r in rings) {
            r.UpdateRing(false);
        }
    }

    internal void OnClick(RingItemController a_ringItem) {
        // With none of that ring left, a click opens the item detail instead. Clicking the
        // highlighted ring stops its pulse and resets its scale.
        if (Storage.CountInventoryItem(a_ringItem.Id) > 0) {
            if (_itemHighlit == a_ringItem.Id) {
                a_ringItem.transform.DOKill();
                a_ringItem.transform.localScale = new Vector3 (1f, 1f, 1f);
                _itemHighlit = null;
            }
            bool hasPlayed = RingController.Inst.ClickRing(a_ringItem.Id);
            // A ring leaves the inventory only when RingController reports it was used.
            if (hasPlayed) {
                Storage.RemoveInventoryItem(a_ringItem.Id);
                a_ringItem.UpdateRing(true);
            }
        } else {
            ItemDetail.Inst.Show(a_ringItem.Id, false, false);
        }
    }

    internal void HighLight(string a_id) {
        // The call is ignored while a ring is already highlighted, so the first highlight keeps
        // pulsing until it is clicked.
        if (_itemHighlit != null) {
            return;
        }

        for (int i = 0; i < rings.Length; ++i) {
            if (rings[i].Id == a_id) {
                // Scales to 1.3 over 0.5 s and back, looping without end.
                rings[i].transform.DOScale (1.3f, 0.5f).SetEase (Ease.InSine).SetLoops (-1, LoopType.Yoyo);
                _itemHighlit = a_id;
            }
        }
    }

    internal void addItem(CollectionItem a_item, GameObject a_imageObject) {
        // The inventory changes at once, but the button refresh waits until the 0.7 s fly tween
        // ends and its image is destroyed.
        Storage.AddInventoryItem(a_item.id);
        RingItemController button = getRingItemController(a_item.id);
        a_imageObject.transform.DOMove(button.transform.position, 0.7f).SetEase(Ease.InExpo);
        a_imageObject.transform.DOScale(0.5f, 0.7f).SetEase(Ease.InCirc).OnComplete(() => { onMoveDone(a_imageObject, button); });

    }

    void onMoveDone(GameObject a_imageObject, RingItemController a_button) {
        Destroy(a_imageObject);
        a_button.UpdateRing(true);
    }

    RingItemController getRingItemController(string a_id) {
        for (int i = 0; i < rings.Length; ++i) {
            if (rings[i].Id == a_id) {
                return rings[i];
            }
        }
        return null;
    }
}
