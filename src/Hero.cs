/*
 * Controls the player character during a level: it reacts to game signals, turns touch and mouse
 * presses into walks between seats along a PolyNav path, and drives the feeding, win, fail and
 * revive reactions. Update calls a swappable delegate chain: an empty updater until gameplay
 * starts, then GameplayUpdater, which reads input and starts feeding a patron beside the hero,
 * plus Blinking while a power-up blinks. A walk ends in ArrivedAtSeat, which sits the hero at the
 * start seat, or counts power-ups and pickups and then feeds or stands. Feeding progress comes in
 * through Feeding, which fires the eat trigger and restarts or ends the cycle. The state in data
 * drives SwitchState and Trigger, which keep the two hero rigs, outfit animators and costumes in
 * step, and costumes are shown or hidden by moving them far along z. OnLevelInitialized sets the
 * start seat that input and arrival logic read, so it has to run before gameplay input is
 * processed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The agent is required because stopping, path finding and the snap-back distance in
/// nearEnoughStartSeat all go through the agent property.
/// </summary>
[RequireComponent(typeof(PolyNavAgent))]
public class Hero : GameView
{
    /// <summary>
    /// Signature of the per-frame hooks chained into updater; Update invokes every hook attached at
    /// that moment.
    /// </summary>
    private delegate void Updater();

    #region Inject
    /// <summary>
    /// Awake subscribes to these signals and OnDestroy removes the same listeners in the same
    /// order; the others are dispatched from here or read as config and state.
    /// </summary>
    [Inject] public PowerUpStarted powerupStarted { get; set; }
    [Inject] public PowerUpFinished powerupFinished { get; set; }
    [Inject] public LevelInitialized levelInitialized { get; set; }
    [Inject] public GameObjectReferencesValid gameObjectReferencesValid { get; set; }
    [Inject] public GameplayStarted gameplayStarted { get; set; }
    [Inject] public LevelWon levelWon { get; set; }
    [Inject] public LevelFailed levelFailed { get; set; }
    [Inject] public FeedingStarted feedingStarted { get; set; }
    [Inject] public FeedingEnded feedingEnded { get; set; }
    [Inject] public FeedingUpdate feedingUpdate { get; set; }
    [Inject] public FoodLaunched foodLaunched { get; set; }
    [Inject] public HeroLeftPatron heroLeftPatron { get; set; }

    [Inject] public Caught caught { get; set; }

    [Inject] public ReviveStart reviveStart { get; set; }
    [Inject] public ReviveSuccess reviveSuccess { get; set; }
    [Inject] public ReviveFailed reviveFailed { get; set; }

    [Inject] public LevelTogglePause gamePausedSignal { get; set; }
    [Inject] public ItemConfigModel itemConfigModel { get; set; }
    [Inject] public ItemGroupConfigModel itemGroupConfigModel { get; set; }
    [Inject] public InventoryStateModel inventoryStateModel { get; set; }
    [Inject] public CurrencyStateModel currencyStateModel { get; set; }

    [Inject] public CurrencyStateChanged currencyStateChanged { get; set; }
    [Inject] public PickedCurrency pickedCurrency { get; set; }
    [Inject] public PickedMisteryBox pickedMysteryBox { get; set; }
    [Inject] public SingleUseItemQuantuityChanged singleUseItemQuantuityChanged { get; set; }
    [Inject] public PowerUpBlink powerupBlink { get; set; }
    [Inject] public SoundManager soundManager { get; set; }
    [Inject] public VisualStyleConfigModel visualStyleConfigModel { get; set; }

    [Inject] public IncreaseScore increaseScore { get; set; }
    #endregion

    public List<Food> foodTemplates = new List<Food>();

    /// <summary>
    /// Two rigs; Trigger and OnLevelInitialized activate defaultHero when data.state is in
    /// _defaultHeroStates and cuttingHero otherwise, so one of them is shown at a time.
    /// </summary>
    public GameObject defaultHero;
    public GameObject cuttingHero;
    /// <summary>
    /// Switched on and off alongside defaultHero and cuttingHero in Trigger, using the same state
    /// test.
    /// </summary>
    public Animator PowerupInvisibilityDefaultAnimator;
    public Animator PowerupInvisibilityCuttingAnimator;
    public AudioSource steps;

    /// <summary>
    /// Its Seat component becomes data.startSeat when a level is initialized.
    /// </summary>
    public GameObject startMarker;
    /// <summary>
    /// Facing scale applied to visual while STANDING; StartFeeding sets x to 1 when the patron is
    /// at or to the right of the hero and to -1 otherwise.
    /// </summary>
    Vector3 flipping = new Vector3(1f, 1f, 1f);

    public Transform mouthLocator;

    public AnimationClip eatingAnimationClip;

    /// <summary>
    /// Subtracted from y * 5 to get the visual's z; at y = 2 a walking hero gets z 9 and a seated
    /// one 8.28, so the seated visual is 0.72 lower on z.
    /// </summary>
    float zOffsetTowardsCameraWhenWalking = 1f;
    float zOffsetTowardsCameraWhenSitting = 1.72f;
    /// <summary>
    /// Seconds between visibility flips in Blinking.
    /// </summary>
    float blinkTime = .1f;
    /// <summary>
    /// Returned by feedingSpeedupFactor while the LASAGNA power is active; 1 is returned otherwise.
    /// </summary>
    float lasagnaSpeedupFactor = 2f;

    /// <summary>
    /// Rendering child; the root follows the agent, and LateUpdate and Sit place this child with a
    /// depth-adjusted z.
    /// </summary>
    public Transform visual;
    public Animator defaultHeroAnimator;
    public Animator cuttingHeroAnimator;

    /// <summary>
    /// Holds the current state, seats, patron and the eat-trigger flag that the rest of this class
    /// reads and writes.
    /// </summary>
    public HeroData data = new HeroData();

    public List<Costume> costumes = new List<Costume>();
    /// <summary>
    /// activeCostume is the costume currently worn; oldCostume keeps one removed by an end-of-level
    /// trigger so OnReviveSuccess can put it back.
    /// </summary>
    Costume activeCostume;
    Costume oldCostume;

    List<Vector2> reachableDestinations = new List<Vector2>();
    /// <summary>
    /// Scratch scale reused by CheckHeroOrientationDuringCutting to set the facing while cutting.
    /// </summary>
    Vector3 _heroCuttingOrientation = Vector3.one;
    /// <summary>
    /// States shown with the defaultHero rig; states not listed, such as SITTING and CUTTING, use
    /// the cutting rig, and several methods branch on this membership.
    /// </summary>
    List<HeroData.State> _defaultHeroStates = new List<HeroData.State>
    {
        HeroData.State.WALKING,
        HeroData.State.WON,
        HeroData.State.FAILED,
        HeroData.State.HYBERNATED,
        HeroData.State.STANDING,
        HeroData.State.HIT_BY_BEAM
    };
    public Transform cuteFX;
    PolyNavAgent _agent;

    [HideInInspector]
    public Transform activeFoodPiece;

    [HideInInspector]
    public Animator defaultOutfitAnimator;

    [HideInInspector]
    public Animator cuttingOutfitAnimator;

    public Material headMaterial;
    public Texture normalHeadTexture;
    public Texture superPowerupHeadTexture;
    public Transform superFX;
    public Transform costumeChangeFX;

    [HideInInspector]
    public Dictionary<string, int> idleHeroAnimationsDict = new Dictionary<string, int>()
    {
        { "Brooming", 1 },
        { "Manicure", 2 },
        { "Reading", 3 },
        { "Washing_Hair", 4 },
        { "Coloring_Hair", 5 },
    };

    /// <summary>
    /// Looks the component up once and caches it; Unity's bool check on the cached value treats a
    /// destroyed component as missing, so it would be fetched again.
    /// </summary>
    public PolyNavAgent agent
    {
        get
        {
            if (!_agent)
            {
                _agent = GetComponent<PolyNavAgent>();
            }
            return _agent;
        }
    }

    /// <summary>
    /// settingDestination is true only while agent.SetDestination runs;
    /// nearDestinationWhileSettingIt records that ArrivedAtSeat fired inside that call, so
    /// StartWalkingToSeat does not overwrite the arrival's state with WALKING.
    /// </summary>
    bool settingDestination = false;
    bool nearDestinationWhileSettingIt = false;
    /// <summary>
    /// When set, the next GameplayUpdater tick skips ProcessInput once and clears the flag.
    /// </summary>
    bool skipInputInThisTick = false;
    /// <summary>
    /// Keeps Blink from restarting the countdown while a blink cycle is running; power start and
    /// finish clear it.
    /// </summary>
    bool isBlinking;
    float blinkCurrentTime;
    int _tickCounter;
    /// <summary>
    /// Progress value, on the scale passed to Feeding, at or above which CheckKissing fires the eat
    /// trigger and Feeding restarts or ends the cycle.
    /// </summary>
    float foodLaunchTimeParam;
    private Dictionary<string, List<string>> foodToChoices;
    private Updater updater;
    private Seat lastPickedSeat;

    /// <summary>
    /// Filled in OnGameObjectReferencesValid; hotspots outside it are rejected by insidePlayArea.
    /// </summary>
    private Bounds playAreaBounds;

    /// <summary>
    /// Seat under the pointer in the last LateUpdate while cutting, used only to pick the facing.
    /// </summary>
    private Seat _pickedSeatForOrientation;
    /// <summary>
    /// Set by every Trigger call and cleared at the end of LateUpdate.
    /// </summary>
    private bool animChangedInThisFrame;

    /// <summary>
    /// Starts with the cutting rig active, which matches the seated state the hero is put in at
    /// level init.
    /// </summary>
    void Awake()
    {
        base.Awake();
        defaultHero.SetActive(false);
        cuttingHero.SetActive(true);
        gameObjectReferencesValid.AddListener(OnGameObjectReferencesValid);
        levelInitialized.AddListener(OnLevelInitialized);
        gameplayStarted.AddListener(OnGameplayStarted);
        feedingUpdate.AddListener(OnFeedingUpdate);
        levelWon.AddListener(OnLevelWon);
        levelFailed.AddListener(OnLevelFailed);
        reviveStart.AddListener(OnReviveStart);
        reviveSuccess.AddListener(OnReviveSuccess);
        reviveFailed.AddListener(OnReviveFailed);
        powerupStarted.AddListener(OnPowerStarted);
        powerupFinished.AddListener(OnPowerFinished);
        gamePausedSignal.AddListener(OnGamePaused);

        powerupBlink.AddListener(Blink);
    }
    
    /// <summary>
    /// Mirrors the subscriptions made in Awake so the signals do not keep calling into a destroyed
    /// hero.
    /// </summary>
    void OnDestroy()
    {
        gameObjectReferencesValid.RemoveListener(OnGameObjectReferencesValid);
        levelInitialized.RemoveListener(OnLevelInitialized);
        gameplayStarted.RemoveListener(OnGameplayStarted);
        feedingUpdate.RemoveListener(OnFeedingUpdate);
        levelWon.RemoveListener(OnLevelWon);
        levelFailed.RemoveListener(OnLevelFailed);
        reviveStart.RemoveListener(OnReviveStart);
        reviveSuccess.RemoveListener(OnReviveSuccess);
        reviveFailed.RemoveListener(OnReviveFailed);
        powerupStarted.RemoveListener(OnPowerStarted);
        powerupFinished.RemoveListener(OnPowerFinished);
        gamePausedSignal.RemoveListener(OnGamePaused);

        powerupBlink.RemoveListener(Blink);
    }

    /// <summary>
    /// Registers this instance as Game.game.hero, hides costumes and base animators as needed, and
    /// resets the power-up visuals to their plain look.
    /// </summary>
    void Start()
    {
        base.Start();

        // Gives Update a non-null chain before gameplay starts; EnableGameplayUpdater later swaps
        // it out.
        updater += EmptyUpdater;

        Game.game.hero = this;

        // Each costume animator is toggled once here and toggled again when worn; for example, a
        // costume placed at z 3 moves to about -99997 and returns to the visual's z on
        // WearCostume.
        foreach (Costume costume in costumes)
        {
            ToggleVisibility(costume.animator);
            if (costume.additionalAnimator != null)
            {
                ToggleVisibility(costume.additionalAnimator);
            }
        }

        // Outfits whose id lacks "Classic" render through the outfit animators, so the base hero
        // animators are toggled out of view as well.
        if (Game.game.activeOutfit != null && !Game.game.activeOutfit.id.Contains("Classic"))
        {
            if (defaultHeroAnimator != null)
            {
                ToggleVisibility(defaultHeroAnimator);
            }
            if (cuttingHeroAnimator != null)
            {
                ToggleVisibility(cuttingHeroAnimator);
            }
        }

        foodToChoices = visualStyleConfigModel.GetConfig(Game.game.level.visualStyle).foodToChoices;

        // Power-up effects start off and the head uses its normal texture until OnPowerStarted
        // changes them.
        cuteFX.gameObject.SetActive(false);
        superFX.gameObject.SetActive(false);
        headMaterial.mainTexture = normalHeadTexture;
    }

    void EmptyUpdater()
    {
    }

    void InitializeHero()
    {
    }

    void FixedUpdate()
    {
    }

    /// <summary>
    /// Calls every hook in the chain; Start adds EmptyUpdater and later swaps never leave the chain
    /// empty, so the call has a target.
    /// </summary>
    void Update()
    {
        updater();
    }

    /// <summary>
    /// Per-frame gameplay hook: reads input, then handles a patron the hero stands beside by
    /// blocking, feeding or standing.
    /// </summary>
    void GameplayUpdater()
    {
        // Nothing runs once the hero is hibernated, has failed or has won.
        if (isHybernated() || hasFailed() || hasWon())
        {
            return;
        }

        if (Game.game.shouldSkipUpdater())
        {
            return;
        }

        // Consumes the one-tick skip set after a walk starts or the hero arrives, so input is not
        // read on that tick.
        if (skipInputInThisTick)
        {
            skipInputInThisTick = false;
        }
        else
        {
            ProcessInput();
        }

        // A blocking patron keeps the hero raised-hand and stopped each frame; otherwise a hero
        // who is not already cutting starts feeding if allowed, or stands.
        if (isStandingByPatronForAnyReason())
        {
            if (data.patron.isBlocking())
            {
                data.patron.RaiseHand();
                data.patron.PreventFromLeaving();
            }
            else
            {
                if (isFeeding())
                {
                }
                else
                {
                    DevDebug.Log("START FEEDING");
                    data.patron.LowerHand();
                    DevDebug.Log("Hero.Update: START FEEDING");
                    if (CanStartFeeding())
                    {
                        StartFeeding(data.patron);
                    }
                    else
                    {
                        Stand();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ignores the pause flag; the walking loop is stopped on the next frame both when pausing and
    /// when resuming.
    /// </summary>
    void OnGamePaused(bool _isPaused)
    {
        StartCoroutine("KillWalkSound");
    }

    /// <summary>
    /// Returns the animator object name of the first costume matching the power type, or an empty
    /// string when none matches; for a costume with two animators it also activates the one for the
    /// current rig and returns that one's name.
    /// </summary>
    private string FindCostumeName(Powerup powerup)
    {
        string name = string.Empty;

        for (int i = 0; i < costumes.Count; i++)
        {
            if (costumes[i].PowerupType == powerup.powerType)
            {
                if (costumes[i].additionalAnimator != null)
                {
                    // Walking-type states show animator and other states such as CUTTING show
                    // additionalAnimator, matching the rig test used in Trigger.
                    costumes[i].animator.gameObject.SetActive(_defaultHeroStates.Contains(data.state));
                    costumes[i].additionalAnimator.gameObject.SetActive(!_defaultHeroStates.Contains(data.state));
                    name = !_defaultHeroStates.Contains(data.state) ? costumes[i].additionalAnimator.gameObject.name : costumes[i].animator.gameObject.name;
                }
                else if (costumes[i].animator != null)
                {
                    name = costumes[i].animator.gameObject.name;
                }

                return name;
            }
        }

        return name;
    }

    /// <summary>
    /// Wears the matching costume when there is one, then applies the LASAGNA head texture and
    /// super effect or the POOKIE cute effect.
    /// </summary>
    void OnPowerStarted(Powerup powerup)
    {
        string costumeName = FindCostumeName(powerup);

        if (costumeName != string.Empty)
        {
            WearCostume(costumeName);
        }

        if (powerup.powerType == PowerupConfigData.Type.LASAGNA)
        {
            playCostumeChangeFX();
            headMaterial.mainTexture = superPowerupHeadTexture;
            superFX.gameObject.SetActive(true);
        }

        if (powerup.powerType == PowerupConfigData.Type.POOKIE)
        {
            playCostumeChangeFX();
            cuteFX.gameObject.SetActive(true);
        }

        // Lets the next powerupBlink signal start a fresh blink cycle for the new power.
        isBlinking = false;
    }
    
    /// <summary>
    /// Undoes OnPowerStarted: restores head texture and effects, stops blinking, removes the
    /// costume and restores the vertical scale that blinking may have left at 0.
    /// </summary>
    void OnPowerFinished(Powerup pow)
    {
        if (pow.powerType == PowerupConfigData.Type.LASAGNA && isFeeding())
        {
            // The speedup factor drops back to 1 when LASAGNA ends, so the launch threshold is
            // recalculated for the feeding in progress.
            calculateFoodLaunchStartTimeBasedOnSpeedups();
        }

        if (pow.powerType == PowerupConfigData.Type.LASAGNA)
        {
            playCostumeChangeFX();
            headMaterial.mainTexture = normalHeadTexture;
            superFX.gameObject.SetActive(false);
        }

        if (pow.powerType == PowerupConfigData.Type.POOKIE)
        {
            playCostumeChangeFX();
            cuteFX.gameObject.SetActive(false);
        }

        updater -= Blinking;

        UnwearCostume();

        visual.localScale = new Vector3(visual.localScale.x, 1f, visual.localScale.z);
        isBlinking = false;
    }

    /// <summary>
    /// No patron means no feeding; a patron without a specific behaviour always allows it,
    /// otherwise that behaviour decides.
    /// </summary>
    bool CanStartFeeding()
    {
        if (data.patron == null)
        {
            return false;
        }
        if (data.patron.specific == null)
        {
            return true;
        }
        return data.patron.specific.CanFeed();
    }

    /// <summary>
    /// Called with the feeding progress; CheckKissing runs first, then once progress reaches the
    /// threshold the hero stands or starts a new cycle, so a patron that stays free is fed again
    /// right after the eat trigger.
    /// </summary>
    public void Feeding(float progresParam)
    {
        CheckKissing(progresParam);
        if (progresParam >= foodLaunchTimeParam && !hasWon() && !hasFailed())
        {
            if (data.patron == null)
            {
                Stand();
            }
            else
            {
                if (data.patron.isBlocking())
                {
                    DevDebug.Log("Hero.Feeding: Stand");
                    data.patron.PreventFromLeaving();
                    Stand();
                }
                else
                {
                    DevDebug.Log("Hero.Feeding: START FEEDING, state: " + data.state);
                    if (!CanStartFeeding())
                    {
                        Stand();
                    }
                    else
                    {
                        StartFeeding(data.patron);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only sets the state; SwitchState fires the "stand" trigger unless the animator is already in
    /// its Standing state.
    /// </summary>
    public void Stand()
    {
        SwitchState(HeroData.State.STANDING);
    }

	/// <summary>
	/// Fires triggerName on every hero, outfit and costume animator so they stay in step, after
	/// activating the rig objects for the state already stored in data.state, which is why
	/// SwitchState is normally called before Trigger.
	/// </summary>
	public void Trigger(string triggerName)
    {
        defaultHero.SetActive(_defaultHeroStates.Contains(data.state));
        cuttingHero.SetActive(!_defaultHeroStates.Contains(data.state));
        PowerupInvisibilityDefaultAnimator.gameObject.SetActive(_defaultHeroStates.Contains(data.state));
        PowerupInvisibilityCuttingAnimator.gameObject.SetActive(!_defaultHeroStates.Contains(data.state));

        cuttingHeroAnimator.SetTrigger(triggerName);

        defaultHeroAnimator.SetTrigger(triggerName);

        if (defaultOutfitAnimator != null)
        {
            defaultOutfitAnimator.gameObject.SetActive(_defaultHeroStates.Contains(data.state));
        }

        if (cuttingOutfitAnimator != null)
        {
            cuttingOutfitAnimator.gameObject.SetActive(!_defaultHeroStates.Contains(data.state));
        }

        // Every costume gets the trigger, worn or not, so a costume worn later is already in the
        // matching animation.
        foreach (Costume costume in costumes)
        {
            costume.animator.SetTrigger(triggerName);
            if (costume.additionalAnimator != null)
            {
                costume.additionalAnimator.SetTrigger(triggerName);
            }
        }
        if(defaultOutfitAnimator != null)
        {
            defaultOutfitAnimator.SetTrigger(triggerName);
        }
        if (cuttingOutfitAnimator != null)
        {
            cuttingOutfitAnimator.SetTrigger(triggerName);
        }

        animChangedInThisFrame = true;

        // A costume lacking end-of-level animations is removed for win, lose and beam hit and
        // remembered in oldCostume for a revive.
        if (activeCostume != null && !activeCostume.hasAllAnimations &&
            (triggerName == "win mega" || triggerName == "win small" || triggerName == "lose" || triggerName == "beam hit"))
        {
            oldCostume = activeCostume;
            UnwearCostume();
        }
    }

	/// <summary>
	/// For the clips playing now and next on layer 0 of the active rig, passes each clip name to
	/// every animation group optimizer in Game.game.
	/// </summary>
	private void GetAnimatorClipInfoHelper()
	{
		DevDebug.Log ("<color=yellow> CURRENT CLIPS ... </color>");
		var currentInfo = _defaultHeroStates.Contains (data.state) ? defaultHeroAnimator.GetCurrentAnimatorClipInfo (0) : cuttingHeroAnimator.GetCurrentAnimatorClipInfo (0);
		for (var i = 0; i < currentInfo.Length; i++) 
		{
			DevDebug.Log ("<color=yellow> __ clip " + currentInfo [i].clip.name + " on</color>");
			foreach (var groupOptimizer in Game.game.animationGroupOptimizers) 
			{
				DevDebug.Log ("<color=yellow> -- clip " + currentInfo [i].clip.name + " on</color>");
				groupOptimizer.Toggle (currentInfo [i].clip.name);
			}
			DevDebug.Log ("<color=yellow> ____________________________ </color>");
		}
		DevDebug.Log ("<color=green> NEXT CLIPS ... </color>");
		var nextInfo = _defaultHeroStates.Contains (data.state) ? defaultHeroAnimator.GetNextAnimatorClipInfo (0) : cuttingHeroAnimator.GetNextAnimatorClipInfo (0);
		for (var i = 0; i < nextInfo.Length; i++) 
		{
			DevDebug.Log ("<color=green> __ clip " + nextInfo [i].clip.name + " on</color>");
			foreach (var groupOptimizer in Game.game.animationGroupOptimizers) 
			{
				DevDebug.Log ("<color=green> -- clip " + nextInfo [i].clip.name + " on</color>");
				groupOptimizer.Toggle (nextInfo [i].clip.name);
			}
			DevDebug.Log ("<color=green> ____________________________ </color>");
		}
	}

	/// <summary>
	/// Precomputed animator state hashes compared with shortNameHash in SwitchState and
	/// isDecidingWhatToDoAfterEating.
	/// </summary>
	static int cuteCostumeNameHash = Animator.StringToHash("Garfield_cute");
	static int entryState = Animator.StringToHash ("Entry");
	static int idleState = Animator.StringToHash ("Idle");
	static int walkingState = Animator.StringToHash ("Walking");
	static int cuttingState  = Animator.StringToHash ("Cutting");
	static int eatingState = Animator.StringToHash ("Eating");
	static int afterEatingState = Animator.StringToHash ("DecideAfterEating");
	static int standingState = Animator.StringToHash ("Standing");

	/// <summary>
	/// Stores the new state, then fires the matching trigger unless the active rig's layer 0 is
	/// already in that animation; HYBERNATED, WON and FAILED fire nothing here, and their callers
	/// fire their own triggers.
	/// </summary>
	public void SwitchState(HeroData.State newState)
    {
        var oldState = data.state;
        data.state = newState;

	    // The animator is chosen by the new state's rig, so the "already there" test looks at the
	    // rig about to be shown.
	    var stateInfo = _defaultHeroStates.Contains(data.state)
	        ? defaultHeroAnimator.GetCurrentAnimatorStateInfo(0)
	        : cuttingHeroAnimator.GetCurrentAnimatorStateInfo(0);

        switch (newState)
        {
            case HeroData.State.HYBERNATED:
                break;

            case HeroData.State.SITTING:
			if (stateInfo.shortNameHash == idleState) {
                    DevDebug.Log("ALREADY in hero.Idle");
                } else {
                    Trigger("sit");
                }
                break;

            case HeroData.State.WALKING:
			if (stateInfo.shortNameHash == walkingState) {
				DevDebug.Log ("ALREADY IN hero.Walking");
                } else {
                    Trigger("walk");
			}
                break;

            case HeroData.State.CUTTING:
			if (stateInfo.shortNameHash == cuttingState) {
				DevDebug.Log ("ALREADY IN hero.Begging");
                } else {
                    Trigger("beg");
			}
                break;

            // Unlike the other cases, a repeated stand request while already Standing logs nothing
            // and does nothing.
            case HeroData.State.STANDING:
			if (stateInfo.shortNameHash != standingState) {
				DevDebug.Log ("hero.stand");
                    Trigger("stand");
                }
                break;

            case HeroData.State.WON:
                break;

            case HeroData.State.FAILED:
                break;
        }
    }

    /// <summary>
    /// Runs after the agent has moved the root this frame, so the visual and its facing follow the
    /// final position.
    /// </summary>
    private void LateUpdate()
    {
        // Seated and hibernated placement is set once by Sit and adjustZAtStartSeat with the
        // sitting offset; in other states the visual tracks the root with the walking offset.
        if (data.state != HeroData.State.SITTING && data.state != HeroData.State.HYBERNATED) 
		{
			visual.transform.position = adjustZPositionForWalking(transform.position);
		}
		// Standing keeps the facing chosen toward the patron in StartFeeding.
		if (data.state == HeroData.State.STANDING)
        {
            var scale = visual.localScale;
		    if (scale.x != flipping.x)
		        visual.localScale = new Vector3(flipping.x, visual.localScale.y, visual.localScale.z);
		}

        // While cutting, the facing follows the seat under the pointer instead.
        if (data.state == HeroData.State.CUTTING)
            CheckHeroOrientationDuringCutting();

        _tickCounter++;
        if (animChangedInThisFrame)
        {
            animChangedInThisFrame = false;
        }
    }

    /// <summary>
    /// Turns the visual toward the seat under the mouse position; with no seat there the current
    /// facing stays.
    /// </summary>
    private void CheckHeroOrientationDuringCutting()
    {
        _pickedSeatForOrientation = getSeatAt(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        if (_pickedSeatForOrientation == null)
        {
            return;
        }
        
        _heroCuttingOrientation = new Vector3(visual.transform.localScale.x, visual.transform.localScale.y,
            visual.transform.localScale.z);
        // A seat to the right of the visual gives x scale -1 and one at or to the left gives 1; y
        // and z are kept.
        if (_pickedSeatForOrientation.transform.position.x > visual.transform.position.x)
        {
            if (visual.transform.localScale.x != -1)
            {
                _heroCuttingOrientation.x = -1;
            }
        }
        else
        {
            if (visual.transform.localScale.x != 1)
            {
                _heroCuttingOrientation.x = 1;
            }
        }

        visual.transform.localScale = _heroCuttingOrientation;
    }

	/// <summary>
	/// Depth rises with y; for y = 1.5 this gives z = 7.5 - 1 = 6.5.
	/// </summary>
	public Vector3 adjustZPositionForWalking(Vector3 pos)
	{
		return new Vector3 (pos.x, pos.y, pos.y * 5.0f - zOffsetTowardsCameraWhenWalking);
	}

	/// <summary>
	/// While a touch or the left mouse button is held over a seat other than the start seat, the
	/// hero walks there; on release or over the start seat he returns, snapping to it when close
	/// enough.
	/// </summary>
	void ProcessInput()
    {
        Seat pickedSeat = null;

		if (Input.touches.Length > 0) 
		{
			// With several touches the most recent one in the array is used.
			Vector2 touchPosition = Input.touches [Input.touches.Length - 1].position;
			Vector3 touchVec = new Vector3(touchPosition.x,touchPosition.y);
			Vector3 worldTouchPos =  Camera.main.ScreenToWorldPoint(touchVec);
			pickedSeat = getSeatAt(worldTouchPos);
		}
		else if (Input.GetMouseButton(0)) 
		{
			pickedSeat = getSeatAt (Camera.main.ScreenToWorldPoint (Input.mousePosition));
		}

        // Re-picking the seat already targeted does nothing, so holding a press on one seat starts
        // a single walk.
        if (pickedSeat != null && pickedSeat != data.startSeat)
        {
            if (data.seat != pickedSeat)
            {
                DevDebug.Log("picked seat:" + pickedSeat);
                StartWalkingToSeat(pickedSeat);
            }
		} else {
            // Nothing happens when data.seat is already the start seat, so a hero on his way back
            // is not re-routed each frame.
            if (data.seat != data.startSeat)
            {
                DevDebug.Log("RELEASED, going to startSeat");
                // Snapping avoids a walk of a distance the agent would treat as already reached.
                if (nearEnoughStartSeat())
                {
                    DevDebug.Log("Near enough startSeat to snap back");
                    Sit(data.startSeat);
                }
                else
                {
                    StartWalkingToSeat(data.startSeat);
                }

                DevDebug.Log("after StartWalkingToSeat:");
            }
        }
    }

    /// <summary>
    /// True when the hero is within 1.2 times the agent's stopping distance of the start seat's
    /// standup spot, measured in x and y; with a stopping distance of 0.5 the limit is 0.6.
    /// </summary>
    bool nearEnoughStartSeat()
    {
        float epsilon = agent.stoppingDistance * 1.2f;
        Vector2 pos = new Vector2(transform.position.x,transform.position.y);
        Vector2 startPos = new Vector2(data.startSeat.standupSpot.position.x, data.startSeat.standupSpot.position.y);
        float distance = Vector2.Distance(pos, startPos);
        DevDebug.Log("distance: " + distance + ", epsilon: " + epsilon);
        return distance <= epsilon;
    }
	
	/// <summary>
	/// Returns the first active power-up whose seat is the given one, or null.
	/// </summary>
	Powerup getPowerupOnSeat (Seat seat)
	{
		foreach (Powerup powerup in Game.game.powerupManager.powers) {
			if (powerup.seat == seat) {
				return powerup;
			}
		}

		return null;
	}

    /// <summary>
    /// Returns the Seat on the hit with the smallest z among touch-area hits at the point, or null
    /// when nothing is hit, any hit is tagged TouchBlocker, or the chosen object has no Seat.
    /// </summary>
    Seat getSeatAt(Vector3 position)
    {
        int mask = LayerMask.GetMask("TouchAreas","TouchBlockers");

        // A zero-direction cast reports the colliders lying at the point itself.
        RaycastHit2D[] hits = Physics2D.RaycastAll(position, Vector2.zero, 0.01f, mask);
        if (hits.Length == 0)
        {
            return null;
        }
		
        RaycastHit2D hit = hits[0];
        // Start value larger than any expected z so the first hit always becomes the candidate.
        float z = 1000000f;
        int nearest = -1;
        for (int i = 0; i < hits.Length; ++i)
        {
            // One blocker anywhere in the hits cancels the pick, even if a seat lies in front of
            // it.
            if (hits[i].collider.gameObject.CompareTag("TouchBlocker"))
            {
                return null;
            }

            if (hits[i].transform.position.z < z)
            {
                z = hits[i].transform.position.z;
                nearest = i;
            }
        }
        hit = hits[nearest];
        return hit.collider.gameObject.GetComponent<Seat>();
    }

    public bool isHybernated()
    {
        return data.state == HeroData.State.HYBERNATED;
    }

    public bool isWalking()
    {
        return data.state == HeroData.State.WALKING;
    }

    public bool isFeeding()
    {
        return data.state == HeroData.State.CUTTING;
    }

    public bool isStanding()
    {
        return data.state == HeroData.State.STANDING;
    }

    /// <summary>
    /// Sitting on the start seat is the only state this reports as safe.
    /// </summary>
    public bool isSafe()
    {
        return data.state == HeroData.State.SITTING && data.seat == data.startSeat;
    }

    public bool hasFailed()
    {
        return data.state == HeroData.State.FAILED;
    }

    public bool hasWon()
    {
        return data.state == HeroData.State.WON;
    }

    /// <summary>
    /// Any state other than hibernated, failed or won counts as playing, including standing and hit
    /// by beam.
    /// </summary>
    public bool isPlaying()
    {
        return data.state != HeroData.State.HYBERNATED && data.state != HeroData.State.FAILED && data.state != HeroData.State.WON;
    }

    /// <summary>
    /// data.patron is set on arrival at a seat and cleared by LeavePatron, level init and revive.
    /// </summary>
    public bool isStandingByPatronForAnyReason()
    {
        return data.patron != null;
    }

	/// <summary>
	/// True while the active rig's layer 0 is in its DecideAfterEating state.
	/// </summary>
	public bool isDecidingWhatToDoAfterEating()
	{
		var stateInfo = _defaultHeroStates.Contains(data.state)
			? defaultHeroAnimator.GetCurrentAnimatorStateInfo(0)
		    : cuttingHeroAnimator.GetCurrentAnimatorStateInfo(0);
		
	    return stateInfo.shortNameHash == afterEatingState;
	}
	/// <summary>
	/// True when a touch-area collider at the hero's position belongs to the start seat, so
	/// standing on its area counts, not only sitting on it.
	/// </summary>
	public bool inSafeZone()
	{
        int mask = LayerMask.GetMask("TouchAreas");

        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, Vector2.zero, 100f, mask);
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.gameObject == data.startSeat.gameObject)
            {
				return true;
            }
        }
		return false;
    }

    /// <summary>
    /// Always lowers a blocking patron's hand; the patron is told the player is leaving, cleared
    /// and announced through heroLeftPatron only when the hero is not walking.
    /// </summary>
    public void LeavePatron()
    {
        if (data.patron.isBlocking())
        {
            data.patron.LowerHand();
        }
        if (!isWalking())
        {
            data.patron.PlayerLeaving();
            Patron p = data.patron;
            data.patron = null;
            heroLeftPatron.Dispatch(p);
        }
    }

    /// <summary>
    /// Teleports root and visual to the start seat's sitting spot with the sitting depth and fires
    /// "restart" without changing data.state, so callers set the state first.
    /// </summary>
    public void PutAtStartSeat()
    {
        if (data.startSeat == null)
        {
            Debug.LogError("Start seat not initialized");
        }
        data.seat = data.startSeat;

        transform.position = data.startSeat.sittingSpot.position;
        visual.transform.position = data.startSeat.sittingSpot.position;
        adjustZAtStartSeat(data.startSeat.sittingSpot.position);
        Trigger("restart");
    }

    /// <summary>
    /// Stops the agent, records the seat, switches to SITTING and places root and visual on the
    /// sitting spot with the sitting depth.
    /// </summary>
    public void Sit(Seat seat)
    {
        agent.Stop();
        data.seat = seat;
        DevDebug.Log("SIT");
        SwitchState(HeroData.State.SITTING);
        var pos = data.seat.sittingSpot.position;
        transform.position = pos;
        visual.transform.position = data.seat.sittingSpot.position;
        adjustZAtStartSeat(pos);
    }

    /// <summary>
    /// Same formula as adjustZPositionForWalking but with the larger sitting offset; for y = 2 it
    /// gives z 8.28.
    /// </summary>
    private void adjustZAtStartSeat(Vector3 seatPos)
    {
        var desiredZ = new Vector3(seatPos.x, seatPos.y, seatPos.y * 5.0f - zOffsetTowardsCameraWhenSitting);
        visual.transform.position = desiredZ;
    }

    /// <summary>
    /// Moves the root to the standup spot so the path starts from beside the seat.
    /// </summary>
    public void StandUp()
    {
        transform.position = data.seat.standupSpot.position;
    }

    /// <summary>
    /// Leaves the current seat or patron, picks the closest usable hotspot of the target seat and
    /// asks the agent for a path; on success the state becomes WALKING, unless arrival already
    /// fired during the request.
    /// </summary>
    public void StartWalkingToSeat(Seat seat)
    {
        DevDebug.Log("Start walking to " + seat.name);
        // Stopping first restarts the loop from the beginning instead of layering a second copy.
        soundManager.StopSound(CustomSoundMapping.Map.GarfieldWalkingLoop, SoundLayer.Main);
        soundManager.PlaySound(CustomSoundMapping.Map.GarfieldWalkingLoop, SoundLayer.Main, true);
        bool wasSitting = false;
        // A seated hero stands up and a cutting one ends the cycle as unfinished before leaving.
        if (data.state == HeroData.State.SITTING)
        {
            wasSitting = true;
            StandUp();
        }
        else if (data.state == HeroData.State.CUTTING)
        {
            StopFeeding(false);
        }
        if (isStandingByPatronForAnyReason())
        {
            LeavePatron();
        }
        // Picks the nearest hotspot that is free of obstacles and inside the play area; if none
        // qualifies the hero stays as he is (a hero not walking stops the walking loop), but a
        // sitting hero has already stood up and any feeding has already ended.
        float firstDistance = 1E+13f;
        int destIndex = -1;
        reachableDestinations.Clear();
        float distance = 0f;
        for (int j = 0; j < seat.hotSpots.Count; j++)
        {
            Transform destination = seat.hotSpots[j];

            // For example, hotspots at distances 3 and 1.5 where the second lies on an obstacle:
            // the first is chosen with distance 3.
            bool isColliding = colidingWithObstacles(destination.position);
            if (!isColliding && insidePlayArea(destination.position))
            {
                Vector2 hotSpotPosition = destination.position;
                Vector2 dp = hotSpotPosition - agent.position;
                distance = dp.magnitude;
                
                if (distance < firstDistance)
                {
                    destIndex = j;
                    firstDistance = distance;
                }
            }
        }
        if (destIndex == -1)
        {
            DevDebug.Log("DIDN'T FIND ANY PATHS");
            if (!isWalking())
            {
                soundManager.StopSound(CustomSoundMapping.Map.GarfieldWalkingLoop, SoundLayer.Main);
            }
            return;
        }
        // data.seat changes only once a hotspot exists, so a seat with no usable hotspot leaves
        // the old seat recorded.
        Vector2 destinationPosition = seat.hotSpots[destIndex].position;
        // Kept so a failed path can put a hero who was sitting back on the seat he stood up from.
        Seat previousSeat = data.seat;
        data.seat = seat;

        DevDebug.Log("agent.SetDestination");
        agent.Stop();
        // ArrivedAtSeat may run inside SetDestination when the hero is already at the spot; these
        // flags let it mark that case.
        settingDestination = true;
        nearDestinationWhileSettingIt = false;
        if (agent.SetDestination(destinationPosition, ArrivedAtSeat))
        {
            DevDebug.Log("FOUND PATH to (" + destinationPosition.x + "," + destinationPosition.y + ")");
            if (!nearDestinationWhileSettingIt)
            {
                SwitchState(HeroData.State.WALKING);
            }
        }
        else
        {
            Debug.LogError("DIDNT FIND PATH");
            // Only a hero who was sitting is put back; otherwise he keeps his current state with
            // data.seat already pointing at the unreachable seat.
            if (wasSitting)
            {
                Sit(previousSeat);
            }
        }
        // The press that started this walk is not read again on the next tick.
        settingDestination = false;
        skipInputInThisTick = true;
        DevDebug.Log("StartWalkingToSeat end");
    }

    /// <summary>
    /// True when an Obstacles collider lies at the position; its name is logged.
    /// </summary>
    public bool colidingWithObstacles(Vector2 position)
    {
        int mask = LayerMask.GetMask("Obstacles");
        RaycastHit2D rh2d = Physics2D.Raycast(position, Vector2.zero, 1f, mask);
        if (rh2d.collider != null)
        {
            DevDebug.Log("   ELIMINATED because of collision with " + rh2d.collider.gameObject.name);
        }
        return rh2d.collider != null;
    }

    /// <summary>
    /// Strict comparisons, so a point exactly on the edge counts as outside; with bounds never read
    /// all of them are zero and every point is outside.
    /// </summary>
    public bool insidePlayArea(Vector2 position)
    {
        Bounds bounds = playAreaBounds;
        return position.x > bounds.min.x && position.x < bounds.max.x && position.y > bounds.min.y && position.y < bounds.max.y;
    }

    public void ArrivedAtSeatWhileProbing(bool hasArrived)
    {
        DevDebug.Log("ARRIVED WHILE PROBING");
    }

    /// <summary>
    /// Agent callback at the end of a path; when the hero did arrive it stops the walk sound, lets
    /// a patron's specific behaviour take over, or else sits at the start seat or handles
    /// power-ups, pickups and the patron of the reached seat.
    /// </summary>
    public void ArrivedAtSeat(bool hasArrived)
    {
        DevDebug.Log("ARRIVED while in " + data.state);
        if (hasArrived)
        {

            // Marks an arrival that happened inside SetDestination so StartWalkingToSeat keeps the
            // state set here.
            if (settingDestination)
            {
                DevDebug.Log("NEAR DESTINATION WHILE SETTING IT");
                nearDestinationWhileSettingIt = true;
            }
            soundManager.StopSound(CustomSoundMapping.Map.GarfieldWalkingLoop, SoundLayer.Main);
            // When the patron's specific behaviour overrides arrival, none of the sitting, pickup
            // or feeding handling below runs and data.patron is not updated.
            if (!ArrivalOverride(data.seat.patron))
            {
                data.patron = data.seat.patron;
                if (data.seat == data.startSeat)
                {
                    DevDebug.Log("AT START SEAT ==> SITING");
                   Sit(data.startSeat); 
                }
                else
                {
                    // A power-up on the seat is counted per type in the game totals and started
                    // through powerupStarted.
                    Powerup powerup = getPowerupOnSeat(data.seat);
                    
                    if (powerup != null)
					{
						DevDebug.LogDralara ("+++ Powerup picked in level! " + powerup.powerType);
                        switch (powerup.powerType)
                        {
                            case PowerupConfigData.Type.INVISIBILITY:
                                Game.game.invisibilityUsed++;
                                break;
                            case PowerupConfigData.Type.ODIE:
                                Game.game.odieUsed++;
                                break;
                            case PowerupConfigData.Type.POOKIE:
                                Game.game.pookieUsed++;
                                break;
                            case PowerupConfigData.Type.TIMEFREEZE:
                                Game.game.timefreezeUsed++;
                                break;
                            case PowerupConfigData.Type.LASAGNA:
                                Game.game.lasagnaUsed++;
                                break;
                            default:
                                Debug.LogError("Picked powerup doesn't have proper type! powerType: " + powerup.powerType);
                                break;
                        }

                        // With no patron on the seat the hero stands after taking the power-up.
                        powerupStarted.Dispatch(powerup);
					    if (!data.patron)
					    {
					        Stand();
					    }
					}

                    // Pickup types are matched by string; "mystery" and "mysteryPremium" add one
                    // box to the inventory and announce the change, "currency" only counts the
                    // pickup, and other types are killed without counting.
                    if (data.seat.pickup)
                    {
                        if (data.seat.pickup.pickupType == "mystery")
                        {
                            Game.game.mysteryBoxesCollectedInLevel++;
                            inventoryStateModel.IncreaseQuantity("MysteryBox", 1);
                            singleUseItemQuantuityChanged.Dispatch("MysteryBox", "MysteryBox");
                        }
                        else if (data.seat.pickup.pickupType == "mysteryPremium")
                        {
                            Game.game.mysteryBoxesPremiumCollectedInLevel++;
                            inventoryStateModel.IncreaseQuantity("MysteryBoxPremium", 1);
                            singleUseItemQuantuityChanged.Dispatch("MysteryBoxPremium", "MysteryBoxPremium");
                        }
                        else if (data.seat.pickup.pickupType == "currency")
                        {
                            Game.game.hardCurrencyCollectedInLevel++;
                        }

                        data.seat.pickup.Kill();
                    }
                    // A blocking patron refuses the hero with a raised hand and deny sound;
                    // otherwise feeding starts if the patron allows it, else the hero stands.
                    if (data.patron)
                    {
                        if (data.patron.isBlocking())
                        {
                            DevDebug.Log("AT BLOCKING PATRON");
                            data.patron.RaiseHand();
                            soundManager.PlaySound(CustomSoundMapping.Map.PatronBlockDeny, SoundLayer.Main, false);
                            data.patron.PreventFromLeaving();
                            Stand();
                        }
                        else if(!CanStartFeeding())
                        {
                            Stand();
                        } else {
							DevDebug.Log ("AT AVAILABLE PATRON");
                            DevDebug.Log("Hero.ArrivedAtSeat: START FEEDING");
                            StartFeeding(data.patron);
                        }
					}
					// A seat with neither power-up nor patron leaves the hero standing there.
					if (!powerup && !data.patron) {
						Stand ();
					}
                }
            }
            // Applied to every real arrival, including the start seat, so the next tick does not
            // read input.
            skipInputInThisTick = true;
        }
    }

    /// <summary>
    /// False for a missing patron or one without a specific behaviour; otherwise the seat patron's
    /// behaviour decides whether it handles the arrival itself.
    /// </summary>
    public bool ArrivalOverride(Patron patron)
    {
        if (patron == null || patron.specific == null)
        {
            return false;
        }

        return data.seat.patron.specific.OverrideArrival();
    }

    /// <summary>
    /// Switches to CUTTING, resets the eat flag so CheckKissing can fire once this cycle, announces
    /// the feeding, and picks the facing used while standing next to the patron.
    /// </summary>
    public void StartFeeding(Patron patron)
    {
        SwitchState(HeroData.State.CUTTING);
        calculateFoodLaunchStartTimeBasedOnSpeedups();
        data.eatingAnimTriggered = false;
        feedingStarted.Dispatch(data.patron);

        // A patron straight above or below, with an x difference of 0, counts as on the right and
        // gives facing x 1.
        if ((data.patron.transform.position - transform.position).x >= 0f)
        {
            flipping = new UnityEngine.Vector3(1f, 1f, 1f);
        }
        else
        {
            flipping = new UnityEngine.Vector3(-1f, 1f, 1f);
        }
    }

    void calculateFoodLaunchStartTimeBasedOnSpeedups()
    {
        float mealDuration = data.patron.config.mealDuration * (1f / feedingSpeedupFactor());
        float cuttingTime = mealDuration - eatingAnimationClip.length;
        if (cuttingTime <= 0f)
        {
            Debug.LogError("Cutting time mustn't be shorter than eating animation length!");
        }
        foodLaunchTimeParam = cuttingTime / mealDuration;
        foodLaunchTimeParam = 1f;   
    }

    /// <summary>
    /// Multiplier applied to feeding speed: 2 during LASAGNA, 1 otherwise.
    /// </summary>
    public float feedingSpeedupFactor()
    {
        if (Game.game.powerupManager.activePower && Game.game.powerupManager.activePower.powerType == PowerupConfigData.Type.LASAGNA)
        {
            return lasagnaSpeedupFactor;
        }
        return 1f;
    }

    /// <summary>
    /// Fires at most once per cycle: at the threshold it plays "eat", completes the patron's cycle
    /// when there is a patron, and ends the feeding as finished.
    /// </summary>
    void CheckKissing(float progressParam)
    {
        if (progressParam >= foodLaunchTimeParam && !data.eatingAnimTriggered)
        {
            data.eatingAnimTriggered = true;
            Trigger("eat");
            if (data.patron != null)
            {
                data.patron.CompleteFeedingCycle();
            }
            // feedingEnded is dispatched before CatchFoodFrom, with cycleFinished true because the
            // threshold was reached.
            StopFeeding(true);
            CatchFoodFrom(data.patron);
        }
    }

    /// <summary>
    /// cycleFinished is false when feeding is cut short by walking away, a win, a fail or a revive
    /// prompt.
    /// </summary>
    public void StopFeeding(bool cycleFinished)
    {
        feedingEnded.Dispatch(data.patron, cycleFinished);
    }

    /// <summary>
    /// Ignores beams while the hero sits on the start seat, stands on its touch area, or has
    /// INVISIBILITY active; otherwise, while playing, records which beam caught him and dispatches
    /// caught.
    /// </summary>
    public void ReactToBeamHit(bool isPrincipalBeam)
    {
        // The && binds before ||, so this reads as sitting on the start seat, or inside the safe
        // zone in any state.
        if (data.state == HeroData.State.SITTING && data.seat == data.startSeat || inSafeZone()) 
        {
            return;
        }

        if (Game.game.powerupManager.activePower && Game.game.powerupManager.activePower.powerType == PowerupConfigData.Type.INVISIBILITY)
        {
            return;
        }

        // A hero who has already won, failed or is hibernated is not caught again.
        if (isPlaying())
        {
            soundManager.StopSound(CustomSoundMapping.Map.GarfieldWalkingLoop, SoundLayer.Main);

            Game.game.coughtBy = isPrincipalBeam ? Game.CaughtBy.PRINCIPAL : Game.CaughtBy.SECURITY;
            caught.Dispatch();
        }
    }

    /// <summary>
    /// State is set to WON before the trigger so Trigger shows the rig for WON; the agent is
    /// stopped so the hero stays in place.
    /// </summary>
    void FeebleWin()
    {
        SwitchState(HeroData.State.WON);
        Trigger("win small");
        DevDebug.Log("Hero.FebbleWin => WON");
        agent.Stop();
    }

    void MegaWin()
    {
        DevDebug.Log("Hero.MegaWin => WON");
        SwitchState(HeroData.State.WON);
        Trigger("win mega");
        agent.Stop();
    }

    /// <summary>
    /// HIT_BY_BEAM is set first so "beam hit" plays on the default rig, then Fail moves the state
    /// to FAILED.
    /// </summary>
    void FailCaught()
    {
        SwitchState(HeroData.State.HIT_BY_BEAM);
        Trigger("beam hit");
        Fail();
    }

    void FailTimeOut()
    {
        DevDebug.Log("Hero.FailTimeOut");
        Trigger("lose");
        Fail();
    }

    void FailObjectiveUnfulfilled()
    {
        DevDebug.Log("Hero.FailObjectiveUnfulfilled");
        Trigger("lose");
        Fail();
    }

    void FailAllPatronsLeft()
    {
        DevDebug.Log("Hero.FailAllPatronsLeft");
        Trigger("lose");
        Fail();
    }

    /// <summary>
    /// Shared end of every fail path; Trigger has already run for the chosen reaction.
    /// </summary>
    void Fail()
    {
        DevDebug.Log("Hero.Fail => FAILED!");
        SwitchState(HeroData.State.FAILED);
        agent.Stop();
    }
	
	public void CatchFoodFrom (Patron patron)
	{
	}

    void playCostumeChangeFX()
	{
	}

    /// <summary>
    /// Removes any worn costume, then shows every costume whose main or additional animator has
    /// this name; a costume that replaces the hero also hides the base hero or outfit animators.
    /// </summary>
    public void WearCostume(string costumeName)
    {

        if (activeCostume != null)
        {
            UnwearCostume();
        }

        for (int i = 0; i < costumes.Count; i++)
        {
            if (costumeName == costumes[i].animator.gameObject.name ||
                (costumes[i].additionalAnimator != null && costumeName == costumes[i].additionalAnimator.gameObject.name))
            {
                activeCostume = costumes[i];
                ToggleVisibility(activeCostume.animator);

                if (activeCostume.additionalAnimator != null)
                {

                    ToggleVisibility(activeCostume.additionalAnimator);
                }

                // Hero or outfit animators are toggled together with the costume, so UnwearCostume
                // toggles them again.
                if (activeCostume.replacesHero)
                {
                    DecideWhatToToggle();
                }
            }
        }

        playCostumeChangeFX();
    }
    
    /// <summary>
    /// Toggles the outfit animators when a non-Classic outfit is active, the base hero animators
    /// otherwise, matching the choice made in Start.
    /// </summary>
    void DecideWhatToToggle()
    {
        if (Game.game.activeOutfit != null && !Game.game.activeOutfit.id.Contains("Classic"))
        {
            ToggleVisibility(defaultOutfitAnimator);
            ToggleVisibility(cuttingOutfitAnimator);
        }
        else
        {
            ToggleVisibility(defaultHeroAnimator);
            ToggleVisibility(cuttingHeroAnimator);
        }
    }

    /// <summary>
    /// Reverses WearCostume's toggles in the opposite order and resets the vertical scale that
    /// blinking may have left at 0; does nothing when no costume is worn.
    /// </summary>
    public void UnwearCostume()
    {
        if (activeCostume == null)
        {
            return;
        }

        if (activeCostume.replacesHero)
        {
            DecideWhatToToggle();
        }
        ToggleVisibility(activeCostume.animator);

        if (activeCostume.additionalAnimator != null)
        {
            ToggleVisibility(activeCostume.additionalAnimator);
        }

        activeCostume = null;

        playCostumeChangeFX();

        visual.localScale = new Vector3(visual.localScale.x, 1f, visual.localScale.z);
    }

    /// <summary>
    /// Moves the animator to the visual's x and y and flips its depth between the visual's z and
    /// 100000 below it, based on its current z.
    /// </summary>
    public void ToggleVisibility(Animator costumeOrHero)
    {
		float hiddenZ = -100000.0f;
		// Example with the visual at z 3: an animator at z 3 is not below 0, so it moves to z
		// -99997; on the next call its z is below 0, so it returns to z 3.
		hiddenZ = costumeOrHero.transform.position.z < 0 ? 0 : hiddenZ;

        costumeOrHero.transform.position = new UnityEngine.Vector3(visual.transform.position.x, visual.transform.position.y, visual.transform.position.z + hiddenZ);
    }

    /// <summary>
    /// Toggles each outfit animator's scale between full size and zero; a scale below 1 on x counts
    /// as hidden.
    /// </summary>
    public void ToggleVisibilityForOutfit()
    {
        if (defaultOutfitAnimator != null)
        {
            if (defaultOutfitAnimator.gameObject.transform.localScale.x < 1f)
            {
                defaultOutfitAnimator.gameObject.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
            }
            else
            {
                defaultOutfitAnimator.gameObject.transform.localScale = new UnityEngine.Vector3(0f, 0f, 0f);
            }
        }

        if (cuttingOutfitAnimator != null)
        {
            if (cuttingOutfitAnimator.gameObject.transform.localScale.x < 1f)
            {
                cuttingOutfitAnimator.gameObject.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
            }
            else
            {
                cuttingOutfitAnimator.gameObject.transform.localScale = new UnityEngine.Vector3(0f, 0f, 0f);
            }
        }
    }

    private void memorizePlayAreaBounds()
    {
        
    }
	
	/// <summary>
	/// The play-area collider is enabled just long enough to read its bounds, then left in its
	/// earlier enabled state.
	/// </summary>
	private void OnGameObjectReferencesValid()
	{
        BoxCollider2D playArea = Game.game.polyNav.GetComponent<BoxCollider2D>();
        bool wasEnabled = playArea.enabled;
        playArea.enabled = true;
        playAreaBounds = playArea.bounds;
	    playArea.enabled = wasEnabled;
	}

    /// <summary>
    /// Resets the hero for a new level: start seat from startMarker, seated and placed on it, rig
    /// chosen from the state, no patron, no blink and plain power-up visuals.
    /// </summary>
    void OnLevelInitialized(LevelData levelData)
    {
        data.startSeat = startMarker.GetComponent<Seat>();
        Debug.Log("Hero.OnLevelInitialized = > HYBERNATED");
        data.state = HeroData.State.HYBERNATED;
        // Sit ends with the state at SITTING, and the rig activation below follows that state.
        Sit(data.startSeat);

	    defaultHero.SetActive(_defaultHeroStates.Contains(data.state));
	    cuttingHero.SetActive(!_defaultHeroStates.Contains(data.state));

        data.eatingAnimTriggered = false;

        data.patron = null;

        // Places root and visual again and fires "restart" so every animator returns to its start.
        PutAtStartSeat();

        isBlinking = false;

        cuteFX.gameObject.SetActive(false);
        superFX.gameObject.SetActive(false);
        headMaterial.mainTexture = normalHeadTexture;
    }

    /// <summary>
    /// Seated is the state gameplay begins from; the gameplay hook is attached from this point.
    /// </summary>
    void OnGameplayStarted()
    {
        DevDebug.Log("Hero.OnGameplayStarted => SITTING");
        data.state = HeroData.State.SITTING;
        EnableGameplayUpdater();
    }

    /// <summary>
    /// Removing before adding keeps GameplayUpdater in the chain once even when this runs again, as
    /// after a revive.
    /// </summary>
    void EnableGameplayUpdater()
    {
        updater -= EmptyUpdater;
        updater -= GameplayUpdater;
        updater += GameplayUpdater;
    }

    /// <summary>
    /// Blinking and GameplayUpdater are detached, and EmptyUpdater is re-added once so Update still
    /// has a target.
    /// </summary>
    void DisableGameplayUpdater()
    {
        updater -= Blinking;
        updater -= GameplayUpdater;
        updater -= EmptyUpdater;
        updater += EmptyUpdater;
    }

    /// <summary>
    /// Plays the large or small win, restores vertical scale, ends an ongoing feeding as
    /// unfinished, stops the walk sound and detaches the gameplay hook.
    /// </summary>
    void OnLevelWon(bool massive)
    {
        DevDebug.Log("Hero RECEIVED OnLevelWon");
        // Read before the win switches the state to WON.
        bool wasCutting = data.state == HeroData.State.CUTTING;

        if (massive)
        {
            MegaWin();
        }
        else
        {
			FeebleWin();
        }

        // A blink may have left the visual flattened to 0 on y.
        visual.localScale = new Vector3(visual.localScale.x, 1f, visual.localScale.z);

        if (wasCutting)
        {
            StopFeeding(false);
        }

        // The coroutine stops the walking loop on the next frame, so a loop started later in this
        // frame is stopped too.
        StartCoroutine("KillWalkSound");
        DisableGameplayUpdater();
    }

    /// <summary>
    /// Waits one frame, then stops the walking loop.
    /// </summary>
    IEnumerator KillWalkSound()
    {
        yield return null;

        soundManager.StopSound(CustomSoundMapping.Map.GarfieldWalkingLoop, SoundLayer.Main);
    }

    /// <summary>
    /// Plays the reaction for the cause, then resets scale, ends feeding, stops the walk sound and
    /// detaches the gameplay hook like OnLevelWon; a cause not listed only gets that shared part.
    /// </summary>
    void OnLevelFailed(Game.LevelEndCause cause)
    {
        // Read before the fail handlers switch the state to FAILED.
        bool wasCutting = data.state == HeroData.State.CUTTING;
        switch (cause)
        {
            case Game.LevelEndCause.FAIL_CAUGHT:
                FailCaught();
                break;

            case Game.LevelEndCause.FAIL_TIME_OUT:
                FailTimeOut();
                break;

            case Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED:
                FailObjectiveUnfulfilled();
                break;

            case Game.LevelEndCause.FAIL_ALL_PATRONS_LEFT:
                FailAllPatronsLeft();
                break;
        }

        visual.localScale = new Vector3(visual.localScale.x, 1f, visual.localScale.z);

        if (wasCutting)
        {
            StopFeeding(false);
        }

        StartCoroutine("KillWalkSound");
        DisableGameplayUpdater();
    }

    /// <summary>
    /// The revive prompt freezes the hero: feeding ends as unfinished, the walk sound stops and
    /// input is no longer read.
    /// </summary>
    void OnReviveStart(ModalPopupRevive.ReasonForRevive reason, float reviveTime, bool showCoinButton)
    {
        if (data.state == HeroData.State.CUTTING)
        {
            StopFeeding(false);
        }

        StartCoroutine("KillWalkSound");
        DisableGameplayUpdater();
    }

    /// <summary>
    /// Returns the hero to the start seat seated with no patron, puts back a costume removed by an
    /// end-of-level trigger, and reattaches the gameplay hook.
    /// </summary>
    void OnReviveSuccess(int additionalTimeRevive)
    {
        DevDebug.Log("SITTING in Hero.OnReviveSuccess");
        data.patron = null;
        data.state = HeroData.State.SITTING;
        PutAtStartSeat();
        // The costume is found again by its main animator's name through WearCostume.
        if (oldCostume != null)
        {
            WearCostume(oldCostume.animator.gameObject.name);
            oldCostume = null;
        }
        EnableGameplayUpdater();
    }

    void OnReviveFailed(ModalPopupRevive.ReasonForRevive reason)
    {
    }

    /// <summary>
    /// Attaches Blinking once and starts its countdown; further signals are ignored until
    /// isBlinking is cleared.
    /// </summary>
    void Blink(Powerup powerup)
    {
        if (!isBlinking)
        {
            isBlinking = true;
            blinkCurrentTime = blinkTime;
            updater -= Blinking;
            updater += Blinking;
        }
    }

    /// <summary>
    /// Every blinkTime seconds flips the visual's y scale between 0 and 1; at 60 frames per second
    /// a flip comes about every 6 frames. Without a worn costume it detaches itself and changes
    /// nothing.
    /// </summary>
    void Blinking()
    {

        if (activeCostume == null)
        {
            updater -= Blinking;
            return;
        }
        blinkCurrentTime -= Time.deltaTime;
        
        // The countdown restarts from blinkTime and does not carry over the overshoot.
        if (blinkCurrentTime < 0)
        {
            blinkCurrentTime = blinkTime;

            if (visual.localScale.y < 1f)
            {
                visual.localScale = new Vector3(visual.localScale.x, 1f, visual.localScale.z);
            }
            else
            {
                visual.localScale = new Vector3(visual.localScale.x, 0f, visual.localScale.z);
            }
        }
    }

	void OnFeedingUpdate(float param, Patron patron)
	{

	}
}
