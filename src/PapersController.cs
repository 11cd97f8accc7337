/*
 * Plays a paper prop's animation when a collider whose name contains Wheel enters its trigger, or
 * when the corridor taps it.
 */
using UnityEngine;

public class PapersController : MonoBehaviour
{
    private Animator _animator;
    
    void Start()
    {
        _animator = GetComponent<Animator>();
    }
    
    private void OnTriggerEnter(Collider other)
    {
        if (_animator == null)
        {
            return;
        }

        if (other.name.Contains("Wheel"))
        {
            PlayAnim();
        }
    }

    public void PlayAnim()
    {
        if (_animator == null)
        {
            return;
        }
        // Integer Random.Range excludes the upper bound, so Id is 1, 2 or 3.
        _animator.SetInteger("Id", Random.Range(1, 4));
        _animator.SetTrigger("Play");
    }
}
