using UnityEngine;

/// <summary>
/// The special patrons' own rules (baby, wizard, sleeper, alien), as Patron calls them.
/// </summary>
public interface IPatronSpecific
{
    bool CanFeed();
    bool OverrideArrival();
    bool allowedChangingFullPoints();
    void Update();
    void FeedingUpdate();
    void EndFeeding(bool cycleFinished);
    void OnGameplayStarted();
    void OnLevelEnded();
    void OnReviveSuccess();
}

/// <summary>
/// Ordinary behaviour; each kind overrides what it changes.
/// </summary>
public class PatronSpecific : IPatronSpecific
{
    protected Patron patron;
    protected float timer;

    public PatronSpecific(Patron patron)
    {
        this.patron = patron;
    }

    public virtual bool CanFeed()
    {
        return true;
    }

    public virtual bool OverrideArrival()
    {
        return false;
    }

    public virtual bool allowedChangingFullPoints()
    {
        return true;
    }

    public virtual void Update()
    {
    }

    public virtual void FeedingUpdate()
    {
    }

    public virtual void EndFeeding(bool cycleFinished)
    {
    }

    public virtual void OnGameplayStarted()
    {
    }

    public virtual void OnLevelEnded()
    {
        timer = 0f;
    }

    public virtual void OnReviveSuccess()
    {
        timer = 0f;
    }
}

/// <summary>
/// The baby cries while it is angry and takes no random score change.
/// </summary>
public class PatronSpecificBaby : PatronSpecific
{
    public PatronSpecificBaby(Patron patron) : base(patron)
    {
    }

    public override bool allowedChangingFullPoints()
    {
        return false;
    }

    public override void Update()
    {
        patron.cryingFX.gameObject.SetActive(patron.isAngry());
    }

    public override void OnLevelEnded()
    {
        patron.cryingFX.gameObject.SetActive(false);
    }
}

/// <summary>
/// The wizard never leaves and blocks after its meals like any patron; the level lifts its blocking.
/// </summary>
public class PatronSpecificWizard : PatronSpecific
{
    public PatronSpecificWizard(Patron patron) : base(patron)
    {
    }
}

/// <summary>
/// The sleeper dozes off under the dryer after a meal and can't be served until it wakes.
/// </summary>
public class PatronSpecificSleeper : PatronSpecific
{
    public PatronSpecificSleeper(Patron patron) : base(patron)
    {
    }

    public override bool CanFeed()
    {
        return timer <= 0f;
    }

    public override void EndFeeding(bool cycleFinished)
    {
        if (cycleFinished && !patron.blocking)
        {
            timer = patron.config.blockingDuration;
            patron.SetDryerOnHead(true);
        }
    }

    public override void Update()
    {
        if (timer > 0f && (timer -= Time.deltaTime) <= 0f)
        {
            patron.SetDryerOnHead(false);
        }
    }

    public override void OnReviveSuccess()
    {
        base.OnReviveSuccess();
        patron.SetDryerOnHead(false);
    }
}

/// <summary>
/// The alien beams away for a moment after each meal and reports it.
/// </summary>
public class PatronSpecificAlien : PatronSpecific
{
    public PatronSpecificAlien(Patron patron) : base(patron)
    {
    }

    public override bool CanFeed()
    {
        return timer <= 0f;
    }

    public override void EndFeeding(bool cycleFinished)
    {
        if (cycleFinished && !patron.blocking)
        {
            timer = 1f;
            patron.teleportFX.gameObject.SetActive(true);
            patron.ReportAchievementsData();
        }
    }

    public override void Update()
    {
        if (timer > 0f && (timer -= Time.deltaTime) <= 0f)
        {
            patron.teleportFX.gameObject.SetActive(false);
        }
    }
}
