/*
 * A rate panel, hidden at start, that OpenPanel shows. Rate sets stopShowingRateUs, opens storeUrl
 * and hides the panel; Close only hides it. The button listeners exist only while the component is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUs : MonoBehaviour
{
    // The game's own download link, as its share texts name it (CCManager).
    [SerializeField]
    private string storeUrl = "https://download.example/soccer";
    [SerializeField]
    private GameObject rateUsPanel;
    [SerializeField]
    private Button rateBtn;
    [SerializeField]
    private Button closeBtn;

    private void Awake()
    {
        // Hidden in Awake even if the scene saved the panel as active.
        rateUsPanel.SetActive(false);
    }

    private void OnEnable()
    {
        rateBtn.onClick.AddListener(Rate);
        closeBtn.onClick.AddListener(ClosePanel);
    }

    private void OnDisable()
    {
        // Removes the listeners added in OnEnable, so enabling again does not double them.
        rateBtn.onClick.RemoveAllListeners();
        closeBtn.onClick.RemoveAllListeners();
    }

    public void OpenPanel()
    {
        rateUsPanel.SetActive(true);
    }

    private void Rate()
    {
        // The flag is held in memory and reaches storage on MainRoot's next save, on pause, quit
        // or a scene change.
        MainRoot.Instance.userConfig.stopShowingRateUs = true;
        Application.OpenURL(storeUrl);
        ClosePanel();
    }

    private void ClosePanel()
    {
        rateUsPanel.SetActive(false);
    }
}
