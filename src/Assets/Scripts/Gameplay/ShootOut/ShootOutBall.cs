/*
 * Moves the shoot-out ball along DOTween paths, either into one of three goal points or, when the
 * shot is saved, to a side point and then one unit downward. During a kick it shows an animated
 * ball, and at rest it shows a still sprite. Start reads the game mode from MainRoot, loads the
 * crazy-mode config, caches components, picks a trail object and sprite, and then stops the
 * animation. Each kick calls StartAnimation, which turns on the trail and animator. Every tween
 * chain ends in StopAnimation, which turns them off again and restores the sprite for the current
 * mode.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShootOutBall : MonoBehaviour
{
    private Rigidbody2D rb;

    private Animator anim;
    private SpriteRenderer sp;

    /// <summary>
    /// Trail object picked from presetsBalls by SetTrailPreset. StartAnimation shows it and
    /// StopAnimation hides it, and both skip it when no name matched and it is null.
    /// </summary>
    private GameObject preset;

    [SerializeField]
    private Transform ballStartPosition;
    [SerializeField]
    private Transform ballLeftPosition;
    [SerializeField]
    private Transform ballMiddlePosition;
    [SerializeField]
    private Transform ballRightPosition;
    [SerializeField]
    private Transform ballLeftGoalPosition;
    [SerializeField]
    private Transform ballMiddleGoalPosition;
    [SerializeField]
    private Transform ballRightGoalPosition;

    /// <summary>
    /// Trail objects are matched by GameObject name. The catch in SetTrailPreset falls back to the
    /// element at index 5.
    /// </summary>
    [SerializeField] private List<GameObject> presetsBalls = new List<GameObject>();

    private CCConfig conf;

    void Start()
    {
        if (MainRoot.Instance != null && MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
        {
            conf = ServiceXML.Instance.GetCCConfigInfo(MainRoot.Instance.userConfig.levelStage);
        }

        rb = GetComponent<Rigidbody2D>(); 
        anim = GetComponent<Animator>();
        sp = GetComponent<SpriteRenderer>();
        // SetSprite runs SetTrailPreset, which activates the trail. StopAnimation right after
        // hides it again and disables the animator, so the ball sits as a still sprite until the
        // first kick.
        SetSprite();
        
        StopAnimation();
    }

    public void ResetPosition()
    {
        // Only the position is reset. The rotation left by LookRotation2D during the last kick
        // stays.
        transform.position = ballStartPosition.position;
        StopAnimation();
    }

    /// <summary>
    /// On a save, the ball moves to the middle point in 0.5 s with an accelerating InQuad ease,
    /// then turns and drops one world unit over 1 s. On a goal, it moves to the middle goal point
    /// over 1 s with the default ease and plays the goal sound on arrival. LeftKick and RightKick
    /// follow the same steps with their own points.
    /// </summary>
    public void FrontKick(bool deflect)
    {
        StartAnimation();
        AkSoundEngine.PostEvent("Kick", gameObject);
        if (deflect)
        {
            LookRotation2D(transform.position, ballMiddlePosition.position);
            transform.DOMove(ballMiddlePosition.position, 0.5f).SetEase(Ease.InQuad).OnComplete(() =>
            {
                // Once the ball has arrived, the target lies straight below it, so LookRotation2D
                // gets the direction (0,-1) and sets -90 degrees.
                LookRotation2D(transform.position, ballMiddlePosition.position + Vector3.down);
                AkSoundEngine.PostEvent("Kick", gameObject);
                transform.DOMove(ballMiddlePosition.position + Vector3.down, 1f).OnComplete(() =>
                {
                    StopAnimation();
                });
            });
        }
        else
        {
            LookRotation2D(transform.position, ballMiddleGoalPosition.position);
            transform.DOMove(ballMiddleGoalPosition.position, 1f).OnComplete(() =>
            {
                StopAnimation();
                AkSoundEngine.PostEvent("GoalScored", gameObject);
            });
        }
    }

    public void LeftKick(bool deflect)
    {
        StartAnimation();
        AkSoundEngine.PostEvent("Kick", gameObject);
        if (deflect)
        {
            LookRotation2D(transform.position, ballLeftPosition.position);
            transform.DOMove(ballLeftPosition.position, 0.5f).SetEase(Ease.InQuad).OnComplete(() =>
            {
                LookRotation2D(transform.position, ballLeftPosition.position + Vector3.down);
                AkSoundEngine.PostEvent("Kick", gameObject);
                transform.DOMove(ballLeftPosition.position + Vector3.down, 1f).OnComplete(() =>
                {
                    StopAnimation();
                });
            });
        }
        else
        {
            LookRotation2D(transform.position, ballLeftGoalPosition.position);
            transform.DOMove(ballLeftGoalPosition.position, 1f).OnComplete(() =>
            {
                StopAnimation();
                AkSoundEngine.PostEvent("GoalScored", gameObject);
            });
        }
    }

    public void RightKick(bool deflect)
    {
        StartAnimation();
        AkSoundEngine.PostEvent("Kick", gameObject);
        if (deflect)
        {
            LookRotation2D(transform.position, ballRightPosition.position);
            transform.DOMove(ballRightPosition.position, 0.5f).SetEase(Ease.InQuad).OnComplete(() =>
            {
                LookRotation2D(transform.position, ballRightPosition.position + Vector3.down);
                AkSoundEngine.PostEvent("Kick", gameObject);
                transform.DOMove(ballRightPosition.position + Vector3.down, 1f).OnComplete(() =>
                {
                    StopAnimation();
                });
            });
        }
        else
        {
            LookRotation2D(transform.position, ballRightGoalPosition.position);
            transform.DOMove(ballRightGoalPosition.position, 1f).OnComplete(() =>
            {
                StopAnimation();
                AkSoundEngine.PostEvent("GoalScored", gameObject);
            });
        }
    }

    /// <summary>
    /// Enables the trail and the animator, then plays the animator state named by the current
    /// mode's ball id. With no MainRoot, the animator is enabled but no state is chosen.
    /// </summary>
    private void StartAnimation()
    {
        if (preset != null)
        {
            preset.SetActive(true);
        }

        anim.enabled = true;

        if (MainRoot.Instance == null)
        {
            return;
        }

        if (MainRoot.Instance.gameMode == GAMEMODE.ENDLESS)
        {
            anim.Play(MainRoot.Instance.userConfig.currentBall);
        }
        else if(MainRoot.Instance.gameMode == GAMEMODE.WC)
        {
            anim.Play(MainRoot.Instance.userConfig.currentBallWC);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
        {
            // Relies on conf, which Start loads only in CRAZY mode.
            anim.Play(conf.ballId);
        }
    }

    /// <summary>
    /// Drops the last four characters of the ball id and appends "Trail", so "DefaultBall" becomes
    /// "DefaultTrail". Find returns null when no object has that name, which leaves the ball
    /// without a trail.
    /// </summary>
    private void SetTrailPreset()
    {
        // Any exception in this block is replaced by the fallback below. Examples are a missing
        // MainRoot, or an id shorter than four characters, which makes Substring throw.
        try
        {
            if (MainRoot.Instance.gameMode == GAMEMODE.ENDLESS)
            {
                string namePreset = MainRoot.Instance.userConfig.currentBall.Substring(0, MainRoot.Instance.userConfig.currentBall.Length - 4) + "Trail";
                preset = presetsBalls.Find(x => x.name == namePreset);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
            {
                string namePreset = MainRoot.Instance.userConfig.currentBallWC.Substring(0, MainRoot.Instance.userConfig.currentBallWC.Length - 4) + "Trail";
                preset = presetsBalls.Find(x => x.name == namePreset);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
            {
                string namePreset = conf.ballId.Substring(0, conf.ballId.Length - 4) + "Trail";
                preset = presetsBalls.Find(x => x.name == namePreset);
            }
        }
        catch
        {
            preset = presetsBalls[5];
        }

        if (preset != null)
        {
            preset.SetActive(true);
        }
    }

    private void SetSprite()
    {
        SetTrailPreset();
        if (MainRoot.Instance != null)
        {
            if (MainRoot.Instance.gameMode == GAMEMODE.ENDLESS)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.currentBall);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.currentBallWC);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(conf.ballId);
            }
        }
    }

    /// <summary>
    /// A disabled animator leaves its last frame on the SpriteRenderer, so the still sprite for the
    /// mode is assigned again here. With no MainRoot, or in another mode, sp keeps whatever it
    /// shows.
    /// </summary>
    private void StopAnimation()
    {
        if (preset != null)
        {
            preset.SetActive(false);
        }

        if (anim != null)
        {
            anim.enabled = false;
        }

        if (MainRoot.Instance != null)
        {
            if (MainRoot.Instance.gameMode == GAMEMODE.ENDLESS)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.currentBall);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.currentBallWC);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(conf.ballId);
            }
        }
    }

    /// <summary>
    /// Rotates around Z so that the local x axis points from start toward end. Atan2 gives the
    /// angle from +x in radians, which is converted to degrees; a direction of (1,1) gives 45. The
    /// Vector3 arguments are narrowed to Vector2, which drops z.
    /// </summary>
    private void LookRotation2D(Vector2 start, Vector2 end)
    {
        var dir = end - start;
        float rotZ = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(rotZ, Vector3.forward);
    }
}
