/*
 * Runs a level's scripted tutorial as a fixed list of steps picked by the level's tutorial type.
 * Awake subscribes to gameplay signals, and each handler turns its signal into a Trigger and
 * passes it to On. On first ends the current step if the trigger is that step's end, then starts
 * the next step if the trigger is its start. Steps run strictly in list order, only one is shown
 * at a time, and a trigger that matches neither is ignored. Begin must run before any step can
 * start, and every start and finish is both dispatched as a signal and sent to analytics.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's tutorial: a level whose config names a tutorial type runs its steps, each starting on
/// a game event, showing its text from GameDefinitions.tutorialLevelSteps, and ending on another
/// event or, for a step that waits for the player, on a tap while play holds.
/// </summary>
public class TutorialLevel : GameView
{
    /// <summary>
    /// NONE has no entry in steps, so Begin gives such a level an empty sequence and IsTutorial
    /// reports false.
    /// </summary>
    public enum TutorialLevelType
    {
        NONE, MAIN, TIMER, BEAM, ANGER, INTRODUCING_POWERUP, SUMMON_TOM, NO_FOOD, STOP_LEAVING, POWERUP_ODIE, HUNGER, HEARTS
    }

    /// <summary>
    /// The UNSEQUENCED_ and REMINDER_ values appear in no list in steps, so On never starts them;
    /// only the sequenced values reach the panel here.
    /// </summary>
    public enum TutorialStep
    {
        MAIN_STEP_1, MAIN_STEP_2, MAIN_STEP_3, MAIN_STEP_4, TIMER_STEP_1, BEAM_1, BEAM_2, BEAM_3, BEAM_4,
        ANGER_STEP_1, ANGER_STEP_2, ANGER_STEP_3, INTRODUCING_POWERUP_STEP_1, INTRODUCING_POWERUP_STEP_2,
        SUMMON_TOM_STEP_1, SUMMON_TOM_STEP_2, NO_FOOD_STEP_1, STOP_LEAVING_STEP_1, STOP_LEAVING_STEP_2,
        POWERUP_ODIE_STEP_1, HUNGER_STEP_1, HEARTS_1,
        UNSEQUENCED_STEP_WARNING, UNSEQUENCED_STEP_RED_BEAM, UNSEQUENCED_STEP_TAKE_NEW_POWERUP_INVISIBILITY,
        UNSEQUENCED_STEP_HERO_SAVED_BY_POWERUP_INVISIBILITY, UNSEQUENCED_STEP_NO_FOOD, UNSEQUENCED_STEP_LEAVING,
        REMINDER_TIME_BELOW_TUT_LIMIT, REMINDER_LEVEL_FAILED_DUE_TIME_OUT
    }

    /// <summary>
    /// The game events that start or end a step; TAP is the player's tap on the message.
    /// </summary>
    public enum Trigger { START, FEED, CUT, HAIRCUT, WARNING, WATCHING, ANGRY, ALERT, SPAWN, BLINK, TOMRUN, TOMDANCE, BLOCK, LEAVING, LEFT, TAP }

    /// <summary>
    /// One tutorial message: the trigger that shows it and the trigger that ends it.
    /// </summary>
    class Step
    {
        public TutorialStep step;
        public Trigger start, end;
        public Step(TutorialStep step, Trigger start, Trigger end)
        {
            this.step = step;
            this.start = start;
            this.end = end;
        }
    }

    /// <summary>
    /// The steps of each tutorial type, in order. For example, in MAIN, START shows step 1 and FEED
    /// ends it. The first finished feeding sends CUT, which shows step 2 because no step is
    /// current. The next CUT ends step 2 and, in the same On call, starts step 3, whose start is
    /// also CUT. No handler in this class raises WARNING, WATCHING or SPAWN, so those steps start
    /// only from a direct call to the public On.
    /// </summary>
    static readonly Dictionary<TutorialLevelType, Step[]> steps = new Dictionary<TutorialLevelType, Step[]>
    {
        { TutorialLevelType.MAIN, new[] { new Step(TutorialStep.MAIN_STEP_1, Trigger.START, Trigger.FEED), new Step(TutorialStep.MAIN_STEP_2, Trigger.CUT, Trigger.CUT),
            new Step(TutorialStep.MAIN_STEP_3, Trigger.CUT, Trigger.HAIRCUT), new Step(TutorialStep.MAIN_STEP_4, Trigger.HAIRCUT, Trigger.TAP) } },
        { TutorialLevelType.TIMER, new[] { new Step(TutorialStep.TIMER_STEP_1, Trigger.START, Trigger.TAP) } },
        { TutorialLevelType.BEAM, new[] { new Step(TutorialStep.BEAM_1, Trigger.WARNING, Trigger.TAP), new Step(TutorialStep.BEAM_2, Trigger.WATCHING, Trigger.TAP),
            new Step(TutorialStep.BEAM_3, Trigger.WARNING, Trigger.TAP) } },
        { TutorialLevelType.ANGER, new[] { new Step(TutorialStep.ANGER_STEP_1, Trigger.ANGRY, Trigger.TAP), new Step(TutorialStep.ANGER_STEP_2, Trigger.ALERT, Trigger.TAP),
            new Step(TutorialStep.ANGER_STEP_3, Trigger.WATCHING, Trigger.TAP) } },
        { TutorialLevelType.INTRODUCING_POWERUP, new[] { new Step(TutorialStep.INTRODUCING_POWERUP_STEP_1, Trigger.SPAWN, Trigger.TAP),
            new Step(TutorialStep.INTRODUCING_POWERUP_STEP_2, Trigger.BLINK, Trigger.TAP) } },
        { TutorialLevelType.SUMMON_TOM, new[] { new Step(TutorialStep.SUMMON_TOM_STEP_1, Trigger.START, Trigger.TOMRUN), new Step(TutorialStep.SUMMON_TOM_STEP_2, Trigger.TOMDANCE, Trigger.TAP) } },
        { TutorialLevelType.NO_FOOD, new[] { new Step(TutorialStep.NO_FOOD_STEP_1, Trigger.BLOCK, Trigger.TAP) } },
        { TutorialLevelType.STOP_LEAVING, new[] { new Step(TutorialStep.STOP_LEAVING_STEP_1, Trigger.LEAVING, Trigger.FEED), new Step(TutorialStep.STOP_LEAVING_STEP_2, Trigger.LEFT, Trigger.TAP) } },
        { TutorialLevelType.POWERUP_ODIE, new[] { new Step(TutorialStep.POWERUP_ODIE_STEP_1, Trigger.SPAWN, Trigger.TAP) } },
        { TutorialLevelType.HUNGER, new[] { new Step(TutorialStep.HUNGER_STEP_1, Trigger.START, Trigger.TAP) } },
        { TutorialLevelType.HEARTS, new[] { new Step(TutorialStep.HEARTS_1, Trigger.START, Trigger.TAP) } },
    };

    [Inject] public TutorialStepStarted tutorialStepStarted { get; set; }
    [Inject] public TutorialStepFinished tutorialStepFinished { get; set; }
    [Inject] public FeedingStarted feedingStarted { get; set; }
    [Inject] public FeedingEnded feedingEnded { get; set; }
    [Inject] public HaircutCompleted haircutCompleted { get; set; }
    [Inject] public PatronSwitchMood patronSwitchMood { get; set; }
    [Inject] public AlertWatcher alertWatcher { get; set; }
    [Inject] public PowerUpBlink powerUpBlink { get; set; }
    [Inject] public TomRunStarted tomRunStarted { get; set; }
    [Inject] public TomDanceStarted tomDanceStarted { get; set; }
    [Inject] public PatronBlockingStarted patronBlockingStarted { get; set; }
    [Inject] public PatronStartedBlinking patronStartedBlinking { get; set; }
    [Inject] public PatronLeft patronLeft { get; set; }
    [Inject] public DeltaDNAEventsService analytics { get; set; }
    /// <summary>
    /// Raised when the panel's out-animation ends; OnAnimOutFinished uses it to hide the panel.
    /// </summary>
    [Inject] public TutorialLevelAnimOutFinised tutorialLevelAnimOutFinised { get; set; }

    /// <summary>
    /// Must carry an Animator with an "AnimationOut" trigger, because Finish calls
    /// GetComponent&lt;Animator&gt;() on it.
    /// </summary>
    public GameObject panel;
    public Text stepText;

    /// <summary>
    /// True while a step holds play (time stands still) until the player taps.
    /// </summary>
    [HideInInspector] public bool isWaiting;

    /// <summary>
    /// Starts empty, so a trigger that arrives before Begin fails the next &lt; sequence.Length
    /// check and shows nothing.
    /// </summary>
    Step[] sequence = new Step[0];
    /// <summary>
    /// Index of the next step to start. It only grows, so a step never shows twice within one
    /// Begin.
    /// </summary>
    int next;
    /// <summary>
    /// Null between steps and non-null while a message is shown. On relies on this to allow only
    /// one step at a time.
    /// </summary>
    Step current;

    /// <summary>
    /// Each listener drops its signal's arguments and keeps only which event happened. OnDestroy
    /// removes the same listeners.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        feedingStarted.AddListener(OnFeedingStarted);
        feedingEnded.AddListener(OnFeedingEnded);
        haircutCompleted.AddListener(OnHaircutCompleted);
        patronSwitchMood.AddListener(OnPatronSwitchMood);
        alertWatcher.AddListener(OnAlert);
        powerUpBlink.AddListener(OnPowerUpBlink);
        tomRunStarted.AddListener(OnTomRun);
        tomDanceStarted.AddListener(OnTomDance);
        patronBlockingStarted.AddListener(OnBlock);
        patronStartedBlinking.AddListener(OnLeaving);
        patronLeft.AddListener(OnLeft);
        tutorialLevelAnimOutFinised.AddListener(OnAnimOutFinished);
    }

    protected override void OnDestroy()
    {
        feedingStarted.RemoveListener(OnFeedingStarted);
        feedingEnded.RemoveListener(OnFeedingEnded);
        haircutCompleted.RemoveListener(OnHaircutCompleted);
        patronSwitchMood.RemoveListener(OnPatronSwitchMood);
        alertWatcher.RemoveListener(OnAlert);
        powerUpBlink.RemoveListener(OnPowerUpBlink);
        tomRunStarted.RemoveListener(OnTomRun);
        tomDanceStarted.RemoveListener(OnTomDance);
        patronBlockingStarted.RemoveListener(OnBlock);
        patronStartedBlinking.RemoveListener(OnLeaving);
        patronLeft.RemoveListener(OnLeft);
        tutorialLevelAnimOutFinised.RemoveListener(OnAnimOutFinished);
    }

    public bool IsTutorial()
    {
        // Reads the current level's config, so it is only meaningful once Game.game.level is set.
        return Game.game.level.tutorialType != TutorialLevelType.NONE;
    }

    /// <summary>
    /// Play has started: the level's tutorial steps begin.
    /// </summary>
    public void Begin()
    {
        // On a miss, TryGetValue sets sequence to null, which is why the null check below is
        // needed.
        steps.TryGetValue(Game.game.level.tutorialType, out sequence);
        if (sequence == null)
        {
            sequence = new Step[0];
        }
        next = 0;
        // Steps whose start is START show as soon as play begins.
        On(Trigger.START);
    }

    /// <summary>
    /// A game event: it ends the current step if it is that step's end, then starts the next
    /// step if it is the next one's start.
    /// </summary>
    public void On(Trigger trigger)
    {
        // The end check runs before the start check so that one trigger can close a step and open
        // the next, as CUT does between MAIN_STEP_2 and MAIN_STEP_3.
        if (current != null && current.end == trigger)
        {
            Finish();
        }
        // A start trigger that arrives while another step is shown is dropped, not queued. A
        // trigger meant for a later step is also ignored, for example HAIRCUT during MAIN_STEP_2.
        if (current == null && next < sequence.Length && sequence[next].start == trigger)
        {
            current = sequence[next++];
            // A step that ends on TAP freezes scaled time. Unity's UI input still runs at
            // timeScale 0, so the tap can still arrive.
            isWaiting = current.end == Trigger.TAP;
            if (isWaiting)
            {
                Time.timeScale = 0f;
            }
            panel.SetActive(true);
            // The message text is looked up by the step value, so every sequenced step needs an
            // entry in GameDefinitions.tutorialLevelSteps.
            stepText.text = GameDefinitions.tutorialLevelSteps[current.step];
            tutorialStepStarted.Dispatch(current.step);
            analytics.TutorialStepStartEvent(current.step.ToString());
        }
    }

    /// <summary>
    /// The player's tap on the tutorial message.
    /// </summary>
    public void OnClickContinue()
    {
        // TAP ends only a step whose end is TAP. It never starts a step, because no step in steps
        // starts on TAP.
        On(Trigger.TAP);
    }

    void Finish()
    {
        // current is cleared before the signals are dispatched, so listeners see no active step,
        // and a later trigger in the same On call can start the next one.
        Step done = current;
        current = null;
        // Time scale is set back to 1 rather than to any earlier value, and only if this step had
        // frozen it.
        if (isWaiting)
        {
            isWaiting = false;
            Time.timeScale = 1f;
        }
        // The panel stays active here. It is hidden only when the animation's end comes back
        // through OnAnimOutFinished.
        panel.GetComponent<Animator>().SetTrigger("AnimationOut");
        tutorialStepFinished.Dispatch(done.step);
        analytics.TutorialStepCompleteEvent(done.step.ToString());
    }

    /// <summary>
    /// The message has slid out: it hides unless the next step already shows.
    /// </summary>
    void OnAnimOutFinished()
    {
        // If a trigger already started the next step, as with CUT in MAIN, the panel stays active
        // for it.
        if (current == null)
        {
            panel.SetActive(false);
        }
    }

    void OnFeedingStarted(Patron patron)
    {
        On(Trigger.FEED);
    }

    void OnFeedingEnded(Patron patron, bool finished)
    {
        // Only a feeding that ran to its end counts as CUT; an interrupted feeding (finished
        // false) is ignored.
        if (finished)
        {
            On(Trigger.CUT);
        }
    }

    /// <summary>
    /// The haircut count is not used; every completed haircut sends HAIRCUT.
    /// </summary>
    void OnHaircutCompleted(int count)
    {
        On(Trigger.HAIRCUT);
    }

    void OnPatronSwitchMood(PatronConfigData.Mood mood, Patron patron)
    {
        // Only a switch into ANGRY counts; changes into other moods are ignored.
        if (mood == PatronConfigData.Mood.ANGRY)
        {
            On(Trigger.ANGRY);
        }
    }

    void OnPowerUpBlink(Powerup power)
    {
        On(Trigger.BLINK);
    }

    void OnTomRun()
    {
        On(Trigger.TOMRUN);
    }

    void OnTomDance()
    {
        On(Trigger.TOMDANCE);
    }

    void OnAlert(Patron patron)
    {
        On(Trigger.ALERT);
    }

    void OnBlock(Patron patron)
    {
        On(Trigger.BLOCK);
    }

    void OnLeaving(Patron patron)
    {
        // PatronStartedBlinking is what this class treats as a patron starting to leave.
        On(Trigger.LEAVING);
    }

    void OnLeft(Patron patron)
    {
        On(Trigger.LEFT);
    }
}
