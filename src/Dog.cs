/*
 * Drives the dog shown during an ODIE powerup through a timed state machine. Assigning the state
 * property swaps the routine held in updater, which Update calls every frame. Powerup start sets
 * INTRO, running to the watcher spot. Arrival dispatches odieArrived and enters UNPACK, then IDLE
 * after 0.53 seconds, which cycles distraction animations. Powerup end sets PACK, then OUTRO runs
 * the dog out to endPosition, where it sits and returns to NONE.
 */
using UnityEngine;
using TabTale;

public class Dog : GameView {

    public Animator animator;
    public Transform visual;
    public float runSpeed = 1.0f;
    private float step;
    private Vector3 _leftDirection = Vector3.one;
    private Vector3 _rightDirection = new Vector3(-1.0f, 1.0f, 1.0f);
    private Vector3 startPosition = new Vector3( 10.0f, 13.05f, 95.08f );
    private Vector3 watcherPosition = new Vector3( 2.0f, 12.5f, 95.08f );
    private Vector3 endPosition = new Vector3( 20.0f, 13.05f, 95.08f );
    private Vector3 desiredPosition;
    /// <summary>
    /// Holds the current state's per-frame routine; Update invokes it without a check, so it must
    /// never be null.
    /// </summary>
    private VoidDelegate updater;
    /// <summary>
    /// Seconds spent in the current timed state; each entry into a timed state resets it.
    /// </summary>
    private float counter;
    private State _state;

    private enum State
    {
        NONE, INTRO, UNPACK, IDLE, PACK, OUTRO
    }

    private delegate void VoidDelegate();

    [Inject]
    public PowerUpStarted powerUpStarted { get; set; }

    [Inject]
    public PowerUpFinished powerUpFinished { get; set; }

    [Inject]
    public OdieArrived odieArrived { get; set;}

    [Inject]
    public SoundManager soundManager { get; set;}

    protected override void Start()
    {
        base.Start ();
        updater += DoNothing;
        visual.localScale = _leftDirection;
        powerUpStarted.AddListener(OnPowerStart);
        powerUpFinished.AddListener(OnPowerEnd);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy ();
        updater -= DoNothing;
        powerUpStarted.RemoveListener(OnPowerStart);
        powerUpFinished.RemoveListener(OnPowerEnd);
    }

    private void OnPowerStart(Powerup power)
    {
        if (power.powerType == PowerupConfigData.Type.ODIE)
        {
            visual.localScale = _leftDirection;
            state = State.INTRO;
        }
    }

    private void OnPowerEnd(Powerup power)
    {
        if (power.powerType == PowerupConfigData.Type.ODIE)
        {
            // PACK can begin from any state, including mid-intro. The counter is reset so the
            // pack runs its full 0.53 seconds.
            state = State.PACK;
            counter = 0.0f;
        }
    }

    void Update () 
    {
        updater();
    }

    private State state
    {
        get {
            return _state;
        }
        set 
        {
            // Clearing first leaves only the new state's routine running; DoNothing is added back
            // so Update never invokes a null delegate.
            updater = null;
            updater += DoNothing;

            switch (value) 
            {
                case State.INTRO:
                    transform.position = startPosition;
                    desiredPosition = watcherPosition;
                    animator.SetTrigger( "run" );
                    updater += Intro;
                    break;
                case State.UNPACK:
                    animator.SetTrigger( "distract" );
                    soundManager.PlaySound(CustomSoundMapping.Map.PowerupOdieDistract, SoundLayer.Music, true);
                    updater += Unpack;
                    break;
                case State.IDLE:
                    // animator has random animations for 'distractions'
                    soundManager.PlaySound(CustomSoundMapping.Map.PowerupOdieDistract, SoundLayer.Music, true);
                    updater += Idle;
                    break;
                case State.PACK:
                    animator.SetTrigger( "nodistract" );
                    updater += Pack;
                    break;
                case State.OUTRO:
                    desiredPosition = endPosition;
                    visual.localScale = _rightDirection;
                    // Snapping to the watcher spot means an outro after a pack begun mid-intro
                    // still starts from the same place before running to x 20.
                    transform.position = watcherPosition;
                    updater += Outro;
                    break;
                default:
                    updater = null;
                    updater += DoNothing;
                    break;
            }

            _state = value;
        }
    }

    private void DoNothing()
    {

    }

    private void Intro()
    {
        step = runSpeed * Time.deltaTime;

        transform.position = Vector3.MoveTowards(transform.position, desiredPosition, step);
        // MoveTowards yields the exact target within one step, so this reaches zero on arrival;
        // from startPosition that is about 8.02 units, roughly 8 seconds at runSpeed 1.
        if (Vector3.Distance(transform.position, desiredPosition) == 0.0f)
        {
            state = State.UNPACK;
            // The setter leaves counter untouched, so it is reset here, after the switch, to time
            // the 0.53-second unpack.
            counter = 0.0f;
            odieArrived.Dispatch();
        }
    }

    private void Unpack()
    {
        counter += Time.deltaTime;

        if (counter >= 0.53f)
        {
            state = State.IDLE;
            counter = 0.0f;
        }
    }

    private void Idle()
    {
        counter += Time.deltaTime;

        if (counter >= 0.93f)
        {
            counter = 0.0f;
            // Integer Random.Range excludes its upper bound, so the selector gets 0, 1 or 2, a new
            // variant every 0.93 seconds until the powerup ends.
            animator.SetFloat("distractSelector", Random.Range(0, 3));
        }
    }

    private void Pack()
    {
        counter += Time.deltaTime;

        if (counter >= 0.53f)
        {
            state = State.OUTRO;
            counter = 0.0f;
        }
    }

    private void Outro()
    {
        step = runSpeed * Time.deltaTime;

        transform.position = Vector3.MoveTowards(transform.position, desiredPosition, step);
        if (Vector3.Distance(transform.position, desiredPosition) == 0.0f)
        {
            animator.SetTrigger("sit");
            // NONE leaves only DoNothing running, parking the dog at endPosition until the next
            // ODIE powerup.
            state = State.NONE;
        }
    }
}
