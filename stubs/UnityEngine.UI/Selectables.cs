// Stand-in for Unity UI's controls (UnityEngine.UI): Selectable, Button (its onClick is invoked by the host
// when it presses the button) and Slider. They hold their state; nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Image m_Image;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        // Unity's Selectable draws through its target graphic, the Image on the same object that Unity's
        // "Create > UI > Button" adds with it. Here it is that Image, added if the object has none.
        public Image image
        {
            get
            {
                if (m_Image == null)
                {
                    m_Image = GetComponent<Image>();
                    if (m_Image == null && gameObject != null) m_Image = gameObject.AddComponent<Image>();
                }
                return m_Image;
            }
            set => m_Image = value;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        // Listeners are added by code (AddListener), so a copy made by Instantiate starts with none.
        [NonSerialized] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Slider : Selectable
    {
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;

        // As in Unity, the value stays within [minValue, maxValue].
        public float value
        {
            get => m_Value;
            set => m_Value = Clamp(value);
        }

        public float maxValue
        {
            get => m_MaxValue;
            set { m_MaxValue = value; m_Value = Clamp(m_Value); }
        }

        private float Clamp(float v) => v < m_MinValue ? m_MinValue : v > m_MaxValue ? m_MaxValue : v;
    }
}
