using UnityEngine;
using UnityEngine.UI;

// Makes a button look (un)interactable by its colour only: it still clicks.
public class ButtonVisualBehaviour : MonoBehaviour
{
    [SerializeField]
    private Color interactableColor = new Color(1f, 1f, 1f, 1f);
    [SerializeField]
    private Color notInteractableColor = new Color(0.6f, 0.6f, 0.6f, 1f);

    public void InteractableOnlyColor(bool value)
    {
        GetComponent<Button>().image.color = value ? interactableColor : notInteractableColor;
    }
}
