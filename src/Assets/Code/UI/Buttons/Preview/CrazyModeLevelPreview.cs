/*
 * Fills a crazy-mode level preview card with the level's opponent and the player's team (each with
 * a sprite and a name), the level title and star progress. Progress is read from one levelStage
 * counter that holds three stages per level. Levels before the current one show all stars, the
 * current level shows its finished stages and animates the newest star once, and later levels show
 * lock icons.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Lean.Localization;

public class CrazyModeLevelPreview : MonoBehaviour {

    [SerializeField] private Image playerImage;
    [SerializeField] private Image enemyImage;
    [SerializeField] private TextMeshProUGUI leveltxt;
    [SerializeField] private TextMeshProUGUI stageTxt;
    [SerializeField] private Transform stagesParent;
    [SerializeField] private Sprite lockSprite;

    public void InitCrazyLevelPreview(int level)
    {
        // Each level spans three config entries, so the entry for its first stage gives the
        // opponent; for example, level 2 reads entry 6.
        CCConfig ccConfig = ServiceXML.Instance.GetCCConfigInfo(3 * level);

        // When the opponent is the player's own team, the "Alt" sprite and team entry are used so
        // that the two sides look different.
        if (MainRoot.Instance.userConfig.ccPlayerTeamId != ccConfig.teamId)
        {
            enemyImage.sprite = ServiceSprites.Instance.GetCrazyTeamColoredPreviews().Find((Sprite q) => q.name == ccConfig.teamId);
            enemyImage.GetComponentInChildren<TextMeshProUGUI>().text = ServiceXML.Instance.crazyTeams.Find((CrazyTeam q) => q.id == ccConfig.teamId).name +
                " <sprite name=" + ccConfig.teamId + "> ";
        }
        else
        {
            enemyImage.sprite = ServiceSprites.Instance.GetCrazyTeamColoredPreviews().Find((Sprite q) => q.name == ccConfig.teamId + "Alt");
            enemyImage.GetComponentInChildren<TextMeshProUGUI>().text = ServiceXML.Instance.crazyTeams.Find((CrazyTeam q) => q.id == ccConfig.teamId + "Alt").name +
                " <sprite name=" + ccConfig.teamId + "Alt> ";
        }

        // The player's team may be a crazy-mode team or a regular one; if it is not in crazyTeams,
        // the regular team list and its sprites are used.
        if (ServiceXML.Instance.crazyTeams.Find((CrazyTeam q) => q.id == MainRoot.Instance.userConfig.ccPlayerTeamId) != null)
        {
            playerImage.GetComponentInChildren<TextMeshProUGUI>().text = ServiceXML.Instance.crazyTeams.Find((CrazyTeam q) => q.id == MainRoot.Instance.userConfig.ccPlayerTeamId).name +
                " <sprite name=" + MainRoot.Instance.userConfig.ccPlayerTeamId + "> ";
            playerImage.sprite = ServiceSprites.Instance.GetCrazyTeamColoredPreviews().Find((Sprite q) => q.name == MainRoot.Instance.userConfig.ccPlayerTeamId);
        }
        else
        {
            playerImage.GetComponentInChildren<TextMeshProUGUI>().text = ServiceXML.Instance.teams.Find((Team q) => q.id == MainRoot.Instance.userConfig.ccPlayerTeamId).name +
                " <sprite name=" + MainRoot.Instance.userConfig.ccPlayerTeamId + "> ";
            playerImage.sprite = ServiceSprites.Instance.GetTeamColoredPreviews().Find((Sprite q) => q.name == MainRoot.Instance.userConfig.ccPlayerTeamId);
        }

        // Levels are zero-based here but are shown to the player starting from 1.
        leveltxt.text = LeanLocalization.GetTranslationText("LevelCapital") + " " +(level + 1);

        if (level < MainRoot.Instance.userConfig.levelStage / 3)
        {
            stageTxt.text = string.Empty;

            for (int i = 0; i < stagesParent.childCount; i++)
            {
                stagesParent.GetChild(i).GetChild(0).gameObject.SetActive(true);
            }
        }
        else if (level == MainRoot.Instance.userConfig.levelStage / 3)
        {
            // With levelStage 7, this is level 2 and stage 1: the text reads "Stage 2" and only
            // the first star is turned on.
            int stage = MainRoot.Instance.userConfig.levelStage % 3;
            stageTxt.text = LeanLocalization.GetTranslationText("Stage") + " " + (stage + 1);

            for (int i = 0; i < stagesParent.childCount; i++)
            {
                if (stage > i)
                {
                    stagesParent.GetChild(i).GetChild(0).gameObject.SetActive(true);
                }
            }

            // The stored value stops the newest star from replaying its animation each time the
            // card is rebuilt for the same progress. When stage is 0, no star has been earned yet.
            int lastAnimatedStage = PlayerPrefs.GetInt("LastAnimatedStar");
            if (lastAnimatedStage != MainRoot.Instance.userConfig.levelStage && stage > 0)
            {
                PlayerPrefs.SetInt("LastAnimatedStar", MainRoot.Instance.userConfig.levelStage);
                stagesParent.GetChild(stage - 1).GetChild(0).GetComponent<Animator>().SetTrigger("PlayAnim");
            }
        }
        else
        {
            stageTxt.text = LeanLocalization.GetTranslationText("Locked");

            for (int i = 0; i < stagesParent.childCount; i++)
            {
                // Star slots get the lock sprite in place of their usual image.
                stagesParent.GetChild(i).GetChild(0).GetComponent<Image>().sprite = lockSprite;
                stagesParent.GetChild(i).GetChild(0).gameObject.SetActive(true);
            }
        }
    }
}
