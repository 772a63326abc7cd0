/*
 * Start works in a fixed order: it makes a new season if flagged, finds the current season by id,
 * plays the rest of the current matchday if the player's match is finished, then decides whether
 * the season is over, fills the table and matchday view, and at the end of the season closes it
 * and shows the reward. All progress lives in MainRoot's userConfig, which Preloader saves on each
 * scene change. Play stores the opponent and loads the "EPL" scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// The "EPLTable" scene: the season (made new when UC.eplStartNew), its table and the current matchday; the matchday's
// other matches are played when the player's match is finished; the reward by place at the season's end.
public class EPLTableManager : MonoBehaviour
{
    [SerializeField] private EPLMatchdayView matchdayView;
    [SerializeField] private List<TextMeshProUGUI> tableRows;
    [SerializeField] private Button playBtn;
    [SerializeField] private Button customizeBtn;
    [SerializeField] private EPLCustomize customize;
    [SerializeField] private EPLRewardPanel rewardPanel;

    private EPLSeason season;

    private void OnEnable()
    {
        playBtn.onClick.AddListener(Play);
        customizeBtn.onClick.AddListener(OpenCustomize);
    }

    private void OnDisable()
    {
        // RemoveAllListeners removes every listener added from code, so enabling again does not
        // attach Play twice.
        playBtn.onClick.RemoveAllListeners();
        customizeBtn.onClick.RemoveAllListeners();
    }

    private void Start()
    {
        // timeScale carries over between scenes, so a value of 0 left by the match would otherwise
        // freeze this screen.
        Time.timeScale = 1.0f;

        if (MainRoot.Instance.userConfig.eplStartNew)
        {
            // Runs before the lookup below, so the new season's id is already current.
            NewSeason();
        }

        // A season with eplCurrentSeasonId has to exist; Find gives null otherwise, and the reads
        // of season below depend on it.
        season = MainRoot.Instance.userConfig.eplSeasons.Find(s => s.id == MainRoot.Instance.userConfig.eplCurrentSeasonId);

        if (MainRoot.Instance.userConfig.eplMatchIsFinished)
        {
            // Runs before isSeasonOver is computed, so finishing the last matchday ends the season
            // on this same load.
            PlayMatchday();
        }

        // Days count from 1; with 3 matchdays, day 4 means every matchday has been played.
        bool isSeasonOver = MainRoot.Instance.userConfig.eplCurrentDay > season.matchdays.Count;
        playBtn.gameObject.SetActive(!isSeasonOver);

        List<EPLTeam> table = FillTable();
        // Clamped so that after the season the last matchday still shows: day 4 of 3 shows
        // matchday 3.
        int shownDay = System.Math.Min(MainRoot.Instance.userConfig.eplCurrentDay, season.matchdays.Count);
        matchdayView.FillMatches(season.matchdays.Find(m => m.matchdayNumber == shownDay), season.playerTeamId);

        if (isSeasonOver)
        {
            // One-based place: table index 0 is first place.
            int place = table.FindIndex(t => t.id == season.playerTeamId) + 1;
            // Guarded by isFinished, so the flags are set once; later loads only reopen the panel
            // while eplRewardReady stays true.
            if (!season.isFinished)
            {
                season.isFinished = true;
                MainRoot.Instance.userConfig.eplIsPlaying = false;
                // Only the top three places earn a reward.
                MainRoot.Instance.userConfig.eplRewardReady = place <= 3;
            }

            if (MainRoot.Instance.userConfig.eplRewardReady)
            {
                rewardPanel.Init(place);
            }
        }
    }

    private void NewSeason()
    {
        // One fresh team per XML team, every tally at zero.
        List<EPLTeam> teams = ServiceXML.Instance.eplTeams.Select(t => new EPLTeam(t.id)).ToList();
        // The id equals the number of seasons so far, giving 0, 1, 2 in order; the constructor
        // receives both id and id + 1.
        int id = MainRoot.Instance.userConfig.eplSeasons.Count;
        EPLSeason newSeason = new EPLSeason(id, id + 1, teams, MainRoot.Instance.userConfig.eplPlayerTeamId);

        // Counted across the whole season, so every match in a season has its own id.
        int matchId = 0;
        foreach (MatchdayXML day in ServiceXML.Instance.eplMatchdays)
        {
            EPLMatchday matchday = new EPLMatchday(day.number);
            foreach (MatchXML match in day.matches)
            {
                // teams.Find returns the very EPLTeam objects in the season's team list, so each
                // match points at the teams that the table is sorted from.
                matchday.AddMatch(new EPLMatch(matchId++, teams.Find(t => t.id == match.team1), teams.Find(t => t.id == match.team2)));
            }
            newSeason.matchdays.Add(matchday);
        }

        MainRoot.Instance.userConfig.eplSeasons.Add(newSeason);
        MainRoot.Instance.userConfig.eplCurrentSeasonId = id;
        // Day 1 is matched against XML matchdayNumber 1 by the Find calls in PlayMatchday and
        // Play.
        MainRoot.Instance.userConfig.eplCurrentDay = 1;
        MainRoot.Instance.userConfig.eplMatchIsFinished = false;
        MainRoot.Instance.userConfig.eplStartNew = false;
        MainRoot.Instance.userConfig.saveTimeEPL = 60;
    }

    private EPLMatch PlayerMatch(EPLMatchday matchday)
    {
        // The first match with the player's team on either side; null if that team plays no match
        // on this day.
        return matchday.matches.Find(m => m.team1.id == season.playerTeamId || m.team2.id == season.playerTeamId);
    }

    private void PlayMatchday()
    {
        EPLMatchday matchday = season.matchdays.Find(m => m.matchdayNumber == MainRoot.Instance.userConfig.eplCurrentDay);
        EPLMatch playerMatch = PlayerMatch(matchday);
        // A reference comparison skips the player's match; its result is not produced by
        // PlayRandom here.
        foreach (EPLMatch match in matchday.matches)
        {
            if (match != playerMatch)
            {
                match.PlayRandom();
            }
        }

        // Advancing the day and clearing the flag keeps a reload of this scene from playing the
        // same matchday again.
        MainRoot.Instance.userConfig.eplCurrentDay++;
        MainRoot.Instance.userConfig.eplMatchIsFinished = false;
        MainRoot.Instance.userConfig.saveTimeEPL = 60;
    }

    // Sorted by points, then goal difference, then goals scored.
    private List<EPLTeam> FillTable()
    {
        // OrderByDescending is stable, so teams tied on all three keys keep their XML order; with
        // 10 points each, a team at +5 ranks above one at +3.
        List<EPLTeam> table = season.teams.OrderByDescending(t => t.points)
            .ThenByDescending(t => t.goalsScored - t.goalsConceded)
            .ThenByDescending(t => t.goalsScored).ToList();

        // Fills only as many rows as both lists have; rows past the team count keep their old
        // text.
        for (int i = 0; i < table.Count && i < tableRows.Count; i++)
        {
            EPLTeam team = table[i];
            // Example row: "1. Name  3  5:2  7" for place, name, games, goals scored:conceded,
            // points.
            tableRows[i].text = string.Format("{0}. {1}  {2}  {3}:{4}  {5}", i + 1, ServiceXML.Instance.GetEPLLocalizedName(team.id),
                team.games, team.goalsScored, team.goalsConceded, team.points);
        }

        return table;
    }

    private void Play()
    {
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        EPLMatch match = PlayerMatch(season.matchdays.Find(m => m.matchdayNumber == MainRoot.Instance.userConfig.eplCurrentDay));
        // The opponent is whichever side is not the player's team.
        MainRoot.Instance.userConfig.eplEnemyTeamId = match.team1.id == season.playerTeamId ? match.team2.id : match.team1.id;
        MainRoot.Instance.userConfig.eplIsPlaying = true;
        // LoadNewScene saves the config first, so the opponent and the playing flag reach the
        // "EPL" scene.
        Preloader.Instance.LoadNewScene("EPL", 2);
    }

    private void OpenCustomize()
    {
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        customize.TooglePanel(true);
    }
}
