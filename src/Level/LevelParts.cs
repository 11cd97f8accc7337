using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The started level: its config and the stars the player had on it before.
/// </summary>
public class LevelData
{
    public LevelConfigData config;
    public int currentStarIndex;
}

/// <summary>
/// A patron's changing values.
/// </summary>
public class PatronData
{
    public PatronConfigData.Mood mood;
    public float feedTime;
    public int succesiveFeedsCount;
    public float angerCooldown;
    public float blockingCooldown;
}

/// <summary>
/// What a seat's objective UI stands for: the level's game modes.
/// </summary>
public enum ObjectiveType
{
    BASIC, ANGER_MANAGEMENT, FIRST_TO_FINISH, NOWHERE_TO_RUN, BELLY_RUMBLE, ANGER_X_CLIENTS, EVENT_MODE, COMPLETE_X_HAIRCUTS
}

/// <summary>
/// A place the hero walks to: a patron's chair, or the hero's own start seat.
/// </summary>
public class Seat : MonoBehaviour
{
    public Transform sittingSpot;
    public Transform standupSpot;
    public List<Transform> hotSpots = new List<Transform>();
    /// <summary>
    /// The seat's marks its patron shows: served, left, and the red glow while it is leaving.
    /// </summary>
    public Transform checkMark;
    public Transform xMark;
    public Transform redGlowWhenLeaving;
    [HideInInspector] public Patron patron;
    [HideInInspector] public Pickup pickup;

    void Awake()
    {
        pickup = GetComponentInChildren<Pickup>();
    }
}

/// <summary>
/// A mystery box or currency lying on a seat until the hero arrives there.
/// </summary>
public class Pickup : MonoBehaviour
{
    public string pickupType;

    public void Kill()
    {
        GetComponentInParent<Seat>().pickup = null;
        Destroy(gameObject);
    }
}

/// <summary>
/// A piece of food the hero's animation throws; a template only.
/// </summary>
public class Food : MonoBehaviour
{
}

/// <summary>
/// The served patron's feeding progress and mood colour.
/// </summary>
public class FeedBar : MonoBehaviour
{
    public Sprite emoticonGreen;
    public Sprite emoticonOrange;
    public Sprite emoticonRed;
    public Sprite emoticonPink;
    public Image fill;
    public Image emoticon;

    public void Show(float progress, Patron patron)
    {
        gameObject.SetActive(true);
        transform.position = patron.transform.position;
        fill.fillAmount = progress;
        SetColorBasedOnMoodAndModifiers(patron.data.mood);
    }

    public void SetColorBasedOnMoodAndModifiers(PatronConfigData.Mood mood)
    {
        emoticon.sprite = Game.game.powerupManager.isPookieActive() ? emoticonPink
            : mood == PatronConfigData.Mood.ANGRY ? emoticonRed : mood == PatronConfigData.Mood.ANNOYED ? emoticonOrange : emoticonGreen;
    }
}

/// <summary>
/// A patron's state HUD kind; the level keeps the HUD in PatronEmoticonState.
/// </summary>
public class PatronStateUI : MonoBehaviour
{
}

/// <summary>
/// The HUD over a patron's seat: mood icon, haircut counter, coins effect.
/// </summary>
public class PatronEmoticonState : MonoBehaviour
{
    public Image EmoticonIcon;
    public GameObject CompletedHaircutCoinsEffect;
    public Text KissingProgressCounterText;
}
