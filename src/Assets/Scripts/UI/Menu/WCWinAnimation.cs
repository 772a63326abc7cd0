/*
 * Shows a win screen by finishing place, with a Spine animation and a Wwise sound event, and loads
 * the "Table" scene when the OK button is pressed.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class WCWinAnimation : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private SkeletonGraphic anim;
    [SerializeField] private Button okBtn;
    [SerializeField] private WCRewardPanel rewardPanel;

    private void OnEnable()
    {
        okBtn.onClick.AddListener(GoToTable);
    }

    private void OnDisable()
    {
        // Clears every listener on the button, which keeps re-enabling from stacking duplicate
        // GoToTable calls.
        okBtn.onClick.RemoveAllListeners();
    }

    public void PlayAnim(int _place)
    {
        panel.SetActive(true);
        anim.gameObject.SetActive(true);
        AkSoundEngine.PostEvent("WorldCupWinner", gameObject);
        // Places other than 1, 2 or 3 still show the panel and post the sound, but set no
        // animation.
        if (_place == 1)
        {
            // Plays once, without looping, on track 0.
            anim.AnimationState.SetAnimation(0, "1st", false);
        }
        else if (_place == 2)
        {
            anim.AnimationState.SetAnimation(0, "2nd", false);
        }
        else if (_place == 3)
        {
            anim.AnimationState.SetAnimation(0, "3rd", false);
        }
    }

    private void GoToTable()
    {
        Preloader.Instance.LoadNewScene("Table");
    }
}
