using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Survives scene loads. A second instance destroys its own GameObject, so Instance always stays
/// the first one.
/// </summary>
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

    /// <summary>
    /// Returns null when the file doesn't exist, so callers must treat null as "no save yet". For
    /// example, fileName "progress" reads persistentDataPath + "/data/progress.bin".
    /// </summary>
    public object Load(string fileName)
    {
        string path = Application.persistentDataPath + PATH_SAVED + fileName + ".bin";
        if (!File.Exists(path))
        {
            return null;
        }
        using (FileStream stream = File.OpenRead(path))
        {
            return new BinaryFormatter { Binder = new SavedTypesBinder() }.Deserialize(stream);
        }
    }

    public void Save(string fileName, object obj)
    {
        // The folder is created first because File.Create fails on a missing directory. An
        // existing file of the same name is overwritten.
        Directory.CreateDirectory(Application.persistentDataPath + PATH_SAVED);
        using (FileStream stream = File.Create(Application.persistentDataPath + PATH_SAVED + fileName + ".bin"))
        {
            new BinaryFormatter().Serialize(stream, obj);
        }
    }

    // A save file names the types it holds; only the game's own and the lists and values that hold them are built
    // from it, any other type is refused.
    private sealed class SavedTypesBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsSaved(type))
            {
                throw new SerializationException("Not a saved type: " + typeName);
            }
            return type;
        }

        /// <summary>
        /// A generic type passes only if every type argument passes and its definition is
        /// List&lt;&gt; or belongs to this assembly. List&lt;int&gt; passes;
        /// Dictionary&lt;string,int&gt; and int[] are refused.
        /// </summary>
        private static bool IsSaved(Type type)
        {
            if (type.IsGenericType)
            {
                foreach (Type argument in type.GetGenericArguments())
                {
                    if (!IsSaved(argument)) return false;
                }
                type = type.GetGenericTypeDefinition();
            }
            return type.IsPrimitive || type == typeof(string) || type == typeof(List<>) || type.Assembly == typeof(ServiceGameSave).Assembly;
        }
    }
}
