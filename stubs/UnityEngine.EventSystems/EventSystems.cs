// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour (the base of the UI components), the pointer
// event data and the drag handler interfaces. No event system runs here: the host builds a PointerEventData
// and calls OnBeginDrag / OnDrag / OnEndDrag itself, as Unity's input module would on a drag.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
