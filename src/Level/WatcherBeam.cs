using System.Linq;
using TabTale;
using UnityEngine;

/// <summary>
/// The watcher's beam: on the level's clock it warns, then watches for the beam's time, and any
/// hero caught cutting outside safety is reported through Hero.ReactToBeamHit (a nowhere-to-run
/// level has no safety).
/// </summary>
public class WatcherBeam : GameView
{
    public enum Phase { IDLE, WARNING, WATCHING }

    [Inject] public AlertWatcher alertWatcher { get; set; }
    [Inject] public WatcherBeamConfigModel watcherBeamConfigModel { get; set; }
    [Inject] public Caught caught { get; set; }

    public Watcher watcher;
    public GameObject beam;

    [HideInInspector] public Patron lastTargetedPatron;
    [HideInInspector] public float Timer;
    [HideInInspector] public float BeamAppearTime;
    [HideInInspector] public bool isPrincipal;
    [HideInInspector] public bool distracted;
    [HideInInspector] public Phase phase;
    [HideInInspector] public WatcherBeamConfigData config;

    LevelConfigData level;
    float phaseTime;
    int distractions;

    protected override void Awake()
    {
        base.Awake();
        alertWatcher.AddListener(OnAlertWatcher);
    }

    protected override void OnDestroy()
    {
        alertWatcher.RemoveListener(OnAlertWatcher);
    }

    public void Init(LevelConfigData level)
    {
        this.level = level;
        Next();
    }

    /// <summary>
    /// Picks the next beam by the level's weights and starts waiting for it.
    /// </summary>
    void Next()
    {
        phase = Phase.IDLE;
        Timer = 0f;
        beam.SetActive(false);
        if (level.beams.Count == 0)
        {
            config = null;
            return;
        }
        float pick = Random.Range(0f, level.beams.Sum(b => b.weight));
        WatcherBeamDescription chosen = level.beams.First(b => (pick -= b.weight) <= 0f || b == level.beams.Last());
        config = watcherBeamConfigModel.GetConfig(chosen.config.id);
        if (config == null)
        {
            config = chosen.config;
        }
        isPrincipal = config.isPrincipal;
        BeamAppearTime = config.appearTime;
    }

    void Update()
    {
        if (config == null || distracted || Game.game.state != Game.State.PLAYING)
        {
            return;
        }
        switch (phase)
        {
            case Phase.IDLE:
                if ((Timer += Time.deltaTime) >= BeamAppearTime)
                {
                    phase = Phase.WARNING;
                    phaseTime = config.warningDuration;
                    watcher.StartWarning();
                    Game.game.tutorial.On(TutorialLevel.Trigger.WARNING);
                }
                break;
            case Phase.WARNING:
                if ((phaseTime -= Time.deltaTime) <= 0f)
                {
                    phase = Phase.WATCHING;
                    phaseTime = config.watchDuration;
                    watcher.EndWarning();
                    watcher.StartWatching();
                    beam.SetActive(true);
                    Game.game.tutorial.On(TutorialLevel.Trigger.WATCHING);
                }
                break;
            case Phase.WATCHING:
                if (level.gameMode == GameDefinitions.GameModes.NOWHERE_TO_RUN && (Game.game.hero.isSafe() || Game.game.hero.inSafeZone()))
                {
                    CatchAtStartSeat();
                }
                else
                {
                    Game.game.hero.ReactToBeamHit(isPrincipal);
                }
                if (phase == Phase.WATCHING && (phaseTime -= Time.deltaTime) <= 0f)
                {
                    Stop();
                }
                break;
        }
    }

    /// <summary>
    /// A nowhere-to-run level has no shelter: the beam catches the hero on his start seat too, unless
    /// he is invisible.
    /// </summary>
    void CatchAtStartSeat()
    {
        if (!Game.game.powerupManager.IsActive(PowerupConfigData.Type.INVISIBILITY) && Game.game.hero.isPlaying())
        {
            Game.game.coughtBy = isPrincipal ? Game.CaughtBy.PRINCIPAL : Game.CaughtBy.SECURITY;
            caught.Dispatch();
        }
    }

    /// <summary>
    /// An angry patron draws the watcher: the waiting beam comes at its alerted time.
    /// </summary>
    void OnAlertWatcher(Patron patron)
    {
        lastTargetedPatron = patron;
        if (config != null && phase == Phase.IDLE)
        {
            Timer = Mathf.Max(Timer, BeamAppearTime - config.alertedAppearTime);
        }
    }

    /// <summary>
    /// Ends any warning or watching and waits for the next beam.
    /// </summary>
    public void Stop()
    {
        if (phase != Phase.IDLE)
        {
            watcher.StopWatching();
        }
        if (level != null)
        {
            Next();
        }
    }

    /// <summary>
    /// A distraction (Odie, the friend's dance) stops the beam, which waits anew once every
    /// distraction has ended.
    /// </summary>
    public void Distract(bool on)
    {
        if (on && distractions == 0)
        {
            Stop();
        }
        distractions = Mathf.Max(0, distractions + (on ? 1 : -1));
        distracted = distractions > 0;
    }
}
