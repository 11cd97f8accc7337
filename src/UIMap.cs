/*
 * Runs the map screen's heads-up layer. It opens popups through the modality manager, hides or
 * shows the UIRoot overlay as popups and other screens come and go, and switches HUD buttons and
 * their call-to-action marks from the unlock state in MapStateModel. Awake and Start attach
 * handlers to injected signals, and OnDestroy detaches them, except StartScenesSequenceLoading,
 * which follows OnEnable and OnDisable. Each tracked popup handle sits in _allAppModaleHandle
 * while open, and its open and close events add and remove its view in
 * LevelLoader.Loader.ActiveModals. On Android, Start also begins a purchase restore that runs
 * until a completed restore is recorded in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using TabTale;
using strange.extensions.mediation.impl;
using System;
using UnityEngine.UI;
using TabTale.Plugins.Ilrd;
using AssemblyCSharp;
using System.Linq;

/// <summary>
/// The static Map field refers to the most recently awakened instance. The injected signals below
/// carry events both into and out of this view.
/// </summary>
public class UIMap : GameView
{
    /// <summary>
    /// Value names are turned into strings with ToString and used as keys for MapStateModel unlock
    /// checks, so renaming a value changes which stored unlock it matches.
    /// </summary>
    public enum UIMapButtons
    {
        SHOP,
        CHARACTER_SELECTION,
        YEARBOOK,
        ENERGY,
        EVENT,
        MESSAGE,
        DAILY_VIDEO,
        HOME_GO_TO_CORRIDOR
    }
    [Inject]
    public ObjectPool ObjectPool { get; set; }
    [Inject]
    public SoundManager SoundManager { get; set; }
    [Inject]
    public IGUIManager GuiManager { get; set; }
    [Inject]
    public NetworkCheck networkCheck { get; set; }
    [Inject]
    public MapStateModel MapStateModel { get; set; }
	[Inject]
	public IBillingService billingService { get; set; }
	[Inject]
	public QuitAppModalOpen quitAppModalOpen { get; set; }
    [Inject]
    public IModalityManager modalityManager { get; set; }
    [Inject]
    public ShopModalStarted ShopModalStarted { get; set; }
    [Inject]
    public QuitAppModalStarted quitAppModalStarted { get; set; }
    [Inject]
    public EnergySystemService EnergySystemService { get; set; }
    [Inject]
    public ModalYearBookStarted ModalYearBookStarted { get; set; }
    [Inject]
    public FinishTutorialMapStep FinishTutorialMapStep { get; set; }
    [Inject]
    public RestorePurchaseClicked restorePurchaseClicked { get; set; }
    [Inject]
    public SettingsPopupModalStarted SettingsPopupModalStarted { get; set; }
    [Inject]
    public MessagesPopupModalStarted MessagesPopupModalStarted { get; set; }
    [Inject]
    public StartScenesSequenceLoading StartScenesSequenceLoading { get; set; }
    [Inject]
    public UnlockDoorModalPopupStarted UnlockDoorModalPopupStarted { get; set; }
    [Inject]
    public RestoringPurchasesCloseModal restoringPurchasesCloseModal { get; set; }
    [Inject]
    public LeftCorridorArrowButtonClick LeftCorridorArrowButtonClick { get; set; }
    [Inject]
    public RightCorridorArrowButtonClick RightCorridorArrowButtonClick { get; set; }
    [Inject]
    public CharacterSelectionModalStarted CharacterSelectionModalStarted { get; set; }
    [Inject]
    public LeftCorridorArrowButtonChanged LeftCorridorArrowButtonChanged { get; set; }
    [Inject]
    public RightCorridorArrowButtonChanged RightCorridorArrowButtonChanged { get; set; }
    [Inject]
    public UnlockDoorModalPopupAnimOutFinished UnlockDoorModalPopupAnimOutFinished { get; set; }
    [Inject]
    public CheckNextDoorTutorialInCorridorStart CheckNextDoorTutorialInCorridorStart { get; set; }
    [Inject]
    public LastAdditiveSceneLoaded LastAdditiveSceneLoaded { get; set; }
    [Inject]
    public TutorialClickOnFirstDoorInCorridorStart TutorialClickOnFirstDoorInCorridorStart { get; set; }
    [Inject]
    public ProgressStateModel progressStateModel { get; set; }

    [Inject]
    public ShopClosedSignal ShopClosedSignal { get; set; }
    [Inject]
    public CharacterSelectionClosedSignal CharacterSelectionClosedSignal { get; set; }

    [Inject]
    public SettingsPopupAnimationOutFinished settingsPopupAnimationOutFinished { get; set; }
    [Inject]
    public SettingsPopupModalStarted settingsPopupModalStarted { get; set; }

    [Inject]
    public ItemServices itemServices { get; set; }
    [Inject]
    public CurrencyStateChanged currencyStateChanged { get; set; } 

    /// <summary>
    /// Most handlers hide or show this whole overlay. SetVisibilityForUIExceptTutorial switches its
    /// direct children instead.
    /// </summary>
    public GameObject UIRoot;

    public Button LeftCorridorArrowButton;
    public Button RightCorridorArrowButton;

    /// <summary>
    /// Start and UpdateIcon swap this image between the two sprites below, depending on
    /// GameDefinitions.selectedCheater.
    /// </summary>
    public Image meButtonIcone;
    public Sprite tom;
    public Sprite tammy;

    [Inject]
    public UpdateCharacterIcon UpdateCharacterIcon { get; set; }

    /// <summary>
    /// This pair is serializable so the hudButtons list can be filled in the inspector.
    /// CheckHUDButtons walks that list to show or hide each button.
    /// </summary>
    [Serializable]
    public class UIMapButtonPair
    {
        public UIMapButtons enumValue;
        public UnityEngine.UI.Button button;
        /// <summary>
        /// When true, CheckHUDButtons switches the button's parent object on or off instead of the
        /// button itself.
        /// </summary>
        public bool hasParent;
    }

    public List<UIMap.UIMapButtonPair> hudButtons;

    [Inject]
    public RefreshHudButtons RefreshHudButtons { get; set; }

    /// <summary>
    /// Holds handles opened through this view that have not finished closing. OnModalCloseComplete
    /// removes each one, and the counts here and in ActiveModals decide whether UIRoot comes back.
    /// </summary>
    private List<AppModalHandle> _allAppModaleHandle;
    /// <summary>
    /// This is the handle created most recently. SubscribeOnModalEvents reads it, so every open
    /// path must assign it first.
    /// </summary>
    private AppModalHandle _appModalHandle;
    /// <summary>
    /// Holds the view of the popup that opened last, or null if its handle had no view at that
    /// moment.
    /// </summary>
    private AppModalView _appModalView;

    private TutorialMapUI _tutorialMapUI;

    public static UIMap Map;

    protected override void Awake()
    {
        base.Awake();

        Map = this;
        // Clear empties the list that any other holder still references, and the new list then
        // replaces it, so popups from a previous scene never count as open on this map.
        LevelLoader.Loader.ActiveModals.Clear();
        LevelLoader.Loader.ActiveModals = new List<AppModalView>();
        _allAppModaleHandle = new List<AppModalHandle>();
        UnlockDoorModalPopupStarted.AddListener(OnUnlockDoorModalPopupStarted);
        UnlockDoorModalPopupAnimOutFinished.AddListener(OnUnlockDoorModalPopupAnimOutFinished);
        this.currencyStateChanged.AddListener(OnCurrencyStateChanged);
        this.UpdateCharacterIcon.AddListener(UpdateIcon);
    }

    /// <summary>
    /// Start runs its steps in order: it rebuilds the pools, records HUD unlocks, registers
    /// handlers, and finally either enters the tutorial layout or refreshes the HUD buttons, so
    /// newly unlocked buttons appear on the first refresh.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        SoundManager.StopSoundLayer(TabTale.SoundLayer.Music);
        CheckRestorePurchases();

        // Level popups leave the pool, and each map popup gets one pooled instance unless the pool
        // already holds it, so entering the map again adds no duplicate.
        foreach (var popup in GameDefinitions.modalityPopupsForPoolLevel)
        {
            ObjectPool.RemoveFromPool(popup);
        }

        foreach (var popup in GameDefinitions.modalityPopupsForPoolMap)
        {
            if (!ObjectPool.IsInPool(popup))
                ObjectPool.AddToPool(popup, 1);
        }
        
        // Example: if the maximum level equals MapShopTutorialLevelIndex and that level's pin
        // animation has finished, SHOP is recorded as unlocked. The HudButtonIsUnlocked check
        // keeps it from being added a second time.
        if (progressStateModel.GetMaxLevel() >= TutorialMapUI.MapShopTutorialLevelIndex && MapStateModel.IsFinishedPinAnimation(TutorialMapUI.MapShopTutorialLevelIndex) && !MapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.SHOP.ToString()))
        {
            MapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.SHOP.ToString());
        }

        // The yearbook unlocks only when the maximum level is above 4 and the pin animation for
        // level 4 has finished.
        if (progressStateModel.GetMaxLevel() > 4 && MapStateModel.IsFinishedPinAnimation(4) && !MapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.YEARBOOK.ToString()))
        {
            MapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.YEARBOOK.ToString());
        }

        if (progressStateModel.GetMaxLevel() >= TutorialMapUI.MapCharSelTutorialLevelIndex && MapStateModel.IsFinishedPinAnimation(TutorialMapUI.MapCharSelTutorialLevelIndex) && !MapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.CHARACTER_SELECTION.ToString()))
        {
            MapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.CHARACTER_SELECTION.ToString());
        }
        
        // RefreshHudButtons is hooked up after the unlock checks above, so a refresh signal always
        // sees the unlocks recorded in this pass.
        RefreshHudButtons.AddListener(CheckHUDButtons);
        
        LeftCorridorArrowButtonChanged.AddListener(OnLeftCorridorArrowButtonChanged);
        RightCorridorArrowButtonChanged.AddListener(OnRightCorridorArrowButtonChanged);

        CheckNextDoorTutorialInCorridorStart.AddListener(OnCheckNextDoorTutorialInCorridorStart);
        TutorialClickOnFirstDoorInCorridorStart.AddListener(OnTutorialClickOnFirstDoorInCorridorStart);

        LastAdditiveSceneLoaded.AddListener(OnLastAdditiveSceneLoaded);

        restorePurchaseClicked.AddListener(RestorePurchase);
        quitAppModalOpen.AddListener(OnOpenQuitAppPopup);
        ModalYearBookStarted.AddListener(OnModalYearBookStarted);
        ShopModalStarted.AddListener(OnShopModalStarted);
        CharacterSelectionModalStarted.AddListener(OnCharacterSelectionModalStarted);
        ShopClosedSignal.AddListener(OnShopClosedSignal);
        CharacterSelectionClosedSignal.AddListener(OnCharacterSelectionClosedSignal);

        settingsPopupAnimationOutFinished.AddListener(OnSettingsPopupAnimationOutFinished);
        settingsPopupModalStarted.AddListener(OnSettingsPopupModalStarted);

        // The TutorialMapUI component is fetched here, before the tutorial handlers can run,
        // because they call methods on it.
        if (_tutorialMapUI == null)
        {
            _tutorialMapUI = gameObject.GetComponent<TutorialMapUI>();
        }
        // While the go-to-corridor tutorial has been shown but the check-next-door one has not,
        // every UIRoot child except TutorialMap is hidden. In that case the HUD buttons are not
        // refreshed here.
        if (MapStateModel.IsTutorialGoToCorridorShown() && !MapStateModel.IsTutorialCheckNextDoorInCorridorShown())
        {
            SetVisibilityForUIExceptTutorial(false);
        }
        else
        {
            CheckHUDButtons();
        }
        meButtonIcone.sprite = (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM) ? tom : tammy;
    }
    private void UpdateIcon()
    {
        meButtonIcone.sprite = (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM) ? tom : tammy;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // This handler is attached only while the component is enabled, unlike the others, which
        // stay attached from Awake or Start until OnDestroy.
        StartScenesSequenceLoading.AddListener(OnStartScenesSequenceLoading);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        StartScenesSequenceLoading.RemoveListener(OnStartScenesSequenceLoading);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        RefreshHudButtons.RemoveListener(CheckHUDButtons);
        LeftCorridorArrowButtonChanged.RemoveListener(OnLeftCorridorArrowButtonChanged);
        RightCorridorArrowButtonChanged.RemoveListener(OnRightCorridorArrowButtonChanged);
		UnlockDoorModalPopupStarted.RemoveListener(OnUnlockDoorModalPopupStarted);
		UnlockDoorModalPopupAnimOutFinished.RemoveListener(OnUnlockDoorModalPopupAnimOutFinished);
        CheckNextDoorTutorialInCorridorStart.RemoveListener(OnCheckNextDoorTutorialInCorridorStart);
        TutorialClickOnFirstDoorInCorridorStart.RemoveListener(OnTutorialClickOnFirstDoorInCorridorStart);
		LastAdditiveSceneLoaded.RemoveListener(OnLastAdditiveSceneLoaded);

        restorePurchaseClicked.RemoveListener(RestorePurchase);
        billingService.purchasesRestoredSignal.RemoveListener(RestorePurchaseComplete);

		quitAppModalOpen.RemoveListener(OnOpenQuitAppPopup);
		ModalYearBookStarted.RemoveListener(OnModalYearBookStarted);
		ShopModalStarted.RemoveListener(OnShopModalStarted);
		CharacterSelectionModalStarted.RemoveListener(OnCharacterSelectionModalStarted);
		ShopClosedSignal.RemoveListener(OnShopClosedSignal);
		CharacterSelectionClosedSignal.RemoveListener(OnCharacterSelectionClosedSignal);

        settingsPopupAnimationOutFinished.RemoveListener(OnSettingsPopupAnimationOutFinished);
        settingsPopupModalStarted.RemoveListener(OnSettingsPopupModalStarted);
        currencyStateChanged.RemoveListener(OnCurrencyStateChanged);
        this.UpdateCharacterIcon.RemoveListener(UpdateIcon);
    }

    /// <summary>
    /// Every tracked popup follows the same order: build the handle, record it, subscribe its
    /// events, hand it to the modality manager, then dispatch the started signal. An open event
    /// raised during Add is therefore already handled.
    /// </summary>
    public void OnClickHandlerMessage()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
        
        _appModalHandle = new AppModalHandle(
            "Prefabs/Popup/Map/MessagePopup", IModalMaskType.Masked);
        
        _allAppModaleHandle.Add(_appModalHandle);
        SubscribeOnModalEvents();

        modalityManager.Add(_appModalHandle);
        MessagesPopupModalStarted.Dispatch();
    }

    public void OnClickHandlerSettings()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);

        _appModalHandle = new AppModalHandle(
            "Prefabs/Popup/Map/SettingsPopup", IModalMaskType.Masked);

        _allAppModaleHandle.Add(_appModalHandle);        
        SubscribeOnModalEvents();

        modalityManager.Add(_appModalHandle);
        SettingsPopupModalStarted.Dispatch();
    }

    public void OnClickHandlerEvents()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
    }

    public void OnClickHandlerGarfield()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
        OpenCharacterSelection();
    }

    public void OnClickHandlerYearBook()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
        OpenYearBook();
    }

    public void OnClickHandlerShop()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
        // This static value is set before OpenShop, so the shop can read which screen opened it.
        ModalPopupShop.ShopOpenedFrom = "CORRIDOR";
        OpenShop();
    }

    // Debug
    public void OnClickHandlerDebugMaxHearts()
    {
        // Fills energy to EnergySystemService.MaxEnergy.
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
        EnergySystemService.ChargeEnergy(EnergySystemService.MaxEnergy);
    }

    public void OnClickHandlerDebugSpendHeart()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
        // Consumes energy once per click.
        EnergySystemService.ConsumeEnergy();
    }
    
    public void OnClickHandlerLeftCorridorArrow()
    {
        // Corridor movement is handled by whatever listens to these click signals. The arrows'
        // look comes back through the Changed signals.
        LeftCorridorArrowButtonClick.Dispatch();
    }

    public void OnClickHandlerRightCorridorArrow()
    {
        RightCorridorArrowButtonClick.Dispatch();
    }

    /// <summary>
    /// insufficientCurrencyType is passed on with the shop started signal.
    /// </summary>
    private void OpenShop(string insufficientCurrencyType = "")
    {
        // The shop opens as a GUI window behind an empty, unmasked modal, not as a tracked handle.
        // It is therefore not in _allAppModaleHandle, and UIRoot follows OnShopModalStarted and
        // OnShopClosedSignal instead.
        modalityManager.Add(new AppModalHandle(
                    "Prefabs/Popup/Map/Empty", IModalMaskType.NonMasked), false);

        GuiManager.ShowWindow("Shop");
        ShopModalStarted.Dispatch(ModalPopupShop.ShopTabs.NONE, insufficientCurrencyType);
    }

    private void OpenYearBook()
    {
        _appModalHandle = new AppModalHandle(
            "Prefabs/Popup/Map/AllCharactersPopUp", IModalMaskType.Masked);

        _allAppModaleHandle.Add(_appModalHandle);
        SubscribeOnModalEvents();

        modalityManager.Add(_appModalHandle);
        ModalYearBookStarted.Dispatch();
    }

    private void OpenCharacterSelection()
    {
        _appModalHandle = new AppModalHandle(
            "Prefabs/Popup/Map/CharacterSelectionPopup", IModalMaskType.Masked);
        _allAppModaleHandle.Add(_appModalHandle);
        SubscribeOnModalEvents();
        modalityManager.Add(_appModalHandle);
        CharacterSelectionModalStarted.Dispatch();
    }

    public void OnLeftCorridorArrowButtonChanged(bool visibility, bool interactable)
    {
        // Null checks allow a map without corridor arrows, as in OnLastAdditiveSceneLoaded.
        if(LeftCorridorArrowButton != null)        
        {
            LeftCorridorArrowButton.gameObject.SetActive(visibility);
            LeftCorridorArrowButton.interactable = interactable;
        }        
    }

    public void OnRightCorridorArrowButtonChanged(bool visibility, bool interactable)
    {
        if(RightCorridorArrowButton != null)        
        {
            RightCorridorArrowButton.gameObject.SetActive(visibility);
            RightCorridorArrowButton.interactable = interactable;
        }        
    }

    /// <summary>
    /// Hides the overlay when scene-sequence loading starts. Nothing in this view shows it again
    /// for that case.
    /// </summary>
    private void OnStartScenesSequenceLoading()
    {
        UIRoot.SetActive(false);
    }

    /// <summary>
    /// Under the same tutorial condition as in Start, the tutorial pointers fade out before the
    /// overlay hides. OnUnlockDoorModalPopupAnimOutFinished restores the overlay.
    /// </summary>
    private void OnUnlockDoorModalPopupStarted(ItemConfigData currentDoorConfigData, ItemConfigData lastUnlockedDoorConfigData)
    {
        if (MapStateModel.IsTutorialGoToCorridorShown() && !MapStateModel.IsTutorialCheckNextDoorInCorridorShown())
        {
            _tutorialMapUI.FadeOutTutorialPointers();
        }
        UIRoot.SetActive(false);
    }

    private void OnUnlockDoorModalPopupAnimOutFinished()
    {
        UIRoot.SetActive(true);
    }
    
    private void SubscribeOnModalEvents()
    {
        // Every open path assigns _appModalHandle just before calling this, so it subscribes only
        // the handle being opened, with handlers that know that handle. Calling it twice for the
        // same handle would attach each handler twice.
        if (_appModalHandle != null)
        {
            AppModalHandle handle = _appModalHandle;
            Action onModalOpening = () => OnModalOpening(handle);
            // The delegate is declared null first so its own lambda can capture it.
            // OnModalCloseComplete can then remove exactly this delegate, and exactly the open
            // delegate, from the handle.
            Action onModalCloseComplete = null;
            onModalCloseComplete = () => OnModalCloseComplete(handle, onModalOpening, onModalCloseComplete);
            handle.OpenHandlerEvent += onModalOpening;
            handle.CloseHandlerEvent += onModalCloseComplete;
        }
    }

    /// <summary>
    /// Records the view as the last opened modal and adds it to ActiveModals only when the handle
    /// has one. The overlay hides either way.
    /// </summary>
    private void OnModalOpening(AppModalHandle handle)
    {
        _appModalView = handle.AppModalView;
        if (_appModalView != null)
        {
            LevelLoader.Loader.LastOpenedModal = _appModalView;
            LevelLoader.Loader.ActiveModals.Add(_appModalView);
        }
        UIRoot.SetActive(false);
    }

    /// <summary>
    /// On close, the view leaves ActiveModals, both handlers leave the handle, and the handle
    /// leaves _allAppModaleHandle. Example: with a settings popup and a quit popup open, closing
    /// one leaves a count of 1, so UIRoot stays hidden until the second closes.
    /// </summary>
    private void OnModalCloseComplete(AppModalHandle handle, Action onModalOpening, Action onModalCloseComplete)
    {
        if (_allAppModaleHandle.Count > 0)
        {
            if (LevelLoader.Loader.ActiveModals.Count > 0)
            {
                LevelLoader.Loader.ActiveModals.Remove(handle.AppModalView);
            }
            else
            {
                Debug.LogError("You tried to remove element from empty LevelLoader.Loader.ActiveModals list!");
            }
            handle.OpenHandlerEvent -= onModalOpening;
            handle.CloseHandlerEvent -= onModalCloseComplete;
            _allAppModaleHandle.Remove(handle);
        }
        else
        {
            Debug.LogError("You tried to unsubscribe listener for last element of empty _allAppModaleHandle list!");
        }
        // UIRoot is shown again once no tracked modal is still open on top of the map.
        UIRoot.SetActive(LevelLoader.Loader.ActiveModals.Count == 0);
    }

    private Transform _callToActionMark;

    /// <summary>
    /// Runs from Start, from RefreshHudButtons and on every currency change. It sets each listed
    /// button's visibility from its enum key, then updates the marks for the shop and
    /// character-selection buttons.
    /// </summary>
    private void CheckHUDButtons()
    {
        Debug.Log("Check HUD Buttons");
        for (int i = 0; i < hudButtons.Count; i++)
        {
            // If the button has a parent which must be enabled or disabled, activate it first
            if (hudButtons[i].hasParent)
            {
                // Example: a SHOP entry with hasParent true and SHOP not unlocked hides the
                // parent, which hides the button with it.
                hudButtons[i].button.transform.parent.gameObject.SetActive(MapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()));
            }
            else
            {
                hudButtons[i].button.transform.gameObject.SetActive(MapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()));
            }
            // Then show if shop has new items
            if(hudButtons[i].enumValue == UIMapButtons.SHOP && MapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()))
            {
                // The mark is looked up under the button's parent whatever hasParent says. A
                // missing child is skipped without error.
                _callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");
                if(_callToActionMark != null)
                {
                    _callToActionMark.gameObject.SetActive(itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.SHOP, Currency.SOFT));
                }
            }
            
            // Now with Character Selection, the same way
            if(hudButtons[i].enumValue == UIMapButtons.CHARACTER_SELECTION && MapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()))
            {
                _callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");
                if (_callToActionMark != null)
                {
                    _callToActionMark.gameObject.SetActive(itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.CHARACTER_SELECTION, Currency.SOFT));
                }
            }

            
        }


        // For the shop, this second pass runs after the loop and overwrites the mark. Its final
        // state follows IsUpgradeAvailableForPurchase, and a locked shop button shows no mark.
        UIMapButtonPair shopButton = hudButtons.Where(b => b.enumValue == UIMapButtons.SHOP).FirstOrDefault();
        if (shopButton != null)
        {
            Debug.Log("Shop button found in hud buttons");
            Transform shopButtonActionMark = shopButton.button.transform.parent.Find("CallToActionMark");
            if (shopButtonActionMark != null)
            {
                Debug.Log("Shop action mark found");
                shopButtonActionMark.gameObject.SetActive(MapStateModel.HudButtonIsUnlocked(UIMapButtons.SHOP.ToString()) && GuiManager.IsUpgradeAvailableForPurchase());
            }
            else
            {
                Debug.Log("Couldn't find shop action mark");
            }
        } 
        else
        {
            Debug.Log("Couldn't find shop button in hud buttons");
        }
    }

    /// <summary>
    /// Only direct children of UIRoot are switched, and any child named exactly TutorialMap is left
    /// as it is, so the tutorial stays visible while the rest of the HUD is hidden.
    /// </summary>
    private void SetVisibilityForUIExceptTutorial(bool visibility)
    {
        for (int i = 0; i < UIRoot.transform.childCount; i++)
        {
            if (UIRoot.transform.GetChild(i).gameObject.name != "TutorialMap")
            {
                UIRoot.transform.GetChild(i).gameObject.SetActive(visibility);
            }
        }
    }

    private void OnLastAdditiveSceneLoaded()
    {
        // && binds tighter than ||, so the arrows hide when the check-next-door tutorial is
        // pending after the go-to-corridor one, or whenever the click-on-first-door tutorial has
        // not been shown. Example: with that last tutorial unshown, both arrows hide whatever the
        // other two flags say.
        if (MapStateModel.IsTutorialGoToCorridorShown() && !MapStateModel.IsTutorialCheckNextDoorInCorridorShown() || !MapStateModel.IsTutorialClickOnFirstDoorInCorridorShown())
        {
            if (LeftCorridorArrowButton != null)
            {
                LeftCorridorArrowButton.gameObject.SetActive(false);
            }
            if (RightCorridorArrowButton != null)
            {
                RightCorridorArrowButton.gameObject.SetActive(false);
            }
        }
    }

    private void OnCheckNextDoorTutorialInCorridorStart()
    {
        // The HUD is hidden before the tutorial starts, so only the TutorialMap child remains
        // visible during it.
        SetVisibilityForUIExceptTutorial(false);
        _tutorialMapUI.StartTutorialCheckNextDoorInCorridor();
    }

    private void OnTutorialClickOnFirstDoorInCorridorStart()
    {
        SetVisibilityForUIExceptTutorial(false);
        _tutorialMapUI.StartTutorialClickOnFirstDoorInCorridor();
    }
    /// <summary>
    /// The restoring popup and the restore start only with an internet connection. With none,
    /// nothing opens.
    /// </summary>
    public void RestorePurchase()
    {
        Debug.Log("<<<++ UIMap RestorePurchase");

        if(networkCheck.HasInternetConnection())
        {
            AppModalHandle restorePurchaseHandle = new AppModalHandle("Prefabs/Popup/Map/RestoringPurchasesPopup", IModalMaskType.Masked);
            modalityManager.Add(restorePurchaseHandle, true, true);

            billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);
            billingService.RestorePurchases();
        }
    
        // This handler removes itself after any click, with or without a connection, so later
        // restorePurchaseClicked dispatches no longer reach this view.
        restorePurchaseClicked.RemoveListener(RestorePurchase);
    }
     
	/// <summary>
	/// Runs only on Android. It starts a restore when online and the PurchasesRestored key is 0 or
	/// missing, which RestorePurchaseComplete later changes to 1.
	/// </summary>
	private void CheckRestorePurchases()
	{
        if (Application.platform == RuntimePlatform.Android)
        {
            Debug.Log("<<<++ UIMap Try CheckRestorePurchases for Android PurchasesRestored = " + PlayerPrefs.GetInt("PurchasesRestored",0));

            if (networkCheck.HasInternetConnection() &&  PlayerPrefs.GetInt("PurchasesRestored", 0) == 0)
            {
                billingService.RestorePurchases();
                Debug.Log("<<<++ UIMap CheckRestorePurchases RestorePurchases and susc on RestorePurchaseComplete");
                billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);
            }
        }
    }

    /// <summary>
    /// Marks the shop for a refresh and stores PurchasesRestored as 1, so CheckRestorePurchases
    /// does not restore again on later starts. It then asks the restoring popup to close and
    /// detaches itself from the billing signal.
    /// </summary>
    public void RestorePurchaseComplete(bool done)
    {
        Debug.Log("<<<++ UIMap RestorePurchaseComplete");
        ModalPopupShop.refreshAfterPurchasesRestored = true;
        PlayerPrefs.SetInt("PurchasesRestored", 1);
        restoringPurchasesCloseModal.Dispatch();      
        billingService.purchasesRestoredSignal.RemoveListener(RestorePurchaseComplete);
    }


    /// <summary>
    /// A currency change re-runs the HUD check, because the call-to-action marks depend on what can
    /// now be bought.
    /// </summary>
    private void OnCurrencyStateChanged()
    {
        CheckHUDButtons();
    }

    private void OnOpenQuitAppPopup()
    {
        OpenQuitAppDialog();
    }

    private void OpenQuitAppDialog()
    {
        // The quit popup opens only when no modal is present, so repeated quit signals do not
        // stack popups.
        if (!modalityManager.IsModalPresent)
        {
            _appModalHandle = new AppModalHandle(
                "Prefabs/Popup/Map/QuitAppPopup", IModalMaskType.Masked);

            _allAppModaleHandle.Add(_appModalHandle);
            SubscribeOnModalEvents();

            modalityManager.Add(_appModalHandle);
            quitAppModalStarted.Dispatch();
        }
    }

    private void OnShopModalStarted(ModalPopupShop.ShopTabs forcedTab, string insufficientCurrencyType)
    {
        UIRoot.SetActive(false);
    }

    private void OnModalYearBookStarted()
    {
        UIRoot.SetActive(false);
    }

    private void OnCharacterSelectionModalStarted()
    {
        UIRoot.SetActive(false);
    }

    /// <summary>
    /// The overlay returns as soon as the shop closes, whatever tracked popups are still open,
    /// unlike the character-selection close below, which waits for ActiveModals to be empty.
    /// </summary>
    private void OnShopClosedSignal()
    {
        UIRoot.SetActive(true);
    }

    private void OnCharacterSelectionClosedSignal()
    {
        UIRoot.SetActive(LevelLoader.Loader.ActiveModals.Count == 0);
    }

    private void OnSettingsPopupModalStarted()
    {
        UIRoot.SetActive(false);
    }

    /// <summary>
    /// The settings overlay is restored when its close animation finishes. That happens after the
    /// handle's close event has already set UIRoot from the ActiveModals count.
    /// </summary>
    private void OnSettingsPopupAnimationOutFinished()
    {
        UIRoot.SetActive(true);
    }
}
