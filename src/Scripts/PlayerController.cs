using UnityEngine;
using UnityEngine.EventSystems;

// The player's drag area: dragging moves the player's team sideways while GameManagers.isScrollPlayerController.
public class PlayerController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField] private Transform team;
    /// <summary>
    /// 200 pixels of drag move the team 2 units.
    /// </summary>
    [SerializeField] private float unitsPerPixel = 0.01f;
    [SerializeField] private float borderX = 4.5f;
    private float startX;

    public void OnBeginDrag(PointerEventData eventData)
    {
        startX = team.position.x;
    }

    // The team follows the finger during the drag, to where the release leaves it.
    public void OnDrag(PointerEventData eventData)
    {
        OnEndDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!GameManagers.instance.isScrollPlayerController) return;
        // Measured from the drag start, not summed per frame: startX 1 and 500 pixels give 6,
        // clamped to 4.5.
        float x = Mathf.Clamp(startX + (eventData.position.x - eventData.pressPosition.x) * unitsPerPixel, -borderX, borderX);
        team.position = new Vector3(x, team.position.y, team.position.z);
    }
}
