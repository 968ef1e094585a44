/*
 * A single mission button in the map queue: it shows the reward's sprite or the daily quest
 * background, drops in from above, and pulses while the mission's next needed item is in the
 * inventory. The queue controller drives it through Init, MoveTo, HideAndDestroy and
 * updateHighlight; _targetY remembers the current slot so MoveTo can skip the animation when the
 * slot is unchanged.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MissionQueueItem : MonoBehaviour
{
    public Image image;
    public Mission Mission;
    private RewardParser _rewardParser;
    private float _targetY;
    private Vector3 _defaultScale;
    public Image background;
    public Sprite DailyQuestBackground;

    public void Init(Mission a_mission, float a_targetY, float a_delay, bool a_isDailyQuest = false)
    {
        _targetY = a_targetY;
        Mission = a_mission;

        if(_rewardParser == null)
        {
            // The parser is found by object name, once per item.
            _rewardParser = GameObject.Find("RewardParser").GetComponent<RewardParser>();
        }
        string reward = Mission.Reward;

        if(a_isDailyQuest)
        {
            image.sprite = DailyQuestBackground;
            image.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        else
        {
            image.sprite = _rewardParser.GetSpriteForReward(reward);
        }

        // The item starts 1200 units above its slot and bounces down over one second after its
        // delay.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(0, a_targetY + 1200);
        GetComponent<RectTransform>().DOAnchorPosY(a_targetY, 1).SetEase(Ease.OutBounce).SetDelay(a_delay);

        // Captured after the daily quest's 1.2 scale is applied, so KillHighlight restores that
        // size.
        _defaultScale = image.GetComponent<RectTransform>().localScale;

        updateHighlight();
    }

    public float y 
    {
        get { return _targetY; }
    }

    public void Highlight(bool a_forever = false)
    {
        // Twenty yoyo loops by default; -1 makes the pulse run until killed.
        int loops = 20;
        if (a_forever)
        {
            loops = -1;
        }
        KillHighlight();
        image.GetComponent<RectTransform>().DOScale(1.3f, 0.4f).SetLoops(loops, LoopType.Yoyo).SetEase(Ease.InOutCirc);
    }

    public void KillHighlight()
    {
        // Stopping the pulse before resetting scale keeps it from overwriting the reset.
        image.GetComponent<RectTransform>().DOKill();
        image.GetComponent<RectTransform>().localScale = _defaultScale;
    }

    public void HideAndDestroy(float a_delay)
    {
        // Any pending drop or move is stopped, then the item slides to x 100 and destroys itself.
        GetComponent<RectTransform>().DOKill();
        GetComponent<RectTransform>().DOAnchorPosX(100, 0.2f).SetEase(Ease.InCirc).SetDelay(a_delay).OnComplete(() => { Destroy(gameObject); });
    }

    internal bool MoveTo(float a_targetY, float a_delay)
    {
        // Returning false tells the controller not to add stagger for an item that did not move.
        if(_targetY == a_targetY)
        {
            return false;
        }
        _targetY = a_targetY; 
        GetComponent<RectTransform>().DOKill();
        GetComponent<RectTransform>().DOAnchorPosY(_targetY, 0.5f).SetEase(Ease.OutBounce).SetDelay(a_delay);
        return true;
    }

    internal void updateHighlight()
    {
        string[] needed = Mission.StillNeededItems;

        if (!Mission.IsDailyQuest)
        {
            // The pulse runs forever when nothing is still needed or the first needed item is
            // owned; daily quests never pulse.
            if (needed.Length < 1 || Storage.HasInventoryItem(needed[0], true))
            {
                Highlight(true);
            }
            else
            {
                KillHighlight();
            }
        }
        else
        {
            KillHighlight();
        }
    }
}
