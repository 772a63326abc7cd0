/*
 * Shows one matchday by sending each match to the view at the same index and flagging matches that
 * involve the player's team.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class EPLMatchdayView : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI matchdayNumber = null;
    [SerializeField] private List<EPLMatchView> matchViews = null;

    public void FillMatches(EPLMatchday matchday, string playerId)
    {
        // Strictly earlier days count as played. With current day 5, day 4 shows scores and day 5
        // shows dashes.
        bool matchdayHasPassed = matchday.matchdayNumber < MainRoot.Instance.userConfig.eplCurrentDay;

        matchdayNumber.text = matchday.matchdayNumber.ToString();

        for (int i = 0; i < matchday.matches.Count; i++)
        {
            bool isPlayer = playerId == matchday.matches[i].team1.id || playerId == matchday.matches[i].team2.id;
            matchViews[i].FillInfo(matchday.matches[i], matchdayHasPassed, isPlayer);
        }
    }
}
