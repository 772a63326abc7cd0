/*
 * Thin wrappers over Resources.Load that answer null when no asset of the asked type is at the
 * path.
 */
using UnityEngine;

public static class ServiceResources
{
    public static TextAsset Load(string path)
    {
        return Resources.Load<TextAsset>(path);
    }

    public static T Load<T>(string path) where T : Object
    {
        return Resources.Load<T>(path);
    }
}
