/*
 * Shifts this object along x by the target's x movement each frame times ParallaxSpeed, so a speed
 * of 0.5 moves it half as far.
 */
using UnityEngine;

public class ParallaxController : MonoBehaviour
{
    public float ParallaxSpeed;
    public Transform Target;

    private float _deltaX;
    private float _lastPositionX;
    private bool _init;

    private void LateUpdate()
    {
        _deltaX = Target.position.x - _lastPositionX;
        _lastPositionX = Target.position.x;

        // Motion starts only after a frame with no target movement, so the first jump from the
        // initial zero is ignored. A target at x 10 first reads a delta of 10, which is skipped.
        if (_deltaX == 0)
        {
            _init = true;
        }

        if (!_init)
        {
            return;
        }

        transform.position += Vector3.right * (_deltaX * ParallaxSpeed);
    }
}
