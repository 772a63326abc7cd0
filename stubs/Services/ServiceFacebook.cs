// Stand-in for the game's wrapper of Facebook app events (ServiceFacebook, a MonoBehaviour singleton kept
// across scenes). Nothing is sent: every Log* call takes its arguments and does nothing.
using UnityEngine;

public class ServiceFacebook : MonoBehaviour
{
    public static ServiceFacebook Instance { get; private set; }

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

    public void LogLevelUp(int level) { }
    public void LogLevelUpCC(int level) { }
    public void LogLevelUpWC(int level) { }
}
