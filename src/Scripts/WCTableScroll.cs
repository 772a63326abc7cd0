/*
 * Drives a horizontal ScrollRect page by page. MoveTo sets the page size from the number of
 * content children and jumps to a page. A swipe of more than 100 pixels moves the target one page.
 * Update eases the scroll toward the target while nothing is being dragged. Until MoveTo runs,
 * step is zero, so swipes do not change the target.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WCTableScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    [SerializeField]
    private RectTransform content;

    [SerializeField]
    private ScrollRect scroll;

    /// <summary>
    /// Running speed that Mathf.SmoothDamp keeps between frames.
    /// </summary>
    private float velocity;

    /// <summary>
    /// Normalized horizontal position of the current page, from 0 to 1.
    /// </summary>
    private float targetValue;

    private bool isDragging;

    private float step;

    [SerializeField]
    private float smoothTime = 0.1f;

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDragging = true;
    }

    /// <summary>
    /// Only the horizontal distance from the press point counts. A finger moving left advances to
    /// the next page, and moving right goes back one.
    /// </summary>
    public void OnEndDrag(PointerEventData data)
    {
        isDragging = false;
        if (Mathf.Abs((data.position - data.pressPosition).x) > 100)
        {
            Vector3 dragVectorDirection = (data.position - data.pressPosition).normalized;
            DragDirection dragDirection = GetDragDirection(dragVectorDirection);
            if (dragDirection == DragDirection.Left)
            {
                // The half-step margin lets the last page pass despite float rounding. With 8
                // pages, step is 1/7, and 6/7 plus 1/7 may land slightly above 1.
                if (targetValue + step <= 1f + step / 2)
                {
                    targetValue = targetValue + step;
                }
            }
            else if (dragDirection == DragDirection.Right)
            {
                if (targetValue - step >= 0)
                {
                    targetValue = targetValue - step;
                }
            }
        }

    }


    enum DragDirection { Right, Left };

    private DragDirection GetDragDirection(Vector3 dragVector)
    {
        return (dragVector.x > 0) ? DragDirection.Right : DragDirection.Left;
    }

    /// <summary>
    /// Skipping the easing while dragging keeps SmoothDamp from fighting the user's finger.
    /// </summary>
    private void Update()
    {
        if (!isDragging)
        {
            scroll.horizontalNormalizedPosition = Mathf.SmoothDamp(scroll.horizontalNormalizedPosition, targetValue, ref velocity, smoothTime);
        }
    }

    /// <summary>
    /// With 8 children, step is 1/7, so groupIndex 3 targets about 0.43. A single child uses a
    /// denominator of 1 to avoid dividing by zero. The position is set at once, so there is no
    /// animation.
    /// </summary>
    public void MoveTo(int groupIndex)
    {
        step = 1.0f / (content.childCount > 1 ? content.childCount - 1 : 1);
        targetValue = groupIndex * step;
        scroll.horizontalNormalizedPosition = targetValue;
    }
}
