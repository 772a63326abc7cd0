/*
 * A language picker panel in which each child of languageButtons is one choice, keyed by its
 * GameObject name. The pending choice is kept in selectedLanguage, and the panel shows it by
 * dimming every other button. Confirming an unchanged choice just hides the panel. Any other
 * choice sets LeanLocalization's current language, calls ServiceXML.Instance.LocalizeNames and
 * reloads the "Menu" scene through Preloader. Listeners are added in OnEnable and removed in
 * OnDisable, so they don't stack when the panel is reopened.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LanguagesUI : MonoBehaviour
{
    [SerializeField] private Button confirmBTN;
    [SerializeField] private Button closeBTN;
    [SerializeField] private Transform languageButtons;
    
    private string selectedLanguage;

    private void Start()
    {
        
    }

    private void OnEnable()
    {
        // The pending choice resets to the active language each time the panel opens, which
        // discards any earlier unconfirmed pick.
        selectedLanguage = LeanLocalization.CurrentLanguage;
        HighlightSelected();
        foreach (Transform child in languageButtons)
        {
            // A child's name must equal a language name exactly, or HighlightSelected never marks
            // it.
            var btnname = child.name;
            child.GetComponent<Button>().onClick.AddListener(() => SetNewLanguage(btnname));
        }
        
        closeBTN.onClick.AddListener(ClosePanel);
        confirmBTN.onClick.AddListener(ConfirmNewLanguage);

    }

    private void OnDisable()
    {
        foreach (Transform child in languageButtons)
        {
            // This clears every runtime listener on these buttons, including any added outside
            // this class.
            child.GetComponent<Button>().onClick.RemoveAllListeners();
        }
        
        closeBTN.onClick.RemoveAllListeners();
        confirmBTN.onClick.RemoveAllListeners();
    }

    private void SetNewLanguage(string language)
    {
        selectedLanguage = language;
        HighlightSelected();
    }

    private void ConfirmNewLanguage()
    {
        // Confirming without a change skips the scene reload.
        if (selectedLanguage == LeanLocalization.CurrentLanguage)
        {
            ClosePanel();
        }
        else
        {
            LeanLocalization.CurrentLanguage = selectedLanguage;
            ServiceXML.Instance.LocalizeNames();
            Preloader.Instance.LoadNewScene("Menu",-1);
            AkSoundEngine.PostEvent("ButtonUI",gameObject);
        }
    }

    private void HighlightSelected()
    {
        var whiteColor = Color.white;
        // Same colour at half alpha, so buttons that aren't selected look faded.
        var grayColor = new Color(1, 1, 1, 0.5f);
        
        foreach (Transform child in languageButtons)
        {
            if(child.name==selectedLanguage)
            {
                child.GetComponent<Image>().color = whiteColor;
                child.GetComponentInChildren<TextMeshProUGUI>().color = whiteColor;
            }
            else
            {
                child.GetComponent<Image>().color = grayColor;
                child.GetComponentInChildren<TextMeshProUGUI>().color = grayColor;
            }
        }

        // HighlightSelected runs from OnEnable too, so this click sound also plays when the panel
        // opens.
        AkSoundEngine.PostEvent("ButtonUI",gameObject);

    }

    private void ClosePanel()
    {
        gameObject.SetActive(false);
        
        AkSoundEngine.PostEvent("ButtonUI",gameObject);

    }
}
