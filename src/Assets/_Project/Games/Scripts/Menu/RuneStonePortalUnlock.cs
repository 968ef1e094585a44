/*
 * Animates a rune stone reward onto the map after being attached at runtime to the reward image.
 * One second in, it centres the map on the next portal to unlock and unlocks it. After the
 * centring delay, it flies the image to the top of the highest unlocked portal while shrinking and
 * fading it over two seconds. Cleanup destroys it and shows the portal tutorial or sometimes a
 * motivational message.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RuneStonePortalUnlock : MonoBehaviour {

    MapController _mc;
	void Start () {
        _mc = MapController.Inst;
        DOVirtual.DelayedCall(1f, moveMap);
	}

    private void moveMap()
    {
        float delay = _mc.centerOnPortal(_mc.NextPortalToUnlock);
        _mc.tryUnlockNextLevel();
        DOVirtual.DelayedCall(delay, moveRune);
    }


    private void moveRune()
    {
        Vector3 pos = calcAnchoredTargetPos();
        RectTransform trans = GetComponent<RectTransform>();
        trans.DOAnchorPos(pos, 2f);
        trans.DOScale(0f, 2f);
        GetComponent<Image>().DOFade(.2f, 2.0f);
        float cleanUpDelay = 2f;
        // Until the first-unlock tutorial has been shown, cleanup waits 6 seconds instead of 2,
        // and map panning stays locked until cleanup.
        if (!Storage.hasTutorialBeenShown("tutorial_first_portal_unlock"))
        {
            cleanUpDelay = 6f;
            MapPanAndZoom.locked = true;
        }

        DOVirtual.DelayedCall(cleanUpDelay, cleanup);
    }

    private void cleanup()
    {
        Destroy(gameObject);
        MapPanAndZoom.locked = false;
        if (!TutorialPopup.Inst.show("tutorial_first_portal_unlock"))
        {
            // The short-circuit order means the fiona tutorial is tried only when more than scene
            // 1 is unlocked. The motivational message needs that tutorial not to show, the current
            // land to be 0 or 1, and a 30 percent roll.
            if (Storage.getHighestUnlockedScene(-1) > 1 && 
                TutorialPopup.Inst.show("tutorial_fiona") == false &&
                Storage.CurrentLand <2 && Random.value < .3f)
            {
                TutorialPopupSmall.Inst.show("motivational_messages");
            }         
        }
    }

    /// <summary>
    /// Converts the top edge of the portal sprite to an offset from the canvas centre. For example,
    /// viewport (0.75, 0.5) on a 1920x1080 canvas gives (480, 0).
    /// </summary>
    private Vector3 calcAnchoredTargetPos()
    {
        GameObject portal = _mc.GetPortal(Storage.getHighestUnlockedScene(-1));
        RectTransform trans = GetComponent<RectTransform>();
        Canvas can = GetComponentInParent<Canvas>();
        RectTransform otherTrans = can.GetComponent<RectTransform>();
        Vector3 pos = portal.transform.position;
        SpriteRenderer sRend = portal.GetComponent<SpriteRenderer>();
        pos.y += sRend.bounds.extents.y;
        Vector2 viewpos = Camera.main.WorldToViewportPoint(pos);
        return new Vector2(viewpos.x * otherTrans.sizeDelta.x - otherTrans.sizeDelta.x * 0.5f,
            viewpos.y * otherTrans.sizeDelta.y - otherTrans.sizeDelta.y * 0.5f);
    }
}
