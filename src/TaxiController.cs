/*
 * A pooled taxi that drives right at 3 units per second and returns itself to the object pool once
 * it passes EndX. Each time it is enabled, it starts or stops its audio to match the Main sound
 * layer's mute state.
 */
using UnityEngine;
using TabTale;

public class TaxiController : GameView
{
    public float EndX;
    public AudioSource TaxiAudioSource;

    public static TaxiController Taxi;

	[Inject]
	public ObjectPool ObjectPool { get; set; }

    [Inject]
    public SoundManager SoundManager { get; set; }

    protected override void Awake()
    {
        base.Awake();

        // Static handle to the most recently awakened taxi.
        Taxi = this;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (SoundManager.IsLayerMuted(SoundLayer.Main))
        {
            TaxiAudioSource.Stop();
        }
        else
        {
            TaxiAudioSource.Play();   
        }
    }

    void Update()
    {
        transform.position += Vector3.right * Time.deltaTime * 3;

        if (transform.position.x > EndX)
        {
			ObjectPool.Release(transform.gameObject);
        }
    }


    public void PlaySound()
    {
        if (TaxiAudioSource != null)
        {
            TaxiAudioSource.Play();
        }
    }

    public void StopSound()
    {
        if (TaxiAudioSource != null)
        {
            TaxiAudioSource.Stop();
        }
    }
}
