/*
 * Shows the companion character, whichever of Tom or Tammy the player did not pick, that slides in
 * and later runs out around a dance sequence. Start activates one visual, binds its animator and
 * subscribes to tomRunStarted and tomDanceEnded. A run start teleports it to the entry point and
 * swaps the music. Update then slides it to a stop point, and arrival dispatches tomDanceStarted.
 * A dance end sends it from that stop point to the exit point, where it sits, and restores game
 * music.
 */
using UnityEngine;
using System;
using TabTale;

public class DistractingFriend : GameView {

    public Animator tomAnimator;
    public Animator tammyAnimator;
    private Animator animator;
    public Transform tomVisuals;
    public Transform tammyVisuals;
    public Transform tomRun;
    public Transform tammyRun;
    private Transform tomDance;
    public float runSpeed = 1.0f;
    private float step;
    /// <summary>
    /// Doubles as the movement state: 1 while sliding in, -1 while running out, 0 when parked;
    /// Update moves the object only while it is non-zero.
    /// </summary>
    private float direction;
    private Vector3 offsetOnStart;
    private Vector3 startPosition = new Vector3( 10.0f, 11.7f, 90.0f );
    private Vector3 watcherPosition = new Vector3( -2.4f, 11.7f, 90.0f );
    /// <summary>
    /// The exit lies 5.08 units deeper on z than the entry path, so the run out is diagonal, about
    /// 9.39 units from the stop point.
    /// </summary>
    private Vector3 endPosition = new Vector3( 10.0f, 11.7f, 95.08f );
    private Vector3 desiredPosition;
    private Vector3 leftFlip;
    private Vector3 rightFlip;
    private string danceTrigger;
    private string selectedDanceTrigger = string.Empty;

    [Inject]
    public PowerUpStarted powerUpStarted { get; set; }

    [Inject]
    public PowerUpFinished powerUpFinished { get; set; }

    [Inject]
    public TomRunStarted tomRunStarted { get; set; }

    [Inject]
    public TomDanceStarted tomDanceStarted { get; set; }

    [Inject]
    public TomDanceEnded tomDanceEnded { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }

    protected override void Start()
    {
        base.Start();
        // Added to watcherPosition this gives the stop point (2.1, 11.7, 90), used by both the
        // slide in and the run out.
        offsetOnStart = new Vector3( 4.5f, 0.0f, 0.0f );
        leftFlip = new Vector3(-1.0f, 1.0f, 1.0f);
        rightFlip = new Vector3(1.0f, 1.0f, 1.0f);

        // No choice yet counts as TOM, as on the map, so the friend is then Tammy.
        if (GameDefinitions.selectedCheater != GameDefinitions.Cheaters.TAMMY)
        {
            tomVisuals.gameObject.SetActive(false);
            tammyVisuals.gameObject.SetActive(true);
            animator = tammyAnimator;
        }
        else if (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY)
        {
            tomVisuals.gameObject.SetActive(true);
            tammyVisuals.gameObject.SetActive(false);
            animator = tomAnimator;
        }

        tomRunStarted.AddListener(OnRunStart);
        tomDanceEnded.AddListener(OnDanceEnd);
    }

    public static T ParseEnum<T>(string value)
    {
        return (T) Enum.Parse(typeof(T), value, true);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy ();
        tomRunStarted.RemoveListener(OnRunStart);
        tomDanceEnded.RemoveListener(OnDanceEnd);
    }

	private void OnRunStart()
    {
        transform.position = startPosition;
        transform.localScale = leftFlip;

        // From x 10 to x 2.1 is 7.9 units, about 7.9 seconds at the default runSpeed of 1.
        desiredPosition = watcherPosition + offsetOnStart;

        animator.SetTrigger("slide_start");

        direction = 1.0f;

        soundManager.PlaySound(CustomSoundMapping.Map.TomAppear, SoundLayer.Main, false);
        soundManager.StopSoundLayer(SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.MusicPowerupTom, SoundLayer.Music, true);
    }
    private void OnDanceEnd()
    {
        desiredPosition = endPosition;
        // Snapping to the stop point makes the run out start from one place even if the slide in
        // had not finished.
        transform.position = watcherPosition + offsetOnStart;
        transform.localScale = rightFlip;

        animator.SetTrigger("run");

        direction = -1.0f;

        soundManager.PlaySound(CustomSoundMapping.Map.TomLeave, SoundLayer.Main, false);
        soundManager.StopSoundLayer(SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, SoundLayer.Music, true);
    }


    void Update () 
    {
        if (direction != 0.0f)
        {
            step = runSpeed * Time.deltaTime;
            transform.position = Vector3.MoveTowards( transform.position, desiredPosition, step );
            // MoveTowards returns the target itself once within one step, so the distance becomes
            // exactly zero on the arrival frame.
            if (Vector3.Distance(transform.position, desiredPosition) == 0.0f)
            {
                if (direction == 1.0f)
                {
                    tomDanceStarted.Dispatch();
                    animator.SetTrigger("slide_stop");
                }
                if (direction == -1.0f)
                {
                    animator.SetTrigger("sit");
                }
                // Zero halts movement, so the arrival branch fires once per trip.
                direction = 0;
            }
        }
    }
}
