/*
 * Shows a daily login streak. Reward strings come from a translated comma-separated list, and
 * calculateReward compares today with the saved last-play date to pick the streak day. If today's
 * reward is already taken, the screen destroys itself at once. Otherwise createGUI lays out one
 * card per reward, marks earlier days done, remembers today's reward and image, and scrolls the
 * strip to today. Collecting passes the image to the reward handler and saves the date and streak.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class DailyRewardScreen : MonoBehaviour
{
    public GameObject DayPrefab;
    public Button CollectButton;
    public GameObject Content;
    
    private string _reward;
    private GameObject _rewardImage;
    private string[] _rewards;
    private int _currentDay;
    private bool _hasRewardToday;
    private DateTime _today;
    private List<GameObject> _days = new List<GameObject>();
    /// <summary>
    /// Sets both the horizontal spacing of the day cards and the scroll step per day.
    /// </summary>
    private float _spaceBetweenItems = 180;

    private void Start()
    {
        GlobalUICanvas.Inst.PanelIsOpen("dailyreward");
        _rewards = Translations.translate("daily_rewards").Split(',');
        calculateReward();
        if (!_hasRewardToday)
        {
            Destroy(gameObject);
            return;
        }
        createGUI();
        if (_hasRewardToday)
        {
            CollectButton.onClick.AddListener(onCollect);
        }
    }

    private void createGUI()
    {
        int len = _rewards.Length;
        // The prefab itself serves as the first card, so only len - 1 copies are made.
        _days.Add(DayPrefab);
        for (int i = 1; i < len; i++)
        {
            GameObject g = Instantiate(DayPrefab, DayPrefab.transform.parent);
            g.name = "Day" + (i+1);
            _days.Add(g);
        }

        for (int i = 0; i < len; i++)
        {
            GameObject g = _days[i];
            Vector3 p = g.transform.localPosition;
            p.x = _spaceBetweenItems * i;
            g.transform.localPosition = p;
            TextMeshProUGUI t = g.transform.Find("day").GetComponent<TextMeshProUGUI>();
            t.text = Translations.translate("daily_reward_day", new string[] { "" + (i + 1) });
            // The last card gets a plus sign because a streak past the list length stays on that
            // day.
            if (i == len - 1)
            {
                t.text += "+";
            }
            RewardController r = g.GetComponentInChildren<RewardController>();
            r.Init(_rewards[i], null, false, null);
            // Days after the current one hide their done mark. The current day also hides it while
            // its reward is unclaimed.
            if (i + 1 > _currentDay)
            {
                g.transform.Find("done").gameObject.SetActive(false);
            }
            if (i + 1 == _currentDay && _hasRewardToday)
            {
                g.transform.Find("done").gameObject.SetActive(false);
                _reward = _rewards[i];
                _rewardImage = r.GetImageObject();
            }
        }
        setRewardDay(_currentDay);

        TextMeshProUGUI buttonText = CollectButton.gameObject.GetComponentInChildren<TextMeshProUGUI>();
        if (_hasRewardToday)
        {
            buttonText.text = Translations.translate("daily_reward_collect_button");
        }
        else
        {
            buttonText.text = Translations.translate("daily_reward_close_button");
        }
    }

    void setRewardDay(int a_day)
    {
        Vector3 p = Content.transform.localPosition;
        // Example: day 3 shifts the content by -360, so the third card, at x 360, sits where the
        // first one did.
        p.x = (a_day - 1) * -_spaceBetweenItems;
        Content.transform.localPosition = p;
    }

    void calculateReward()
    {
        // Defaulting to now makes a first run count as a same-day visit with streak 0, which
        // grants day 1.
        DateTime lastPlayDate = PlayerPrefsX.GetDate("LastPlayDate", DateTime.Now);
        int streakDays = PlayerPrefs.GetInt("StreakDays", 0);
        DateTime d = DateTime.Now;
        lastPlayDate = lastPlayDate.Date;
        d = d.Date;
        // Clamping keeps a saved streak within the reward list.
        if (streakDays > _rewards.Length)
        {
            streakDays = _rewards.Length;
        }
        // Only calendar dates are compared, since both were truncated to midnight. Yesterday gives
        // 1 and extends the streak, while a larger gap restarts at day 1. A last date in the
        // future gives a negative value, which also resets to day 1.
        int diff = d.Subtract(lastPlayDate).Days;
        if (diff == 0)
        {
            if (streakDays == 0)
            {
                _hasRewardToday = true;
                streakDays = 1;
            }
            else
            {
                _hasRewardToday = false;
            }
        }
        else if (diff == 1)
        {
            _hasRewardToday = true;
            streakDays += 1;
            if (streakDays > _rewards.Length)
            {
                streakDays = _rewards.Length;
            }
        }
        else if (diff > 1)
        {
            _hasRewardToday = true;
            streakDays = 1;
        }
        else
        {
            // dev tricks the date
            _hasRewardToday = true;
            streakDays = 1;
        }
        _today = d;
        _currentDay = streakDays;
    }

    private void onCollect()
    {
        Track.Event("collect_daily_reward", new Dictionary<string, object>{
            {"day", _currentDay},
        });
        _rewardImage.transform.SetParent(gameObject.transform.parent);
        SceneController.ProcessReward(_rewardImage, _reward);
        // Saving today with a non-zero streak makes a later visit on the same date get diff 0 and
        // skip the screen.
        PlayerPrefsX.SetDate("LastPlayDate", _today);
        PlayerPrefs.SetInt("StreakDays", _currentDay);
        GlobalUICanvas.Inst.PanelIsClosed("dailyreward");
    }

    void OnDestroy()
    {
        CollectButton.onClick.RemoveListener(onCollect);
        GlobalUICanvas.Inst.PanelIsClosed("dailyreward");
    }
}
