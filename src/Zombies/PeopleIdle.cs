/*
 * Sets up a Spine-animated person by applying a skin, starting a looping idle, turning on its
 * renderer after 0.2 seconds and setting its draw order from its height. The public methods swap
 * the animation on track 0.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using System.Collections;

using Spine;

public class PeopleIdle : MonoBehaviour
{
    private MeshRenderer rend;
    public SkeletonAnimation anim;
    public string skin;

    private void Awake()
    {
        rend = GetComponent<MeshRenderer>();
        ZombieSkin.ChangeZombieSkin(skin, anim);
        StartCoroutine(DelayView());
        SetIdleAnimation();
        // Lower objects draw in front: a position 1.5 units above the reference gives -150.
        int value = Mathf.RoundToInt((transform.position.y - NewCameraController.sortingOrderStaicPos) * 100) * -1;
        rend.sortingOrder = value;
    }

    IEnumerator DelayView()
    {
        yield return new WaitForSeconds(0.2f);
        rend.enabled = true;
    }

    public void SetScareAnimation()
    {
        anim.state.SetAnimation(0, "PeopleScared", true);
    }

    public void SetIdleAnimation()
    {
        anim.state.SetAnimation(0, "PeopleIdle", true);
    }

    public void SetDeathAnimation()
    {
        anim.state.SetAnimation(0, "PeopleDeath", false).Complete += a => 
        {
            
        };
    }

    public void SetZombieAnimation()
    {
        // The appearance plays once, then its Complete handler switches to a looping zombie idle.
        anim.state.SetAnimation(0, "ZombieAppearance", false).Complete += a => 
        {
            anim.state.SetAnimation(0, "ZombieIdle", true);
        };
    }
}
