using UnityEngine;

/// <summary>
/// The corridor's ambient cars and birds: their sound follows the settings' sound toggle.
/// </summary>
public class AmbientSound : MonoBehaviour
{
    public AudioSource audioSource;

    public void PlaySound()
    {
        audioSource.Play();
    }

    public void StopSound()
    {
        audioSource.Stop();
    }
}

public class CarsController : AmbientSound
{
    /// <summary>
    /// The last one woken (kept after its scene goes, as the settings may call it from the map).
    /// </summary>
    public static CarsController Instance;

    void Awake()
    {
        Instance = this;
    }
}

public class BirdsController : AmbientSound
{
    public static BirdsController Instance;

    void Awake()
    {
        Instance = this;
    }
}
