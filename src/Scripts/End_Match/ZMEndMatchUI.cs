/*
 * Drives the end-of-match screen for a wave-based mode. OpenEndMatch shows the wave count reached
 * and updates the stored best. It awards coins through a short animated popup and captures a
 * square screenshot for sharing. It also offers one rematch, paid for by a rewarded ad or by 200
 * soft currency. The zmManager flags neIsAdWatched and neAreCoinsSpend decide which rematch mode
 * is offered, and StartNew clears them. A slider countdown hides the rematch panel when it runs
 * out, and every tween and wait here uses unscaled time, so it does not depend on Time.timeScale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Fabric.Crashlytics;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class ZMEndMatchUI : MonoBehaviour
{
    public GameObject endMatchPanel;
    
    [SerializeField] private GameObject rematchPanel;
    [SerializeField] private PopUpUI popUp;
    [SerializeField] private TextMeshProUGUI softCurrency;
    [SerializeField] private TextMeshProUGUI goalCoinText;
    /// <summary>
    /// Length in seconds of the countdown in SetTimer, during which adSlider drains from maxValue
    /// to 0.
    /// </summary>
    [SerializeField] private float sliderTime = 10.0f;
    [Header("Rematch")] 
    [SerializeField] private Slider adSlider;
    [SerializeField] private Button rematchButton;
    
    [Header("Variables to change button state")]
    [SerializeField] private Sprite adSprite;
    [SerializeField] private Sprite coinsSprite;
    [SerializeField] private GameObject adText;
    [SerializeField] private GameObject coinsText;

    [Header("Share")] 
    [SerializeField] private GameObject sharePanel;
    [SerializeField] private Image playerImg;
    [SerializeField] private TextMeshProUGUI scoreTxt;
    [SerializeField] private Image sharePreviewImg;
    [SerializeField] private Button shareButton;
    [SerializeField] private TextMeshProUGUI teamTxt;
    private Sprite sharePreviewSprite;

    [Space] 
    [SerializeField] private Button homeButton;
    [SerializeField] private Button startNewButton;
    [SerializeField] private TextMeshProUGUI resultText;
    [SerializeField] private TextMeshProUGUI bestText;
    
    [Space] 
    [SerializeField] private ZMManager zmManager;

    /// <summary>
    /// Set true once the rematch offer is over: the countdown ends, Home is pressed, or both
    /// rematch kinds have been used.
    /// </summary>
    private bool eventSent;

    /// <summary>
    /// Last square capture of the screen. TakeSS destroys and replaces it, and TakeSSAndShare
    /// reuses it when present.
    /// </summary>
    private Texture2D screenshot;

    private void OnEnable()
    {
        UserConfig.OnSoftCurrencyAmountChanged += SetSoftCurrency;

        startNewButton.onClick.AddListener(StartNew);
        homeButton.onClick.AddListener(Home);
        shareButton.onClick.AddListener(ShareScreenshotWithText);
    }
    
    private void OnDisable()
    {
        UserConfig.OnSoftCurrencyAmountChanged -= SetSoftCurrency;
        
        startNewButton.onClick.RemoveAllListeners();
        homeButton.onClick.RemoveAllListeners();
        shareButton.onClick.RemoveAllListeners();
        // The rematch listener is only added in SwitchRestartButtonState, so it is removed here
        // but not added in OnEnable.
        rematchButton.onClick.RemoveAllListeners();
    }

    private void Start()
    {
        SetSoftCurrency();
    }

    public void OpenEndMatch()
    {
        endMatchPanel.SetActive(true);
        // The shown result is currentWaveIndex minus one, so index 6 shows 5. The same offset is
        // used for the best check, the reward guard and the share score.
        resultText.text = (zmManager.currentWaveIndex-1).ToString();

        ManageBest();
        
        if (zmManager.currentWaveIndex-1 > 0)
        {
            // The reward uses the index without the minus one. Index 6 gives 30 coins, and index 1
            // (result 0) gives nothing.
            ScoreGoalDT(zmManager.currentWaveIndex * 5);
        }

        StartCoroutine(TakeSS());
        
        // The ad rematch is offered first, the coin rematch after an ad was watched, and once both
        // flags are set the panel is hidden.
        if (!zmManager.neIsAdWatched)
        {
            SwitchRestartButtonState(0);
        }
        else if (!zmManager.neAreCoinsSpend)
        {
            SwitchRestartButtonState(1);
        }
        else
        {
            rematchPanel.SetActive(false);
            eventSent = true;
        }

        // The countdown starts even when the rematch panel was just hidden.
        SetTimer();
    }

    private void ManageBest()
    {
        // Only a strictly greater result replaces lastWave, so a tie shows the plain "Best" label.
        if (zmManager.currentWaveIndex-1 > MainRoot.Instance.userConfig.lastWave)
        {
            bestText.text = Lean.Localization.LeanLocalization.GetTranslationText("New Best") + " " + (zmManager.currentWaveIndex-1);
            MainRoot.Instance.userConfig.lastWave = zmManager.currentWaveIndex-1;
        }
        else
        {
            bestText.text = Lean.Localization.LeanLocalization.GetTranslationText("Best") + " " + MainRoot.Instance.userConfig.lastWave;
        }
    }

    private void SetTimer()
    {
        // Refills the slider so each call restarts the countdown from full.
        adSlider.value = adSlider.maxValue;

        adSlider.DOValue(0.0f, sliderTime)
            .SetUpdate(true)
            .SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                rematchPanel.SetActive(false);
                
                if (!eventSent)
                {
                    eventSent = true;
                }
            });
    }

    /// <summary>
    /// State 0 sets ad mode and state 1 sets coin mode. Every call hides the home and start-new
    /// buttons for 5 real seconds. If no rewarded video is ready, it falls back to coin mode unless
    /// ads_removed is 1 or ads_rate is 0; in that case the button keeps its previous sprite and
    /// listener.
    /// </summary>
    private void SwitchRestartButtonState(int state)
    {
        StartCoroutine(DeactAndActButtons());
        
        if (state == 0)
        {
            if (!ServiceIronSource.Instance.CheckRewardBasedVideo())
            {
                if (PlayerPrefs.GetInt("ads_removed", 0) != 1 && PlayerPrefs.GetInt("ads_rate", 1) != 0)
                {
                    SwitchRestartButtonState(1);
                }
                
                return;
            }
            
            //set sprite to ad
            rematchButton.image.sprite = adSprite;
            // Clearing before adding keeps repeated mode switches from stacking handlers.
            rematchButton.onClick.RemoveAllListeners();
            rematchButton.onClick.AddListener(RematchForAd);
            adText.SetActive(true);
            coinsText.SetActive(false);
        }
        else if (state == 1)
        {
            //set sprite to coin
            rematchButton.image.sprite = coinsSprite;
            rematchButton.onClick.RemoveAllListeners();
            rematchButton.onClick.AddListener(RematchForCoins);
            adText.SetActive(false);
            coinsText.SetActive(true);
        }
    }

    private IEnumerator DeactAndActButtons()
    {
        homeButton.gameObject.SetActive(false);
        startNewButton.gameObject.SetActive(false);
        yield return new WaitForSecondsRealtime(5.0f);
        homeButton.gameObject.SetActive(true);
        startNewButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears both rematch flags so the next end screen offers the ad rematch again. DOKill stops a
    /// running countdown so its OnComplete cannot hide the rematch panel later. The slider and
    /// panel are then reset for the next OpenEndMatch.
    /// </summary>
    private void StartNew()
    {
        zmManager.neIsAdWatched = false;
        zmManager.neAreCoinsSpend = false;
        zmManager.Restart();
        endMatchPanel.SetActive(false);
        adSlider.DOKill();
        adSlider.value = adSlider.maxValue;
        rematchPanel.SetActive(true);
    }
    
    private void Home()
    {
        Time.timeScale = 1.0f;
        Preloader.Instance.LoadNewScene("Menu", 3);
        
        if (!eventSent)
        {
            eventSent = true;
        }
        
        // An interstitial is requested only when the remote ads rate is above 1.
        if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
            ServiceIronSource.Instance.CallShowInterstitial();
    }

    private IEnumerator DeactAndActRestart()
    {
        // Disabling the component blocks clicks for one real second while the button stays
        // visible.
        startNewButton.enabled = false;
        yield return new WaitForSecondsRealtime(1.0f);
        startNewButton.enabled = true;
    }

    private void RematchForAd()
    {
        StartCoroutine(DeactAndActRestart());
        
        // Show ad
        if (!ServiceIronSource.Instance.CallShowRewardedVideo(WatchAdCallback))
        {
            popUp.Open(Lean.Localization.LeanLocalization.GetTranslationText("No Adds"),
                () =>
                { 
                    rematchPanel.SetActive(true);
                    SetTimer();
                    SwitchRestartButtonState(1);
                });
        }
    }

    /// <summary>
    /// Only a successful view restarts the match. On failure the end screen stays as it is.
    /// </summary>
    private void WatchAdCallback(bool success)
    {
        if (success)
        {
            zmManager.neIsAdWatched = true;
            // The ad path passes false here, while the coin path passes true.
            zmManager.RestartAfterAds(false);
            endMatchPanel.SetActive(false);
            rematchPanel.SetActive(true);

            adSlider.DOKill();
            adSlider.value = adSlider.maxValue;
        }
    }

    private void RematchForCoins()
    {
        // The rematch costs 200, so a balance of 250 becomes 50. Both flags are set, so the next
        // OpenEndMatch takes the branch that hides the rematch panel.
        if (MainRoot.Instance.userConfig.softCurrency >= 200 )
        {
            MainRoot.Instance.userConfig.softCurrency -= 200;
            zmManager.neIsAdWatched = true;
            zmManager.neAreCoinsSpend = true;
            zmManager.RestartAfterAds(true);
            endMatchPanel.SetActive(false);
            
            adSlider.DOKill();
            adSlider.value = adSlider.maxValue;
        }
        else
        {
            popUp.Open(Lean.Localization.LeanLocalization.GetTranslationText("NoMoney"), null);
            // On too few coins the panel is hidden, and this class offers no other way to retry.
            rematchPanel.SetActive(false);
        }
    }

    /// <summary>
    /// The label starts at 0.3 scale and fades in over 0.17s. It then grows to 1.2 and settles to
    /// 1.0 over 0.25s each, and waits 0.5s. Only then, about one second in, are the coins added and
    /// the label hidden.
    /// </summary>
    private void ScoreGoalDT(int coins)
    {
        goalCoinText.text = "+ " + coins + " <sprite name=Coin>";
        goalCoinText.gameObject.SetActive(true);

        goalCoinText.transform.localScale = Vector3.one * 0.3f;
        goalCoinText.alpha = 0.0f;
        goalCoinText.DOFade(1.0f, 0.17f).SetUpdate(true);

        Sequence mySequence = DOTween.Sequence().SetUpdate(true);
        mySequence.Append(goalCoinText.transform.DOScale(1.2f, 0.25f).SetEase(Ease.OutBack));
        mySequence.Append(goalCoinText.transform.DOScale(1.0f, 0.25f).SetEase(Ease.InBack));
        mySequence.AppendInterval(0.5f);
        mySequence.AppendCallback(() =>
        {
            MainRoot.Instance.userConfig.softCurrency += coins;
            goalCoinText.gameObject.SetActive(false);
        });
    }

    private void SetSoftCurrency()
    {
        softCurrency.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }

    private void PrepareScreenshot()
    {
        // Looks for a preview sprite named after the team id in the regular previews, then in the
        // crazy-team previews; if neither matches, the image gets null.
        Sprite newSprite = ServiceSprites.Instance.GetTeamColoredPreviews().Find(q => q.name == MainRoot.Instance.userConfig.zPlayerTeamId);
        if (newSprite == null)
        {
            newSprite = ServiceSprites.Instance.GetCrazyTeamColoredPreviews().Find(q => q.name == MainRoot.Instance.userConfig.zPlayerTeamId);
        }
        playerImg.sprite = newSprite;
        scoreTxt.text = (zmManager.currentWaveIndex-1).ToString();
        
        Team team = ServiceXML.Instance.teams.Find(t => t.id == MainRoot.Instance.userConfig.zPlayerTeamId);
        CrazyTeam crazyTeam = ServiceXML.Instance.crazyTeams.Find(t => t.id == MainRoot.Instance.userConfig.zPlayerTeamId);

        // An id not found among regular teams is looked up in the crazy-team list instead.
        if (team == null)
        {
            teamTxt.text = crazyTeam.name.ToUpper();
        }
        else
        {
            teamTxt.text = team.name.ToUpper();
        }
    }

    /// <summary>
    /// Also bound to shareButton. The labels are refreshed, but TakeSSAndShare reuses an earlier
    /// capture when one exists.
    /// </summary>
    public void ShareScreenshotWithText()
    {
        PrepareScreenshot();
        
        StartCoroutine(TakeSSAndShare());
        
        ServiceFirebaseAnalytics.Instance.LogShareScore();
        ServiceGameAnalytics.Instance.LogShareScore();
        Crashlytics.Log("shared_score");
    }
    
    IEnumerator TakeSS()
    {
        // The share panel is filled and shown before waiting, so it is drawn into the frame that
        // ReadPixels reads at end of frame.
        PrepareScreenshot();

        sharePanel.SetActive(true);

        yield return new WaitForEndOfFrame();

        // Frees the previous sprite and texture before they are replaced.
        Destroy(sharePreviewSprite);
        Destroy(screenshot);
        screenshot = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, false);
        // Reads a Screen.width square centred vertically. On a 1080x1920 screen the rows read
        // start at 420 and end at 1500.
        screenshot.ReadPixels(new Rect(0, Screen.height / 2 - Screen.width / 2, Screen.width, Screen.width), 0, 0);
        screenshot.Apply();

        // The sprite covers the whole square, with a centre pivot and 100 pixels per unit.
        sharePreviewSprite = Sprite.Create(screenshot, new Rect(0, 0, screenshot.width, screenshot.width), new Vector2(.5f, .5f), 100);
        sharePreviewImg.sprite = sharePreviewSprite;

        // After the capture the panel shrinks to 0.29 and rises 120 units over 0.5s. It is then
        // hidden, and its position and scale are reset for the next capture.
        sharePanel.transform.DOScale(.29f, 0.5f).SetUpdate(true).SetEase(Ease.OutBack);
        sharePanel.transform.DOLocalMoveY(120.0f, 0.5f).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(() =>
        {
            sharePanel.SetActive(false);
            sharePanel.transform.localPosition = Vector3.zero;
            sharePanel.transform.localScale = Vector3.one;
        });
    }

    IEnumerator TakeSSAndShare()
    {
        yield return new WaitForEndOfFrame();

        // Captures only when no screenshot exists yet.
        if (screenshot == null)
        {
            screenshot = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, Screen.height / 2 - Screen.width / 2, Screen.width, Screen.width), 0, 0);
            screenshot.Apply();
        }
        
        // Uses a fixed file name in the temporary cache, overwritten on each share.
        string filePath = System.IO.Path.Combine(Application.temporaryCachePath, "shared img.png");
        System.IO.File.WriteAllBytes(filePath, screenshot.EncodeToPNG());

        new NativeShare()
            .AddFile(filePath)
            .SetSubject("Scroll Soccer")
            .SetText(Lean.Localization.LeanLocalization.GetTranslationText("ShareDefault"))
            .Share();
    }
    
}
