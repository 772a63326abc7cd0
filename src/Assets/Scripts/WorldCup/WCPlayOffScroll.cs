/*
 * Turns a horizontal ScrollRect into a paged scroller. A long horizontal drag moves a target
 * normalized position by one page, and Update eases the scroll toward it with SmoothDamp whenever
 * the user is not dragging. MoveTo must run first, because it sets the page step from the child
 * count.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class WCPlayOffScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	[SerializeField] RectTransform content;
	[SerializeField] ScrollRect scroll;

	float velocity;
	float targetValue;
	bool isDragging;
	float step;
	[SerializeField] float smoothTime = 0.1f;

	public void OnBeginDrag(PointerEventData eventData)
	{
		isDragging = true;
	}
	public void OnEndDrag(PointerEventData data)
	{
		isDragging = false;

		// Drags shorter than 100 pixels horizontally leave the target unchanged.
		if (Mathf.Abs((data.position - data.pressPosition).x) > 100) //Filter for more reliability
		{
			Vector3 dragVectorDirection = (data.position - data.pressPosition).normalized;
			DragDirection dragDirection = GetDragDirection(dragVectorDirection);

			if (dragDirection == DragDirection.Left)
			{

				// Left drags advance, and the child at index childCount-2 is skipped. With 5
				// children the step is 0.25, so from 0.5 the target becomes 0.75, matches 3*0.25
				// and jumps to 1.
				if (targetValue + step <= 1.1f)
				{
					targetValue = targetValue + step;
					if (targetValue == (content.childCount - 2) * step)
						targetValue += step;
				}

			}
			else if (dragDirection == DragDirection.Right && targetValue - step >= 0)
			{

				targetValue = targetValue - step;
				if (targetValue == (content.childCount - 2) * step)
					targetValue -= step;

			}

		}
	}
	DragDirection GetDragDirection(Vector3 dragVector)
	{
		return (dragVector.x > 0)
						? (DragDirection.Right)
						: (DragDirection.Left);
	}

	void Update()
	{
		if (!isDragging)
		{
			scroll.horizontalNormalizedPosition = Mathf.SmoothDamp(scroll.horizontalNormalizedPosition, targetValue, ref velocity, smoothTime);
		}
	}

	public void MoveTo(int index)
	{

		step = 1f / (content.childCount - 1);
		// Past stage 6, index 3 opens the last child. Otherwise indices above 0 shift down by one,
		// so 2 maps to 1*step. The position is then set directly, with no easing.
		if (MainRoot.Instance.userConfig.wcStage > 6)
		{
			if (index == 3) index = content.childCount - 1;
		}
		else if (index > 0) index--;
		targetValue = index * step;
		scroll.horizontalNormalizedPosition = targetValue;
	}

	enum DragDirection
	{
		Right,
		Left
	}

}
