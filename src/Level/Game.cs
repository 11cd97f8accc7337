/*
 * Runs one level from load to end screen. Awake picks the level config from the match state,
 * spawns the hero and one patron per configured seat, and subscribes to the level signals. Setup
 * runs a frame later: it initializes the level's parts and slides in the objective, and when the
 * objective slides out, play starts. While playing, Update ticks the clock and checks for
 * time-out, idle failure and an early win. Signal handlers count the score, angered and leaving
 * patrons, blocking and revives. Win and Fail both go through End, which stops play and, after the
 * end animations, opens the end screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level core: loads the started match's level, sets up its seats, patrons, hero and watcher,
/// runs the briefing, the clock and the score, and ends the level won or failed by its game mode.
/// </summary>
public class Game : GameView
{
    /// <summary>
    /// States move from LOADING to BRIEFING (Setup), then to PLAYING (objective slide-out), can
    /// switch to PAUSED or REVIVING and back, and end in ENDED.
    /// </summary>
    public enum State { LOADING, BRIEFING, PLAYING, PAUSED, REVIVING, ENDED }
    public enum CaughtBy { PRINCIPAL, SECURITY }
    public enum LevelEndCause { WIN, FAIL_CAUGHT, FAIL_TIME_OUT, FAIL_OBJECTIVE_UNFULFILLED, FAIL_ALL_PATRONS_LEFT }
    public enum LevelProgress { LEVEL_STARS, LEVEL_SCORE }

    /// <summary>
    /// Set before base.Awake and before the hero and patrons are instantiated below, so their Awake
    /// can already reach this instance. It is cleared on destroy only if it still points here.
    /// </summary>
    public static Game game;

    #region Inject
    [Inject] public LevelInitialized levelInitialized { get; set; }
    [Inject] public GameObjectReferencesValid gameObjectReferencesValid { get; set; }
    [Inject] public GameplayStarted gameplayStarted { get; set; }
    [Inject] public LevelWon levelWon { get; set; }
    [Inject] public LevelFailed levelFailed { get; set; }
    [Inject] public LevelEndAnimationsStarted levelEndAnimationsStarted { get; set; }
    [Inject] public ShowEndScreen showEndScreen { get; set; }
    [Inject] public LevelTogglePause levelTogglePause { get; set; }
    [Inject] public IncreaseScore increaseScore { get; set; }
    [Inject] public IncreaseBonusScore increaseBonusScore { get; set; }
    [Inject] public LevelDropSoftCurrency levelDropSoftCurrency { get; set; }
    [Inject] public PatronAngered patronAngered { get; set; }
    [Inject] public PatronLeft patronLeft { get; set; }
    [Inject] public PatronStartedBlinking patronStartedBlinking { get; set; }
    [Inject] public PatronBlockingStarted patronBlockingStarted { get; set; }
    [Inject] public FeedingUpdate feedingUpdate { get; set; }
    [Inject] public FeedingEnded feedingEnded { get; set; }
    [Inject] public Caught caught { get; set; }
    [Inject] public ReviveStart reviveStart { get; set; }
    [Inject] public ReviveSuccess reviveSuccess { get; set; }
    [Inject] public ReviveFailed reviveFailed { get; set; }
    [Inject] public BriefingFinished briefingFinished { get; set; }
    [Inject] public ObjectiveSlideInFinished objectiveSlideInFinished { get; set; }
    [Inject] public ObjectiveSlideOutFinished objectiveSlideOutFinished { get; set; }
    [Inject] public ModalPrelevelBoosterStarted modalPrelevelBoosterStarted { get; set; }
    [Inject] public TomRunStarted tomRunStarted { get; set; }
    [Inject] public TomDanceStarted tomDanceStarted { get; set; }
    [Inject] public TomDanceEnded tomDanceEnded { get; set; }
    [Inject] public MatchStateModel matchStateModel { get; set; }
    [Inject] public MapConfigModel mapConfigModel { get; set; }
    [Inject] public LevelConfigModel levelConfigModel { get; set; }
    [Inject] public LevelStateModel levelStateModel { get; set; }
    [Inject] public PatronConfigModel patronConfigModel { get; set; }
    [Inject] public InventoryStateModel inventoryStateModel { get; set; }
    [Inject] public GeneralParameterConfigModel generalParameterConfigModel { get; set; }
    [Inject] public GeneralServices generalServices { get; set; }
    [Inject] public GameStorage gameStorage { get; set; }
    [Inject] public IModalityManager modalityManager { get; set; }
    [Inject] public IInterventionManager interventionManager { get; set; }
    [Inject] public DeltaDNAEventsService analytics { get; set; }
    #endregion

    // Scene references.
    public PowerupManager powerupManager;
    public WatcherBeam watcherBeam;
    public Watcher watcher;
    public FeedBar feedBar;
    public PolyNav2D polyNav;
    public Seat startSeat;
    public Transform heroHolder;
    public LevelProgressController levelProgress;
    public Animator objectiveAnimator;
    public Text objectiveText;
    public Text timeText;
    public TutorialLevel tutorial;

    [HideInInspector] public Hero hero;
    [HideInInspector] public LevelConfigData level;
    [HideInInspector] public LevelData levelData;
    [HideInInspector] public State state = State.LOADING;
    [HideInInspector] public List<Patron> patrons = new List<Patron>();
    /// <summary>
    /// Filled by OnPatronBlockingStarted; UpdateBlocking removes patrons once they stop blocking.
    /// </summary>
    List<Patron> blockedPatrons = new List<Patron>();
    [HideInInspector] public List<AnimationGroupOptimizer> animationGroupOptimizers = new List<AnimationGroupOptimizer>();
    [HideInInspector] public OutfitConfigData activeOutfit;
    /// <summary>
    /// A per-frame hook that runs only while playing. It starts as an empty delegate, so calling it
    /// needs no null check.
    /// </summary>
    public Action updater = delegate { };

    // Counters and flags the level's parts and the analytics read.
    [HideInInspector] public float levelTotalTime, levelTimeLeft, patronDissapearancesStartTime;
    [HideInInspector] public int remainingTimeUntilEndLevel, mealsEaten, finishedHaircuts, numberAngryPatrons, numberOfRevivesUsed;
    [HideInInspector] public int softCurrencyCollectedInLevel, hardCurrencyCollectedInLevel, mysteryBoxesCollectedInLevel, mysteryBoxesPremiumCollectedInLevel;
    [HideInInspector] public int numberBoughtBoosters, numberUsedBoosters;
    [HideInInspector] public int invisibilitySpawn, invisibilityUsed, lasagnaSpawn, lasagnaUsed, odieSpawn, odieUsed, pookieSpawn, pookieUsed, timefreezeSpawn, timefreezeUsed;
    [HideInInspector] public bool blockAnimOutObjectiveMsgTimer, preLevelBoosterRVClicked, RVWatchedForRevive;
    [HideInInspector] public string chosenOutfit, interventionOne = "NONE", interventionTwo = "NONE", interventionThree = "NONE";
    [HideInInspector] public CaughtBy coughtBy;
    [HideInInspector] public PatronConfigData patronForStopLeavingTutorialChosen;
    [HideInInspector] public int stars;
    [HideInInspector] public LevelEndCause endCause;

    /// <summary>
    /// blinkingPatrons counts patrons that started blinking and have not yet left. The random
    /// fields cache one value per frame and per count.
    /// </summary>
    int blinkingPatrons, randomFrame = -1, randomCount, randomValue;
    /// <summary>
    /// Seconds since the hero last fed. It resets to zero on every frame the hero is feeding.
    /// </summary>
    float hungerTime;
    bool boosterOffered;

    protected override void Awake()
    {
        game = this;
        base.Awake();
        var match = matchStateModel.GetState();
        // When the match names no level config, the level comes from the Default map's list at
        // levelIndex. For example, index 0 takes the first name.
        string id = match.levelConfigId != null ? match.levelConfigId : mapConfigModel.GetMapConfigById("Default").levelNames[match.levelIndex];
        level = levelConfigModel.GetLevelConfigById(id);
        // currentStarIndex starts at the best star count already saved for this level.
        levelData = new LevelData { config = level, currentStarIndex = levelStateModel.GetLevelProgress(level.id, LevelProgress.LEVEL_STARS).value };
        levelTotalTime = levelTimeLeft = level.time;
        remainingTimeUntilEndLevel = (int)levelTimeLeft;
        patronDissapearancesStartTime = level.patronDissapearancesStartTime;
        chosenOutfit = GameDefinitions.selectedCheater.ToString();

        // The selected character picks the hero prefab: TAMMY uses the female prefab, every other
        // choice the male one.
        GameObject heroObject = Instantiate(gameStorage.Get(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY ? PrefabID.HERO_FEMALE : PrefabID.HERO_MALE), heroHolder);
        heroObject.GetComponent<Hero>().startMarker = startSeat.gameObject;

        Seat[] seats = FindObjectsOfType<Seat>();
        foreach (PatronDescription description in level.patrons)
        {
            PatronConfigData config = patronConfigModel.GetConfig(description.patronName);
            // First throws if no seat's name matches the description's location, so each patron in
            // the level config needs a seat with that exact name in the scene.
            Seat seat = seats.First(s => s.name == description.location.itemName);
            Patron patron = Instantiate(gameStorage.Get(config.prefab), seat.transform).GetComponent<Patron>();
            // Each patron is parented to its seat, placed on the seat's sitting spot and takes the
            // seat's marks and glow. Seat and patron then point at each other.
            patron.transform.position = seat.sittingSpot.position;
            patron.config = config;
            patron.seat = seat;
            patron.checkMark = seat.checkMark;
            patron.xMark = seat.xMark;
            patron.redGlowWhenLeaving = seat.redGlowWhenLeaving;
            seat.patron = patron;
            patrons.Add(patron);
        }

        // The signals are bound as game-wide singletons, so every listener added here must be
        // removed in OnDestroy. Otherwise a destroyed level would still receive them.
        increaseScore.AddListener(OnIncreaseScore);
        increaseBonusScore.AddListener(OnIncreaseScore);
        levelDropSoftCurrency.AddListener(OnLevelDropSoftCurrency);
        patronAngered.AddListener(OnPatronAngered);
        patronLeft.AddListener(OnPatronLeft);
        patronStartedBlinking.AddListener(OnPatronStartedBlinking);
        patronBlockingStarted.AddListener(OnPatronBlockingStarted);
        feedingUpdate.AddListener(OnFeedingUpdate);
        feedingEnded.AddListener(OnFeedingEnded);
        caught.AddListener(OnCaught);
        reviveSuccess.AddListener(OnReviveSuccess);
        reviveFailed.AddListener(OnReviveFailed);
        levelTogglePause.AddListener(OnTogglePause);
        briefingFinished.AddListener(OnBriefingFinished);
        objectiveSlideInFinished.AddListener(OnObjectiveSlideInFinished);
        objectiveSlideOutFinished.AddListener(OnObjectiveSlideOutFinished);
        tomDanceStarted.AddListener(OnTomDanceStarted);
    }

    protected override void OnDestroy()
    {
        increaseScore.RemoveListener(OnIncreaseScore);
        increaseBonusScore.RemoveListener(OnIncreaseScore);
        levelDropSoftCurrency.RemoveListener(OnLevelDropSoftCurrency);
        patronAngered.RemoveListener(OnPatronAngered);
        patronLeft.RemoveListener(OnPatronLeft);
        patronStartedBlinking.RemoveListener(OnPatronStartedBlinking);
        patronBlockingStarted.RemoveListener(OnPatronBlockingStarted);
        feedingUpdate.RemoveListener(OnFeedingUpdate);
        feedingEnded.RemoveListener(OnFeedingEnded);
        caught.RemoveListener(OnCaught);
        reviveSuccess.RemoveListener(OnReviveSuccess);
        reviveFailed.RemoveListener(OnReviveFailed);
        levelTogglePause.RemoveListener(OnTogglePause);
        briefingFinished.RemoveListener(OnBriefingFinished);
        objectiveSlideInFinished.RemoveListener(OnObjectiveSlideInFinished);
        objectiveSlideOutFinished.RemoveListener(OnObjectiveSlideOutFinished);
        tomDanceStarted.RemoveListener(OnTomDanceStarted);
        // Restores normal time, so leaving the level while paused or reviving does not freeze the
        // next scene.
        Time.timeScale = 1f;
        if (game == this)
        {
            game = null;
        }
    }

    protected override void Start()
    {
        base.Start();
        StartCoroutine(Setup());
    }

    /// <summary>
    /// Waits a frame so the hero and patrons have started, then initializes the level and
    /// shows its objective; the briefing's end starts play.
    /// </summary>
    IEnumerator Setup()
    {
        // Waiting one frame lets the spawned hero and patrons run their Start before the level is
        // initialized.
        yield return null;
        feedBar.gameObject.SetActive(false);
        powerupManager.Init(level);
        watcherBeam.Init(level);
        interventionManager.Init();
        levelProgress.Initialize(level.oneStarScore, level.twoStarsScore, level.threeStarsScore);
        // The state becomes BRIEFING before the dispatches below, so their listeners already see
        // it.
        state = State.BRIEFING;
        levelInitialized.Dispatch(levelData);
        gameObjectReferencesValid.Dispatch();
        analytics.MissionStartedEvent(tutorial.IsTutorial(), level.gameMode.ToString(), level.oneStarScore, level.twoStarsScore, level.threeStarsScore, level.id, level.id, levelData.currentStarIndex);
        string objective;
        // A mode with no objective text formats an empty string, which shows no message.
        GameDefinitions.objectives.TryGetValue(level.gameMode, out objective);
        // The single format argument depends on the mode: angered clients for ANGER_X_CLIENTS,
        // haircuts for COMPLETE_X_HAIRCUTS, and otherwise the one-star score.
        objectiveText.text = string.Format(objective != null ? objective : string.Empty, level.gameMode == GameDefinitions.GameModes.ANGER_X_CLIENTS ? level.minAngeredClients
            : level.gameMode == GameDefinitions.GameModes.COMPLETE_X_HAIRCUTS ? level.minFinishedHaircuts : level.oneStarScore);
        objectiveAnimator.gameObject.SetActive(true);
        objectiveAnimator.SetTrigger("AnimationIn");
    }

    void OnObjectiveSlideInFinished()
    {
        boosterOffered = generalServices.IsDistractionTokenAllowed(level.id);
        if (boosterOffered)
        {
            // When a booster is allowed, this popup takes over the briefing, and briefingFinished
            // is not dispatched from here.
            modalityManager.Add(new AppModalHandle(GameDefinitions.modalityPopupsForPoolLevel[4], IModalMaskType.Masked));
            modalPrelevelBoosterStarted.Dispatch();
        }
        else
        {
            // Without a booster, the objective stays on screen for 2 seconds before the briefing
            // ends.
            StartCoroutine(EndBriefingAfter(2f));
        }
    }

    IEnumerator EndBriefingAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        // The briefing waits as long as another part holds this flag.
        while (blockAnimOutObjectiveMsgTimer)
        {
            yield return null;
        }
        briefingFinished.Dispatch();
    }

    void OnBriefingFinished()
    {
        objectiveAnimator.SetTrigger("AnimationOut");
    }

    void OnObjectiveSlideOutFinished()
    {
        // Only the first slide-out during the briefing starts play; a slide-out in any other state
        // is ignored.
        if (state != State.BRIEFING)
        {
            return;
        }
        objectiveAnimator.gameObject.SetActive(false);
        state = State.PLAYING;
        gameplayStarted.Dispatch();
        tutorial.Begin();
    }

    /// <summary>
    /// While playing, runs the clock: the time's end times out, a belly-rumble (rush) level fails when
    /// the hero stops cutting for longer than BellyRumbleIdleTime, and a met objective with three
    /// stars, or the haircuts of a haircut level with one star, wins at once.
    /// </summary>
    void Update()
    {
        if (state != State.PLAYING)
        {
            return;
        }
        // Each frame runs the hook, then the blocking check, then the clock, and only after that
        // the end checks.
        updater();
        UpdateBlocking();
        // While the time-freeze powerup is active, the clock stops and never goes below zero.
        if (!powerupManager.IsActive(PowerupConfigData.Type.TIMEFREEZE))
        {
            levelTimeLeft = Mathf.Max(0f, levelTimeLeft - Time.deltaTime);
        }
        hungerTime = hero.isFeeding() ? 0f : hungerTime + Time.deltaTime;
        // Rounding up means 0.3 seconds left still shows 0:01. For example, 125 seconds shows
        // 2:05.
        remainingTimeUntilEndLevel = Mathf.CeilToInt(levelTimeLeft);
        timeText.text = remainingTimeUntilEndLevel / 60 + ":" + (remainingTimeUntilEndLevel % 60).ToString("00");
        // Time-out is checked first, so an expired clock never counts as an early win on the same
        // frame.
        if (levelTimeLeft <= 0f)
        {
            OnTimeOut();
        }
        else if (level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE && hungerTime > generalParameterConfigModel.GetFloat("BellyRumbleIdleTime", 5f))
        {
            Fail(LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED);
        }
        else if (ObjectiveMet() && StarsForScore(mealsEaten) >= (level.gameMode == GameDefinitions.GameModes.COMPLETE_X_HAIRCUTS ? 1 : 3))
        {
            Win();
        }
    }

    public bool shouldSkipUpdater()
    {
        // Callers skip their updates outside play and while the tutorial is waiting.
        return state != State.PLAYING || tutorial.isWaiting;
    }

    public int StarsForScore(int score)
    {
        // For example, with thresholds 10, 20 and 30, a score of 25 gives 2 stars and a score of 9
        // gives 0.
        return score >= level.threeStarsScore ? 3 : score >= level.twoStarsScore ? 2 : score >= level.oneStarScore ? 1 : 0;
    }

    /// <summary>
    /// Whether the mode's own objective (beside the score) is met: the clients to anger on an
    /// anger-clients level, the haircuts on a haircut level; the other modes have none.
    /// </summary>
    public bool ObjectiveMet()
    {
        switch (level.gameMode)
        {
            case GameDefinitions.GameModes.ANGER_X_CLIENTS:
                return numberAngryPatrons >= level.minAngeredClients;
            case GameDefinitions.GameModes.COMPLETE_X_HAIRCUTS:
                return finishedHaircuts >= level.minFinishedHaircuts;
        }
        return true;
    }

    void OnIncreaseScore(int score)
    {
        // mealsEaten is the level's score and only grows during play. Bonus score goes through the
        // same handler.
        if (state == State.PLAYING)
        {
            mealsEaten += score;
            levelProgress.SetLevelProgress(mealsEaten);
        }
    }

    void OnLevelDropSoftCurrency(Patron patron, int amount)
    {
        matchStateModel.IncreaseCurrencyEarned(Currency.SOFT, amount);
    }

    void OnPatronAngered(Patron patron)
    {
        // The count grows in any state. In ANGER_MANAGEMENT, a single angered patron during play
        // fails the level.
        numberAngryPatrons++;
        if (state == State.PLAYING && level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
        {
            Fail(LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED);
        }
    }

    void OnPatronStartedBlinking(Patron patron)
    {
        blinkingPatrons++;
    }

    public void decreaseBlinkingPatrons()
    {
        // Clamped at zero, so extra decreases cannot make the count negative.
        blinkingPatrons = Mathf.Max(0, blinkingPatrons - 1);
    }

    public bool canNextPatronStartBlinking()
    {
        return blinkingPatrons == 0;
    }

    void OnPatronLeft(Patron patron)
    {
        // The blinking count drops for any patron that leaves, even after play has ended.
        decreaseBlinkingPatrons();
        if (state != State.PLAYING)
        {
            return;
        }
        // When every patron object is inactive, the level fails. Otherwise a FIRST_TO_FINISH level
        // fails on the first patron that leaves.
        if (patrons.All(p => !p.gameObject.activeSelf))
        {
            Fail(LevelEndCause.FAIL_ALL_PATRONS_LEFT);
        }
        else if (level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH)
        {
            Fail(LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED);
        }
    }

    /// <summary>
    /// The bar shows only while a client is being cut: the update that follows a finished haircut or
    /// a block (the hero stood up) leaves it hidden.
    /// </summary>
    void OnFeedingUpdate(float progress, Patron patron)
    {
        if (hero.isFeeding())
        {
            feedBar.Show(progress, patron);
        }
    }

    /// <summary>
    /// A finished meal counts toward the patron's blocking (one that just finished its haircut is
    /// already waiting to respawn).
    /// </summary>
    void OnFeedingEnded(Patron patron, bool finished)
    {
        feedBar.gameObject.SetActive(false);
        // Only a finished meal counts toward ending a patron's block, and only for a patron that
        // is not currently blocking.
        if (finished && !patron.blocking)
        {
            patron.DecreaseBlockingCounter();
        }
    }

    void OnPatronBlockingStarted(Patron patron)
    {
        blockedPatrons.Add(patron);
    }

    /// <summary>
    /// A blocking patron calms down after its blocking time (its own CalmDownFromBlocking, by message).
    /// </summary>
    void UpdateBlocking()
    {
        // The loop iterates over a copy, because patrons are removed from the list inside it.
        foreach (Patron patron in blockedPatrons.ToList())
        {
            // The message is sent every frame until the patron stops blocking.
            patron.SendMessage("CalmDownFromBlocking");
            if (!patron.blocking)
            {
                blockedPatrons.Remove(patron);
            }
        }
    }

    void OnTimeOut()
    {
        // At time-out, reaching one star with the objective met still wins. Otherwise a revive is
        // offered, or the level fails if none are left.
        if (mealsEaten >= level.oneStarScore && ObjectiveMet())
        {
            Win();
        }
        else
        {
            OfferRevive(ModalPopupRevive.ReasonForRevive.TIME_OUT);
        }
    }

    void OnCaught()
    {
        if (state == State.PLAYING)
        {
            OfferRevive(ModalPopupRevive.ReasonForRevive.CAUGHT);
        }
    }

    void OfferRevive(ModalPopupRevive.ReasonForRevive reason)
    {
        // MaxRevives defaults to 1, so after one used revive the next time-out or catch fails at
        // once.
        if (numberOfRevivesUsed >= generalParameterConfigModel.GetInt("MaxRevives", 1))
        {
            Fail(ReviveFailCause(reason));
            return;
        }
        state = State.REVIVING;
        // With timeScale at 0, the game freezes while the revive popup is open, and only revive
        // success or End sets it back to 1.
        Time.timeScale = 0f;
        watcherBeam.Stop();
        modalityManager.Add(new AppModalHandle(GameDefinitions.modalityPopupsForPoolLevel[1], IModalMaskType.Masked), false);
        reviveStart.Dispatch(reason, generalParameterConfigModel.GetFloat("ReviveTime", 5f), true);
    }

    LevelEndCause ReviveFailCause(ModalPopupRevive.ReasonForRevive reason)
    {
        // A catch always fails as FAIL_CAUGHT. A time-out fails as FAIL_OBJECTIVE_UNFULFILLED when
        // the one-star score was reached, and as FAIL_TIME_OUT otherwise.
        return reason == ModalPopupRevive.ReasonForRevive.CAUGHT ? LevelEndCause.FAIL_CAUGHT
            : mealsEaten >= level.oneStarScore ? LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED : LevelEndCause.FAIL_TIME_OUT;
    }

    void OnReviveSuccess(int additionalTime)
    {
        numberOfRevivesUsed++;
        // The extra seconds are added to the remaining time; levelTotalTime stays unchanged.
        levelTimeLeft += additionalTime;
        state = State.PLAYING;
        Time.timeScale = 1f;
    }

    void OnReviveFailed(ModalPopupRevive.ReasonForRevive reason)
    {
        Fail(ReviveFailCause(reason));
    }

    void OnTogglePause(bool paused)
    {
        // Pausing only works during play or pause, so it cannot interrupt a briefing, a revive or
        // the level's end.
        if (state == State.PLAYING || state == State.PAUSED)
        {
            state = paused ? State.PAUSED : State.PLAYING;
            // Unpausing keeps time stopped while the tutorial is waiting.
            Time.timeScale = paused || tutorial.isWaiting ? 0f : 1f;
        }
    }

    /// <summary>
    /// The pause button: pauses play and opens the pause panel.
    /// </summary>
    public void OnClickPause()
    {
        if (state == State.PLAYING)
        {
            modalityManager.Add(new AppModalHandle(GameDefinitions.modalityPopupsForPoolLevel[0], IModalMaskType.Masked), false);
            levelTogglePause.Dispatch(true);
        }
    }

    /// <summary>
    /// The in-level distraction token: the friend runs in if the player owns one.
    /// </summary>
    public void OnClickSummonFriend()
    {
        // A token is spent only during play, when the player owns at least one and the watcher's
        // beam is not already distracted.
        if (state == State.PLAYING && inventoryStateModel.GetQuantity("SummonTom") > 0 && !watcherBeam.distracted)
        {
            inventoryStateModel.DecreaseQuantity("SummonTom", 1);
            numberUsedBoosters++;
            tomRunStarted.Dispatch();
        }
    }

    void OnTomDanceStarted()
    {
        StartCoroutine(Dance(generalParameterConfigModel.GetFloat("SummonTomDuration", 5f)));
    }

    IEnumerator Dance(float seconds)
    {
        // The watcher dances and its beam stays distracted for the configured seconds, 5 by
        // default, after which both are restored.
        watcherBeam.Distract(true);
        watcher.StartDancing();
        yield return new WaitForSeconds(seconds);
        watcher.EndDancing();
        watcherBeam.Distract(false);
        tomDanceEnded.Dispatch();
    }

    public void Win()
    {
        stars = StarsForScore(mealsEaten);
        matchStateModel.IncreaseCurrencyEarned(Currency.HARD, hardCurrencyCollectedInLevel);
        LevelStateData saved = levelStateModel.GetLevel(level.id);
        // The saved score keeps the better of this run and the stored one. The star progress
        // likewise keeps the better of this run's stars and currentStarIndex.
        var data = new LevelStateData { id = level.id, score = Math.Max(mealsEaten, saved != null ? saved.score : 0), status = MatchStatus.Won };
        data.progress.Add(new GameElementData(GameElementType.State, LevelProgress.LEVEL_STARS.ToString(), Math.Max(stars, levelData.currentStarIndex)));
        data.progress.Add(new GameElementData(GameElementType.State, LevelProgress.LEVEL_SCORE.ToString(), data.score));
        levelStateModel.SetLevel(data);
        End(LevelEndCause.WIN);
        // The won signal carries true only for a three-star win.
        levelWon.Dispatch(stars == 3);
        watcher.StartWinAnimation();
        analytics.MissionCompletedEvent(softCurrencyCollectedInLevel, tutorial.IsTutorial(), level.gameMode.ToString(), level.id, level.id, level.oneStarScore, level.twoStarsScore, level.threeStarsScore, stars, levelData.currentStarIndex, remainingTimeUntilEndLevel);
    }

    public void Fail(LevelEndCause cause)
    {
        End(cause);
        levelFailed.Dispatch(cause);
        watcher.StartFailAnimation();
        analytics.MissionFailedEvent(softCurrencyCollectedInLevel, tutorial.IsTutorial(), level.gameMode.ToString(), level.id, level.id, level.oneStarScore, level.twoStarsScore, level.threeStarsScore, cause.ToString(), levelData.currentStarIndex);
    }

    void End(LevelEndCause cause)
    {
        // Setting ENDED stops Update and the other state checks. Time is set back to 1 so the end
        // animations play.
        state = State.ENDED;
        endCause = cause;
        Time.timeScale = 1f;
        watcherBeam.Stop();
        powerupManager.EndAll();
        feedBar.gameObject.SetActive(false);
        StartCoroutine(EndAnimations());
    }

    IEnumerator EndAnimations()
    {
        // After one frame the end animations start, and 2 seconds later the end popup and end
        // screen open.
        yield return null;
        levelEndAnimationsStarted.Dispatch();
        analytics.PowerupEvent(level.gameMode.ToString(), level.id, level.id, level.oneStarScore, level.twoStarsScore, level.threeStarsScore, levelData.currentStarIndex, endCause.ToString(),
            powerupManager.GetLevel("Invisibility"), powerupManager.GetLevel("Lasagna"), powerupManager.GetLevel("Odie"), powerupManager.GetLevel("Pookie"), powerupManager.GetLevel("Timefreeze"));
        yield return new WaitForSeconds(2f);
        modalityManager.Add(new AppModalHandle(GameDefinitions.modalityPopupsForPoolLevel[2], IModalMaskType.Masked), false);
        showEndScreen.Dispatch(endCause);
    }

    /// <summary>
    /// The end screen's continue: ends the match won or lost; its end opens the map, or, after a
    /// door's last level is won, the corridor moving on to the next door.
    /// </summary>
    public void OnClickEndScreenContinue()
    {
        if (state != State.ENDED)
        {
            return;
        }
        GameController controller = FindObjectOfType<GameController>();
        // The level id is stored before Win or Lose, where the controller can read it.
        LevelLoader.levelName = level.id;
        if (endCause == LevelEndCause.WIN)
        {
            controller.Win();
        }
        else
        {
            controller.Lose();
        }
        // After a win that should lead to the corridor, the map loads first, then the corridor one
        // frame later. This runs on the loader because this level object does not survive the map
        // load.
        if (endCause == LevelEndCause.WIN && LevelLoader.Loader.LoadCorridorAfterWinOnLevel())
        {
            LevelLoader.MoveToNextDoor = true;
            LevelLoader.Loader.StartCoroutine(LoadCorridorAfterMatchEnd());
        }
        else
        {
            LevelLoader.LoadMap();
        }
    }

    /// <summary>
    /// The match's end loads the map on the next frame (MatchEndedCommand); the corridor's loading
    /// starts after it.
    /// </summary>
    static IEnumerator LoadCorridorAfterMatchEnd()
    {
        yield return null;
        LevelLoader.LoadCorridor();
    }

    public void AddAnimationGroupOptimizer(AnimationGroupOptimizer optimizer)
    {
        animationGroupOptimizers.Add(optimizer);
    }

    /// <summary>
    /// One random variation index (1..count) shared by every animator asking in the same frame.
    /// </summary>
    public int randomForThisFrame(int count)
    {
        // The cached value is reused only within the same frame and for the same count. For
        // example, count 3 gives a value from 1 to 3, since the upper bound of Range is excluded.
        if (randomFrame != Time.frameCount || randomCount != count)
        {
            randomFrame = Time.frameCount;
            randomCount = count;
            randomValue = UnityEngine.Random.Range(1, count + 1);
        }
        return randomValue;
    }

    /// <summary>
    /// The hero's idle animation for the level's visual style; 0 lets the animator pick one.
    /// </summary>
    public int GetIdleAnimationIndexForHero()
    {
        int index;
        // With no hero yet, or no entry for the level's visual style, the result is 0.
        return hero != null && hero.idleHeroAnimationsDict.TryGetValue(level.visualStyle, out index) ? index : 0;
    }
}
