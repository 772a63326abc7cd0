/*
 * Shows the win screen with a sound and a one-shot Spine animation. The OK button is wired only
 * while this object is enabled, and pressing it hides the panel and opens the reward panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class CCWinAnimation : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private SkeletonGraphic anim;
    [SerializeField] private Button okBtn;
    [SerializeField] private CCRewardPanel rewardPanel;

    private void OnEnable()
    {
        okBtn.onClick.AddListener(GiveReward);
    }

    private void OnDisable()
    {
        okBtn.onClick.RemoveAllListeners();
    }

    public void PlayAnim()
    {
        panel.SetActive(true);
        anim.gameObject.SetActive(true);
        AkSoundEngine.PostEvent("WorldCupWinner", gameObject);
        // Plays on track 0 without looping, so the animation runs once.
        anim.AnimationState.SetAnimation(0, "animation", false);
    }

    void GiveReward()
    {
        panel.SetActive(false);
        rewardPanel.Init();
    }
}
