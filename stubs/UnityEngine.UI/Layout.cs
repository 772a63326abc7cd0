// Stand-in for Unity UI's scroll view and layout groups (UnityEngine.UI): ScrollRect, LayoutGroup,
// HorizontalOrVerticalLayoutGroup and HorizontalLayoutGroup. They hold their state; no layout is computed.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private float m_HorizontalNormalizedPosition;
        [SerializeField] private float m_VerticalNormalizedPosition;
        [NonSerialized] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public Vector2 velocity { get; set; }

        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        // 0 is the left end of the content, 1 the right end. A new value tells onValueChanged, as Unity does
        // when the content moves.
        public float horizontalNormalizedPosition
        {
            get => m_HorizontalNormalizedPosition;
            set
            {
                if (value == m_HorizontalNormalizedPosition) return;
                m_HorizontalNormalizedPosition = value;
                onValueChanged?.Invoke(new Vector2(m_HorizontalNormalizedPosition, m_VerticalNormalizedPosition));
            }
        }

        // A drag takes over from any movement; there is no inertia after it here (the content moves only
        // when the game or the host moves it).
        public void OnBeginDrag(PointerEventData eventData) => velocity = Vector2.zero;

        public void OnEndDrag(PointerEventData eventData) { }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] private float m_Spacing;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
