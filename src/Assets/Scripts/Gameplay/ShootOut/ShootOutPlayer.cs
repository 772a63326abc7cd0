/*
 * Drives one kicker's Spine animation and uniform in the shootout; ShootOutManager calls Kick on
 * its player and enemy instances.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class ShootOutPlayer : MonoBehaviour {

    /// <summary>
    /// Chooses between the two default skins and between the player's and the enemy's team
    /// settings.
    /// </summary>
    public bool isBot;

    SkeletonAnimation anim;

    // Use this for initialization
    void Start () {
        // Kick reads anim, so Start must have run before the first kick.
        anim = GetComponent<SkeletonAnimation>();
        anim.state.SetAnimation(0, "Idle", true);
        // A default skin is applied first, so the kicker has one even when MainRoot.Instance is
        // null and the method returns below.
        if(!isBot)
        {
            TeamUniform.ChangePlayerSkin("Elf", anim);
        }
        else
        {
            TeamUniform.ChangePlayerSkin("Mascot", anim);
        }

        if (MainRoot.Instance == null)
            return;

        if (!isBot)
        {
            if (MainRoot.Instance != null)
            {
                if (MainRoot.Instance.gameMode == GAMEMODE.WC)
                {
                    TeamUniform.ChangePlayerSkin(MainRoot.Instance.userConfig.wcPlayerTeamId, anim);
                }
                else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
                {
                    TeamUniform.ChangePlayerSkin(MainRoot.Instance.userConfig.ccPlayerTeamId, anim);
                }
            }
        }
        else
        {
            if (MainRoot.Instance.gameMode == GAMEMODE.WC)
            {
                TeamUniform.ChangePlayerSkin(MainRoot.Instance.userConfig.wcEnemyTeamId, anim);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
            {
                var conf = ServiceXML.Instance.GetCCConfigInfo(MainRoot.Instance.userConfig.levelStage);
                // When the stage's team equals the player's team, the Alt variant of that id is
                // applied instead.
                if (MainRoot.Instance.userConfig.ccPlayerTeamId == conf.teamId)
                {
                    TeamUniform.ChangePlayerSkin(conf.teamId + "Alt", anim);

                }
                else
                {
                    TeamUniform.ChangePlayerSkin(conf.teamId, anim);
                }
            }
        }

    }

    public void Kick()
    {
        // Plays Top once on track 0, then the Complete handler sets track 0 back to the looping
        // Idle.
        anim.state.SetAnimation(0, "Top", false).Complete += delegate (TrackEntry trackEntry) {
            anim.state.SetAnimation(0, "Idle", true);
        };
    }
}
