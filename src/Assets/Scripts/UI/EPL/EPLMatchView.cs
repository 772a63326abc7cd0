/*
 * Fills one match row with both teams' localized names and flag sprites, and shows goals only for
 * played matches, with a dash for unplayed ones.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EPLMatchView : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI team1Name = null;
    [SerializeField] TextMeshProUGUI team1Goals = null;
    [SerializeField] Image team1Logo = null;
    [SerializeField] TextMeshProUGUI team2Name = null;
    [SerializeField] TextMeshProUGUI team2Goals = null;
    [SerializeField] Image team2Logo = null;

    public void FillInfo(EPLMatch match, bool wasPlayed, bool isPlayer)
    {
        team1Name.text = ServiceXML.Instance.GetEPLLocalizedName(match.team1.id);
        team2Name.text = ServiceXML.Instance.GetEPLLocalizedName(match.team2.id);

        if (wasPlayed)
        {
            team1Goals.text = match.team1Goals.ToString();
            team2Goals.text = match.team2Goals.ToString();
        }
        else
        {
            team1Goals.text = "-";
            team2Goals.text = "-";
        }

        // Turns on the Image on this row's own GameObject to mark the player's match; when the
        // flag is false, the Image is left in whatever state it already has.
        if (isPlayer)
            GetComponent<Image>().enabled = true;

        // Flags are looked up by the same team id used for the names.
        team1Logo.sprite = ServiceSprites.Instance.GetFlag(match.team1.id);
        team2Logo.sprite = ServiceSprites.Instance.GetFlag(match.team2.id);
    }
}
