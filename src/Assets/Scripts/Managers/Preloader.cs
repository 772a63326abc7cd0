/*
 * Loads scenes by name through a singleton that survives scene loads, saving the user config
 * before each load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Preloader : MonoBehaviour
{
    public static Preloader Instance { get; private set; }

    /// <summary>
    /// Static, so the chosen tutorial target survives scene loads without needing the instance.
    /// </summary>
    public static TutorialMode tutorialMode;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void LoadNewScene(string sceneName, int loadingType = -1)
    {
        // Saves before the Single load unloads the current scene, so any change made here is
        // written out first.
        MainRoot.Instance.SaveUserConfig();
        SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
    }

    public string GetCurrentScene()
    {
        return SceneManager.GetActiveScene().name;
    }
}
