// Stand-in for the game's wrapper of Facebook app events (ServiceFacebook, a MonoBehaviour singleton kept
// across scenes). Nothing is sent: every Log* call is recorded in Logged (the method's name and its arguments).
using System.Collections.Generic;
using UnityEngine;

public class ServiceFacebook : MonoBehaviour
{
    public static ServiceFacebook Instance { get; private set; }

    public static readonly List<(string name, object[] args)> Logged = new List<(string, object[])>();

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

    public void LogLevelUp(int level) => Logged.Add((nameof(LogLevelUp), new object[] { level }));
    public void LogLevelUpCC(int level) => Logged.Add((nameof(LogLevelUpCC), new object[] { level }));
    public void LogLevelUpWC(int level) => Logged.Add((nameof(LogLevelUpWC), new object[] { level }));
}
