/*
 * Drives the settings popup. It opens when the started signal fires, then refreshes its
 * social-login buttons, sound and music toggles and version label, and pauses the main camera's
 * corridor scrolling while it is shown. Closing only sets the out-animation trigger and turns
 * scrolling back on; the modal itself closes when the out-animation-finished signal arrives. Mute
 * state is kept in both the sound manager and PlayerPrefs keys, and the connect buttons are
 * re-checked whenever the app regains focus or resumes. Button handlers open other modal popups,
 * call the social and billing services, or dispatch signals that other code handles.
 */
using System.Collections;
using System.Linq;
using App.Model.DeltaDNA;
using TabTale;
using strange.extensions.command.api;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.injector.impl;
using TabTale.Services;
using FullSerializer;

public class ModalPopupSettings : BaseModalView, IBackButtonListener
{
    /// <summary>
    /// The sprite and UI references below are assigned in the Unity inspector; the code swaps
    /// sprites on these images rather than creating any.
    /// </summary>
    public Sprite musicOn;
    public Sprite musicOff;
    public Sprite soundOn;
    public Sprite soundOff;
    public Sprite normalBlueButton, darkBlueButton;
    public Sprite googleIcon;
    public Sprite iosIcon;
    public Image musicButtonIcon;
    public Image soundButtonIcon;
    public Image musicButtonBg;
    public Image soundButtonBg;
    public Button fbButton;
    public GameObject fbCheckmark;
    public Image FacebookImage;
    /// <summary>
    /// The Facebook and Game Center backgrounds each have a normal and a selected sprite; the
    /// selected one means that service is logged in.
    /// </summary>
    public Sprite FacebookImageBackground;
    public Sprite FacebookImageBackgroundSelected;
    public GameObject GooglePlayButton;
    public Image gameCentarIcon;
    public Image GameCenterBackgroundImage;
    public Sprite gameCentarBackgroundSelected;
    public Sprite gameCentarBackground;
    public GameObject GooglePlayCheck;
    public GameObject RestorePurchasesButton;
    public GameObject googlePlayPanel;
    public GameObject appleGameCentarNotificationPanel;
    public Text connectLabel;
    public Text versionLabel;
    /// <summary>
    /// Set lazily in OnSettingsPopupModalStarted. CloseSetting uses it, so it relies on the popup
    /// having been opened through that signal first.
    /// </summary>
    Animator animator;
    private bool _purcheseRestored;
    /// <summary>
    /// Looked up again by tag each time the popup opens or closes, not kept between uses.
    /// </summary>
    private Camera _mainCamera;

