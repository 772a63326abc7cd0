using UnityEngine;

public static class CSTransform
{
    /// <summary>
    /// Replaces one axis of localScale; the other two keep their values.
    /// </summary>
    public static void SetLocalScaleX(this Transform t, float x)
    {
        Vector3 scale = t.localScale;
        scale.x = x;
        t.localScale = scale;
    }

    public static void SetLocalScaleY(this Transform t, float y)
    {
        Vector3 scale = t.localScale;
        scale.y = y;
        t.localScale = scale;
    }
}
