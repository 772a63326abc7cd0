/*
 * Drives the World Cup screen's top panel: it shows the soft currency, opens settings, leaves for
 * the menu and offers the no-ads purchase. OnEnable wires the buttons and static events and
 * OnDisable unwires them, so the panel reacts only while active. IAPManager reports purchase
 * success or error through static events, which hide the button or open a popup.
 */
using Firebase.Analytics;
using Lean.Localization;
using Stores;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WCMainPanel : MonoBehaviour
{
    [SerializeField] Button btnSettings;
    [SerializeField] TextMeshProUGUI txtSoftCurrency;
    [SerializeField] Button btnHome;
	[SerializeField] Button removeAdsBtn;
	[SerializeField] PopUpUI popUp;

	[SerializeField] GameObject settingsPanel;

	void OnEnable()
    {
        btnSettings.onClick.AddListener(OpenSettings);
        UserConfig.OnSoftCurrencyAmountChanged += RenderSoftCurrency;
        btnHome.onClick.AddListener(ReturnMainMenu);
        IAPManager.NoAdsPurch += RemoveNoAdsBtn;
        IAPManager.PurchErr += RemoveAddsErr;
        removeAdsBtn.onClick.AddListener(RemoveAdds);
    }
    void OnDisable()
    {
        // RemoveAllListeners also clears any listener other code added to these buttons, not only
        // the ones from OnEnable.
        btnSettings.onClick.RemoveAllListeners();
        // Static events would otherwise keep calling this panel after it is disabled.
        UserConfig.OnSoftCurrencyAmountChanged -= RenderSoftCurrency;
        btnHome.onClick.RemoveAllListeners();
		removeAdsBtn.onClick.RemoveAllListeners();
		IAPManager.NoAdsPurch -= RemoveNoAdsBtn;
		IAPManager.PurchErr -= RemoveAddsErr;
    }

    void Start()
    {
        RenderSoftCurrency();
		// Checked once at start; a purchase made while the panel is open is handled by
		// RemoveNoAdsBtn instead.
		if (PlayerPrefs.GetInt("ads_removed") == 1)
		{
			removeAdsBtn.gameObject.SetActive(false);
		}
		
		// The home button stays visible only while isTutorial is true.
		if (!MainRoot.Instance.userConfig.isTutorial)
		{
			btnHome.gameObject.SetActive(false);
		}
    }

    void OpenSettings()
    {
        settingsPanel.SetActive(true);
        FirebaseAnalytics.SetCurrentScreen("Settings", "Table");
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        Fabric.Crashlytics.Crashlytics.Log("panel_settings_open");
    }

    void RenderSoftCurrency()
    {
        txtSoftCurrency.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }
    public void ReturnMainMenu()
    {
        // Stage 7 or above clears the in-progress flag; leaving at a lower stage keeps it set.
        if (MainRoot.Instance.userConfig.wcStage >= 7)
        {
            MainRoot.Instance.userConfig.isWorldCupInProgress = false;
        }
        Preloader.Instance.LoadNewScene("Menu", 2);
        FirebaseAnalytics.SetCurrentScreen("MainMenu", "Menu");
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        Fabric.Crashlytics.Crashlytics.Log("quit_world_cup_to_menu");
    }

	void RemoveAdds()
	{
		AkSoundEngine.PostEvent("ButtonUI", gameObject);
		IAPManager.Instance.BuyNoAdds();
		ServiceFirebaseAnalytics.Instance.LogRemoveAdsClicked("wc_menu");
      ServiceGameAnalytics.Instance.LogRemoveAdsClicked("wc_menu");
	}

	void RemoveNoAdsBtn()
	{
		removeAdsBtn.gameObject.SetActive(false);
	}

	void RemoveAddsErr()
	{
		popUp.Open(LeanLocalization.GetTranslationText("CheckInternet"), null);
	}

}
