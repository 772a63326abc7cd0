// Stand-in for TextMesh Pro (TMPro): TMP_Text and TextMeshProUGUI. They hold their text and colour
// (alpha is the colour's alpha, as in TMP); nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text;

        public virtual string text { get => m_text; set => m_text = value; }

        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
