/*
 * Keeps one UserConfig for the whole run in a singleton that survives scene loads. The first
 * instance loads it in Awake and falls back to defaults; the config is written back on pause, on
 * quit and whenever SaveUserConfig is called, which Preloader does before every scene change.
 */
using UnityEngine;

public class MainRoot : MonoBehaviour
{
    private const string FILE_USER_CONFIG = "user_config";

    public static MainRoot Instance { get; private set; }

    public UserConfig userConfig { get; private set; }
    public GAMEMODE gameMode;
    public bool isOpenCustomize;

    private void Awake()
    {
        // A copy that arrives with a reloaded scene destroys itself, so the first instance and its
        // config stay.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            // The as cast gives null for a missing or differently typed save, and then the
            // defaults are used.
            userConfig = ServiceGameSave.Instance.Load(FILE_USER_CONFIG) as UserConfig ?? UserConfig.GetDefault();
        }
    }

    public void SaveUserConfig()
    {
        ServiceGameSave.Instance.Save(FILE_USER_CONFIG, userConfig);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SaveUserConfig();
        }
    }

    private void OnApplicationQuit()
    {
        SaveUserConfig();
    }
}
