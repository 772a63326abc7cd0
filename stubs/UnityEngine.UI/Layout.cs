// Stand-in for Unity UI's scroll view and layout groups (UnityEngine.UI): ScrollRect, LayoutGroup,
// HorizontalOrVerticalLayoutGroup and HorizontalLayoutGroup. A horizontal group lays out its children; a ScrollRect
// whose content is its own object tells when that content has moved.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private float m_HorizontalNormalizedPosition;
        [SerializeField] private float m_VerticalNormalizedPosition;
        [NonSerialized] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [NonSerialized] private Vector2 m_PrevPosition;

        public Vector2 velocity { get; set; }

        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        // 0 is the left end of the content, 1 the right end. A new value tells onValueChanged, as Unity does
        // when the content moves.
        public float horizontalNormalizedPosition
        {
            get => m_HorizontalNormalizedPosition;
            // Setting the value only stores and tells it here, while Unity moves the content to
            // that position.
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

        /// <summary>
        /// An empty body: Unity moves the content with the pointer on a drag, while here a drag
        /// moves nothing.
        /// </summary>
        public void OnDrag(PointerEventData eventData) { }

        public void OnEndDrag(PointerEventData eventData) { }

        // As Unity's LateUpdate: a content moved since the last frame tells its new position. The view shows one
        // child, so the content scrolls over its width less one child's.
        private void LateUpdate()
        {
            var content = (RectTransform)transform;
            if (content.anchoredPosition == m_PrevPosition) return;
            m_PrevPosition = content.anchoredPosition;
            horizontalNormalizedPosition = -m_PrevPosition.x / (content.rect.width - ((RectTransform)content.GetChild(0)).rect.width);
        }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] private float m_Spacing;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        // Unity rebuilds the layout once a frame: the children one after another from x = 0, each its width and
        // the spacing apart, and the group as wide as they are (as its content size fitter makes it).
        private void LateUpdate()
        {
            var group = (RectTransform)transform;
            float x = 0;
            foreach (RectTransform child in group)
            {
                child.anchoredPosition = new Vector2(x, child.anchoredPosition.y);
                x += child.rect.width + spacing;
            }
            group.sizeDelta = new Vector2(x - spacing, group.sizeDelta.y);
        }
    }
}
