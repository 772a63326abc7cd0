/*
 * Drives the table screen's top bar: the settings, remove-ads and home buttons and the soft
 * currency label. OnEnable adds the listeners and event subscriptions and OnDisable removes them,
 * so the screen reacts only while active. Start hides the home button outside the tutorial and
 * draws the first currency value. The no-ads purchase goes through the IAP manager, whose success
 * event hides the button and whose error event opens a connection popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TableMain : MonoBehaviour
{
    [SerializeField] Button settingsBtn;
    [SerializeField] SettingsUI settings;
    [SerializeField] Button removeAdsBtn;
    [SerializeField] PopUpUI popUp;
    [SerializeField] Button homeBtn;
    [SerializeField] TextMeshProUGUI softCurText;

    void OnEnable()
    {
        settingsBtn.onClick.AddListener(SettingsClick);
        removeAdsBtn.onClick.AddListener(RemoveAdsClick);
        homeBtn.onClick.AddListener(HomeClick);
      
        UserConfig.OnSoftCurrencyAmountChanged += RenderSoftCurrency;
        IAPManager.NoAdsPurch += RemoveNoAdsBtn;
        IAPManager.PurchErr += RemoveAddsErr;
    }

    void OnDisable()
    {
        // RemoveAllListeners also clears any listeners added to these buttons elsewhere, not just
        // the ones added in OnEnable.
        settingsBtn.onClick.RemoveAllListeners();
        removeAdsBtn.onClick.RemoveAllListeners();
        homeBtn.onClick.RemoveAllListeners();

        UserConfig.OnSoftCurrencyAmountChanged -= RenderSoftCurrency;

        IAPManager.NoAdsPurch -= RemoveNoAdsBtn;
        IAPManager.PurchErr -= RemoveAddsErr;
    }


    void Start()
    {
        // The home button stays visible only while the user config is in tutorial mode.
        if (!MainRoot.Instance.userConfig.isTutorial)
        {
            homeBtn.gameObject.SetActive(false);
        }
        RenderSoftCurrency();
    }

    void SettingsClick()
    {
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        settings.OpenPanel();
    }

    void RemoveAdsClick()
    {
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        IAPManager.Instance.BuyNoAdds();
        ServiceFirebaseAnalytics.Instance.LogRemoveAdsClicked("epl_menu");
        ServiceGameAnalytics.Instance.LogRemoveAdsClicked("epl_menu");
    }

    void RemoveNoAdsBtn()
    {
        // Nothing here shows the button again, so it stays hidden while this object exists.
        removeAdsBtn.gameObject.SetActive(false);
    }

    private void RemoveAddsErr()
    {
        popUp.Open(Lean.Localization.LeanLocalization.GetTranslationText("CheckInternet"), null);
    }

    void HomeClick()
    {
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        Preloader.Instance.LoadNewScene("Menu", -1);
    }

   
    void RenderSoftCurrency()
    {
        softCurText.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }
}
