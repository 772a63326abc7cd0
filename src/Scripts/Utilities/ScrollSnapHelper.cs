/*
 * Snaps a horizontal row of children to a whole-child position when a drag ends. DirectionScroll
 * has to be called from outside as the scroll position changes. It sets isLeft when the normalized
 * position dropped since its last call. OnEndDrag uses that flag to bias the rounding by offset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollSnapHelper : MonoBehaviour,IEndDragHandler
{
    private RectTransform rectTransform;
    private ScrollRect scrollRect;
    [SerializeField] private float offset;
    private float lastValue;
    private bool isLeft;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        scrollRect = GetComponent<ScrollRect>();
    }
    public void OnEndDrag(PointerEventData data)
    {
        // Clearing velocity stops inertia from carrying the content past the snapped position.
        scrollRect.velocity = Vector2.zero;
        // The step is one child's width plus layout spacing, taken from the first child.
        float elementWidth = transform.GetChild(0).GetComponent<RectTransform>().rect.width +
            GetComponent<HorizontalLayoutGroup>().spacing;
        int posCountToMove = 0;
        if (!isLeft)
        {
            // With width 200, offset 50 and x = -270, this gives (-320)/200 = -1.6, rounded to -2,
            // so x becomes -400. With isLeft set, (-220)/200 = -1.1 rounds to -1, so x becomes
            // -200.
            posCountToMove = Mathf.RoundToInt((rectTransform.anchoredPosition.x - offset) / elementWidth);
        }
        else
        {
            posCountToMove = Mathf.RoundToInt((rectTransform.anchoredPosition.x + offset) / elementWidth);
        }
        float posToMove = posCountToMove * elementWidth;
        // Clamps the position between the last child, at -(count-1)*width, and the first, at 0.
        if (posToMove < -1f * elementWidth * (transform.childCount - 1))
        {
            posToMove = -1f*elementWidth*(transform.childCount-1);
        }
        if (posToMove > 0f)
        {
            posToMove = 0f;
        }
        CSRectTransform.SetAnchoredX(rectTransform, posToMove);
    }
    public void DirectionScroll()
    {
        if(lastValue>scrollRect.horizontalNormalizedPosition)
        {
            isLeft = true;
        }
        else
        {
            isLeft = false;
        }
        lastValue = scrollRect.horizontalNormalizedPosition;
    }

}
