/*
 * Slides a reward panel up into view and back down below its start position. Init must run first,
 * to record the positions and snap the panel hidden.
 */
using DG.Tweening;
using UnityEngine;

public class RewardHolderController : MonoBehaviour
{
    public RewardController rewardController;

    private float _startY;
    private float _hideY;
    private RectTransform rectTransform;

    public void Init()
    {
        rectTransform = GetComponent<RectTransform>();
        _startY = rectTransform.anchoredPosition.y;
        // The hidden y is one scaled panel height below the start: a start of 100, a height of 200
        // and a scale of 0.5 give 0.
        _hideY = _startY - (rectTransform.sizeDelta.y * rectTransform.localScale.y);
        Hide(true);
    }

    public void Hide(bool a_force = false)
    {
        // A normal hide does nothing when the reward is already inactive; a forced hide snaps the
        // panel down at once.
        if (!rewardController.gameObject.activeSelf && !a_force)
        {
            return;
        }

        if (a_force)
        {
            Vector3 newPos = rectTransform.anchoredPosition;
            newPos.y = _hideY;
            rectTransform.anchoredPosition = newPos;

            rewardController.gameObject.SetActive(false);
        }
        else
        {
            rectTransform.DOAnchorPosY(_hideY, 0.4f).SetEase(Ease.InCirc).OnComplete(() => { rewardController.gameObject.SetActive(false); });
        }
    }

    public void Show(string a_reward)
    {
        // Completes any running tween first, so that a pending hide finishes and deactivates the
        // reward before it is activated again.
        rectTransform.DOKill(true);
        rewardController.gameObject.SetActive(true);
        rewardController.Init(a_reward, null, false, null);
        rewardController.LabelColor = Color.white;
        rectTransform.DOAnchorPosY(_startY, 0.4f).SetEase(Ease.OutBounce);
    }
}
