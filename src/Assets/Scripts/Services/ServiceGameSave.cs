using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class ServiceGameSave : MonoBehaviour
{
    private const string PATH_SAVED = "/data/";

    public static ServiceGameSave Instance { get; private set; }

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

    public object Load(string fileName)
    {
        string path = Application.persistentDataPath + PATH_SAVED + fileName + ".bin";
        if (!File.Exists(path))
        {
            return null;
        }
        using (FileStream stream = File.OpenRead(path))
        {
            return new BinaryFormatter().Deserialize(stream);
        }
    }

    public void Save(string fileName, object obj)
    {
        Directory.CreateDirectory(Application.persistentDataPath + PATH_SAVED);
        using (FileStream stream = File.Create(Application.persistentDataPath + PATH_SAVED + fileName + ".bin"))
        {
            new BinaryFormatter().Serialize(stream, obj);
        }
    }
}