    [Inject]
    public SettingsPopupAnimationInFinished settingsPopupAnimationInFinished { get; set; }
    [Inject]
    public SettingsPopupAnimationOutFinished settingsPopupAnimationOutFinished { get; set; }
    [Inject]
    public SettingsPopupModalStarted settingsPopupModalStarted { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public NetworkCheck networkCheck { get; set; }
    [Inject]
    public ItemServices itemServices { get; set; }
    [Inject]
    public GeneralServices generalServices { get; set; }
    [Inject]
    public IModalityManager modalityManager { get; set; }
    [Inject]
    public PromptModalStarted promptModalStarted { get; set; }
    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }
    [Inject]
    public ModalCreditsAnimationIN modalCreditsAnimationIN { get; set; }
    [Inject]
    public RequestAppShelfSignal requestAppShelfSignal { get; set; }
    [Inject]
    public DailyRewardModalStarted dailyRewardModalStarted { get; set; }
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }
    [Inject]
    public RestorePurchaseClicked restorePurchaseClicked { get; set; }
    [Inject]
    public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }
    [Inject]
    public ModelSyncService modelSyncService { get; set; }
    [Inject]
    public ModelSyncStartSignal startModelSyncSignal { get; set; }
    [Inject]
    public ISocialService socialService { get; set; }
    [Inject]
    public ISocialNetworkService socialNetworkService { get; set; }
    [Inject]
    public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal { get; set; }
    [Inject]
    public IBillingService billingService { get; set; }
    [Inject]
    public MapStateModel mapStateModel { get; set; }
    [Inject]
    public SocialSync socialSync { get; set; }

    protected override void Awake()
    {
        base.Awake();

        // The started listener is registered here, before the listeners added in Start. On Android
        // the restore button is hidden for the popup's whole life.
        settingsPopupModalStarted.AddListener(OnSettingsPopupModalStarted);
        if (Application.platform == RuntimePlatform.Android)
        {
            RestorePurchasesButton.SetActive(false);
        }
    }

    protected override void Start()
    {
        base.Start();

        // Sets the button states once on start; opening, focus and resume run the same check
        // again.
        CheckButtonsAndLabelsStatus();

        socialLoginCompletedSignal.AddListener(OnSocialLoginCompletedSignal);
        settingsPopupAnimationInFinished.AddListener(OnSettingsPopupAnimationInFinished);
        settingsPopupAnimationOutFinished.AddListener(OnSettingsPopupAnimationOutFinished);

        modelSyncCompletedSignal.AddListener(ReLoadGameAfterSync);
        startModelSyncSignal.AddListener(OnStartModelSyncSignal);

        billingService.purchasesRestoredSignal.AddListener(OnPurchasesRestoredSignal);
    }

    /// <summary>
    /// Sets the Facebook and Google controls from three inputs: the isSocialNetworkAllowed
    /// PlayerPrefs flag, internet reachability and each service's login state. GetInt returns 0 for
    /// a missing key, so until the flag is saved as non-zero both buttons stay disabled and the
    /// not-allowed label shows.
    /// </summary>
    void CheckButtonsAndLabelsStatus()
    {
        if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
        {
            fbButton.interactable = false;
            FacebookImage.sprite = FacebookImageBackground;
            GooglePlayButton.GetComponent<Button>().interactable = false;
            connectLabel.text = "You are not allowed to connect.";
        }
        else
        {
            // Offline, even a logged-in Facebook user gets no checkmark, because the offline
            // branch hides it without checking the login state.
            if (networkCheck.HasInternetConnection())
            {
                if (generalServices.FacebookIsLogged())
                {
                    fbButton.interactable = false;
                    FacebookImage.sprite = FacebookImageBackgroundSelected;
                    fbCheckmark.SetActive(true);
                }
                else
                {
                    fbButton.interactable = true;
                    fbCheckmark.SetActive(false);
                    FacebookImage.sprite = FacebookImageBackground;
                }
            }
            else
            {
                fbButton.interactable = false;
                FacebookImage.sprite = FacebookImageBackground;
                fbCheckmark.SetActive(false);
            }

            gameCentarIcon.sprite = googleIcon;
            // Both online branches call ShowGooglePanel, which shows the panel only when
            // authenticated, so it is shown in the first branch and hidden in the second.
            if (networkCheck.HasInternetConnection())
            {
                if (socialService.IsAuthenticated)
                {
                    GooglePlayCheck.SetActive(true);
                    GameCenterBackgroundImage.sprite = gameCentarBackgroundSelected;
                    GooglePlayButton.GetComponent<Button>().interactable = false;
                    ShowGooglePanel();
                }
                else
                {
                    GooglePlayCheck.SetActive(false);
                    GooglePlayButton.GetComponent<Button>().interactable = true;
                    GameCenterBackgroundImage.sprite = gameCentarBackground;
                    ShowGooglePanel();
                }
            }
            else
            {
                // Offline, only interactability changes; the check, background and panel keep
                // whatever they showed last.
                GooglePlayButton.GetComponent<Button>().interactable = false;
            }
        }
    }

    protected override void OnDestroy()
    {
        // Every AddListener in Awake and Start, and the authenticate handler a sign-in tap adds, has
        // a matching removal below, so a destroyed popup gets no callbacks.
        base.OnDestroy();

        settingsPopupAnimationInFinished.RemoveListener(OnSettingsPopupAnimationInFinished);
        settingsPopupAnimationOutFinished.RemoveListener(OnSettingsPopupAnimationOutFinished);
        settingsPopupModalStarted.RemoveListener(OnSettingsPopupModalStarted);

        socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompletedSignal);

        modelSyncCompletedSignal.RemoveListener(ReLoadGameAfterSync);
        startModelSyncSignal.RemoveListener(OnStartModelSyncSignal);

        billingService.purchasesRestoredSignal.RemoveListener(OnPurchasesRestoredSignal);
        socialService.onAuthenticateEvent -= OnSocialLoginCompleted;
    }

    public void onPolicyButtonClick()
    {
        Application.OpenURL("https://www.games-studio.example/privacy_policy_none_multiview.html");
    }

    public void OnCreditsButtonCliced()
    {
        // Adds the credits panel as a masked modal, then dispatches the signal that starts its
        // in-animation.
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/CreditsPanel", IModalMaskType.Masked), true, true);
        modalCreditsAnimationIN.Dispatch();
    }

    /// <summary>
    /// Button: close settings panel
    /// </summary>
    public void OnClickHandlerClose()
    {
        CloseSetting();
    }

    /// <summary>
    /// Button: connect to FB
    /// If no Internet, the button is disabled
    /// If yes the internet, appear the popup FB login
    /// </summary>
    public void OnClickHandlerFb()
    {
        // The tap sound plays even when the tap ends up only disabling the button.
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

        if (networkCheck.HasInternetConnection())
        {
            if (!generalServices.FacebookIsLogged())
            {
                // Without the FbConnect inventory item the prompt popup opens and the interaction
                // goes to analytics. With the item, the social network service logs in directly.
                if (!inventoryStateModel.HasItem("FbConnect"))
                {
                    modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked), true, true);
                    promptModalStarted.Dispatch(true, false);

                    analytics.UIInteractionEvent("Connect to Facebook", "Settings");
                }
                else
                {
                    socialNetworkService.Login(); //Only for Facebook
                }
            }
            else
            {
                // Already logged in, so the button is only kept disabled.
                fbButton.interactable = false;
            }
        }
        else
        {
            fbButton.interactable = false;
            fbCheckmark.SetActive(false);
        }
    }

    public void OnClickHandlerGooglePlay()
    {
        // Offline taps change nothing, not even the button state.
        if (networkCheck.HasInternetConnection())
        {
            if (socialService.IsAuthenticated)
            {
                GooglePlayCheck.SetActive(true);
                GameCenterBackgroundImage.sprite = gameCentarBackgroundSelected;
                ShowGooglePanel();
                GooglePlayButton.GetComponent<Button>().interactable = false;
            }
            else
            {
                // Subscribes before calling Authenticate so the result reaches
                // OnSocialLoginCompleted, which unsubscribes itself afterwards.
                socialService.onAuthenticateEvent += OnSocialLoginCompleted;
                socialService.Authenticate();
            }
        }
    }

    public void OnClickHandlerLeaderboard()
    {
        socialService.ShowLeaderboard();
    }

    public void OnClickHandlerAchievement()
    {
        socialService.ShowAchievements();
    }

    public void OnClickReplayButton()
    {
        PlayVideoAgain();
    }

    public void OnClickHandlerDailyReward()
    {
        // The daily reward popup is unmasked, unlike the credits panel.
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/DailyRewardPopUp", IModalMaskType.NonMasked), true, true);
        dailyRewardModalStarted.Dispatch();
    }

    public void OnClickHandlerRestorePurchase()
    {
        Debug.Log("RESTORE PURCHASES OnClickHandlerRestorePurchase");
        Debug.Log("<<<++ ModalPopupSettings OnClickHandlerRestorePurchase");
        // The restore is carried out by whatever listens to this signal; the outcome arrives
        // through billingService.purchasesRestoredSignal at OnPurchasesRestoredSignal.
        restorePurchaseClicked.Dispatch();
    }

    /// <summary>
    /// Close the Settings panel
    /// It does the animation first and in the EndAnimator event closes
    /// </summary>
    void CloseSetting()
    {
        // Camera.allCameras lists only enabled cameras, and the first one tagged MainCamera is
        // used. If it has a CorridorController, that controller is re-enabled, undoing the disable
        // done on open.
        _mainCamera = Camera.allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera");
        if (_mainCamera != null)
        {
            var scrollCameraController = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (scrollCameraController != null)
            {
                _mainCamera.enabled = true;
                scrollCameraController.enabled = true;
            }
        }
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
        // Only starts the out animation; OnSettingsPopupAnimationOutFinished closes the modal when
        // the matching signal fires.
        animator.SetTrigger("AnimationOut");
    }


    void ShowGooglePanel()
    {
        // Visibility follows authentication directly, so this call both shows and hides the panel.
        googlePlayPanel.SetActive(socialService.IsAuthenticated);
    }



    void AskForSync()
    {
        // Builds a user-initiated Play Services connect request from the social network service's
        // current profile fields and passes it to socialSync.
        SocialConnectData socialConnectData = new SocialConnectData();
        socialConnectData.network = SocialNetwork.PlayServices;
        socialConnectData.email = socialNetworkService.Email;
        socialConnectData.photoUrl = socialNetworkService.PhotoUrl;
        socialConnectData.userName = socialNetworkService.UserName;
        socialConnectData.userId = socialNetworkService.UserId;
        socialConnectData.userToken = socialNetworkService.UserToken;
        socialConnectData.initiatedByUser = true;
        socialSync.ConnectToNetwork(socialConnectData);
    }

    void OnStartModelSyncSignal()
    {
        // When a model sync starts, the popup closes the same way the close button closes it.
        CloseSetting();
    }

    void ReLoadGameAfterSync()
    {
    }

    void OnSettingsPopupModalStarted()
    {
        if (animator == null)
        {
            animator = gameObject.GetComponent<Animator>();
        }

        // On each opening the in animation replays, the connect buttons are re-checked, and then
        // the saved mute flags are applied again.
        animator.SetTrigger("AnimationIn");
        CheckButtonsAndLabelsStatus();

        // The button visuals are read from the sound manager before the saved flags below are
        // applied to it.
        UpdateSoundButtonVisual();
        UpdateMusicButtonVisual();
        // A flag that was never saved reads as 0, so the layer is unmuted by default; 1 means
        // muted, the same encoding the toggles write.
        if (PlayerPrefs.GetInt("soundMute/Main") == 1)
        {
            soundManager.MuteSoundLayer(SoundLayer.Main);
        }
        else
        {
            soundManager.UnMuteSoundLayer(SoundLayer.Main);
        }

        if (PlayerPrefs.GetInt("soundMute/Music") == 1)
        {
            soundManager.MuteSoundLayer(SoundLayer.Music);
        }
        else
        {
            soundManager.UnMuteSoundLayer(SoundLayer.Music);
        }
        // Shows the application version with a leading "v".
        versionLabel.text = "v" + Application.version;
        analytics.OptionsEnteredEvent("Enter", "Settings");

        // Only the corridor controller is disabled here and the camera stays on; CloseSetting
        // turns the controller back on.
        _mainCamera = Camera.allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera");
        if (_mainCamera != null)
        {
            var scrollCameraController = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (scrollCameraController != null)
            {
                scrollCameraController.enabled = false;
            }
        }
    }

    void OnSettingsPopupAnimationInFinished()
    {
    }

    void OnSettingsPopupAnimationOutFinished()
    {
        // This is where the modal actually closes, once the out animation started in CloseSetting
        // has finished and its signal has fired.
        gameObject.GetComponent<AppModalView>().Close();
    }

    void OnApplicationFocus(bool focusStatus)
    {
        // Re-checks the buttons on regaining focus, since login or connectivity can change while
        // the app is in the background.
        if (focusStatus)
        {
        CheckButtonsAndLabelsStatus();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Recheck connection when the app resumes
        if (!pauseStatus)
        {
            CheckButtonsAndLabelsStatus();
        }
    }

    public void OnSocialLoginCompleted(bool success)
    {
        // Handles the result of the Authenticate call made in OnClickHandlerGooglePlay. Success
        // matches the already-authenticated branch there. Failure re-enables the button for
        // another try, and the panel is left as it was.
        if (success)
        {
            GooglePlayCheck.SetActive(true);

            GameCenterBackgroundImage.sprite = gameCentarBackgroundSelected;
            GooglePlayButton.GetComponent<Button>().interactable = false;
            ShowGooglePanel();
        }
        else
        {
            GooglePlayCheck.SetActive(false);

            GameCenterBackgroundImage.sprite = gameCentarBackground;
            GooglePlayButton.GetComponent<Button>().interactable = true;
        }

        // Unsubscribes after either result, so each later tap registers the handler again before
        // authenticating.
        socialService.onAuthenticateEvent -= OnSocialLoginCompleted;
    }

    public void OnSoundToggleButton()
    {
        // Flips the Main layer based on the sound manager's current state, not the saved flag. It
        // writes 1 for muted or 0 for unmuted and saves right away so the choice lasts across
        // restarts. The Cars and Birds controller singletons are started or stopped along with the
        // layer.
        if (soundManager.IsLayerMuted(SoundLayer.Main))
        {
            PlayerPrefs.SetInt("soundMute/Main", 0);
            soundManager.UnMuteSoundLayer(SoundLayer.Main);
            CarsController.Instance.PlaySound();
            BirdsController.Instance.PlaySound();
        }
        else
        {
            PlayerPrefs.SetInt("soundMute/Main", 1);
            soundManager.MuteSoundLayer(SoundLayer.Main);
            CarsController.Instance.StopSound();
            BirdsController.Instance.StopSound();
        }

        PlayerPrefs.Save();

        UpdateSoundButtonVisual();
    }

    public void OnMusicToggleButton()
    {
        // Same pattern as the sound toggle, for the Music layer, without the ambient controllers.
        if (soundManager.IsLayerMuted(SoundLayer.Music))
        {
            PlayerPrefs.SetInt("soundMute/Music", 0);
            soundManager.UnMuteSoundLayer(SoundLayer.Music);
        }
        else
        {
            PlayerPrefs.SetInt("soundMute/Music", 1);
            soundManager.MuteSoundLayer(SoundLayer.Music);
        }

        PlayerPrefs.Save();

        UpdateMusicButtonVisual();
    }

    public void UpdateSoundButtonVisual()
    {
        // Muted shows the dark background with the off icon; unmuted shows the normal background
        // with the on icon.
        if (soundManager.IsLayerMuted(SoundLayer.Main))
        {
            soundButtonBg.sprite = darkBlueButton;
            soundButtonIcon.sprite = soundOff;
        }
        else
        {
            soundButtonBg.sprite = normalBlueButton;
            soundButtonIcon.sprite = soundOn;
        }
    }

    public void UpdateMusicButtonVisual()
    {
        if (soundManager.IsLayerMuted(SoundLayer.Music))
        {
            musicButtonBg.sprite = darkBlueButton;
            musicButtonIcon.sprite = musicOff;
        }
        else
        {
            musicButtonBg.sprite = normalBlueButton;
            musicButtonIcon.sprite = musicOn;
        }
    }

    /// <summary>
    /// Replay the video
    /// </summary>
    void PlayVideoAgain()
    {
        // Plays the intro movie full screen on black with its controls hidden.
        Handheld.PlayFullScreenMovie("IntroVideo/storyboardgarfild.mp4", Color.black, FullScreenMovieControlMode.Hidden);
    }

    // Facebook

    void OnSocialLoginCompletedSignal(bool status, string msg)
    {
        Debug.Log("OnSocialCompleteSignal");
        // Listens until the first successful login and then removes itself. A failed login changes
        // nothing and leaves the listener in place. Button interactability is not changed here.
        if(status)
        {
            fbCheckmark.SetActive(true);
            FacebookImage.sprite = FacebookImageBackgroundSelected;
            socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompletedSignal);
        }
    }

    void OnPurchasesRestoredSignal(bool done)
    {
        // The done flag is not read. If character selection is unlocked on the HUD or has a
        // soft-currency item to buy, its first-open tutorial is marked as already shown. The shop
        // and its powerup-upgrade tutorial get the same treatment, and the corridor doors are
        // refreshed last.
        if (mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.CHARACTER_SELECTION.ToString()) ||
        itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.CHARACTER_SELECTION, Currency.SOFT))
        {
            if (!mapStateModel.IsTutorialFirstOpenCharacterSelectionShown())
            {
                mapStateModel.SetTutorialFirstOpenCharacterSelectionShown(); //ONCE PER GAME
            }
        }

        if (mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.SHOP.ToString()) ||
            itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.SHOP, Currency.SOFT))
        {
            if (!mapStateModel.IsTutorialFirstPowerupUpgradeShown())
            {
                mapStateModel.SetTutorialFirstPowerupUpgradeShown(); //ONCE PER GAME
            }
        }

        generalServices.RefreshCorridorDoors();
    }

    IEnumerator DisableRestorePurchaseButtonAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
    }

    public void SubscribeToBackButtonEvent()
    {
    }

    public void UnSubscribeFromBackButtonEvent()
    {
    }

    public bool HandleBackButtonPress()
    {
        // The back button closes the popup with the same animation as the close button and returns
        // true to report the press as handled.
        CloseSetting();
        return true;
    }
}
