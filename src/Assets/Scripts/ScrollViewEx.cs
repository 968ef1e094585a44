/*
 * Scrolls a ScrollRect's content vertically to a target, using positions converted into the scroll
 * rect's local space; x is reset to 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewEx : MonoBehaviour {
    public ScrollRect scrollRect;
    public RectTransform contentPanel;

    public void SnapTo (RectTransform target)
    {
         // Refreshes the layout so the sizes and positions read below are current.
         Canvas.ForceUpdateCanvases();

         contentPanel.anchoredPosition =
             new Vector2(0, contentPanel.sizeDelta.y*0.5f - scrollRect.transform.InverseTransformPoint(contentPanel.position).y - scrollRect.transform.InverseTransformPoint(target.position).y);
    }
}
