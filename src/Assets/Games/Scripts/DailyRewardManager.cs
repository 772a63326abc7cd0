/*
 * Keeps one persistent manager across scene loads and grants the daily rewards read from
 * ServiceXML, ordered by day. The next reward is the first day after the last one claimed,
 * wrapping to the first day after the last. A claim is allowed once at least 24 hours have passed
 * since the previous claim. A claim either credits coins or adds an item id to the user's
 * purchased lists, records the day and time, and raises rewardClaimed for items. The panel is
 * opened from the choosers' dailyClicked events and redraws its list of days on every open and
 * claim.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Hands out the daily rewards of Xmls/daily_rewards in order of days, one a day; after the last day it starts again.
public class DailyRewardManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later copies destroy themselves.
    /// </summary>
    public static DailyRewardManager Instance { get; private set; }

    /// <summary>
    /// Raised with the item's id only for team, ball and field rewards, never for coins or unknown
    /// types.
    /// </summary>
    public delegate void RewardClaimed(string id);
    public static RewardClaimed rewardClaimed;

    [SerializeField]
    private GameObject dailyRewardPanel;
    [SerializeField]
    private TextMeshProUGUI rewardsTxt;
    [SerializeField]
    private Button claimBtn;
    [SerializeField]
    private Button closeBtn;

    private void Awake()
    {
        // Every copy hides its panel, including one that is about to destroy itself.
        dailyRewardPanel.SetActive(false);

        if (Instance != null && Instance != this)
        {
            // Destroy takes effect at the end of the frame, so this copy's OnEnable still runs;
            // the check there keeps it from subscribing.
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    private void OnEnable()
    {
        // Only the surviving instance wires the buttons and the choosers' events, so a reward is
        // never opened or claimed twice.
        if (Instance != this)
        {
            return;
        }

        claimBtn.onClick.AddListener(ClaimReward);
        closeBtn.onClick.AddListener(ClosePanel);

        // The choosers' "daily reward" items: pressing one shows where it is won.
        ChooseTeam.dailyClicked += OpenPanel;
        CustomizationUI.dailyClicked += OpenPanel;
        EPLCustomize.dailyClicked += OpenPanel;
    }

    private void OnDisable()
    {
        // Removing a handler that was never added is harmless, so a destroyed duplicate can pass
        // through here too.
        claimBtn.onClick.RemoveAllListeners();
        closeBtn.onClick.RemoveAllListeners();

        ChooseTeam.dailyClicked -= OpenPanel;
        CustomizationUI.dailyClicked -= OpenPanel;
        EPLCustomize.dailyClicked -= OpenPanel;
    }

    public void OpenPanel()
    {
        // The text and claim button are recomputed before the panel is shown, so the 24-hour state
        // is current.
        RefreshPanel();
        dailyRewardPanel.SetActive(true);
    }

    public void ClosePanel()
    {
        dailyRewardPanel.SetActive(false);
    }

    public bool IsPanelOpened()
    {
        return dailyRewardPanel.activeSelf;
    }

    private List<DailyReward> GetRewards()
    {
        // The rewards are read and sorted again on every call, so changes in ServiceXML are picked
        // up.
        return ServiceXML.Instance.GetDailyRewards().OrderBy(r => r.day).ToList();
    }

    // The day after the last one claimed; after the last day, the first again.
    private DailyReward GetNextReward()
    {
        List<DailyReward> rewards = GetRewards();
        if (rewards.Count == 0)
        {
            return null;
        }

        // With days 1 to 7 and a last claimed day of 3, the next reward is day 4. With a last
        // claimed day of 7, nothing is later, so the cycle restarts at day 1.
        DailyReward next = rewards.Find(r => r.day > MainRoot.Instance.userConfig.lastClaimedRewardDayNumber);
        return next ?? rewards[0];
    }

    private bool IsRewardReady()
    {
        // The 24 hours run from the exact time of the last claim on the local clock. A claim at
        // 20:00 is ready again at 20:00 the next day, not at midnight.
        return GetNextReward() != null &&
               DateTime.Now - MainRoot.Instance.userConfig.lastClaimedRewardDate >= TimeSpan.FromHours(24);
    }

    private void ClaimReward()
    {
        // The button is disabled unless the reward is ready, but the check is repeated here before
        // anything is granted.
        if (!IsRewardReady())
        {
            return;
        }

        UserConfig userConfig = MainRoot.Instance.userConfig;
        DailyReward reward = GetNextReward();

        bool isItem = true;
        // Coins are added to the soft currency. Teams, balls and fields are added by id without
        // duplicates. Any other type grants nothing, yet the day still advances below.
        switch (reward.type)
        {
            case "coins":
                userConfig.softCurrency += reward.count;
                isItem = false;
                break;
            case "team":
                AddItem(userConfig.purchasedTeams, reward.id);
                break;
            case "ball":
                AddItem(userConfig.purchasedBalls, reward.id);
                break;
            case "field":
                AddItem(userConfig.purchasedFields, reward.id);
                break;
            default:
                isItem = false;
                break;
        }

        // The day and time are recorded even when the item was already owned, so the cycle moves
        // on.
        userConfig.lastClaimedRewardDayNumber = reward.day;
        userConfig.lastClaimedRewardDate = DateTime.Now;

        if (isItem && rewardClaimed != null)
        {
            rewardClaimed(reward.id);
        }

        // Right after a claim the reward is no longer ready, so the refresh marks it claimed and
        // disables the button.
        RefreshPanel();
    }

    private void AddItem(List<string> purchased, string id)
    {
        if (!purchased.Contains(id))
        {
            purchased.Add(id);
        }
    }

    private void RefreshPanel()
    {
        bool isReady = IsRewardReady();
        DailyReward next = GetNextReward();
        int lastDay = MainRoot.Instance.userConfig.lastClaimedRewardDayNumber;

        StringBuilder text = new StringBuilder();
        foreach (DailyReward reward in GetRewards())
        {
            text.Append("Day ").Append(reward.day).Append(": ").Append(GetRewardName(reward));

            // Once the next reward is ready, a new round of days has begun.
            bool isClaimed = isReady ? reward.day < next.day : reward.day <= lastDay;
            if (isClaimed)
            {
                text.Append(" - claimed");
            }
            else if (reward.day == next.day)
            {
                text.Append(isReady ? " - ready" : " - next");
            }
            text.Append("\n");
        }

        // Each row ends with a newline, and the final one is trimmed off.
        rewardsTxt.text = text.ToString().TrimEnd('\n');
        claimBtn.interactable = isReady;
    }

    private string GetRewardName(DailyReward reward)
    {
        string name = null;
        switch (reward.type)
        {
            case "coins":
                return reward.count + " coins";
            case "team":
                Team team = ServiceXML.Instance.teams.Find(t => t.id == reward.id);
                CrazyTeam crazyTeam = ServiceXML.Instance.crazyTeams.Find(t => t.id == reward.id);
                EPLTeamXML eplTeam = ServiceXML.Instance.eplTeams.Find(t => t.id == reward.id);
                // Teams are searched in the World Cup, crazy and EPL lists in that order, and the
                // first match gives the name.
                name = team != null ? team.name : crazyTeam != null ? crazyTeam.name : eplTeam != null ? eplTeam.name : null;
                break;
            case "ball":
                Ball ball = ServiceXML.Instance.balls.Find(b => b.id == reward.id);
                name = ball != null ? ball.name : null;
                break;
            case "field":
                Field field = ServiceXML.Instance.fields.Find(f => f.id == reward.id);
                name = field != null ? field.name : null;
                break;
        }
        // An unknown type, an unknown id or an empty name falls back to the reward's id.
        return string.IsNullOrEmpty(name) ? reward.id : name;
    }
}
