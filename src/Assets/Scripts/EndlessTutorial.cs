using System.Collections;
using UnityEngine;

// The first match: it starts the rounds of the "Endless" scene and, when the enemy scores, leads on to the mode
// that sent the player (Preloader.tutorialMode).
public class EndlessTutorial : MonoBehaviour
{
    [SerializeField] private float leadOnDelay = 3;

    void OnEnable()
    {
        EndlessManager.gameOver += EndTutorial;
    }

    void OnDisable()
    {
        EndlessManager.gameOver -= EndTutorial;
    }

    IEnumerator Start()
    {
        yield return null;
        EndlessManager.instance.IsTutorial = false;
        EndlessManager.instance.StartContinueGame();
    }

    void EndTutorial()
    {
        MainRoot.Instance.userConfig.isCompleteEndlessTutorial = true;
        StartCoroutine(LeadOn());
    }

    IEnumerator LeadOn()
    {
        yield return new WaitForSecondsRealtime(leadOnDelay);
        if (Preloader.tutorialMode == TutorialMode.EPL)
            Preloader.Instance.LoadNewScene("EPLTable", 2);
        else
            Preloader.Instance.LoadNewScene("Table", 2);
    }
}
