/*
 * Holds one team's XML-loaded profile plus its running standings: SetResult records a match into
 * wins, draws, loses and goal difference and remembers that single result so RevertPrevious can
 * undo it, and CalculatePoints turns the tally into points.
 */
using System.Xml.Serialization;
using UnityEngine;


[System.Serializable]
public class Team
{
    /// <summary>
    /// XmlAttribute puts these members on the team element as attributes; name and the standings
    /// properties have none, so XmlSerializer writes them as child elements.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
    public string id { get; set; }
    public string name { get; set; }

    public int wins { get; set; }
    public int draws { get; set; }
    public int loses { get; set; }
    public int goalsDiff { get; set; }

    [System.Xml.Serialization.XmlAttribute]
    public string group { get; set; }

    [System.Xml.Serialization.XmlAttribute]
    public int rating { get; set; }

    [System.Xml.Serialization.XmlAttribute]
    public int price { get; set; }

    [System.Xml.Serialization.XmlAttribute]
    public int complexity { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public int complexity_normal { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public int complexity_hard { get; set; }

    [System.Xml.Serialization.XmlAttribute]
    public string priceType { get; set; }

    /// <summary>
    /// Undo record of the last SetResult only; as private fields they are not saved by
    /// XmlSerializer.
    /// </summary>
    private int prevDiff;
    private bool prefWin;
    private bool prefDraw;
    private bool prefLose;

    public Team()
	{
	}

    /// <summary>
    /// Copies profile fields only; standings and the undo record are not copied, so the copy starts
    /// at zero wins, draws, loses and goal difference.
    /// </summary>
    public Team(Team _team)
    {
        id = _team.id;
        name = _team.name;
        group = _team.group;
        rating = _team.rating;
        price = _team.price;
        complexity = _team.complexity;
        complexity_normal = _team.complexity_normal;
        complexity_hard = _team.complexity_hard;
        priceType = _team.priceType;
    }

    /// <summary>
    /// Считаем кол-во очков
    /// </summary>
    public int CalculatePoints()
    {
        // Three points per win, one per draw: 2 wins and 1 draw give 7.
        return wins * 3 + draws;
    }

    /// <summary>
    /// Set new ID
    /// </summary>
    public void SetId(string newId)
    {
        id = newId;
    }

    /// <summary>
    /// Set new name
    /// </summary>
    public void SetLocalizedName(string newName)
    {
        name = newName;

    }

    /// <summary>
    /// Set scored goals for and against
    /// </summary>
    public void SetResult(int _goalsFor, int _goalsAgainst)
    {
        // Clearing the record first means it always describes just this call; e.g. SetResult(3, 1)
        // adds a win, raises goalsDiff by 2 and stores prevDiff 2.
        prevDiff = 0;
        prefWin = false;
        prefDraw = false;
        prefLose = false;

        if (_goalsFor > _goalsAgainst)
        {
            wins++;
            prefWin = true;
        }
        else if (_goalsFor == _goalsAgainst)
        {
            draws++;
            prefDraw = true;
        }
        else
        {
            loses++;
            prefLose = true;
        }

        goalsDiff += _goalsFor - _goalsAgainst;
        prevDiff = _goalsFor - _goalsAgainst;
    }

    public void RevertPrevious()
    {
        // Only one level of undo: a second call finds the flags cleared and prevDiff 0, so it
        // changes nothing.
        goalsDiff -= prevDiff;

        if (prefWin)
        {
            wins--;
        }
        else if (prefDraw)
        {
            draws--;
        }
        else if (prefLose)
        {
            loses--;
        }

        prevDiff = 0;
        prefWin = false;
        prefDraw = false;
        prefLose = false;
    }

    public void SetPlayerRating()
    {
        rating = 1000;
    }

}
