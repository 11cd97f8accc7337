/*
 * Builds and runs the level-select map for the current door. Awake instantiates that door's two
 * map segments, collects their level and gate stations into allLevels and allGates, and paints
 * every station from saved star counts. Start swaps the popup pool to map popups and registers
 * signal listeners, which OnDestroy removes again. It then scrolls to or animates the pin toward
 * the next unplayed level and requests the rate-us and prompt panels. Two indexes run through the
 * class: _currentMapLevelIndex is a position in allLevels, while _currentGlobalLevelIndex is a
 * station's levelindex, used with the models and levelNames. Popups open by adding a modal to
 * modalityManager and dispatching its started signal; _waitWithPinAnim holds the pin animation
 * until a closed or animation-out signal calls ContinueWithPinAnimation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using System.Collections;
using TabTale.Publishing;
using UnityEngine.SceneManagement;
using System.Data;
using Mono.Data.Sqlite;
using System.Linq;
using SIS;
using TabTale.Plugins.ServiceProxy;
using Dralara;

public class MapUI : GameView
{
    /// <summary>
    /// The injected members must already be set when base.Awake returns, because Awake calls
    /// itemServices.Init and reads generalParameterConfig straight after it.
    /// </summary>
    [Inject]    public PreLevelPopupModalStarted preLevelPopupModalStarted { get; set; }
    [Inject]    public PreLevelPopupAnimationOutFinished preLevelPopupAnimationOutFinished { get; set; }
    [Inject]    public OutOfLivesPopupModalStarted outOfLivesPopupModalStarted { get; set; }
    [Inject]    public GetMoreLivesPopupModalStarted getMoreLivesPopupModalStarted { get; set; }
    [Inject]    public ShopModalStarted shopModalStarted { get; set; }
    [Inject]    public MessagesPopupModalStarted messagesPopupModalStarted { get; set; }
    [Inject]    public SettingsPopupModalStarted settingsPopupModalStarted { get; set; }
    [Inject]    public CharacterSelectionModalStarted characterSelectionModalStarted { get; set; }
    [Inject]    public UnlockPopupModalStarted unlockPopupModalStarted { get; set; }
    [Inject]    public UnlockPopupAnimationOutFinished unlockPopupAnimationOutFinished { get; set; }
    [Inject]    public OpenPreLevelPopup openPreLevelPopup { get; set; }
    [Inject]    public MapStateModel mapStateModel { get; set; }
    [Inject]    public CurrencyStateModel currencyStateModel { get; set; }
    [Inject]    public ProgressStateModel progressStateModel { get; set; }
    [Inject]    public MatchStateModel matchStateModel { get; set; }
    [Inject]    public LevelStateModel levelStateModel { get; set; }
    [Inject]    public LevelConfigModel levelConfigModel { get; set; }
    [Inject]    public MapConfigModel mapConfigModel { get; set; }
    [Inject]    public IModalityManager modalityManager { get; set; }
    [Inject]    public ShowPromptPanel showPromptPanel { get; set; }
    [Inject]    public ShowRateUsPanel showRateUsPanel { get; set; }
    [Inject]    public EnergySystemService energySystemService { get; set; }
    [Inject]    public NewStuffUnlocked newStuffUnlocked { get; set; }
    [Inject]    public ItemServices itemServices { get; set; }
    [Inject]    public GeneralServices generalServices { get; set; }
    [Inject]    public ItemGroupConfigModel itemGroupConfigModel { get; set; }
    [Inject]    public TabTale.SoundManager soundManager { get; set; }
    [Inject]    public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }
    [Inject]    public IRewardedAds rewardedAds { get; set; }
    [Inject]    public RewardedAdResultSignal rewardedAdResultSignal { get; set; }	
    [Inject]    public ServerTime serverTime { get; set; }
    [Inject]    public RewardNotificationPopupModalStarted rewardNotificationPopupModalStarted { get; set; }
    [Inject]    public EnergyRestoredPopupModalStarted energyRestoredPopupModalStarted { get; set; }
    [Inject]    public ISocialSync socialSync { get; set; }
    [Inject]    public DeltaDNAEventsService analytics { get; set; }
    [Inject]    public ItemConfigModel itemConfigModel { get; set; }
    [Inject]    public EventModalRequested eventModalRequested { get; set; }
    [Inject]    public AchievementManager achievementManager { get; set; }
    [Inject]    public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }
    [Inject]    public QuitAppModalOpen quitAppModalOpen { get; set; }
    [Inject]    public QuitAppModalStarted quitAppModalStarted { get; set; }
    [Inject]    public RequestsManager requestsManager { get; set; }
    [Inject]    public UnlockDoorModalPopupStarted unlockDoorModalPopupStarted { get; set; }
    [Inject]    public ObjectPool objectPool { get; set; }
    [Inject]    public InventoryStateModel inventoryStateModel { get; set; }
    [Inject]    public EnergyChargeCompleteSignal energyChargeCompleteSignal { get; set; }
    [Inject]    public PromptModalStarted promptModalStarted { get; set; }
    [Inject]    public ShopOpenedSignal shopOpenedSignal { get; set; }
    [Inject]    public ShopClosedSignal shopClosedSignal { get; set; }
    [Inject]    public CharacterSelectionOpenedSignal characterSelectionOpenedSignal { get; set; }
    [Inject]    public CharacterSelectionClosedSignal characterSelectionClosedSignal { get; set; }
    [Inject]    public CurrencyStateChanged currencyStateChanged { get; set; }
    [Inject]    public ISocialService socialService { get; set; }
    [Inject]    public IBillingService billingService { get; set; }
    [Inject]    public NetworkCheck networkCheck { get; set; }
    [Inject]    public RestoringPurchasesCloseModal restoringPurchasesCloseModal { get; set; }
    [Inject]    public RestorePurchaseClicked restorePurchaseClicked { get; set; }
    [Inject]    public GeneralParameterConfigModel generalParameterConfig { get; set; }
    [Inject]    public FinishTutorialMapStep finishTutorialMapStep { get; set; }
    [Inject]    public GatePanelModalStarted gatePanelModalStarted { get; set; }
    [Inject]    public GateUnlockWithCurrencySignal gateUnlockWithCurrencySignal { get; set; }
    [Inject]    public GatePanelAnimationOutFinished gatePanelAnimationOutFinished { get; set; }
    [Inject]    public ModalYearBookStarted modalYearBookStarted { get; set; }
    [Inject]    public ModalSelectHeroPopupStarted modalSelectHeroPopupStarted { get; set; }
    [Inject]    public ModalSelectHeroPopupAnimationOutFinished modalSelectHeroPopupAnimationOutFinished { get; set; }
    [Inject]    public RateUsAnimationOutFinished rateUsAnimationOutFinished { get; set; }
    [Inject]    public PromptAnimationOutFinished promptAnimationOutFinished { get; set; }
    [Inject]    public DailyRewardAnimationOutFinished dailyRewardAnimationOutFinished { get; set; }    
    /// <summary>
    /// Dispatched by ShowCharacterCoroutine 0.1 seconds after a pin animation starts, so the
    /// character on the map moves with the pin.
    /// </summary>
    [Inject]    public LevelCompletedMapUI LevelCompleted { get; set; }
    [Inject]	public UpdateCharacterIcon UpdateCharacterIcon { get; set; }
	/// <summary>
	/// Any dispatch of this signal reruns CheckHUD, which refreshes only the shop button's
	/// call-to-action mark.
	/// </summary>
	[Inject]	public RefreshHudButtons RefreshHudButtons { get; set; }
    [Inject]	public IGUIManager GuiManager { get; set; }
    /// <summary>
    /// Handled like the shop closing: it turns the map and HUD cameras back on and resumes a
    /// deferred pin animation.
    /// </summary>
    [Inject]	public FakeEmptyModalClosedSignal fakeEmptyModalClosedSignal { get; set; }

    /// <summary>
    /// Per gate, the count of map positions that belong before it. ResolveAllLevels moves a level
    /// to the next gate once its 1-based map position exceeds the current gate's entry.
    /// UnlockGateWithCurrency and ShowGatePopup also use an entry as an allLevels index. With the
    /// single entry 1000 and fewer stations than that, every level counts toward gate 0.
    /// </summary>
    public int[] gateIndexes = new int[] { 1000 };
    /// <summary>
    /// Copied into the gate station at the same position in allGates. Gates beyond the end of this
    /// array keep whatever requirement their prefab holds.
    /// </summary>
    public int[] gateRequirements = new int[] { 100 };
    private MapConfigData mapConfigData;
    public TutorialMapUI tutorialMap;
    public GameObject manager;
    public GameObject hud;
    public Image winDebugButtonImage;
    public GameObject backToCorridorDebugButton;
    public GameObject askForLifeDebugButton;
    public GameObject spendHeartDebugButton;
    public GameObject maxheartsDebugButton;
    public ScrollRect scrollRect;
    public RectTransform mapRect;
    public GameObject getMoneyButton;
    public GameObject mapPinPointer;
    public GameObject tomPinPointer;
    public GameObject tammyPinPointer;

    public Sprite starOn;
    public Sprite starOff;
    public Sprite vanquishedLevelSprite;
    public Sprite graduationLevelSprite;
    public Sprite currentLevelSprite;
    public Sprite disabledLevelSprite;
    public Sprite gateSprite;
    public Sprite gateSpriteUnlocked;
    public Sprite CompletedLevelInnerImage;
    public Sprite UncompletedLevelInnerImgae;
    public Sprite CurrentLevelInnerImage;

    public GameObject starsEffectMapPrefab;
    public Animator energyHudAnimator;

    public Camera mapCamera;
    public Camera hudCamera;
    public GameObject energy;

    public GameObject settingsAndMessageParent;

    public List<GameObject> mapPrefabs;
    /// <summary>
    /// Rebuilt by GenerateMap in the order the segments are stacked. Update culls them by scroll
    /// position, and ResolveAllLevels looks in the last one for the MoreLevelsText child.
    /// </summary>
    public List<GameObject> instancedHills;
    public GameObject mapModelParent;

    /// <summary>
    /// Each pair shows or hides its button, or the button's parent when hasParent is set. The
    /// choice is keyed on the enum value's ToString name in mapStateModel's unlocked HUD buttons.
    /// </summary>
    public List<UIMap.UIMapButtonPair> hudButtons;
    

    /// <summary>
    /// Recreated empty each time buttons are disabled. When they are enabled again,
    /// EnableAllMapAndUiButtons walks it to reapply each saved visibility and interactable flag.
    /// </summary>
    private List<ButtonState> _buttonStates;
    /// <summary>
    /// Holds the levelindex of the first level that has no stars, or of the first level with index
    /// 99 or above. ResolveAllLevels sets it only while it is still negative, and only Awake resets
    /// it to -1. The tutorial, HUD-unlock and shop checks all key on it.
    /// </summary>
    private int lastFoundLevel;
    private bool _tutorialGoToCorridorStarted;

    /// <summary>
    /// World-space lifts of the pin above a level button. The 0.5 lift is used while the pin
    /// animation is pending or when the next level carries a graduation cap; 0.3 is used otherwise.
    /// </summary>
    private Vector3 _pinOffsetWithAnim = new Vector3(0f, 0.5f, 0f);
    private Vector3 _pinOffsetWithoutAnim = new Vector3(0f, 0.3f, 0f);
    /// <summary>
    /// Filled as the out argument of TryGetValue for every level in ResolveAllLevels, so it ends up
    /// with the value for the last level checked. A missed lookup leaves it null.
    /// </summary>
    private string _unlockNextDoorkId = string.Empty;

    public Image meButtonIcone;
    public Sprite tom;
    public Sprite tammy;

    public GameObject CatalogButton;
    public GameObject MeButton;
    public GameObject ShopButton;

    /// <summary>
    /// Snapshot of one button's wanted state, so that disabling everything and re-enabling it later
    /// can restore the button as it was.
    /// </summary>
    private class ButtonState
    {
        public Button Button;
        public bool Visibility;
        public bool Interactable;
        public bool IsLevelButton;
        public GameObject parentGO;
    }

    //Debug variables//
    private string levelName;
    /// <summary>
    /// While true, tapping a level marks it and every earlier unplayed level as won, instead of
    /// opening a popup.
    /// </summary>
    private bool winDebugEnabled = false;
    /// <summary>
    /// Maps each station's levelindex to its interactable flag, as saved just before debug-win mode
    /// made every level tappable.
    /// </summary>
    private Dictionary<int, bool> levelsButtonInteractableStatus = new Dictionary<int, bool>();
    //End debug variables//

    private List<GameObject> allGates = new List<GameObject>();
    /// <summary>
    /// Filled by each segment's SetLevelNumbers during GenerateMap. A position in this list is a
    /// map index, which differs from the station's own levelindex.
    /// </summary>
    private List<GameObject> allLevels;

    private Vector3 scaleUpFiftyPct = new Vector3(1.5f, 1.5f, 1.5f);

    private bool soundWasON = false;

    /// <summary>
    /// Sum of stars over every station on this map, recomputed from zero by each ResolveAllLevels.
    /// SendAchievementData compares it to its thresholds.
    /// </summary>
    private int totalInGameEarnedStars = 0;

    /// <summary>
    /// Global levelindex of the station the player should play next. The models, levelNames and the
    /// pin-animation records are keyed on this value.
    /// </summary>
    private int _currentGlobalLevelIndex;
    /// <summary>
    /// Position in allLevels of the next level. UpdatePinPositionOnMap sets it one past the last
    /// starred station; CalculateIndex sets it to that station itself.
    /// </summary>
    private int _currentMapLevelIndex;
    /// <summary>
    /// Gift box on the current level whose first child was switched on by ResolveAllLevels.
    /// OnPinAnimationFinished flies it to the centre of the view and then clears it.
    /// </summary>
    private Transform _currentUnlockGiftBox;
    private Transform _lvlButtonTo;
    /// <summary>
    /// A single tween config shared by every StartWithPinAnimation call.
    /// </summary>
    private GoTweenConfig _tweenConfig;
    private ButtonState _tmpButtonState;
    private Vector3 _tmpVector3 = Vector3.zero;

    /// <summary>
    /// Five global level indexes, read from the config keys RateUsSpawnPoint_1 to
    /// RateUsSpawnPoint_5. A missing key gives 0. When the current level matches an entry, the pin
    /// animation waits for the rate-us panel.
    /// </summary>
    private List<int> _rateUsSpawnPoints = new List<int>();
    private List<int> _promptSpawnPoints = new List<int>();
    /// <summary>
    /// True while a popup is expected to close first. WaitOnEndStarsEffectToFillStarsImage starts
    /// the pin animation only when this is false; otherwise ContinueWithPinAnimation runs it once
    /// and clears the flag.
    /// </summary>
    private bool _waitWithPinAnim = false;
    /// <summary>
    /// Set when the unlock popup finishes animating out. It lets OnPinAnimationFinished open the
    /// pre-level popup even for a level whose pin animation is already recorded, and that method
    /// resets it afterwards.
    /// </summary>
    private bool _unlockPopupAnimOutFinished;

	private DailyRewardManager _dailyRewardManager;

    private Transform _callToActionMark;

    /// <summary>
    /// Kept so OnClickHandlerBackOnCorridor can kill the delayed unlock-door check before the
    /// corridor scene loads.
    /// </summary>
    private Job _unlockScreenTimer;

    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened map.
    /// </summary>
    public static MapUI Instance;

    /// <summary>
    /// Set when the app loses focus while energy is not full. On the next focus with full energy it
    /// triggers the max-energy popup once and is cleared.
    /// </summary>
    private bool shouldReportFullEnergy;

    /// <summary>
    /// The order here matters. GenerateMap must fill allLevels and allGates before ResolveAllLevels
    /// reads them, and lastFoundLevel must be -1 so ResolveAllLevels can find it. Disabling the
    /// buttons hides the HUD until the pin animation or the stars step enables them again.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _isPinInAnimation = false;

        Instance = this;
        _tweenConfig = new GoTweenConfig();

        itemServices.Init();

        lastFoundLevel = -1;

        GenerateMap();
        ResolveAllLevels();

        EnableAllMapAndUiButtons(false);

        _unlockPopupAnimOutFinished = false;

        // For example, if only RateUsSpawnPoint_1 and RateUsSpawnPoint_2 exist, with values 3 and
        // 8, the list becomes 3, 8, 0, 0, 0. A current level of 0 would then also match.
        for (int i = 1; i <= 5; i++)
        {
            _rateUsSpawnPoints.Add(generalParameterConfig.GetInt("RateUsSpawnPoint_" + i, 0));
        }

        for (int i = 1; i <= 5; i++)
        {
            _promptSpawnPoints.Add(generalParameterConfig.GetInt("FBPanelSpawnPoint_" + i, 0));
        }
    }
    
    /// <summary>
    /// Exactly one pin object is shown. The TOM pin covers both that choice and NONE, so a player
    /// who has not chosen yet sees the default pin.
    /// </summary>
    private void SetPinPointerSprite()
    {
        tomPinPointer.SetActive(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM || GameDefinitions.selectedCheater == GameDefinitions.Cheaters.NONE);
        tammyPinPointer.SetActive(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY);
    }

    /// <summary>
    /// The calls run in order because each relies on state set by the one before. CalculateIndex
    /// feeds the first scroll. ManageHudElementsAndPopups sets _waitWithPinAnim before
    /// PlayStarsEffectOnMap decides whether to animate. UpdatePinPositionOnMap moves
    /// _currentMapLevelIndex to the next level before the stars effect reads the station just below
    /// it.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        soundManager.StopSoundLayer(SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.MusicMenu, SoundLayer.Music, true);

        // unlock goto corridor button
        if (!mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.HOME_GO_TO_CORRIDOR.ToString()))
        {
            // The go-to-corridor button is recorded as unlocked on every map visit, so
            // CheckHudButtons can always show it.
            mapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.HOME_GO_TO_CORRIDOR.ToString());
        }

        // remove all popups currently on the pull for level
        foreach (string popupName in GameDefinitions.modalityPopupsForPoolLevel)
        {
            // Swaps the pooled popups: level popups are dropped, and each map popup gets one
            // pooled instance if it has none yet.
            objectPool.RemoveFromPool(popupName);
        }

        // make sure all map specific popups are on the pool
        foreach (string popupName in GameDefinitions.modalityPopupsForPoolMap)
        {
            if (!objectPool.IsInPool(popupName))
            {
                objectPool.AddToPool(popupName, 1);
            }
        }

        SetPinPointerSprite();

        RefreshScoreDataOnSceneLoad();

        // Read once here to gate ShowPreLevelPopup. UnlockScreen reads it again two seconds later.
        _mapUnlocked = mapStateModel.DoorIsUnlocked(LevelLoader.doorConfigData.id);

		// Must be found before ManageHudElementsAndPopups calls IsAvailable on it.
		_dailyRewardManager = manager.GetComponent<DailyRewardManager> ();

        winDebugEnabled = false;
        mapConfigData = mapConfigModel.GetMapConfigById("Default");

		// Every listener added here has a matching RemoveListener in OnDestroy, so a destroyed map
		// does not keep receiving signals.
		this.RefreshHudButtons.AddListener (CheckHUD);
        openPreLevelPopup.AddListener(OnOpenPreLevelPopup);
        energyChargeCompleteSignal.AddListener(OnEnergyChargeCompleteSignal);
        modelSyncCompletedSignal.AddListener(OnModelSyncCompletedSignal);
        shopOpenedSignal.AddListener(OnShopOpenedSignal);
        shopClosedSignal.AddListener(OnShopClosedSignal);
        characterSelectionOpenedSignal.AddListener(OnCharacterSelectionOpenedSignal);
        characterSelectionClosedSignal.AddListener(OnCharacterSelectionClosedSignal);
        currencyStateChanged.AddListener(OnCurrencyChanged);
        quitAppModalOpen.AddListener(OnOpenQuitAppPopup);
        restorePurchaseClicked.AddListener(RestorePurchase);
        gateUnlockWithCurrencySignal.AddListener(UnlockGateWithCurrency);
        preLevelPopupAnimationOutFinished.AddListener(OnPopupAnimationOutFinished);
        unlockPopupAnimationOutFinished.AddListener(OnUnlockPopupAnimationOutFinished);
        modalSelectHeroPopupAnimationOutFinished.AddListener(OnModalSelectHeroPopupAnimationOutFinished);
        rateUsAnimationOutFinished.AddListener(OnRateUsAnimationOutFinished);
        promptAnimationOutFinished.AddListener(OnPromptAnimationOutFinished);
        dailyRewardAnimationOutFinished.AddListener(OnDailyRewardAnimationOutFinished);
        UpdateCharacterIcon.AddListener(UpdateIcons);
        fakeEmptyModalClosedSignal.AddListener(OnFakeEmptyModalClosedSignal);

        CalculateIndex();

        // When the starting pin animation applies, scrolling is left to UpdatePinPositionOnMap,
        // which scrolls right before it animates.
        if (!showStartingPinAnim(_currentGlobalLevelIndex))
        {
            ScrollMapOnCurrentLevelButton();
        }
        
        CheckIfVideoIsAvailable();
        CheckRestorePurchases();

        ManageHudElementsAndPopups();

        // With the door still locked, the pin is not placed and the three HUD buttons are hidden.
        // _currentMapLevelIndex then keeps the value CalculateIndex gave it.
        if (mapStateModel.DoorIsUnlocked(LevelLoader.doorConfigData.id))
        {
            UpdatePinPositionOnMap();
        }
        else
        {
            SetButtonsVisivility(false);
        }

        PlayStarsEffectOnMap();

        // Stays negative only when every station has stars below index 99, and in that case no
        // tutorial UI is managed.
        if (lastFoundLevel >= 0)
        {
            tutorialMap.ManageTutorialUI(lastFoundLevel);
        }

        StartCoroutine(WaitToShowPromptScreens(1f));

        // PlayerPrefs.GetInt returns 0 for a missing key, so the social reward check runs only
        // after the flag has been stored as 1.
        if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1)
        {
            CheckRewardsAfterLogingToFbAndOpenPrompt();
        }
        
        // The event-mode flag is consumed here, so the event modal opens on only one map load.
        if (EventModeGlobalVars.isLevelEventMode)
        {
            eventModalRequested.Dispatch();
            EventModeGlobalVars.isLevelEventMode = false;
        }

        meButtonIcone.sprite = (GameDefinitions.selectedCheater != GameDefinitions.Cheaters.TOM) ? tammy : tom;

		// UnlockScreen runs through a Job rather than StartCoroutine so the handle can be killed
		// on leaving.
		_unlockScreenTimer = Job.Make (UnlockScreen (), false);
		_unlockScreenTimer.Start ();
    }

	/// <summary>
	/// Waits two seconds, then rereads the door state, since the door may have been unlocked in
	/// that time. If it is still locked, it opens the unlock-door modal and passes the door config
	/// as both arguments.
	/// </summary>
	private IEnumerator UnlockScreen()
	{
		yield return new WaitForSeconds (2f);

		_mapUnlocked = mapStateModel.DoorIsUnlocked(LevelLoader.doorConfigData.id);

		// if not unlocked, open the unlock door modal
		if (!_mapUnlocked)
		{
			modalityManager.Add(new AppModalHandle("Prefabs/Popup/UnlockDoor", IModalMaskType.Masked), true, false);
			unlockDoorModalPopupStarted.Dispatch(LevelLoader.doorConfigData, LevelLoader.doorConfigData);
		}
	}

    /// <summary>
    /// The checks run in order, and later blocks overwrite _waitWithPinAnim. For example, a rate-us
    /// spawn point may set it to true, and the shop-tutorial block then sets it to false once the
    /// first upgrade tutorial has been seen.
    /// </summary>
    private void ManageHudElementsAndPopups()
    {
        if (_rateUsSpawnPoints.Contains(_currentGlobalLevelIndex) ||
            _promptSpawnPoints.Contains(_currentGlobalLevelIndex) ||
            _dailyRewardManager.IsAvailable())
        {
            _waitWithPinAnim = true;
        }

        if (lastFoundLevel == TutorialMapUI.MapShopTutorialLevelIndex)
        {
            if (!mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.SHOP.ToString()))
            {
                mapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.SHOP.ToString());
            }
            CheckHudButtons(true);
            _waitWithPinAnim = !mapStateModel.IsTutorialFirstPowerupUpgradeShown();
        }

        // The yearbook button unlocks when the first unplayed level is index 4, or once the saved
        // max level reaches 4.
        if (lastFoundLevel == 4 || (progressStateModel.GetMaxLevel() >= 4))
        {
            if (!mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.YEARBOOK.ToString()))
            {
                mapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.YEARBOOK.ToString());
            }
            CheckHudButtons(true);
        }

        if (lastFoundLevel == TutorialMapUI.MapCharSelTutorialLevelIndex)
        {
            if (!mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.CHARACTER_SELECTION.ToString()))
            {
                mapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.CHARACTER_SELECTION.ToString());
            }
            CheckHudButtons(true);
            _waitWithPinAnim = !mapStateModel.IsTutorialFirstOpenCharacterSelectionShown();
        }

        // The select-hero popup opens only once. OnModalSelectHeroPopupAnimationOutFinished
        // records that it was seen and resumes the pin.
        if (lastFoundLevel == TutorialMapUI.MapShowSelectHeroPopupIndex && !mapStateModel.IsSelectHeroPopupShown())
        {
            _waitWithPinAnim = true;
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/SelectHeroPopup", IModalMaskType.Masked), true, false);
            modalSelectHeroPopupStarted.Dispatch();
        }

        if (lastFoundLevel == TutorialMapUI.MapGoToCorridorTutorialLevelIndex)
        {
            CheckHudButtons(true); // unlock buttons
        }
    }

    /// <summary>
    /// Shows only the segments near the scroll position. For example, a segment at local y 1000
    /// with height 800 stays active while scrollPos is between -1600 and 2100, that is, between
    /// 1000 - 2600 and 1000 + 800 + 300.
    /// </summary>
    private void Update()
    {
        // mapRect moves down as the map scrolls up, so the negated local y gives a scroll position
        // that rises with it.
        scrollPos = -mapRect.localPosition.y;

        for (int i = 0; i < instancedHills.Count; i++)
        {
            prefabPos = instancedHills[i].transform.localPosition.y;
            instancedHillPrefab = instancedHills[i].transform.GetComponent<MapPrefabElement>();
            if (scrollPos < prefabPos + instancedHillPrefab.height + 300 && scrollPos + 2600 > prefabPos)
            {
                if (!instancedHills[i].activeInHierarchy)
                {
                    instancedHills[i].SetActive(true);
                }
            }
            else
            {
                if (instancedHills[i].activeInHierarchy)
                {
                    instancedHills[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Scratch values used only inside Update, kept as fields across frames.
    /// </summary>
    private float scrollPos;
    private float prefabPos;
    private MapPrefabElement instancedHillPrefab;

    private int GetNextLevelIndex()
    {
        // Clamps at the last station. With 10 levels, map index 9 yields 9 again instead of 10.
        return _currentMapLevelIndex < allLevels.Count - 1 ? _currentMapLevelIndex + 1 : allLevels.Count - 1;
    }

    private bool NextLevelHasCraduationCap()
    {
        // Looks up the next station's displayed button text as a key in unlockDoorPoints.
        // ResolveAllLevels looks up the same dictionary by level name.
        return mapConfigData.unlockDoorPoints.ContainsKey(allLevels[GetNextLevelIndex()].GetComponent<LevelStation>().buttonText.text);
    }

    public bool _mapUnlocked;
    public bool _isPinInAnimation;

    // animate the pin up to the current level
    public void StartWithPinAnimation(float duration = 1f)
    {
        _isPinInAnimation = true;
        scrollRect.vertical = false;
        Debug.Log("PIN ANIMATION vertical to false");
        
        // An index equal to Count, one past the last station, is pulled back onto the last station
        // before it is used to index allLevels.
        if (_currentMapLevelIndex == allLevels.Count)
        {
            _currentMapLevelIndex--;
        }

        // tell character to move
        StartCoroutine(ShowCharacterCoroutine());

        scrollRect.content = null;
        _lvlButtonTo = allLevels[_currentMapLevelIndex].transform;
        
        _tmpVector3 = _lvlButtonTo.position;
		// The pin lands 0.5 above the button when the next level has a graduation cap and 0.3
		// above it otherwise, matching the offsets UpdatePinPositionOnMap uses.
		_tmpVector3.y += !NextLevelHasCraduationCap() ? _pinOffsetWithoutAnim.y : _pinOffsetWithAnim.y;

        _tweenConfig.position(_tmpVector3, false).setEaseType(GoEaseType.QuartInOut).onComplete(OnPinAnimationFinished);
        Go.to(mapPinPointer.transform, duration, _tweenConfig);
    }

    // tell the character prefab on the map to start moving
    private IEnumerator ShowCharacterCoroutine()
    {
        yield return new WaitForSeconds(0.1f);
        LevelCompleted.Dispatch();
    }

    /// <summary>
    /// Runs twice when a gift box is pending. The first pass flies the box to this object's
    /// position and scales it to 3. That tween's completion calls this method again with the box
    /// already cleared, and that second pass enables the buttons and may open the pre-level popup.
    /// </summary>
    private void OnPinAnimationFinished(AbstractGoTween tween)
    {
        scrollRect.content = mapRect;

        if (_currentUnlockGiftBox == null)
        {
            EnableAllMapAndUiButtons(true);

            // The pre-level popup opens for a level whose pin animation has not been recorded yet,
            // or right after the unlock popup closed. The level is recorded at the same moment, so
            // later loads skip the starting animation.
            if (!mapStateModel.IsFinishedPinAnimation(_currentGlobalLevelIndex) || _unlockPopupAnimOutFinished)
            {
                mapStateModel.AddLevelWithFinishedPinAnimation(_currentGlobalLevelIndex);

                // When the player closed the end screen, the pin still lands, but the pre-level
                // popup is skipped.
                if (!LevelLoader.Loader.isClickedOnCloseButtonOnEndScreen)
                {
                    ShowPreLevelPopup(allLevels[_currentMapLevelIndex].GetComponent<LevelStation>());
                }

                _unlockPopupAnimOutFinished = false;
            }
            scrollRect.vertical = true;
            Debug.Log("PIN ANIMATION vertical to true ");
        }
        else
        {
            GoTweenConfig boxTween = new GoTweenConfig();
            // Reparented to the map and moved to the last sibling so it draws above the other map
            // children while it flies.
            _currentUnlockGiftBox.parent = this.gameObject.transform;
            _currentUnlockGiftBox.SetAsLastSibling();
            Vector3 p = this.gameObject.transform.position;
			Vector3 pos = new Vector3(p.x, this.gameObject.transform.position.y, 0);
            boxTween.position(pos, false).setEaseType(GoEaseType.QuartInOut);
            // Hides the first child that ResolveAllLevels turned on for the current level's box.
            _currentUnlockGiftBox.GetChild(0).gameObject.SetActive(false);
            Go.to(_currentUnlockGiftBox, 1f, boxTween);

            GoTweenConfig boxTween2 = new GoTweenConfig();
            boxTween2.scale(3, false).setEaseType(GoEaseType.QuartInOut).onComplete(OnPinAnimationFinished);
            Go.to(_currentUnlockGiftBox, 1f, boxTween2);

            // Cleared before the scale tween completes, so the next pass takes the other branch.
            _currentUnlockGiftBox = null;

            scrollRect.vertical = false;
            Debug.Log("PIN ANIMATION vertical to false ");
        }

        // Cleared after each pass, including the first pass while the box tween is still running.
        _isPinInAnimation = false;
    }

    /// <summary>
    /// Disabling replaces _buttonStates with an empty list before the loop, so only states saved
    /// after that point are restored by a later enable. HUD buttons are handled separately by
    /// CheckHudButtons.
    /// </summary>
    private void EnableAllMapAndUiButtons(bool enable)
    {
        int i = 0;
        int length = 0;

        if (!enable)
        {
            _buttonStates = new List<ButtonState>();
        }

        for (i = 0, length = _buttonStates.Count; i < length; i++)
        {
            if (_buttonStates[i].parentGO != null)
            {
                _buttonStates[i].parentGO.SetActive(enable && _buttonStates[i].Visibility);
            }

            // Level buttons stay active even when disabled; they only lose interactability, so the
            // map keeps drawing them.
            _buttonStates[i].Button.gameObject.SetActive(_buttonStates[i].IsLevelButton || (enable && _buttonStates[i].Visibility));
            _buttonStates[i].Button.interactable = enable && _buttonStates[i].Interactable;
        }

        CheckHudButtons(enable);
    }

	/// <summary>
	/// Shows the shop's call-to-action mark only while the shop is unlocked and GuiManager reports
	/// an upgrade for sale. CheckHudButtons and OnCurrencyChanged set the same mark by a different
	/// test, so the last of these to run decides it.
	/// </summary>
	private void CheckHUD ()
	{
		UIMap.UIMapButtonPair shopButton = (hudButtons.Where((b) => b.enumValue == UIMap.UIMapButtons.SHOP )).FirstOrDefault ();
		if (shopButton != null) {
			UnityEngine.Debug.Log ("Shop button found in hud buttons");
			Button buttonWithActionMark = shopButton.button;
			if (buttonWithActionMark != null) {
				// The mark is a sibling of the button, looked up by name under the button's
				// parent.
				Transform callToAction = buttonWithActionMark.transform.parent.Find ("CallToActionMark");
				if (callToAction != null) {
					UnityEngine.Debug.Log ("Shop action mark found");
					callToAction.gameObject.SetActive (mapStateModel.HudButtonIsUnlocked (UIMap.UIMapButtons.SHOP.ToString ()) && GuiManager.IsUpgradeAvailableForPurchase ());
				} else {
					UnityEngine.Debug.Log ("Couldn't find shop action mark");
				}
			}
		} else {
			UnityEngine.Debug.Log ("Couldn't find shop button in hud buttons");
		}
	}

    /// <summary>
    /// Each HUD button, or its parent when hasParent is set, is active only when enable is true and
    /// its enum name is unlocked. The shop and character-selection marks are refreshed only on
    /// enable; disabling leaves them as they were.
    /// </summary>
    private void CheckHudButtons(bool enable)
    {
        UnityEngine.Debug.Log("Check HUD Buttons");
		for (int i = 0; i < hudButtons.Count; i++)
		{
            if (hudButtons[i].hasParent)
            {
                hudButtons[i].button.transform.parent.gameObject.SetActive(enable && mapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()));
            }
            else
            {
                hudButtons[i].button.transform.gameObject.SetActive(enable && mapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()));
            }

            if (hudButtons[i].enumValue == UIMap.UIMapButtons.SHOP)
			{
				if (enable)
				{
					_callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");
					if (_callToActionMark != null)
					{
						_callToActionMark.gameObject.SetActive(itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.SHOP, Currency.SOFT));
					}
				}
			}

			if (hudButtons[i].enumValue == UIMap.UIMapButtons.CHARACTER_SELECTION)
			{
				if (enable)
				{
					_callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");
					if (_callToActionMark != null)
					{
						_callToActionMark.gameObject.SetActive(itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.CHARACTER_SELECTION, Currency.SOFT));
					}
				}
			}
		}

        // The go-to-corridor button is turned on for every door except index 1, whether the HUD is
        // being enabled or disabled.
        if (LevelLoader.doorConfigData.index != 1)
        {
            tutorialMap.GoToCorridorButton.SetActive(true);
        }
  }

    /// <summary>
    /// Delayed 0.1 seconds so the pop sound starts just after the star particle.
    /// </summary>
    private IEnumerator PlayStarPopSound()
    {
        yield return new WaitForSeconds(0.1f);
        soundManager.PlaySound(CustomSoundMapping.Map.MapStarsAnimation, SoundLayer.Main, false);
    }

    /// <summary>
    /// Instantiates exactly two prefabs per door. For door index 3, indexMax is 3 * 2 - 1 = 5 and
    /// indexMin is 4, so mapPrefabs[4] and mapPrefabs[5] are built. Each segment's SetLevelNumbers
    /// appends its stations to allLevels and allGates.
    /// </summary>
    public void GenerateMap()
    {
        allLevels = new List<GameObject>();
        int currentLevelIndex = 0;
        float y = 0;
        instancedHills = new List<GameObject>();

        int totalPerDoor = 2;
        int indexMax =  LevelLoader.doorConfigData.index * totalPerDoor - 1;
        int indexMin = indexMax + 1 - totalPerDoor;

        for (int i = 0; i < mapPrefabs.Count; i++)
        {
            if (i >= indexMin && i <= indexMax)
            {
                GameObject map = Instantiate(mapPrefabs[i], Vector3.zero, Quaternion.identity);
                instancedHills.Add(map);

                MapPrefabElement mpe = map.transform.GetComponent<MapPrefabElement>();
                map.transform.SetParent(mapModelParent.transform);
                map.transform.localScale = Vector3.one;
                map.transform.localEulerAngles = Vector3.zero;
                // Segments stack upward: each sits at the running height plus its own
                // heightOffset, and the running height grows by its height. The z value of i * 2
                // orders them in depth.
                map.transform.localPosition = new Vector3(0, y + mpe.heightOffset, i * 2f);
                y += mpe.height;

                mpe.SetLevelNumbers(allLevels, allGates, gateIndexes);
            }
        }
    }

    /// <summary>
    /// Converts the previous level's button height into a normalized scroll value. Example with 20
    /// levels and _currentMapLevelIndex 10: the button y is 2000 and gives 0.44, the offset 2048 /
    /// 4547 / 2 is about 0.225, and deltaCount is 9 - 10 = -1. The result is 0.44 + 0.225 - 0.0225,
    /// about 0.643.
    /// </summary>
    private void ScrollMapOnCurrentLevelButton()
    {
        float mapHeight = 4547f;
        float scrollRectHeight = 2048;
        float levelButtonYcurrent = 0f;
        int playerCurrentLevelMapIndex = _currentMapLevelIndex - 1;

        for (int i = 0; i < allLevels.Count; i++)
        {
            if (playerCurrentLevelMapIndex == i)
            {
                levelButtonYcurrent = allLevels[i].GetComponent<RectTransform>().offsetMin.y + allLevels[i].transform.parent.localPosition.y;
                break;
            }
        }

        float normalizedY = levelButtonYcurrent / mapHeight;
        float normalizedOffset = scrollRectHeight / mapHeight / 2;
        // allLevels.Count / 2 is integer division here, while the next line divides by the float
        // 2f.
        int deltaCount = playerCurrentLevelMapIndex - allLevels.Count / 2;
        float deltaNomalized = normalizedOffset * deltaCount / (allLevels.Count / 2f);
        normalizedY += normalizedOffset;

        // Any of the last five stations pins the view to the top (1), and the first four pin it to
        // the bottom (0). When _currentMapLevelIndex is 0, the index is -1, no button matches and
        // the view goes to 0.
        if (playerCurrentLevelMapIndex >= allLevels.Count - 5 && playerCurrentLevelMapIndex <= allLevels.Count - 1)
        {
            normalizedY = 1;
        } else if (playerCurrentLevelMapIndex < 4)
        {
            normalizedY = 0;
        }
        else
        {
            normalizedY += deltaNomalized;
        }

        if (normalizedY > 1)
        {
            normalizedY = 1;
        }

        // scrollRect.content is null during a pin animation, because StartWithPinAnimation
        // detaches it. Scrolling is therefore done before the animation starts.
        if (scrollRect != null && scrollRect.content != null)
        {
            scrollRect.verticalNormalizedPosition = normalizedY;
        } else
        {
            Debug.LogError("Attempt to ScrollMapOnCurrentLevelButton with scrollRect == null or scrollRect.content == null");
        }
    }

    private void ShowDebugButtons()
    {
        winDebugButtonImage.gameObject.SetActive(true);
        backToCorridorDebugButton.SetActive(true);
        spendHeartDebugButton.SetActive(true);
        maxheartsDebugButton.SetActive(true);
    }

    /// <summary>
    /// Each panel request passes the current global level, and the request is made only if the
    /// model has no record of that panel at this level. Achievements are sent after both requests.
    /// </summary>
    private IEnumerator WaitToShowPromptScreens(float delay)
    {
        yield return new WaitForSeconds(delay);

        int maxLevelIndex = progressStateModel.GetMaxLevel();

        // if FB screen wasn't shown at this level, show it
        if (!mapStateModel.FBShowedAtLevel(_currentGlobalLevelIndex))
        {
            DevDebug.Log(">>>  FBShowedAtLevel.....");
            showPromptPanel.Dispatch(_currentGlobalLevelIndex);
        }

        // if RateUs screen wasn't shown at this level, show it
        if (!mapStateModel.RateUsShowedAtLevel(_currentGlobalLevelIndex))
        {
            DevDebug.Log(">>>  RateUsShowedAtLevel.....");
            showRateUsPanel.Dispatch(_currentGlobalLevelIndex);
        }

        SendAchievementData();
    }

    /// <summary>
    /// The thresholds add up: 250 stars completes the first two achievements, and 300 or more
    /// completes all three.
    /// </summary>
    private void SendAchievementData()
    {
        if (this.totalInGameEarnedStars >= 100)
        {
            achievementManager.Complete("So_Shiny");
        }

        if (this.totalInGameEarnedStars >= 200)
        {
            achievementManager.Complete("Shining_Bright");
        }

        if (this.totalInGameEarnedStars >= 300)
        {
            achievementManager.Complete("Star_Hoarder");
        }
    }

    /// <summary>
    /// Paints every station from saved stars in three passes. First, gates are reset to zero stars
    /// and the locked sprite. Then each level is painted while its stars are added to its gate's
    /// total. Finally, gates are shown as unlocked once their totals or a currency purchase allow
    /// it. lastFoundLevel and _currentGlobalLevelIndex are settled here.
    /// </summary>
    private void ResolveAllLevels()
    {
        totalInGameEarnedStars = 0;
        int previousLevelEarnedStars = -1;
        int currentGateIndex;
		for (currentGateIndex = 0; currentGateIndex < allGates.Count; ++currentGateIndex)
		{
			GameObject currentGate = allGates[currentGateIndex];
			LevelStation gateLevelStation = currentGate.GetComponent<LevelStation>();
			gateLevelStation.SetMapUI(this);
			// A gate's levelindex is its position in allGates, which ShowGatePopup and
			// UnlockGateWithCurrency use to index gateIndexes.
			gateLevelStation.levelindex = currentGateIndex;
			// Reset before the level pass adds to it, so repeated calls do not double the totals.
			gateLevelStation.gateStars = 0;
			if(currentGateIndex < gateRequirements.Length)
			{
				gateLevelStation.gateRequirements = gateRequirements[currentGateIndex];
			}
			// A gate starts with the locked sprite and stays tappable until the final pass finds
			// it unlocked.
			if(gateLevelStation.isGate)
			{
				gateLevelStation.button.image.sprite = gateSprite;
				gateLevelStation.button.interactable = true;
			}
		}
        int currentGateOfCurrentLevel = 0; //current gate of the level I'm trying to resolve

        int currentLevelIndex;
        for (currentLevelIndex = 0; currentLevelIndex < allLevels.Count; ++currentLevelIndex)
        {
            LevelStation levelStation = allLevels[currentLevelIndex].GetComponent<LevelStation>();
            levelStation.SetMapUI(this);
            mapConfigData = mapConfigModel.GetMapConfigById("Default");
            // A station's levelindex indexes levelNames directly, so it is a global index, not a
            // map position.
            levelName = mapConfigData.levelNames[levelStation.levelindex];

            GameElementData gameElementData = levelStateModel.GetLevelProgress(levelName, Game.LevelProgress.LEVEL_STARS);
            int currentLevelEarnedStars = gameElementData.value;

            // Moves at most one gate per level. With gateIndexes 5 and 10 and two gates, map
            // positions 1 to 5 count toward gate 0, and position 6 and later count toward gate 1.
            if((currentGateOfCurrentLevel < allGates.Count) &&
					((currentLevelIndex + 1) > gateIndexes[currentGateOfCurrentLevel])
			)
            {
                currentGateOfCurrentLevel += 1;
            }

            if (currentGateOfCurrentLevel < allGates.Count)
            {
                allGates[currentGateOfCurrentLevel].GetComponent<LevelStation>().gateStars += currentLevelEarnedStars;
            }

            totalInGameEarnedStars += currentLevelEarnedStars;

            // Stars 3, 2, 0, 0 make the third station's levelindex the last found level. A starred
            // station with index 99 or more also counts, so a fully starred final stretch still
            // yields a level.
            if (lastFoundLevel < 0)
            {
                //if this level has no stars..
                if (currentLevelEarnedStars == 0 || (currentLevelEarnedStars > 0 && levelStation.levelindex >= 99))
                {
                    lastFoundLevel = levelStation.levelindex;
                }
            }

            FillMapStars(levelStation, currentLevelEarnedStars);

            bool levelIsCurrentLevel = false;

            if (currentLevelEarnedStars > 0)
            {
                levelStation.button.image.sprite = vanquishedLevelSprite;
                levelStation.button.interactable = true;
                levelStation.InnerImage.sprite = CompletedLevelInnerImage;
            }
            else
            {
                //This level is the first next level that has no stars..
                if (currentLevelEarnedStars == 0 && (previousLevelEarnedStars > 0 || previousLevelEarnedStars == -1))
                {
                    // Levels under gate 0 are never blocked. Later levels need the gate before
                    // them to be unlocked, either by stars or by a currency purchase recorded in
                    // the model.
                    if (currentGateOfCurrentLevel == 0 ||
                        allGates[currentGateOfCurrentLevel - 1].GetComponent<LevelStation>().IsGateUnlocked(lastFoundLevel, gateIndexes) ||
						mapStateModel.IsGateUnlockedWithCurrency(currentGateOfCurrentLevel - 1)
                        )
                    {
                        levelStation.button.image.sprite = currentLevelSprite;
                        levelStation.button.interactable = true;
                        levelStation.InnerImage.sprite = CurrentLevelInnerImage;
                        levelIsCurrentLevel = true;
                        _currentGlobalLevelIndex = levelStation.levelindex;
                    }
                    else
                    {
                        levelStation.button.image.sprite = disabledLevelSprite;
                        levelStation.button.interactable = false;
                        levelStation.InnerImage.sprite = UncompletedLevelInnerImgae;
                    }
                }
                else
                {
                    levelStation.button.image.sprite = disabledLevelSprite;
                    levelStation.button.interactable = false;
					levelStation.InnerImage.sprite = UncompletedLevelInnerImgae;
                }
            }

            // A gift box is spawned only when the config names an unlock for this level and that
            // unlock is not owned yet. Once it is owned, any box left under the spawn point is
            // destroyed.
            string unlock = string.Empty;
            if (mapConfigData.unlocks.TryGetValue(levelName, out unlock) == true)
            {
				if (!mapStateModel.ItemIsUnlocked(unlock))
				{
					UnityEngine.Object prefab = Resources.Load("Prefabs/UnlockGiftBox");
					GameObject box = Instantiate(prefab) as GameObject;
                    levelStation.unlockGiftGroupId = unlock;
					box.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
						{
							OnClickHandlerUnlockGiftBox(levelStation);
						}
					);
					box.transform.parent = levelStation.unlockGiftBoxSpawnPoint.transform;
					// Pushed to z -147 in front of the station.
					box.transform.localPosition = new Vector3(0f, 0f, -147f);
                    box.transform.localScale = Vector3.one;

                    // On the current level, the box's first child is switched on and the box is
                    // kept for the pin sequence, which later flies it to the centre.
                    if (levelStation.levelindex == _currentGlobalLevelIndex && box.transform.GetChild(0) != null)
                    {
                        _currentUnlockGiftBox = box.transform;
                        _currentUnlockGiftBox.GetChild(0).gameObject.SetActive(true);
                    }

                    // The box is tappable only on the current level and only after a starred
                    // level. On the first station, previous stars are -1, so its box stays locked.
                    if (previousLevelEarnedStars >= 1 && levelIsCurrentLevel != false)
                    {
                        box.GetComponent<UnityEngine.UI.Button>().interactable = true;
                    }
                    else
                    {
                        box.GetComponent<UnityEngine.UI.Button>().interactable = false;
                    }

                    levelStation.unlockGiftBox = box;
				}
                else if (levelStation.unlockGiftBoxSpawnPoint.transform.childCount > 0)
                {
					Destroy(levelStation.unlockGiftBoxSpawnPoint.transform.GetChild(0).gameObject);
                }
            }

            // Shows a graduation cap when the config lists this level as a door unlock point, the
            // current level is above 0 and is not this station. _currentGlobalLevelIndex is read
            // mid-loop, so stations before the current one see its value from before this pass.
            if (mapConfigData.unlockDoorPoints.TryGetValue(levelName, out _unlockNextDoorkId) == true &&
                _currentGlobalLevelIndex > 0 && _currentGlobalLevelIndex != levelStation.levelindex)
            {
                UnityEngine.Object prefab = Resources.Load("Prefabs/GraduatingCapBox");
                GameObject box = Instantiate(prefab) as GameObject;
                if (box != null)
                {
                    box.transform.parent = levelStation.unlockGiftBoxSpawnPoint.transform;
                    box.transform.localPosition = new Vector3(0f, 0f, -1200f);
                    box.transform.localScale = Vector3.one;

                    int previousLevelIndex = 0;
                    previousLevelIndex = allLevels.IndexOf(levelStation.gameObject) - 1;

                    // The station just before the cap switches to the graduation sprite, replacing
                    // the sprite the level pass gave it.
                    allLevels[previousLevelIndex].GetComponent<LevelStation>().button.image.sprite = graduationLevelSprite;
                }
            }

            previousLevelEarnedStars = currentLevelEarnedStars;
        }

        // Runs after every level has added its stars, so IsGateUnlocked sees full totals. An
        // unlocked gate shows the open sprite and can no longer be tapped.
        for (currentGateIndex = 0; currentGateIndex < allGates.Count; ++currentGateIndex)
        {
            LevelStation gateLevelStation = allGates[currentGateIndex].GetComponent<LevelStation>();
            gateLevelStation.DisplayGateNumbers();
            if (gateLevelStation.IsGateUnlocked(lastFoundLevel, gateIndexes) ||
					mapStateModel.IsGateUnlockedWithCurrency(currentGateIndex)
				)
            {
                gateLevelStation.button.image.sprite = gateSpriteUnlocked;
                gateLevelStation.button.interactable = false;
            }
        }

        mapConfigData = mapConfigModel.GetMapConfigById("Default");
        // Reads the name at position allLevels.Count - 1 of levelNames. When that level has stars,
        // the top segment's MoreLevelsText is shown.
        levelName = mapConfigData.levelNames[allLevels.Count - 1];

        GameElementData lomData = levelStateModel.GetLevelProgress(levelName, Game.LevelProgress.LEVEL_STARS);
        int stars = lomData.value;
        if (stars > 0)
        {
            Transform lomText = instancedHills[instancedHills.Count - 1].transform.FindChild("MoreLevelsText");

            if (null != lomText)
            {
                lomText.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// True only when the first station on this map has no stars and the given level has no
    /// recorded pin animation. On a fresh map, both hold for level 0.
    /// </summary>
    private bool showStartingPinAnim(int currentGlobalLevelIndex)
    {
        // show the starting pin animation if this is the first time they are playing
        mapConfigData = mapConfigModel.GetMapConfigById("Default");
        levelName = mapConfigData.levelNames[allLevels[0].GetComponent<LevelStation>().levelindex];
        GameElementData levelData = levelStateModel.GetLevelProgress(levelName, Game.LevelProgress.LEVEL_STARS);
        return levelData.value == 0 && !mapStateModel.IsFinishedPinAnimation(currentGlobalLevelIndex);
    }

    /// <summary>
    /// Places the pin one station past the last starred one. Stars 3, 3, 0, 0 give map index 2. No
    /// stars give 0, and all four starred keep index 3. A single starred first station advances to
    /// 1, because the found flag sends it to the else branch.
    /// </summary>
    public void UpdatePinPositionOnMap()
    {
        _currentMapLevelIndex = 0;
        bool currentMapLevelIndexFound = false;
        for (int i = 0; i < allLevels.Count; i++)
        {
            LevelStation mapLevelIndexStation = allLevels[i].GetComponent<LevelStation>();
            mapConfigData = mapConfigModel.GetMapConfigById("Default");
            levelName = mapConfigData.levelNames[mapLevelIndexStation.levelindex];
            GameElementData lomData = levelStateModel.GetLevelProgress(levelName, Game.LevelProgress.LEVEL_STARS);
            if (lomData.value > 0)
            {
                _currentMapLevelIndex = i;
                currentMapLevelIndexFound = true;
            }
        }

        // && binds tighter than ||, so this reads as (index 0 and nothing found) or (last
        // station).
        if (_currentMapLevelIndex == 0 && !currentMapLevelIndexFound || _currentMapLevelIndex == allLevels.Count - 1)
        {
            _currentGlobalLevelIndex = allLevels[_currentMapLevelIndex].GetComponent<LevelStation>().levelindex;
        }
        else
        {
            _currentMapLevelIndex++;
            _currentGlobalLevelIndex = allLevels[_currentMapLevelIndex].GetComponent<LevelStation>().levelindex;
        }

        // If no stars are earned, do the pin animation
        if (showStartingPinAnim(_currentGlobalLevelIndex))
        {
            Debug.Log("START WITH PIN ANIMATION");
            ScrollMapOnCurrentLevelButton();
            StartWithPinAnimation(1);
        }
        else
        {
            // Once the pin animation for the current level is recorded, the pin rests over that
            // level. Otherwise it rests over the previous level, so the pending animation moves it
            // up one station. At map index 0 with nothing recorded, the pin is only lifted by the
            // offset.
            Transform parentPinPoint = null;
            if (_currentMapLevelIndex > 0)
            {
                parentPinPoint = allLevels[mapStateModel.IsFinishedPinAnimation(_currentGlobalLevelIndex) ? _currentMapLevelIndex : _currentMapLevelIndex - 1].transform;
            }
            else if (_currentMapLevelIndex == 0)
            {
                parentPinPoint = mapStateModel.IsFinishedPinAnimation(_currentGlobalLevelIndex) ? allLevels[0].transform : mapPinPointer.transform;
            }

            //Find out if you are not doing the intro Anim to set the pin offset
            pinOffset = !mapStateModel.IsFinishedPinAnimation(_currentGlobalLevelIndex) ?  _pinOffsetWithAnim : _pinOffsetWithoutAnim;
            pinOffset = !NextLevelHasCraduationCap() ? pinOffset : _pinOffsetWithAnim;

            mapPinPointer.transform.position = parentPinPoint.position + pinOffset;
        }
    }
    
    private Vector3 pinOffset = Vector3.zero;

    // update the images of the stars on the map
    private void FillMapStars(LevelStation levelStation, int currentLevelEarnedStars)
    {
        levelStation.star1.sprite = currentLevelEarnedStars >= 1 ? starOn : starOff;
        levelStation.star2.sprite = currentLevelEarnedStars >= 2 ? starOn : starOff;
        levelStation.star3.sprite = currentLevelEarnedStars >= 3 ? starOn : starOff;
        levelStation.stars.SetActive(currentLevelEarnedStars >= 1);

        levelStation.threeStarLights.SetActive(currentLevelEarnedStars >= 3);

        levelStation.star1.gameObject.SetActive(true);
        levelStation.star2.gameObject.SetActive(true);
        levelStation.star3.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns -1 when LevelLoader.levelName is empty; otherwise it returns IndexOf's result for
    /// that name in levelNames.
    /// </summary>
    private int GetReturnLevelIndex()
    {
        int index = -1;

        if (LevelLoader.levelName != "")
        {
            index = mapConfigData.levelNames.IndexOf(LevelLoader.levelName);
        }

        return index;
    }

    /// <summary>
    /// Waits for the particle effect, then puts the real star sprites back. It starts the pin
    /// animation only if no popup is being waited for.
    /// </summary>
    private IEnumerator WaitOnEndStarsEffectToFillStarsImage(LevelStation levelStation, int currentLevelEarnedStars, float wait)
    {
        yield return new WaitForSeconds(wait);

        FillMapStars(levelStation, currentLevelEarnedStars);

        if (!_waitWithPinAnim)
        {
            StartWithPinAnimation(1f);
        }
    }

    /// <summary>
    /// If the current level's pin animation is already recorded, this only re-enables the buttons.
    /// Otherwise it plays the particle on the station just below the current map index. When that
    /// index is outside allLevels, nothing happens here, including no pin animation.
    /// </summary>
    private void PlayStarsEffectOnMap()
    {
        if (mapStateModel.IsFinishedPinAnimation(_currentGlobalLevelIndex))
        {
            EnableAllMapAndUiButtons(true);
            return;
        }

        int index = 0;
        index = _currentMapLevelIndex - 1;
        LevelStation levelStation = null;

        for (int i = 0; i < allLevels.Count; i++)
        {
            if (index == i)
            {
                levelStation = allLevels[i].GetComponent<LevelStation>();
                break;
            }
        }

        if (levelStation != null)
        {
            // Reads the stars by map index from levelNames, where other methods use the station's
            // levelindex.
            int currentLevelEarnedStars = levelStateModel.GetLevelProgress(mapConfigData.levelNames[index], Game.LevelProgress.LEVEL_STARS).value;
            levelStation.stars.SetActive(true);
            levelStation.star1.gameObject.SetActive(false);
            levelStation.star2.gameObject.SetActive(false);
            levelStation.star3.gameObject.SetActive(false);

            GameObject starsEffect = Instantiate(starsEffectMapPrefab);
            starsEffect.transform.parent = levelStation.stars.transform;
            starsEffect.transform.localPosition = Vector3.zero;
            starsEffect.transform.localScale = Vector3.one;
            // Three stars on an effect prefab with two child particles drop to 2, so the particle
            // lookup below stays in range.
            if (currentLevelEarnedStars > starsEffect.transform.childCount)
            {
                currentLevelEarnedStars--;
            }

            if (currentLevelEarnedStars > 0)
            {
                StartCoroutine(PlayStarPopSound());
                // Only one particle plays: the child for the star count. Three stars use child 2.
                Transform star = starsEffect.transform.GetChild(currentLevelEarnedStars - 1);
                ParticleSystem starPartycle = star.gameObject.GetComponent<ParticleSystem>();
                star.gameObject.SetActive(true);
                starPartycle.Stop();
                starPartycle.Play();
                starPartycle.startLifetime = starPartycle.startLifetime;
            }

            StartCoroutine(WaitOnEndStarsEffectToFillStarsImage(levelStation, currentLevelEarnedStars, 1f));
        }
    }

    /// <summary>
    /// Along with the Start listeners, it removes RestorePurchaseComplete from the billing signal
    /// in case a restore is still pending.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        openPreLevelPopup.RemoveListener(OnOpenPreLevelPopup);
        energyChargeCompleteSignal.RemoveListener(OnEnergyChargeCompleteSignal);
        modelSyncCompletedSignal.RemoveListener(OnModelSyncCompletedSignal);
        currencyStateChanged.RemoveListener(OnCurrencyChanged);
        quitAppModalOpen.RemoveListener(OnOpenQuitAppPopup);
        restorePurchaseClicked.RemoveListener(RestorePurchase);
        gateUnlockWithCurrencySignal.RemoveListener(UnlockGateWithCurrency);
        preLevelPopupAnimationOutFinished.RemoveListener(OnPopupAnimationOutFinished);
        shopOpenedSignal.RemoveListener(OnShopOpenedSignal);
        shopClosedSignal.RemoveListener(OnShopClosedSignal);
        characterSelectionOpenedSignal.RemoveListener(OnCharacterSelectionOpenedSignal);
        characterSelectionClosedSignal.RemoveListener(OnCharacterSelectionClosedSignal);
        unlockPopupAnimationOutFinished.RemoveListener(OnUnlockPopupAnimationOutFinished);
        modalSelectHeroPopupAnimationOutFinished.RemoveListener(OnModalSelectHeroPopupAnimationOutFinished);
        rateUsAnimationOutFinished.RemoveListener(OnRateUsAnimationOutFinished);
        promptAnimationOutFinished.RemoveListener(OnPromptAnimationOutFinished);
        dailyRewardAnimationOutFinished.RemoveListener(OnDailyRewardAnimationOutFinished);
        fakeEmptyModalClosedSignal.RemoveListener(OnFakeEmptyModalClosedSignal);
        billingService.purchasesRestoredSignal.RemoveListener(RestorePurchaseComplete);

		UpdateCharacterIcon.RemoveListener (UpdateIcons);
		this.RefreshHudButtons.RemoveListener (CheckHUD);
    }

    private void CheckRewardsAfterLogingToFbAndOpenPrompt()
    {
        // Start already checks this flag before calling, so this repeats the check.
        if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
        {
            return;
        }

        // if logged in but FB item is not in inventory, give rewards
        if (generalServices.FacebookIsLogged() && inventoryStateModel.HasItem("FbConnect") == false)
        {
            generalServices.GiveTheFbRewardsToPlayer();
            // Grants the rewards first, then opens the prompt popup one second later through
            // WaitToShowFbPromptScreen.
            StartCoroutine(WaitToShowFbPromptScreen(1f));
        }
    }


    /// <summary>
    /// Sets _waitWithPinAnim so the pin resumes when the unlock popup finishes animating out.
    /// openPreLevel and unlockItemId are passed through to the popup.
    /// </summary>
    private void OpenUnlockPopup(bool openPreLevel, LevelStation levelStation, string unlockItemId = "")
    {
        _waitWithPinAnim = true;
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/UnlockPopup", IModalMaskType.Masked), true, false);
		unlockPopupModalStarted.Dispatch (openPreLevel, levelStation.unlockGiftGroupId, levelStation, unlockItemId);
    }

    /// <summary>
    /// The popup receives the gate's station, the last found level and the map position the gate
    /// follows.
    /// </summary>
    private void OpenGatePopup(LevelStation levelStation, int actualLevel, int beforeGateLevel)
    {
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/GatesListView", IModalMaskType.Masked), true, false);
        gatePanelModalStarted.Dispatch(levelStation, actualLevel, beforeGateLevel);
    }

    private void OpenPreLevelPopup(LevelStation levelStation)
    {
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PreLevelPopup", IModalMaskType.Masked), true, false);
        preLevelPopupModalStarted.Dispatch(levelStation.levelindex);
    }

    private void OpenOutOfLivesPopup()
    {
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/OutOfLivesPopup", IModalMaskType.Masked), true, false);
		outOfLivesPopupModalStarted.Dispatch ();
    }

	private void OpenGetMoreLivesPopup()
	{
		modalityManager.Add (new AppModalHandle("Prefabs/Popup/Map/GetMoreLivesPopup", IModalMaskType.Masked), true, false);
		getMoreLivesPopupModalStarted.Dispatch ();
	}

    /// <summary>
    /// Shows the shop window through GuiManager, then adds an unmasked empty modal and dispatches
    /// the shop signal with no tab and the currency that was short. The first visit also advances
    /// the map tutorial step.
    /// </summary>
    private void OpenShop(string insufficientCurrencyType = "")
    {
		GuiManager.ShowWindow ("Shop");

		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/Empty", IModalMaskType.NonMasked), false, false);
		shopModalStarted.Dispatch (ModalPopupShop.ShopTabs.NONE, insufficientCurrencyType);

        if (!mapStateModel.IsTutorialFirstPowerupUpgradeShown())
        {
            finishTutorialMapStep.Dispatch();
        }
    }

    private void OpenCharacterSelection()
    {
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/CharacterSelectionPopup", IModalMaskType.Masked), true, false);
		characterSelectionModalStarted.Dispatch ();

        if (!mapStateModel.IsTutorialFirstOpenCharacterSelectionShown())
        {
            finishTutorialMapStep.Dispatch();
        }
    }

    /// <summary>
    /// Debug-win path. Every station from the saved max level up to the tapped one is stored as
    /// won, with threeStarsScore and a star value of 2, and its gift unlock is granted. Only the
    /// tapped level also gets a won match, and ResolveAllLevels then redraws the map. With max
    /// level 3 and level 5 tapped, levels 3, 4 and 5 are written.
    /// </summary>
    private void UnlockAllLevelsBeforeThis(LevelStation levelStation)
    {
        string levelName = mapConfigData.levelNames[levelStation.levelindex];

        foreach (GameObject gameLevel in allLevels)
        {
            LevelStation currentLevelStationClicked = gameLevel.GetComponent<LevelStation>();
            if (currentLevelStationClicked.levelindex <= levelStation.levelindex && currentLevelStationClicked.levelindex >= progressStateModel.GetMaxLevel())
            {
                // Any written level above index 7 also unlocks the shop, yearbook and
                // character-selection HUD buttons.
                if (currentLevelStationClicked.levelindex > 7)
                {
                    if (!mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.SHOP.ToString()))
                    {
                        mapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.SHOP.ToString());
                    }

                    if (!mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.YEARBOOK.ToString()))
                    {
                        mapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.YEARBOOK.ToString());
                    }

                    if (!mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.CHARACTER_SELECTION.ToString()))
                    {
                        mapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.CHARACTER_SELECTION.ToString());
                    }
                }

                // set all levels before the current levels as completed
                string currentLevelName = mapConfigData.levelNames[currentLevelStationClicked.levelindex];
                LevelConfigData currentLevelConfigData = levelConfigModel.GetLevelConfigById(currentLevelName);

                int score = currentLevelConfigData.threeStarsScore;
                LevelStateData levelStateData = new LevelStateData();
                levelStateData.id = currentLevelName;
                levelStateData.score = score;
                GameElementData star = new GameElementData(GameElementType.State, Game.LevelProgress.LEVEL_STARS.ToString(), 2);
                levelStateData.progress.Add(star);
                star = new GameElementData(GameElementType.State, Game.LevelProgress.LEVEL_SCORE.ToString(), score);
                levelStateData.progress.Add(star);
                levelStateData.status = MatchStatus.Won;
                levelStateModel.SetLevel(levelStateData);

                //Set the level station for this current level clicked as won, activate all the 3 stars but just not show the stars.
                currentLevelStationClicked.button.image.sprite = vanquishedLevelSprite;
                levelStation.InnerImage.sprite = CompletedLevelInnerImage;
                currentLevelStationClicked.star1.sprite = starOn;
                currentLevelStationClicked.star2.sprite = starOn;
                currentLevelStationClicked.star3.sprite = starOn;

                if (currentLevelStationClicked.unlockGiftGroupId != string.Empty)
                {
                    mapStateModel.AddToUnlocked(currentLevelStationClicked.unlockGiftGroupId);
                    newStuffUnlocked.Dispatch(currentLevelStationClicked.unlockGiftGroupId);

                    ItemGroupConfigData groupDataForUnlock = itemGroupConfigModel.GetConfig(currentLevelStationClicked.unlockGiftGroupId);
                    ItemConfigData dataItemForUnlock = itemServices.GetItemForRefreshOrUnlock(groupDataForUnlock);
                    // Groups that cannot be upgraded give one of the chosen item directly.
                    if (!itemServices.isUpgradebale(groupDataForUnlock))
                    {
                        inventoryStateModel.IncreaseQuantity(dataItemForUnlock.id, 1);
                    }

                    if (groupDataForUnlock == null && dataItemForUnlock == null)
                        Debug.LogError("Trying to UpgradeToNextLevel with null values for groupDataForUnlock or dataItemForUnlock !");

                    // Removes the gift box under the spawn point now that its unlock has been
                    // granted.
                    Destroy(currentLevelStationClicked.unlockGiftBoxSpawnPoint.transform.GetChild(0).gameObject);
                }
            }

            if (currentLevelStationClicked.levelindex == levelStation.levelindex)
            {
                matchStateModel.StartMatchInLevel(levelName);
                matchStateModel.EndMatch(MatchStatus.Won);
            }
        }

        ResolveAllLevels();
    }

    /// <summary>
    /// True only when soft currency covers the first cost of the box item and the tutorial has
    /// reached UNLOCK_ME_SHOP_BUTTONS. With a price of 500, 600 coins and lastFoundLevel at the
    /// threshold, the result is true.
    /// </summary>
    private bool IsMysteryBoxAvailableInShop()
    {
        bool available = false;
        ItemConfigData summonTomConfig = itemConfigModel.GetConfig("MysteryBox");
        int price = summonTomConfig.costs[0].value;
        bool hasEnoughCurrency = currencyStateModel.GetCurrencyAmount(Currency.SOFT) >= price;
        bool isLastFoundGreaterOrEqualToUnlockMeShopsTutorialValue = lastFoundLevel >= TutorialMapUI.UNLOCK_ME_SHOP_BUTTONS;
        if (hasEnoughCurrency)
        {
            if (isLastFoundGreaterOrEqualToUnlockMeShopsTutorialValue)
            {
                available = true;
            }
        }

        return available;
    }

    /// <summary>
    /// The video button shows only when the video has not been used on today's day of year by
    /// server time and an ad is ready. A stored day of 45 hides it all of day 45.
    /// </summary>
    private void CheckIfVideoIsAvailable()
    {
		if(!mapStateModel.isEdgarVideoUsedToday(serverTime.GetLocalTime().DayOfYear))
		{
			if(rewardedAds.IsAdReady())
			{
				getMoneyButton.SetActive (true);
			}
			else
			{
				getMoneyButton.SetActive (false);
			}
		}
		else
		{
			getMoneyButton.SetActive(false);
		}
    }

    private void DisableSoundForVideoAd()
    {
        ToggleSoundState();
    }

    public void ToggleSoundState()
    {
        // soundWasON records that this class muted the music, and only then is it unmuted, so
        // calls must come in pairs around the ad and music the player muted stays muted.
        if (soundWasON == false && !soundManager.IsLayerMuted(SoundLayer.Music))
        {
            soundWasON = true;
            soundManager.MuteSoundLayer(SoundLayer.Music);
        }
        else if (soundWasON)
        {
            soundWasON = false;
            soundManager.UnMuteSoundLayer(SoundLayer.Music);
        }
    }

    private IEnumerator WaitToPulseEnergyHud(float wait)
    {
        yield return new WaitForSeconds(wait);
        energyHudAnimator.SetTrigger("Pulse");
    }

    /// <summary>
    /// Opens the prompt popup without a mask and with both flags set.
    /// </summary>
    private IEnumerator WaitToShowFbPromptScreen(float wait)
    {
        yield return new WaitForSeconds(wait);
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked), true, true);
		promptModalStarted.Dispatch(true, true);
    }

    /// <summary>
    /// Both cameras are toggled together, but only hudCamera is checked for null.
    /// </summary>
    private void EnableOrDisableMapAndHUDCameras(bool show)
    {
        if (hudCamera != null)
        {
            hudCamera.gameObject.SetActive(show);
            mapCamera.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Refreshes the shop and character-selection marks for buttons that are unlocked, using item
    /// availability for soft currency. The shop button's marker controller is then set from
    /// GuiManager, searching inactive children too.
    /// </summary>
    private void OnCurrencyChanged()
    {
        Debug.Log("OnCurrencyChange!");
        for (int i = 0; i < hudButtons.Count; i++)
        {
            if (hudButtons[i].enumValue == UIMap.UIMapButtons.SHOP && mapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()))
            {
                _callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");
                if (_callToActionMark != null)
                {
                    _callToActionMark.gameObject.SetActive(itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.SHOP, Currency.SOFT));
                }
            }

            if (hudButtons[i].enumValue == UIMap.UIMapButtons.CHARACTER_SELECTION && mapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()))
            {
                _callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");
                if (_callToActionMark != null)
                {
                    _callToActionMark.gameObject.SetActive(itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.CHARACTER_SELECTION, Currency.SOFT));
                }
            }
        }

		CallToActionMarkerController shopMarker = ShopButton.GetComponentInChildren<CallToActionMarkerController> (true);
		if(shopMarker != null) 
		{
			shopMarker.gameObject.SetActive (mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.SHOP.ToString()) && GuiManager.IsUpgradeAvailableForPurchase());
		}
		else
		{
			UnityEngine.Debug.Log("ShopButtonMarker is not available");
		}
    }

    /// <summary>
    /// Mutes the music and subscribes to the ad result before requesting the ad, so the result
    /// handler can restore the sound. A spent or unready video hides the button instead.
    /// </summary>
    public void OnClickHandlerWatchRewardVideo()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

		if (!mapStateModel.isEdgarVideoUsedToday(serverTime.GetLocalTime().DayOfYear))
		{
			if(rewardedAds.IsAdReady())
			{
				DisableSoundForVideoAd();
				rewardedAdResultSignal.AddListener(OnRewardVideoSignal);
				
				// The reward requested is one of the item that OnRewardVideoSignal grants.
				GameElementData videoReward = new GameElementData (GameElementType.Item, "SummonTom", 1);
				requestRewardedAdsSignal.Dispatch(videoReward);
			}
			else
			{
				getMoneyButton.SetActive(false);
			}
		}
		else
		{
			getMoneyButton.SetActive(false);
		}
    }

    /// <summary>
    /// Toggles debug-win mode. Turning it on saves each level's interactable flag and then makes
    /// every level tappable. Turning it off restores the saved flags, but only for levels at or
    /// above the saved max level.
    /// </summary>
    public void OnClickHandlerWinDebug()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

        if (winDebugEnabled)
        {
            foreach (KeyValuePair<int, bool> item in levelsButtonInteractableStatus)
            {
                // Levels below the max level stay tappable after debug mode ends.
                if (item.Key >= progressStateModel.GetMaxLevel())
                {
                    foreach (GameObject lvlstep in allLevels)
                    {
                        if (item.Key == lvlstep.GetComponent<LevelStation>().levelindex)
                        {
                            lvlstep.GetComponent<LevelStation>().button.interactable = item.Value;
                        }
                    }
                }
                
            }

            winDebugEnabled = false;
            winDebugButtonImage.color = Color.white;
            winDebugButtonImage.transform.GetChild(0).gameObject.GetComponent<Text>().color = Color.black;
        }
        else
        {
            // Each levelindex must be unique across the stations, since Dictionary.Add throws on a
            // repeated key.
            levelsButtonInteractableStatus.Clear();

            foreach (GameObject lvlstep in allLevels)
            {
                int levelIndex = lvlstep.GetComponent<LevelStation>().levelindex;
                bool inter = lvlstep.GetComponent<LevelStation>().button.interactable;
                levelsButtonInteractableStatus.Add(levelIndex, inter);
            }

            foreach (GameObject lvlstep in allLevels)
            {
                lvlstep.GetComponent<LevelStation>().button.interactable = true;
            }

            winDebugEnabled = true;
            winDebugButtonImage.color = Color.gray;
            winDebugButtonImage.transform.GetChild(0).gameObject.GetComponent<Text>().color = Color.white;
        }
    }

    public void OnClickHandlerBackOnCorridor()
    {
        // Stops the pending unlock-door check so its modal cannot open after the corridor starts
        // loading.
        if (_unlockScreenTimer != null) {
            _unlockScreenTimer.Kill ();
        }
        
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        if (_tutorialGoToCorridorStarted && !mapStateModel.IsTutorialGoToCorridorShown())
        {
            mapStateModel.SetTutorialGoToCorridorShown();
        }

        LevelLoader.LoadCorridor();
    }

    /// <summary>
    /// Opens the gate popup with the gate's gateIndexes entry as the map position it follows.
    /// </summary>
    public void ShowGatePopup(LevelStation station)
    {
        OpenGatePopup(station, lastFoundLevel, gateIndexes[station.levelindex]);
    }

    /// <summary>
    /// Acts only once the model records the currency unlock. The gate opens, and the station at map
    /// position gateIndexes of this gate becomes the current level. With an entry of 5,
    /// allLevels[5] becomes current, and the pin is placed 0.4 above it.
    /// </summary>
    public void UnlockGateWithCurrency(LevelStation station)
    {
        if (mapStateModel.IsGateUnlockedWithCurrency(station.levelindex))
        {
            station.button.image.sprite = gateSpriteUnlocked;
            station.button.interactable = false;
            int currentLevelIndex = gateIndexes[station.levelindex]; //The xp level bellow the graduation cap
            LevelStation currentStation = allLevels[currentLevelIndex].GetComponent<LevelStation>();
            currentStation.button.image.sprite = currentLevelSprite;
            currentStation.button.interactable = true;
            currentStation.InnerImage.sprite = CurrentLevelInnerImage;

            mapPinPointer.transform.position = currentStation.transform.position + new Vector3(0f, 0.4f, 0f);
            gatePanelAnimationOutFinished.Dispatch();
        }
    }

    /// <summary>
    /// Runs the deferred animation once and clears the flag, so further closed or animation-out
    /// signals do nothing.
    /// </summary>
    private void ContinueWithPinAnimation()
    {
        if (_waitWithPinAnim)
        {
            StartWithPinAnimation(1f);
            _waitWithPinAnim = false;
        }
    }

    public void ShowPreLevelPopup(LevelStation levelStation)
    {
        // Nothing opens until the door for this map is unlocked, nor for a level a locked gate keeps off.
        if (!_mapUnlocked || !levelStation.button.interactable)
        {
            return;
        }

        // Plays the tap sound here and the level sound at the end, whichever branch runs.
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        if (!winDebugEnabled)
        {
            // A level whose gift box has not been seen gets the unlock popup, with the pre-level
            // popup to follow, instead of going straight to the pre-level popup.
            if (levelStation.unlockGiftBox == null || (levelStation.unlockGiftBox != null && levelStation.unlockSeen))
            {
                this.OpenPreLevelPopup(levelStation);
            }
            else
            {
                OpenUnlockPopup(true, levelStation);
            }
        }
        else
        {
            UnlockAllLevelsBeforeThis(levelStation);
        }

        soundManager.PlaySound(CustomSoundMapping.Map.TapLevelOnMap, SoundLayer.Main, false);
    }

    public void OnClickHandlerEnergy()
    {
  
    }

    public void OnClickHandlerMessage()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/MessagePopup", IModalMaskType.Masked), true, false);
		messagesPopupModalStarted.Dispatch();
    }

    public void OnClickHandlerSettings()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/SettingsPopup", IModalMaskType.Masked), true, false);
        settingsPopupModalStarted.Dispatch();
    }

    public void OnClickHandlerEvents()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
    }

    public void OnClickHandlerGarfield()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        // Before the tutorial reaches UNLOCK_ME_SHOP_BUTTONS, tapping shows the tutorial message
        // instead of character selection. A negative lastFoundLevel skips the message.
        if (lastFoundLevel >= 0 && lastFoundLevel < TutorialMapUI.UNLOCK_ME_SHOP_BUTTONS)
        {
            tutorialMap.TutorialMessageUnlockButtons();
        }
        else
        {
            OpenCharacterSelection();
        }
    }

    public void OnClickHandlerYearBook()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/AllCharactersPopUp", IModalMaskType.Masked), true, true);
		modalYearBookStarted.Dispatch();
    }

    public void OnClickHandlerShop()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        // Same gating as the character button: the tutorial message before the threshold,
        // otherwise the shop with no currency hint.
        if (lastFoundLevel >= 0 && lastFoundLevel < TutorialMapUI.UNLOCK_ME_SHOP_BUTTONS)
        {
            tutorialMap.TutorialMessageUnlockButtons();
        }
        else
        {
            OpenShop(string.Empty);
        }
    }

    /// <summary>
    /// Opens the unlock popup without a following pre-level popup. It re-enables vertical
    /// scrolling, which the first pass of OnPinAnimationFinished turned off.
    /// </summary>
    public void OnClickHandlerUnlockGiftBox(LevelStation levelStation)
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        OpenUnlockPopup(false, levelStation);
        
        scrollRect.vertical = true;
        Debug.Log("PIN ANIMATION vertical to true");
    }

    /// <summary>
    /// Starts the match on the level after lastFoundLevel and loads the Game scene directly.
    /// </summary>
    public void OnClickHandlerGoToNextLevel()
    {
        DevDebug.LogDralara("+++ GoToNextLevel");
        matchStateModel.StartMatchInLevel(lastFoundLevel + 1);
		SceneManager.LoadScene("Game");
    }

    public void OnClickHandlerDebugMaxHearts()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        energySystemService.ChargeEnergy(energySystemService.MaxEnergy, false);
    }

    public void OnClickHandlerDebugSpendHeart()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        energySystemService.ConsumeEnergy(1);
    }

    private void OnOpenPreLevelPopup(LevelStation levelStation)
    {

    }
    
    /// <summary>
    /// A watched ad grants one reward item, records today's day so the button stays hidden, shows
    /// the reward popup and sends analytics. Watched or not, the handler unsubscribes itself and
    /// calls ToggleSoundState to undo the mute.
    /// </summary>
    public void OnRewardVideoSignal(bool watched, GameElementData reward)
    {
        if (watched)
        {
            inventoryStateModel.IncreaseQuantity("SummonTom", 1);

            mapStateModel.setDayEdgarVideoWatched(serverTime.GetLocalTime().DayOfYear);
			modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RewardNotificationPopup", IModalMaskType.Masked), true, true);
			rewardNotificationPopupModalStarted.Dispatch ();
            getMoneyButton.SetActive(false);

            analytics.RVWatchedEvent("MAP UI VIDEO REWARD");
            TransactionItemData transactionItemData = new TransactionItemData(1, "SummonTom", "TomToken");
            TransactionItemData[] transactions = new TransactionItemData[] { transactionItemData };
            VirtualCurrencyData[] virtualCurrencyDataArray = new VirtualCurrencyData[] { };
            analytics.RewardCollectedEvent("MAP UI VIDEO REWARD", transactions, virtualCurrencyDataArray, false);
        }
        
        rewardedAdResultSignal.RemoveListener(OnRewardVideoSignal);
        ToggleSoundState();
    }

    private void OnEnergyChargeCompleteSignal()
    {
        StartCoroutine(WaitToPulseEnergyHud(1f));
    }

    /// <summary>
    /// Clears the remembered level name, then reloads either the map or the first level, as
    /// LevelLoader decides.
    /// </summary>
    private void OnModelSyncCompletedSignal()
    {
        LevelLoader.levelName = string.Empty;
        if (LevelLoader.Loader.LoadMapAfterFirstLevel())
        {
            LevelLoader.LoadMap();
        }
        else
        {
			LevelLoader.Loader.matchStateModel.StartMatchInLevel (LevelLoader.Loader.firstLevelName);
            LevelLoader.LoadLevel();
        }
    }

    /// <summary>
    /// The map and HUD cameras stay off while the shop is open, and the close signals turn them
    /// back on.
    /// </summary>
    private void OnShopOpenedSignal()
    {
        EnableOrDisableMapAndHUDCameras(false);
    }

    private void OnShopClosedSignal()
    {
        EnableOrDisableMapAndHUDCameras(true);
        ContinueWithPinAnimation();
    }

	private void OnFakeEmptyModalClosedSignal()
	{
		EnableOrDisableMapAndHUDCameras(true);
		ContinueWithPinAnimation();
	}

    private void OnCharacterSelectionOpenedSignal()
    {
        EnableOrDisableMapAndHUDCameras(false);
    }

    private void OnCharacterSelectionClosedSignal()
    {
        EnableOrDisableMapAndHUDCameras(true);
        ContinueWithPinAnimation();
    }

    public void RefreshScoreDataOnSceneLoad()
    {
        // Sends at least 1, so a player with max level 0 reports "1".
        int levelStars = Math.Max(progressStateModel.GetMaxLevel(), 1);
        
        socialSync.RefreshRelationsScores(levelStars.ToString());
    }

    private void OnOpenQuitAppPopup()
    {
        OpenQuitAppDialog();
    }

    /// <summary>
    /// The quit dialog opens only when no other modal is present.
    /// </summary>
    private void OpenQuitAppDialog()
    {
        if (!modalityManager.IsModalPresent)
        {
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/QuitAppPopup", IModalMaskType.Masked), true, false);
			quitAppModalStarted.Dispatch();
        }
    }

    /// <summary>
    /// On Android only, restores purchases once per install when online. The PurchasesRestored flag
    /// in PlayerPrefs stays 0 until RestorePurchaseComplete sets it.
    /// </summary>
    private void CheckRestorePurchases()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            UnityEngine.Debug.Log("<<<++ MapUI Try CheckRestorePurchases for Android PurchasesRestored = " + PlayerPrefs.GetInt("PurchasesRestored", 0));
            if (networkCheck.HasInternetConnection() && PlayerPrefs.GetInt("PurchasesRestored", 0) == 0)
            {
                IBillingService service = this.billingService;
                service.RestorePurchases();
                UnityEngine.Debug.Log("<<<++ MapUI CheckRestorePurchases RestorePurchases and susc on RestorePurchaseComplete");
                billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);
            }
        }
    }

    /// <summary>
    /// Unsubscribes from restorePurchaseClicked whether or not there is a connection, so later
    /// clicks on this map do nothing.
    /// </summary>
    public void RestorePurchase()
    {
        UnityEngine.Debug.Log("<<<++ MapUI RestorePurchase");
        if (networkCheck.HasInternetConnection())
        {
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RestoringPurchasesPopup", IModalMaskType.Masked), true, true);
            billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);
            billingService.RestorePurchases();
        }

        restorePurchaseClicked.RemoveListener(RestorePurchase);
    }

    /// <summary>
    /// Runs the restore only when online, the restore has not been done yet and the social service
    /// reports an authenticated player.
    /// </summary>
    public void AutoRestorePurchase()
    {
        if (networkCheck.HasInternetConnection() && PlayerPrefs.GetInt("PurchasesRestored", 0) == 0 && socialService.IsAuthenticated)
        {
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RestoringPurchasesPopup", IModalMaskType.Masked), true, true);
            billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);
            billingService.RestorePurchases();
        }
    }

    /// <summary>
    /// Whatever the done flag says, it marks the restore as done, asks the shop to refresh, closes
    /// the restoring popup and unsubscribes.
    /// </summary>
    public void RestorePurchaseComplete(bool done)
    {
        UnityEngine.Debug.Log("<<<++ MapUI RestorePurchaseComplete");
        ModalPopupShop.refreshAfterPurchasesRestored = true;
        PlayerPrefs.SetInt("PurchasesRestored", 1);
        restoringPurchasesCloseModal.Dispatch();
        billingService.purchasesRestoredSignal.RemoveListener(RestorePurchaseComplete);
    }

    private void GoToCorridorTutorial()
    {
        _tutorialGoToCorridorStarted = true;
        tutorialMap.StartGoToCorridorTutorial();
    }

    /// <summary>
    /// At the go-to-corridor tutorial level, before that tutorial is seen, this starts the tutorial
    /// and returns, so the pin animation keeps waiting.
    /// </summary>
    private void OnUnlockPopupAnimationOutFinished()
    {
        if (lastFoundLevel == TutorialMapUI.MapGoToCorridorTutorialLevelIndex && !mapStateModel.IsTutorialGoToCorridorShown())
        {
            GoToCorridorTutorial();
            return;
        }

        _unlockPopupAnimOutFinished = true;
        ContinueWithPinAnimation();
    }

    /// <summary>
    /// Refreshes the pin for the chosen hero before the deferred animation moves it, then records
    /// the popup as shown.
    /// </summary>
    private void OnModalSelectHeroPopupAnimationOutFinished()
    {
        SetPinPointerSprite();
        ContinueWithPinAnimation();
        mapStateModel.SetSelectHeroPopupShown();
    }

    private void OnRateUsAnimationOutFinished()
    {
        ContinueWithPinAnimation();
    }

    private void OnPromptAnimationOutFinished()
    {
        ContinueWithPinAnimation();
    }

    private void OnDailyRewardAnimationOutFinished()
    {
        ContinueWithPinAnimation();
    }
        
    private void OnPopupAnimationOutFinished()
    {

    }

    /// <summary>
    /// Losing focus with energy not full arms the report. Regaining focus with full energy shows
    /// the max-energy popup once and disarms it.
    /// </summary>
    private void OnApplicationFocus(bool inFocus)
    {
        if (inFocus)
        {
            if (energySystemService.IsEnergyFull && shouldReportFullEnergy)
            {
                shouldReportFullEnergy = false;
                modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/NotificationMaxEnergyPopup", IModalMaskType.Masked), true, true);
				energyRestoredPopupModalStarted.Dispatch();
            }
        }
        else
        {
            if (!energySystemService.IsEnergyFull)
            {
                shouldReportFullEnergy = true;
            }
        }
    }

    private void UpdateIcons()
    {
        meButtonIcone.sprite = (GameDefinitions.selectedCheater != GameDefinitions.Cheaters.TOM) ? tammy : tom;
        SetPinPointerSprite();
    }

    private void SetButtonsVisivility(bool visibility)
    {
        if (MeButton != null)
        {
            MeButton.gameObject.SetActive(visibility);
        }

        if (ShopButton != null)
        {
            ShopButton.gameObject.SetActive(visibility);
        }

        if (CatalogButton != null)
        {
            CatalogButton.gameObject.SetActive(visibility);
        }
    }

    /// <summary>
    /// Sets _currentMapLevelIndex to the last station with stars, without advancing to the next
    /// one. With no starred station the value is left unchanged, which on the first Start is the
    /// field default of 0.
    /// </summary>
    private void CalculateIndex() 
    {
       
        for (int i = 0; i < allLevels.Count; i++)
        {
            LevelStation mapLevelIndexStation = allLevels[i].GetComponent<LevelStation>();
            mapConfigData = mapConfigModel.GetMapConfigById("Default");
            levelName = mapConfigData.levelNames[mapLevelIndexStation.levelindex];
            GameElementData lomData = levelStateModel.GetLevelProgress(levelName, Game.LevelProgress.LEVEL_STARS);
            if (lomData.value > 0)
            {
                _currentMapLevelIndex = i;
            }
        }
    }
}
