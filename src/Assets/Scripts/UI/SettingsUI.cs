/*
 * Drives the settings panel: it shows the shared sound, music and sign-in state as button opacity
 * (full for on, half for off), flips the shared config flags on click, and sends other clicks to
 * the audio engine, the social platform, purchases and analytics. Click listeners and static event
 * handlers are attached in OnEnable and detached in OnDisable, so they exist only while the
 * component is enabled. Start sets the initial look of the buttons once.
 */
using System.Collections.Generic;
using Firebase.Analytics;
using GooglePlayGames;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class SettingsUI : MonoBehaviour
{

	[SerializeField] GameObject settingsPanel;

	[SerializeField] Button soundBTN;
	[SerializeField] Button musicBTN;
	[SerializeField] Button playGamesBTN;
	[SerializeField] Button okBTN;
	[SerializeField] Button pickLanguageBTN;
	[SerializeField] Button removeAdsBTN;
	[SerializeField] Button achievementBtm;
	[SerializeField] Button leaderboadrBtn;
	[SerializeField] GameObject customizationPanel;

	[SerializeField] GameObject languagesPanel;
	[SerializeField] PopUpUI popUp;

	[SerializeField] List<Sprite> flags;
	#region init

	/// <summary>
	/// Unity calls OnEnable before Start, so the listeners are already attached when this initial
	/// state is drawn. When a setting is off, the matching stop event is also posted so the audio
	/// engine matches the saved config.
	/// </summary>
	void Start()
	{
		
		if (Social.localUser.authenticated)
		{
			UnfadeGoogleBtn();
		}
		else
		{
			FadeGoogleBtn();
		}

		if (MainRoot.Instance.userConfig.isSound)
		{
			soundBTN.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
		}
		else
		{
			soundBTN.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
			AkSoundEngine.PostEvent("StopSFX", gameObject);
		}

		if (MainRoot.Instance.userConfig.isMusic)
		{
			musicBTN.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
		}
		else
		{
			musicBTN.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
			AkSoundEngine.PostEvent("StopMusic", gameObject);
		}

		// Only a stored value of 1 hides the purchase button; a missing key reads as 0 and leaves
		// it visible.
		if (PlayerPrefs.GetInt("ads_removed") == 1)
		{
			removeAdsBTN.gameObject.SetActive(false);
		}
		
		
	}

	public void OpenPanel()
	{
		settingsPanel.SetActive(true);
	}

	void FadeGoogleBtn()
	{
		playGamesBTN.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
	}

	void UnfadeGoogleBtn()
	{
		playGamesBTN.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
	}

	void OnEnable()
	{
		// These subscriptions pair with the removals in OnDisable; without them a static event
		// would still hold a reference to this component after it is disabled.
		ServiceGooglePlay.OnGooglePlayConnected += UnfadeGoogleBtn;
		IAPManager.NoAdsPurch += RemoveNoAdsBtn;
		IAPManager.PurchErr += RemoveAddsErr;

		soundBTN.onClick.AddListener(ToggleSound);
		musicBTN.onClick.AddListener(ToggleMusic);
		playGamesBTN.onClick.AddListener(TogglePlayGames);
		okBTN.onClick.AddListener(ConfirmButtonPressed);
		pickLanguageBTN.onClick.AddListener(ShowLanguagesPanel);
		removeAdsBTN.onClick.AddListener(RemoveAdds);

		achievementBtm.onClick.AddListener(ToAchievements);
		leaderboadrBtn.onClick.AddListener(ToLeaderboard);
	}

	void OnDisable()
	{
		ServiceGooglePlay.OnGooglePlayConnected -= UnfadeGoogleBtn;
		IAPManager.NoAdsPurch -= RemoveNoAdsBtn;
		IAPManager.PurchErr -= RemoveAddsErr;
		// RemoveAllListeners drops every runtime listener on these buttons, including any added
		// outside this class, not only the ones from OnEnable.
		soundBTN.onClick.RemoveAllListeners();
		musicBTN.onClick.RemoveAllListeners();
		playGamesBTN.onClick.RemoveAllListeners();
		okBTN.onClick.RemoveAllListeners();
		pickLanguageBTN.onClick.RemoveAllListeners();
		removeAdsBTN.onClick.RemoveAllListeners();
		achievementBtm.onClick.RemoveAllListeners();
		leaderboadrBtn.onClick.RemoveAllListeners();
	}
	#endregion

	void ConfirmButtonPressed()
	{
		settingsPanel.SetActive(false);
		// The analytics screen name falls back to the main menu when no customization panel is
		// assigned or when it is hidden.
		if (customizationPanel != null && customizationPanel.activeSelf)
			FirebaseAnalytics.SetCurrentScreen("Customize", "Menu");
		else FirebaseAnalytics.SetCurrentScreen("MainMenu", "Menu");
		Fabric.Crashlytics.Crashlytics.Log("panel_settings_close");
		AkSoundEngine.PostEvent("ButtonUI", gameObject);
	}

	/// <summary>
	/// The click sound is posted only after sound has been switched on, so turning sound off makes
	/// no click.
	/// </summary>
	void ToggleSound()
	{
		MainRoot.Instance.userConfig.isSound = !MainRoot.Instance.userConfig.isSound;

		if (MainRoot.Instance.userConfig.isSound)
		{
			soundBTN.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
			AkSoundEngine.PostEvent("ButtonUI", gameObject);
			AkSoundEngine.PostEvent("PlaySFX", gameObject);
		}
		else
		{
			soundBTN.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
			AkSoundEngine.PostEvent("StopSFX", gameObject);
		}
	}

	void ToggleMusic()
	{
		// Unlike ToggleSound, the click sound is posted before the flag changes, whatever the new
		// music state.
		AkSoundEngine.PostEvent("ButtonUI", gameObject);
		MainRoot.Instance.userConfig.isMusic = !MainRoot.Instance.userConfig.isMusic;

		if (MainRoot.Instance.userConfig.isMusic)
		{
			musicBTN.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);

			AkSoundEngine.PostEvent("PlayMusic", gameObject);
		}
		else
		{
			musicBTN.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
			AkSoundEngine.PostEvent("StopMusic", gameObject);

		}
	}

	void TogglePlayGames()
	{

		AkSoundEngine.PostEvent("ButtonUI", gameObject);
		if (!Social.localUser.authenticated)
		{
			// Authentication finishes asynchronously. The button keeps its look until the callback
			// reports the result, and a failure shows a localized popup.
			Social.localUser.Authenticate((bool success) =>
			{
                if (success) UnfadeGoogleBtn();
                else
                {
	                FadeGoogleBtn();
	                popUp.Open(LeanLocalization.GetTranslationText("GooglePlayLoginFail"), null);
                }
			});
		}
		else
		{
			// Sign-out goes through the Play Games plugin directly rather than Social, and the
			// button is dimmed at once.
			PlayGamesPlatform.Instance.SignOut();
			FadeGoogleBtn();
		}
	}

	void ShowLanguagesPanel()
	{
		languagesPanel.SetActive(true);
	}

	void RemoveAdds()
	{
		AkSoundEngine.PostEvent("ButtonUI", gameObject);
		// The button is hidden only when IAPManager raises NoAdsPurch, handled by RemoveNoAdsBtn.
		// A PurchErr event shows the connection popup instead.
		IAPManager.Instance.BuyNoAdds();
		ServiceFirebaseAnalytics.Instance.LogRemoveAdsClicked("settings");
		ServiceGameAnalytics.Instance.LogRemoveAdsClicked("settings");
	}

	void RemoveNoAdsBtn()
	{
		removeAdsBTN.gameObject.SetActive(false);
	}

	void RemoveAddsErr()
	{
		popUp.Open(LeanLocalization.GetTranslationText("CheckInternet"), null);
	}

	void ToAchievements()
	{
		// Without a signed-in user, a localized sign-in prompt replaces the platform UI. The click
		// sound plays in both cases.
		if (Social.localUser.authenticated)
		{
			Social.ShowAchievementsUI();
		}
		else popUp.Open(LeanLocalization.GetTranslationText("GooglePlayLogin"), null);

		AkSoundEngine.PostEvent("ButtonUI", gameObject);
	}


	void ToLeaderboard()
	{
		if (Social.localUser.authenticated)
		{
			Social.ShowLeaderboardUI();
		}
		else popUp.Open(LeanLocalization.GetTranslationText("GooglePlayLogin"), null);
		
		AkSoundEngine.PostEvent("ButtonUI", gameObject);
	}

}
