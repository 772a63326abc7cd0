/*
 * Extension that sets a RectTransform's anchored x and keeps its anchored y.
 */
using UnityEngine;

public static class CSRectTransform
{
    public static void SetAnchoredX(this RectTransform rt, float x)
    {
        Vector2 position = rt.anchoredPosition;
        position.x = x;
        rt.anchoredPosition = position;
    }
}
