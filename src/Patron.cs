/*
 * Runs one seated customer through a level of the haircut game: its mood, blocking, leaving
 * announcements, haircut progress and respawn, all driven by injected game signals. Awake
 * subscribes handlers to those signals and OnDestroy removes them. OnLevelInitialized calls
 * Initialize, which resets per-level state, picks a hairstyle and creates the type-specific
 * helper. Per-frame work runs through the multicast updater delegate, and signal handlers swap its
 * targets: GameplayUpdater during play, EndAnimationsUpdater after a win or loss, and
 * RespawnCooldownUpdater after a finished haircut. Feeding progress flows from ProcessFeeding to
 * the hero and the feedingUpdate signal, and OnFeedingEnded advances the haircut phase and
 * progress counter after each finished cycle.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using TabTale.Plugins.DranoNex;
using CommonPlayerData;
using CustomQos;


/// <summary>
/// A GameView whose Start reads config, seat and visual directly, so those must be assigned before
/// Unity calls Start.
/// </summary>
public class Patron : TabTale.GameView {
	/// <summary>
	/// Only IDLE and FEEDING are ever assigned, through the private SwitchState; isFeeding tests
	/// for FEEDING.
	/// </summary>
	public enum State {
		IDLE,
		FEEDING,
		TELEPORTING_OUT,
		TELEPORTING_IN,
		SLEEPING
	};
	
	
	State state;
	/// <summary>
	/// Per-frame callback type; updater holds a multicast chain of these that Update invokes.
	/// </summary>
	delegate void Updater();
	
	/// <summary>
	/// Signals and services filled by injection; Awake adds listeners to many of them, so they must
	/// already be set when Awake runs.
	/// </summary>
	[Inject]
	public GameplayStarted gameplayStarted {get;set;}
	
	[Inject]
	public FeedingStarted feedingStarted {get;set;}
	
	[Inject]
	public FeedingUpdate feedingUpdate {get;set;}
	
	[Inject]
	public HaircutCompleted HaircutCompleted {get;set;}
	
	[Inject]
	public FeedingEnded feedingEnded {get;set;}
	
	[Inject]
	public IncreaseScore increaseScore {get;set;}
	
	[Inject]
	public LevelInitialized levelInitialized {get;set;}
	
	[Inject]
	public LevelWon levelWon {get;set;}
	
	[Inject]
	public LevelFailed levelFailed {get;set;}
	
	[Inject]
	public LevelEndAnimationsStarted levelEndAnimationsStarted {get;set;}
	
	[Inject]
	public ReviveStart reviveStart {get;set;}
	
	[Inject]
	public ReviveSuccess reviveSuccess {get;set;}
	
	[Inject]
	public ReviveFailed reviveFailed {get;set;}
	
	[Inject]
	public ShowEndScreen showEndScreen {get;set;}
	
	[Inject]
	public EndScreenAnimationInFinished endScreenAnimationInFinished {get;set;}
	
	[Inject]
	public PatronSwitchMood patronSwitchMood {get;set;}
	
	[Inject]
	public PatronAngered patronAngered {get;set;}
	
	[Inject]
	public PatronBlockingStarted patronBlockingStarted {get;set;}
	
	[Inject]
	public PatronBlockingEnded patronBlockingEnded {get;set;}
	
	[Inject]
	public AlertWatcher alertWatcher {get;set;}
	
	[Inject]
	public PatronStartedBlinking patronStartedBlinking {get;set;}
	
	[Inject]
	public PatronLeft patronLeft {get;set;}
	
	[Inject]
	public PowerUpStarted powerupStarted {get;set;}
	
	[Inject]
	public PowerUpFinished powerupFinished {get;set;}
	
	[Inject]
	public GeneralParameterConfigModel generalParameterConfig {get;set;}
	
	[Inject]
	public IncreaseBonusScore increaseBonusScore {get;set;}
	
	[Inject]
	public TeleportationSucceeded teleportationSucceeded {get;set;}
	
	[Inject]
	public SoundManager soundManager {get;set;}
	
	[Inject]
	public AchievementManager achievementManager {get;set;}
	
	[Inject]
	public TutorialStepStarted tutorialStepStarted {get;set;}
	
	[Inject]
	public TutorialStepFinished tutorialStepFinished {get;set;}
	
	[Inject]
	public SpriteStorage	SpriteStorage {get;set;}
	
	[Inject]
	public HairstyleConfigModel	HairstylesConfigModel {get;set;}
	
	[Inject]
	public LevelDropSoftCurrency levelDropSoftCurrency {get;set;}
	
	[Inject]
	public GameStorage GameStorage {get;set;}
	
	/// <summary>
	/// Taken in Start from the first child of visual; hand checks and the stand, block and reset
	/// triggers use it.
	/// </summary>
	[HideInInspector]
	public Animator animator;
	
	[HideInInspector]
	public PatronConfigData	config;
	
	/// <summary>
	/// Runtime counters for this patron: feed time, mood, successive feed count and the anger and
	/// blocking cooldowns.
	/// </summary>
	[HideInInspector]
	public PatronData	data = new PatronData();
	
	/// <summary>
	/// Type helper created in Initialize for BABY, WIZARD, SLEEPER or ALIEN and left unassigned for
	/// other types; every use checks it for null first.
	/// </summary>
	[HideInInspector]
	public IPatronSpecific specific;
	
	public Transform	visual;
	public Transform	angryFX;
	public Transform	cryingFX;
	public Transform	teleportFX;
	public Transform	dissapearFX;	
	public FaceController faceController;
	public SpriteRenderer Hair;
	public Transform	DefaultHairstyleHolder;
	[HideInInspector]public Image	EmoticonIcon;
	[HideInInspector]public GameObject patronStateHUD;
	[HideInInspector]public Transform checkMark;
	[HideInInspector]public Transform xMark;
	[HideInInspector]public Transform redGlowWhenLeaving;

	[HideInInspector]public Animator emoticonPulseAnimator;
	/// <summary>
	/// Set in OnFeedingStarted when fullScoreChangeFactor is exactly 1 or -0.5; nothing in this
	/// class sets them back to false.
	/// </summary>
	public bool doublePointsRandomlyFactor;
	public bool halfPointsRandomlyFactor;
	/// <summary>
	/// Fraction of the meal score added to each meal; it stays 0 unless the random roll in Start
	/// hits.
	/// </summary>
	private float fullScoreChangeFactor;

	[HideInInspector]
	public Seat seat;
	
	/// <summary>
	/// Seconds after a win before the stand trigger fires; OnLevelWon copies it into turnTimer.
	/// </summary>
	[HideInInspector]
	public float turnDelay;

	/// <summary>
	/// A negative value means no turn is pending, because TurningUpdate counts down only while the
	/// value is at least 0.
	/// </summary>
	float turnTimer = -1f;
	/// <summary>
	/// Hashed animator state names, compared with shortNameHash on layer 0 to tell whether the hand
	/// is down or raised.
	/// </summary>
	int sittingState = Animator.StringToHash("Sitting");
	int blockingState = Animator.StringToHash("Blocking");
	/// <summary>
	/// -1 means the default haircut is showing; 0 to phases.Count-1 index a phase sprite;
	/// phases.Count or more means the final haircut.
	/// </summary>
	int _currentHaircutPhaseIndex = -1;
	
	PatronStateUI stateUI;
	/// <summary>
	/// Drops any feeding progress this patron has built up.
	/// </summary>
	public void PlayerLeaving() {
		data.feedTime = 0f;
	}
	Updater updater;
	
	LevelData levelData;
	/// <summary>
	/// Counts down to leaving. It is held at leavingAnnouncementDuration until the blinking
	/// announcement starts, then runs below zero to trigger PatronLeave.
	/// </summary>
	float leaveTimer;
	float leavingAnnouncementDuration;
	/// <summary>
	/// Fraction of the announcement taken by one blink, computed as 1 / NumBlinksBeforeLeave.
	/// </summary>
	float oneBlinkDurationParam;
	float blinkHiddenToShownTimeRatio;
	bool startedBlinking;
	static bool blinkingPatronDone;
	
	/// <summary>
	/// Counts down while an angry patron is being fed; the alert fires when it crosses zero.
	/// </summary>
	float angryAlertTimer;
	/// <summary>
	/// Seconds the anger particle effect has left to stay on.
	/// </summary>
	float angryFXTimer;
	float angryAlertDelay = 0.2f;
	static float angryFXDuration = 2f;
    /// <summary>
    /// Feeds left before the patron starts blocking; reloaded from numMealsTilBlock.
    /// </summary>
    int numFeedsToBlock;
	[HideInInspector]
	public bool blocking;
	
	HairstyleConfigData _currentHairstyleConfig = null;
	/// <summary>
	/// The cursor and the trailing element used by the weighted hairstyle pick in InitHairStyle.
	/// </summary>
	Pair<string, int> _currentElement = null;
	Pair<string, int> _previousElement = null;
	/// <summary>
	/// True during the first stop-leaving tutorial step; while it is set, GameplayUpdater skips
	/// LeavingUpdate.
	/// </summary>
	bool _stopBlinkingDuringTutorial;

	Text _kissingProgressCounterText;
	/// <summary>
	/// Finished feed cycles toward the current haircut, shown as counter/total.
	/// </summary>
	int _kissingProgressCounter;
	int _totalDifficulty;
	/// <summary>
	/// Wait after a finished haircut before the patron reappears, and the time counted so far.
	/// </summary>
	float _respawnTime;
	float _respawnTimeLeft;

	GameObject _defaultHaircut;
	GameObject _finalHaircut;
	GameObject _sleepModeDryer;
	
	GameObject _patronEmoticonStateHolder;
	PatronEmoticonState _patronEmoticonState;
	GameObject _completedHaircutCoinsEffect;

	/// <summary>
	/// The opaque colours are saved once, so the counter text can switch between full colour while
	/// fed and the faded versions otherwise.
	/// </summary>
	Color _kissingProgressCounterTextColor;
	Color _kissingProgressCounterTextOutlineColor;
	Color _kissingProgressCounterTextColorTransparent;
	Color _kissingProgressCounterTextOutlineColorTransparent;

	/// <summary>
	/// Adding Empty first means the delegate always has a target when Update invokes it, even after
	/// the other updaters are removed. OnDestroy removes each handler added here.
	/// </summary>
	protected override void Awake() {
		
		base.Awake();
		updater += Empty;
		
		gameplayStarted.AddListener(OnGameplayStarted);
		feedingStarted.AddListener(OnFeedingStarted);
		feedingEnded.AddListener(OnFeedingEnded);
		levelInitialized.AddListener(OnLevelInitialized);
		levelWon.AddListener(OnLevelWon);
		levelFailed.AddListener(OnLevelFailed);
		levelEndAnimationsStarted.AddListener(OnLevelEndAnimationsStarted);
		
		reviveStart.AddListener(OnReviveStart);
		reviveSuccess.AddListener(OnReviveSuccess);
		reviveFailed.AddListener(OnReviveFailed);
		showEndScreen.AddListener(OnShowEndScreen);
		endScreenAnimationInFinished.AddListener(OnEndScreenAnimationInFinished);

		powerupFinished.AddListener(OnPowerupFinished);
		powerupStarted.AddListener(OnPowerupStarted);
		tutorialStepStarted.AddListener(OnTutorialStepStarted);
		tutorialStepFinished.AddListener(OnTutorialStepFinished);
		
	}

	private int _currentHaircutStepNumber;
	/// <summary>
	/// Unsubscribes so signals stop calling into a destroyed object, and destroys the HUD instance,
	/// which is parented under a separate holder and not under this patron.
	/// </summary>
	protected override void OnDestroy() {
		
		gameplayStarted.RemoveListener(OnGameplayStarted);
		feedingStarted.RemoveListener(OnFeedingStarted);
		feedingEnded.RemoveListener(OnFeedingEnded);
		levelInitialized.RemoveListener(OnLevelInitialized);
		levelWon.RemoveListener(OnLevelWon);
		levelFailed.RemoveListener(OnLevelFailed);
		levelEndAnimationsStarted.RemoveListener(OnLevelEndAnimationsStarted);
		
		reviveStart.RemoveListener(OnReviveStart);
		reviveSuccess.RemoveListener(OnReviveSuccess);
		reviveFailed.RemoveListener(OnReviveFailed);
		showEndScreen.RemoveListener(OnShowEndScreen);
		endScreenAnimationInFinished.RemoveListener(OnEndScreenAnimationInFinished);

		powerupFinished.RemoveListener(OnPowerupFinished);
		powerupStarted.RemoveListener(OnPowerupStarted);
		tutorialStepStarted.RemoveListener(OnTutorialStepStarted);
		tutorialStepFinished.RemoveListener(OnTutorialStepFinished);
		Destroy(patronStateHUD);
	}
	
	protected override void Start () {
		base.Start ();

		// The animator sits on the first child of visual, so visual needs at least one child.
		animator = visual.GetChild(0).GetComponent<Animator>();

		// Only multi-point meals get the random bonus. rnd runs 1..100, so a chance of 30 hits for
		// 30 of 100 values. percentChangePoints 100 gives factor 1 (double), -50 gives -0.5 (half).
		if (config.scorePerMeal > 1 && config.chanceToChangeFullPoints > 0) 
		{
			int rnd = UnityEngine.Random.Range(1, 101);
			if(rnd <= config.chanceToChangeFullPoints)
			{
				fullScoreChangeFactor = config.percentChangePoints/100.0f;
			}
		}

		// The default haircut is created once per patron and parented under
		// DefaultHairstyleHolder; InitHairStyle later turns it back on.
		if (config.defaultHairstyle != string.Empty)
		{
			_defaultHaircut = Instantiate(GameStorage.Get(config.defaultHairstyle));
			SetOnDefaultHolder(_defaultHaircut, config.defaultHairstyle);
		}

		// Only sleepers get the dryer. It is created hidden, and SetDryerOnHead turns it on and
		// off.
		if (config.type == PatronConfigData.Type.SLEEPER)
		{
			_sleepModeDryer = Instantiate(GameStorage.Get("SleepModeDryer"));
			SetOnDefaultHolder(_sleepModeDryer, "SleepModeDryer");
			_sleepModeDryer.SetActive(false);
		}

		// Sets EmoticonIcon and the progress counter text, which Initialize and InitHairStyle use,
		// so Start has to run before OnLevelInitialized.
		SetupPatronEmoticonState();
		// Resets the state that delays the start of leaving announcements.
		delayedBlinking = false;
		startingRandomDelay = 0;
		startingRandomDelayTimer = 0;
	}

	private int _totalWheel;
	
	/// <summary>
	/// Resets per-level state from config: state, mood, blocking counters, respawn timing and the
	/// leaving timers. It then picks a hairstyle and creates the type helper.
	/// </summary>
	void Initialize() {
		
		SwitchState(State.IDLE);
		
		data.mood	= config.initialMood;
		SetEmoticonBasedOnMoodAndModifiers();
		data.blockingCooldown = config.blockingDuration;
		
		_respawnTime = config.nextPatronTime;
		_respawnTimeLeft = 0.0f;
		
		if(config.numMealsCalmToAnnoyed == 0)
		{
			Debug.LogError("INVALID PARAMETER: " + name + " mealsToAnnoy is 0");
		}
		
		startedBlinking = false;
		blocking		= false;
		SetVisibility(true, true);
		numFeedsToBlock = config.numMealsTilBlock;

		xMark.gameObject.SetActive(false);
		checkMark.gameObject.SetActive(false);

		// Leaving is set up only for patrons whose config allows it; GameplayUpdater checks
		// canLeave again before it calls LeavingUpdate.
		if (config.canLeave)
		{
			leavingAnnouncementDuration = generalParameterConfig.GetFloat("LeavingAnnouncementDuration", 0);

			// These checks only log, and the timer is still set up with the given values.
			if (config.leaveTime.min > config.leaveTime.max)
			{
				Debug.LogError("ERROR: Patron " + name + " Leave Time min is greater than max!");
			}
			else if (config.leaveTime.min < leavingAnnouncementDuration || config.leaveTime.max < leavingAnnouncementDuration)
			{
				Debug.LogError("ERROR: Patron " + name + " Leave Time min or max cannot be less than leavingAnnouncementDuration in General Parameters!");
			}
			
			// Starts from the shared disappearance start time plus 0.01 to 0.05 s, so patrons with
			// the same start time get slightly different timers.
			leaveTimer	= GetRandomStartLeaveTime();
			
			// The first eligible patron to initialize whose config id appears in the level's
			// patron list claims the stop-leaving tutorial role. Sleepers and wizards are skipped,
			// and the choice is stored on Game.game where all patrons share it.
			if(Game.game.patronForStopLeavingTutorialChosen == null)
			{
				for(int i = 0; i < Game.game.level.patrons.Count; i++)
				{
					if(Game.game.level.patrons[i].patronName == this.config.id)
					{
						if(config.type != PatronConfigData.Type.SLEEPER && config.type != PatronConfigData.Type.WIZARD)
						{
							Game.game.patronForStopLeavingTutorialChosen = this.config;
							break;
						}
					}
				}
			}
			
			// In a FIRST_TO_FINISH stop-leaving tutorial, the chosen patron counts down from 1 s
			// instead of the shared start time.
			if(Game.game.patronForStopLeavingTutorialChosen != null && Game.game.patronForStopLeavingTutorialChosen == config)
			{
				if(Game.game.level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH &&
					Game.game.level.tutorialType == TutorialLevel.TutorialLevelType.STOP_LEAVING)
				{
					leaveTimer = 1.0f;
				}
				
			}
			

			int numBlinks = generalParameterConfig.GetInt("NumBlinksBeforeLeave", 0);
			blinkHiddenToShownTimeRatio = generalParameterConfig.GetFloat("BlinkHiddenToShownTimeRatio", 0);
			
			// Example: 4 blinks gives 0.25, so each blink takes a quarter of the announcement.
			oneBlinkDurationParam = 1.0f / numBlinks;
			
		}

		InitHairStyle();

		// Types not listed here leave specific as it was.
		switch (config.type)
		{
			case PatronConfigData.Type.BABY:
				specific = new PatronSpecificBaby(this);
				break;
			case PatronConfigData.Type.WIZARD:
				specific = new PatronSpecificWizard(this);
				break;
			case PatronConfigData.Type.SLEEPER:
				specific = new PatronSpecificSleeper (this);
				break;
			case PatronConfigData.Type.ALIEN:
				specific = new PatronSpecificAlien (this);
				break;
		}
	}

	/// <summary>
	/// Parents an instantiated prefab under DefaultHairstyleHolder at unit scale and zero local
	/// offset; for a null instance it only logs the prefab name.
	/// </summary>
	private void SetOnDefaultHolder(GameObject element, string prefabName)
	{
		if (element != null)
		{
			element.transform.parent = DefaultHairstyleHolder;
			element.transform.localScale = Vector3.one;
			element.transform.localPosition = Vector3.zero;
		}
		else
		{
			Debug.Log(prefabName + " couldn't be found");
		}
	}
	
	/// <summary>
	/// Resets haircut progress, destroys the previous final haircut and picks a new hairstyle by
	/// weight from the level's list. It returns early, changing nothing, when the hairstyle model
	/// has no configs.
	/// </summary>
	private void InitHairStyle()
	{
		if (HairstylesConfigModel.GetAllHairstyleConfigs().Count == 0)
		{
			return;
		}
		
		RemoveFinalHaircut();
		
		// Brings back the default haircut and hides the phase sprite after an earlier haircut hid
		// them.
		if (_defaultHaircut != null && !_defaultHaircut.activeSelf)
		{
			_defaultHaircut.SetActive(true);
			Hair.gameObject.SetActive(false);
		}
		
		_currentHairstyleConfig = null;
		_kissingProgressCounter = 0;
		_currentHaircutPhaseIndex = -1;

		// Weighted pick: each element's Second is its weight, and rnd in 1..100 must fall inside
		// that element's running-total range. Example: weights 30, 50, 20 with rnd 60 fail the
		// first range of 1..30 and fall in the second, which reaches 80. Because rnd already
		// passed the earlier total, the lower-bound test against _previousElement.Second always
		// holds.
		int rnd = UnityEngine.Random.Range(1, 101);
		int total = 0;
		
		// Clearing it makes the first pass of the loop take the else branch.
		_currentElement = null;
		
		for(int i = 0; i < Game.game.level.HairStyles.Count; i++)
		{
			if(_currentElement != null)
			{
				_currentElement = Game.game.level.HairStyles[i];
				if (rnd >= _previousElement.Second && rnd <= (total + _currentElement.Second))
				{
					_currentHairstyleConfig = HairstylesConfigModel.GetConfig(_currentElement.First);
					break;
				}
				_previousElement = _currentElement;
			}
			else
			{
				_currentElement = Game.game.level.HairStyles[i];
				_previousElement = _currentElement;
				if (rnd >= 1 && rnd <= (_currentElement.Second))
				{
					_currentHairstyleConfig = HairstylesConfigModel.GetConfig(_currentElement.First);
					break;
				}
			}
			total += _currentElement.Second;
		}
		
		// Nothing matches when the weights add up to less than rnd, so the first listed hairstyle
		// is used. Example: weights 30 and 40 with rnd 85.
		if (_currentHairstyleConfig == null && Game.game.level.HairStyles.Count > 0)
		{
			_currentElement = Game.game.level.HairStyles[0];
			_currentHairstyleConfig = HairstylesConfigModel.GetConfig (_currentElement.First);
		}
		
		if (_currentHairstyleConfig != null)
		{
			// +1 is for the last step (when the final haircut is shown)
			_totalDifficulty = _currentHairstyleConfig.difficulty + config.difficulty + 1;
			// Example: hairstyle difficulty 3 and patron difficulty 2 give 6, so the text starts
			// at 0/6 and six finished feed cycles complete the haircut.
			_kissingProgressCounterText.text = _kissingProgressCounter + "/" + _totalDifficulty;
			
			if (_currentHairstyleConfig.finalHairstyle != string.Empty)
			{
				// The final haircut is kept hidden until OnFeedingEnded completes the haircut.
				_finalHaircut = Instantiate(GameStorage.Get(_currentHairstyleConfig.finalHairstyle));
				
				// We expect all hairstyles to have a final face
				if (_finalHaircut != null) 
				{
					_finalHaircut.transform.parent = DefaultHairstyleHolder;
					_finalHaircut.transform.localScale = Vector3.one;
					_finalHaircut.transform.localPosition = Vector3.zero;
					_finalHaircut.SetActive(false);
				} 
				else
				{
					Debug.LogError(_currentHairstyleConfig.finalHairstyle + " couldn't be found!");
				}
			}
		}
		else
		{
			Debug.LogError("For Patron " + this.gameObject.name + " _currentHairstyleConfig is null, rnd: " + rnd);
		}
	}

	/// <summary>
	/// With true, hides every haircut visual and shows the sleeper's dryer. With false, restores
	/// the visual that matches _currentHaircutPhaseIndex: with 3 phases, -1 shows the default, 0 to
	/// 2 the phase sprite and 3 or more the final haircut. The false branch reads
	/// _currentHairstyleConfig.phases, so a hairstyle must already be picked.
	/// </summary>
	public void SetDryerOnHead(bool enable)
	{
		if (enable)
		{
			// If the dryer is enabled then hide hair styles
			if (_defaultHaircut != null)
			{
				_defaultHaircut.SetActive(false);
			}

			if (_finalHaircut != null)
			{
				_finalHaircut.SetActive(false);
			}
			
			if (Hair != null)
			{
				Hair.gameObject.SetActive(false);
			}

			if (_sleepModeDryer != null)
			{
				_sleepModeDryer.SetActive(true);
				
				// The sound plays only when a dryer exists, which is only for sleepers.
				soundManager.PlaySound(CustomSoundMapping.Map.PatronBlocking, SoundLayer.Main, false);
			}
		}
		else
		{
			// Return it to the current haircut/final haircut
			if (_defaultHaircut != null)
			{
				// We want to change it to normal hair only on the first haircut phase - when starting to feed wizard
				// If the feeding was interupted (by a blocker) we want to show the previous state (e.g. a final haircut or something
				_defaultHaircut.SetActive(_currentHaircutPhaseIndex == -1);
			}

			if (_finalHaircut != null)
			{
				_finalHaircut.SetActive(_currentHaircutPhaseIndex >= _currentHairstyleConfig.phases.Count);
			}
			
			if (Hair != null)
			{
				// We want to show current haircut or final face (but not a default one)
				Hair.gameObject.SetActive(_currentHaircutPhaseIndex > -1 && _currentHaircutPhaseIndex < _currentHairstyleConfig.phases.Count);
			}

			if (_sleepModeDryer != null)
			{
				_sleepModeDryer.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Builds the emoticon HUD from the Patron_Emoticon_State prefab under the scene object
	/// PatronEmoticonStateHolder, placed at the seat's position. It caches the icon, the coin
	/// effect and the counter text. The counter starts faded: white at 0.8 alpha and the outline at
	/// 0.4 alpha.
	/// </summary>
	private void SetupPatronEmoticonState()
	{
		_kissingProgressCounter = 0;
		
		patronStateHUD = Instantiate (GameStorage.Get("Patron_Emoticon_State"));
		_patronEmoticonStateHolder = GameObject.Find("PatronEmoticonStateHolder");
		patronStateHUD.transform.parent = _patronEmoticonStateHolder.transform;
		patronStateHUD.transform.localScale = Vector3.one;
		patronStateHUD.transform.position = seat.transform.position;

		_patronEmoticonState = patronStateHUD.GetComponent<PatronEmoticonState>();
		
		if (_patronEmoticonState != null)
		{
			EmoticonIcon = _patronEmoticonState.EmoticonIcon;
			_completedHaircutCoinsEffect = _patronEmoticonState.CompletedHaircutCoinsEffect;
			_kissingProgressCounterText = _patronEmoticonState.KissingProgressCounterText;
			
			_kissingProgressCounterTextColor = _kissingProgressCounterText.color;
			_kissingProgressCounterTextOutlineColor = _kissingProgressCounterText.GetComponent<Outline>().effectColor;
			_kissingProgressCounterTextColorTransparent = new Color (1, 1, 1, 0.8f);
			_kissingProgressCounterTextOutlineColorTransparent = new Color (_kissingProgressCounterTextOutlineColor.r, _kissingProgressCounterTextOutlineColor.g, _kissingProgressCounterTextOutlineColor.b, 0.4f);

			_kissingProgressCounterText.color = _kissingProgressCounterTextColorTransparent;
			_kissingProgressCounterText.GetComponent<Outline>().effectColor = _kissingProgressCounterTextOutlineColorTransparent;

			SetPatronEmoticonVisibility(false);
		}
		
		// The pulse animator is optional on the icon; OnFeedingEnded sets its pulse trigger.
		if (EmoticonIcon.GetComponent<Animator>() != null)
		{
			emoticonPulseAnimator = EmoticonIcon.GetComponent<Animator>();
		}
	}

	public void SetPatronEmoticonVisibility(bool enable)
	{
		EmoticonIcon.gameObject.SetActive(enable);
	}
	
	/// <summary>
	/// Example: a shared start time of 10 s gives a value from 10.01 to 10.05 s.
	/// </summary>
	public float GetRandomStartLeaveTime() {
		return Game.game.patronDissapearancesStartTime + UnityEngine.Random.Range(0.01f, 0.05f);
	}
	
	/// <summary>
	/// A random time between the configured min and max, used after a prevented leave or a revive.
	/// </summary>
	public float GetNextRandomLeaveTime() {
		return UnityEngine.Random.Range(config.leaveTime.min, config.leaveTime.max);
	}
	
	void Empty() {}
	
	/// <summary>
	/// Runs whichever updaters are chained right now; with only Empty left, the frame does nothing.
	/// </summary>
	void Update() {
		updater();
	}

	/// <summary>
	/// Random wait before an announcement starts: delayedBlinking records that the wait was rolled,
	/// and the timer adds up frame time against it.
	/// </summary>
	bool delayedBlinking;
	float startingRandomDelay;
	float startingRandomDelayTimer;
	/// <summary>
	/// Per-frame play logic. While feeding, and if the helper allows it, progress advances unless
	/// the patron is blocking, and an angry patron's alert timer runs. When neither feeding nor
	/// blocking, the mood cools toward config.initialMood. The anger effect timer, the helper and
	/// the leaving countdown are updated afterwards.
	/// </summary>
	void GameplayUpdater() {

		if(isFeeding())
		{
			if(specific == null || specific.CanFeed())
			{
				if(!isBlocking())
				{
					ProcessFeeding();
				}

				if(isAngry())
				{
					CheckAngryAlertTimer();
				}
			}
		}
		else if(!isBlocking())
		{
			// An annoyed patron calms only if it started CALM; an angry one calms if it started
			// CALM or ANNOYED, so a patron that starts angry stays angry.
			if(isAnnoyed() && config.initialMood == PatronConfigData.Mood.CALM)
			{
				CalmDownFromAnnoyed();
			}
			else if(isAngry())
			{
				if(config.initialMood == PatronConfigData.Mood.CALM || config.initialMood == PatronConfigData.Mood.ANNOYED)
				{
					CalmDownFromAnger();
				}
			}
		}

		// Hides the anger effect once its timer runs out; at zero the SetActive(false) call
		// repeats every frame.
		if(angryFXTimer > 0)
		{
			angryFXTimer -= UnityEngine.Time.deltaTime;
		}
		else
		{
			angryFXTimer = 0f;
			angryFX.gameObject.SetActive(false);
		}
		
		if(specific != null)
		{
			specific.Update();
		}
		
		if(config.canLeave && !_stopBlinkingDuringTutorial)
		{
			LeavingUpdate();
		}
	}
	void EndAnimationsUpdater() {
		TurningUpdate();
	}
	
	/// <summary>
	/// Runs each frame while an angry patron is fed. prevAlertTimer makes the alert fire on one
	/// frame only, when the timer drops from above 0 to 0 or below. Example: with the 0.2 s delay
	/// and 0.016 s frames it fires on the 13th frame, then stays quiet until the timer is set back
	/// to angryAlertDelay.
	/// </summary>
	void CheckAngryAlertTimer()
	{
		float prevAlertTimer = angryAlertTimer;
		if(isFeeding())
		{
			angryAlertTimer -= UnityEngine.Time.deltaTime;
		}
		else
		{
			angryAlertTimer = angryAlertDelay;
		}
		
		//	trigger alert only once, when timer reaches 0 from positive value
		if(angryAlertTimer <= 0 && prevAlertTimer > 0)
		{
			//	re-targeting an angry patron should be quieter
			if (Game.game.watcherBeam.lastTargetedPatron != this && !Game.game.powerupManager.isPookieActive())
			{
				patronAngered.Dispatch(this);
			
				angryFX.gameObject.SetActive(true);
		
				soundManager.PlaySound(CustomSoundMapping.Map.PatronAngerStart, SoundLayer.Main, false);
				angryFXTimer = angryFXDuration;
			
				// In ANGER_MANAGEMENT mode the watcher alert is not sent, but the anger signal,
				// effect and sound still fire.
				if(Game.game.level.gameMode != GameDefinitions.GameModes.ANGER_MANAGEMENT)
				{
					alertWatcher.Dispatch(this);
				}
			}
		}
	}
	

	/// <summary>
	/// Drives the leave countdown and blinking announcement, and pauses entirely while blocking.
	/// Before blinking, the timer is held at leavingAnnouncementDuration until this patron may
	/// announce, a short random wait passes and the patron is neither sleeper nor wizard. Once
	/// blinking, the timer keeps running and the patron leaves when it drops below 0.
	/// </summary>
	void LeavingUpdate() {

		if(blocking)
			return;

		if(leaveTimer >= 0) {
			leaveTimer -= UnityEngine.Time.deltaTime;
			
			if(!startedBlinking)
			{
				// Holding the timer here means a patron that has to wait its turn still gets the
				// full announcement once it starts.
				if(leaveTimer < leavingAnnouncementDuration)
				{
					leaveTimer = leavingAnnouncementDuration;	//	delay
				}
				else if(leaveTimer > leavingAnnouncementDuration)
				{
					return;
				}

				if(Game.game.level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH &&
					Game.game.level.tutorialType == TutorialLevel.TutorialLevelType.STOP_LEAVING &&
					Game.game.patronForStopLeavingTutorialChosen != null && Game.game.patronForStopLeavingTutorialChosen == config)
				{
					//	first feed, leavingAnnouncementDuration will begin at start of blinking (clock will show up)
				}
				else if(!Game.game.canNextPatronStartBlinking())  // is there already another patron announcing?
				{
					return;
				}

				//	sequentialize announcements
				if(!delayedBlinking)
				{
					startingRandomDelay = UnityEngine.Random.Range(0.01f, 0.2f);
					delayedBlinking = true;
				}

				startingRandomDelayTimer += Time.deltaTime;
				if(startingRandomDelayTimer < startingRandomDelay)
				{
					return;
				}
				
				//	no leaving for special patrons
				if(config.type == PatronConfigData.Type.SLEEPER || config.type == PatronConfigData.Type.WIZARD)
				{
					// Sleepers and wizards return here every frame, so their timer stays held and
					// they never blink or leave.
					return;
				}

				// Once set, this block is skipped until PreventFromLeaving or a revive clears the
				// flag.
				startedBlinking = true;

				patronStartedBlinking.Dispatch(this);
		
			}
			
			if(startedBlinking)
			{
				//	pulsating
				if (leaveTimer <= leavingAnnouncementDuration) {
					// Example: a 2 s announcement, 4 blinks of 0.25 each, ratio 0.3 and leaveTimer
					// 1.3. Then 0.7 s have passed, which is 0.35 of the announcement and 1.4
					// blinks; the fraction 0.4 is above 0.3, so the visual shows. A fraction at or
					// below the ratio flattens it to zero height.
					float timeSinceAnnouncement = leavingAnnouncementDuration - leaveTimer;
					float timePulsating = timeSinceAnnouncement / leavingAnnouncementDuration;
					float blinkCount = timePulsating / oneBlinkDurationParam;
					float blinkCounterFraction = blinkCount - Mathf.Floor(blinkCount);

					DevDebug.Log("<color=yellow>   shown: " + (blinkCounterFraction > blinkHiddenToShownTimeRatio) + "</color>");
					
					if(blinkCounterFraction > blinkHiddenToShownTimeRatio)
					{
						visual.localScale = new Vector3(1, 1, 1);
					}
					else
					{
						visual.localScale = new Vector3(1, 0, 1);
					}
					
					bool blinkGlow = blinkCounterFraction > blinkHiddenToShownTimeRatio;
					// The red glow follows the shown phase, but only in FIRST_TO_FINISH mode.
					blinkGlow = blinkGlow && Game.game.level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH;

					redGlowWhenLeaving.gameObject.SetActive(blinkGlow);
				}
			}
		}
		else if(startedBlinking)		//	leaving
		{
			if(gameObject.activeSelf)
				PatronLeave();
		}
	}

	/// <summary>
	/// Frees the seat in both directions, clears effects, deactivates the object so Update stops,
	/// hides the emoticon and dispatches patronLeft.
	/// </summary>
	void PatronLeave()
	{
		seat.patron	= null;
		seat		= null;

		RemoveEffects();
		gameObject.SetActive(false);
		SetPatronEmoticonVisibility(false);

		patronLeft.Dispatch(this);
	}

	/// <summary>
	/// Fires the stand trigger and the poof sound once, when turnTimer counts down past 0, then
	/// sets it back to -1.
	/// </summary>
	void TurningUpdate() {
		if(turnTimer >= 0f) {
			
			turnTimer -= UnityEngine.Time.deltaTime;
			if(turnTimer <= 0f) {
				animator.SetTrigger("stand");
				turnTimer = -1f;
				
				soundManager.PlaySound(CustomSoundMapping.Map.WizardPoof, SoundLayer.Main, false);
			}		
		}
	}

	// Process feeding
	void ProcessFeeding () {
		// Progress is frame time scaled by the hero's speed-up, turned into t = feedTime /
		// mealDuration and capped at 1. Example: mealDuration 2 s and factor 1.5 give feedTime 1.5
		// and t 0.75 after 1 s. This method does not end the cycle; it only passes t on.
		data.feedTime += UnityEngine.Time.deltaTime * Game.game.hero.feedingSpeedupFactor();
		
		float t = data.feedTime / config.mealDuration;
	
		if(t > 1f) {
			t = 1f;
		}
		
		if(specific != null) {
			specific.FeedingUpdate();
		}

		Game.game.hero.Feeding(t);
		
		
		
		feedingUpdate.Dispatch(t, this);
	}

	/// <summary>
	/// Resets feed time, counts the feed toward mood changes, then dispatches the meal score.
	/// Example: scorePerMeal 5 with doublePoints gives 10; factor 1 adds 10 for 20, and factor -0.5
	/// adds -5 for 5. Without doublePoints, 5 at -0.5 adds (int)-2.5, which truncates to -2, giving
	/// 3.
	/// </summary>
	public void CompleteFeedingCycle () {
		data.feedTime = 0f;
		data.succesiveFeedsCount ++;
		ManageMoodsAfterCompletingFeedCycle();
		
		int scoreIncrease = config.scorePerMeal;
		if(config.doublePoints) {
			scoreIncrease *= 2;
		}

		if(specific == null || (specific != null && specific.allowedChangingFullPoints()))
		{
			scoreIncrease += (int)(scoreIncrease * fullScoreChangeFactor);
		}
		
		increaseScore.Dispatch(scoreIncrease);
	}
	
	/// <summary>
	/// Moves the mood one step up when the feed count reaches the threshold; ANGRY is the top and
	/// stays as it is. Each step resets the count and loads the anger cooldown that the calm-down
	/// methods later spend.
	/// </summary>
	void ManageMoodsAfterCompletingFeedCycle() 
	{
		switch (data.mood) 
		{
			case PatronConfigData.Mood.CALM:
				// While Pookie is active, mood does not change and succesiveFeedsCount is not
				// reset, so the count can pass the threshold; the first feed after Pookie then
				// moves the mood up.
				if(Game.game.powerupManager.isPookieActive())
				{
					return;
				}
				
				// Moods move up once the count reaches the threshold, so a numMealsCalmToAnnoyed of 0
				// (logged in Initialize) annoys on the first feed.
				if(data.succesiveFeedsCount >= config.numMealsCalmToAnnoyed) 
				{
					data.succesiveFeedsCount = 0;
					data.angerCooldown = config.angerCooldown;
					SwitchMood(PatronConfigData.Mood.ANNOYED);
				}
				break;

			case PatronConfigData.Mood.ANNOYED:
				if(Game.game.powerupManager.isPookieActive())
				{
					return;
				}
				
				if(data.succesiveFeedsCount >= config.numMealsAnnoyedToAngry)
				{
					data.succesiveFeedsCount = 0;
					data.angerCooldown = config.angerCooldown;
					SwitchMood(PatronConfigData.Mood.ANGRY);
					// Arms the alert, so CheckAngryAlertTimer fires after angryAlertDelay of
					// continued feeding.
					angryAlertTimer = angryAlertDelay;
				}
				break;

			case PatronConfigData.Mood.ANGRY:
				break;
		}
	
	}
	
	/// <summary>
	/// Counts feeds down to blocking. Example: numMealsTilBlock 3 starts blocking on the third
	/// call; with 0 the counter never passes the &gt; 0 test. At blocking the patron hides with the
	/// disappear effect and blockingCooldown is loaded; CalmDownFromBlocking reloads the counter.
	/// </summary>
	public void DecreaseBlockingCounter() {
		
		if(numFeedsToBlock > 0) {
			--numFeedsToBlock;
			if(numFeedsToBlock == 0) {
				AnimatorStateInfo	info = animator.GetCurrentAnimatorStateInfo(0);
				blocking = true;

				data.blockingCooldown = config.blockingDuration;
				SetVisibility(false, false);
				soundManager.PlaySound(CustomSoundMapping.Map.PatronBlockDeny, SoundLayer.Main, false);

				patronBlockingStarted.Dispatch(this);

				if(config.type == PatronConfigData.Type.WIZARD)
				{
					achievementManager.IncreaseProgress("You_shall_not_pass", 1);
				}

			}
		}
	}
	
	/// <summary>
	/// Refills blockingCooldown to the full duration; the blocking flag is set only when layer 0 is
	/// not already in the Blocking state.
	/// </summary>
	public void RestartBlockingCooldown() {
		DevDebug.Log("PISS OFF");
		if(animator.GetCurrentAnimatorStateInfo(0).shortNameHash != blockingState) {
			blocking = true;
		}
		
		data.blockingCooldown = config.blockingDuration;
	}
	
	public void PissOff() {}
	
	public void AngerPatron() {}

	/// <summary>
	/// Spends angerCooldown only while Pookie is inactive; when it runs out, the feed count clears
	/// and the mood returns to config.initialMood.
	/// </summary>
	void CalmDownFromAnnoyed() {
		if(Game.game.powerupManager.isPookieActive())
		{
			return;
		}
		
		data.angerCooldown -= UnityEngine.Time.deltaTime;
		if(data.angerCooldown <= 0f) {
			data.angerCooldown = 0f;
			data.succesiveFeedsCount = 0;
			
			SwitchMood(config.initialMood);
		}
	}
	
	/// <summary>
	/// Works like CalmDownFromAnnoyed and also turns off the anger effect.
	/// </summary>
	void CalmDownFromAnger() {
		if(Game.game.powerupManager.isPookieActive())
		{
			return;
		}
		
		data.angerCooldown -= UnityEngine.Time.deltaTime;
		if(data.angerCooldown <= 0f) {
			data.angerCooldown = 0f;
			data.succesiveFeedsCount = 0;

			angryFX.gameObject.SetActive(false);

			SwitchMood(config.initialMood);
		}
	}
	
	/// <summary>
	/// Counts down blockingCooldown. At zero it clears the anger and feed counters, reloads
	/// numFeedsToBlock, unblocks, restores the initial mood and shows the patron again through
	/// SetVisibility.
	/// </summary>
	void CalmDownFromBlocking() {
		data.blockingCooldown -= UnityEngine.Time.deltaTime;
		
		if(data.blockingCooldown <= 0f) {
			data.blockingCooldown = 0f;
			data.angerCooldown = 0f;
			data.succesiveFeedsCount = 0;
			numFeedsToBlock = config.numMealsTilBlock;
			
			
			blocking = false;
			
			SwitchMood(config.initialMood);
			if (!isFeeding())
			{
				if(Game.game.level.gameMode != GameDefinitions.GameModes.ANGER_MANAGEMENT ||
					(Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT && data.mood != PatronConfigData.Mood.ANGRY))
				{
					SetPatronEmoticonVisibility(false);
				}
			}
			SetVisibility(true);
			
			patronBlockingEnded.Dispatch(this);
		}
	}
	
	/// <summary>
	/// The icon is refreshed and patronSwitchMood dispatched here; OnFeedingEnded and
	/// OnReviveSuccess set data.mood directly and skip both.
	/// </summary>
	private void SwitchMood(PatronConfigData.Mood newMood) {
		data.mood = newMood;

		SetEmoticonBasedOnMoodAndModifiers();
		
		patronSwitchMood.Dispatch(newMood, this);
	}
	
	/// <summary>
	/// Pookie replaces the mood colour with the pink icon; OnPowerupFinished calls this again to
	/// bring the mood colour back.
	/// </summary>
	public void SetEmoticonBasedOnMoodAndModifiers() {
		
		if(Game.game.powerupManager.isPookieActive())
		{
			EmoticonIcon.sprite = Game.game.feedBar.emoticonPink;
			return;
		}

		switch(data.mood) 
		{
			case PatronConfigData.Mood.CALM:
				EmoticonIcon.sprite = Game.game.feedBar.emoticonGreen;
				break;
			
			case PatronConfigData.Mood.ANNOYED:
				EmoticonIcon.sprite = Game.game.feedBar.emoticonOrange;
				break;
			case PatronConfigData.Mood.ANGRY:
				EmoticonIcon.sprite = Game.game.feedBar.emoticonRed;
				break;
			
			default:
				break;
		}
		
	}

	/// <summary>
	/// Shows or hides the body, emoticon and progress counter. Passing true for
	/// ignoreDissapearEffect skips both the particle effect and the emoticon toggle, leaving the
	/// emoticon as it was. The counter text always follows enable, and the effect plays on both
	/// hide and show.
	/// </summary>
	public void SetVisibility(bool enable, bool ignoreDissapearEffect = false) {
		if(visual != null) {
			visual.gameObject.SetActive(enable);

			if(dissapearFX != null && !ignoreDissapearEffect) {
				dissapearFX.gameObject.SetActive(true);
				dissapearFX.GetComponent<ParticleSystem>().Play();
			}
		}
		
		if(EmoticonIcon != null && !ignoreDissapearEffect)
		{
			EmoticonIcon.gameObject.SetActive(enable);
		}
		
		if(_kissingProgressCounterText != null)
		{
			_kissingProgressCounterText.gameObject.SetActive(enable);
		}
	}
	
	private void SwitchState(State newState) {
		
		state = newState;
	}
	
	public bool isBlocking() {
		return blocking;
	}
	
	public bool isFeeding() {
		return state == State.FEEDING;
	}
	
	public bool isAnnoyed() {
		return data.mood == PatronConfigData.Mood.ANNOYED;
	}
	
	public bool isAngry() {
		return data.mood == PatronConfigData.Mood.ANGRY;
	}
	
	/// <summary>
	/// Blend is -1 when the hero is left of this patron and 1 otherwise, choosing the side of the
	/// block animation; nothing happens if already in the Blocking state.
	/// </summary>
	public void RaiseHand() {
		if(!isHandRaised()) {
			
			float blend;
			if(Game.game.hero.transform.position.x < transform.position.x) {
				blend = -1f;	
			}
			else {
				blend = 1f;
			}
			
			animator.SetFloat("Blend", blend);
			animator.SetTrigger("block");
		}
	}
	
	public void LowerHand() {
		if(!isHandLowered()) {
			animator.SetTrigger("unblock");
		}
	}
	
	public bool isHandRaised() {
		return animator.GetCurrentAnimatorStateInfo(0).shortNameHash == blockingState;
	}
	
	public bool isHandLowered() {
		return animator.GetCurrentAnimatorStateInfo(0).shortNameHash == sittingState;
	}
	
	/// <summary>
	/// True from the start of the blinking announcement until PreventFromLeaving or a revive clears
	/// it.
	/// </summary>
	public bool isLeaving() {
		return startedBlinking;
	}

	void RemoveEffects() {
		redGlowWhenLeaving.gameObject.SetActive(false);
		angryFX.gameObject.SetActive(false);
	}
	
	void RemoveMarks() {
		checkMark.gameObject.SetActive(false);
		xMark.gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Gives the bonus and frees the global blinking slot only if the patron was blinking. Blinking
	/// or not, it rolls a new leave time, clears the tutorial patron choice and restores full
	/// scale. OnFeedingStarted calls it at the start of every feed of this patron.
	/// </summary>
	public void PreventFromLeaving() {
		if(startedBlinking) {
			increaseBonusScore.Dispatch(generalParameterConfig.GetInt("scoreByPreventedLeaving", 0));
			soundManager.PlaySound(CustomSoundMapping.Map.PatronLeaveStopped, SoundLayer.Main, false);
			Game.game.decreaseBlinkingPatrons();
			redGlowWhenLeaving.gameObject.SetActive (false);
		}
			
		leaveTimer			= GetNextRandomLeaveTime();

		//	reset in case announcement not completed
		if(Game.game.patronForStopLeavingTutorialChosen != null)
		{
			Game.game.patronForStopLeavingTutorialChosen = null;	// re-select for next patron
		}

		startedBlinking		= false;
		visual.localScale	= new Vector3(1, 1, 1);
	}
	
	/// <summary>
	/// Start of a new level: clears feed progress, keeps levelData and runs Initialize.
	/// </summary>
	void OnLevelInitialized(LevelData levelData) 
	{
		data.feedTime = 0f;
		
		this.levelData = levelData;
		Initialize();
	
	}
	
	/// <summary>
	/// Removing before adding keeps a single GameplayUpdater in the chain even if this signal
	/// arrives twice.
	/// </summary>
	void OnGameplayStarted() {
		updater -= GameplayUpdater;
		updater += GameplayUpdater;

		if(specific != null)
		{
			specific.OnGameplayStarted();
		}
	}
	
	/// <summary>
	/// Acts only on signals about this patron. A feed cancels any pending leave, restarts feed time
	/// and enters FEEDING. The double/half flags reflect the factor rolled in Start, and the
	/// counter text turns opaque.
	/// </summary>
	void OnFeedingStarted(Patron patron) {
		if(patron == this) {
			
			PreventFromLeaving();
			
			data.feedTime = 0f;
			SwitchState(State.FEEDING);

			if(specific == null || (specific != null && specific.allowedChangingFullPoints()))
			{
				if(fullScoreChangeFactor == 1f)
				{
					doublePointsRandomlyFactor = true;
				}
				else if(fullScoreChangeFactor == -0.5f)
				{
					halfPointsRandomlyFactor = true;
				}
			}

			_kissingProgressCounterText.color = _kissingProgressCounterTextColor;
			_kissingProgressCounterText.GetComponent<Outline>().effectColor = _kissingProgressCounterTextOutlineColor;
		}
	}

	/// <summary>
	/// Plays the haircut end sound and waits delay seconds. It then starts the respawn countdown,
	/// turns off the coin effect and hides the patron with the disappear effect.
	/// </summary>
	private IEnumerator WaitWithDisappearing(float delay)
	{
		soundManager.PlaySound(CustomSoundMapping.Map.HeroCuttingHairEnd, SoundLayer.Main, false);
		
		yield return new WaitForSeconds(delay);
		
		updater -= RespawnCooldownUpdater;
		updater += RespawnCooldownUpdater;
		
		_completedHaircutCoinsEffect.SetActive(false);
		soundManager.PlaySound(CustomSoundMapping.Map.WizardPoof, SoundLayer.Main, false);
		SetVisibility(false, false);
	}

	/// <summary>
	/// An angry mood gives the angry face; any other mood gives the happy one.
	/// </summary>
	public void ManageFaceExpression()
	{
		if (data.mood == PatronConfigData.Mood.ANGRY)
		{
			faceController.Angry();
		}
		else
		{
			faceController.Happy();
		}
	}
	
	/// <summary>
	/// Reacts only to this patron's signal. A finished cycle pulses the emoticon, moves to the next
	/// phase sprite and counts progress; an interrupted one only resets the anger timers. Both
	/// paths return to IDLE, tell the helper and fade the counter text.
	/// </summary>
	void OnFeedingEnded(Patron patron, bool feedCycleFinished) {
		if(patron != this)
			return;
		
		if(feedCycleFinished) 
		{
			if (_currentHairstyleConfig == null)
			{
				Debug.LogError("+++ Patron " + gameObject.name + " has _currentHairstyleConfig == null");
			}
			
			emoticonPulseAnimator.SetTrigger("pulse");

			// After the last sprite the index runs past the phases list; from then on no sprite
			// changes until the counter completes.
			_currentHaircutPhaseIndex++;
			
			if (_currentHairstyleConfig != null && _currentHaircutPhaseIndex < _currentHairstyleConfig.phases.Count)
			{
				if (_defaultHaircut != null)
				{
					_defaultHaircut.SetActive(false);
				}

				Hair.gameObject.SetActive(true);
				Hair.sprite = this.SpriteStorage.Get(_currentHairstyleConfig.phases[_currentHaircutPhaseIndex]);
			}

			_kissingProgressCounter++;
			
			_kissingProgressCounterText.text = _kissingProgressCounter + "/" + _totalDifficulty;
			
			ManageFaceExpression();
			
			// Example: a total of 6 with 3 phases. Feeds 1 to 3 show the phases, feeds 4 and 5
			// change nothing visible, and feed 6 completes the haircut.
			if (_currentHairstyleConfig != null && _kissingProgressCounter == _totalDifficulty)
			{
				Game.game.finishedHaircuts++;
				HaircutCompleted.Dispatch(Game.game.finishedHaircuts);
				
				_completedHaircutCoinsEffect.SetActive(true);

				// Blocking keeps GameplayUpdater from feeding this patron or running LeavingUpdate
				// until RespawnCooldownUpdater clears it.
				blocking = true;

				// BEGIN - give big amount of coins
				Game.game.softCurrencyCollectedInLevel += _currentHairstyleConfig.reward;
				levelDropSoftCurrency.Dispatch(this, _currentHairstyleConfig.reward);
				// END

				Game.game.feedBar.gameObject.SetActive(false);
				SetPatronEmoticonVisibility(false);

				Hair.gameObject.SetActive(false);
				if (_defaultHaircut != null)
				{
					_defaultHaircut.SetActive(false);
				}
				
				if (_finalHaircut != null) 
				{
					_finalHaircut.SetActive(true);
				}
				
				// Set directly, so no mood signal is sent; the respawn later restores the initial
				// mood through SwitchMood.
				data.mood = PatronConfigData.Mood.CALM;
				// The final haircut and coin effect stay visible for 2.65 s before
				// WaitWithDisappearing hides the patron.
				StartCoroutine(WaitWithDisappearing(2.65f));
			}
		}
		else
		{
			ResetAngerAndBlockingTimers();
		}
		
		SwitchState(State.IDLE);
		if(specific != null) 
		{
			specific.EndFeeding(feedCycleFinished);
		}

		_kissingProgressCounterText.color = _kissingProgressCounterTextColorTransparent;
		_kissingProgressCounterText.GetComponent<Outline>().effectColor = _kissingProgressCounterTextOutlineColorTransparent;
	}

	/// <summary>
	/// Destroys the instance; InitHairStyle creates a new one for the next hairstyle it picks.
	/// </summary>
	private void RemoveFinalHaircut()
	{
		if (_finalHaircut != null)
		{
			Destroy(_finalHaircut);
		}
	}
	
	/// <summary>
	/// The wait advances only while the game state is PLAYING. Example: nextPatronTime 3 s brings
	/// the patron back after 3 s of play, reset to its initial mood, unblocked, shown and given a
	/// new hairstyle. The updater then removes itself.
	/// </summary>
	private void RespawnCooldownUpdater() {
		if (Game.game.state != Game.State.PLAYING)
		{
			return;
		}
		
		_respawnTimeLeft += Time.deltaTime;

		if (_respawnTimeLeft >= _respawnTime)
		{
			_respawnTimeLeft = 0;
			SwitchMood(config.initialMood);
			blocking = false;
			data.succesiveFeedsCount = 0;
			_currentElement = null;
			
			soundManager.PlaySound(CustomSoundMapping.Map.WizardVanish, SoundLayer.Main, false);
			SetVisibility(true);
			SetPatronEmoticonVisibility(false);
			InitHairStyle();
			
			updater -= RespawnCooldownUpdater;
		}
	}

	/// <summary>
	/// After an interrupted feed, an annoyed or angry patron gets a full anger cooldown and a
	/// rearmed alert, so calming restarts from the beginning.
	/// </summary>
	private void ResetAngerAndBlockingTimers()
	{
		if (data.mood == PatronConfigData.Mood.ANGRY || data.mood == PatronConfigData.Mood.ANNOYED)
		{
			data.angerCooldown = config.angerCooldown;
			angryAlertTimer = angryAlertDelay;
		}
	}
	
	/// <summary>
	/// When Pookie starts, the leaving glow and the anger effect are cleared.
	/// </summary>
	void OnPowerupStarted (Powerup powerup)
	{
		if(powerup.powerType == PowerupConfigData.Type.POOKIE)
		{
			RemoveEffects();
		}
	}
	
	/// <summary>
	/// When Pookie ends, the mood colours come back on the icon and on the shared feed bar.
	/// </summary>
	void OnPowerupFinished(Powerup powerup) 
	{
		if(powerup.powerType == PowerupConfigData.Type.POOKIE)
		{
			SetEmoticonBasedOnMoodAndModifiers();
			Game.game.feedBar.SetColorBasedOnMoodAndModifiers(data.mood);
		}
	}
	
	/// <summary>
	/// Starts the turn-around timer, hides the emoticon and leaving visuals, and replaces the
	/// gameplay updater with the end-animation one.
	/// </summary>
	void OnLevelWon(bool massive) {
		
		turnTimer = turnDelay;
		
		SetPatronEmoticonVisibility(false);
		
		visual.localScale = new Vector3(1, 1, 1);
		redGlowWhenLeaving.gameObject.SetActive (false);

		updater -= GameplayUpdater;
		updater -= EndAnimationsUpdater;
		updater += EndAnimationsUpdater;

		if(specific != null)
		{
			specific.OnLevelEnded();
		}
		
		RemoveEffects();
	}
	
	/// <summary>
	/// Swaps updaters as a win does, but leaves turnTimer alone, so the stand trigger fires only if
	/// a timer is already pending.
	/// </summary>
	void OnLevelFailed(Game.LevelEndCause reasonForLevelEnd) {
		
		updater -= GameplayUpdater;
		updater -= EndAnimationsUpdater;
		updater += EndAnimationsUpdater;
		
		visual.localScale = new Vector3(1, 1, 1);
		redGlowWhenLeaving.gameObject.SetActive (false);
		
		if(specific != null)
		{
			specific.OnLevelEnded();
		}

	}
	
	/// <summary>
	/// Only angry patrons in ANGER_MANAGEMENT mode keep their emoticon visible.
	/// </summary>
	void OnLevelEndAnimationsStarted() {
		
		if(Game.game.level.gameMode != GameDefinitions.GameModes.ANGER_MANAGEMENT ||
			(Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT && data.mood != PatronConfigData.Mood.ANGRY))
		{
			SetPatronEmoticonVisibility(false);
		}
	}
	
	void OnShowEndScreen(Game.LevelEndCause reasonForLevelEnd) {
	}
	
	void OnEndScreenAnimationInFinished() {
		if(Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
		{
			SetPatronEmoticonVisibility(false);
		}
	}
	
	void OnReviveStart(ModalPopupRevive.ReasonForRevive reasonForRevive, float reviveTime, bool showCacheButtonRevive) 
	{
		
	}
	
	/// <summary>
	/// Returns the patron to play. It stops any feed, rearms the alert for annoyed or angry moods,
	/// and in ANGER_MANAGEMENT resets mood and cooldowns and removes the marks. The leave timer is
	/// rerolled, blinking cleared, the animator reset except for sleepers and babies, and the
	/// gameplay updater put back. Blocking and the emoticon are cleared last, after the helper has
	/// seen the revive.
	/// </summary>
	void OnReviveSuccess(int additionalTimeRevive) {
		
		if(Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
		{
			SetPatronEmoticonVisibility(false);
		}
		
		if(isFeeding()) {
			SwitchState(State.IDLE);
			data.feedTime = 0f;
		}

		if(data.mood == PatronConfigData.Mood.ANGRY || data.mood == PatronConfigData.Mood.ANNOYED)
		{
			angryAlertTimer = angryAlertDelay;
		}
		
		if(Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
		{
			if(data.mood == PatronConfigData.Mood.ANGRY)
			{
				SwitchState(State.IDLE);
			}
			
			data.mood = config.initialMood;
			data.angerCooldown = 0.0f;
			data.succesiveFeedsCount = 0;
			data.blockingCooldown = 0.0f;

			if(!blocking)
			{
				SetPatronEmoticonVisibility(false);
			}
			
			RemoveMarks();

			angryFX.gameObject.SetActive(false);
			
		}
		
		if (blocking)
		{
			SetVisibility(false, true);
			SetPatronEmoticonVisibility(true);
		}
		
		leaveTimer = GetNextRandomLeaveTime();
		startedBlinking = false;

		if (config.type != PatronConfigData.Type.SLEEPER && config.type != PatronConfigData.Type.BABY)
		{
			animator.SetTrigger("reset");
		}

		
		updater -= EndAnimationsUpdater;
		updater -= GameplayUpdater;
		updater += GameplayUpdater;
		
		if(specific != null)
		{
			specific.OnReviveSuccess();
		}

		blocking = false;
		_currentElement = null;
		SetPatronEmoticonVisibility(false);
	}

	/// <summary>
	/// The flag stays set until OnTutorialStepFinished reports the same step.
	/// </summary>
	void OnTutorialStepStarted (TutorialLevel.TutorialStep step)
	{
	  if(step == TutorialLevel.TutorialStep.STOP_LEAVING_STEP_1)
	  {
		 _stopBlinkingDuringTutorial = true;
	  }
	}

	void OnTutorialStepFinished (TutorialLevel.TutorialStep step)
	{
		if(step == TutorialLevel.TutorialStep.STOP_LEAVING_STEP_1)
		{
			_stopBlinkingDuringTutorial = false;
		}
	}
	
	/// <summary>
	/// Clears the glow, anger effect and marks after a failed revive; the emoticon is hidden only
	/// in ANGER_MANAGEMENT mode.
	/// </summary>
	void OnReviveFailed(ModalPopupRevive.ReasonForRevive reason) {

		if(Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
		{
			SetPatronEmoticonVisibility(false);
		}

		RemoveEffects();
		RemoveMarks();
	}

	public void PlaySpecificPatronSound(List<string> soundList, bool isLoop)
	{
	  soundManager.PlaySound(soundList, SoundLayer.Main, isLoop);
	}

	public void StopSpecificPatronSound(List<string> soundList)
	{
	  soundManager.PlaySound(soundList, SoundLayer.Main, false);
	  soundManager.StopSound (soundList, SoundLayer.Main);
	}

	public void ReportAchievementsData()
	{
		achievementManager.IncreaseProgress("Hacker", 1);
	}
}
