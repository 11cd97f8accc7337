/*
 * Manages power-ups. Lying ones are kept in powers, and at most one picked-up power-up is held in
 * activePower. Init loads the level's spawnable configs and interval. While the game is PLAYING,
 * Update advances the spawn timer, expires lying power-ups after their lifetime, and counts down
 * the active one, blinking it once and then finishing it. A pickup arrives through powerUpStarted,
 * replaces any active power-up and gets a duration chosen by the level the player owns. An Odie
 * arrival distracts the watcher until the ODIE power-up finishes. EndAll clears everything.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A power-up lying on a seat, then the active one after the hero picks it up.
/// </summary>
public class Powerup : MonoBehaviour
{
    public PowerupConfigData config;
    public PowerupConfigData.Type powerType;
    public Seat seat;
    /// <summary>
    /// Counts down the lifetime while lying on a seat, then is reset to the owned-level duration
    /// once the power-up is active.
    /// </summary>
    public float timeLeft;
    /// <summary>
    /// Makes powerUpBlink fire only once per active power-up.
    /// </summary>
    public bool blinked;
}

/// <summary>
/// Power-ups: spawned on free seats at the level's interval, picked up by the hero, lasting their
/// config's time for the level owned, blinking near their end and finishing.
/// </summary>
public class PowerupManager : TabTale.GameView
{
    [Inject] public PowerUpStarted powerUpStarted { get; set; }
    [Inject] public PowerUpFinished powerUpFinished { get; set; }
    [Inject] public PowerUpBlink powerUpBlink { get; set; }
    [Inject] public OdieArrived odieArrived { get; set; }
    [Inject] public PowerupConfigModel powerupConfigModel { get; set; }
    [Inject] public GameStorage gameStorage { get; set; }
    [Inject] public TabTale.ItemGroupConfigModel itemGroupConfigModel { get; set; }
    [Inject] public ItemServices itemServices { get; set; }

    [HideInInspector] public List<Powerup> powers = new List<Powerup>();
    [HideInInspector] public Powerup activePower;
    /// <summary>
    /// Spawn resets this to the level's interval each time, so an outside change lasts only until
    /// the next spawn. LastPowerupSpawnInterval keeps the value in use before that reset.
    /// </summary>
    [HideInInspector] public float PowerupSpawnInterval;
    [HideInInspector] public float LastPowerupSpawnInterval;

    /// <summary>
    /// An empty list disables spawning in Update.
    /// </summary>
    List<PowerupConfigData> spawnable = new List<PowerupConfigData>();
    float spawnTimer;
    /// <summary>
    /// True only between Odie's arrival and the end of the ODIE power-up.
    /// </summary>
    bool odieDistracting;

    protected override void Awake()
    {
        base.Awake();
        powerUpStarted.AddListener(OnPowerUpStarted);
        odieArrived.AddListener(OnOdieArrived);
    }

    protected override void OnDestroy()
    {
        powerUpStarted.RemoveListener(OnPowerUpStarted);
        odieArrived.RemoveListener(OnOdieArrived);
    }

    public void Init(LevelConfigData level)
    {
        // Spawn picks uniformly over this list, so an id listed twice in the level makes that
        // power-up twice as likely to spawn.
        spawnable = level.powerups.Select(id => powerupConfigModel.GetConfig(id)).ToList();
        // The timer starts at zero, so the first spawn comes after one full interval of play.
        PowerupSpawnInterval = LastPowerupSpawnInterval = level.powerupSpawnInterval;
        spawnTimer = 0f;
    }

    public bool isPookieActive()
    {
        return IsActive(PowerupConfigData.Type.POOKIE);
    }

    public bool IsActive(PowerupConfigData.Type type)
    {
        // Unity's object truth test is false for both null and destroyed components.
        return activePower && activePower.powerType == type;
    }

    void Update()
    {
        // Outside PLAYING, every timer stops: spawning, lying lifetimes and active durations.
        if (Game.game.state != Game.State.PLAYING)
        {
            return;
        }
        // The timer only advances while something can spawn. With an interval of 5, a spawn is
        // tried after 5 accumulated seconds, and Spawn resets the timer.
        if (spawnable.Count > 0 && (spawnTimer += Time.deltaTime) >= PowerupSpawnInterval)
        {
            Spawn(spawnable[Random.Range(0, spawnable.Count)]);
        }
        // Iterates over a copy, because expired entries are removed from powers inside the loop.
        foreach (Powerup lying in powers.ToList())
        {
            if ((lying.timeLeft -= Time.deltaTime) <= 0f)
            {
                powers.Remove(lying);
                Destroy(lying.gameObject);
            }
        }
        if (activePower)
        {
            activePower.timeLeft -= Time.deltaTime;
            // For example, with a duration of 8 and a blinkTime of 2, the blink is dispatched at 2
            // seconds left and Finish runs at 0. If blinkTime is at least the duration, it blinks
            // on the first frame.
            if (!activePower.blinked && activePower.timeLeft <= activePower.config.blinkTime)
            {
                activePower.blinked = true;
                powerUpBlink.Dispatch(activePower);
            }
            if (activePower.timeLeft <= 0f)
            {
                Finish();
            }
        }
    }

    /// <summary>
    /// Puts a power-up on a random seat that holds no power-up, pickup or the hero.
    /// </summary>
    public Powerup Spawn(PowerupConfigData config)
    {
        // The timer is reset even when no seat turns out to be free, so the next attempt waits a
        // full interval.
        spawnTimer = 0f;
        LastPowerupSpawnInterval = PowerupSpawnInterval;
        PowerupSpawnInterval = Game.game.level.powerupSpawnInterval;
        Hero hero = Game.game.hero;
        // A seat is free when it is not the hero's start seat or current seat, has no pickup and
        // holds no lying power-up.
        List<Seat> free = FindObjectsOfType<Seat>().Where(s => s != hero.data.startSeat && s != hero.data.seat && !s.pickup && powers.All(p => p.seat != s)).ToList();
        if (free.Count == 0)
        {
            return null;
        }
        Seat seat = free[Random.Range(0, free.Count)];
        // The prefab is instantiated under the seat and given a Powerup component.
        Powerup power = Instantiate(gameStorage.Get(config.prefab), seat.transform).AddComponent<Powerup>();
        power.transform.position = seat.transform.position;
        power.config = config;
        power.powerType = config.type;
        power.seat = seat;
        power.timeLeft = config.lifetime;
        powers.Add(power);
        // Game keeps a spawn count for each of these types.
        switch (config.type)
        {
            case PowerupConfigData.Type.INVISIBILITY: Game.game.invisibilitySpawn++; break;
            case PowerupConfigData.Type.LASAGNA: Game.game.lasagnaSpawn++; break;
            case PowerupConfigData.Type.ODIE: Game.game.odieSpawn++; break;
            case PowerupConfigData.Type.POOKIE: Game.game.pookieSpawn++; break;
            case PowerupConfigData.Type.TIMEFREEZE: Game.game.timefreezeSpawn++; break;
        }
        Game.game.tutorial.On(TutorialLevel.Trigger.SPAWN);
        return power;
    }

    void OnPowerUpStarted(Powerup power)
    {
        // Only one power-up can be active, so a new pickup finishes the current one first,
        // dispatching powerUpFinished and destroying it.
        if (activePower)
        {
            Finish();
        }
        powers.Remove(power);
        // The object is hidden rather than destroyed. Finish destroys it later.
        power.gameObject.SetActive(false);
        power.seat = null;
        // The durations array must have an entry for every level GetLevel can return. Owned level
        // 0 reads durations[0].
        power.timeLeft = power.config.durations[GetLevel(power.config.id)];
        activePower = power;
    }

    /// <summary>
    /// The level the player owns of the power-up: the items of its shop group bought.
    /// </summary>
    public int GetLevel(string id)
    {
        return itemServices.GetLevelOfItem(itemGroupConfigModel.GetConfig(id));
    }

    void OnOdieArrived()
    {
        odieDistracting = true;
        Game.game.watcherBeam.Distract(true);
        Game.game.watcher.Distract();
    }

    void Finish()
    {
        Powerup power = activePower;
        // activePower is cleared before the dispatch, so powerUpFinished listeners see no active
        // power-up.
        activePower = null;
        // The watcher is released only if Odie actually arrived during this power-up.
        if (power.powerType == PowerupConfigData.Type.ODIE && odieDistracting)
        {
            odieDistracting = false;
            Game.game.watcher.EndDistraction();
            Game.game.watcherBeam.Distract(false);
        }
        powerUpFinished.Dispatch(power);
        Destroy(power.gameObject);
    }

    /// <summary>
    /// At the level's end the active power-up finishes and the lying ones go.
    /// </summary>
    public void EndAll()
    {
        if (activePower)
        {
            Finish();
        }
        powers.ForEach(p => Destroy(p.gameObject));
        powers.Clear();
        // Clearing spawnable stops Update from spawning until Init is called again.
        spawnable.Clear();
    }
}
