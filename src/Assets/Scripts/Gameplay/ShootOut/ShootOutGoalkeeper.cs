/*
 * Drives the shoot-out goalkeeper. Start dresses its Spine skeleton in top and bottom kits chosen
 * by the isBot flag and the game mode. Each move method tweens the keeper to one of three dive
 * points over 0.5 s. When the move completes, a save plays the one-shot "Bottom" animation and
 * then returns to looping "Idle"; otherwise the keeper goes straight to "Idle". ResetGoalKeeper
 * restores position and facing between shots.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class ShootOutGoalkeeper : MonoBehaviour
{
    [SerializeField]
    private Transform startingPosition;
    [SerializeField]
    private Transform goalKeeperLeftPosition;
    [SerializeField]
    private Transform goalKeeperMiddlePosition;
    [SerializeField]
    private Transform goalKeeperRightPosition;

    public bool isBot;

    private SkeletonAnimation anim;

    void Start()
    {
        anim = GetComponent<SkeletonAnimation>();
        anim.state.SetAnimation(0, "Idle", true);

        // These default tops stay when MainRoot is missing. Otherwise the mode branches below may
        // replace them.
        if (!isBot)
        {
            TeamUniform.ChangePlayerSkinKeeperTop("Elf", anim);
        }
        else
        {
            TeamUniform.ChangePlayerSkinKeeperTop("Mascot", anim);
        }

        if (MainRoot.Instance == null)
        {
            return;
        }

        if (!isBot)
        {
            if (MainRoot.Instance.gameMode == GAMEMODE.WC)
            {
                TeamUniform.ChangePlayerSkinKeeperBottom(MainRoot.Instance.userConfig.wcPlayerTeamId, anim);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
            {
                TeamUniform.ChangePlayerSkinKeeperBottom(MainRoot.Instance.userConfig.ccPlayerTeamId, anim);
            }
        }
        else
        {
            if (MainRoot.Instance.gameMode == GAMEMODE.WC)
            {
                TeamUniform.ChangePlayerSkinKeeperTop(MainRoot.Instance.userConfig.wcEnemyTeamId, anim);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
            {
                var conf = ServiceXML.Instance.GetCCConfigInfo(MainRoot.Instance.userConfig.levelStage);

                // When the level's team is the same as the player's team, the bot wears the "Alt"
                // variant of that kit instead.
                if (MainRoot.Instance.userConfig.ccPlayerTeamId == conf.teamId)
                {
                    TeamUniform.ChangePlayerSkinKeeperTop(conf.teamId + "Alt", anim);
                }
                else
                {
                    TeamUniform.ChangePlayerSkinKeeperTop(conf.teamId, anim);
                }
            }
        }        
    }

    public void ResetGoalKeeper()
    {
        // A positive x scale is the unmirrored facing. MoveLeft mirrors it with -0.64.
        transform.localScale = new Vector3(0.64f, 0.64f, 1f);
        transform.position = startingPosition.position;
    }

    public void MoveLeft(bool deflect)
    {
        // MoveRight does not reset this scale, so a keeper mirrored here stays mirrored until
        // ResetGoalKeeper runs.
        transform.localScale = new Vector3(-0.64f, 0.64f, 1f);
        anim.state.SetAnimation(0, "Run", true);
        transform.DOMove(goalKeeperLeftPosition.position, 0.5f).OnComplete(() =>
        {
            if (deflect)
            {
                // Complete fires when the non-looping dive ends, and the handler switches track 0
                // back to looping Idle.
                anim.state.SetAnimation(0, "Bottom", false).Complete += (a) => {
                    anim.state.SetAnimation(0, "Idle", true);
                };
            }
           else
            {
                anim.state.SetAnimation(0, "Idle", true);
            }
        });
    }

    public void MoveRight(bool deflect)
    {
        anim.state.SetAnimation(0, "Run", true);
        transform.DOMove(goalKeeperRightPosition.position, 0.5f).OnComplete(() =>
        {
            if (deflect)
            {
                anim.state.SetAnimation(0, "Bottom", false).Complete += (a) => {
                    anim.state.SetAnimation(0, "Idle", true);
                };
            }
            else
            {
                anim.state.SetAnimation(0, "Idle", true);
            }
        });
    }

    public void StayInTheMiddle(bool deflect)
    {
        // No Run animation is set here, so the skeleton keeps its current animation while it
        // slides to the middle.
        transform.DOMove(goalKeeperMiddlePosition.position, 0.5f).OnComplete(() =>
        {
            if (deflect)
            {
                anim.state.SetAnimation(0, "Bottom", false).Complete += (a) => {
                    anim.state.SetAnimation(0, "Idle", true);
                };
            }
            else
            {
                anim.state.SetAnimation(0, "Idle", true);
            }
        });
    }
}
